namespace MailClient.Application.Abstractions;

/// <summary>Sekrety zapisane zaszyfrowane dla bieżącego użytkownika systemu.</summary>
public interface ISecretStore
{
    string? Get(string name);

    /// <summary>A null value removes the secret.</summary>
    void Set(string name, string? value);
}

public static class SecretNames
{
    public const string TranslatorKey = "translator-key";
    public const string GoogleClientSecret = "google-client-secret";

    public static string Password(string accountId) => "password:" + accountId;

    public static string RefreshToken(string accountId) => "refresh-token:" + accountId;
}
