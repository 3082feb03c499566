using MailClient.Application.Abstractions;
using Microsoft.Data.Sqlite;

namespace MailClient.Infrastructure.Persistence;

public sealed class SqliteMailStore : IMessageRepository
{
    private readonly SqliteDatabase _database;

    public SqliteMailStore(SqliteDatabase database)
    {
        _database = database;
    }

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
