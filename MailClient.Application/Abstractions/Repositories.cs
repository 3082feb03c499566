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

    /// <summary>Newest first; a search matches the subject or the sender.</summary>
    Task<IReadOnlyList<MessageSummary>> GetMessagesAsync(long folderId, string? search, int offset, int limit, CancellationToken cancellationToken);

    /// <summary>
    /// Stores what a sync saw in a folder: the new headers (returned with their ids), the flags of every
    /// message on the server, and removes what the server no longer has. Local changes not yet sent
    /// keep their state. A changed UIDVALIDITY drops the folder's stored messages first.
    /// </summary>
    Task<IReadOnlyList<MessageSummary>> ApplySyncAsync(MailFolder folder, uint uidValidity, IReadOnlyList<MessageSummary> added,
        IReadOnlyList<(uint Uid, bool IsRead, bool IsFlagged)> onServer, CancellationToken cancellationToken);
}

public interface IDraftRepository
{
    Task<Draft?> GetDraftAsync(Guid id, CancellationToken cancellationToken);
}
