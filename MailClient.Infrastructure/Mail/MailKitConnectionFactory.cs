using MailClient.Application.Abstractions;
using MailClient.Domain.Model;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace MailClient.Infrastructure.Mail;

public sealed class MailKitConnectionFactory : IMailConnectionFactory
{
    private readonly MailAuthenticator _authenticator;

    public MailKitConnectionFactory(MailAuthenticator authenticator)
    {
        _authenticator = authenticator;
    }

    public Task<ImapClient> ConnectImapAsync(Account account, CancellationToken cancellationToken) =>
        ConnectAsync(new ImapClient(), account, account.ImapHost, account.ImapPort, account.ImapSecurity, cancellationToken);

    public Task<SmtpClient> ConnectSmtpAsync(Account account, CancellationToken cancellationToken) =>
        ConnectAsync(new SmtpClient(), account, account.SmtpHost, account.SmtpPort, account.SmtpSecurity, cancellationToken);

    private async Task<T> ConnectAsync<T>(T client, Account account, string host, int port, TransportSecurity security,
        CancellationToken cancellationToken) where T : MailService
    {
        try
        {
            client.Timeout = 30_000;
            var options = security == TransportSecurity.StartTls ? SecureSocketOptions.StartTls : SecureSocketOptions.SslOnConnect;
            await client.ConnectAsync(host, port, options, cancellationToken);
            await _authenticator.AuthenticateAsync(client, account, cancellationToken);
            return client;
        }
        catch
        {
            client.Dispose();
            throw;
        }
    }
}
