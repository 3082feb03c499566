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
    private readonly IDraftRepository _drafts;
    private readonly IMailConnectionFactory _connections;
    private readonly IMailSender _sender;
    private readonly RetryPolicy _retry;

    public OperationProcessor(IOperationRepository operations, IFolderRepository folders, IAccountRepository accounts,
        IDraftRepository drafts, IMailConnectionFactory connections, IMailSender sender, RetryPolicy retry)
    {
        _drafts = drafts;
        _sender = sender;
        _operations = operations;
        _folders = folders;
        _accounts = accounts;
        _connections = connections;
        _retry = retry;
    }

    /// <summary>
    /// Each operation is retried through the policy. A transient failure (no connection) ends the pass
    /// and leaves it and the rest queued in order, a draft with its last error. A change the server
    /// refuses becomes a conflict; a message it refuses is Failed with the reason and leaves the queue.
    /// </summary>
    public async Task ProcessAsync(CancellationToken cancellationToken)
    {
        var accounts = await _accounts.GetAccountsAsync(cancellationToken);
        // The queue is read again after each operation: a completed move changes the UID the next one uses.
        while ((await _operations.GetQueueAsync(cancellationToken)).FirstOrDefault() is { } operation)
        {
            var draft = operation.DraftId is { } id ? await _drafts.GetDraftAsync(id, cancellationToken) : null;
            try
            {
                var movedUid = draft is not null
                    ? await SendAsync(draft, accounts, cancellationToken)
                    : operation.Kind == OperationKind.Send ? null
                    : await _retry.ExecuteAsync(ct => ApplyAsync(operation, accounts, ct), cancellationToken);
                await _operations.CompleteAsync(operation, movedUid, cancellationToken);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                var transient = RetryPolicy.IsTransient(e);
                var error = ErrorClassifier.ToUserError(e).Message;
                if (draft is not null)
                    await _drafts.SaveDraftAsync(draft with { State = transient ? DraftState.Queued : DraftState.Failed, LastError = error }, cancellationToken);
                if (transient)
                    return;
                if (draft is not null)
                    await _operations.CompleteAsync(operation, null, cancellationToken);
                else
                    await _operations.MarkConflictAsync(operation, error, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Only the SMTP send is retried, so a message is never sent twice. A copy goes to the server's Sent
    /// folder (Gmail files it itself), then the local draft is removed.
    /// </summary>
    private async Task<uint?> SendAsync(Draft draft, IReadOnlyList<Account> accounts, CancellationToken cancellationToken)
    {
        await _drafts.SaveDraftAsync(draft with { State = DraftState.Sending }, cancellationToken);
        var account = accounts.First(a => a.Id == draft.AccountId);
        var message = await _retry.ExecuteAsync(ct => _sender.SendAsync(account, draft, ct), cancellationToken);
        await _drafts.DeleteDraftAsync(draft.Id, cancellationToken);
        var sent = (await _folders.GetFoldersAsync(account.Id, cancellationToken)).FirstOrDefault(f => f.Role == FolderRole.Sent);
        if (sent is not null && account.Provider != ProviderKind.Gmail)
        {
            try
            {
                using var client = await _connections.ConnectImapAsync(account, cancellationToken);
                await (await client.GetFolderAsync(sent.FullName, cancellationToken)).AppendAsync(message, MessageFlags.Seen, cancellationToken);
                await client.DisconnectAsync(true, cancellationToken);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                // The message is already sent; the next sync shows the Sent folder as the server keeps it.
            }
        }
        return null;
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
