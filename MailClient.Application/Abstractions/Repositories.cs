using MailClient.Application.Operations;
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

    Task<MailFolder?> GetFolderAsync(long id, CancellationToken cancellationToken);

    /// <summary>Adds new folders and updates names and roles of known ones, matched by full name.</summary>
    Task SaveFoldersAsync(IEnumerable<MailFolder> folders, CancellationToken cancellationToken);
}

public interface IMessageRepository
{
    Task<long> GetCacheSizeBytesAsync(CancellationToken cancellationToken);

    /// <summary>Usuwa zapisane treści i załączniki; nagłówki zostają. Zwraca liczbę wiadomości.</summary>
    Task<int> ClearCachedContentAsync(CancellationToken cancellationToken);

    /// <summary>The stored MIME source of a message, if its content is cached.</summary>
    Task<byte[]?> GetContentAsync(long messageId, CancellationToken cancellationToken);

    /// <summary>Stores the MIME source, then drops the oldest stored contents beyond the cache limit.</summary>
    Task SaveContentAsync(long messageId, byte[] raw, long maxCacheBytes, CancellationToken cancellationToken);

    /// <summary>The folder's messages without local changes whose content is not stored, newest first.</summary>
    Task<IReadOnlyList<MessageSummary>> GetMessagesWithoutContentAsync(long folderId, CancellationToken cancellationToken);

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

    /// <summary>The account's local drafts, last changed first.</summary>
    Task<IReadOnlyList<Draft>> GetDraftsAsync(string accountId, CancellationToken cancellationToken);

    Task SaveDraftAsync(Draft draft, CancellationToken cancellationToken);

    Task DeleteDraftAsync(Guid id, CancellationToken cancellationToken);
}

public interface IOperationRepository
{
    /// <summary>Changes the stored message at once, marks it pending and queues the change, in one step.</summary>
    Task<MessageSummary> QueueMessageChangeAsync(long messageId, OperationKind kind, long? targetFolderId, CancellationToken cancellationToken);

    Task QueueSendAsync(Guid draftId, CancellationToken cancellationToken);

    /// <summary>Waiting operations in the order they were made; conflicts are left out.</summary>
    Task<IReadOnlyList<PendingOperation>> GetQueueAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Removes the done operation; a move gives the message's new UID to its later operations and to the
    /// message still in the target folder, or drops the local copy when there is none.
    /// </summary>
    Task CompleteAsync(PendingOperation operation, uint? movedUid, CancellationToken cancellationToken);

    Task MarkConflictAsync(PendingOperation operation, string error, CancellationToken cancellationToken);

    Task<int> GetConflictCountAsync(CancellationToken cancellationToken);

    /// <summary>Forgets the conflicts; their messages are taken again from the server at the next sync.</summary>
    Task DismissConflictsAsync(CancellationToken cancellationToken);
}
