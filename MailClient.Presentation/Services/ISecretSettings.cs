namespace MailClient.Presentation.Services;

/// <summary>Ekran ustawień i jego klucze przechowywane zaszyfrowane w magazynie konta bieżącego
/// użytkownika systemu. Nazwy metod pozostały z pierwotnego wprowadzenia samego tłumaczenia, ale
/// służą już obu kluczom: ustawienia nie znają ich ról.</summary>
public interface ISecretSettings
{
    /// <summary>
    /// Keys can be stored, checked for and removed (a null key removes it); no method here returns a
    /// stored value.
    /// </summary>
    Task SetTranslatorKeyAsync(string? key, CancellationToken cancellationToken);

    Task<bool> HasTranslatorKeyAsync(CancellationToken cancellationToken);

    Task SetGoogleClientSecretAsync(string secret, CancellationToken cancellationToken);

    Task<bool> HasGoogleClientSecretAsync(CancellationToken cancellationToken);
}
