/*
 * Code-behind for the settings window: sets its starting size, makes it the dialog owner while it
 * is active, and starts loading the settings.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using MailClient.App.Services;
using MailClient.Presentation.ViewModels;
using Microsoft.UI.Xaml.Controls;
using Windows.Graphics;

namespace MailClient.App.Views;

public sealed partial class SettingsWindow : Window
{
    public SettingsWindow(SettingsViewModel viewModel)
    {
        InitializeComponent();
        ViewModel = viewModel;
        // 900x680 is the initial size of the settings window in raw pixels.
        AppWindow.Resize(new SizeInt32(900, 680));
        // While this window is active, confirmations, errors and the folder picker from
        // DialogService appear over it rather than over the main window.
        Activated += (_, _) => App.Services.GetRequiredService<DialogService>().Owner = this;
        // Loading is started without awaiting it, so the constructor returns before the settings
        // are loaded.
        _ = viewModel.LoadAsync();
    }

    public SettingsViewModel ViewModel { get; }
}
