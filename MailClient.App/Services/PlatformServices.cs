/*
 * Small Windows platform adapters. One posts work to the UI thread's dispatcher queue, one opens a
 * URI with the system launcher, and one writes or removes the current user's Run registry entry so
 * the app starts in the background at sign-in.
 */
using MailClient.Presentation.Services;
using Microsoft.UI.Dispatching;
using Microsoft.Win32;

namespace MailClient.App.Services;

/// <summary>Created on the UI thread, with the first window.</summary>
public sealed class UiDispatcher : IUiDispatcher
{
    /// <summary>
    /// Captures the queue of the constructing thread, so this must be created on the UI thread or
    /// the field is null.
    /// </summary>
    private readonly DispatcherQueue _queue = DispatcherQueue.GetForCurrentThread();

    /// <summary>
    /// The bool from TryEnqueue is ignored, so an action posted after the queue has shut down is
    /// dropped without notice.
    /// </summary>
    public void Post(Action action) => _queue.TryEnqueue(() => action());
}

public sealed class LinkLauncher : ILinkLauncher
{
    public async Task OpenAsync(Uri uri) => await Windows.System.Launcher.LaunchUriAsync(uri);
}

/// <summary>Autostart bieżącego użytkownika: aplikacja startuje ukryta w zasobniku (--background).</summary>
public static class StartupRegistration
{
    public static void Apply(bool enabled)
    {
        // CreateSubKey opens the key, or creates it if it is missing, so Apply works on a fresh
        // profile.
        using var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
        // The executable path is quoted so a path containing spaces still launches. DeleteValue
        // with false does not throw when the entry is already absent.
        if (enabled)
            run.SetValue("PelleVia", $"\"{Environment.ProcessPath}\" --background");
        else
            run.DeleteValue("PelleVia", false);
    }
}
