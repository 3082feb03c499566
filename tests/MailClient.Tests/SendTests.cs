/*
 * Sends mail through the compose view model and the shared server, then reads the mailboxes of the
 * recipients and the sender over IMAP to prove delivery. It covers closing after a successful
 * send, reply headers, field validation, restoring drafts through the shell, queueing while the
 * server is down, and a recipient the server refuses. StartAsync and Compose prepare an app and a
 * filled-in view model.
 */
using MailClient.Application.Abstractions;
using MailClient.Domain.Model;
using MailClient.Presentation.ViewModels;
using MailKit;
using MailKit.Search;
using MimeKit;

namespace MailClient.Tests;

[Collection("mail")]
public class SendTests(MailServer server)
{
    /// <summary>
    /// The folder is reopened on each attempt so that newly delivered mail is seen. It returns null
    /// if nothing matches after the last attempt.
    /// </summary>
    private static async Task<MimeMessage?> ReceivedAsync(string user, string subject, string folder = "INBOX")
    {
        using var client = await MailServer.ImapAsync(user + "@localhost");
        // There are up to 50 attempts with a 100 ms pause after each, about 5 seconds in all.
        for (var attempt = 0; attempt < 50; attempt++, await Task.Delay(100))
        {
            var remote = await client.GetFolderAsync(folder);
            await remote.OpenAsync(FolderAccess.ReadOnly);
            if ((await remote.SearchAsync(SearchQuery.SubjectContains(subject))).FirstOrDefault() is { IsValid: true } uid)
                return await remote.GetMessageAsync(uid);
        }
        return null;
    }

    private static async Task<(TestApp App, Account Anna)> StartAsync()
    {
        var app = await new TestApp().StartAsync();
        return (app, await app.AddAccountAsync("anna"));
    }

    private static ComposeViewModel Compose(TestApp app, Account account, string to, string subject, ComposeRequest? request = null)
    {
        var vm = app.Get<ComposeViewModel>();
        // The account is passed as the preferred sender. The body text is added after whatever
        // Initialize placed there, such as a quote.
        vm.Initialize([account], request ?? new(ComposeMode.New, null, null), account);
        (vm.To, vm.Subject, vm.Body) = (to, subject, vm.Body + "Treść: " + subject);
        return vm;
    }

    [Fact]
    public async Task New_message_goes_to_both_recipients_and_the_window_closes()
    {
        var (app, anna) = await StartAsync();
        using var _ = app;
        // One named address and one bare address, separated by a comma, must both be delivered.
        var vm = Compose(app, anna, "Gosia <gosia@localhost>, henryk@localhost", "Zaproszenie");
        var closed = false;
        vm.CloseRequested += (_, _) => closed = true;

        await vm.SendCommand.ExecuteAsync(null);

        Assert.True(closed);
        Assert.Equal("Wysłano.", vm.StatusText);
        foreach (var user in new[] { "gosia", "henryk" })
            Assert.Equal("Treść: Zaproszenie", (await ReceivedAsync(user, "Zaproszenie"))?.TextBody?.Trim());
        // A copy also reaches the sender's Sent folder.
        Assert.NotNull(await ReceivedAsync("anna", "Zaproszenie", "Sent"));
        // The draft is deleted once the send succeeds.
        Assert.Null(await app.Get<IDraftRepository>().GetDraftAsync(vm.DraftId, default));
    }

    [Fact]
    public async Task Reply_headers_field_errors_and_drafts_list_keep_every_field()
    {
        var (app, anna) = await StartAsync();
        using var _ = app;
        var source = new MessageDetail
        {
            Summary = new() { AccountId = anna.Id, MessageId = "m1@example.com", Subject = "Pytanie", From = new("Henryk", "henryk@localhost") },
            References = "<r0@example.com>",
        };
        var reply = Compose(app, anna, "henryk@localhost", "Re: Pytanie", new(ComposeMode.Reply, source, null));
        await reply.SendCommand.ExecuteAsync(null);
        var received = await ReceivedAsync("henryk", "Re: Pytanie");
        // In-Reply-To takes the source MessageId, and References adds it after the existing chain.
        Assert.Equal("m1@example.com", received!.InReplyTo);
        Assert.Equal(["r0@example.com", "m1@example.com"], received.References);

        var vm = Compose(app, anna, "", "Szkic");
        (vm.Cc, vm.Bcc) = ("zly adres", "ukryty@localhost");
        await vm.SendCommand.ExecuteAsync(null);
        Assert.NotNull(vm.ToError);
        Assert.NotNull(vm.CcError);
        Assert.Null(vm.BccError);
        // Even though validation failed, the text is kept as a draft in the Working state.
        Assert.Equal(DraftState.Working, (await app.Get<IDraftRepository>().GetDraftAsync(vm.DraftId, default))!.State);
        vm.To = "gosia@localhost";
        // The invalid Cc is saved as typed, so reopening the draft must show it unchanged.
        await vm.SaveDraftCommand.ExecuteAsync(null);

        var shell = app.Get<ShellViewModel>();
        await shell.InitializeAsync();
        await TestApp.Until(() => !shell.IsSyncing);
        ComposeRequest? opened = null;
        shell.ComposeRequested += (_, r) => opened = r;
        shell.SelectedFolder = shell.Accounts[0].Folders.Single(f => f.Folder.Role == FolderRole.Drafts);
        await TestApp.Until(() => shell.IsShowingDrafts && shell.LocalDrafts.Count == 1);
        // Opening a local draft raises ComposeRequested in EditDraft mode, and the test feeds that
        // request to a new view model.
        shell.OpenDraftCommand.Execute(shell.LocalDrafts[0]);
        var reopened = app.Get<ComposeViewModel>();
        reopened.Initialize([anna], opened!, null);
        Assert.Equal((ComposeMode.EditDraft, vm.DraftId), (opened!.Mode, reopened.DraftId));
        Assert.Equal(("gosia@localhost", "zly adres", "ukryty@localhost", "Szkic", "Treść: Szkic", anna),
            (reopened.To, reopened.Cc, reopened.Bcc, reopened.Subject, reopened.Body, reopened.SelectedAccount));
    }

    [Fact]
    public async Task Send_waits_in_the_queue_while_the_server_is_down_and_a_refused_recipient_fails()
    {
        var (app, anna) = await StartAsync();
        using var _ = app;
        var vm = Compose(app, anna, "henryk@localhost", "Po awarii");
        server.Stop();
        try
        {
            // Sending while the server is down queues the message instead of reporting an error.
            await vm.SendCommand.ExecuteAsync(null);
        }
        finally
        {
            server.Resume();
        }
        Assert.Contains("czeka w kolejce", vm.StatusText);
        Assert.False(vm.IsError);
        Assert.Equal(DraftState.Queued, (await app.Get<IDraftRepository>().GetDraftAsync(vm.DraftId, default))!.State);
        // After the server resumes, processing the queue delivers the message.
        await app.Get<ShellViewModel>().ProcessQueueAsync(default);
        Assert.NotNull(await ReceivedAsync("henryk", "Po awarii"));

        vm = Compose(app, anna, "nikt@localhost", "Do nikogo");
        // The server refuses the unknown mailbox, so the draft ends Failed and the server's reason
        // appears in the status.
        await vm.SendCommand.ExecuteAsync(null);
        Assert.True(vm.IsError);
        Assert.Contains("Nie ma takiej skrzynki", vm.StatusText);
        Assert.Equal(DraftState.Failed, (await app.Get<IDraftRepository>().GetDraftAsync(vm.DraftId, default))!.State);
    }
}
