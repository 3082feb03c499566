/*
 * Previews attachments and saves them to disk. Each request finds the attachment in the stored
 * MIME message through SyncService and decodes its bytes. A size limit taken from AppLimits is
 * checked before the message is fetched. Preview support is decided only from the content type.
 * Failures the user can act on are thrown as UserFacingException with Polish texts.
 */
using MailClient.Application.Errors;
using MailClient.Application.Settings;
using MailClient.Application.Sync;
using MailClient.Domain.Model;
using MimeKit;

namespace MailClient.Application.Attachments;

public enum PreviewKind
{
    Image,
    Gif,
    Pdf,
    Text
}

public sealed record AttachmentPreview(PreviewKind Kind, byte[] Content, string? Text);

public sealed class AttachmentService
{
    private readonly SyncService _sync;
    private readonly AppLimits _limits;

    public AttachmentService(SyncService sync, AppLimits limits)
    {
        _sync = sync;
        _limits = limits;
    }

    public static bool CanPreview(AttachmentInfo attachment) => KindOf(attachment) is not null;

    public async Task<AttachmentPreview> GetPreviewAsync(MessageSummary message, AttachmentInfo attachment, CancellationToken cancellationToken)
    {
        // Checked before the attachment is fetched, so unsupported types never cost a download.
        var kind = KindOf(attachment) ?? throw new UserFacingException(new("Brak podglądu", "Tego rodzaju pliku nie można podejrzeć.", "Zapisz plik na dysku."));
        var (part, content) = await GetAsync(message, attachment, cancellationToken);
        // Text is filled only when the MIME part is a TextPart; the decoded bytes are returned for
        // every kind.
        return new(kind, content, (part as TextPart)?.Text);
    }

    /// <summary>Saves under the attachment's own name in the chosen folder and returns the path.</summary>
    public async Task<string> SaveAsync(MessageSummary message, AttachmentInfo attachment, string folder, CancellationToken cancellationToken)
    {
        // GetFileName strips any directory part of the attachment's name, so the file lands in the
        // chosen folder. WriteAllBytesAsync replaces a file that already has that name.
        var path = Path.Combine(folder, Path.GetFileName(attachment.FileName));
        await File.WriteAllBytesAsync(path, (await GetAsync(message, attachment, cancellationToken)).Content, cancellationToken);
        return path;
    }

    private async Task<(MimeEntity Part, byte[] Content)> GetAsync(MessageSummary message, AttachmentInfo attachment, CancellationToken cancellationToken)
    {
        // Uses the size recorded for the attachment. With a 25 MB setting, 26214400 / 1024 / 1024
        // shows "25 MB"; the integer division drops any remainder.
        if (attachment.SizeBytes > _limits.MaxAttachmentBytes)
            throw new UserFacingException(new("Załącznik jest za duży",
                $"Załącznik przekracza limit {_limits.MaxAttachmentBytes / 1024 / 1024} MB ustawiony w aplikacji.",
                "Zwiększ limit w Ustawieniach."));
        // A null message means its body was not downloaded, which the text attributes to the
        // message size limit.
        var mime = await _sync.GetMessageAsync(message, cancellationToken)
            ?? throw new UserFacingException(new("Wiadomość jest za duża", "Treść wiadomości nie została pobrana.", "Zwiększ limit w Ustawieniach."));
        // attachment.Index is a position in the message's attachment sequence; ElementAt throws if
        // no attachment exists at that position.
        var part = mime.Attachments.ElementAt(attachment.Index);
        return (part, SyncService.Decode(part));
    }

    /// <summary>
    /// Matched case-insensitively. "image/gif" is checked before the image/ prefix so it gets its
    /// own Gif kind. For example, "IMAGE/PNG" gives Image, "text/html" gives Text, and
    /// "application/zip" gives null.
    /// </summary>
    private static PreviewKind? KindOf(AttachmentInfo attachment) => attachment.ContentType.ToLowerInvariant() switch
    {
        "image/gif" => PreviewKind.Gif,
        "application/pdf" => PreviewKind.Pdf,
        var type when type.StartsWith("image/", StringComparison.Ordinal) => PreviewKind.Image,
        var type when type.StartsWith("text/", StringComparison.Ordinal) => PreviewKind.Text,
        _ => null,
    };
}
