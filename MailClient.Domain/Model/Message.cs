namespace MailClient.Domain.Model;

public enum FolderRole
{
    None,
    Inbox,
    Sent,
    Drafts,
    Archive,
    Spam,
    Trash,
    Outbox
}

public sealed record MailFolder
{
    public long Id { get; init; }
    public required string AccountId { get; init; }
    /// <summary>Pełna nazwa folderu na serwerze IMAP.</summary>
    public required string FullName { get; init; }
    public required string DisplayName { get; init; }
    public FolderRole Role { get; init; }
    public int UnreadCount { get; init; }
    public uint UidValidity { get; init; }
    public uint LastUid { get; init; }
}

public sealed record EmailAddress(string? Name, string Address)
{
    public string Display => string.IsNullOrWhiteSpace(Name) ? Address : Name;

    public override string ToString() => string.IsNullOrWhiteSpace(Name) ? Address : $"{Name} <{Address}>";
}

public sealed record MessageSummary
{
    public long Id { get; init; }
    public long FolderId { get; init; }
    public string AccountId { get; init; } = string.Empty;
    public uint Uid { get; init; }
    /// <summary>Message-ID bez nawiasów ostrych.</summary>
    public string MessageId { get; init; } = string.Empty;
    public string Subject { get; init; } = string.Empty;
    public EmailAddress? From { get; init; }
    public DateTimeOffset Date { get; init; }
    public string Preview { get; init; } = string.Empty;
    public long SizeBytes { get; init; }
    public bool IsRead { get; init; }
    public bool IsFlagged { get; init; }
    public bool HasAttachments { get; init; }
    public bool HasPendingChanges { get; init; }
}

public sealed record AttachmentInfo(int Index, string FileName, string ContentType, long SizeBytes);

public sealed record MessageDetail
{
    public required MessageSummary Summary { get; init; }
    public IReadOnlyList<EmailAddress> To { get; init; } = [];
    public IReadOnlyList<EmailAddress> Cc { get; init; } = [];
    public string? References { get; init; }
    public string BodyText { get; init; } = string.Empty;
    public string? BodyHtml { get; init; }
    public IReadOnlyList<AttachmentInfo> Attachments { get; init; } = [];
}
