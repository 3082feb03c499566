/*
 * Stores accounts, folders, message headers, cached message bodies, drafts and queued server
 * operations in the SQLite database, and one class implements all five repository interfaces.
 * Public methods go through Command, ExecuteAsync, ScalarAsync or QueryAsync, and each of these
 * opens its own connection for a single call. Only ApplySyncAsync keeps one connection and one
 * transaction across several statements. A local change is queued: QueueMessageChangeAsync
 * rewrites the message and marks it pending, and ApplySyncAsync leaves pending rows alone.
 * CompleteAsync or DismissConflictsAsync clear the mark once no operation for that message
 * remains.
 */
using MailClient.Application.Abstractions;
using MailClient.Application.Operations;
using MailClient.Domain.Model;
using Microsoft.Data.Sqlite;

namespace MailClient.Infrastructure.Persistence;

public sealed class SqliteMailStore : IAccountRepository, IFolderRepository, IMessageRepository, IDraftRepository, IOperationRepository
{
    private readonly SqliteDatabase _database;

    public SqliteMailStore(SqliteDatabase database)
    {
        _database = database;
    }

    /// <summary>
    /// Columns are read by position from SELECT *, so this mapping must follow the column order of
    /// the accounts table.
    /// </summary>
    public async Task<IReadOnlyList<Account>> GetAccountsAsync(CancellationToken cancellationToken) =>
        await QueryAsync("SELECT * FROM accounts ORDER BY rowid", r => new Account
        {
            Id = r.GetString(0),
            DisplayName = r.GetString(1),
            Email = r.GetString(2),
            Provider = (ProviderKind)r.GetInt32(3),
            UserName = r.GetString(4),
            ImapHost = r.GetString(5),
            ImapPort = r.GetInt32(6),
            ImapSecurity = (TransportSecurity)r.GetInt32(7),
            SmtpHost = r.GetString(8),
            SmtpPort = r.GetInt32(9),
            SmtpSecurity = (TransportSecurity)r.GetInt32(10),
        }, cancellationToken);

    /// <summary>
    /// Values bind to the table's columns in order, and an existing row with the same id is
    /// replaced as a whole.
    /// </summary>
    public Task SaveAccountAsync(Account account, CancellationToken cancellationToken) =>
        ExecuteAsync("INSERT OR REPLACE INTO accounts VALUES ($id, $name, $email, $provider, $user, $imapHost, $imapPort, $imapSecurity, $smtpHost, $smtpPort, $smtpSecurity)",
            cancellationToken, ("$id", account.Id), ("$name", account.DisplayName), ("$email", account.Email), ("$provider", (int)account.Provider),
            ("$user", account.UserName), ("$imapHost", account.ImapHost), ("$imapPort", account.ImapPort), ("$imapSecurity", (int)account.ImapSecurity),
            ("$smtpHost", account.SmtpHost), ("$smtpPort", account.SmtpPort), ("$smtpSecurity", (int)account.SmtpSecurity));

    /// <summary>Inbox first, then the other roles, then plain folders by name; unread counts come from stored headers.</summary>
    public async Task<IReadOnlyList<MailFolder>> GetFoldersAsync(string accountId, CancellationToken cancellationToken) =>
        await QueryAsync("""
            SELECT f.id, f.account_id, f.full_name, f.display_name, f.role, f.uid_validity, f.last_uid,
                (SELECT COUNT(*) FROM messages m WHERE m.folder_id = f.id AND m.is_read = 0)
            FROM folders f WHERE f.account_id = $account
            ORDER BY CASE f.role WHEN 0 THEN 99 ELSE f.role END, f.display_name
            """, ReadFolder, cancellationToken, ("$account", accountId));

    /// <summary>
    /// A literal 0 fills the eighth column so ReadFolder can be shared, which means a single-folder
    /// lookup never carries an unread count. The result is null when no folder has that id.
    /// </summary>
    public async Task<MailFolder?> GetFolderAsync(long id, CancellationToken cancellationToken) =>
        (await QueryAsync("""
            SELECT f.id, f.account_id, f.full_name, f.display_name, f.role, f.uid_validity, f.last_uid, 0 FROM folders f WHERE f.id = $id
            """, ReadFolder, cancellationToken, ("$id", id))).SingleOrDefault();

    /// <summary>
    /// Each folder is upserted by (account_id, full_name). A new folder gets uid_validity and
    /// last_uid of 0 from the column defaults. An existing folder keeps its id and sync state and
    /// only has its name and role refreshed. Each statement runs on its own connection, so a
    /// failure partway leaves the earlier folders saved.
    /// </summary>
    public async Task SaveFoldersAsync(IEnumerable<MailFolder> folders, CancellationToken cancellationToken)
    {
        foreach (var folder in folders)
            await ExecuteAsync("""
                INSERT INTO folders (account_id, full_name, display_name, role) VALUES ($account, $fullName, $name, $role)
                ON CONFLICT (account_id, full_name) DO UPDATE SET display_name = excluded.display_name, role = excluded.role
                """, cancellationToken, ("$account", folder.AccountId), ("$fullName", folder.FullName), ("$name", folder.DisplayName), ("$role", (int)folder.Role));
    }

    /// <summary>
    /// Shared by both folder queries and expects their eight columns in that order. UIDs are stored
    /// as 64-bit integers and cast back to uint here.
    /// </summary>
    private static MailFolder ReadFolder(SqliteDataReader r) => new()
    {
        Id = r.GetInt64(0),
        AccountId = r.GetString(1),
        FullName = r.GetString(2),
        DisplayName = r.GetString(3),
        Role = (FolderRole)r.GetInt32(4),
        UidValidity = (uint)r.GetInt64(5),
        LastUid = (uint)r.GetInt64(6),
        UnreadCount = r.GetInt32(7),
    };

    /// <summary>
    /// COALESCE turns the SUM over an empty table, which is NULL, into 0, so the cast never sees
    /// null.
    /// </summary>
    public async Task<long> GetCacheSizeBytesAsync(CancellationToken cancellationToken) =>
        (long)(await ScalarAsync("SELECT COALESCE(SUM(length(raw)), 0) FROM contents", cancellationToken))!;

    /// <summary>
    /// Returns the number of bodies removed. Headers are untouched, so
    /// GetMessagesWithoutContentAsync lists those non-pending messages again.
    /// </summary>
    public Task<int> ClearCachedContentAsync(CancellationToken cancellationToken) =>
        ExecuteAsync("DELETE FROM contents", cancellationToken);

    /// <summary>
    /// Column list in the order ReadMessage reads it. ApplySyncAsync cuts off the leading "id, "
    /// with [4..] to get its insert column list.
    /// </summary>
    private const string MessageColumns =
        "id, folder_id, account_id, uid, message_id, subject, from_name, from_address, date, preview, size, is_read, is_flagged, has_attachments, pending";

    /// <summary>
    /// Reads a message back after a queued change, and gives null when the id no longer exists.
    /// </summary>
    private async Task<MessageSummary?> GetMessageAsync(long id, CancellationToken cancellationToken) =>
        (await QueryAsync($"SELECT {MessageColumns} FROM messages WHERE id = $id", ReadMessage, cancellationToken, ("$id", id))).SingleOrDefault();

    /// <summary>
    /// Null when no body is cached for the message.
    /// </summary>
    public async Task<byte[]?> GetContentAsync(long messageId, CancellationToken cancellationToken) =>
        (byte[]?)await ScalarAsync("SELECT raw FROM contents WHERE message_id = $id", cancellationToken, ("$id", messageId));

    /// <summary>
    /// Upserts the body, then trims the cache to maxCacheBytes. A row is deleted when its raw
    /// length plus those of all rows with an equal or higher message_id exceeds the limit. So the
    /// highest ids survive, and the row just saved is never deleted. Example: the limit is 100
    /// bytes and ids 1, 2 and 3 hold 40 bytes each after 3 is saved. Id 1 sums to 120 and is
    /// deleted, while id 2 sums to 80 and stays.
    /// </summary>
    public Task SaveContentAsync(long messageId, byte[] raw, long maxCacheBytes, CancellationToken cancellationToken) =>
        ExecuteAsync("""
            INSERT OR REPLACE INTO contents VALUES ($id, $raw);
            DELETE FROM contents WHERE message_id != $id
                AND (SELECT SUM(length(raw)) FROM contents newer WHERE newer.message_id >= contents.message_id) > $max;
            """, cancellationToken, ("$id", messageId), ("$raw", raw), ("$max", maxCacheBytes));

    /// <summary>
    /// Non-pending messages of the folder that have no cached body, newest first.
    /// </summary>
    public async Task<IReadOnlyList<MessageSummary>> GetMessagesWithoutContentAsync(long folderId, CancellationToken cancellationToken) =>
        await QueryAsync($"""
            SELECT {MessageColumns} FROM messages WHERE folder_id = $folder AND pending = 0 AND id NOT IN (SELECT message_id FROM contents)
            ORDER BY date DESC, id DESC
            """, ReadMessage, cancellationToken, ("$folder", folderId));

    /// <summary>
    /// A non-null search is wrapped as %search% and matched with LIKE against subject, sender name
    /// and sender address, and null skips the filter. The id tie-break keeps the order stable
    /// between pages read with offset and limit.
    /// </summary>
    public async Task<IReadOnlyList<MessageSummary>> GetMessagesAsync(long folderId, string? search, int offset, int limit, CancellationToken cancellationToken) =>
        await QueryAsync($"""
            SELECT {MessageColumns} FROM messages WHERE folder_id = $folder
                AND ($search IS NULL OR subject LIKE $search OR from_name LIKE $search OR from_address LIKE $search)
            ORDER BY date DESC, id DESC LIMIT $limit OFFSET $offset
            """, ReadMessage, cancellationToken, ("$folder", folderId), ("$search", search is null ? null : $"%{search}%"),
            ("$limit", limit), ("$offset", offset));

    /// <summary>
    /// Merges one folder's server state: added holds headers to insert, and onServer holds the UID
    /// and flags of every message now on the server. Returns only the added messages that were
    /// really inserted, each with its new row id and folder id. If any statement throws, the
    /// transaction is disposed without a commit and nothing is applied.
    /// </summary>
    public async Task<IReadOnlyList<MessageSummary>> ApplySyncAsync(MailFolder folder, uint uidValidity, IReadOnlyList<MessageSummary> added,
        IReadOnlyList<(uint Uid, bool IsRead, bool IsFlagged)> onServer, CancellationToken cancellationToken)
    {
        await using var connection = await _database.OpenAsync(cancellationToken);
        await using var transaction = connection.BeginTransaction();
        // Runs a non-query statement on this call's shared connection.
        async Task Run(string sql, params (string, object?)[] args)
        {
            await using var command = Command(connection, sql, args);
            await command.ExecuteNonQueryAsync(cancellationToken);
        }
        // A changed UIDVALIDITY means the stored UIDs no longer name the same server messages, so
        // all of the folder's headers are dropped before the new list is applied.
        if (folder.UidValidity != uidValidity)
            await Run("DELETE FROM messages WHERE folder_id = $folder", ("$folder", folder.Id));
        var saved = new List<MessageSummary>();
        foreach (var m in added)
        {
            // On a (folder_id, uid) conflict the existing row is kept and RETURNING yields no row.
            // ExecuteScalarAsync then returns null and the message is left out of saved. The date
            // is stored as Unix milliseconds, the form ReadMessage converts back.
            await using var insert = Command(connection, $"""
                INSERT INTO messages ({MessageColumns[4..]}) VALUES ($folder, $account, $uid, $messageId, $subject, $fromName, $fromAddress,
                    $date, $preview, $size, $read, $flagged, $attachments, 0)
                ON CONFLICT (folder_id, uid) DO NOTHING RETURNING id
                """, [("$folder", folder.Id), ("$account", m.AccountId), ("$uid", m.Uid), ("$messageId", m.MessageId), ("$subject", m.Subject),
                ("$fromName", m.From?.Name), ("$fromAddress", m.From?.Address), ("$date", m.Date.ToUnixTimeMilliseconds()), ("$preview", m.Preview),
                ("$size", m.SizeBytes), ("$read", m.IsRead), ("$flagged", m.IsFlagged), ("$attachments", m.HasAttachments)]);
            if (await insert.ExecuteScalarAsync(cancellationToken) is long id)
                saved.Add(m with { Id = id, FolderId = folder.Id });
        }
        // Server flags overwrite local ones only on messages with no pending change, so a queued
        // read or flag change is not reverted before it reaches the server.
        foreach (var (uid, read, flagged) in onServer)
            await Run("UPDATE messages SET is_read = $read, is_flagged = $flagged WHERE folder_id = $folder AND uid = $uid AND pending = 0",
                ("$read", read), ("$flagged", flagged), ("$folder", folder.Id), ("$uid", uid));
        // Deletes non-pending messages whose UID is no longer on the server, comparing against a
        // JSON array of server UIDs read through json_each; rows with a UID of 0 or less are kept.
        // It then drops bodies of deleted messages and records the validity and highest UID.
        // Example: UIDs 5 and 7 give $uids "[5,7]" and last_uid 7. An empty list gives "[]", which
        // deletes every non-pending positive-UID row and sets last_uid to 0.
        await Run("""
            DELETE FROM messages WHERE folder_id = $folder AND uid > 0 AND pending = 0 AND uid NOT IN (SELECT value FROM json_each($uids));
            DELETE FROM contents WHERE message_id NOT IN (SELECT id FROM messages);
            UPDATE folders SET uid_validity = $validity, last_uid = $lastUid WHERE id = $folder;
            """, ("$folder", folder.Id), ("$uids", "[" + string.Join(",", onServer.Select(s => s.Uid)) + "]"), ("$validity", uidValidity),
            ("$lastUid", onServer.Count == 0 ? 0 : onServer.Max(s => s.Uid)));
        await transaction.CommitAsync(cancellationToken);
        return saved;
    }

    public async Task<MessageSummary> QueueMessageChangeAsync(long messageId, OperationKind kind, long? targetFolderId, CancellationToken cancellationToken)
    {
        // The four flag kinds each set one column. Every other kind moves the row to
        // targetFolderId and sets uid to the negated row id, for example -42 for row 42. That
        // placeholder cannot clash with positive server UIDs under UNIQUE (folder_id, uid).
        var change = kind switch
        {
            OperationKind.MarkRead => "is_read = 1",
            OperationKind.MarkUnread => "is_read = 0",
            OperationKind.Flag => "is_flagged = 1",
            OperationKind.Unflag => "is_flagged = 0",
            _ => "folder_id = $target, uid = -id",
        };
        // The INSERT runs before the UPDATE so the operation records the message's original folder
        // and UID. Setting pending = 1 keeps sync from overwriting or deleting the row. For flag
        // kinds $target binds NULL and goes only into target_folder_id.
        await ExecuteAsync($"""
            INSERT INTO operations (kind, message_id, folder_id, uid, target_folder_id)
                SELECT $kind, id, folder_id, uid, $target FROM messages WHERE id = $id;
            UPDATE messages SET {change}, pending = 1 WHERE id = $id;
            """, cancellationToken, ("$kind", (int)kind), ("$id", messageId), ("$target", targetFolderId));
        return (await GetMessageAsync(messageId, cancellationToken))!;
    }

    /// <summary>
    /// Only the kind and draft id are stored; the message columns stay NULL.
    /// </summary>
    public Task QueueSendAsync(Guid draftId, CancellationToken cancellationToken) =>
        ExecuteAsync("INSERT INTO operations (kind, draft_id) VALUES ($kind, $draft)", cancellationToken,
            ("$kind", (int)OperationKind.Send), ("$draft", draftId.ToString()));

    public async Task<Draft?> GetDraftAsync(Guid id, CancellationToken cancellationToken) =>
        (await QueryAsync("SELECT * FROM drafts WHERE id = $id", ReadDraft, cancellationToken, ("$id", id.ToString()))).SingleOrDefault();

    /// <summary>
    /// ReadDraft maps by position, and drafts come back most recently saved first.
    /// </summary>
    public async Task<IReadOnlyList<Draft>> GetDraftsAsync(string accountId, CancellationToken cancellationToken) =>
        await QueryAsync("SELECT * FROM drafts WHERE account_id = $account ORDER BY updated DESC", ReadDraft, cancellationToken, ("$account", accountId));

    /// <summary>
    /// updated is always stamped with the current UTC time in milliseconds rather than taken from
    /// the draft.
    /// </summary>
    public Task SaveDraftAsync(Draft draft, CancellationToken cancellationToken) =>
        ExecuteAsync("INSERT OR REPLACE INTO drafts VALUES ($id, $account, $to, $cc, $bcc, $subject, $body, $state, $error, $inReplyTo, $refs, $updated)",
            cancellationToken, ("$id", draft.Id.ToString()), ("$account", draft.AccountId), ("$to", draft.To), ("$cc", draft.Cc), ("$bcc", draft.Bcc),
            ("$subject", draft.Subject), ("$body", draft.BodyText), ("$state", (int)draft.State), ("$error", draft.LastError),
            ("$inReplyTo", draft.InReplyTo), ("$refs", draft.References), ("$updated", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));

    public Task DeleteDraftAsync(Guid id, CancellationToken cancellationToken) =>
        ExecuteAsync("DELETE FROM drafts WHERE id = $id", cancellationToken, ("$id", id.ToString()));

    /// <summary>
    /// Columns 8 to 10 may be NULL and map to null. Column 11, updated, is used only for ordering
    /// and is not read back.
    /// </summary>
    private static Draft ReadDraft(SqliteDataReader r) => new()
    {
        Id = Guid.Parse(r.GetString(0)),
        AccountId = r.GetString(1),
        To = r.GetString(2),
        Cc = r.GetString(3),
        Bcc = r.GetString(4),
        Subject = r.GetString(5),
        BodyText = r.GetString(6),
        State = (DraftState)r.GetInt32(7),
        LastError = r.IsDBNull(8) ? null : r.GetString(8),
        InReplyTo = r.IsDBNull(9) ? null : r.GetString(9),
        References = r.IsDBNull(10) ? null : r.GetString(10),
    };

    /// <summary>
    /// Returns only operations not marked as conflicts, in insertion order, so changes replay in
    /// the order they were queued. A NULL uid reads as 0.
    /// </summary>
    public async Task<IReadOnlyList<PendingOperation>> GetQueueAsync(CancellationToken cancellationToken) =>
        await QueryAsync("SELECT id, kind, message_id, folder_id, uid, target_folder_id, draft_id FROM operations WHERE conflict = 0 ORDER BY id",
            r => new PendingOperation
            {
                Id = r.GetInt64(0),
                Kind = (OperationKind)r.GetInt32(1),
                MessageId = r.IsDBNull(2) ? null : r.GetInt64(2),
                FolderId = r.IsDBNull(3) ? null : r.GetInt64(3),
                Uid = r.IsDBNull(4) ? 0 : (uint)r.GetInt64(4),
                TargetFolderId = r.IsDBNull(5) ? null : r.GetInt64(5),
                DraftId = r.IsDBNull(6) ? null : Guid.Parse(r.GetString(6)),
            }, cancellationToken);

    /// <summary>
    /// Removes the finished operation, then fixes up the message only when it was a move. A UID
    /// returned by the server is copied into later queued operations for the same message, and into
    /// the row if it is still in the target folder. With no UID the local row is deleted. For other
    /// kinds $move binds as 0, so those three statements match nothing. Last, pending is cleared
    /// once no operation for the message remains.
    /// </summary>
    public Task CompleteAsync(PendingOperation operation, uint? movedUid, CancellationToken cancellationToken) =>
        ExecuteAsync("""
            DELETE FROM operations WHERE id = $op;
            UPDATE operations SET uid = $uid WHERE message_id = $message AND $move = 1 AND $uid IS NOT NULL;
            UPDATE messages SET uid = COALESCE($uid, uid) WHERE id = $message AND $move = 1 AND folder_id = $target;
            DELETE FROM messages WHERE id = $message AND $move = 1 AND $uid IS NULL;
            UPDATE messages SET pending = 0 WHERE id = $message AND NOT EXISTS (SELECT 1 FROM operations WHERE message_id = $message);
            """, cancellationToken, ("$op", operation.Id), ("$uid", movedUid), ("$message", operation.MessageId),
            ("$move", operation.Kind == OperationKind.Move), ("$target", operation.TargetFolderId));

    /// <summary>
    /// Conflicted operations keep their error text, and GetQueueAsync skips them until they are
    /// dismissed.
    /// </summary>
    public Task MarkConflictAsync(PendingOperation operation, string error, CancellationToken cancellationToken) =>
        ExecuteAsync("UPDATE operations SET conflict = 1, last_error = $error WHERE id = $id", cancellationToken, ("$id", operation.Id), ("$error", error));

    /// <summary>
    /// Convert turns SQLite's 64-bit COUNT into an int.
    /// </summary>
    public async Task<int> GetConflictCountAsync(CancellationToken cancellationToken) =>
        Convert.ToInt32(await ScalarAsync("SELECT COUNT(*) FROM operations WHERE conflict = 1", cancellationToken));

    /// <summary>
    /// Drops every conflicted operation and clears pending on messages left with no operation. It
    /// then deletes non-pending messages with a UID of 0 or less, such as move placeholders that
    /// never got a server UID. Finally it resets last_uid of every folder to 0.
    /// </summary>
    public Task DismissConflictsAsync(CancellationToken cancellationToken) =>
        ExecuteAsync("""
            DELETE FROM operations WHERE conflict = 1;
            UPDATE messages SET pending = 0 WHERE pending = 1 AND id NOT IN (SELECT message_id FROM operations WHERE message_id IS NOT NULL);
            DELETE FROM messages WHERE uid <= 0 AND pending = 0;
            UPDATE folders SET last_uid = 0;
            """, cancellationToken);

    /// <summary>
    /// Reads columns in MessageColumns order. From is null when there is no sender address, so a
    /// sender name without an address is dropped. The flags come from 0/1 integer columns.
    /// </summary>
    private static MessageSummary ReadMessage(SqliteDataReader r) => new()
    {
        Id = r.GetInt64(0),
        FolderId = r.GetInt64(1),
        AccountId = r.GetString(2),
        Uid = (uint)r.GetInt64(3),
        MessageId = r.GetString(4),
        Subject = r.GetString(5),
        From = r.IsDBNull(7) ? null : new(r.IsDBNull(6) ? null : r.GetString(6), r.GetString(7)),
        Date = DateTimeOffset.FromUnixTimeMilliseconds(r.GetInt64(8)),
        Preview = r.GetString(9),
        SizeBytes = r.GetInt64(10),
        IsRead = r.GetBoolean(11),
        IsFlagged = r.GetBoolean(12),
        HasAttachments = r.GetBoolean(13),
        HasPendingChanges = r.GetBoolean(14),
    };

    /// <summary>
    /// Builds a command with named parameters on the given connection, and C# null becomes
    /// DBNull.Value so it binds as SQL NULL. The caller disposes the command.
    /// </summary>
    private static SqliteCommand Command(SqliteConnection connection, string sql, (string Name, object? Value)[] args)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in args)
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command;
    }

    /// <summary>
    /// Opens a connection for this call alone and returns the affected-row count.
    /// </summary>
    private async Task<int> ExecuteAsync(string sql, CancellationToken cancellationToken, params (string, object?)[] args)
    {
        await using var connection = await _database.OpenAsync(cancellationToken);
        await using var command = Command(connection, sql, args);
        return await command.ExecuteNonQueryAsync(cancellationToken);
    }

    /// <summary>
    /// Returns null both when there is no row and when the value is NULL, so callers need only one
    /// check.
    /// </summary>
    private async Task<object?> ScalarAsync(string sql, CancellationToken cancellationToken, params (string, object?)[] args)
    {
        await using var connection = await _database.OpenAsync(cancellationToken);
        await using var command = Command(connection, sql, args);
        var value = await command.ExecuteScalarAsync(cancellationToken);
        return value is DBNull ? null : value;
    }

    /// <summary>
    /// Reads every row before the connection is disposed, so map may use the reader only during its
    /// own call.
    /// </summary>
    private async Task<List<T>> QueryAsync<T>(string sql, Func<SqliteDataReader, T> map, CancellationToken cancellationToken, params (string, object?)[] args)
    {
        await using var connection = await _database.OpenAsync(cancellationToken);
        await using var command = Command(connection, sql, args);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var list = new List<T>();
        while (await reader.ReadAsync(cancellationToken))
            list.Add(map(reader));
        return list;
    }
}
