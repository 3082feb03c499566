using System.Text.Json;
using System.Text.Json.Serialization;
using MailClient.Domain.Model;

namespace MailClient.Infrastructure.OAuth;

/// <summary>
/// The OAuth settings file. Values missing from it keep the real services' defaults; the client ids
/// ship empty, so each installation registers its own application.
/// </summary>
[JsonObjectCreationHandling(JsonObjectCreationHandling.Populate)]
public sealed class OAuthOptions
{
    public OAuthProviderOptions Google { get; } = new()
    {
        AuthorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth",
        TokenEndpoint = "https://oauth2.googleapis.com/token",
        UserInfoEndpoint = "https://openidconnect.googleapis.com/v1/userinfo",
        Scope = "openid email https://mail.google.com/",
        ImapHost = "imap.gmail.com",
        SmtpHost = "smtp.gmail.com",
    };

    public OAuthProviderOptions Microsoft { get; } = new()
    {
        AuthorizationEndpoint = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize",
        TokenEndpoint = "https://login.microsoftonline.com/common/oauth2/v2.0/token",
        UserInfoEndpoint = "https://graph.microsoft.com/oidc/userinfo",
        Scope = "openid email offline_access https://outlook.office.com/IMAP.AccessAsUser.All https://outlook.office.com/SMTP.Send",
        ImapHost = "outlook.office365.com",
        SmtpHost = "smtp.office365.com",
        SmtpPort = 587,
        SmtpSecurity = TransportSecurity.StartTls,
    };

    public static OAuthOptions Load(string path) =>
        File.Exists(path) ? JsonSerializer.Deserialize<OAuthOptions>(File.ReadAllText(path)) ?? new() : new();
}

public sealed class OAuthProviderOptions
{
    public string ClientId { get; set; } = string.Empty;
    public string AuthorizationEndpoint { get; set; } = string.Empty;
    public string TokenEndpoint { get; set; } = string.Empty;
    public string UserInfoEndpoint { get; set; } = string.Empty;
    public string Scope { get; set; } = string.Empty;
    public string ImapHost { get; set; } = string.Empty;
    public int ImapPort { get; set; } = 993;
    public string SmtpHost { get; set; } = string.Empty;
    public int SmtpPort { get; set; } = 465;
    public TransportSecurity SmtpSecurity { get; set; }
}
