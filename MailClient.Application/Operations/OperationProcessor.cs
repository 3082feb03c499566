using MailClient.Application.Abstractions;
using MailClient.Application.Errors;
using MailClient.Application.Resilience;
using MailClient.Domain.Model;
using MailKit;
using MailKit.Search;

namespace MailClient.Application.Operations;

/// <summary>Wysyła kolejkę zmian na serwer, po kolei.</summary>
public sealed class OperationProcessor
{
    private readonly IOperationRepository _operations;
    private readonly IFolderRepository _folders;
    private readonly IAccountRepository _accounts;
    private readonly IMailConnectionFactory _connections;
    private readonly RetryPolicy _retry;

    public OperationProcessor(IOperationRepository operations, IFolderRepository folders, IAccountRepository accounts,
        IMailConnectionFactory connections, RetryPolicy retry)
    {
        _operations = operations;
        _folders = folders;
        _accounts = accounts;
        _connections = connections;
        _retry = retry;
    }

    /// <summary>
    /// Each operation is retried through the policy. A transient failure (no connection) ends the pass
    /// and leaves it and the rest queued in order; a change the server refuses becomes a conflict.
    /// </summary>
    public async Task ProcessAsync(CancellationToken cancellationToken)
    {
        var accounts = await _accounts.GetAccountsAsync(cancellationToken);
        foreach (var operation in await _operations.GetQueueAsync(cancellationToken))
        {
            try
            {
                var movedUid = await _retry.ExecuteAsync(ct => ApplyAsync(operation, accounts, ct), cancellationToken);
                await _operations.CompleteAsync(operation, movedUid, cancellationToken);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                if (RetryPolicy.IsTransient(e))
                    return;
                await _operations.MarkConflictAsync(operation, ErrorClassifier.ToUserError(e).Message, cancellationToken);
            }
        }
    }

    private async Task<uint?> ApplyAsync(PendingOperation operation, IReadOnlyList<Account> accounts, CancellationToken cancellationToken)
    {
        var folder = await _folders.GetFolderAsync(operation.FolderId!.Value, cancellationToken);
        using var client = await _connections.ConnectImapAsync(accounts.First(a => a.Id == folder!.AccountId), cancellationToken);
        var remote = await client.GetFolderAsync(folder!.FullName, cancellationToken);
        await remote.OpenAsync(FolderAccess.ReadWrite, cancellationToken);
        var uid = new UniqueId(operation.Uid);
        if ((await remote.SearchAsync(SearchQuery.Uids([uid]), cancellationToken)).Count == 0)
            throw new UserFacingException(new("Konflikt", "Wiadomość nie istnieje już na serwerze.", "Odrzuć konflikt, aby pobrać aktualny stan."));
        uint? movedUid = null;
        if (operation.Kind == OperationKind.Move)
        {
            var target = await _folders.GetFolderAsync(operation.TargetFolderId!.Value, cancellationToken);
            movedUid = (await remote.MoveToAsync(uid, await client.GetFolderAsync(target!.FullName, cancellationToken), cancellationToken))?.Id;
        }
        else
        {
            var action = operation.Kind is OperationKind.MarkRead or OperationKind.Flag ? StoreAction.Add : StoreAction.Remove;
            var flag = operation.Kind is OperationKind.MarkRead or OperationKind.MarkUnread ? MessageFlags.Seen : MessageFlags.Flagged;
            await remote.StoreAsync(uid, new StoreFlagsRequest(action, flag) { Silent = true }, cancellationToken);
        }
        await client.DisconnectAsync(true, cancellationToken);
        return movedUid;
    }
}
