using Microsoft.Data.Sqlite;

namespace MailClient.Infrastructure.Persistence;

/// <summary>Created is true when this start made the schema, false when it found an existing one.</summary>
public sealed record DatabaseInitResult(bool Created);

public sealed class SqliteDatabase
{
    /// <summary>
    /// Tables for accounts, folders, message headers, cached raw content, drafts and the queue of
    /// pending server operations. The store's upserts rely on the UNIQUE keys on folders
    /// (account_id, full_name) and messages (folder_id, uid). messages_by_date matches the
    /// folder-and-date ordering of the message queries. The final user_version assignment runs in
    /// the same transaction as the tables, so a failed creation leaves the version at zero and the
    /// next start tries again.
    /// </summary>
    private const string Schema = """
        CREATE TABLE accounts (id TEXT PRIMARY KEY, display_name TEXT NOT NULL, email TEXT NOT NULL, provider INTEGER NOT NULL,
            user_name TEXT NOT NULL, imap_host TEXT NOT NULL, imap_port INTEGER NOT NULL, imap_security INTEGER NOT NULL,
            smtp_host TEXT NOT NULL, smtp_port INTEGER NOT NULL, smtp_security INTEGER NOT NULL);
        CREATE TABLE folders (id INTEGER PRIMARY KEY, account_id TEXT NOT NULL, full_name TEXT NOT NULL, display_name TEXT NOT NULL,
            role INTEGER NOT NULL, uid_validity INTEGER NOT NULL DEFAULT 0, last_uid INTEGER NOT NULL DEFAULT 0,
            UNIQUE (account_id, full_name));
        CREATE TABLE messages (id INTEGER PRIMARY KEY, folder_id INTEGER NOT NULL, account_id TEXT NOT NULL, uid INTEGER NOT NULL,
            message_id TEXT NOT NULL, subject TEXT NOT NULL, from_name TEXT, from_address TEXT, date INTEGER NOT NULL,
            preview TEXT NOT NULL, size INTEGER NOT NULL, is_read INTEGER NOT NULL, is_flagged INTEGER NOT NULL,
            has_attachments INTEGER NOT NULL, pending INTEGER NOT NULL DEFAULT 0,
            UNIQUE (folder_id, uid));
        CREATE INDEX messages_by_date ON messages (folder_id, date DESC);
        CREATE TABLE contents (message_id INTEGER PRIMARY KEY, raw BLOB NOT NULL);
        CREATE TABLE drafts (id TEXT PRIMARY KEY, account_id TEXT NOT NULL, to_list TEXT NOT NULL, cc_list TEXT NOT NULL,
            bcc_list TEXT NOT NULL, subject TEXT NOT NULL, body TEXT NOT NULL, state INTEGER NOT NULL, last_error TEXT,
            in_reply_to TEXT, refs TEXT, updated INTEGER NOT NULL);
        CREATE TABLE operations (id INTEGER PRIMARY KEY, kind INTEGER NOT NULL, message_id INTEGER, folder_id INTEGER,
            uid INTEGER, target_folder_id INTEGER, draft_id TEXT, conflict INTEGER NOT NULL DEFAULT 0, last_error TEXT);
        PRAGMA user_version = 1;
        """;

    private readonly string _connectionString;

    public SqliteDatabase(string databasePath)
    {
        // The builder quotes the path, so a path that contains a semicolon or a quote still gives
        // a valid connection string.
        _connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString();
    }

    public async Task<SqliteConnection> OpenAsync(CancellationToken cancellationToken = default)
    {
        var connection = new SqliteConnection(_connectionString);
        await connection.OpenAsync(cancellationToken);
        return connection;
    }

    public async Task<DatabaseInitResult> InitializeAsync()
    {
        await using var connection = await OpenAsync();
        await using var command = connection.CreateCommand();
        command.CommandText = "PRAGMA user_version";
        if ((long)(await command.ExecuteScalarAsync())! > 0)
            return new(false);
        // The journal mode is set before the transaction starts because SQLite cannot switch into
        // WAL mode while a transaction is open.
        command.CommandText = "PRAGMA journal_mode = WAL";
        await command.ExecuteNonQueryAsync();
        await using var transaction = connection.BeginTransaction();
        command.Transaction = transaction;
        command.CommandText = Schema;
        await command.ExecuteNonQueryAsync();
        await transaction.CommitAsync();
        return new(true);
    }
}
