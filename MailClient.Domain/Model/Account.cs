namespace MailClient.Domain.Model;

public enum ProviderKind
{
    Custom,
    Gmail,
    Microsoft365
}

public enum TransportSecurity
{
    Ssl,
    StartTls
}

/// <summary>Konto pocztowe. Hasło i tokeny nie są jego częścią — leżą w magazynie sekretów.</summary>
public sealed record Account
{
    public required string Id { get; init; }
    public required string DisplayName { get; init; }
    public required string Email { get; init; }
    public ProviderKind Provider { get; init; }
    public string UserName { get; init; } = string.Empty;
    public string ImapHost { get; init; } = string.Empty;
    public int ImapPort { get; init; }
    public TransportSecurity ImapSecurity { get; init; }
    public string SmtpHost { get; init; } = string.Empty;
    public int SmtpPort { get; init; }
    public TransportSecurity SmtpSecurity { get; init; }
}
