/*
 * Wraps mail domain objects (folders, message summaries, attachments, drafts) as bindable list
 * items that expose display text, placeholders for empty values, icon glyphs and screen-reader
 * narration. Folder and message items keep their domain object in an observable field, and
 * replacing it raises change notifications for the properties derived from it so bound views
 * refresh. Attachment and draft items keep the objects they were built with; only the attachment's
 * busy flag notifies.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MailClient.Domain.Model;
using MailClient.Domain.Validation;
using MailClient.Presentation.Services;

namespace MailClient.Presentation.ViewModels;

public sealed partial class FolderNodeViewModel : ObservableObject
{
    [ObservableProperty] private MailFolder _folder;

    /// <summary>
    /// The owner supplies the account title used in the folder's narration.
    /// </summary>
    public FolderNodeViewModel(MailFolder folder, AccountNodeViewModel owner)
    {
        _folder = folder;
        Owner = owner;
    }

    public AccountNodeViewModel Owner { get; }
    public string Title => Folder.DisplayName;
    public int UnreadCount => Folder.UnreadCount;
    public bool HasUnread => Folder.UnreadCount > 0;

    /// <summary>
    /// Roles not listed here fall back to the last, generic glyph.
    /// </summary>
    public string Glyph => Folder.Role switch
    {
        FolderRole.Inbox => "\uE715",
        FolderRole.Sent => "\uE724",
        FolderRole.Drafts => "\uE70F",
        FolderRole.Archive => "\uE74D",
        FolderRole.Spam => "\uE7BA",
        FolderRole.Trash => "\uE7B8",
        FolderRole.Outbox => "\uE7C1",
        _ => "\uE8B7"
    };

    public string AutomationName => HasUnread
        ? $"{Title}, {UnreadCount} nieprzeczytanych, konto {Owner.Title}"
        : $"{Title}, konto {Owner.Title}";

    /// <summary>
    /// Runs after the generated Folder setter stores a new object, so the derived text and counts
    /// are re-announced along with it.
    /// </summary>
    partial void OnFolderChanged(MailFolder value)
    {
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(UnreadCount));
        OnPropertyChanged(nameof(HasUnread));
        OnPropertyChanged(nameof(AutomationName));
    }
}

public sealed partial class MessageItemViewModel : ObservableObject
{
    /// <summary>
    /// Fixed at construction, so DateText is always formatted relative to this moment rather than
    /// the current time until the item is rebuilt.
    /// </summary>
    private readonly DateTimeOffset _now;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Subject), nameof(Sender), nameof(DateText), nameof(Preview),
        nameof(IsRead), nameof(IsFlagged), nameof(HasAttachments), nameof(HasPendingChanges), nameof(AutomationName))]
    private MessageSummary _summary;

    public MessageItemViewModel(MessageSummary summary, DateTimeOffset now)
    {
        _summary = summary;
        _now = now;
    }

    public long Id => Summary.Id;
    public string Subject => string.IsNullOrWhiteSpace(Summary.Subject) ? "(bez tematu)" : Summary.Subject;
    public string Sender => Summary.From?.Display ?? "(nieznany nadawca)";
    /// <summary>
    /// Sender is never null. It is empty only when From.Display is an empty string, which is the
    /// one case that yields "?".
    /// </summary>
    public string SenderInitial => Sender.Length > 0 ? char.ToUpperInvariant(Sender[0]).ToString() : "?";
    public string DateText => Formatting.ShortDate(Summary.Date, _now);
    public string Preview => Summary.Preview;
    public bool IsRead => Summary.IsRead;
    public bool IsFlagged => Summary.IsFlagged;
    public bool HasAttachments => Summary.HasAttachments;
    public bool HasPendingChanges => Summary.HasPendingChanges;

    /// <summary>Narracja do czytnika ekranu (A11y: treść komunikatu nie opiera się tylko na kolorze).</summary>
    public string AutomationName =>
        string.Join(", ", new[]
        {
            IsRead ? null : "Nieprzeczytana",
            IsFlagged ? "Oznaczona flagą" : null,
            $"od {Sender}",
            Subject,
            Formatting.LongDate(Summary.Date),
            HasAttachments ? "z załącznikiem" : null,
            HasPendingChanges ? "zmiana oczekuje na synchronizację" : null
        }.Where(s => s is not null));
}

public sealed partial class AttachmentItemViewModel : ObservableObject
{
    /// <summary>
    /// Whether the attachment can be previewed is decided by the caller; this item only stores the
    /// answer.
    /// </summary>
    public AttachmentItemViewModel(AttachmentInfo attachment, bool canPreview)
    {
        Attachment = attachment;
        CanPreview = canPreview;
    }

    public AttachmentInfo Attachment { get; }
    public string FileName => Attachment.FileName;
    public string SizeText => Formatting.FileSize(Attachment.SizeBytes);
    public bool CanPreview { get; }
    /// <summary>
    /// Recomputed from the file name on every read. When true, AutomationName appends a caution to
    /// the narration.
    /// </summary>
    public bool IsPotentiallyDangerous => SafeFileName.IsPotentiallyExecutable(Attachment.FileName);

    /// <summary>
    /// Toggled by whoever runs an operation on this attachment, so the view can show progress for
    /// the item.
    /// </summary>
    [ObservableProperty] private bool _isBusy;

    public string AutomationName =>
        $"Załącznik {FileName}, {SizeText}" + (IsPotentiallyDangerous ? ", plik wykonywalny – zachowaj ostrożność" : string.Empty);
}

public sealed class DraftItemViewModel : ObservableObject
{
    public DraftItemViewModel(Draft draft) => Draft = draft;

    public Draft Draft { get; }
    public string Subject => string.IsNullOrWhiteSpace(Draft.Subject) ? "(bez tematu)" : Draft.Subject;
    public string Recipients => string.IsNullOrWhiteSpace(Draft.To) ? "(brak adresatów)" : Draft.To;

    /// <summary>
    /// Every DraftState value not listed here, including the default, reads as the draft label.
    /// </summary>
    public string StateText => Draft.State switch
    {
        DraftState.Queued => "W kolejce do wysłania",
        DraftState.Sending => "Wysyłanie…",
        DraftState.Failed => "Nie wysłano",
        DraftState.Sent => "Wysłano",
        _ => "Wersja robocza"
    };

    /// <summary>
    /// An empty LastError counts as no error, yet Error still returns that empty string.
    /// </summary>
    public bool HasError => !string.IsNullOrEmpty(Draft.LastError);
    public string? Error => Draft.LastError;
}

/// <summary>
/// Bundles the compose mode with an optional source message and an optional existing draft; either
/// may be null.
/// </summary>
public sealed record ComposeRequest(ComposeMode Mode, MessageDetail? Source, Draft? Draft);
