using System.Collections.Concurrent;
using System.Net;
using MailClient.Application.Abstractions;
using MailClient.Application.Accounts;
using MailClient.Domain.Model;
using MailKit;
using MailKit.Security;

namespace MailClient.Infrastructure.Mail;

/// <summary>Loguje klienta hasłem albo tokenem OAuth2 (odświeżanym, gdy wygasa).</summary>
public sealed class MailAuthenticator
{
    private readonly ISecretStore _secrets;
    private readonly IEnumerable<IOAuthProvider> _providers;
    private readonly TimeProvider _time;
    private readonly ConcurrentDictionary<string, OAuthTokens> _tokens = new();

    public MailAuthenticator(ISecretStore secrets, IEnumerable<IOAuthProvider> providers, TimeProvider time)
    {
        _secrets = secrets;
        _providers = providers;
        _time = time;
    }

    public async Task AuthenticateAsync(MailService client, Account account, CancellationToken cancellationToken)
    {
        if (account.Provider == ProviderKind.Custom)
            await client.AuthenticateAsync(new NetworkCredential(account.UserName, _secrets.Get(SecretNames.Password(account.Id))), cancellationToken);
        else
            await client.AuthenticateAsync(new SaslMechanismOAuth2(account.UserName, await GetAccessTokenAsync(account, cancellationToken)), cancellationToken);
    }

    /// <summary>A token that expires within a minute counts as expired and is refreshed.</summary>
    public async Task<string> GetAccessTokenAsync(Account account, CancellationToken cancellationToken)
    {
        if (_tokens.TryGetValue(account.Id, out var tokens) && tokens.ExpiresAt > _time.GetUtcNow().AddMinutes(1))
            return tokens.AccessToken;
        var refreshToken = _secrets.Get(SecretNames.RefreshToken(account.Id))
            ?? throw new OAuthException(OAuthFailureKind.ProviderError, "no_refresh_token");
        tokens = await _providers.First(p => p.Kind == account.Provider).RefreshAsync(refreshToken, cancellationToken);
        if (tokens.RefreshToken is { } rotated && rotated != refreshToken)
            _secrets.Set(SecretNames.RefreshToken(account.Id), rotated);
        _tokens[account.Id] = tokens;
        return tokens.AccessToken;
    }
}
