/*
 * Code-behind for the add-account window. It mirrors the view model's configuration status text
 * into a text block and closes the window when the account has been added.
 */
using Microsoft.UI.Xaml;
using MailClient.Presentation.ViewModels;

namespace MailClient.App.Views;

/// <summary>Closes itself once the account is added.</summary>
public sealed partial class AddAccountWindow : Window
{
    public AddAccountWindow(AddAccountViewModel viewModel)
    {
        ViewModel = viewModel;
        InitializeComponent();
        // Set once up front, because PropertyChanged only fires on later changes. The handler
        // below then refreshes the text after any property change, not only the status.
        ConfigurationText.Text = viewModel.ConfigurationStatus?.Message;
        viewModel.PropertyChanged += (_, _) => ConfigurationText.Text = viewModel.ConfigurationStatus?.Message;
        viewModel.AccountAdded += (_, _) => Close();
    }

    public AddAccountViewModel ViewModel { get; }
}
