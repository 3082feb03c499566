/*
 * Drives the main mail window: it copies accounts and folders from the repositories into
 * observable trees, loads the selected folder's messages page by page, and runs the outgoing queue
 * and sync. Every server-facing run, queue processing or a full sync, goes through one semaphore,
 * so a compose window's send never overlaps a sync. Sync is started at initialization, on network
 * recovery, by the inbox watcher, by a periodic timer and by the user, always through
 * SyncNowCommand on the UI dispatcher. Folder selection and search changes start a new LoadAsync,
 * and its task is kept so callers can await the current load before selecting a message.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MailClient.Application.Abstractions;
using MailClient.Application.Errors;
using MailClient.Application.Operations;
using MailClient.Application.Resilience;
using MailClient.Application.Settings;
using MailClient.Application.Sync;
using MailClient.Domain.Model;
using MailClient.Presentation.Services;

namespace MailClient.Presentation.ViewModels;

/// <summary>Okno główne: drzewo folderów, lista wiadomości, synchronizacja i stan połączenia.</summary>
public sealed partial class ShellViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Messages added per "load more" step, and the smallest number read on a fresh load.
    /// </summary>
    private const int PageSize = 50;
    private readonly IAccountRepository _accounts;
    private readonly IFolderRepository _folders;
    private readonly IMessageRepository _messages;
    private readonly SyncService _sync;
    private readonly OperationProcessor _processor;
    private readonly IOperationRepository _operations;
    private readonly IDraftRepository _drafts;
    private readonly IInboxWatcher _watcher;
    private readonly INetworkStatus _network;
    private readonly INewMailNotifier _notifier;
    private readonly IUiDispatcher _dispatcher;
    private readonly ISettingsStore _settings;
    private readonly TimeProvider _time;
    /// <summary>
    /// Cancelled only by Dispose; it ends sync, the periodic loop and, through the linked source,
    /// the inbox watch.
    /// </summary>
    private readonly CancellationTokenSource _stop = new();
    /// <summary>
    /// Allows one server-facing run at a time; ProcessQueueAsync and SyncNowAsync both hold it
    /// while talking to the server.
    /// </summary>
    private readonly SemaphoreSlim _serverWork = new(1, 1);
    /// <summary>
    /// Replaced whenever watching restarts; cancelling the previous source stops the previous
    /// watch.
    /// </summary>
    private CancellationTokenSource? _watching;
    /// <summary>
    /// Cached by InitializeAsync, so the initialization body runs only once however often it is
    /// called.
    /// </summary>
    private Task? _initialization;
    /// <summary>
    /// The latest list load; OpenMessageAsync awaits it so the list is filled before a message is
    /// picked from it.
    /// </summary>
    private Task _loading = Task.CompletedTask;
    /// <summary>
    /// Set when sync is asked for during a running sync; the running loop checks it and makes one
    /// more pass.
    /// </summary>
    private bool _syncRequested;
    /// <summary>
    /// Account count the watcher was last started with; RefreshAccountsAsync restarts watching when
    /// the count differs.
    /// </summary>
    private int _watchedAccounts;

    [ObservableProperty] private FolderNodeViewModel? _selectedFolder;
    [ObservableProperty] private MessageItemViewModel? _selectedMessage;
    [ObservableProperty] private ViewState _listState;
    [ObservableProperty] private string _listStateText = "Wybierz folder z listy po lewej.";
    [ObservableProperty] private string _listTitle = string.Empty;
    [ObservableProperty] private bool _canLoadMore;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsSearchActive))] private string _searchQuery = string.Empty;
    [ObservableProperty] private bool _isSyncing;
    [ObservableProperty] private double _syncProgress;
    [ObservableProperty] private bool _isSyncProgressIndeterminate;
    [ObservableProperty] private string _syncStatusText = string.Empty;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(ConnectionText))] private bool _isOnline = true;
    [ObservableProperty] private UserFacingError? _banner;
    [ObservableProperty] private bool _showNoAccounts;
    [ObservableProperty] private int _conflictCount;
    [ObservableProperty] private bool _isShowingDrafts;

    public ShellViewModel(IAccountRepository accounts, IFolderRepository folders, IMessageRepository messages, SyncService sync,
        OperationProcessor processor, IOperationRepository operations, IDraftRepository drafts, IInboxWatcher watcher, INetworkStatus network,
        INewMailNotifier notifier, IUiDispatcher dispatcher, ISettingsStore settings, TimeProvider time, MessageReaderViewModel reader)
    {
        _accounts = accounts;
        _folders = folders;
        _messages = messages;
        _sync = sync;
        _processor = processor;
        _operations = operations;
        _drafts = drafts;
        _watcher = watcher;
        _network = network;
        _notifier = notifier;
        _dispatcher = dispatcher;
        _settings = settings;
        _time = time;
        Reader = reader;
        // Reader compose requests are forwarded, so the window only has to listen to this view
        // model.
        reader.ComposeRequested += (_, request) => ComposeRequested?.Invoke(this, request);
        // After the reader changes a message, the tree and list are reloaded and the queued change
        // is sent to the server.
        reader.MessageChanged += async (_, _) =>
        {
            await RefreshAccountsAsync();
            await LoadAsync(false);
            await ProcessQueueAsync(CancellationToken.None);
        };
    }

    public MessageReaderViewModel Reader { get; }
    public ObservableCollection<AccountNodeViewModel> Accounts { get; } = [];
    public ObservableCollection<MessageItemViewModel> Messages { get; } = [];
    public ObservableCollection<DraftItemViewModel> LocalDrafts { get; } = [];
    public bool IsSearchActive => !string.IsNullOrWhiteSpace(SearchQuery);
    public string ConnectionText => IsOnline ? "Połączono" : "Offline – brak połączenia z serwerem";

    /// <summary>The window opens a compose window for the request.</summary>
    public event EventHandler<ComposeRequest>? ComposeRequested;

    public event EventHandler? AddAccountRequested;

    /// <summary>Idempotent: the window calls it on start and on its first activation.</summary>
    public Task InitializeAsync() => _initialization ??= InitializeCoreAsync();

    private async Task InitializeCoreAsync()
    {
        // Network changes are posted to the UI thread before touching properties; coming back
        // online starts a sync.
        _network.Changed += (_, _) => _dispatcher.Post(() =>
        {
            IsOnline = _network.IsOnline;
            if (IsOnline)
                SyncNowCommand.Execute(null);
        });
        await RefreshAccountsAsync();
        ConflictCount = await _operations.GetConflictCountAsync(CancellationToken.None);
        // Keeps an existing selection, otherwise picks the first folder of the first account;
        // setting it starts the first list load.
        SelectedFolder ??= Accounts.SelectMany(a => a.Folders).FirstOrDefault();
        // The first sync is not awaited, so initialization completes while it runs.
        SyncNowCommand.Execute(null);
        // Fire-and-forget loop that asks for a sync every configured interval.
        _ = SyncPeriodicallyAsync();
    }

    /// <summary>Opens the message a new-mail notification names.</summary>
    public async Task OpenMessageAsync(long? folderId, long? messageId)
    {
        await InitializeAsync();
        // Folders of all accounts are searched; a null or unknown folder id leaves the view
        // unchanged.
        var folder = Accounts.SelectMany(a => a.Folders).FirstOrDefault(f => f.Folder.Id == folderId);
        if (folder is null)
            return;
        // Search is cleared first so the message is looked for in the unfiltered folder list.
        SearchQuery = string.Empty;
        SelectedFolder = folder;
        // Setting the folder or clearing search replaced _loading, so this waits for the matching
        // list.
        await _loading;
        // If the message is not among the loaded ones, no message is selected.
        SelectedMessage = Messages.FirstOrDefault(m => m.Id == messageId);
    }

    [RelayCommand]
    private void Compose() => ComposeRequested?.Invoke(this, new(ComposeMode.New, null, null));

    [RelayCommand]
    private void AddAccount() => AddAccountRequested?.Invoke(this, EventArgs.Empty);

    [RelayCommand]
    private void OpenDraft(DraftItemViewModel item) => ComposeRequested?.Invoke(this, new(ComposeMode.EditDraft, null, item.Draft));

    [RelayCommand]
    private Task LoadMoreAsync() => LoadAsync(true);

    [RelayCommand]
    private void ClearSearch() => SearchQuery = string.Empty;

    /// <summary>Sends the queued changes and messages; each compose window calls it after Send.</summary>
    public async Task ProcessQueueAsync(CancellationToken cancellationToken)
    {
        // Waits for any running sync, so the queue is never processed by two callers at once.
        await _serverWork.WaitAsync(cancellationToken);
        try
        {
            await ProcessQueueCoreAsync(cancellationToken);
        }
        finally
        {
            _serverWork.Release();
        }
        // The reload runs after the semaphore is released, so it does not hold up the next server
        // run.
        await RefreshAccountsAsync();
        await LoadAsync(false);
    }

    private async Task ProcessQueueCoreAsync(CancellationToken cancellationToken)
    {
        await _processor.ProcessAsync(cancellationToken);
        // Re-read after each pass, since processing can add conflicts.
        ConflictCount = await _operations.GetConflictCountAsync(cancellationToken);
    }

    [RelayCommand]
    private async Task DismissConflictsAsync()
    {
        await _operations.DismissConflictsAsync(CancellationToken.None);
        // The count is reset locally, then a sync runs, which also processes the queue again.
        ConflictCount = 0;
        await SyncNowAsync();
    }

    /// <summary>
    /// Queued changes go out first, then the accounts are synced. A request during a running sync makes
    /// that sync run once more instead of starting another.
    /// </summary>
    [RelayCommand]
    private async Task SyncNowAsync()
    {
        // Only one sync loop runs; no await sits between this check and setting IsSyncing, so a
        // second request on the UI thread just marks a repeat.
        if (IsSyncing)
        {
            _syncRequested = true;
            return;
        }
        IsSyncing = true;
        // Waits behind a ProcessQueueAsync call from a compose window.
        await _serverWork.WaitAsync();
        try
        {
            do
            {
                // Cleared before the pass, so a request arriving during it is seen by the while
                // check.
                _syncRequested = false;
                // Stays indeterminate until SyncService reports its first value.
                IsSyncProgressIndeterminate = true;
                SyncStatusText = "Synchronizacja…";
                await ProcessQueueCoreAsync(_stop.Token);
                var report = await _sync.SyncAsync(new Progress<double>(p =>
                {
                    IsSyncProgressIndeterminate = false;
                    // Progress arrives as a fraction and the bar uses percent, e.g. 0.4 becomes
                    // 40.
                    SyncProgress = p * 100;
                }), _stop.Token);
                Apply(report);
                await RefreshAccountsAsync();
                await LoadAsync(false);
            }
            while (_syncRequested);
        }
        catch (OperationCanceledException) when (_stop.IsCancellationRequested)
        {
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // Other failures become the banner; a cancellation not caused by _stop matches neither
            // catch and propagates.
            Banner = ErrorClassifier.ToUserError(e);
        }
        finally
        {
            // Released before IsSyncing is cleared, so the next request that passes the check can
            // take the semaphore.
            _serverWork.Release();
            IsSyncing = false;
        }
    }

    /// <summary>
    /// Turns a sync report into per-account status, the online flag, the banner, the status line
    /// and a new-mail notification.
    /// </summary>
    private void Apply(SyncReport report)
    {
        foreach (var node in Accounts)
        {
            // With no failure for this account, error is null and the account's status text is
            // cleared.
            var error = report.Failures.FirstOrDefault(f => f.Account.Id == node.Account.Id).Error;
            node.NeedsReauthentication = error is not null && ErrorClassifier.NeedsSignIn(error);
            node.StatusText = node.NeedsReauthentication ? "Zaloguj się ponownie" : error is null ? null : "Błąd synchronizacji";
        }
        // Shown as offline when the network is down or any account failed with a transient error,
        // even if the network reports up.
        IsOnline = _network.IsOnline && !report.Failures.Any(f => RetryPolicy.IsTransient(f.Error));
        // Only the first failure reaches the banner; a sync without failures clears it.
        Banner = report.Failures.Count == 0 ? null : ErrorClassifier.ToUserError(report.Failures[0].Error);
        SyncStatusText = report.Failures.Count == 0
            ? $"Zsynchronizowano o {_time.GetLocalNow():HH:mm}"
            : "Synchronizacja nie powiodła się";
        // The notifier gets the full count but only the three newest messages by date.
        if (report.NewMail.Count > 0)
            _notifier.NotifyNewMail(report.NewMail.Count, report.NewMail
                .OrderByDescending(n => n.Message.Date)
                .Take(3)
                .Select(n => new NewMailItem(n.Message.Id, n.Message.FolderId, n.Account.DisplayName,
                    n.Message.From?.Display ?? string.Empty, n.Message.Subject, n.Message.Preview))
                .ToList());
    }

    /// <summary>
    /// Adds unseen accounts and folders and updates known folders in place, so existing nodes,
    /// including the selected folder, keep their identity.
    /// </summary>
    private async Task RefreshAccountsAsync()
    {
        var accounts = await _accounts.GetAccountsAsync(CancellationToken.None);
        foreach (var account in accounts)
        {
            var node = Accounts.FirstOrDefault(n => n.Account.Id == account.Id);
            if (node is null)
                Accounts.Add(node = new AccountNodeViewModel(account));
            foreach (var folder in await _folders.GetFoldersAsync(account.Id, CancellationToken.None))
            {
                if (node.Folders.FirstOrDefault(f => f.Folder.Id == folder.Id) is { } known)
                    known.Folder = folder;
                else
                    node.Folders.Add(new FolderNodeViewModel(folder, node));
            }
        }
        ShowNoAccounts = Accounts.Count == 0;
        // Watching restarts only when the account count changes, e.g. from 1 to 2 after an account
        // is added.
        if (accounts.Count != _watchedAccounts)
            Watch(accounts);
    }

    private void Watch(IReadOnlyList<Account> accounts)
    {
        _watchedAccounts = accounts.Count;
        // Stops the previous watch before starting one for the new list.
        _watching?.Cancel();
        _watching = CancellationTokenSource.CreateLinkedTokenSource(_stop.Token);
        // Each watcher notification posts a sync to the UI thread and returns at once; the watch
        // task itself is not awaited.
        _ = _watcher.WatchAsync(accounts, _ =>
        {
            _dispatcher.Post(() => SyncNowCommand.Execute(null));
            return Task.CompletedTask;
        }, _watching.Token);
    }

    private async Task SyncPeriodicallyAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            // The interval is read every round, so a changed setting applies from the next wait;
            // cancelling _stop ends the delay with an exception.
            await Task.Delay(TimeSpan.FromMinutes(_settings.Current.SyncIntervalMinutes), _stop.Token);
            _dispatcher.Post(() => SyncNowCommand.Execute(null));
        }
    }

    partial void OnSelectedFolderChanged(FolderNodeViewModel? value)
    {
        // The title joins the folder and account names.
        ListTitle = value is null ? string.Empty : $"{value.Title} – {value.Owner.Title}";
        // Clearing first makes the merge start from an empty list, so no item from the previous
        // folder is reused.
        Messages.Clear();
        ListState = ViewState.Loading;
        _loading = LoadAsync(false);
    }

    /// <summary>
    /// Each search change starts a new load; older loads drop their results through the check in
    /// LoadAsync.
    /// </summary>
    partial void OnSearchQueryChanged(string value) => _loading = LoadAsync(false);

    /// <summary>
    /// Reads from the store as many messages as are shown (a page more when asked) and merges them into
    /// the list, so items that stay keep their selection.
    /// </summary>
    private async Task LoadAsync(bool more)
    {
        // Without a folder the list shows the idle prompt.
        if (SelectedFolder is not { } folder)
        {
            (ListState, ListStateText) = (ViewState.Idle, "Wybierz folder z listy po lewej.");
            return;
        }
        try
        {
            // Local drafts are listed only for the drafts folder and are reread on every load.
            IsShowingDrafts = folder.Folder.Role == FolderRole.Drafts;
            LocalDrafts.Clear();
            if (IsShowingDrafts)
                foreach (var draft in await _drafts.GetDraftsAsync(folder.Folder.AccountId, CancellationToken.None))
                    LocalDrafts.Add(new DraftItemViewModel(draft));
            // A fresh load keeps the current length but at least 50, e.g. 73 stays 73; load more
            // adds a page, so 73 becomes 123.
            var count = more ? Messages.Count + PageSize : Math.Max(PageSize, Messages.Count);
            var search = IsSearchActive ? SearchQuery.Trim() : null;
            // One extra row is asked for to learn whether more messages exist.
            var page = await _messages.GetMessagesAsync(folder.Folder.Id, search, 0, count + 1, CancellationToken.None);
            // A load whose folder or search changed while it waited returns without touching the
            // list, so a slower earlier query cannot overwrite a newer one.
            if (folder != SelectedFolder || search != (IsSearchActive ? SearchQuery.Trim() : null))
                return;
            // With count 50, a 51-row page enables load more and only 50 rows are merged.
            CanLoadMore = page.Count > count;
            Merge(page.Take(count).ToList());
            (ListState, ListStateText) = Messages.Count > 0 ? (ViewState.Ready, string.Empty)
                : search is not null ? (ViewState.NoResults, $"Nie znaleziono wiadomości pasujących do „{search}”.")
                : !IsOnline ? (ViewState.Offline, "Brak połączenia. Zawartość tego folderu nie została jeszcze pobrana.")
                : (ViewState.Empty, "Ten folder jest pusty.");
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            (ListState, ListStateText) = (ViewState.Error, ErrorClassifier.ToUserError(e).Message);
        }
    }

    /// <summary>
    /// Reorders the list in place to match the page: known items are updated and moved to their
    /// index, new ones inserted, and items left past the page's length removed. Example: list [A,
    /// B, C] and page [C, A]: C moves from 2 to 0 giving [C, A, B], A is already at 1, then B is
    /// trimmed.
    /// </summary>
    private void Merge(IReadOnlyList<MessageSummary> page)
    {
        var known = Messages.ToDictionary(m => m.Id);
        for (var i = 0; i < page.Count; i++)
        {
            if (known.TryGetValue(page[i].Id, out var item))
            {
                item.Summary = page[i];
                if (Messages.IndexOf(item) is var at && at != i)
                    Messages.Move(at, i);
            }
            else
            {
                // New items are created with the current UTC time.
                Messages.Insert(i, new MessageItemViewModel(page[i], _time.GetUtcNow()));
            }
        }
        while (Messages.Count > page.Count)
            Messages.RemoveAt(Messages.Count - 1);
    }

    /// <summary>
    /// Cancelling _stop ends sync, the periodic loop and the inbox watch.
    /// </summary>
    public void Dispose() => _stop.Cancel();
}
