using MailClient.Domain.Model;
using MimeKit;

namespace MailClient.Application.Abstractions;

public interface IMailSender
{
    /// <summary>Sends the draft from the account through SMTP and returns the message as sent.</summary>
    Task<MimeMessage> SendAsync(Account account, Draft draft, CancellationToken cancellationToken);
}
