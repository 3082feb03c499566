/*
 * Reports whether any network interface is available, and raises Changed whenever the operating
 * system signals a change in network availability.
 */
using System.Net.NetworkInformation;
using MailClient.Application.Abstractions;

namespace MailClient.Infrastructure.Platform;

public sealed class NetworkStatus : INetworkStatus
{
    public NetworkStatus()
    {
        NetworkChange.NetworkAvailabilityChanged += (_, _) => Changed?.Invoke(this, EventArgs.Empty);
    }

    public bool IsOnline => NetworkInterface.GetIsNetworkAvailable();

    public event EventHandler? Changed;
}
