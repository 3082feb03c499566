using System.Globalization;
using System.Runtime.InteropServices;
using MailClient.Presentation.ViewModels;
using Microsoft.Windows.AppNotifications;

namespace MailClient.App;

/// <summary>Usuwa z centrum powiadomień powiadomienie o wiadomości, którą użytkownik już otworzył.</summary>
public sealed class NotificationService
{
    public static NotificationService Instance { get; } = new();

    public void AttachMainWindowViewModel(ShellViewModel viewModel) =>
        viewModel.PropertyChanged += async (_, e) =>
        {
            if (e.PropertyName != nameof(ShellViewModel.SelectedMessage) || viewModel.SelectedMessage is not { } message)
                return;
            try
            {
                await AppNotificationManager.Default.RemoveByTagAsync(message.Id.ToString(CultureInfo.InvariantCulture));
            }
            catch (COMException)
            {
                // Notifications are not available (the app is not registered); there is nothing to remove.
            }
        };
}
