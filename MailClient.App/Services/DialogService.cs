/*
 * Shows WinUI content dialogs and a folder picker over the window held in Owner, which windows set
 * when they are activated. Every dialog goes through ShowAsync, which needs the owner's XamlRoot;
 * without one it returns Secondary instead of showing anything. Each caller reads Secondary in its
 * own way: ConfirmAsync gives false, consent gives null, and an error is silently not shown. The
 * close button is the default button, so pressing Enter picks the cancelling choice, never the
 * confirming one.
 */
using MailClient.Application.Errors;
using MailClient.Application.Translation;
using MailClient.Presentation.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace MailClient.App.Services;

/// <summary>Okna dialogowe WinUI pokazywane nad oknem, które ostatnio było aktywne.</summary>
public sealed class DialogService : IDialogService
{
    /// <summary>Each window sets itself here when it is activated.</summary>
    public Window? Owner { get; set; }

    public async Task<bool> ConfirmAsync(string title, string message, string confirmText, string cancelText) =>
        await ShowAsync(title, message, confirmText, cancelText) == ContentDialogResult.Primary;

    /// <summary>Without a visible window to ask in, nobody answers and the result is null.</summary>
    public async Task<TranslationConsent?> RequestTranslationConsentAsync(TranslationConsentRequest request)
    {
        var result = await ShowAsync("Wysłać treść do tłumaczenia?",
            $"Temat i treść wiadomości ({request.CharacterCount} znaków) zostaną wysłane do usługi {request.ServiceName}. "
            + "Bez Twojej zgody nic nie opuszcza komputera.", "Wyślij", "Nie wysyłaj");
        // Primary is "Wyślij" and gives Granted. None comes from the close button "Nie wysyłaj" or
        // from Escape and gives Declined. Secondary only comes back from ShowAsync when no dialog
        // could be shown, so it maps to null.
        return result switch
        {
            ContentDialogResult.Primary => TranslationConsent.Granted,
            ContentDialogResult.None => TranslationConsent.Declined,
            _ => null,
        };
    }

    /// <summary>
    /// Passing null as the confirm text leaves the primary button text empty, and ContentDialog
    /// then hides that button, so only "OK" appears. The remedy goes under the message after a
    /// blank line.
    /// </summary>
    public async Task ShowErrorAsync(UserFacingError problem) =>
        await ShowAsync(problem.Title, $"{problem.Message}\n\n{problem.Remedy}", null, "OK");

    public async Task<string?> PickFolderAsync()
    {
        var picker = new FolderPicker();
        picker.FileTypeFilter.Add("*");
        // A desktop WinUI app has to tie the picker to a window handle before showing it, so the
        // picker depends on Owner being set.
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(Owner));
        // Null when the user cancels the picker without choosing a folder.
        return (await picker.PickSingleFolderAsync())?.Path;
    }

    /// <summary>Secondary stands for "no dialog could be shown".</summary>
    private async Task<ContentDialogResult> ShowAsync(string title, string message, string? confirmText, string cancelText)
    {
        // No window, no content or no XamlRoot all count as "nowhere to show".
        if (Owner?.Content?.XamlRoot is not { } root)
            return ContentDialogResult.Secondary;
        var dialog = new ContentDialog
        {
            Title = title,
            Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
            PrimaryButtonText = confirmText ?? string.Empty,
            CloseButtonText = cancelText,
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = root,
        };
        return await dialog.ShowAsync();
    }
}
