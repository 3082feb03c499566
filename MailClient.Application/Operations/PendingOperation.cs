namespace MailClient.Application.Operations;

public enum OperationKind
{
    Send,
    MarkRead,
    MarkUnread,
    Flag,
    Unflag,
    Move
}

/// <summary>
/// A change waiting for the server. Message changes name where the message was on the server
/// (folder and UID) when the change was made; a move also names its target folder.
/// </summary>
public sealed record PendingOperation
{
    public long Id { get; init; }
    public OperationKind Kind { get; init; }
    public long? MessageId { get; init; }
    public long? FolderId { get; init; }
    public uint Uid { get; init; }
    public long? TargetFolderId { get; init; }
    public Guid? DraftId { get; init; }
}
