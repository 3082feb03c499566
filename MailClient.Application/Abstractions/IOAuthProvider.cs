using MailClient.Application.Accounts;
using MailClient.Domain.Model;

namespace MailClient.Application.Abstractions;

public interface IOAuthProvider
{
    ProviderKind Kind { get; }

    string ServiceName { get; }

    OAuthConfigurationStatus ValidateConfiguration();

    /// <summary>Sign-in in the system browser; the tokens carry the user's address. Throws <see cref="OAuthException"/>.</summary>
    Task<OAuthTokens> SignInAsync(CancellationToken cancellationToken);

    Task<OAuthTokens> RefreshAsync(string refreshToken, CancellationToken cancellationToken);

    /// <summary>A new account for the address, with the provider's mail servers.</summary>
    Account NewAccount(string email);
}
