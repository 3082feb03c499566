using MailClient.Domain.Model;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;

namespace MailClient.Application.Abstractions;

/// <summary>Klienci IMAP i SMTP połączeni i zalogowani na konto; wywołujący je zwalnia.</summary>
public interface IMailConnectionFactory
{
    Task<ImapClient> ConnectImapAsync(Account account, CancellationToken cancellationToken);

    Task<SmtpClient> ConnectSmtpAsync(Account account, CancellationToken cancellationToken);
}
