/*
 * Data passed into and out of the account-adding flow: user-entered server details, OAuth failure
 * kinds and their Polish texts, tokens returned by sign-in, and the result record that tells the
 * UI which kind of failure happened.
 */
using MailClient.Application.Errors;
using MailClient.Domain.Model;
using MailClient.Domain.Validation;

namespace MailClient.Application.Accounts;

/// <summary>
/// String fields default to empty so validation can call Trim without null checks. Ports default to
/// 0, which fails validation until they are set.
/// </summary>
public sealed record CustomAccountInput
{
    public string DisplayName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string UserName { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
    public string ImapHost { get; init; } = string.Empty;
    public int ImapPort { get; init; }
    public TransportSecurity ImapSecurity { get; init; }
    public string SmtpHost { get; init; } = string.Empty;
    public int SmtpPort { get; init; }
    public TransportSecurity SmtpSecurity { get; init; }
}

public enum OAuthFailureKind
{
    /// <summary>
    /// The default value, meaning no OAuth failure occurred.
    /// </summary>
    None,
    Cancelled,
    NotConfigured,
    AccessDenied,
    ProviderError
}

/// <summary>Czy dostawca logowania ma wszystko, czego potrzebuje; Message mówi, czego brakuje.</summary>
public sealed record OAuthConfigurationStatus(bool IsConfigured, string Message);

/// <summary>
/// Succeeded depends only on Account being set. A failed result carries one of Validation,
/// OAuthFailure (with its code) or Error.
/// </summary>
public sealed record AddAccountResult
{
    public bool Succeeded => Account is not null;
    public Account? Account { get; init; }
    /// <summary>
    /// Defaults to the valid result, so only the validation path has to fill it in.
    /// </summary>
    public ValidationResult Validation { get; init; } = ValidationResult.Valid;
    public OAuthFailureKind OAuthFailure { get; init; }
    public string? OAuthErrorCode { get; init; }
    public UserFacingError? Error { get; init; }
}

public static class OAuthMessages
{
    /// <summary>
    /// Returns the message and the remedy separately. None and ProviderError both fall to the last,
    /// generic case.
    /// </summary>
    public static (string Message, string Remedy) Describe(OAuthFailureKind kind, string serviceName) => kind switch
    {
        OAuthFailureKind.Cancelled => ("Logowanie zostało przerwane.", "Spróbuj ponownie, gdy zechcesz dodać konto."),
        OAuthFailureKind.NotConfigured => ($"Logowanie przez {serviceName} nie jest skonfigurowane.",
            "Uzupełnij identyfikator klienta (i dla Google klucz tajny w ustawieniach)."),
        OAuthFailureKind.AccessDenied => ($"Nie udzielono dostępu na stronie {serviceName}.",
            "Zaloguj się ponownie i zaakceptuj dostęp do poczty."),
        _ => ($"Logowanie w {serviceName} nie powiodło się.", "Spróbuj ponownie za chwilę."),
    };
}

/// <summary>
/// RefreshToken and Email are nullable here, but adding an account dereferences both with the
/// null-forgiving operator.
/// </summary>
public sealed record OAuthTokens(string AccessToken, string? RefreshToken, DateTimeOffset ExpiresAt, string? Email);

public sealed class OAuthException : Exception
{
    /// <summary>
    /// The base message embeds the kind and code, for example "OAuth: AccessDenied
    /// (access_denied)".
    /// </summary>
    public OAuthException(OAuthFailureKind kind, string? code) : base($"OAuth: {kind} ({code})")
    {
        Kind = kind;
        Code = code;
    }

    public OAuthFailureKind Kind { get; }
    public string? Code { get; }
}
