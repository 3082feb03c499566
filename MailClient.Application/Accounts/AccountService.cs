using MailClient.Application.Abstractions;
using MailClient.Domain.Model;

namespace MailClient.Application.Accounts;

public sealed class AccountService
{
    public IOAuthProvider? GetOAuthProvider(ProviderKind provider) => null;

    public Task<AddAccountResult> AddOAuthAccountAsync(ProviderKind provider, CancellationToken cancellationToken) =>
        throw new NotImplementedException("Zadanie 4: dodawanie kont.");

    public Task<AddAccountResult> AddPasswordAccountAsync(CustomAccountInput input, CancellationToken cancellationToken) =>
        throw new NotImplementedException("Zadanie 4: dodawanie kont.");
}
