namespace MailClient.Application.Translation;

public enum TranslationConsent
{
    Declined,
    Granted
}

/// <summary>Kto otrzyma tekst i ile znaków zostanie wysłanych.</summary>
public sealed record TranslationConsentRequest(string ServiceName, int CharacterCount);
