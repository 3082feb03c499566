/*
 * Regex-based HTML helpers for mail bodies: one flattens HTML into readable plain text and one
 * disables remote images. The regexes are source-generated and work on raw text, not on a parsed
 * document.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace MailClient.Application.Html;

public static partial class HtmlSanitizer
{
    public static string HtmlToPlainText(string? html)
    {
        if (string.IsNullOrWhiteSpace(html))
            return string.Empty;
        // Script, style and head blocks and comments go first, so their contents never end up in
        // the text.
        var text = HiddenParts().Replace(html, string.Empty);
        // Collapses all source whitespace, including newlines, so only the tags matched next
        // produce line breaks.
        text = Whitespace().Replace(text, " ");
        text = LineBreaks().Replace(text, "\n");
        // Tags are removed before entities are decoded, so an encoded "&lt;b&gt;" survives as the
        // text "<b>". Non-breaking spaces become ordinary ones.
        text = WebUtility.HtmlDecode(Tags().Replace(text, string.Empty)).Replace('\u00A0', ' ');
        // Decoding can add whitespace, so each line is collapsed again and trimmed.
        var lines = text.Split('\n').Select(l => Whitespace().Replace(l, " ").Trim());
        // For example "<p>A</p><p>B</p>" becomes "\nA\n\nB\n" and then "A\n\nB". Runs of three or
        // more newlines shrink to a single blank line.
        return BlankLines().Replace(string.Join("\n", lines), "\n\n").Trim();
    }

    /// <summary>Points every image loaded from the web at nothing, so opening the message tells no sender it was read.</summary>
    public static string BlockExternalImages(string html, out int blocked)
    {
        var count = 0;
        var result = ExternalImage().Replace(html, m =>
        {
            count++;
            return m.Groups[1].Value + "blocked:";
        });
        blocked = count;
        return result;
    }

    [GeneratedRegex(@"(<img\b[^>]*?\ssrc\s*=\s*[""']?\s*)https?:", RegexOptions.IgnoreCase)]
    private static partial Regex ExternalImage();

    [GeneratedRegex(@"<(script|style|head)\b.*?</\1\s*>|<!--.*?-->", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex HiddenParts();

    [GeneratedRegex(@"<(br|hr|/?(p|div|h[1-6]|table|ul|ol|blockquote|pre|section|article|header|footer)|/(li|tr))\b[^>]*>", RegexOptions.IgnoreCase)]
    private static partial Regex LineBreaks();

    [GeneratedRegex(@"<[^>]*>")]
    private static partial Regex Tags();

    [GeneratedRegex(@"\s+")]
    private static partial Regex Whitespace();

    [GeneratedRegex(@"\n{3,}")]
    private static partial Regex BlankLines();
}
