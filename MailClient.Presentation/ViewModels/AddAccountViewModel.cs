/*
 * Runs the add-account window. The user picks a provider, then either signs in through the browser
 * or fills in server fields for a custom account, and the matching AccountService call is awaited.
 * Both commands clear earlier messages, set IsBusy and a status line, and pass the
 * AddAccountResult to Handle. Handle either raises AccountAdded or spreads field errors and a
 * title, message and remedy over the bound properties. Setting ProviderIndex switches Provider and
 * wipes all messages. Toggling STARTTLS resets the matching port default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MailClient.Application.Abstractions;
using MailClient.Application.Accounts;
using MailClient.Application.Errors;
using MailClient.Domain.Model;

namespace MailClient.Presentation.ViewModels;

/// <summary>
/// Stan i polecenia okna dodawania konta.
/// </summary>
public sealed partial class AddAccountViewModel : ObservableObject
{
    private readonly AccountService _accounts;

    /// <summary>
    /// Changing Provider also raises change notifications for IsOAuth, IsCustom and ProviderHelp,
    /// because those are computed from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsOAuth), nameof(IsCustom), nameof(ProviderHelp))]
    private ProviderKind _provider = ProviderKind.Gmail;

    [ObservableProperty] private bool _isBusy;
    [ObservableProperty] private string? _errorTitle;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private string? _remedy;
    [ObservableProperty] private string? _statusText;

    [ObservableProperty] private string _displayName;
    [ObservableProperty] private string _email;
    [ObservableProperty] private string _userName;
    [ObservableProperty] private string _password;
    [ObservableProperty] private string _imapHost;

    [ObservableProperty]
    private double _imapPort;

    [ObservableProperty]
    private bool _imapUseStartTls;
    [ObservableProperty] private string _smtpHost;

    [ObservableProperty]
    private double _smtpPort;

    [ObservableProperty]
    private bool _smtpUseStartTls;

    [ObservableProperty] private string? _emailError;
    [ObservableProperty] private string? _passwordError;
    [ObservableProperty] private string? _imapError;
    [ObservableProperty] private string? _smtpError;

    public AddAccountViewModel(AccountService accounts)
    {
        _accounts = accounts;
        _displayName = string.Empty;
        _email = string.Empty;
        _userName = string.Empty;
        _password = string.Empty;
        _imapHost = string.Empty;
        // These defaults equal what the STARTTLS change handlers assign for false, which is the
        // initial value of both toggles.
        _imapPort = 993;
        _smtpHost = string.Empty;
        _smtpPort = 465;
    }

    /// <summary>Zgłaszane po dodaniu konta.</summary>
    public event EventHandler<Account>? AccountAdded;

    public bool IsOAuth => Provider is not ProviderKind.Custom;

    public bool IsCustom => Provider is ProviderKind.Custom;

    public string ProviderHelp => Provider switch
    {
        ProviderKind.Gmail => "Zalogujesz się w przeglądarce na stronie Google. "
            + "Aplikacja nie widzi Twojego hasła.",
        ProviderKind.Microsoft365 => "Zalogujesz się w przeglądarce na stronie Microsoft "
            + "(konto służbowe lub osobiste). Aplikacja nie widzi Twojego hasła.",
        _ => "Dane serwera znajdziesz u dostawcy poczty. "
            + "Hasło zostanie zaszyfrowane w magazynie Windows (DPAPI).",
    };

    /// <summary>
    /// Recomputed on every read. It is null when GetOAuthProvider returns no provider for the
    /// current Provider.
    /// </summary>
    public OAuthConfigurationStatus? ConfigurationStatus =>
        _accounts.GetOAuthProvider(Provider)?.ValidateConfiguration();

    /// <summary>Indeks wybranego dostawcy dla RadioButton-ów.</summary>
    public int ProviderIndex
    {
        // Any ProviderKind other than Gmail or Microsoft365 maps to index 2.
        get => Provider switch
        {
            ProviderKind.Gmail => 0,
            ProviderKind.Microsoft365 => 1,
            _ => 2,
        };
        set
        {
            // Any index other than 0 or 1, including negative ones, selects Custom.
            Provider = value switch
            {
                0 => ProviderKind.Gmail,
                1 => ProviderKind.Microsoft365,
                _ => ProviderKind.Custom,
            };

            // ProviderIndex is computed and not listed in Provider's NotifyPropertyChangedFor, so
            // its change must be raised by hand.
            OnPropertyChanged(nameof(ProviderIndex));
            ClearErrors();
        }
    }

    private void ClearErrors()
    {
        StatusText = null;
        ErrorTitle = ErrorMessage = Remedy = null;
        EmailError = PasswordError = ImapError = SmtpError = null;
    }

    /// <summary>
    /// IncludeCancelCommand generates a companion cancel command that cancels the token received
    /// here.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true)]
    private async Task SignInAsync(CancellationToken cancellationToken)
    {
        ClearErrors();
        IsBusy = true;
        StatusText = "Otwieram przeglądarkę. Dokończ logowanie i wróć do aplikacji…";

        try
        {
            Handle(await _accounts.AddOAuthAccountAsync(Provider, cancellationToken));
        }
        catch (OperationCanceledException)
        {
            // Cancellation is shown as a Cancelled OAuth failure with no code, so the title
            // becomes "Anulowano".
            ShowOAuthFailure(OAuthFailureKind.Cancelled, null);
        }
        catch (Exception e)
        {
            ShowError(ErrorClassifier.ToUserError(e));
        }
        finally
        {
            // Runs on success, failure and cancellation, so the busy state never sticks.
            IsBusy = false;
        }
    }

    [RelayCommand(IncludeCancelCommand = true)]
    private async Task AddCustomAsync(CancellationToken cancellationToken)
    {
        ClearErrors();
        IsBusy = true;
        StatusText = "Sprawdzam połączenie z serwerem…";

        try
        {
            // The ports are doubles and are truncated by the int cast, so 993.7 becomes 993.
            CustomAccountInput input = new()
            {
                DisplayName = DisplayName,
                Email = Email,
                UserName = UserName,
                Password = Password,
                ImapHost = ImapHost,
                ImapPort = (int)ImapPort,
                ImapSecurity = ImapUseStartTls
                    ? TransportSecurity.StartTls
                    : TransportSecurity.Ssl,
                SmtpHost = SmtpHost,
                SmtpPort = (int)SmtpPort,
                SmtpSecurity = SmtpUseStartTls
                    ? TransportSecurity.StartTls
                    : TransportSecurity.Ssl,
            };

            // Unlike SignInAsync, there is no general catch here. Other exceptions leave the
            // command after the finally block runs.
            Handle(await _accounts.AddPasswordAccountAsync(input, cancellationToken));
        }
        catch (OperationCanceledException)
        {
            StatusText = "Anulowano.";
        }
        finally
        {
            // The password is cleared after every attempt, including success and cancellation, so
            // a retry needs it typed again.
            Password = string.Empty;
            IsBusy = false;
        }
    }

    /// <summary>Porty zmieniają się razem z przełącznikiem STARTTLS:
    /// 143/587 vs 993/465 — prosta podpowiedź, nigdy blokada.</summary>
    partial void OnImapUseStartTlsChanged(bool value) => ImapPort = value ? 143 : 993;

    /// <summary>
    /// Flipping the toggle overwrites any port typed by hand: true gives 587, false gives 465.
    /// </summary>
    partial void OnSmtpUseStartTlsChanged(bool value) => SmtpPort = value ? 587 : 465;

    private void Handle(AddAccountResult result)
    {
        if (result.Succeeded)
        {
            // When Succeeded is true, Account is assumed to be non-null.
            StatusText = $"Dodano konto {result.Account!.Email}.";
            AccountAdded?.Invoke(this, result.Account);
            return;
        }

        StatusText = null;

        // Błędy pól — przy właściwym polu; dla IMAP i SMTP pokazujemy
        // pierwszy komunikat z danej grupy pól.
        EmailError = result.Validation.FirstFor(nameof(CustomAccountInput.Email));
        PasswordError = result.Validation.FirstFor(nameof(CustomAccountInput.Password));
        // Takes the first error, in Validation order, whose field name starts with "Imap" (for
        // example ImapHost or ImapPort). SMTP uses the same rule with "Smtp".
        ImapError = result.Validation.Errors
            .FirstOrDefault(e => e.Field.StartsWith("Imap", StringComparison.Ordinal))?.Message;
        SmtpError = result.Validation.Errors
            .FirstOrDefault(e => e.Field.StartsWith("Smtp", StringComparison.Ordinal))?.Message;

        // Field errors are set first in every case. The summary then follows a precedence: OAuth
        // failure, then a connection or user error, then a validation-only message.
        if (result.OAuthFailure is not OAuthFailureKind.None)
        {
            ShowOAuthFailure(
                result.OAuthFailure,
                result.OAuthErrorCode,
                result.Validation.Errors.Select(e => e.Message));
            return;
        }

        if (result.Error is not null)
        {
            ShowError(result.Error);
            return;
        }

        // Sam nieprawidłowy formularz (bez błędu połączenia).
        if (!result.Validation.IsValid)
        {
            ErrorTitle = "Popraw dane";
            // Distinct removes repeated messages, so two fields that report the same text show it
            // once.
            ErrorMessage = string.Join(" ", result.Validation.Errors
                .Select(e => e.Message).Distinct());
        }
    }

    private void ShowOAuthFailure(
        OAuthFailureKind kind,
        string? code,
        IEnumerable<string>? details = null)
    {
        // Falls back to the word "dostawcy" when no OAuth provider exists for the current
        // Provider.
        string serviceName = _accounts.GetOAuthProvider(Provider)?.ServiceName ?? "dostawcy";
        (string message, string remedy) = OAuthMessages.Describe(kind, serviceName);

        ErrorTitle = kind == OAuthFailureKind.Cancelled
            ? "Anulowano"
            : "Nie dodano konta";
        // Details are joined with spaces and appended to the message. For example, message "M"
        // with details ["A", "B"] gives "M A B". No details, or only blank ones, leave the message
        // alone.
        string detailText = details is null ? string.Empty : string.Join(" ", details);
        ErrorMessage = string.IsNullOrWhiteSpace(detailText)
            ? message
            : $"{message} {detailText}";
        // A non-null code is appended in parentheses after the remedy text.
        Remedy = code is null ? remedy : $"{remedy} (kod: {code})";
    }

    private void ShowError(UserFacingError error)
    {
        // Copies the classified error's three parts into the bound properties. The status line is
        // cleared by the callers.
        ErrorTitle = error.Title;
        ErrorMessage = error.Message;
        Remedy = error.Remedy;
    }
}
