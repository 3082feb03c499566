namespace MailClient.Presentation.Services;

/// <summary>Otwiera linki w domyślnej przeglądarce. Jedyny punkt wychodzenia na zewnątrz
/// po otwarcie adresu zainicjowane przez człowieka.</summary>
public interface ILinkLauncher
{
    /// <summary>
    /// Takes a Uri, not a string, so callers must parse the address first.
    /// </summary>
    Task OpenAsync(Uri uri);
}
