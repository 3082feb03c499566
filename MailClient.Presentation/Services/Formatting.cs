/*
 * Turns byte counts and timestamps into display strings with the pl-PL culture, so decimal
 * separators and month and day names follow Polish conventions.
 */
using System.Globalization;

namespace MailClient.Presentation.Services;

/// <summary>Formatowanie dat i rozmiarów dla ciągów wyświetlanych w języku polskim.</summary>
public static class Formatting
{
    private static readonly CultureInfo Polish = CultureInfo.GetCultureInfo("pl-PL");

    /// <summary>
    /// Units step by 1024: 1536 bytes gives 1536/1024.0 = 1.5, shown as "1,5 KB"; the "0.#" format
    /// drops a zero fraction, so 2048 gives "2 KB".
    /// </summary>
    public static string FileSize(long bytes) =>
        bytes switch
        {
            < 1024 => bytes.ToString(Polish) + " B",
            < 1024 * 1024 => (bytes / 1024.0).ToString("0.#", Polish) + " KB",
            < 1024 * 1024 * 1024 => (bytes / 1024.0 / 1024.0).ToString("0.#", Polish) + " MB",
            _ => (bytes / 1024.0 / 1024.0 / 1024.0).ToString("0.##", Polish) + " GB"
        };

    public static string ShortDate(DateTimeOffset value, DateTimeOffset now)
    {
        var localValue = value.ToLocalTime();
        var localToday = now.ToLocalTime().Date;
        // A message from today shows only its time, judged by the local calendar day of now.
        if (localValue.Date == localToday)
            return localValue.ToString("HH:mm", Polish);
        if (localValue.Year == localToday.Year)
            return localValue.ToString("d MMM", Polish);
        return localValue.ToString("dd.MM.yyyy", Polish);
    }

    public static string LongDate(DateTimeOffset value) =>
        value.ToLocalTime().ToString("dddd, d MMMM yyyy, HH:mm", Polish);
}
