using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using MailClient.Domain.Model;

namespace MailClient.Presentation.ViewModels;

/// <summary>Węzeł konta w drzewie folderów; grupowanie po koncie.</summary>
public sealed partial class AccountNodeViewModel : ObservableObject
{
    public AccountNodeViewModel(Account account)
    {
        Account = account;
        Folders = new();
    }

    public Account Account { get; private set; }
    public string Title => Account.DisplayName;
    public string Email => Account.Email;
    /// <summary>
    /// Any provider other than Gmail or Microsoft 365 is shown as plain IMAP/SMTP.
    /// </summary>
    public string ProviderLabel => Account.Provider switch
    {
        ProviderKind.Gmail => "Gmail",
        ProviderKind.Microsoft365 => "Microsoft 365",
        _ => "IMAP/SMTP",
    };

    public ObservableCollection<FolderNodeViewModel> Folders { get; }

    [ObservableProperty] private bool _needsReauthentication;
    [ObservableProperty] private string? _statusText;

    /// <summary>
    /// Title, Email and ProviderLabel are read from Account but raise no change notification when
    /// it is replaced here.
    /// </summary>
    public void Update(Account updated) => Account = updated;
}
