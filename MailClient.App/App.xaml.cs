/*
 * Starts the desktop app: it creates the app folders, builds the service provider, initializes the
 * database and opens the main window, passing it either the init result or a user-facing error.
 * Before the window starts, toast notifications, a tray icon, instance activation and the
 * start-with-Windows setting are wired to the window, and their handlers run through its
 * dispatcher queue. A launch from a notification opens the referenced message once StartAsync
 * finishes. Launch failures and unhandled exceptions are written to a diagnostics file and shown
 * either in the main window or in a minimal fallback window.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.AppLifecycle;
using Microsoft.Windows.AppNotifications;
using MailClient.Application.Errors;
using MailClient.Application.Settings;
using MailClient.App.Services;
using MailClient.Infrastructure;
using MailClient.Infrastructure.Persistence;

namespace MailClient.App;

public sealed partial class App : Microsoft.UI.Xaml.Application, IDisposable
{
    /// <summary>
    /// Stays null until OnLaunched creates the window; OnUnhandledException and
    /// OpenFromNotificationAsync check it to tell early failures apart.
    /// </summary>
    private MainWindow? _window;
    /// <summary>
    /// Null until OnLaunched runs, so WriteDiagnostics falls back to a folder it builds itself.
    /// </summary>
    private AppPaths? _paths;
    /// <summary>
    /// Owned by the app and released in Dispose when the main window closes.
    /// </summary>
    private TrayIcon? _tray;

    /// <summary>
    /// Holds null until OnLaunched assigns it, so nothing may resolve services before launch.
    /// </summary>
    public static IServiceProvider Services { get; private set; } = null!;

    public App()
    {
        InitializeComponent();
        UnhandledException += OnUnhandledException;
        // Marks every unobserved task exception as observed, so it is not escalated further.
        TaskScheduler.UnobservedTaskException += (_, e) => e.SetObserved();
    }

    protected override async void OnLaunched(LaunchActivatedEventArgs args)
    {
        try
        {
            _paths = new AppPaths();
            _paths.EnsureCreated();
            // Set before the service provider and window exist, so any WebView2 created later
            // finds this data folder.
            Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", _paths.WebViewData);
            Services = AppHost.Build(_paths);

            DatabaseInitResult? init = null;
            UserFacingError? initError = null;
            try
            {
                // If this throws, init stays null and initError is set instead; the window is
                // still created with both values and receives whichever one applies.
                init = await Services.GetRequiredService<SqliteDatabase>().InitializeAsync();
            }
            catch (Exception ex) when (ex is not OutOfMemoryException)
            {
                WriteDiagnostics(ex);
                initError = ErrorClassifier.ToUserError(ex);
            }

            _window = new MainWindow(Services, init, initError);
            // Closing the main window disposes the tray icon through Shutdown.
            _window.Closed += (_, _) => Shutdown();

            // Handlers are wired before the window is shown or started, so tray, notification and
            // activation events that arrive during StartAsync already reach the window. Register()
            // in it also comes before the activation is read: a notification's arguments need it.
            SetUpBackgroundServices();

            // Uruchomienie z powiadomienia (klik w powiadomienie o nowej poczcie):
            // AppInstance.GetActivatedEventArgs() niesie przekazane argumenty
            // powiadomienia.
            var activation = AppInstance.GetCurrent().GetActivatedEventArgs();
            // Arguments are read only when the process was launched by clicking a notification;
            // any other activation gives null.
            IDictionary<string, string>? launchArgs =
                activation.Kind == ExtendedActivationKind.AppNotification
                    ? (activation.Data as AppNotificationActivatedEventArgs)?.Arguments
                    : null;
            // Uruchomiony z Windows (autostart) → okno nie jest pokazywane od razu.
            bool startedInBackground = launchArgs is null
                && Environment.GetCommandLineArgs().Contains("--background", StringComparer.OrdinalIgnoreCase);
            if (!startedInBackground)
            {
                _window.Activate();
            }

            // Runs whether or not the window was shown, so a hidden start still does its
            // background work.
            await _window.StartAsync();
            if (launchArgs is not null)
            {
                // Awaited only after StartAsync, so the window has loaded before it opens the
                // message.
                await OpenFromNotificationAsync(launchArgs);
            }
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            WriteDiagnostics(ex);
            ShowStartupFailure();
        }
    }

    /// <summary>
    /// Powiadomienia o nowej poczcie (natywne Windows toasts), ikona w zasobniku
    /// (otwarcie/synchronizacja/zamknięcie) oraz autostart z systemu zgodnie
    /// z ustawieniem.
    /// </summary>
    private void SetUpBackgroundServices()
    {
        // The lambdas below capture this non-null local rather than reading the field when they
        // fire.
        MainWindow window = _window!;
        ISettingsStore settings = Services.GetRequiredService<ISettingsStore>();
        NewMailSoundPlayer sounds = Services.GetRequiredService<NewMailSoundPlayer>();

        try
        {
            AppNotificationManager.Default.NotificationInvoked += (_, args) =>
            {
                var arguments = args.Arguments;
                // The arguments are copied before TryEnqueue, and the message is opened on the
                // window's UI thread.
                window.DispatcherQueue.TryEnqueue(async () =>
                    await OpenFromNotificationAsync(arguments));
            };
            // Register comes after the handler is attached. ToastsAvailable is set only if
            // Register did not throw, so a failure leaves sounds in their default mode.
            AppNotificationManager.Default.Register();
            sounds.ToastsAvailable = true;
        }
        catch (Exception ex) when (ex is COMException or InvalidOperationException or UnauthorizedAccessException)
        {
            // Powiadomienia systemowe niedostępne.
            WriteDiagnostics(ex);
        }

        // The icon file is resolved next to the executable, not from the current working
        // directory.
        _tray = new TrayIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico"),
            "PelleVia – nasłuch nowej poczty");
        _tray.OpenRequested += (_, _) => window.ShowAndActivate();
        _tray.SyncRequested += (_, _) =>
        {
            // Checking CanExecute first means a tray click is ignored while the command is
            // unavailable.
            if (window.ViewModel.SyncNowCommand.CanExecute(null))
            {
                window.ViewModel.SyncNowCommand.Execute(null);
            }
        };
        _tray.ExitRequested += (_, _) => window.ExitApplication();

        // Aktywacja istniejącej instancji: otwarcie wiadomości z powiadomienia
        // albo pokazanie okna.
        AppInstance.GetCurrent().Activated += (_, args) =>
        {
            // Activations from a second launch are handled on the UI thread; any kind other than a
            // notification just brings the window forward.
            window.DispatcherQueue.TryEnqueue(async () =>
            {
                if (args.Kind == ExtendedActivationKind.AppNotification
                    && args.Data is AppNotificationActivatedEventArgs toast)
                {
                    await OpenFromNotificationAsync(toast.Arguments);
                }
                else
                {
                    window.ShowAndActivate();
                }
            });
        };

        // Applied once at startup and again on every settings change, so the registration follows
        // the current value.
        StartupRegistration.Apply(settings.Current.StartWithWindows);
        settings.Changed += (_, s) => StartupRegistration.Apply(s.StartWithWindows);
    }

    /// <summary>Otwiera wiadomość wskazaną przez powiadomienie z Windows.</summary>
    private async Task OpenFromNotificationAsync(IDictionary<string, string> arguments)
    {
        // A notification that arrives before the window exists is dropped.
        if (_window is null)
        {
            return;
        }
        // Each id is null when missing or unparsable; the window receives the nulls as they are.
        await _window.OpenFromNotificationAsync(
            LongArg(arguments, "folderId"),
            LongArg(arguments, "messageId"));
    }

    /// <summary>Zamknięcie okna: zwalnia ikonę w zasobniku.</summary>
    private void Shutdown() => Dispose();

    public void Dispose()
    {
        _tray?.Dispose();
        _tray = null;
    }

    private void OnUnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        WriteDiagnostics(e.Exception);
        // Both branches mark the exception handled, so the app keeps running and shows an error
        // instead of terminating.
        if (_window is null)
        {
            // Wyjątek przed utworzeniem okna głównego: pokazywane jest minimalne okno błędu.
            e.Handled = true;
            ShowStartupFailure();
            return;
        }
        e.Handled = true;
        _window.ShowFatalError(ErrorClassifier.ToUserError(e.Exception));
    }

    /// <summary>
    /// Zapisuje techniczną diagnostykę (do %LOCALAPPDATA%\PelleVia) przydatną
    /// przy zgłoszeniach. Nie zawiera danych użytkownika/skrzynki.
    /// </summary>
    private void WriteDiagnostics(Exception exception)
    {
        try
        {
            // Falls back to a folder under local app data when the exception came before AppPaths
            // was created.
            string dir = _paths?.Root
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelleVia");
            Directory.CreateDirectory(dir);
            // Holds a round-trip UTC timestamp, the exception type and stack trace, and one level
            // of inner exception. Exception messages are not written.
            string content = $"{DateTimeOffset.UtcNow:O}\n{exception.GetType().FullName}\n{exception.StackTrace}\n"
                             + (exception.InnerException is { } inner
                                 ? $"Inner: {inner.GetType().FullName}\n{inner.StackTrace}\n"
                                 : string.Empty);
            // Each call overwrites the file, so only the latest exception is kept.
            File.WriteAllText(Path.Combine(dir, "diagnostyka-startu.txt"), content);
        }
        catch (IOException)
        {
            // brak uprawnień/miejsca – diagnostyka jest best-effort
        }
        catch (UnauthorizedAccessException)
        {
            // j.w.
        }
    }

    /// <summary>
    /// Minimalne okno błędu (bez MainWindow) na wypadek awarii wczesnego startu.
    /// </summary>
    private static void ShowStartupFailure()
    {
        // Built in code without MainWindow so that it still works when the services or the main
        // window failed; the subtitle style comes from the application resources.
        var window = new Window { Title = "Poczta – błąd uruchomienia" };
        var panel = new StackPanel { Spacing = 12, Padding = new Thickness(32), MaxWidth = 560 };
        panel.Children.Add(new TextBlock
        {
            Text = "Nie udało się uruchomić aplikacji",
            Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources["SubtitleTextBlockStyle"],
        });
        panel.Children.Add(new TextBlock
        {
            Text = "Wystąpił błąd podczas uruchamiania. Szczegóły techniczne (bez Twoich danych) "
                   + "zapisano w pliku %LOCALAPPDATA%\\PelleVia\\diagnostyka-startu.txt. "
                   + "Uruchom aplikację ponownie. Jeśli problem się powtarza, dołącz ten plik do zgłoszenia.",
            TextWrapping = TextWrapping.Wrap,
        });
        var close = new Button { Content = "Zamknij" };
        // Closing this window is the only action it offers.
        close.Click += (_, _) => window.Close();
        panel.Children.Add(close);
        window.Content = panel;
        window.Activate();
    }

    /// <summary>
    /// Argument powiadomienia typu long (messageId/folderId); null gdy
    /// nieobecny lub niepoprawny.
    /// </summary>
    internal static long? LongArg(IDictionary<string, string> args, string key) =>
        args.TryGetValue(key, out string? raw)
        && long.TryParse(raw, System.Globalization.NumberStyles.None,
            System.Globalization.CultureInfo.InvariantCulture, out long value)
            ? value
            : null;
}
