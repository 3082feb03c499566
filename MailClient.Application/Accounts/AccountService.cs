/*
 * Adds mail accounts in two ways, either through an OAuth provider sign-in or from user-entered
 * IMAP/SMTP details. Both paths build an Account and then meet in CheckAndSaveAsync. That method
 * stores the secret, proves SMTP and IMAP work, lists the IMAP folders, and saves the account and
 * folders. Any failure removes the secret again. Failures come back as data in AddAccountResult
 * (validation errors, an OAuth failure kind, or a user-facing error). Only cancellation and errors
 * from provider lookup or sign-in outside OAuthException propagate as exceptions.
 */
using MailClient.Application.Abstractions;
using MailClient.Application.Errors;
using MailClient.Application.Sync;
using MailClient.Domain.Model;
using MailClient.Domain.Validation;

namespace MailClient.Application.Accounts;

public sealed class AccountService
{
    private readonly IEnumerable<IOAuthProvider> _providers;
    private readonly IMailConnectionFactory _connections;
    private readonly IAccountRepository _accounts;
    private readonly IFolderRepository _folders;
    private readonly ISecretStore _secrets;

    public AccountService(IEnumerable<IOAuthProvider> providers, IMailConnectionFactory connections,
        IAccountRepository accounts, IFolderRepository folders, ISecretStore secrets)
    {
        _providers = providers;
        _connections = connections;
        _accounts = accounts;
        _folders = folders;
        _secrets = secrets;
    }

    /// <summary>
    /// The first provider of the given kind, or null when none is registered.
    /// </summary>
    public IOAuthProvider? GetOAuthProvider(ProviderKind provider) => _providers.FirstOrDefault(p => p.Kind == provider);

    public async Task<AddAccountResult> AddOAuthAccountAsync(ProviderKind provider, CancellationToken cancellationToken)
    {
        var oauth = GetOAuthProvider(provider);
        // A missing provider and an incomplete configuration both count as NotConfigured, and no
        // sign-in is attempted.
        if (oauth is null || !oauth.ValidateConfiguration().IsConfigured)
            return new() { OAuthFailure = OAuthFailureKind.NotConfigured };
        OAuthTokens tokens;
        try
        {
            // Only OAuthException is turned into a result; any other exception from sign-in
            // propagates to the caller.
            tokens = await oauth.SignInAsync(cancellationToken);
        }
        catch (OAuthException e)
        {
            return new() { OAuthFailure = e.Kind, OAuthErrorCode = e.Code };
        }
        var account = oauth.NewAccount(tokens.Email!);
        // For OAuth accounts the refresh token is the stored secret, and it is kept under a name
        // derived from the new account's Id.
        return await CheckAndSaveAsync(account, SecretNames.RefreshToken(account.Id), tokens.RefreshToken!, cancellationToken);
    }

    public async Task<AddAccountResult> AddPasswordAccountAsync(CustomAccountInput input, CancellationToken cancellationToken)
    {
        // Nothing is created or stored while any validation error remains.
        var validation = Validate(input);
        if (!validation.IsValid)
            return new() { Validation = validation };
        // The trimmed address also fills in DisplayName and UserName when those are left blank.
        var email = input.Email.Trim();
        var account = new Account
        {
            Id = Guid.NewGuid().ToString("N"),
            DisplayName = string.IsNullOrWhiteSpace(input.DisplayName) ? email : input.DisplayName.Trim(),
            Email = email,
            Provider = ProviderKind.Custom,
            UserName = string.IsNullOrWhiteSpace(input.UserName) ? email : input.UserName.Trim(),
            ImapHost = input.ImapHost.Trim(),
            ImapPort = input.ImapPort,
            ImapSecurity = input.ImapSecurity,
            SmtpHost = input.SmtpHost.Trim(),
            SmtpPort = input.SmtpPort,
            SmtpSecurity = input.SmtpSecurity,
        };
        // For custom accounts the password itself is the stored secret.
        return await CheckAndSaveAsync(account, SecretNames.Password(account.Id), input.Password, cancellationToken);
    }

    /// <summary>
    /// The secret is stored first because the connection reads it from the store; it is removed again
    /// unless the account is saved.
    /// </summary>
    private async Task<AddAccountResult> CheckAndSaveAsync(Account account, string secretName, string secret, CancellationToken cancellationToken)
    {
        _secrets.Set(secretName, secret);
        var saved = false;
        try
        {
            // SMTP is checked and closed first, so a bad SMTP setup fails before any IMAP
            // connection is made.
            using (var smtp = await _connections.ConnectSmtpAsync(account, cancellationToken))
                await smtp.DisconnectAsync(true, cancellationToken);
            using var imap = await _connections.ConnectImapAsync(account, cancellationToken);
            // Folders are listed before anything is saved, so an IMAP listing failure leaves no
            // account behind.
            var folders = await ImapFolders.ListAsync(imap, account.Id, cancellationToken);
            await _accounts.SaveAccountAsync(account, cancellationToken);
            await _folders.SaveFoldersAsync(folders, cancellationToken);
            // Set only after both saves, so a failure while disconnecting IMAP still counts as
            // success (see the catch below).
            saved = true;
            await imap.DisconnectAsync(true, cancellationToken);
            return new() { Account = account };
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // MailKit can wrap a cancelled TLS handshake in another exception.
            cancellationToken.ThrowIfCancellationRequested();
            // An exception after saved is true, such as from the IMAP disconnect, still returns
            // the saved account.
            return saved ? new() { Account = account } : new() { Error = ErrorClassifier.ToUserError(e) };
        }
        finally
        {
            // Clears the secret on every unsaved path, including validation-free failures and
            // cancellation.
            if (!saved)
                _secrets.Set(secretName, null);
        }
    }

    private static ValidationResult Validate(CustomAccountInput input)
    {
        var errors = new List<ValidationError>();
        // The e-mail is checked after trimming, just as it is stored.
        if (!EmailRules.IsValid(input.Email.Trim()))
            errors.Add(new(nameof(input.Email), "Podaj poprawny adres e-mail, np. jan@example.com."));
        // Only an empty password is rejected; a password made of spaces is accepted and is not
        // trimmed.
        if (string.IsNullOrEmpty(input.Password))
            errors.Add(new(nameof(input.Password), "Podaj hasło."));
        // Adds a host error and a port error independently, so one server can report both at once.
        void Server(string hostField, string host, string portField, int port, string name)
        {
            if (string.IsNullOrWhiteSpace(host))
                errors.Add(new(hostField, $"Podaj adres serwera {name}."));
            // For example, port 0 (the default of CustomAccountInput) or 70000 is rejected, while
            // 993 or 587 passes.
            if (port is < 1 or > 65535)
                errors.Add(new(portField, $"Port {name} musi mieścić się w zakresie 1–65535."));
        }
        Server(nameof(input.ImapHost), input.ImapHost, nameof(input.ImapPort), input.ImapPort, "IMAP");
        Server(nameof(input.SmtpHost), input.SmtpHost, nameof(input.SmtpPort), input.SmtpPort, "SMTP");
        return new(errors);
    }
}
