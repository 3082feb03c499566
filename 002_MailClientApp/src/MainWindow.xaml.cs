using System.ComponentModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using MailClient.App.Ui;
using MailClient.App.Views;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;
using WinRT.Interop;

namespace MailClient.App;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Tracks the reader whose PropertyChanged this window is subscribed to, so a swapped Reader
    /// can be unhooked before the new one is hooked.
    /// </summary>
    private MessageReaderViewModel? _boundReader;

    public MainWindow(MainWindowViewModel viewModel, ComposeWindow composeWindow, SettingsWindow settingsWindow, AddAccountWindow addAccountWindow)
    {
        InitializeComponent();
        ViewModel = viewModel;
        NotificationService.Instance.AttachMainWindowViewModel(ViewModel);
        InitializeBindings();
        _composeWindow = composeWindow;
        // Each child window clears its own field once closed, so later Activate or Close calls
        // skip a window that is already gone.
        composeWindow.Closed += (_, _) => _composeWindow = null;
        _settingsWindow = settingsWindow;
        settingsWindow.Closed += (_, _) => _settingsWindow = null;
        _addAccountWindow = addAccountWindow;
        addAccountWindow.Closed += (_, _) => _addAccountWindow = null;

        // The content draws into the title bar area, so the XAML has to supply the drag region and
        // caption spacing.
        ExtendsContentIntoTitleBar = true;

        // The 1200x800 size is the restore size. The presenter then maximizes, so the first view
        // is maximized.
        AppWindow.Resize(new Windows.Graphics.SizeInt32(1200, 800));
        if (AppWindow.Presenter is OverlappedPresenter p)
        {
            p.Maximize();
        }

        Activated += OnActivated;
        this.Closed += OnClosed;
    }

    private void InitializeBindings()
    {
        ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        UpdateViewModelBindings();
    }

    /// <summary>
    /// Any view-model property change re-applies every binding, not only the one named in
    /// e.PropertyName.
    /// </summary>
    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateViewModelBindings();

    private void OnReaderPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateReaderBindings(_boundReader);

    private void UpdateViewModelBindings()
    {
        ComposeButton.Command = ViewModel.ComposeCommand;
        NoAccountsPanel.Visibility = M.Visible(ViewModel.ShowNoAccounts);
        AddAccountButton.Command = ViewModel.AddAccountCommand;

        // Rehooks only when the Reader instance changes. Otherwise each property change would
        // stack another handler on the same reader.
        if (!ReferenceEquals(_boundReader, ViewModel.Reader))
        {
            if (_boundReader is not null)
                _boundReader.PropertyChanged -= OnReaderPropertyChanged;
            _boundReader = ViewModel.Reader;
            if (_boundReader is not null)
                _boundReader.PropertyChanged += OnReaderPropertyChanged;
        }
        // Runs even when the reader is unchanged, so reader-driven controls stay current after any
        // view-model change.
        UpdateReaderBindings(_boundReader);

        var banner = ViewModel.Banner;
        if (banner is not null)
        {
            BannerBar.Title = banner.Title;
            // Inside this branch banner is non-null, so the bar is always opened here. In the else
            // branch IsOpen is left as it was, and only the text is cleared.
            BannerBar.IsOpen = M.IsNotNull(banner);
            BannerBar.Message = M.BannerMessage(banner);
        }
        else
        {
            BannerBar.Title = null;
            BannerBar.Message = null;
        }

        MessageList.ItemsSource = ViewModel.Messages;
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
    /// A null reader leaves every reader control with its last values rather than resetting them.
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

        // WebViewReader and PlainTextScroll are toggled from the same flag, so exactly one of them
        // is visible.
        WebViewReader.Visibility = M.Collapsed(reader.ShowPlainText);
        PlainTextScroll.Visibility = M.Visible(reader.ShowPlainText);
        PlainTextBlock.Text = reader.PlainText;

        TranslationBar.CloseButtonCommand = reader.HideTranslationCommand;
        TranslationBar.Title = M.TranslationTitle(reader.TranslationState, reader.IsDemoTranslation);
        TranslationBar.Severity = M.TranslationSeverity(reader.TranslationState, reader.IsDemoTranslation);
        TranslationBar.Message = reader.TranslationInfo;
        TranslationProgress.Visibility = M.Translation(reader.TranslationState, TranslationState.Translating);
        TranslateCancelButton.Visibility = M.Translation(reader.TranslationState, TranslationState.Translating);
        TranslatedContent.Visibility = M.Translation(reader.TranslationState, TranslationState.Translated);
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

    private async void OnActivated(object sender, WindowActivatedEventArgs args)
    {
        // Unsubscribes on the first call, so the body runs once per window lifetime, even if that
        // first event is a deactivation.
        this.Activated -= OnActivated;

        if (args.WindowActivationState != WindowActivationState.Deactivated)
        {
            if (_composeWindow != null)
                _composeWindow.Activate();

            if (_settingsWindow != null)
                _settingsWindow.Activate();

            if (_addAccountWindow != null)
                _addAccountWindow.Activate();
        }

        // The view model is initialized on first activation rather than in the constructor, so the
        // window is already shown while it loads.
        await ViewModel.InitializeAsync();
    }

    /// <summary>
    /// Closing the main window also closes any child windows still open, so none outlives it.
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

    private async void OnFolderListNearBottom(object? sender, EventArgs e)
    {
        // Skips the call when nothing remains or a load is still running, because near-bottom
        // events can fire repeatedly while scrolling.
        if (!ViewModel.CanLoadMore || ViewModel.LoadMoreCommand.IsRunning)
        {
            return;
        }

        await ViewModel.LoadMoreCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Runs after every navigation, including the blank page loaded on selection. It only acts when
    /// translated HTML exists.
    /// </summary>
    private async void WebViewReader_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        if (ViewModel.Reader is MessageReaderViewModel m && !string.IsNullOrWhiteSpace(m.TranslatedHtml))
        {
            // The subject is HTML-encoded before it is assigned to innerHTML, then JSON-serialized
            // so it lands as a quoted JS string literal.
            var safeT = JsonSerializer.Serialize(System.Net.WebUtility.HtmlEncode(m.TranslatedSubject ?? string.Empty));
            // Replaces the text of the first h1, or inserts a new h1 at the top of the body when
            // none exists.
            var script1 = $"var h1 = document.evaluate('//h1', document, null, XPathResult.ORDERED_NODE_SNAPSHOT_TYPE, null ); if (h1.snapshotLength > 0) {{ h1.snapshotItem(0).innerHTML = {safeT}; }} else {{ var b = document.body; var newNode = document.createElement('h1'); newNode.innerHTML = {safeT}; b.insertBefore(newNode, b.firstChild); }}";
            await WebViewReader.CoreWebView2.ExecuteScriptAsync(script1);
            
            // Must run after script1. It removes every body child except H1 and SCRIPT nodes, so
            // only the translated subject heading remains.
            var script2 = "var b = document.querySelector('body'); if(b) { [...document.body.childNodes].forEach(node => { if(node.nodeName!=='H1' && node.nodeName!=='SCRIPT') { node.remove(); } }); }";
            await WebViewReader.CoreWebView2.ExecuteScriptAsync(script2);
        }
    }

    private void OnMessageSelected(object sender, SelectionChangedEventArgs e)
    {
        // A null selection clears the reader instead of opening anything.
        if (ViewModel.SelectedMessage is null)
        {
            ViewModel.Reader.Clear();
            return;
        }

        ViewModel.Reader.Open(ViewModel.SelectedMessage.Message);
        // Scrolls the reader back to the top for each newly opened message.
        ReaderScroll.ChangeView(null, 0, null, disableAnimation: true);
        // Loads an empty page with a transparent background. Its NavigationCompleted then triggers
        // the translation script above.
        WebViewReader.NavigateToString($"<html><head><style>body {{background-color: transparent;}}</style></head><body></body></html>");
    }
}
