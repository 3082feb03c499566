/*
 * Turns any exception into a Polish title, message and remedy for the user. It checks the whole
 * inner-exception chain in a fixed priority order. Later checks only apply when no earlier kind
 * matched anywhere in the chain, and an unknown error gets a generic message.
 */
using System.Data.Common;
using System.Net.Sockets;
using MailClient.Application.Accounts;
using MailKit;
using MailKit.Security;

namespace MailClient.Application.Errors;

public static class ErrorClassifier
{
    /// <summary>
    /// The whole inner-exception chain is searched, most specific kind first, so a socket error
    /// wrapped in an IOException counts as a network failure, not a disk one.
    /// </summary>
    public static UserFacingError ToUserError(Exception exception)
    {
        // Collects the exception and all of its inner exceptions, outermost first.
        var chain = new List<Exception>();
        for (var e = exception; e is not null; e = e.InnerException)
            chain.Add(e);

        // Only the outermost exception is checked here; a UserFacingException nested inside
        // another exception is classified by the rules below.
        if (exception is UserFacingException known)
            return known.Error;
        if (NeedsSignIn(exception))
            return new("Logowanie odrzucone", "Serwer nie przyjął nazwy użytkownika, hasła lub tokenu.",
                "Sprawdź dane logowania. Konto Google lub Microsoft zaloguj ponownie.");
        // TLS failures are checked before socket errors, so a handshake failure wrapping an I/O
        // error reads as a security problem.
        if (chain.Any(e => e is SslHandshakeException or System.Security.Authentication.AuthenticationException))
            return new("Problem z bezpiecznym połączeniem", "Nie udało się nawiązać szyfrowanego połączenia z serwerem (TLS/certyfikat).",
                "Sprawdź port i tryb zabezpieczeń (SSL lub STARTTLS) oraz datę i godzinę w systemie.");
        // An HttpRequestException without a status code means no HTTP response arrived, so it
        // counts as a lost connection. One that has a status falls through to the server-error
        // case.
        if (chain.Any(e => e is SocketException or ServiceNotConnectedException or HttpRequestException { StatusCode: null }))
            return new("Brak połączenia", "Nie można połączyć się z serwerem.",
                "Sprawdź połączenie z internetem i adres serwera, a potem spróbuj ponownie.");
        if (chain.Any(e => e is TimeoutException))
            return new("Przekroczono czas oczekiwania", "Serwer nie odpowiedział na czas.", "Spróbuj ponownie za chwilę.");
        // The text quotes the outermost exception's message, even when the match was found deeper
        // in the chain.
        if (chain.Any(e => e is ProtocolException or CommandException or HttpRequestException))
            return new("Błąd serwera", $"Serwer zwrócił błąd: {exception.Message}",
                "Spróbuj ponownie później. Jeśli błąd się powtarza, skontaktuj się z dostawcą usługi.");
        // Disk and database errors come last, so for example a SocketException inside an
        // IOException has already been reported as a network problem.
        if (chain.Any(e => e is IOException or UnauthorizedAccessException or DbException))
            return new("Błąd zapisu danych", "Nie udało się odczytać lub zapisać danych na dysku.",
                "Sprawdź wolne miejsce na dysku i uprawnienia do folderu aplikacji.");
        return new("Wystąpił błąd", "Operacja nie powiodła się.",
            "Spróbuj ponownie. Jeśli problem się powtarza, uruchom aplikację ponownie.");
    }

    /// <summary>The server or the sign-in service refused the account's credentials.</summary>
    public static bool NeedsSignIn(Exception exception) =>
        exception is MailKit.Security.AuthenticationException or OAuthException
        || exception.InnerException is { } inner && NeedsSignIn(inner);
}
