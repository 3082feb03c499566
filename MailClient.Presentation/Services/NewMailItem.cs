/*
 * Carries one new message's identifiers and display text for notifications.
 */
namespace MailClient.Presentation.Services;

public sealed record NewMailItem(
    long MessageId,
    long FolderId,
    string AccountTitle,
    string Sender,
    string Subject,
    string Preview);
