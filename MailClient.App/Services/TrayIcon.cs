/*
 * Puts an icon in the notification area with an Open/Sync/Exit context menu, and treats a left
 * double-click as Open. The icon library calls back on its own thread, so every menu or mouse
 * event goes through Raise. Raise enqueues the handler on the dispatcher of the thread that built
 * the TrayIcon, so handlers always run on that UI thread. The icon appears only after Create, and
 * it is removed by Dispose.
 */
using System.Runtime.InteropServices;
using H.NotifyIcon.Core;
using Microsoft.UI.Dispatching;

namespace MailClient.App.Services;

/// <summary>Ikona w zasobniku: podwójne kliknięcie otwiera okno, menu – otwarcie, synchronizacja, zamknięcie.</summary>
public sealed class TrayIcon : IDisposable
{
    private readonly TrayIconWithContextMenu _icon;
    /// <summary>
    /// Captured at construction, so the tray must be built on the UI thread for the events to
    /// arrive there.
    /// </summary>
    private readonly DispatcherQueue _dispatcher = DispatcherQueue.GetForCurrentThread();

    public TrayIcon(string iconPath, string toolTip)
    {
        _icon = new TrayIconWithContextMenu
        {
            Icon = LoadImage(IntPtr.Zero, iconPath, 1, 0, 0, 0x50),
            ToolTip = toolTip,
            ContextMenu = new PopupMenu
            {
                Items =
                {
                    new PopupMenuItem("Otwórz", (_, _) => Raise(OpenRequested)),
                    new PopupMenuItem("Synchronizuj teraz", (_, _) => Raise(SyncRequested)),
                    new PopupMenuSeparator(),
                    new PopupMenuItem("Zakończ", (_, _) => Raise(ExitRequested)),
                },
            },
        };
        // Only the left double-click is handled here; single clicks do nothing, and the right
        // click is handled by the context menu.
        _icon.MessageWindow.MouseEventReceived += (_, e) =>
        {
            if (e.MouseEvent == MouseEvent.IconLeftDoubleClick)
                Raise(OpenRequested);
        };
        // Called last, after the icon, tooltip, menu and mouse handler are all set.
        _icon.Create();
    }

    public event EventHandler? OpenRequested;
    public event EventHandler? SyncRequested;
    public event EventHandler? ExitRequested;

    /// <summary>The tray calls back on its own thread; the handlers run on the UI thread.</summary>
    private void Raise(EventHandler? handler) => _dispatcher.TryEnqueue(() => handler?.Invoke(this, EventArgs.Empty));

    public void Dispose() => _icon.Dispose();

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr LoadImage(IntPtr instance, string name, uint type, int width, int height, uint load);
}
