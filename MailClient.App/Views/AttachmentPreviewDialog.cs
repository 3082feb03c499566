/*
 * Shows an e-mail attachment preview in a modal dialog, choosing the content by the preview's
 * kind. Images and GIFs become one bitmap, PDFs become a stack of rendered pages, and any other
 * kind falls back to selectable monospaced text. Byte content is turned into an in-memory stream
 * by ToStreamAsync before WinRT decoding. The chosen content goes into a height-capped
 * ScrollViewer inside a ContentDialog bound to the caller's XamlRoot and theme.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Data.Pdf;
using MailClient.Application.Attachments;

namespace MailClient.App.Views;

public static class AttachmentPreviewDialog
{
    private const int MaxPdfPages = 5;
    private const int MaxTextChars = 200_000;

    public static async Task ShowAsync(AttachmentPreview preview, XamlRoot xamlRoot, ElementTheme theme)
    {
        ArgumentNullException.ThrowIfNull(preview);
        UIElement content;
        switch (preview.Kind)
        {
            case PreviewKind.Image:
            case PreviewKind.Gif:
                content = new Image
                {
                    Source = await LoadBitmapAsync(preview.Content),
                    Stretch = Stretch.Uniform,
                    MaxHeight = 640,
                };
                break;
            case PreviewKind.Pdf:
                var panel = new StackPanel { Spacing = 12 };
                // The source stream stays open until all pages are rendered, because the loaded
                // document reads its pages from it.
                using (var stream = await ToStreamAsync(preview.Content))
                {
                    var document = await PdfDocument.LoadFromStreamAsync(stream);
                    // Math.Min caps rendering: a 12-page file renders pages 0 to 4, and a
                    // zero-page file renders nothing.
                    for (uint i = 0; i < Math.Min(document.PageCount, (uint)MaxPdfPages); i++)
                    {
                        using var page = document.GetPage(i);
                        using var pageStream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                        await page.RenderToStreamAsync(pageStream);
                        // Rendering leaves the position at the end, so the stream is rewound for
                        // the bitmap to read the page from its start.
                        pageStream.Seek(0);
                        var bmp = new BitmapImage();
                        await bmp.SetSourceAsync(pageStream);
                        panel.Children.Add(new Image { Source = bmp, Stretch = Stretch.Uniform });
                    }
                    // The notice appears only when pages were left out, so a file of exactly 5
                    // pages gets none.
                    if (document.PageCount > MaxPdfPages)
                    {
                        panel.Children.Add(new TextBlock
                        {
                            Text = $"Pokazano {MaxPdfPages} z {document.PageCount} stron. Zapisz plik, aby zobaczyć całość."
                        });
                    }
                }
                content = panel;
                break;
            default:
                // A null Text shows an empty block. A 250,000-character text shows its first
                // 200,000 characters, then a newline and an ellipsis.
                var text = preview.Text ?? string.Empty;
                content = new TextBlock
                {
                    Text = text.Length > MaxTextChars ? text[..MaxTextChars] + "\n…" : text,
                    TextWrapping = TextWrapping.Wrap,
                    IsTextSelectionEnabled = true,
                    FontFamily = new FontFamily("Cascadia Mono, Consolas")
                };
                break;
        }

        var dialog = new ContentDialog
        {
            Title = "Podgląd załącznika",
            Content = new ScrollViewer { Content = content, MaxHeight = 640, MinWidth = 480 },
            CloseButtonText = "Zamknij",
            XamlRoot = xamlRoot,
            RequestedTheme = theme,
            Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources["DefaultContentDialogStyle"],
        };
        await dialog.ShowAsync();
    }

    private static async Task<BitmapImage> LoadBitmapAsync(byte[] data)
    {
        using var stream = await ToStreamAsync(data);
        var bmp = new BitmapImage();
        await bmp.SetSourceAsync(stream);
        return bmp;
    }

    private static async Task<Windows.Storage.Streams.InMemoryRandomAccessStream> ToStreamAsync(byte[] data)
    {
        var stream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
        using var writer = new Windows.Storage.Streams.DataWriter(stream.GetOutputStreamAt(0));
        writer.WriteBytes(data);
        await writer.StoreAsync();
        await writer.FlushAsync();
        // Detaching keeps the writer's disposal at method exit from closing the returned stream.
        writer.DetachStream();
        // Rewinding lets callers read from the first byte.
        stream.Seek(0);
        return stream;
    }
}
