/*
 * Announces new mail according to the current settings. It can show an app notification for the
 * newest message, and it can separately play the Windows new-mail sound. The toast carries the
 * folder and message ids as arguments, so activating it can open that message. The toast is muted,
 * so the sound comes only from PlaySound and is controlled only by PlayNewMailSound.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using MailClient.Application.Settings;
using MailClient.Presentation.Services;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;

namespace MailClient.App.Services;

/// <summary>Powiadomienie systemowe o nowej poczcie i dźwięk nowej poczty Windows, zgodnie z ustawieniami.</summary>
public sealed class NewMailSoundPlayer : INewMailNotifier
{
    private readonly ISettingsStore _settings;

    public NewMailSoundPlayer(ISettingsStore settings)
    {
        _settings = settings;
    }

    /// <summary>Set once the app is registered for notifications.</summary>
    public bool ToastsAvailable { get; set; }

    /// <summary>The toast names the newest message; clicking it opens that message.</summary>
    public void NotifyNewMail(int count, IReadOnlyList<NewMailItem> latest)
    {
        var settings = _settings.Current;
        // A toast needs three things: registration done, the setting on, and at least one item.
        // count can be larger than latest.Count and is only used in the heading text.
        if (ToastsAvailable && settings.ShowNewMailNotifications && latest.Count > 0)
        {
            var first = latest[0];
            var id = first.MessageId.ToString(CultureInfo.InvariantCulture);
            var toast = new AppNotificationBuilder()
                .AddArgument("folderId", first.FolderId.ToString(CultureInfo.InvariantCulture))
                .AddArgument("messageId", id)
                .AddText(count == 1 ? $"Nowa wiadomość – {first.AccountTitle}" : $"Nowe wiadomości ({count}) – {first.AccountTitle}")
                .AddText($"{first.Sender}: {first.Subject}")
                .AddText(first.Preview)
                .MuteAudio()
                .BuildNotification();
            // The tag is the same message id that is passed as the argument.
            toast.Tag = id;
            AppNotificationManager.Default.Show(toast);
        }
        // Checked separately from the toast, so the sound still plays when toasts are off or
        // unavailable.
        if (settings.PlayNewMailSound)
            PlayPreview();
    }

    /// <summary>
    /// Plays the "MailBeep" system sound alias asynchronously with winmm's PlaySound, so the caller
    /// is not blocked while it plays.
    /// </summary>
    public void PlayPreview() => PlaySound("MailBeep", IntPtr.Zero, SoundAlias | SoundAsync);

    private const uint SoundAsync = 0x0001;
    private const uint SoundAlias = 0x00010000;

    [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
    private static extern bool PlaySound(string sound, IntPtr module, uint flags);
}
