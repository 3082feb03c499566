using MailClient.Application.Abstractions;
using MailClient.Domain.Model;
using Microsoft.Data.Sqlite;

namespace MailClient.Infrastructure.Persistence;

public sealed class SqliteMailStore : IAccountRepository, IFolderRepository, IMessageRepository
{
    private readonly SqliteDatabase _database;

    public SqliteMailStore(SqliteDatabase database)
    {
        _database = database;
    }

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

    public async Task SaveFoldersAsync(IEnumerable<MailFolder> folders, CancellationToken cancellationToken)
    {
        foreach (var folder in folders)
            await ExecuteAsync("""
                INSERT INTO folders (account_id, full_name, display_name, role) VALUES ($account, $fullName, $name, $role)
                ON CONFLICT (account_id, full_name) DO UPDATE SET display_name = excluded.display_name, role = excluded.role
                """, cancellationToken, ("$account", folder.AccountId), ("$fullName", folder.FullName), ("$name", folder.DisplayName), ("$role", (int)folder.Role));
    }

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

    public async Task<long> GetCacheSizeBytesAsync(CancellationToken cancellationToken) =>
        (long)(await ScalarAsync("SELECT COALESCE(SUM(length(raw)), 0) FROM contents", cancellationToken))!;

    public Task<int> ClearCachedContentAsync(CancellationToken cancellationToken) =>
        ExecuteAsync("DELETE FROM contents", cancellationToken);

    private static SqliteCommand Command(SqliteConnection connection, string sql, (string Name, object? Value)[] args)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in args)
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command;
    }

    private async Task<int> ExecuteAsync(string sql, CancellationToken cancellationToken, params (string, object?)[] args)
    {
        await using var connection = await _database.OpenAsync(cancellationToken);
        await using var command = Command(connection, sql, args);
        return await command.ExecuteNonQueryAsync(cancellationToken);
    }

    private async Task<object?> ScalarAsync(string sql, CancellationToken cancellationToken, params (string, object?)[] args)
    {
        await using var connection = await _database.OpenAsync(cancellationToken);
        await using var command = Command(connection, sql, args);
        var value = await command.ExecuteScalarAsync(cancellationToken);
        return value is DBNull ? null : value;
    }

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
