/*
 * Code-behind for the compose window, which takes an already built view model.
 */
using Microsoft.UI.Xaml;
using MailClient.Domain.Model;
using MailClient.Presentation.ViewModels;

namespace MailClient.App.Views;

public sealed partial class ComposeWindow : Window
{
    /// <summary>Closing the window by its frame saves unsaved edits as a draft first.</summary>
    public ComposeWindow(ComposeViewModel viewModel, IReadOnlyList<Account> accounts, ComposeRequest request, Account? defaultAccount)
    {
        ViewModel = viewModel;
        // Initialized before InitializeComponent, so bindings created by the markup see the
        // prepared accounts and request.
        viewModel.Initialize(accounts, request, defaultAccount);
        InitializeComponent();
        RootGrid.DataContext = viewModel;
        Title = viewModel.Title;
        viewModel.CloseRequested += (_, _) => Close();
        // Also runs after CloseRequested closes the window; the save method itself decides whether
        // there is anything unsaved to store.
        Closed += async (_, _) => await viewModel.SaveIfDirtyAsync();
    }

    public ComposeViewModel ViewModel { get; }
}
