using MailClient.Application.Errors;
using MailClient.Application.Translation;
using MailClient.Presentation.Services;

namespace MailClient.App.Services;

/// <summary>Test double for the WinUI dialogs: answers as the test says and records what it was shown.</summary>
public sealed class DialogService : IDialogService
{
    public bool Confirm { get; set; } = true;
    public List<string> Shown { get; } = [];

    public Task<bool> ConfirmAsync(string title, string message, string confirmText, string cancelText)
    {
        Shown.Add(title);
        return Task.FromResult(Confirm);
    }

    public Task<TranslationConsent?> RequestTranslationConsentAsync(TranslationConsentRequest request) => throw new NotSupportedException();

    public Task ShowErrorAsync(UserFacingError problem)
    {
        Shown.Add(problem.Title);
        return Task.CompletedTask;
    }

    public Task<string?> PickFolderAsync() => throw new NotSupportedException();
}
