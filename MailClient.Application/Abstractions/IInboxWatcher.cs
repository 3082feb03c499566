using MailClient.Domain.Model;

namespace MailClient.Application.Abstractions;

public interface IInboxWatcher
{
    /// <summary>Watches each account's Inbox until cancelled and calls back when its content changes.</summary>
    Task WatchAsync(IReadOnlyList<Account> accounts, Func<Account, Task> changed, CancellationToken cancellationToken);
}

public interface INetworkStatus
{
    bool IsOnline { get; }

    event EventHandler? Changed;
}
