using MailClient.Application.Abstractions;
using MailClient.Application.Accounts;
using MailClient.Application.Attachments;
using MailClient.Application.Operations;
using MailClient.Application.Resilience;
using MailClient.Application.Sync;
using MailClient.Application.Translation;
using MailClient.Application.Settings;
using MailClient.Domain.Model;
using MailClient.Infrastructure;
using MailClient.Infrastructure.Mail;
using MailClient.Infrastructure.OAuth;
using MailClient.Infrastructure.Persistence;
using MailClient.Infrastructure.Platform;
using MailClient.Infrastructure.Security;
using MailClient.Infrastructure.Settings;
using MailClient.Infrastructure.Translation;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace MailClient.Tests;

/// <summary>The program's services over a fresh data folder, with doubles for the WinUI services.</summary>
public sealed class TestApp : IDisposable
{
    private readonly Lazy<IServiceProvider> _services;

    public TestApp()
    {
        Paths = new AppPaths(Path.Combine(Path.GetTempPath(), "mailclient-" + Guid.NewGuid().ToString("N")));
        Paths.EnsureCreated();
        _services = new(Build);
    }

    public AppPaths Paths { get; }

    /// <summary>Points Google sign-in at the stand-in and the local mail server; call before the first Get.</summary>
    public TestApp UseSignInStandIn(string clientId = "test-client", string authorize = "authorize")
    {
        var url = $"http://127.0.0.1:{MailServer.SignInPort}/";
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
        return await command.ExecuteScalarAsync();
    }

    private IServiceProvider Build()
    {
        var services = new ServiceCollection();
        services.AddSingleton(Paths);
        services.AddSingleton(TimeProvider.System);
        services.AddSingleton<ISettingsStore>(new JsonSettingsStore(Paths.Settings));
        services.AddSingleton(new SqliteDatabase(Paths.Database));
        services.AddSingleton<SqliteMailStore>();
        services.AddSingleton<IAccountRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IFolderRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IMessageRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<ISecretStore>(new DpapiSecretStore(Paths.Secrets));
        services.AddSingleton(OAuthOptions.Load(Paths.OAuthConfig));
        services.AddSingleton<IOAuthProvider, GoogleOAuthProvider>();
        services.AddSingleton<IOAuthProvider, MicrosoftOAuthProvider>();
        services.AddSingleton<MailAuthenticator>();
        services.AddSingleton<IMailConnectionFactory, MailKitConnectionFactory>();
        services.AddSingleton<AccountService>();
        services.AddSingleton(RetryOptions.Default);
        services.AddSingleton<IJitterSource, RandomJitterSource>();
        services.AddSingleton<RetryPolicy>();
        services.AddSingleton<IInboxWatcher, MailKitInboxWatcher>();
        services.AddSingleton<INetworkStatus, NetworkStatus>();
        services.AddSingleton<SyncService>();
        services.AddSingleton<IOperationRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IDraftRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IMailSender, MailKitSender>();
        services.AddSingleton<SendService>();
        services.AddTransient(sp => new ComposeViewModel(sp.GetRequiredService<SendService>(), sp.GetRequiredService<IDraftRepository>(),
            ct => sp.GetRequiredService<ShellViewModel>().ProcessQueueAsync(ct)));
        services.AddSingleton(sp => sp.GetRequiredService<ISettingsStore>().Current.ToLimits());
        services.AddSingleton<OperationProcessor>();
        services.AddSingleton<MessageActionService>();
        services.AddSingleton<AttachmentService>();
        services.AddSingleton<MessageReaderViewModel>();
        services.AddSingleton<DemoTranslationProvider>();
        services.AddSingleton<AzureTranslatorProvider>();
        services.AddSingleton<ITranslationProviderResolver, TranslationProviderResolver>();
        services.AddSingleton<TranslationService>();
        services.AddSingleton<App.Services.NewMailSoundPlayer>();
        services.AddSingleton<INewMailNotifier>(sp => sp.GetRequiredService<App.Services.NewMailSoundPlayer>());
        services.AddSingleton<IUiDispatcher, App.Services.UiDispatcher>();
        services.AddSingleton<ShellViewModel>();
        services.AddSingleton(new HttpClient { Timeout = TimeSpan.FromSeconds(30) });
        services.AddSingleton<App.Services.DialogService>();
        services.AddSingleton<IDialogService>(sp => sp.GetRequiredService<App.Services.DialogService>());
        services.AddSingleton<ISecretSettings, SecretSettings>();
        services.AddTransient<SettingsViewModel>();
        services.AddTransient<AddAccountViewModel>();
        return services.BuildServiceProvider();
    }

    /// <summary>Adds USER@localhost on the test server through the Add account form.</summary>
    public async Task<Account> AddAccountAsync(string user)
    {
        var form = AccountTests.Form(this, user);
        Account? added = null;
        form.AccountAdded += (_, a) => added = a;
        await form.AddCustomCommand.ExecuteAsync(null);
        return added ?? throw new InvalidOperationException(form.ErrorMessage);
    }

    public static async Task Until(Func<bool> condition, int seconds = 30)
    {
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < seconds * 1000, "Nie doczekano się stanu.");
            await Task.Delay(50);
        }
    }

    public void Dispose()
    {
        if (_services.IsValueCreated)
            ((IDisposable)_services.Value).Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Paths.Root, true);
    }
}
