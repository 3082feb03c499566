/*
 * Runs the mailbox window's view models against the shared loopback server. It checks folder
 * unread counts, paging, search, new-mail alerts, offline behaviour, cache clearing, the state
 * with no accounts, and how a pending sync ends when the app is disposed. It also checks
 * RetryPolicy on its own with fixed jitter. Tests that stop the server resume it in finally blocks
 * because the server is shared.
 */
using System.Net.Sockets;
using MailClient.Application.Abstractions;
using MailClient.Application.Resilience;
using MailClient.Domain.Model;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;
using MimeKit;

namespace MailClient.Tests;

[Collection("mail")]
public class MailboxTests(MailServer server)
{
    [Fact]
    public async Task Mailbox_shows_folders_pages_searches_and_alerts_new_mail()
    {
        // There are 55 messages, and the even indices 0 to 54 are seen: 28 seen and 27 unread,
        // which is the count asserted below.
        await MailServer.AppendAsync("celina", Enumerable.Range(0, 55).Select(i => ($"Wiadomość {i:00}", i % 2 == 0)).ToArray());
        await MailServer.AppendAsync("dorota", ("Dzień dobry", false));
        using var app = await new TestApp().StartAsync();
        await app.AddAccountAsync("celina");
        await app.AddAccountAsync("dorota");
        var shell = app.Get<ShellViewModel>();
        // Alerts go to the sound player's Items list, so the test can count them without playing
        // audio.
        var alerts = app.Get<App.Services.NewMailSoundPlayer>().Items;

        await shell.InitializeAsync();
        await TestApp.Until(() => !shell.IsSyncing && shell.ListState == ViewState.Ready);

        Assert.Equal(["celina", "dorota"], shell.Accounts.Select(a => a.Title));
        Assert.Equal((27, 1), (shell.Accounts[0].Folders[0].UnreadCount, shell.Accounts[1].Folders[0].UnreadCount));
        Assert.Equal("Odebrane – celina", shell.ListTitle);
        // The first page holds 50 messages, newest first. Since the last message appended is the
        // newest, index 0 is "Wiadomość 54".
        Assert.Equal((50, "Wiadomość 54", true), (shell.Messages.Count, shell.Messages[0].Subject, shell.CanLoadMore));
        await shell.LoadMoreCommand.ExecuteAsync(null);
        // Loading more brings the remaining 5, ends at the oldest message and turns CanLoadMore
        // off.
        Assert.Equal((55, "Wiadomość 00", false), (shell.Messages.Count, shell.Messages[^1].Subject, shell.CanLoadMore));
        // Mail that is already in the mailbox at the first sync raises no alert.
        Assert.Empty(alerts);

        // The query is in lower case, so the search must ignore case to find the single match.
        shell.SearchQuery = "wiadomość 42";
        await TestApp.Until(() => shell.Messages.Count == 1);
        // Matching on the sender's display name hits all 55 messages, and the search results are
        // paged at 50 like the normal list.
        shell.SearchQuery = "Zenon Nadawca";
        await TestApp.Until(() => shell.Messages.Count == 50 && shell.CanLoadMore);
        shell.SearchQuery = "nic takiego";
        await TestApp.Until(() => shell.ListState == ViewState.NoResults);
        Assert.True(shell.IsSearchActive);
        shell.ClearSearchCommand.Execute(null);
        // Clearing the search returns the list to Ready without the search flag.
        await TestApp.Until(() => !shell.IsSearchActive && shell.ListState == ViewState.Ready);

        // Of the two new messages only the unread one should alert, which Assert.Single checks.
        // The unread count goes from 27 to 28.
        await MailServer.AppendAsync("celina", ("Przeczytana wcześniej", true), ("Nowa wiadomość", false));
        await TestApp.Until(() => alerts.Count > 0 && shell.Messages[0].Subject == "Nowa wiadomość");
        var alert = Assert.Single(alerts);
        Assert.Equal(("Nowa wiadomość", "celina", "Zenon Nadawca"), (alert.Subject, alert.AccountTitle, alert.Sender));
        Assert.Equal(shell.SelectedFolder!.Folder.Id, alert.FolderId);
        Assert.Equal(alert.MessageId, shell.Messages[0].Id);
        Assert.Equal(28, shell.SelectedFolder.UnreadCount);

        // Moving to the other account first makes OpenMessageAsync switch folders to reach the
        // alerted message.
        shell.SelectedFolder = shell.Accounts[1].Folders[0];
        await shell.OpenMessageAsync(alert.FolderId, alert.MessageId);
        Assert.Equal((alert.FolderId, alert.MessageId), (shell.SelectedFolder.Folder.Id, shell.SelectedMessage?.Id));
    }

    [Fact]
    public async Task Stopped_server_turns_the_mailbox_offline_and_synced_mail_still_reads()
    {
        var body = new BodyBuilder { TextBody = "Do przeczytania offline" };
        body.Attachments.Add("plan.txt", "Plan"u8.ToArray());
        await MailServer.AppendAsync("jan", new MimeMessage([new MailboxAddress("Zenon", "zenon@example.com")],
            [MailboxAddress.Parse("jan@localhost")], "Offline", body.ToMessageBody()));
        using var app = await new TestApp().StartAsync();
        var shell = await ReaderTests.OpenMailboxAsync(app, "jan");
        Assert.True(shell.IsOnline);
        // Stopping affects the shared server. The finally block below always resumes it.
        server.Stop();
        try
        {
            await shell.SyncNowCommand.ExecuteAsync(null);
            Assert.False(shell.IsOnline);
            Assert.Equal("Offline – brak połączenia z serwerem", shell.ConnectionText);
            Assert.Equal("Brak połączenia", shell.Banner?.Title);
            var reader = await ReaderTests.SelectAsync(shell, 0);
            // The body and attachment were cached by the earlier sync, so the reader shows them
            // with no connection.
            Assert.Equal((ViewState.Ready, "Do przeczytania offline"), (reader.State, reader.PlainText.Trim()));
            Assert.Equal(["plan.txt"], reader.Attachments.Select(a => a.FileName));
            shell.SelectedFolder = shell.Accounts[0].Folders.First(f => f.Folder.Role == FolderRole.Sent);
            // When disconnected, switching to the Sent folder ends in the Offline list state.
            await TestApp.Until(() => shell.ListState == ViewState.Offline);
        }
        finally
        {
            server.Resume();
        }
        // After the server resumes, one manual sync clears the offline state and the banner.
        await shell.SyncNowCommand.ExecuteAsync(null);
        Assert.True(shell.IsOnline);
        Assert.Null(shell.Banner);

        // Clearing the cache empties the stored content, and the next sync fills it again.
        await app.Get<SettingsViewModel>().ClearCacheCommand.ExecuteAsync(null);
        Assert.Equal(0, await app.Get<IMessageRepository>().GetCacheSizeBytesAsync(default));
        await shell.SyncNowCommand.ExecuteAsync(null);
        Assert.True(await app.Get<IMessageRepository>().GetCacheSizeBytesAsync(default) > 0);
    }

    [Fact]
    public async Task Without_accounts_the_window_invites_to_add_one()
    {
        using var app = await new TestApp().StartAsync();
        var shell = app.Get<ShellViewModel>();
        await shell.InitializeAsync();
        // A second InitializeAsync call must not throw or change the no-accounts state.
        await shell.InitializeAsync();
        Assert.True(shell.ShowNoAccounts);
        Assert.Equal(ViewState.Idle, shell.ListState);
    }

    [Fact]
    public async Task Closing_the_window_while_a_sync_waits_to_retry_ends_it_quietly()
    {
        // There is no using here: the app is disposed by hand partway through the test.
        var app = await new TestApp().StartAsync();
        await app.AddAccountAsync("ewa");
        var shell = app.Get<ShellViewModel>();
        server.Stop();
        try
        {
            await shell.InitializeAsync();
            // With the server down, the sync stays running while it waits to retry.
            Assert.True(shell.IsSyncing);
            app.Dispose();
            await TestApp.Until(() => shell.SyncNowCommand.ExecutionTask!.IsCompleted);
            // Disposing while the sync waits must end it successfully, not faulted or cancelled.
            Assert.True(shell.SyncNowCommand.ExecutionTask!.IsCompletedSuccessfully);
        }
        finally
        {
            server.Resume();
        }
    }

    [Fact]
    public async Task Retry_repeats_only_transient_failures_with_growing_delays()
    {
        // A 10 ms base delay keeps the retries fast. FixedJitter makes the timing deterministic.
        var policy = new RetryPolicy(RetryOptions.Default with { BaseDelay = TimeSpan.FromMilliseconds(10) }, new FixedJitter());
        var calls = 0;
        // A socket error is retried until three attempts in all, then rethrown.
        await Assert.ThrowsAsync<SocketException>(() => policy.ExecuteAsync<int>(_ => { calls++; throw new SocketException(111); }, default));
        Assert.Equal(3, calls);
        // The counter continues from 3: the first call makes it 4, which is below 5, so
        // IOException is thrown and retried. The second call makes it 5 and returns 42.
        Assert.Equal(42, await policy.ExecuteAsync(_ => ++calls < 5 ? throw new IOException() : Task.FromResult(42), default));
        calls = 0;
        await Assert.ThrowsAsync<MailKit.Security.AuthenticationException>(() =>
            policy.ExecuteAsync<int>(_ => { calls++; throw new MailKit.Security.AuthenticationException(); }, default));
        // An authentication failure is not transient, so it is tried only once.
        Assert.Equal(1, calls);

        var delays = new RetryPolicy(RetryOptions.Default, new FixedJitter());
        // With default options and jitter 0.5, the delay doubles per attempt from 375 ms and stops
        // growing at 7500 ms by attempt 10.
        Assert.Equal([375, 750, 1500, 7500], new[] { 1, 2, 3, 10 }.Select(a => delays.DelayAfter(a).TotalMilliseconds));
    }

    private sealed class FixedJitter : IJitterSource
    {
        /// <summary>
        /// A constant 0.5 gives the same delays on every run.
        /// </summary>
        public double NextDouble() => 0.5;
    }
}
