/*
 * Builds the program's service container lazily over a fresh temporary data folder, so each test
 * gets its own files and database. Configuration files such as the OAuth settings must be written
 * before the first Get, because that call builds the host. StartAsync initializes the database,
 * and the helpers then run SQL or add accounts through the real form. Dispose releases the
 * provider, the connection pools and the folder, in that order.
 */
using MailClient.Domain.Model;
using MailClient.Infrastructure;
using MailClient.Infrastructure.Persistence;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace MailClient.Tests;

/// <summary>The program's services over a fresh data folder, with doubles for the WinUI services.</summary>
public sealed class TestApp : IDisposable
{
    /// <summary>
    /// Lazy so that files written after construction, such as the OAuth config, are already in
    /// place when the host is built on the first Get.
    /// </summary>
    private readonly Lazy<IServiceProvider> _services;

    public TestApp()
    {
        // The "N" format gives 32 hex digits without dashes, so instances running side by side
        // never share a folder.
        Paths = new AppPaths(Path.Combine(Path.GetTempPath(), "mailclient-" + Guid.NewGuid().ToString("N")));
        Paths.EnsureCreated();
        _services = new(() => App.Services.AppHost.Build(Paths));
    }

    public AppPaths Paths { get; }

    /// <summary>Points Google sign-in at the stand-in and the local mail server; call before the first Get.</summary>
    public TestApp UseSignInStandIn(string clientId = "test-client", string authorize = "authorize")
    {
        var url = $"http://127.0.0.1:{MailServer.SignInPort}/";
        // The $$ raw string keeps single braces literal as JSON and interpolates only the doubled
        // ones.
        File.WriteAllText(Paths.OAuthConfig, $$"""
            { "Google": { "ClientId": "{{clientId}}", "AuthorizationEndpoint": "{{url}}{{authorize}}", "TokenEndpoint": "{{url}}token",
              "UserInfoEndpoint": "{{url}}userinfo", "ImapHost": "localhost", "ImapPort": 10993, "SmtpHost": "localhost", "SmtpPort": 10465 } }
            """);
        return this;
    }

    public T Get<T>() where T : notnull => _services.Value.GetRequiredService<T>();

    public async Task<TestApp> StartAsync()
    {
        await Get<SqliteDatabase>().InitializeAsync();
        return this;
    }

    public async Task<object?> SqlAsync(string sql)
    {
        await using var connection = await Get<SqliteDatabase>().OpenAsync();
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        // Returns the first column of the first row, or null when the query yields no rows.
        return await command.ExecuteScalarAsync();
    }

    /// <summary>Adds USER@localhost on the test server through the Add account form.</summary>
    public async Task<Account> AddAccountAsync(string user)
    {
        var form = AccountTests.Form(this, user);
        Account? added = null;
        form.AccountAdded += (_, a) => added = a;
        await form.AddCustomCommand.ExecuteAsync(null);
        // If the form never raised AccountAdded, its error message becomes the exception text.
        return added ?? throw new InvalidOperationException(form.ErrorMessage);
    }

    public static async Task Until(Func<bool> condition, int seconds = 30)
    {
        // Polls every 50 ms and counts elapsed time by the delays. With the default 30 s, the
        // assert fails once 30000 ms have been counted.
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < seconds * 1000, "Nie doczekano się stanu.");
            await Task.Delay(50);
        }
    }

    public void Dispose()
    {
        // Checking first avoids building the whole host just to dispose it when no test resolved a
        // service.
        if (_services.IsValueCreated)
            ((IDisposable)_services.Value).Dispose();
        // Pooled connections keep the database file open, so the recursive delete below needs them
        // cleared first.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Paths.Root, true);
    }
}
