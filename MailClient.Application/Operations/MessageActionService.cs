/*
 * Changes a message's read or flag state, or moves it to the Trash or Inbox folder. Each change is
 * a single call to the operation repository's QueueMessageChangeAsync, which returns the updated
 * summary. Moves first look up the target folder by its role among the message account's folders.
 */
using MailClient.Application.Abstractions;
using MailClient.Domain.Model;

namespace MailClient.Application.Operations;

/// <summary>Zmiany wiadomości: od razu lokalnie, potem przez kolejkę na serwerze.</summary>
public sealed class MessageActionService
{
    private readonly IOperationRepository _operations;
    private readonly IFolderRepository _folders;

    public MessageActionService(IOperationRepository operations, IFolderRepository folders)
    {
        _operations = operations;
        _folders = folders;
    }

    /// <summary>
    /// Passes null as the target folder because only Move operations need one.
    /// </summary>
    public Task<MessageSummary> SetReadAsync(MessageSummary message, bool read, CancellationToken cancellationToken) =>
        _operations.QueueMessageChangeAsync(message.Id, read ? OperationKind.MarkRead : OperationKind.MarkUnread, null, cancellationToken);

    public Task<MessageSummary> SetFlaggedAsync(MessageSummary message, bool flagged, CancellationToken cancellationToken) =>
        _operations.QueueMessageChangeAsync(message.Id, flagged ? OperationKind.Flag : OperationKind.Unflag, null, cancellationToken);

    /// <summary>
    /// Deleting is a move to the account's Trash, not a removal.
    /// </summary>
    public Task<MessageSummary> DeleteAsync(MessageSummary message, CancellationToken cancellationToken) =>
        MoveAsync(message, FolderRole.Trash, cancellationToken);

    /// <summary>A restored message goes back to the account's Inbox.</summary>
    public Task<MessageSummary> RestoreAsync(MessageSummary message, CancellationToken cancellationToken) =>
        MoveAsync(message, FolderRole.Inbox, cancellationToken);

    private async Task<MessageSummary> MoveAsync(MessageSummary message, FolderRole role, CancellationToken cancellationToken)
    {
        // First throws InvalidOperationException when the account has no folder with that role.
        var target = (await _folders.GetFoldersAsync(message.AccountId, cancellationToken)).First(f => f.Role == role);
        return await _operations.QueueMessageChangeAsync(message.Id, OperationKind.Move, target.Id, cancellationToken);
    }
}
