using MailClient.Application.Errors;
using MailClient.Application.Translation;

namespace MailClient.Presentation.Services;

/// <summary>Okna dialogowe niezależne od WinUI.</summary>
public interface IDialogService
{
    /// <summary>
    /// The caller supplies both button captions, so each prompt can name its own action.
    /// </summary>
    Task<bool> ConfirmAsync(string title, string message, string confirmText, string cancelText);

    /// <summary>Pyta o zgodę na wysłanie treści na zewnątrz. <c>null</c> — nikt nie udzielił odpowiedzi.</summary>
    Task<TranslationConsent?> RequestTranslationConsentAsync(TranslationConsentRequest request);

    /// <summary>Krótkie okienko z komunikatem o błędzie.</summary>
    Task ShowErrorAsync(UserFacingError problem);

    /// <summary>Dialog wyboru katalogu — używany przy tworzeniu konta tylko do odczytu,
    /// gdzie trzeba wybrać folder z plikami profilu Thunderbirda.</summary>
    Task<string?> PickFolderAsync();
}
