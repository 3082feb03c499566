/*
 * Starts a loopback mail server through a shell script and a Python sign-in process once per test
 * run. It also gives tests static IMAP helpers to seed mailboxes and inspect them. The xunit
 * collection "mail" shares one instance, so Stop and Resume affect every test in that collection.
 * Tests that stop the server resume it in a finally block so later tests find it running. Run
 * blocks until the script exits and throws on a non-zero exit code.
 */
using System.Diagnostics;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;

namespace MailClient.Tests;

/// <summary>
/// Classes marked [Collection("mail")] receive this single fixture and do not run in parallel with
/// one another.
/// </summary>
[CollectionDefinition("mail")]
public class MailCollection : ICollectionFixture<MailServer>;

/// <summary>Dovecot on loopback (tests/mailserver) and the sign-in stand-in, for the whole test run.</summary>
public sealed class MailServer : IDisposable
{
    public const int SignInPort = 10080;
    private static readonly string Dir = Path.Combine(Path.GetTempPath(), "mailclient-server");
    private readonly Process _signIn;

    public MailServer()
    {
        // The stubs directory goes first on PATH, with a ':' separator, so programs started after
        // this resolve there before the system copies.
        Environment.SetEnvironmentVariable("PATH", Repo("stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        Run("start");
        // The sign-in process gets the fixed port and one account address as its arguments.
        _signIn = Process.Start("python3", [Repo("stubs/signin_server.py"), SignInPort.ToString(), "anna@localhost"]);
    }

    public static string Repo(string path)
    {
        // This walks up from the build output until a folder holds MailClient.slnx. If no ancestor
        // holds it, GetDirectoryName eventually returns null and Path.Combine throws.
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "MailClient.slnx")))
            dir = Path.GetDirectoryName(dir)!;
        return Path.Combine(dir, path);
    }

    public void Stop() => Run("stop");

    public void Resume() => Run("resume");

    public static async Task<ImapClient> ImapAsync(string user)
    {
        var client = new ImapClient();
        await client.ConnectAsync("localhost", 10993, SecureSocketOptions.SslOnConnect);
        // The password is the local part plus the fixed suffix "-haslo", so "anna@localhost" signs
        // in with "anna-haslo".
        await client.AuthenticateAsync(user, user.Split('@')[0] + "-haslo");
        return client;
    }

    public static async Task AppendAsync(string user, MimeMessage message)
    {
        using var client = await ImapAsync(user + "@localhost");
        await client.Inbox.AppendAsync(message);
    }

    public static async Task AppendAsync(string user, params (string Subject, bool Seen)[] messages)
    {
        using var client = await ImapAsync(user + "@localhost");
        // Message i is dated start + i minutes, so later entries are newer. For 55 messages the
        // first is dated 55 minutes ago and the last one minute ago.
        var start = DateTimeOffset.UtcNow.AddMinutes(-messages.Length);
        // All messages go in one multi-append call, each with Seen or no flags.
        await client.Inbox.AppendAsync(messages.Select((m, i) => (IAppendRequest)new AppendRequest(new MimeMessage(
            [new MailboxAddress("Zenon Nadawca", "zenon@example.com")], [MailboxAddress.Parse(user + "@localhost")], m.Subject,
            new TextPart("plain") { Text = "Treść: " + m.Subject }) { Date = start.AddMinutes(i) },
            m.Seen ? MessageFlags.Seen : MessageFlags.None)).ToList());
    }

    private static void Run(string command)
    {
        // The script receives the command, the shared temp directory and the sign-in port.
        using var process = Process.Start("bash", [Repo("tests/mailserver/mailserver.sh"), command, Dir, SignInPort.ToString()]);
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException("mailserver.sh " + command);
    }

    public void Dispose()
    {
        // The sign-in process is killed before the server is stopped for the end of the run.
        _signIn.Kill();
        Stop();
    }
}
