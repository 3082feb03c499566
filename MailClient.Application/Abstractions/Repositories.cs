using MailClient.Domain.Model;

namespace MailClient.Application.Abstractions;

public interface IAccountRepository
{
    Task<IReadOnlyList<Account>> GetAccountsAsync(CancellationToken cancellationToken);

    Task SaveAccountAsync(Account account, CancellationToken cancellationToken);
}

public interface IFolderRepository
{
    Task<IReadOnlyList<MailFolder>> GetFoldersAsync(string accountId, CancellationToken cancellationToken);

    /// <summary>Adds new folders and updates names and roles of known ones, matched by full name.</summary>
    Task SaveFoldersAsync(IEnumerable<MailFolder> folders, CancellationToken cancellationToken);
}

public interface IMessageRepository
{
    Task<long> GetCacheSizeBytesAsync(CancellationToken cancellationToken);

    /// <summary>Usuwa zapisane treści i załączniki; nagłówki zostają. Zwraca liczbę wiadomości.</summary>
    Task<int> ClearCachedContentAsync(CancellationToken cancellationToken);
}

public interface IDraftRepository
{
    Task<Draft?> GetDraftAsync(Guid id, CancellationToken cancellationToken);
}
