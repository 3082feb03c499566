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

    public TranslationConsent? Consent { get; set; }
    public int ConsentAsked { get; private set; }

    public Task<TranslationConsent?> RequestTranslationConsentAsync(TranslationConsentRequest request)
    {
        ConsentAsked++;
        return Task.FromResult(Consent);
    }

    public Task ShowErrorAsync(UserFacingError problem)
    {
        Shown.Add(problem.Title);
        return Task.CompletedTask;
    }

    public string? PickedFolder { get; set; }

    public Task<string?> PickFolderAsync() => Task.FromResult(PickedFolder);
}

/// <summary>Test double for the toast and sound notifier: records each alert.</summary>
public sealed class NewMailSoundPlayer : INewMailNotifier
{
    public List<NewMailItem> Items { get; } = [];

    public void NotifyNewMail(int count, IReadOnlyList<NewMailItem> latest)
    {
        lock (Items)
            Items.AddRange(latest);
    }

    public void PlayPreview()
    {
    }
}

/// <summary>Runs posted actions at once, on the caller's thread.</summary>
public sealed class UiDispatcher : IUiDispatcher
{
    public void Post(Action action) => action();
}

public sealed class LinkLauncher : ILinkLauncher
{
    public Task OpenAsync(Uri uri) => Task.CompletedTask;
}
