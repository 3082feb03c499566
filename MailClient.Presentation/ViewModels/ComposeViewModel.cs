/*
 * Backs a compose window. Initialize fills the recipient, subject and body fields from a
 * ComposeRequest for editing a draft, replying, replying to all or forwarding, and every later
 * edit to those fields marks the content dirty. Snapshot folds the current field values into the
 * held Draft record. SaveDraftAsync passes that record to SendService to store it, and SendAsync
 * passes it to SendService to queue it. After queuing, SendAsync runs the injected queue processor
 * and rereads the draft from the repository to decide whether to close the window or report the
 * outcome. Initialize should run before any command, since it sets the account list and clears the
 * dirty flag its own field assignments raise.
 */
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MailClient.Application.Abstractions;
using MailClient.Application.Errors;
using MailClient.Application.Html;
using MailClient.Application.Operations;
using MailClient.Domain.Model;

namespace MailClient.Presentation.ViewModels;

/// <summary>
/// Okno nowej wiadomości. Zawartość jest trwale trzymana w wersjach roboczych —
/// wpisywany tekst nigdy nie ginie, bez względu na to, jak kończy się próba wysłania.
/// </summary>
public sealed partial class ComposeViewModel : ObservableObject
{
    private readonly SendService _sendService;
    private readonly IDraftRepository _drafts;
    /// <summary>
    /// SendAsync awaits this delegate once after a successful queue, then rereads the draft's
    /// state.
    /// </summary>
    private readonly Func<CancellationToken, Task> _processQueue;
    /// <summary>
    /// Holds the latest known draft, so Id, InReplyTo, References and State carry through every
    /// Snapshot. It starts with a fresh Guid and an empty AccountId until Initialize or a save
    /// replaces it.
    /// </summary>
    private Draft _draft;
    /// <summary>
    /// True once any of the five text fields changes after the last successful save or queue.
    /// Changing only the sender account does not set it.
    /// </summary>
    private bool _dirty;

    public ComposeViewModel(SendService sendService, IDraftRepository drafts, Func<CancellationToken, Task> processQueue)
    {
        _sendService = sendService;
        _drafts = drafts;
        _processQueue = processQueue;
        // Backing fields are assigned directly rather than through the generated properties, so
        // the change hooks do not fire and a new instance starts clean.
        _draft = new Draft { Id = Guid.NewGuid(), AccountId = string.Empty };
        Accounts = Array.Empty<Account>();
        _to = string.Empty;
        _cc = string.Empty;
        _bcc = string.Empty;
        _subject = string.Empty;
        _body = string.Empty;
        _title = "Nowa wiadomość";
    }

    public IReadOnlyList<Account> Accounts { get; private set; }
    public event EventHandler? CloseRequested;

    [ObservableProperty] private Account? _selectedAccount;
    [ObservableProperty] private string _to;
    [ObservableProperty] private string _cc;
    [ObservableProperty] private string _bcc;
    [ObservableProperty] private string _subject;
    [ObservableProperty] private string _body;
    [ObservableProperty] private string? _toError;
    [ObservableProperty] private string? _ccError;
    [ObservableProperty] private string? _bccError;
    [ObservableProperty] private string? _subjectError;
    [ObservableProperty] private string? _accountError;
    [ObservableProperty] private string? _statusText;
    [ObservableProperty] private bool _isError;
    [ObservableProperty] private bool _isBusy;
    [ObservableProperty] private string _title;

    public Guid DraftId => _draft.Id;

    public void Initialize(IReadOnlyList<Account> accounts, ComposeRequest request, Account? defaultAccount)
    {
        ArgumentNullException.ThrowIfNull(accounts);
        ArgumentNullException.ThrowIfNull(request);
        Accounts = accounts;
        // Accounts has a plain private setter with no generated notification, so the change is
        // raised by hand.
        OnPropertyChanged(nameof(Accounts));

        var source = request.Source;
        // Editing a draft picks the draft's own account, with no fallback, so it is null if that
        // account is not in the list. A reply or forward picks the source message's account, else
        // the default. A fresh message uses the default, else the first account, else null when
        // the list is empty.
        SelectedAccount = request.Draft is { } existing
            ? accounts.FirstOrDefault(a => a.Id == existing.AccountId)
            : source is not null
                ? accounts.FirstOrDefault(a => a.Id == source.Summary.AccountId) ?? defaultAccount
                : defaultAccount ?? (accounts.Count > 0 ? accounts[0] : null);

        // Every case is guarded. If the mode needs a draft or source that is null, nothing matches
        // and the fields and title keep their constructor values.
        switch (request.Mode)
        {
            case ComposeMode.EditDraft when request.Draft is { } draft:
                _draft = draft;
                To = draft.To;
                Cc = draft.Cc;
                Bcc = draft.Bcc;
                Subject = draft.Subject;
                Body = draft.BodyText;
                Title = "Wersja robocza";
                // A draft that failed earlier reopens with its stored error, flagged as an error
                // only when its state is Failed.
                StatusText = draft.LastError;
                IsError = draft.State == DraftState.Failed;
                break;
            case ComposeMode.Reply when source is not null:
                To = source.Summary.From?.Address ?? string.Empty;
                Subject = Prefix("Re: ", source.Summary.Subject);
                Body = "\n\n" + Quote(source);
                // Example: source References "<a@x>" and MessageId "b@x" give InReplyTo "<b@x>"
                // and References "<a@x> <b@x>". With null References, Trim drops the leading
                // space, leaving "<b@x>".
                _draft = _draft with
                {
                    InReplyTo = "<" + source.Summary.MessageId + ">",
                    References = ((source.References ?? string.Empty) + " <" + source.Summary.MessageId + ">").Trim(),
                };
                Title = "Odpowiedź";
                break;
            case ComposeMode.ReplyAll when source is not null:
                To = source.Summary.From?.Address ?? string.Empty;
                // Cc gathers the source's To and Cc, removing the sender account's address and the
                // new To address and ignoring case. Example: To [me@x, Ann@x], Cc [ann@x, bob@x],
                // own me@x gives "Ann@x, bob@x", since Distinct keeps the first spelling.
                var own = SelectedAccount?.Email;
                Cc = string.Join(", ", source.To.Concat(source.Cc).Select(a => a.Address)
                    .Where(a => !string.Equals(a, own, StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(a, To, StringComparison.OrdinalIgnoreCase))
                    .Distinct(StringComparer.OrdinalIgnoreCase));
                Subject = Prefix("Re: ", source.Summary.Subject);
                Body = "\n\n" + Quote(source);
                _draft = _draft with
                {
                    InReplyTo = "<" + source.Summary.MessageId + ">",
                    References = ((source.References ?? string.Empty) + " <" + source.Summary.MessageId + ">").Trim(),
                };
                Title = "Odpowiedź";
                break;
            case ComposeMode.Forward when source is not null:
                Subject = Prefix("Fwd: ", source.Summary.Subject);
                // A forward leaves To empty and quotes a header block plus the original text.
                // Attachments are not carried over; only a note is appended when the source has
                // any.
                Body = "\n\n---------- Wiadomość przekazana ----------\n"
                    + $"Od: {source.Summary.From}\nData: {Services.Formatting.LongDate(source.Summary.Date)}\nTemat: {source.Summary.Subject}\n"
                    + $"Do: {string.Join(", ", source.To.Select(a => a.ToString()))}\n\n" + BodyText(source)
                    + (source.Attachments.Count > 0 ? "\n\n[Załączniki oryginału nie są przekazywane w tej wersji aplikacji.]" : string.Empty);
                Title = "Przekazanie dalej";
                break;
        }
        // The assignments above fired the change hooks, so the flag is reset to treat prefilled
        // content as unchanged.
        _dirty = false;
    }

    /// <summary>
    /// Compares against the trimmed prefix, ignoring case, so "RE: hi" stays as is while "hi"
    /// becomes "Re: hi".
    /// </summary>
    private static string Prefix(string prefix, string subject)
        => subject.StartsWith(prefix.Trim(), StringComparison.OrdinalIgnoreCase) ? subject : prefix + subject;

    /// <summary>
    /// Falls back to converting the HTML body to plain text when the plain body is empty or
    /// whitespace.
    /// </summary>
    private static string BodyText(MessageDetail source)
        => string.IsNullOrWhiteSpace(source.BodyText) ? HtmlSanitizer.HtmlToPlainText(source.BodyHtml) : source.BodyText;

    /// <summary>Cytuje ORYGINALNĄ wiadomość, nigdy nie opakowuje cytatem odpowiedzi.</summary>
    private static string Quote(MessageDetail source)
    {
        var builder = new StringBuilder();
        builder.Append("W dniu ").Append(Services.Formatting.LongDate(source.Summary.Date)).Append(' ')
            .Append(source.Summary.From?.ToString() ?? "nadawca").AppendLine(" napisał(a):");
        // CRLF is normalized first so no stray carriage returns stay in quoted lines. A trailing
        // newline yields a final bare "> " line.
        foreach (var line in BodyText(source).Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
            builder.Append("> ").AppendLine(line);
        return builder.ToString();
    }

    /// <summary>
    /// AccountId becomes empty when no sender is selected; other draft fields keep their stored
    /// values.
    /// </summary>
    private Draft Snapshot()
        => _draft with
        {
            AccountId = SelectedAccount?.Id ?? string.Empty,
            To = To,
            Cc = Cc,
            Bcc = Bcc,
            Subject = Subject,
            BodyText = Body,
        };

    /// <summary>
    /// Skips the save when nothing changed or no account is selected, so unlike SaveDraftAsync it
    /// never sets AccountError.
    /// </summary>
    public async Task SaveIfDirtyAsync()
    {
        if (_dirty && SelectedAccount is not null)
            await SaveDraftAsync();
    }

    [RelayCommand]
    private async Task SaveDraftAsync()
    {
        if (SelectedAccount is null)
        {
            AccountError = "Wybierz konto nadawcy, aby zapisać wersję roboczą.";
            return;
        }
        try
        {
            // The returned draft replaces the held one, so later snapshots build on what was
            // stored.
            var saved = await _sendService.SaveDraftAsync(Snapshot() with { State = DraftState.Working }, CancellationToken.None);
            _draft = saved;
            _dirty = false;
            IsError = false;
            StatusText = "Zapisano wersję roboczą.";
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // On failure _dirty stays true, which keeps CloseAsync from closing the window.
            var error = ErrorClassifier.ToUserError(exception);
            IsError = true;
            StatusText = $"{error.Message} {error.Remedy}";
        }
    }

    [RelayCommand]
    private async Task SendAsync()
    {
        // Clears errors from the previous attempt before validating again.
        ToError = CcError = BccError = SubjectError = AccountError = null;
        IsBusy = true;
        IsError = false;
        try
        {
            var result = await _sendService.QueueSendAsync(Snapshot(), CancellationToken.None);
            // The flag is cleared even when validation fails, because the service also returns the
            // stored draft then.
            _draft = result.Draft;
            _dirty = false;
            if (!result.Queued)
            {
                ToError = result.Validation.FirstFor("To");
                CcError = result.Validation.FirstFor("Cc");
                BccError = result.Validation.FirstFor("Bcc");
                SubjectError = result.Validation.FirstFor("Subject");
                AccountError = result.Validation.FirstFor("Account");
                IsError = true;
                StatusText = "Popraw zaznaczone pola. Treść została zapisana w wersjach roboczych.";
                return;
            }
            StatusText = "Wysyłanie…";
            await _processQueue(CancellationToken.None);
            // Czytamy świeży stan z bazy, nie z wyniku kolejkowania.
            var current = await _drafts.GetDraftAsync(_draft.Id, CancellationToken.None);
            // A missing draft or a Sent state counts as delivered and closes the window. Failed
            // shows the stored error; any other state means the message is still queued.
            if (current is null || current.State == DraftState.Sent)
            {
                StatusText = "Wysłano.";
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
            _draft = current;
            IsError = current.State == DraftState.Failed;
            StatusText = current.State == DraftState.Failed
                ? current.LastError ?? "Nie wysłano. Wiadomość pozostaje w wersjach roboczych."
                : (current.LastError ?? "Brak połączenia.") + " Wiadomość czeka w kolejce i zostanie wysłana automatycznie.";
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            var error = ErrorClassifier.ToUserError(exception);
            IsError = true;
            StatusText = $"{error.Message} Treść pozostaje w wersjach roboczych. {error.Remedy}";
        }
        finally
        {
            // Runs on every exit, including the early returns and exceptions, so the busy flag
            // never sticks.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task CloseAsync()
    {
        // Closing saves unsaved edits first; while they stay unsaved (no sender account or a failed
        // save) the window stays open with the error shown, so typed text is not lost.
        if (_dirty)
            await SaveDraftAsync();
        if (_dirty)
            return;
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Only these five fields mark the content dirty; the account, error and status properties do
    /// not.
    /// </summary>
    partial void OnToChanged(string value) => _dirty = true;
    partial void OnCcChanged(string value) => _dirty = true;
    partial void OnBccChanged(string value) => _dirty = true;
    partial void OnSubjectChanged(string value) => _dirty = true;
    partial void OnBodyChanged(string value) => _dirty = true;
}
