namespace MailClient.Domain.Model;

public enum DraftState
{
    Working,
    Queued,
    Sending,
    Sent,
    Failed
}

public sealed record Draft
{
    public Guid Id { get; init; }
    public string AccountId { get; init; } = string.Empty;
    public string To { get; init; } = string.Empty;
    public string Cc { get; init; } = string.Empty;
    public string Bcc { get; init; } = string.Empty;
    public string Subject { get; init; } = string.Empty;
    public string BodyText { get; init; } = string.Empty;
    public DraftState State { get; init; }
    public string? LastError { get; init; }
    public string? InReplyTo { get; init; }
    public string? References { get; init; }
}
