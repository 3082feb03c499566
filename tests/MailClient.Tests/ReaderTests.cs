/*
 * Checks the message reader against real messages appended to the shared server. It covers header
 * and body display, blocking of external images, plain text, attachment size, danger, preview and
 * save. It also checks flag, read, delete and restore, both online and queued while the server is
 * down, conflicts when a message vanishes on the server, and size limits. OpenMailboxAsync and
 * SelectAsync are public so that MailboxTests can reuse them. FlagsOnServerAsync reads the server
 * state directly over IMAP as the source of truth.
 */
using MailClient.Application.Attachments;
using MailClient.Domain.Model;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;
using MailKit;
using MailKit.Search;
using MimeKit;

namespace MailClient.Tests;

[Collection("mail")]
public class ReaderTests(MailServer server)
{
    /// <summary>
    /// Adds the account, starts the shell and waits until the first sync finishes with a Ready
    /// list.
    /// </summary>
    public static async Task<ShellViewModel> OpenMailboxAsync(TestApp app, string user)
    {
        await app.AddAccountAsync(user);
        var shell = app.Get<ShellViewModel>();
        await shell.InitializeAsync();
        await TestApp.Until(() => !shell.IsSyncing && shell.ListState == ViewState.Ready);
        return shell;
    }

    public static async Task<MessageReaderViewModel> SelectAsync(ShellViewModel shell, int index)
    {
        // Selecting a message does not load it here, so the reader is opened explicitly with the
        // chosen summary.
        shell.SelectedMessage = shell.Messages[index];
        shell.Reader.Open(shell.SelectedMessage.Summary);
        // Any final state ends the wait, so tests can also assert on messages that are skipped or
        // fail to load.
        await TestApp.Until(() => shell.Reader.State is ViewState.Ready or ViewState.Empty or ViewState.Error);
        return shell.Reader;
    }

    private static async Task<MessageFlags?> FlagsOnServerAsync(string user, string folder, string subject)
    {
        using var client = await MailServer.ImapAsync(user + "@localhost");
        var remote = await client.GetFolderAsync(folder);
        // The folder is opened read-only so that checking it does not change the mailbox.
        await remote.OpenAsync(FolderAccess.ReadOnly);
        var found = await remote.SearchAsync(SearchQuery.SubjectContains(subject));
        // Returns null when no subject matches. Otherwise it returns the flags of the first match
        // only.
        return found.Count == 0 ? null : (await remote.FetchAsync(found, MessageSummaryItems.Flags))[0].Flags;
    }

    [Fact]
    public async Task Reader_shows_header_body_blocked_images_plain_text_and_attachments()
    {
        // There are both a text and an HTML part. The HTML has two external images, one quoted
        // with double quotes and one with single quotes and alt before src, so both forms must be
        // blocked.
        var body = new BodyBuilder
        {
            TextBody = "Cześć, to jest zwykły tekst.",
            HtmlBody = "<p>Cześć <b>HTML</b></p><img src=\"https://example.com/pixel.png\"><img alt=x src='http://example.com/b.gif'>",
        };
        // The content is 7 bytes, shown as "7 B".
        body.Attachments.Add("obraz.png", new byte[] { 137, 80, 78, 71, 1, 2, 3 }, new ContentType("image", "png"));
        // The UTF-8 text has 17 characters, but its 9 accented letters take 2 bytes each, so it is
        // 26 bytes, shown as "26 B".
        body.Attachments.Add("notatka.txt", "Zażółć gęślą jaźń"u8.ToArray(), new ContentType("text", "plain") { Charset = "utf-8" });
        // 2048 bytes are shown as "2 KB". Only the .exe is marked dangerous, and octet-stream
        // content cannot be previewed.
        body.Attachments.Add("program.exe", new byte[2048], new ContentType("application", "octet-stream"));
        await MailServer.AppendAsync("filip", new MimeMessage([new MailboxAddress("Zenon Nadawca", "zenon@example.com")],
            [MailboxAddress.Parse("filip@localhost")], "Raport z załącznikami", body.ToMessageBody()));
        using var app = await new TestApp().StartAsync();
        var reader = await SelectAsync(await OpenMailboxAsync(app, "filip"), 0);

        Assert.Equal(ViewState.Ready, reader.State);
        Assert.Equal(("Raport z załącznikami", "Zenon Nadawca <zenon@example.com>", "filip@localhost"),
            (reader.Subject, reader.SenderText, reader.RecipientsText));
        // Both images are counted and their URLs are removed from the HTML until loading is
        // allowed.
        Assert.Equal(2, reader.BlockedImagesCount);
        Assert.DoesNotContain("https://example.com", reader.BodyHtml);
        reader.LoadExternalImagesCommand.Execute(null);
        Assert.False(reader.HasBlockedImages);
        Assert.Contains("https://example.com/pixel.png", reader.BodyHtml);
        reader.TogglePlainTextCommand.Execute(null);
        Assert.True(reader.ShowPlainText);
        Assert.Equal("Cześć, to jest zwykły tekst.", reader.PlainText.Trim());

        Assert.Equal(["obraz.png 7 B", "notatka.txt 26 B", "program.exe 2 KB"], reader.Attachments.Select(a => $"{a.FileName} {a.SizeText}"));
        Assert.Equal([false, false, true], reader.Attachments.Select(a => a.IsPotentiallyDangerous));
        Assert.Equal([true, true, false], reader.Attachments.Select(a => a.CanPreview));
        var previews = new List<AttachmentPreview>();
        reader.PreviewRequested += (_, p) => previews.Add(p);
        await reader.PreviewAttachmentCommand.ExecuteAsync(reader.Attachments[0]);
        await reader.PreviewAttachmentCommand.ExecuteAsync(reader.Attachments[1]);
        Assert.Equal((PreviewKind.Image, 7), (previews[0].Kind, previews[0].Content.Length));
        Assert.Equal((PreviewKind.Text, "Zażółć gęślą jaźń"), (previews[1].Kind, previews[1].Text));

        var dialogs = app.Get<App.Services.DialogService>();
        // The save dialog returns the app root, so the file lands at a known path.
        dialogs.PickedFolder = app.Paths.Root;
        await reader.SaveAttachmentCommand.ExecuteAsync(reader.Attachments[2]);
        Assert.Equal(new byte[2048], File.ReadAllBytes(Path.Combine(app.Paths.Root, "program.exe")));
    }

    [Fact]
    public async Task Flag_read_delete_and_restore_reach_the_server_and_wait_while_it_is_down()
    {
        // The second message appended is newer and lists first, so index 1 below is "Do
        // zachowania".
        await MailServer.AppendAsync("bartek", ("Do zachowania", false), ("Do usunięcia na serwerze", false));
        using var app = await new TestApp().StartAsync();
        var shell = await OpenMailboxAsync(app, "bartek");
        var reader = await SelectAsync(shell, 1);
        var item = shell.SelectedMessage!;

        // The toggles change the list item at once. The test then waits until the queued changes
        // have reached the server.
        await reader.ToggleFlagCommand.ExecuteAsync(null);
        await reader.ToggleReadCommand.ExecuteAsync(null);
        Assert.True(item.IsFlagged && item.IsRead);
        await TestApp.Until(() => !item.HasPendingChanges);
        Assert.Equal(MessageFlags.Seen | MessageFlags.Flagged, await FlagsOnServerAsync("bartek", "INBOX", "zachowania"));

        // Delete moves the message to Trash, removes it from the list and leaves the reader in
        // trash mode.
        await reader.DeleteCommand.ExecuteAsync(null);
        Assert.True(reader.IsInTrash);
        Assert.DoesNotContain(item, shell.Messages);
        // This polls the server until the move has happened.
        await TestApp.Until(() => FlagsOnServerAsync("bartek", "Trash", "zachowania").Result is not null);
        await reader.RestoreCommand.ExecuteAsync(null);
        await TestApp.Until(() => shell.Messages.Count == 2 && !shell.Messages.Any(m => m.HasPendingChanges));
        Assert.NotNull(await FlagsOnServerAsync("bartek", "INBOX", "zachowania"));
        Assert.Null(await FlagsOnServerAsync("bartek", "Trash", "zachowania"));

        reader = await SelectAsync(shell, shell.Messages.IndexOf(shell.Messages.First(m => m.Subject == "Do zachowania")));
        server.Stop();
        try
        {
            // With the server down, the toggles stay pending after the sync gives up.
            await reader.ToggleFlagCommand.ExecuteAsync(null);
            await reader.ToggleReadCommand.ExecuteAsync(null);
            await TestApp.Until(() => !shell.IsSyncing);
            Assert.True(shell.SelectedMessage!.HasPendingChanges);
            await reader.DeleteCommand.ExecuteAsync(null);
            await reader.RestoreCommand.ExecuteAsync(null);
        }
        finally
        {
            server.Resume();
        }
        await shell.SyncNowCommand.ExecuteAsync(null);
        // The flag and read state were each set online and unset offline, so they end as none.
        // Recent is masked out because the server may set it.
        Assert.Equal(MessageFlags.None, await FlagsOnServerAsync("bartek", "INBOX", "zachowania") & ~MessageFlags.Recent);
        Assert.False(shell.Messages.Single(m => m.Subject == "Do zachowania").HasPendingChanges);

        // The other message is expunged directly on the server without the client knowing.
        using (var client = await MailServer.ImapAsync("bartek@localhost"))
        {
            await client.Inbox.OpenAsync(FolderAccess.ReadWrite);
            await client.Inbox.AddFlagsAsync(await client.Inbox.SearchAsync(SearchQuery.SubjectContains("serwerze")), MessageFlags.Deleted, true);
            await client.Inbox.ExpungeAsync();
        }
        reader = await SelectAsync(shell, shell.Messages.IndexOf(shell.Messages.First(m => m.Subject == "Do usunięcia na serwerze")));
        // A change to a message that is gone from the server is counted as a conflict.
        await reader.ToggleFlagCommand.ExecuteAsync(null);
        await TestApp.Until(() => shell.ConflictCount == 1);
        await shell.DismissConflictsCommand.ExecuteAsync(null);
        Assert.Equal(0, shell.ConflictCount);
        await TestApp.Until(() => !shell.IsSyncing);
        // After the conflicts are dismissed and a sync runs, only the surviving message remains.
        Assert.Equal(["Do zachowania"], shell.Messages.Select(m => m.Subject));
    }

    [Fact]
    public async Task Size_limits_keep_large_messages_and_attachments_from_being_fetched()
    {
        var big = new BodyBuilder { TextBody = "duży" };
        // 2,600,000 bytes is more than the 2 MB message limit, which is 2,097,152 bytes.
        big.Attachments.Add("film.bin", new byte[2_600_000]);
        var medium = new BodyBuilder { TextBody = "średni" };
        // 1,200,000 bytes is more than the 1 MB attachment limit but keeps the whole message under
        // the message limit.
        medium.Attachments.Add("zdjecie.jpg", new byte[1_200_000], new ContentType("image", "jpeg"));
        foreach (var (subject, body) in new[] { ("Średnia", medium), ("Duża", big) })
            await MailServer.AppendAsync("ewa", new MimeMessage([new MailboxAddress("Zenon", "zenon@example.com")],
                [MailboxAddress.Parse("ewa@localhost")], subject, body.ToMessageBody()));
        using var app = new TestApp();
        // The settings are written before StartAsync so the limits apply from the first sync.
        File.WriteAllText(app.Paths.Settings, """{ "MaxMessageMegabytes": 2, "MaxAttachmentMegabytes": 1 }""");
        var shell = await OpenMailboxAsync(await app.StartAsync(), "ewa");
        // Only the medium message's content is stored. The large one is skipped.
        Assert.Equal(1L, await app.SqlAsync("SELECT COUNT(*) FROM contents"));

        var reader = await SelectAsync(shell, 0);
        // The newest message, "Duża", was not fetched, so the reader shows Empty with a message
        // about the limit.
        Assert.Equal(ViewState.Empty, reader.State);
        Assert.Contains("przekracza limit", reader.StateMessage);
        reader = await SelectAsync(shell, 1);
        Assert.Equal(ViewState.Ready, reader.State);
        await reader.PreviewAttachmentCommand.ExecuteAsync(reader.Attachments[0]);
        // Previewing the oversized attachment shows a dialog instead of opening it.
        Assert.Equal("Załącznik jest za duży", app.Get<App.Services.DialogService>().Shown.Last());
    }
}
