using System.Net.Sockets;
using MailKit;

namespace MailClient.Application.Resilience;

public sealed record RetryOptions
{
    public static RetryOptions Default { get; } = new();

    public int MaxAttempts { get; init; } = 3;
    public TimeSpan BaseDelay { get; init; } = TimeSpan.FromMilliseconds(500);
    public TimeSpan MaxDelay { get; init; } = TimeSpan.FromSeconds(10);
}

public interface IJitterSource
{
    /// <summary>A value from 0 to 1.</summary>
    double NextDouble();
}

public sealed class RandomJitterSource : IJitterSource
{
    public double NextDouble() => Random.Shared.NextDouble();
}

/// <summary>Powtarza działanie po przejściowych błędach (sieć, zerwane połączenie) z rosnącym odstępem.</summary>
public sealed class RetryPolicy
{
    private readonly RetryOptions _options;
    private readonly IJitterSource _jitter;

    public RetryPolicy(RetryOptions options, IJitterSource jitter)
    {
        _options = options;
        _jitter = jitter;
    }

    public async Task<T> ExecuteAsync<T>(Func<CancellationToken, Task<T>> action, CancellationToken cancellationToken)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return await action(cancellationToken);
            }
            catch (Exception e) when (attempt < _options.MaxAttempts && IsTransient(e) && !cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(DelayAfter(attempt), cancellationToken);
            }
        }
    }

    /// <summary>The base delay doubles with each attempt up to the maximum; jitter takes off up to half.</summary>
    public TimeSpan DelayAfter(int attempt)
    {
        var delay = Math.Min(_options.MaxDelay.TotalMilliseconds, _options.BaseDelay.TotalMilliseconds * Math.Pow(2, attempt - 1));
        return TimeSpan.FromMilliseconds(delay * (1 - _jitter.NextDouble() / 2));
    }

    /// <summary>Network and connection failures pass; a refused login or a rejected command does not.</summary>
    public static bool IsTransient(Exception exception)
    {
        for (var e = exception; e is not null; e = e.InnerException)
        {
            if (e is SocketException or TimeoutException or ServiceNotConnectedException or ProtocolException or IOException)
                return true;
            if (e is MailKit.Security.AuthenticationException or CommandException)
                return false;
        }
        return false;
    }
}
