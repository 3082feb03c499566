using MailClient.Application.Abstractions;
using MailClient.Domain.Model;
using MailKit;

namespace MailClient.Infrastructure.Mail;

/// <summary>IMAP IDLE na skrzynce odbiorczej każdego konta, z ponownym łączeniem po błędzie.</summary>
public sealed class MailKitInboxWatcher : IInboxWatcher
{
    private readonly IMailConnectionFactory _connections;

    public MailKitInboxWatcher(IMailConnectionFactory connections)
    {
        _connections = connections;
    }

    public Task WatchAsync(IReadOnlyList<Account> accounts, Func<Account, Task> changed, CancellationToken cancellationToken) =>
        Task.WhenAll(accounts.Select(a => WatchAsync(a, changed, cancellationToken)));

    /// <summary>IDLE is renewed every nine minutes, before servers drop an idle connection.</summary>
    private async Task WatchAsync(Account account, Func<Account, Task> changed, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                using var client = await _connections.ConnectImapAsync(account, cancellationToken);
                await client.Inbox.OpenAsync(FolderAccess.ReadOnly, cancellationToken);
                while (true)
                {
                    using var done = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    done.CancelAfter(TimeSpan.FromMinutes(9));
                    var arrived = false;
                    void OnCountChanged(object? sender, EventArgs e)
                    {
                        arrived = true;
                        done.Cancel();
                    }
                    client.Inbox.CountChanged += OnCountChanged;
                    try
                    {
                        await client.IdleAsync(done.Token, cancellationToken);
                    }
                    finally
                    {
                        client.Inbox.CountChanged -= OnCountChanged;
                    }
                    if (arrived)
                        await changed(account);
                }
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);
            }
        }
    }
}
