using MailClient.Application.Accounts;

namespace MailClient.Application.Abstractions;

public interface IOAuthProvider
{
    string ServiceName { get; }

    OAuthConfigurationStatus ValidateConfiguration();
}
