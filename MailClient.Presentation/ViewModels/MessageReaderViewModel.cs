/*
 * Drives the message preview pane. It loads a selected message's detail, renders the body with
 * external images blocked or allowed, and lists attachments. It also runs translation with
 * consent, and applies flag, read, delete and restore actions. _version is the shared staleness
 * token: Open and Clear increment it, and each awaited load or translation compares a captured
 * copy so results for a message no longer shown are dropped. _summary holds the header shown, and
 * _detail holds the loaded body that rendering, translation, replies and attachment work depend
 * on.
 */
using System.Collections.ObjectModel;
using System.Net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MailClient.Application.Abstractions;
using MailClient.Application.Attachments;
using MailClient.Application.Errors;
using MailClient.Application.Html;
using MailClient.Application.Operations;
using MailClient.Application.Settings;
using MailClient.Application.Sync;
using MailClient.Application.Translation;
using MailClient.Domain.Model;
using MailClient.Presentation.Services;

namespace MailClient.Presentation.ViewModels;

/// <summary>Podgląd wybranej wiadomości: nagłówek, treść, załączniki i działania na niej.</summary>
public sealed partial class MessageReaderViewModel : ObservableObject
{
    private readonly SyncService _sync;
    private readonly MessageActionService _actions;
    private readonly AttachmentService _attachments;
    private readonly IFolderRepository _folders;
    private readonly ISettingsStore _settings;
    private readonly IDialogService _dialogs;
    private readonly TranslationService _translation;
    private MessageSummary? _summary;
    private MessageDetail? _detail;
    /// <summary>
    /// Increased by Open and Clear; async work compares the value it captured to tell whether it
    /// was overtaken.
    /// </summary>
    private int _version;

    [ObservableProperty] private bool _hasMessage;
    [ObservableProperty] private ViewState _state;
    [ObservableProperty] private string _stateMessage = "Wybierz wiadomość, aby ją przeczytać.";
    [ObservableProperty] private string _subject = string.Empty;
    [ObservableProperty] private string _senderText = string.Empty;
    [ObservableProperty] private string _recipientsText = string.Empty;
    [ObservableProperty] private string _dateText = string.Empty;
    [ObservableProperty] private string? _bodyHtml;
    [ObservableProperty] private string _plainText = string.Empty;
    [ObservableProperty] private bool _showPlainText;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasBlockedImages))] private int _blockedImagesCount;
    [ObservableProperty] private bool _isFlagged;
    [ObservableProperty] private bool _isRead;
    [ObservableProperty] private bool _isInTrash;
    [ObservableProperty] private bool _isTranslationVisible;
    [ObservableProperty] private TranslationState _translationState;
    [ObservableProperty] private bool _isDemoTranslation;
    [ObservableProperty] private string _translationInfo = string.Empty;
    [ObservableProperty] private string? _translatedSubject;
    [ObservableProperty] private string _translatedBody = string.Empty;
    [ObservableProperty] private string? _translatedHtml;

    public MessageReaderViewModel(SyncService sync, MessageActionService actions, AttachmentService attachments,
        IFolderRepository folders, ISettingsStore settings, IDialogService dialogs, TranslationService translation)
    {
        _translation = translation;
        _sync = sync;
        _actions = actions;
        _attachments = attachments;
        _folders = folders;
        _settings = settings;
        _dialogs = dialogs;
    }

    public ObservableCollection<AttachmentItemViewModel> Attachments { get; } = [];
    public bool HasBlockedImages => BlockedImagesCount > 0;

    /// <summary>Reply, reply all and forward: the window opens a compose window for the request.</summary>
    public event EventHandler<ComposeRequest>? ComposeRequested;

    /// <summary>The message changed here (flags, folder); the list shows the new state.</summary>
    public event EventHandler<MessageSummary>? MessageChanged;

    /// <summary>The window shows the preview in its attachment dialog.</summary>
    public event EventHandler<AttachmentPreview>? PreviewRequested;

    /// <summary>
    /// The task is discarded, so OpenAsync reports failures of the current load through State
    /// rather than to the caller.
    /// </summary>
    public void Open(MessageSummary message) => _ = OpenAsync(message);

    public void Clear()
    {
        // Bumping the version makes a load or translation still running drop its result.
        _version++;
        (_summary, _detail) = (null, null);
        HasMessage = false;
        HideTranslation();
        Attachments.Clear();
        (State, StateMessage) = (ViewState.Idle, "Wybierz wiadomość, aby ją przeczytać.");
    }

    /// <summary>The header shows at once; a load that a newer Open overtook is dropped.</summary>
    private async Task OpenAsync(MessageSummary message)
    {
        // The header fields are filled from the summary before anything is awaited, and the
        // recipients, body and image count are reset. This keeps the previous message's body from
        // appearing under the new header.
        var version = ++_version;
        (_summary, _detail) = (message, null);
        HasMessage = true;
        HideTranslation();
        Attachments.Clear();
        Subject = string.IsNullOrWhiteSpace(message.Subject) ? "(bez tematu)" : message.Subject;
        SenderText = message.From?.ToString() ?? "(nieznany nadawca)";
        DateText = Formatting.LongDate(message.Date);
        (RecipientsText, BodyHtml, PlainText, BlockedImagesCount) = (string.Empty, null, string.Empty, 0);
        (IsRead, IsFlagged) = (message.IsRead, message.IsFlagged);
        (State, StateMessage) = (ViewState.Loading, "Wczytywanie wiadomości…");
        try
        {
            var detail = await _sync.GetDetailAsync(message, CancellationToken.None);
            // Trash membership decides whether Delete or Restore applies, and a folder that cannot
            // be found counts as not in trash.
            var inTrash = (await _folders.GetFolderAsync(message.FolderId, CancellationToken.None))?.Role == FolderRole.Trash;
            // Both awaits finish before this check, so an older Open's result is dropped even when
            // it arrives after the newer one.
            if (version != _version)
                return;
            IsInTrash = inTrash;
            // A null detail is shown as a message over the size limit, using the size from the
            // summary.
            if (detail is null)
            {
                (State, StateMessage) = (ViewState.Empty, $"Wiadomość ma {Formatting.FileSize(message.SizeBytes)} i przekracza limit rozmiaru ustawiony w aplikacji, więc nie została pobrana.");
                return;
            }
            _detail = detail;
            RecipientsText = string.Join(", ", detail.To.Concat(detail.Cc));
            PlainText = detail.BodyText;
            // External images are blocked unless the setting to load them by default is on.
            Render(!_settings.Current.LoadExternalImagesByDefault);
            foreach (var attachment in detail.Attachments)
                Attachments.Add(new AttachmentItemViewModel(attachment, AttachmentService.CanPreview(attachment)));
            State = ViewState.Ready;
        }
        catch (Exception e) when (version == _version)
        {
            // Only a failure of the load still current reaches this handler; the filter does not
            // catch a failure from an overtaken load.
            var error = ErrorClassifier.ToUserError(e);
            (State, StateMessage) = (ViewState.Error, $"{error.Message} {error.Remedy}");
        }
    }

    private void Render(bool blockImages)
    {
        // A message without an HTML body shows its plain text, HTML-encoded inside a pre element
        // that keeps its line breaks.
        var html = _detail!.BodyHtml ?? $"<pre style=\"white-space: pre-wrap\">{WebUtility.HtmlEncode(_detail.BodyText)}</pre>";
        var blocked = 0;
        // blocked stays 0 when images are not blocked, so HasBlockedImages turns false after
        // LoadExternalImages re-renders.
        BodyHtml = blockImages ? HtmlSanitizer.BlockExternalImages(html, out blocked) : html;
        BlockedImagesCount = blocked;
    }

    [RelayCommand]
    private void LoadExternalImages()
    {
        // Does nothing until a detail has loaded.
        if (_detail is not null)
            Render(false);
    }

    /// <summary>
    /// Consent is asked by the service only for a provider that sends the text out; an unanswered
    /// request leaves the state AwaitingConsent, a refused one Cancelled.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true)]
    private async Task TranslateAsync(CancellationToken cancellationToken)
    {
        // There is nothing to translate until the detail is loaded.
        if (_detail is not { } detail)
            return;
        // The version is read but not increased. Translation never overtakes a load; it only
        // checks afterwards that the pane still shows the same message.
        var version = _version;
        IsTranslationVisible = true;
        (TranslatedSubject, TranslatedBody, TranslatedHtml, IsDemoTranslation) = (null, string.Empty, null, false);
        (TranslationState, TranslationInfo) = (TranslationState.Translating, "Tłumaczenie na język polski…");
        try
        {
            // The callback runs only if the service asks for consent. It shows the character count
            // and service name, and switches back to Translating only when consent is granted.
            var outcome = await _translation.TranslateAsync(detail, async request =>
            {
                (TranslationState, TranslationInfo) = (TranslationState.AwaitingConsent,
                    $"Treść wiadomości ({request.CharacterCount} znaków) zostanie wysłana do usługi {request.ServiceName}.");
                var consent = await _dialogs.RequestTranslationConsentAsync(request);
                if (consent == TranslationConsent.Granted)
                    (TranslationState, TranslationInfo) = (TranslationState.Translating, "Tłumaczenie na język polski…");
                return consent;
            }, cancellationToken);
            if (version != _version)
                return;
            switch (outcome.Kind)
            {
                case TranslationOutcomeKind.NotConfigured:
                    (TranslationState, TranslationInfo) = (TranslationState.NotConfigured, outcome.Info!);
                    break;
                case TranslationOutcomeKind.Declined:
                    (TranslationState, TranslationInfo) = (TranslationState.Cancelled, "Bez zgody treść nie została wysłana.");
                    break;
                // Only the info text changes, and the state stays AwaitingConsent as the consent
                // callback left it.
                case TranslationOutcomeKind.Unanswered:
                    TranslationInfo = "Nie udzielono zgody – treść nie została wysłana.";
                    break;
                default:
                    (TranslatedSubject, TranslatedBody, IsDemoTranslation) = (outcome.Subject, outcome.Body!, outcome.IsDemo);
                    // Subject and body are HTML-encoded before they go into the markup.
                    TranslatedHtml = $"<h1>{WebUtility.HtmlEncode(outcome.Subject)}</h1><pre style=\"white-space: pre-wrap\">{WebUtility.HtmlEncode(outcome.Body)}</pre>";
                    (TranslationState, TranslationInfo) = (TranslationState.Completed, outcome.IsDemo
                        ? "Tryb demonstracyjny pokazuje tekst oryginalny, bez tłumaczenia."
                        : "Przetłumaczono automatycznie – tekst może zawierać błędy.");
                    break;
            }
        }
        catch (OperationCanceledException) when (version == _version)
        {
            (TranslationState, TranslationInfo) = (TranslationState.Cancelled, "Tłumaczenie anulowano.");
        }
        catch (Exception e) when (version == _version)
        {
            var error = ErrorClassifier.ToUserError(e);
            (TranslationState, TranslationInfo) = (TranslationState.Failed, $"{error.Message} {error.Remedy}");
        }
    }

    [RelayCommand]
    private void HideTranslation()
    {
        // Cancels any translation still running before the results are cleared. Open and Clear
        // call this after bumping the version, so the cancelled run's handlers see a changed
        // version and leave the cleared state alone.
        TranslateCancelCommand.Execute(null);
        IsTranslationVisible = false;
        (TranslationState, TranslatedSubject, TranslatedBody, TranslatedHtml) = (TranslationState.Idle, null, string.Empty, null);
    }

    [RelayCommand]
    private void TogglePlainText() => ShowPlainText = !ShowPlainText;

    [RelayCommand]
    private void Reply() => Compose(ComposeMode.Reply);

    [RelayCommand]
    private void ReplyAll() => Compose(ComposeMode.ReplyAll);

    [RelayCommand]
    private void Forward() => Compose(ComposeMode.Forward);

    private void Compose(ComposeMode mode)
    {
        if (_detail is not null)
            ComposeRequested?.Invoke(this, new(mode, _detail, null));
    }

    /// <summary>
    /// The new value is the negation of what the pane shows at the moment of the click.
    /// </summary>
    [RelayCommand]
    private Task ToggleFlagAsync() => ActAsync((m, ct) => _actions.SetFlaggedAsync(m, !IsFlagged, ct));

    [RelayCommand]
    private Task ToggleReadAsync() => ActAsync((m, ct) => _actions.SetReadAsync(m, !IsRead, ct));

    /// <summary>
    /// Delete does nothing in trash and Restore does nothing outside it, because the null action
    /// makes ActAsync return at once.
    /// </summary>
    [RelayCommand]
    private Task DeleteAsync() => ActAsync(IsInTrash ? null : _actions.DeleteAsync);

    [RelayCommand]
    private Task RestoreAsync() => ActAsync(IsInTrash ? _actions.RestoreAsync : null);

    private async Task ActAsync(Func<MessageSummary, CancellationToken, Task<MessageSummary>>? action)
    {
        if (_summary is null || action is null)
            return;
        try
        {
            var changed = await action(_summary, CancellationToken.None);
            // If another message was opened, or the pane cleared, while the action ran, the result
            // is not applied and MessageChanged is not raised.
            if (_summary?.Id != changed.Id)
                return;
            _summary = changed;
            (IsRead, IsFlagged) = (changed.IsRead, changed.IsFlagged);
            // The folder is looked up again because delete and restore move the message to another
            // folder.
            IsInTrash = (await _folders.GetFolderAsync(changed.FolderId, CancellationToken.None))?.Role == FolderRole.Trash;
            MessageChanged?.Invoke(this, changed);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // Cancellation is excluded from the filter, so it is never shown as an error.
            await _dialogs.ShowErrorAsync(ErrorClassifier.ToUserError(e));
        }
    }

    [RelayCommand]
    private Task PreviewAttachmentAsync(AttachmentItemViewModel item) =>
        WithAttachmentAsync(item, async (m, ct) =>
        {
            var preview = await _attachments.GetPreviewAsync(m, item.Attachment, ct);
            PreviewRequested?.Invoke(this, preview);
        });

    [RelayCommand]
    private Task SaveAttachmentAsync(AttachmentItemViewModel item) =>
        WithAttachmentAsync(item, async (m, ct) =>
        {
            // Nothing is saved when no folder is picked.
            if (await _dialogs.PickFolderAsync() is { } folder)
                await _attachments.SaveAsync(m, item.Attachment, folder, ct);
        });

    private async Task WithAttachmentAsync(AttachmentItemViewModel item, Func<MessageSummary, CancellationToken, Task> work)
    {
        if (_summary is null)
            return;
        // The item stays busy for the whole operation and is released in finally, even when the
        // work fails.
        item.IsBusy = true;
        try
        {
            await work(_summary, CancellationToken.None);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            await _dialogs.ShowErrorAsync(ErrorClassifier.ToUserError(e));
        }
        finally
        {
            item.IsBusy = false;
        }
    }
}
