/*
 * Builds the app's dependency-injection container from the given AppPaths and returns the
 * resulting provider. It registers settings and retry limits, SQLite storage, the secret store and
 * OAuth, mail transport, sync and queued-operation services, translation, and UI services. Every
 * registration is a singleton except the settings, add-account and compose view models, which are
 * created anew on each request. Settings are read once here, while the container is built, to fix
 * the limits and the retry attempt count.
 */
using MailClient.Application.Abstractions;
using MailClient.Application.Accounts;
using MailClient.Application.Attachments;
using MailClient.Application.Operations;
using MailClient.Application.Resilience;
using MailClient.Application.Settings;
using MailClient.Application.Sync;
using MailClient.Application.Translation;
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
using Microsoft.Extensions.DependencyInjection;

namespace MailClient.App.Services;

public static class AppHost
{
    public static IServiceProvider Build(AppPaths paths)
    {
        // Fails before any file-backed store is created from the paths.
        ArgumentNullException.ThrowIfNull(paths);

        var services = new ServiceCollection();
        services.AddSingleton(paths);
        services.AddSingleton(TimeProvider.System);

        // Created directly rather than by the container so its current values can seed the limits
        // and retry registrations below.
        var settingsStore = new JsonSettingsStore(paths.Settings);
        services.AddSingleton<ISettingsStore>(settingsStore);
        services.AddSingleton(settingsStore.Current.ToLimits());
        // A with-expression copies the default retry options and replaces only MaxAttempts. For
        // example, a MaxRetryAttempts of 5 in settings gives RetryOptions.Default with five
        // attempts.
        services.AddSingleton(RetryOptions.Default with { MaxAttempts = settingsStore.Current.ToLimits().MaxRetryAttempts });
        services.AddSingleton<IJitterSource, RandomJitterSource>();
        services.AddSingleton<RetryPolicy>();

        services.AddSingleton(new SqliteDatabase(paths.Database));
        services.AddSingleton<SqliteMailStore>();
        // All five repository interfaces forward to the one SqliteMailStore singleton, so they
        // share a single instance. Registering each interface with the type itself would give each
        // its own instance.
        services.AddSingleton<IAccountRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IFolderRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IMessageRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IDraftRepository>(sp => sp.GetRequiredService<SqliteMailStore>());
        services.AddSingleton<IOperationRepository>(sp => sp.GetRequiredService<SqliteMailStore>());

        services.AddSingleton<ISecretStore>(new DpapiSecretStore(paths.Secrets));
        services.AddSingleton(OAuthOptions.Load(paths.OAuthConfig));
        // Both OAuth providers are registered under the same interface. Resolving
        // IEnumerable<IOAuthProvider> yields both, while resolving a single IOAuthProvider yields
        // the last one registered.
        services.AddSingleton<IOAuthProvider, GoogleOAuthProvider>();
        services.AddSingleton<IOAuthProvider, MicrosoftOAuthProvider>();
        services.AddSingleton<MailAuthenticator>();
        services.AddSingleton<IMailConnectionFactory, MailKitConnectionFactory>();
        services.AddSingleton<IInboxWatcher, MailKitInboxWatcher>();
        services.AddSingleton<IMailSender, MailKitSender>();

        services.AddSingleton<INetworkStatus, NetworkStatus>();
        services.AddSingleton<SyncService>();
        services.AddSingleton<OperationProcessor>();
        services.AddSingleton<MessageActionService>();
        services.AddSingleton<SendService>();
        services.AddSingleton<AttachmentService>();
        services.AddSingleton<AccountService>();

        services.AddSingleton<DemoTranslationProvider>();
        // A single HttpClient with a 30-second timeout is shared by every service that takes an
        // HttpClient.
        services.AddSingleton(new HttpClient { Timeout = TimeSpan.FromSeconds(30) });
        services.AddSingleton<AzureTranslatorProvider>();
        services.AddSingleton<ITranslationProviderResolver, TranslationProviderResolver>();
        services.AddSingleton<TranslationService>();

        services.AddSingleton<DialogService>();
        services.AddSingleton<IDialogService>(sp => sp.GetRequiredService<DialogService>());
        services.AddSingleton<IUiDispatcher, UiDispatcher>();
        services.AddSingleton<ILinkLauncher, LinkLauncher>();
        services.AddSingleton<ISecretSettings, SecretSettings>();
        services.AddSingleton<NewMailSoundPlayer>();
        services.AddSingleton<INewMailNotifier>(sp => sp.GetRequiredService<NewMailSoundPlayer>());
        services.AddSingleton<MessageReaderViewModel>();

        services.AddSingleton<ShellViewModel>();
        services.AddTransient<SettingsViewModel>();
        services.AddTransient<AddAccountViewModel>();
        // The queue delegate resolves ShellViewModel only when it is invoked, not when the compose
        // view model is created.
        services.AddTransient(sp => new ComposeViewModel(
            sp.GetRequiredService<SendService>(),
            sp.GetRequiredService<IDraftRepository>(),
            ct => sp.GetRequiredService<ShellViewModel>().ProcessQueueAsync(ct)));

        return services.BuildServiceProvider();
    }
}
