namespace MailClient.Infrastructure;

/// <summary>Foldery i pliki danych aplikacji w lokalnym folderze danych użytkownika.</summary>
public sealed class AppPaths
{
    public AppPaths(string? root = null)
    {
        Root = root ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelleVia");
    }

    public string Root { get; }
    public string Settings => Path.Combine(Root, "settings.json");
    public string Database => Path.Combine(Root, "mail.db");
    public string Secrets => Path.Combine(Root, "secrets.json");
    public string OAuthConfig => Path.Combine(Root, "oauth.json");
    public string WebViewData => Path.Combine(Root, "WebView2");

    public void EnsureCreated()
    {
        Directory.CreateDirectory(Root);
        Directory.CreateDirectory(WebViewData);
    }
}
