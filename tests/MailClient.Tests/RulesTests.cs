/*
 * Checks pure rules that need no server: detection of executable attachments, the mapping from
 * exceptions to user-facing errors, conversion of HTML to plain text, and how an email address is
 * displayed.
 */
using System.Net.Sockets;
using MailClient.Application.Errors;
using MailClient.Application.Html;
using MailClient.Domain.Model;
using MailClient.Domain.Validation;

namespace MailClient.Tests;

public class RulesTests
{
    /// <summary>
    /// The cases cover an upper-case extension, a double extension, trailing dots and spaces, and a
    /// name with no extension.
    /// </summary>
    [Theory]
    [InlineData("faktura.pdf", false)]
    [InlineData("zdjecie.JPG", false)]
    [InlineData("setup.exe", true)]
    [InlineData("faktura.pdf.exe", true)]
    [InlineData("skrypt.js. . ", true)]
    [InlineData("makro.VBS", true)]
    [InlineData("bez_rozszerzenia", false)]
    public void Executable_attachments_are_recognised_by_their_real_extension(string name, bool expected) =>
        Assert.Equal(expected, SafeFileName.IsPotentiallyExecutable(name));

    [Fact]
    public void Errors_are_mapped_to_the_failure_the_user_meets()
    {
        string Title(Exception e) => ErrorClassifier.ToUserError(e).Title;
        // The inner SocketException makes this a connection error, while the plain IOException
        // below is a data write error.
        Assert.Equal("Brak połączenia", Title(new IOException("x", new SocketException(111))));
        Assert.Equal("Logowanie odrzucone", Title(new MailKit.Security.AuthenticationException()));
        Assert.Equal("Problem z bezpiecznym połączeniem", Title(new MailKit.Security.SslHandshakeException()));
        // The TimeoutException inside the cancellation decides the timeout title.
        Assert.Equal("Przekroczono czas oczekiwania", Title(new TaskCanceledException("t", new TimeoutException())));
        Assert.Equal("Błąd serwera", Title(new MailKit.Net.Imap.ImapProtocolException("zła odpowiedź")));
        Assert.Equal("Błąd zapisu danych", Title(new IOException("dysk pełny")));
        Assert.Equal("Wystąpił błąd", Title(new InvalidOperationException()));
        // Even the generic and unclassified errors carry a non-empty remedy.
        Assert.All(new Exception[] { new IOException(), new Exception() }, e =>
            Assert.False(string.IsNullOrWhiteSpace(ErrorClassifier.ToUserError(e).Remedy)));
    }

    [Fact]
    public void Html_becomes_readable_plain_text()
    {
        var html = "<html><head><title>t</title><style>p{color:red}</style></head><body><script>alert(1)</script>"
                   + "<p>Dzień   dobry,</p>\n<div>linia&nbsp;1<br>linia 2</div><ul><li>a &amp; b</li><li>&lt;c&gt;</li></ul></body></html>";
        // The head, style and script are removed. Runs of spaces collapse, &nbsp; becomes a space,
        // blocks are separated by blank lines, br becomes one newline, list items go on their own
        // lines, and entities are decoded.
        Assert.Equal("Dzień dobry,\n\nlinia 1\nlinia 2\n\na & b\n<c>", HtmlSanitizer.HtmlToPlainText(html));
        // A null input gives an empty string.
        Assert.Equal(string.Empty, HtmlSanitizer.HtmlToPlainText(null));
    }

    [Fact]
    public void Address_prints_with_its_name_or_bare()
    {
        Assert.Equal("Jan Kowalski <jan@example.com>", new EmailAddress("Jan Kowalski", "jan@example.com").ToString());
        Assert.Equal("jan@example.com", new EmailAddress(null, "jan@example.com").ToString());
        // A name that is only whitespace counts as no name.
        Assert.Equal("jan@example.com", new EmailAddress(" ", "jan@example.com").Display);
    }
}
