using MailClient.Application.Abstractions;
using MailClient.Domain.Model;
using MimeKit;
using MimeKit.Utils;

namespace MailClient.Infrastructure.Mail;

public sealed class MailKitSender : IMailSender
{
    private readonly IMailConnectionFactory _connections;

    public MailKitSender(IMailConnectionFactory connections)
    {
        _connections = connections;
    }

    public async Task<MimeMessage> SendAsync(Account account, Draft draft, CancellationToken cancellationToken)
    {
        var message = new MimeMessage { Subject = draft.Subject, Body = new TextPart("plain") { Text = draft.BodyText } };
        message.From.Add(new MailboxAddress(account.DisplayName, account.Email));
        foreach (var (list, text) in new[] { (message.To, draft.To), (message.Cc, draft.Cc), (message.Bcc, draft.Bcc) })
        {
            if (!string.IsNullOrWhiteSpace(text))
                list.AddRange(InternetAddressList.Parse(text));
        }
        if (draft.InReplyTo is { } inReplyTo)
            message.InReplyTo = inReplyTo;
        foreach (var reference in MimeUtils.EnumerateReferences(draft.References ?? string.Empty))
            message.References.Add(reference);
        using var smtp = await _connections.ConnectSmtpAsync(account, cancellationToken);
        await smtp.SendAsync(message, cancellationToken);
        await smtp.DisconnectAsync(true, cancellationToken);
        return message;
    }
}
