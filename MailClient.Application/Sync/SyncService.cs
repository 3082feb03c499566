/*
 * Copies each account's folders, headers, flags and message contents from IMAP into the local
 * repositories, and serves single messages from that cache. SyncAsync takes accounts one at a time
 * and retries each whole account through the policy. One connection per account saves the folder
 * list, then syncs each stored folder: UIDs and flags of all messages, full headers only for new
 * UIDs, then contents within the size limits. Failures are gathered into the report rather than
 * thrown. GetMessageAsync and GetDetailAsync read the cached MIME source, or fetch and store it.
 */
using MailClient.Application.Abstractions;
using MailClient.Application.Html;
using MailClient.Application.Resilience;
using MailClient.Application.Settings;
using MailClient.Domain.Model;
using MailKit;
using MailKit.Net.Imap;
using MimeKit;
using MailFolder = MailClient.Domain.Model.MailFolder;
using MessageSummary = MailClient.Domain.Model.MessageSummary;

namespace MailClient.Application.Sync;

public sealed record SyncReport(
    IReadOnlyList<(Account Account, MessageSummary Message)> NewMail,
    IReadOnlyList<(Account Account, Exception Error)> Failures);

/// <summary>Pobiera foldery, nagłówki i treści wiadomości wszystkich kont do lokalnej bazy.</summary>
public sealed class SyncService
{
    /// <summary>
    /// Full header items, fetched only for UIDs new to the folder; the body structure lets
    /// ToSummary see attachments.
    /// </summary>
    private const MessageSummaryItems HeaderItems = MessageSummaryItems.UniqueId | MessageSummaryItems.Flags
        | MessageSummaryItems.Envelope | MessageSummaryItems.InternalDate | MessageSummaryItems.Size
        | MessageSummaryItems.BodyStructure | MessageSummaryItems.PreviewText;

    private readonly IAccountRepository _accounts;
    private readonly IFolderRepository _folders;
    private readonly IMessageRepository _messages;
    private readonly IMailConnectionFactory _connections;
    private readonly RetryPolicy _retry;
    private readonly AppLimits _limits;

    public SyncService(IAccountRepository accounts, IFolderRepository folders, IMessageRepository messages,
        IMailConnectionFactory connections, RetryPolicy retry, AppLimits limits)
    {
        _limits = limits;
        _accounts = accounts;
        _folders = folders;
        _messages = messages;
        _connections = connections;
        _retry = retry;
    }

    public async Task<SyncReport> SyncAsync(IProgress<double>? progress, CancellationToken cancellationToken)
    {
        var accounts = await _accounts.GetAccountsAsync(cancellationToken);
        var newMail = new List<(Account, MessageSummary)>();
        var failures = new List<(Account, Exception)>();
        for (var i = 0; i < accounts.Count; i++)
        {
            var account = accounts[i];
            try
            {
                // A retry repeats the whole account sync on a new connection, starting again from
                // the folder list.
                var arrived = await _retry.ExecuteAsync(ct => SyncAccountAsync(account, ct), cancellationToken);
                newMail.AddRange(arrived.Select(m => (account, m)));
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                // Any failure but cancellation is recorded and the loop goes on to the next
                // account; cancellation ends the whole sync.
                failures.Add((account, e));
            }
            // Counts finished accounts: with 4 accounts it reports 0.25, 0.5, 0.75 and 1. With no
            // accounts nothing is reported.
            progress?.Report((i + 1.0) / accounts.Count);
        }
        return new(newMail, failures);
    }

    private async Task<List<MessageSummary>> SyncAccountAsync(Account account, CancellationToken cancellationToken)
    {
        using var client = await _connections.ConnectImapAsync(account, cancellationToken);
        // Saved before being read back, so folders new on the server are synced too, with their
        // stored ids and sync state.
        await _folders.SaveFoldersAsync(await ImapFolders.ListAsync(client, account.Id, cancellationToken), cancellationToken);
        var arrived = new List<MessageSummary>();
        foreach (var folder in await _folders.GetFoldersAsync(account.Id, cancellationToken))
            arrived.AddRange(await SyncFolderAsync(client, account, folder, cancellationToken));
        await client.DisconnectAsync(true, cancellationToken);
        return arrived;
    }

    /// <summary>
    /// Only headers above the last UID seen are fetched whole; flags are read for every message. New
    /// unread mail counts only in an Inbox that was synced before, so a first sync alerts nobody.
    /// </summary>
    private async Task<IEnumerable<MessageSummary>> SyncFolderAsync(ImapClient client, Account account, MailFolder folder,
        CancellationToken cancellationToken)
    {
        var remote = await client.GetFolderAsync(folder.FullName, cancellationToken);
        await remote.OpenAsync(FolderAccess.ReadOnly, cancellationToken);
        // A changed UIDVALIDITY makes stored UIDs meaningless, so known becomes 0 and every
        // message counts as new; with the same validity and LastUid 120, only UIDs 121 and up get
        // full headers.
        var known = folder.UidValidity == remote.UidValidity ? folder.LastUid : 0;
        var all = remote.Count == 0
            ? []
            : await remote.FetchAsync(0, -1, MessageSummaryItems.UniqueId | MessageSummaryItems.Flags, cancellationToken);
        var added = all.Where(s => s.UniqueId.Id > known).Select(s => s.UniqueId).ToList();
        var headers = added.Count == 0 ? [] : await remote.FetchAsync(added, HeaderItems, cancellationToken);
        // Flags of every message on the server go along, so local read and flagged state follows
        // the server and messages missing from this list are removed.
        var saved = await _messages.ApplySyncAsync(folder, remote.UidValidity,
            headers.Select(s => ToSummary(s, account)).ToList(),
            all.Select(s => (s.UniqueId.Id, s.Flags!.Value.HasFlag(MessageFlags.Seen), s.Flags.Value.HasFlag(MessageFlags.Flagged))).ToList(),
            cancellationToken);
        await StoreContentsAsync(remote, folder, cancellationToken);
        await remote.CloseAsync(false, cancellationToken);
        // known is 0 on a first sync or after a UIDVALIDITY change, so those syncs report no new
        // mail; otherwise only unread Inbox messages are reported.
        return folder.Role == FolderRole.Inbox && known > 0 ? saved.Where(m => !m.IsRead) : [];
    }

    /// <summary>
    /// Stores the contents not stored yet, newest first, so they can be read offline. A message over the
    /// size limit is skipped; the download stops before the cache limit, so nothing stored here is evicted.
    /// </summary>
    private async Task StoreContentsAsync(IMailFolder remote, MailFolder folder, CancellationToken cancellationToken)
    {
        var cached = await _messages.GetCacheSizeBytesAsync(cancellationToken);
        foreach (var message in await _messages.GetMessagesWithoutContentAsync(folder.Id, cancellationToken))
        {
            // Skipped, not stored; GetMessageAsync also refuses to fetch it.
            if (message.SizeBytes > _limits.MaxMessageBytes)
                continue;
            // Stops rather than skips: with 90 MB cached, a 100 MB limit and a 15 MB message, the
            // download ends even if a later, smaller message would fit.
            if (cached + message.SizeBytes > _limits.MaxCacheBytes)
                return;
            using var raw = new MemoryStream();
            using (var stream = await remote.GetStreamAsync(new UniqueId(message.Uid), cancellationToken))
                await stream.CopyToAsync(raw, cancellationToken);
            await _messages.SaveContentAsync(message.Id, raw.ToArray(), _limits.MaxCacheBytes, cancellationToken);
            // The bytes actually downloaded are counted, not the size the server reported.
            cached += raw.Length;
        }
    }

    /// <summary>
    /// The message's MIME source: from the cache, else fetched once and stored. Null when the message
    /// is larger than the message size limit and was not fetched.
    /// </summary>
    public async Task<MimeMessage?> GetMessageAsync(MessageSummary summary, CancellationToken cancellationToken)
    {
        if (await _messages.GetContentAsync(summary.Id, cancellationToken) is { } cached)
            return await MimeMessage.LoadAsync(new MemoryStream(cached), cancellationToken);
        // Checked only after the cache lookup, so an oversized message not in the cache returns
        // null without connecting.
        if (summary.SizeBytes > _limits.MaxMessageBytes)
            return null;
        var folder = await _folders.GetFolderAsync(summary.FolderId, cancellationToken);
        var account = (await _accounts.GetAccountsAsync(cancellationToken)).First(a => a.Id == summary.AccountId);
        using var client = await _connections.ConnectImapAsync(account, cancellationToken);
        var remote = await client.GetFolderAsync(folder!.FullName, cancellationToken);
        await remote.OpenAsync(FolderAccess.ReadOnly, cancellationToken);
        var message = await remote.GetMessageAsync(new UniqueId(summary.Uid), cancellationToken);
        await client.DisconnectAsync(true, cancellationToken);
        using var raw = new MemoryStream();
        await message.WriteToAsync(raw, cancellationToken);
        // Stored with the cache limit, so older stored contents may be dropped to make room.
        await _messages.SaveContentAsync(summary.Id, raw.ToArray(), _limits.MaxCacheBytes, cancellationToken);
        return message;
    }

    /// <summary>
    /// Null when the content is oversized and not cached. Plain text falls back to the HTML body
    /// converted to text, and each attachment's size is found by decoding it in full.
    /// </summary>
    public async Task<MessageDetail?> GetDetailAsync(MessageSummary summary, CancellationToken cancellationToken) =>
        await GetMessageAsync(summary, cancellationToken) is { } message
            ? new()
            {
                Summary = summary,
                To = message.To.Mailboxes.Select(m => new EmailAddress(m.Name, m.Address)).ToList(),
                Cc = message.Cc.Mailboxes.Select(m => new EmailAddress(m.Name, m.Address)).ToList(),
                References = message.References.Count == 0 ? null : string.Join(" ", message.References.Select(r => $"<{r}>")),
                BodyText = message.TextBody ?? HtmlSanitizer.HtmlToPlainText(message.HtmlBody),
                BodyHtml = message.HtmlBody,
                Attachments = message.Attachments.Select((part, i) => new AttachmentInfo(i,
                    part is MimePart mime ? mime.FileName ?? "załącznik" : "wiadomość.eml", part.ContentType.MimeType, Decode(part).LongLength)).ToList(),
            }
            : null;

    /// <summary>An attachment's decoded bytes; an attached message gives its MIME source.</summary>
    public static byte[] Decode(MimeEntity part)
    {
        using var stream = new MemoryStream();
        // Any entity that is not a MimePart is taken as an attached message and written out as its
        // MIME source.
        if (part is MimePart mime)
            mime.Content!.DecodeTo(stream);
        else
            ((MessagePart)part).Message!.WriteTo(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// Id is left unset for the repository to assign. Date falls back from the envelope date to the
    /// server's internal date, then to now; the preview is cut to 200 characters and a missing size
    /// becomes 0.
    /// </summary>
    private static MessageSummary ToSummary(IMessageSummary s, Account account)
    {
        var envelope = s.Envelope!;
        var from = envelope.From.Mailboxes.FirstOrDefault();
        var preview = (s.PreviewText ?? string.Empty).Trim();
        return new()
        {
            AccountId = account.Id,
            Uid = s.UniqueId.Id,
            MessageId = envelope.MessageId ?? string.Empty,
            Subject = envelope.Subject ?? string.Empty,
            From = from is null ? null : new(from.Name, from.Address),
            Date = envelope.Date ?? s.InternalDate ?? DateTimeOffset.UtcNow,
            Preview = preview.Length > 200 ? preview[..200] : preview,
            SizeBytes = (long)(s.Size ?? 0),
            IsRead = s.Flags!.Value.HasFlag(MessageFlags.Seen),
            IsFlagged = s.Flags.Value.HasFlag(MessageFlags.Flagged),
            HasAttachments = s.Body is not null && s.Attachments.Any(),
        };
    }
}
