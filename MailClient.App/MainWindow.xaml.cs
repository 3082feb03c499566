/*
 * Hosts the main mail window: the constructor wires the shell view model, settings, link handling
 * and child windows, then StartAsync creates the web view core and initialises the view model.
 * Bindings are pushed in code: any property change on the shell view model, or on the reader it
 * currently exposes, re-runs UpdateViewModelBindings or UpdateReaderBindings, which copy every
 * value and command onto named controls. Message bodies go to a WebView2 control, which is
 * navigated only when the HTML string instance changes; when translated HTML is present, scripts
 * run after navigation rewrite the page to the translated heading and body. Compose, settings and
 * add-account windows are held in fields, so activation brings them forward and closing this
 * window closes them.
 */
using System.ComponentModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using M = MailClient.App.Ui;
using MailClient.Application.Errors;
using MailClient.Application.Settings;
using MailClient.App.Services;
using MailClient.App.Views;
using MailClient.Infrastructure.Persistence;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;
using WinRT.Interop;

namespace MailClient.App;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// The reader whose PropertyChanged this window is subscribed to; it is swapped when the shell
    /// exposes a different reader instance.
    /// </summary>
    private MessageReaderViewModel? _boundReader;
    private readonly IServiceProvider _services;
    private ComposeWindow? _composeWindow;
    private SettingsWindow? _settingsWindow;
    private AddAccountWindow? _addAccountWindow;
    /// <summary>
    /// The HTML last passed to NavigateToString, compared by reference so that unrelated reader
    /// property changes do not reload the web view.
    /// </summary>
    private string? _shownHtml;
    /// <summary>
    /// Set only by ExitApplication so the Closing handler lets the close go through instead of
    /// hiding the window.
    /// </summary>
    private bool _exiting;

    /// <summary>A failed database start arrives as initError and is shown in the banner.</summary>
    public MainWindow(IServiceProvider services, DatabaseInitResult? init, UserFacingError? initError)
    {
        InitializeComponent();
        _services = services;
        ViewModel = services.GetRequiredService<ShellViewModel>();
        // The banner is set before InitializeBindings, so the first binding pass already shows a
        // start-up error.
        ViewModel.Banner = initError;
        NotificationService.Instance.AttachMainWindowViewModel(ViewModel);
        InitializeBindings();
        ViewModel.ComposeRequested += (_, request) => OpenCompose(request);
        ViewModel.AddAccountRequested += (_, _) => OpenAddAccount();
        ViewModel.Reader.PreviewRequested += async (_, preview) =>
            await AttachmentPreviewDialog.ShowAsync(preview, Content.XamlRoot, RootGrid.ActualTheme);
        MessageList.ContainerContentChanging += (sender, e) =>
        {
            // Loading more starts a few rows before the end: with 50 messages, realising the
            // container for index 45 or later triggers it. With fewer than 5 messages the
            // threshold is negative, so any row triggers it, and OnMessageListNearBottom filters
            // out repeats.
            if (e.ItemIndex >= ViewModel.Messages.Count - 5)
                OnMessageListNearBottom(sender, EventArgs.Empty);
        };
        // Links clicked in a message open in the default browser, never inside the reader.
        var links = services.GetRequiredService<ILinkLauncher>();
        WebViewReader.NavigationStarting += (sender, e) =>
        {
            // The prefix test covers both http and https links; other schemes, such as the
            // NavigateToString pages, continue to load in the web view.
            if (e.Uri.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                _ = links.OpenAsync(new Uri(e.Uri));
            }
        };
        var dialogs = services.GetRequiredService<DialogService>();
        // Dialogs are re-parented to this window each time it is activated.
        Activated += (_, _) => dialogs.Owner = this;
        var settings = services.GetRequiredService<ISettingsStore>();
        // The theme is applied once from the stored settings and again on every settings change.
        RootGrid.RequestedTheme = (ElementTheme)settings.Current.Theme;
        settings.Changed += (_, s) => RootGrid.RequestedTheme = (ElementTheme)s.Theme;
        // With "keep running in background" closing only hides the window; the tray's Exit ends the app.
        AppWindow.Closing += (_, e) =>
        {
            // ExitApplication sets _exiting first, so its Close is not turned into a hide.
            if (!_exiting && settings.Current.KeepRunningInBackground)
            {
                e.Cancel = true;
                AppWindow.Hide();
            }
        };

        ExtendsContentIntoTitleBar = true;

        AppWindow.Resize(new Windows.Graphics.SizeInt32(1200, 800));
        // Only an overlapped presenter is maximized; any other presenter keeps the 1200 by 800
        // size set above.
        if (AppWindow.Presenter is OverlappedPresenter p)
        {
            p.Maximize();
        }

        Activated += OnActivated;
        Closed += OnClosed;
    }

    public ShellViewModel ViewModel { get; }

    public MessageReaderViewModel Reader => ViewModel.Reader;

    /// <summary>
    /// Creates the reader's web view core (WebView2 makes none on its own without a Source) and
    /// initialises the view model and sync, also when the window stays hidden.
    /// </summary>
    public async Task StartAsync()
    {
        await WebViewReader.EnsureCoreWebView2Async();
        await ViewModel.InitializeAsync();
    }

    /// <summary>
    /// The window is shown first so the message opens in a visible window, also when it was hidden
    /// in the tray.
    /// </summary>
    public async Task OpenFromNotificationAsync(long? folderId, long? messageId)
    {
        ShowAndActivate();
        await ViewModel.OpenMessageAsync(folderId, messageId);
    }

    public void ShowAndActivate()
    {
        AppWindow.Show();
        Activate();
    }

    public void ExitApplication()
    {
        _exiting = true;
        Close();
        Microsoft.UI.Xaml.Application.Current.Exit();
    }

    /// <summary>
    /// Puts the error in the banner and brings the window forward even if it was hidden.
    /// </summary>
    public void ShowFatalError(UserFacingError error)
    {
        ViewModel.Banner = error;
        ShowAndActivate();
    }

    /// <summary>
    /// Each request creates a new compose window; the field holds only the most recent one, and
    /// that is the one OnActivated and OnClosed reach.
    /// </summary>
    private void OpenCompose(ComposeRequest request)
    {
        var composeWindow = new ComposeWindow(_services.GetRequiredService<ComposeViewModel>(),
            ViewModel.Accounts.Select(a => a.Account).ToList(), request, ViewModel.SelectedFolder?.Owner.Account);
        _composeWindow = composeWindow;
        composeWindow.Closed += (_, _) => _composeWindow = null;
        composeWindow.Activate();
    }

    private void OnSettingsClicked(object sender, RoutedEventArgs e)
    {
        // Only one settings window exists at a time; a second click activates the existing one,
        // and the Closed handler clears the field so the next click builds a new one.
        if (_settingsWindow is null)
        {
            var settingsWindow = new SettingsWindow(_services.GetRequiredService<SettingsViewModel>());
            _settingsWindow = settingsWindow;
            settingsWindow.Closed += (_, _) => _settingsWindow = null;
        }
        _settingsWindow.Activate();
    }

    private void OpenAddAccount()
    {
        if (_addAccountWindow is null)
        {
            var addAccountWindow = new AddAccountWindow(_services.GetRequiredService<AddAccountViewModel>());
            _addAccountWindow = addAccountWindow;
            addAccountWindow.Closed += (_, _) => _addAccountWindow = null;
            // Adding an account starts a sync so its folders and messages appear without a manual
            // refresh.
            addAccountWindow.ViewModel.AccountAdded += (_, _) => ViewModel.SyncNowCommand.Execute(null);
        }
        _addAccountWindow.Activate();
    }

    private void OnFolderClicked(object sender, ItemClickEventArgs e) => ViewModel.SelectedFolder = (FolderNodeViewModel)e.ClickedItem;

    private void OnDraftClicked(object sender, ItemClickEventArgs e) => ViewModel.OpenDraftCommand.Execute(e.ClickedItem);

    private void OnPreviewAttachment(object sender, RoutedEventArgs e) =>
        Reader.PreviewAttachmentCommand.Execute(((FrameworkElement)sender).DataContext);

    private void OnSaveAttachment(object sender, RoutedEventArgs e) =>
        Reader.SaveAttachmentCommand.Execute(((FrameworkElement)sender).DataContext);

    private void InitializeBindings()
    {
        ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        UpdateViewModelBindings();
    }

    /// <summary>
    /// Any property change, whatever its name, re-runs the whole binding pass.
    /// </summary>
    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateViewModelBindings();

    private void OnReaderPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateReaderBindings(_boundReader);

    private void UpdateViewModelBindings()
    {
        ComposeButton.Command = ViewModel.ComposeCommand;
        NoAccountsPanel.Visibility = M.Visible(ViewModel.ShowNoAccounts);
        AddAccountButton.Command = ViewModel.AddAccountCommand;

        // When the shell exposes a new reader, the old one is unsubscribed first so stale readers
        // no longer drive the reader controls.
        if (!ReferenceEquals(_boundReader, ViewModel.Reader))
        {
            if (_boundReader is not null)
                _boundReader.PropertyChanged -= OnReaderPropertyChanged;
            _boundReader = ViewModel.Reader;
            if (_boundReader is not null)
                _boundReader.PropertyChanged += OnReaderPropertyChanged;
        }
        // Runs on every shell change, not just when the reader changes, so reader controls also
        // refresh whenever shell properties change.
        UpdateReaderBindings(_boundReader);

        var banner = ViewModel.Banner;
        if (banner is not null)
        {
            BannerBar.Title = banner.Title;
            // Inside this branch banner is non-null, so the bar is always opened here. In the else
            // branch the bar is closed and its text cleared.
            BannerBar.IsOpen = M.IsNotNull(banner);
            BannerBar.Message = M.BannerMessage(banner);
        }
        else
        {
            BannerBar.IsOpen = false;
            BannerBar.Title = null;
            BannerBar.Message = null;
        }

        MessageList.ItemsSource = ViewModel.Messages;
        MessageList.SelectedItem = ViewModel.SelectedMessage;
        ListLoadingRing.Visibility = M.State(ViewModel.ListState, ViewState.Loading);
        ListErrorPanel.Visibility = M.State(ViewModel.ListState, ViewState.Error);
        ListEmptyPanel.Visibility = M.State(ViewModel.ListState, ViewState.Empty);
        DraftList.ItemsSource = ViewModel.LocalDrafts;
        DraftList.Visibility = M.Visible(ViewModel.IsShowingDrafts);
        ListIdlePanel.Visibility = M.State(ViewModel.ListState, ViewState.Idle);
        ListOfflinePanel.Visibility = M.State(ViewModel.ListState, ViewState.Offline);
        MessageListPanel.Visibility = M.State(ViewModel.ListState, ViewState.Ready);
        ListFooter.Visibility = M.State(ViewModel.ListState, ViewState.Ready);
        ListStateText.Text = ViewModel.ListStateText;
        RetrySyncButton.Command = ViewModel.SyncNowCommand;
        LoadMoreButton.Visibility = M.Visible(ViewModel.CanLoadMore);
        LoadMoreButton.Command = ViewModel.LoadMoreCommand;
        ListTitleText.Text = ViewModel.ListTitle;
        SyncButton.Command = ViewModel.SyncNowCommand;
        SearchActivePanel.Visibility = M.Visible(ViewModel.IsSearchActive);
        RefreshButton.Command = ViewModel.SyncNowCommand;
    }

    /// <summary>
    /// With no reader, the reader controls keep whatever values they were last given.
    /// </summary>
    private void UpdateReaderBindings(MessageReaderViewModel? reader)
    {
        if (reader is null)
        {
            return;
        }

        ReaderPanel.Visibility = M.Visible(reader.HasMessage);
        BlockedImagesBar.IsOpen = reader.HasBlockedImages;
        BlockedImagesBar.Message = M.BlockedImagesText(reader.BlockedImagesCount);
        TranslationPanel.Visibility = M.Visible(reader.IsTranslationVisible);
        AttachmentsList.ItemsSource = reader.Attachments;

        ReaderLoadingRing.Visibility = M.State(reader.State, ViewState.Loading);
        ReaderErrorPanel.Visibility = M.State(reader.State, ViewState.Error);
        ReaderEmptyPanel.Visibility = M.State(reader.State, ViewState.Empty);
        ReaderHeader.Visibility = M.State(reader.State, ViewState.Ready);
        ReaderBody.Visibility = M.State(reader.State, ViewState.Ready);
        ReaderIdlePanel.Visibility = M.State(reader.State, ViewState.Idle);
        ReaderStateText.Text = reader.StateMessage;

        WebViewReader.Visibility = M.Collapsed(reader.ShowPlainText);
        PlainTextScroll.Visibility = M.Visible(reader.ShowPlainText);
        PlainTextBlock.Text = reader.PlainText;
        // A completed translation replaces the body in the web view until it is hidden.
        var html = reader.TranslatedHtml ?? reader.BodyHtml;
        // Example: after OnMessageSelected sets _shownHtml to null, a stored body string differs
        // by reference and is navigated; if the body is still null, null equals null and the blank
        // page loaded by OnMessageSelected stays.
        if (!ReferenceEquals(_shownHtml, html))
        {
            _shownHtml = html;
            WebViewReader.NavigateToString(html ?? "<html><body></body></html>");
        }

        TranslationBar.CloseButtonCommand = reader.HideTranslationCommand;
        TranslationBar.Title = M.TranslationTitle(reader.TranslationState, reader.IsDemoTranslation);
        TranslationBar.Severity = M.TranslationSeverity(reader.TranslationState, reader.IsDemoTranslation);
        TranslationBar.Message = reader.TranslationInfo;
        TranslationProgress.Visibility = M.Translation(reader.TranslationState, TranslationState.Translating);
        TranslateCancelButton.Visibility = M.Translation(reader.TranslationState, TranslationState.Translating);
        TranslatedContent.Visibility = M.Translation(reader.TranslationState, TranslationState.Completed);
        TranslatedSubjectText.Text = reader.TranslatedSubject;
        TranslatedBodyText.Text = reader.TranslatedBody;
        TranslateCancelButton.Command = reader.TranslateCancelCommand;
        LoadImagesButton.Command = reader.LoadExternalImagesCommand;

        SubjectText.Text = reader.Subject;
        SenderTextBlock.Text = reader.SenderText;
        RecipientsTextBlock.Text = reader.RecipientsText;
        DateTextBlock.Text = reader.DateText;

        ReplyButton.Command = reader.ReplyCommand;
        ReplyAllButton.Command = reader.ReplyAllCommand;
        ForwardButton.Command = reader.ForwardCommand;
        TranslateButton.Command = reader.TranslateCommand;
        FlagButton.Label = M.FlagLabel(reader.IsFlagged);
        FlagButton.Command = reader.ToggleFlagCommand;
        DeleteButton.Command = reader.DeleteCommand;
        ReadButton.Label = M.ReadLabel(reader.IsRead);
        ReadButton.Command = reader.ToggleReadCommand;
        RestoreButton.Command = reader.RestoreCommand;
        RestoreButton.Visibility = M.Visible(reader.IsInTrash);
        PlainTextButton.Label = M.PlainTextLabel(reader.ShowPlainText);
        PlainTextButton.Command = reader.TogglePlainTextCommand;
    }

    /// <summary>
    /// Runs only for the first activation because it unsubscribes itself at once; without that,
    /// every activation would call InitializeAsync again.
    /// </summary>
    private async void OnActivated(object sender, WindowActivatedEventArgs args)
    {
        Activated -= OnActivated;

        // On that first activation, any open child windows are brought forward with the main
        // window.
        if (args.WindowActivationState != WindowActivationState.Deactivated)
        {
            if (_composeWindow != null)
                _composeWindow.Activate();

            if (_settingsWindow != null)
                _settingsWindow.Activate();

            if (_addAccountWindow != null)
                _addAccountWindow.Activate();
        }

        await ViewModel.InitializeAsync();
    }

    /// <summary>
    /// Child windows are closed with the main window and their fields cleared, so no reference to a
    /// closed window remains.
    /// </summary>
    private void OnClosed(object sender, WindowEventArgs args)
    {
        if (_composeWindow != null)
        {
            _composeWindow.Close();
            _composeWindow = null;
        }

        if (_settingsWindow != null)
        {
            _settingsWindow.Close();
            _settingsWindow = null;
        }

        if (_addAccountWindow != null)
        {
            _addAccountWindow.Close();
            _addAccountWindow = null;
        }
    }

    private async void OnMessageListNearBottom(object? sender, EventArgs e)
    {
        // Near-bottom events arrive for many rows; this guard stops a second load from starting
        // while one runs or when nothing is left.
        if (!ViewModel.CanLoadMore || ViewModel.LoadMoreCommand.IsRunning)
        {
            return;
        }

        await ViewModel.LoadMoreCommand.ExecuteAsync(null);
    }

    private async void WebViewReader_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // Only translated pages are rewritten; an untranslated body is left exactly as navigated.
        if (ViewModel.Reader is MessageReaderViewModel reader && !string.IsNullOrWhiteSpace(reader.TranslatedHtml))
        {
            // The subject is HTML-encoded and then turned into a JSON string literal, so it is
            // shown as text inside innerHTML and cannot end the script string. Example: A<b>
            // becomes the literal "A&lt;b&gt;".
            var safeSubject = JsonSerializer.Serialize(System.Net.WebUtility.HtmlEncode(reader.TranslatedSubject ?? string.Empty));
            // The XPath query finds the first h1 and replaces its content; without one, a new h1
            // is inserted before the body's first child.
            var headingScript = $"var h1 = document.evaluate('//h1', document, null, XPathResult.ORDERED_NODE_SNAPSHOT_TYPE, null ); if (h1.snapshotLength > 0) {{ h1.snapshotItem(0).innerHTML = {safeSubject}; }} else {{ var b = document.body; var newNode = document.createElement('h1'); newNode.innerHTML = {safeSubject}; b.insertBefore(newNode, b.firstChild); }}";
            await WebViewReader.CoreWebView2.ExecuteScriptAsync(headingScript);
            
            // Must run after headingScript. It removes every body child except H1, PRE and SCRIPT nodes, so
            // only the translated subject heading and body remain.
            var cleanupScript = "var b = document.querySelector('body'); if(b) { [...document.body.childNodes].forEach(node => { if(node.nodeName!=='H1' && node.nodeName!=='PRE' && node.nodeName!=='SCRIPT') { node.remove(); } }); }";
            await WebViewReader.CoreWebView2.ExecuteScriptAsync(cleanupScript);
        }
    }

    private void OnMessageSelected(object sender, SelectionChangedEventArgs e)
    {
        // The as cast gives null when nothing is selected, which clears the reader.
        ViewModel.SelectedMessage = MessageList.SelectedItem as MessageItemViewModel;
        if (ViewModel.SelectedMessage is null)
        {
            ViewModel.Reader.Clear();
            return;
        }

        // Loads an empty page with a transparent background. Its NavigationCompleted then triggers
        // the translation script above. It comes before Open, whose body (at once when stored)
        // replaces it.
        WebViewReader.NavigateToString($"<html><head><style>body {{background-color: transparent;}}</style></head><body></body></html>");
        // Clearing the remembered HTML makes the next binding pass navigate to the new message's
        // body even if it is the same string instance as before.
        _shownHtml = null;
        ViewModel.Reader.Open(ViewModel.SelectedMessage.Summary);
        // The reader scrolls back to the top without animation, so a new message never opens
        // partway down.
        ReaderScroll.ChangeView(null, 0, null, disableAnimation: true);
    }
}
