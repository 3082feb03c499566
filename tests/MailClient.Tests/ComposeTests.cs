/*
 * Checks how the compose view model fills its fields for each compose mode, using one shared
 * source message and one account, and that closing with unsaved text and no sender keeps the
 * window open. Every test goes through Open, which resolves a new view model from a TestApp and
 * initializes it with the single account. The reply, reply-all and forward tests start from the
 * same Source record, and reply-all changes it with a `with` copy. The assertions then read only
 * what Initialize and the later commands set on the view model.
 */
using MailClient.Domain.Model;
using MailClient.Presentation.ViewModels;

namespace MailClient.Tests;

public class ComposeTests
{
    private static readonly Account Me = new() { Id = "a1", DisplayName = "Ja", Email = "me@example.com" };

    /// <summary>
    /// The Cc list repeats the sender in upper case, repeats an address that is already in To, and
    /// adds one new address. This gives reply-all one case for each rule: drop the sender, drop
    /// duplicates, keep new recipients.
    /// </summary>
    private static readonly MessageDetail Source = new()
    {
        Summary = new()
        {
            AccountId = "a1", MessageId = "m1@example.com", Subject = "Plan",
            From = new("Jan", "jan@example.com"), Date = DateTimeOffset.Now,
        },
        To = [new(null, "ME@example.com"), new("Ola", "ola@example.com")],
        Cc = [new(null, "JAN@example.com"), new(null, "ola@example.com"), new(null, "piotr@example.com")],
        References = "<r0@example.com>",
        BodyHtml = "<p>Linia 1</p><p>Linia 2</p>",
        Attachments = [new(0, "a.pdf", "application/pdf", 10)],
    };

    private static ComposeViewModel Open(ComposeRequest request)
    {
        // The TestApp is disposed when Open returns, so the returned view model outlives the
        // container that built it.
        using var app = new TestApp();
        var vm = app.Get<ComposeViewModel>();
        // No preferred account is passed. The reply test still expects Me to be selected, because
        // it is the only account given and it matches the source's AccountId "a1".
        vm.Initialize([Me], request, null);
        return vm;
    }

    [Fact]
    public void Reply_quotes_the_original_and_answers_the_sender()
    {
        var vm = Open(new(ComposeMode.Reply, Source, null));
        Assert.Equal("jan@example.com", vm.To);
        Assert.Equal("Re: Plan", vm.Subject);
        Assert.Same(Me, vm.SelectedAccount);
        Assert.Contains("Jan <jan@example.com> napisał(a):", vm.Body);
        Assert.Contains("> Linia 1", vm.Body);
        Assert.Equal("Odpowiedź", vm.Title);
    }

    [Fact]
    public void Reply_all_leaves_out_own_address_the_sender_and_duplicates()
    {
        // The source subject already starts with an upper-case "RE:". The test expects it
        // unchanged, so a prefix that is already there is recognized whatever its case, and no
        // second prefix is added.
        var vm = Open(new(ComposeMode.ReplyAll, Source with { Summary = Source.Summary with { Subject = "RE: Plan" } }, null));
        // Trace: To ME and Ola plus Cc JAN, Ola and Piotr. Removing the own address and the
        // sender, then collapsing the repeated Ola, leaves "ola, piotr".
        Assert.Equal("ola@example.com, piotr@example.com", vm.Cc);
        Assert.Equal("RE: Plan", vm.Subject);
    }

    [Fact]
    public void Forward_carries_the_header_the_text_and_the_attachment_note()
    {
        var vm = Open(new(ComposeMode.Forward, Source, null));
        // A forward starts with no recipient. The original To list appears only inside the quoted
        // header in the body.
        Assert.Equal(string.Empty, vm.To);
        Assert.Equal("Fwd: Plan", vm.Subject);
        Assert.Contains("Od: Jan <jan@example.com>", vm.Body);
        // A recipient without a name prints as its bare address, and a named one prints as "Name
        // <address>", both joined by ", ".
        Assert.Contains("Do: ME@example.com, Ola <ola@example.com>", vm.Body);
        // The two HTML paragraphs come out as plain text lines separated by one blank line.
        Assert.Contains("Linia 1\n\nLinia 2", vm.Body);
        Assert.Contains("[Załączniki oryginału", vm.Body);
    }

    [Fact]
    public void Edit_draft_restores_every_field_and_its_error()
    {
        var draft = new Draft
        {
            Id = Guid.NewGuid(), AccountId = "a1", To = "x@example.com", Cc = "y@example.com", Bcc = "z@example.com",
            Subject = "S", BodyText = "B", State = DraftState.Failed, LastError = "Odrzucono adresata",
        };
        var vm = Open(new(ComposeMode.EditDraft, null, draft));
        Assert.Equal(draft.Id, vm.DraftId);
        // The tuple comparison checks all five restored fields in one assertion.
        Assert.Equal(("x@example.com", "y@example.com", "z@example.com", "S", "B"), (vm.To, vm.Cc, vm.Bcc, vm.Subject, vm.Body));
        // A draft in the Failed state opens with its LastError shown as the status and IsError
        // set.
        Assert.True(vm.IsError);
        Assert.Equal("Odrzucono adresata", vm.StatusText);
    }

    [Fact]
    public async Task Closing_with_unsaved_text_and_no_sender_keeps_the_window_open()
    {
        var vm = Open(new(ComposeMode.New, null, null));
        var closed = false;
        vm.CloseRequested += (_, _) => closed = true;
        (vm.SelectedAccount, vm.Body) = (null, "Tekst");

        await vm.CloseCommand.ExecuteAsync(null);

        Assert.False(closed);
        Assert.NotNull(vm.AccountError);
    }
}
