/*
 * Tests adding accounts through the add-account form against mail servers on localhost: password
 * accounts with implicit TLS and STARTTLS, form validation, a rejected password, cancelling a
 * connection that never answers, the service's field rules, and browser sign-in with token refresh
 * on a substitute clock. Form builds a filled form reused by several tests. Each test starts its
 * own TestApp and checks what was stored through the repositories, the SQLite store or the files
 * on disk.
 */
using System.Net;
using System.Net.Sockets;
using MailClient.Application.Abstractions;
using MailClient.Application.Accounts;
using MailClient.Domain.Model;
using MailClient.Infrastructure.Mail;
using MailClient.Infrastructure.Persistence;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;

namespace MailClient.Tests;

/// <summary>
/// Tests in the shared "mail" collection do not run in parallel with each other.
/// </summary>
[Collection("mail")]
public class AccountTests
{
    /// <summary>
    /// The ports follow the security mode: implicit TLS uses 10993 and 10465, STARTTLS 10143 and
    /// 10587; with no password given, the user name plus a suffix is used.
    /// </summary>
    public static AddAccountViewModel Form(TestApp app, string user = "anna", string? password = null, bool startTls = false)
    {
        var vm = app.Get<AddAccountViewModel>();
        vm.ProviderIndex = 2;
        (vm.DisplayName, vm.Email, vm.Password) = (user, $"{user}@localhost", password ?? user + "-haslo");
        (vm.ImapHost, vm.SmtpHost) = ("localhost", "localhost");
        (vm.ImapUseStartTls, vm.SmtpUseStartTls) = (startTls, startTls);
        (vm.ImapPort, vm.SmtpPort) = startTls ? (10143, 10587) : (10993, 10465);
        return vm;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Password_account_is_checked_on_the_server_and_added_with_its_folders(bool startTls)
    {
        using var app = await new TestApp().StartAsync();
        var vm = Form(app, startTls: startTls);
        Account? added = null;
        vm.AccountAdded += (_, a) => added = a;

        await vm.AddCustomCommand.ExecuteAsync(null);

        Assert.Equal("Dodano konto anna@localhost.", vm.StatusText);
        // Opens the database directly, apart from the app's services, to check what was persisted.
        var store = new SqliteMailStore(new SqliteDatabase(app.Paths.Database));
        var account = Assert.Single(await store.GetAccountsAsync(default));
        // The stored SMTP security must follow the form's STARTTLS choice.
        Assert.Equal((added!.Id, startTls ? TransportSecurity.StartTls : TransportSecurity.Ssl), (account.Id, account.SmtpSecurity));
        Assert.Equal([FolderRole.Inbox, FolderRole.Sent, FolderRole.Drafts, FolderRole.Spam, FolderRole.Trash],
            (await store.GetFoldersAsync(account.Id, default)).Select(f => f.Role));
        // Reads the database and its side files as text to check the password was not written into
        // them.
        var database = string.Concat(Directory.GetFiles(app.Paths.Root, "mail.db*").Select(f => File.ReadAllText(f)));
        Assert.DoesNotContain("anna-haslo", database);
    }

    [Fact]
    public async Task Form_errors_a_rejected_password_and_cancel_add_nothing()
    {
        using var app = await new TestApp().StartAsync();
        var vm = Form(app);
        (vm.Email, vm.ImapPort) = ("", 0);
        await vm.AddCustomCommand.ExecuteAsync(null);
        Assert.Equal("Popraw dane", vm.ErrorTitle);
        Assert.NotNull(vm.EmailError);
        Assert.Contains("IMAP", vm.ImapError);
        Assert.Null(vm.SmtpError);

        vm = Form(app, password: "zle-haslo");
        await vm.AddCustomCommand.ExecuteAsync(null);
        Assert.Equal("Logowanie odrzucone", vm.ErrorTitle);
        // A rejected sign-in clears the password field.
        Assert.Equal(string.Empty, vm.Password);

        // A listener that never answers makes the SMTP step hang, giving the cancel command
        // something to cancel; port 0 lets the system pick a free port.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        vm = Form(app);
        vm.SmtpPort = ((IPEndPoint)silent.LocalEndpoint).Port;
        var running = vm.AddCustomCommand.ExecuteAsync(null);
        // Gives the add operation time to reach the hung SMTP connection before cancelling.
        await Task.Delay(300);
        vm.AddCustomCancelCommand.Execute(null);
        await running;
        silent.Stop();
        Assert.Equal("Anulowano.", vm.StatusText);

        // None of the three attempts left an account or a stored password.
        Assert.Empty(await app.Get<IAccountRepository>().GetAccountsAsync(default));
        Assert.DoesNotContain("password:", File.ReadAllText(app.Paths.Secrets));
    }

    [Fact]
    public async Task Account_form_rules_name_each_wrong_field()
    {
        using var app = await new TestApp().StartAsync();
        var result = await app.Get<AccountService>().AddPasswordAccountAsync(new()
        {
            Email = "anna@", ImapHost = " ", ImapPort = 65536, SmtpHost = "localhost", SmtpPort = 0,
        }, default);
        // Errors are reported in field order, and Password is included because it was never set.
        Assert.Equal(["Email", "Password", "ImapHost", "ImapPort", "SmtpPort"], result.Validation.Errors.Select(e => e.Field));
        Assert.False(result.Succeeded);
    }

    [Fact]
    public async Task Gmail_sign_in_in_the_browser_adds_the_account_and_its_token_is_refreshed_when_it_expires()
    {
        using var app = await new TestApp().UseSignInStandIn().StartAsync();
        await app.Get<ISecretSettings>().SetGoogleClientSecretAsync("sekret-klienta", default);
        var vm = app.Get<AddAccountViewModel>();
        Assert.True(vm.ConfigurationStatus!.IsConfigured);

        await vm.SignInCommand.ExecuteAsync(null);

        Assert.Equal("Dodano konto anna@localhost.", vm.StatusText);
        var account = Assert.Single(await app.Get<IAccountRepository>().GetAccountsAsync(default));
        Assert.Equal((ProviderKind.Gmail, "localhost"), (account.Provider, account.ImapHost));
        using (var imap = await app.Get<IMailConnectionFactory>().ConnectImapAsync(account, default))
            Assert.True(imap.IsAuthenticated);

        // The substitute clock moves time by hand: the token must be reused 30 minutes later and
        // replaced after 60.
        var clock = new Clock();
        var authenticator = new MailAuthenticator(app.Get<ISecretStore>(), app.Get<IEnumerable<IOAuthProvider>>(), clock);
        var first = await authenticator.GetAccessTokenAsync(account, default);
        clock.Now += TimeSpan.FromMinutes(30);
        Assert.Equal(first, await authenticator.GetAccessTokenAsync(account, default));
        clock.Now += TimeSpan.FromMinutes(30);
        Assert.NotEqual(first, await authenticator.GetAccessTokenAsync(account, default));
    }

    [Fact]
    public async Task Refused_or_unconfigured_sign_in_says_why()
    {
        // A denied authorization must put the returned error code at the end of the remedy text.
        using (var app = await new TestApp().UseSignInStandIn(authorize: "deny").StartAsync())
        {
            await app.Get<ISecretSettings>().SetGoogleClientSecretAsync("sekret-klienta", default);
            var vm = app.Get<AddAccountViewModel>();
            await vm.SignInCommand.ExecuteAsync(null);
            Assert.Equal("Nie dodano konta", vm.ErrorTitle);
            Assert.EndsWith("(kod: access_denied)", vm.Remedy);
        }
        // An empty client id leaves sign-in unconfigured, and trying to sign in reports that.
        using (var app = await new TestApp().UseSignInStandIn(clientId: "").StartAsync())
        {
            var vm = app.Get<AddAccountViewModel>();
            Assert.False(vm.ConfigurationStatus!.IsConfigured);
            await vm.SignInCommand.ExecuteAsync(null);
            Assert.Equal("Logowanie przez Google nie jest skonfigurowane.", vm.ErrorMessage);
        }
    }

    /// <summary>
    /// Only GetUtcNow is overridden; Now starts at the real time and is moved forward by the test.
    /// </summary>
    private sealed class Clock : TimeProvider
    {
        public DateTimeOffset Now { get; set; } = DateTimeOffset.UtcNow;

        public override DateTimeOffset GetUtcNow() => Now;
    }
}
