/*
 * User settings with their defaults, the validation used by the Settings window, and the
 * conversion of megabyte limits into the byte-based AppLimits that services receive.
 */
using MailClient.Domain.Validation;

namespace MailClient.Application.Settings;

public enum ThemePreference
{
    System,
    Light,
    Dark
}

public enum TranslationProviderChoice
{
    Off,
    Demo,
    Azure
}

public interface ISettingsStore
{
    AppSettings Current { get; }
    event EventHandler<AppSettings>? Changed;
    Task SaveAsync(AppSettings settings, CancellationToken cancellationToken);
}

public sealed record AppSettings
{
    /// <summary>
    /// Defaults: sync every 5 minutes, 25 MB per message and attachment, and a 500 MB cache, all
    /// inside the validated ranges.
    /// </summary>
    public int SyncIntervalMinutes { get; init; } = 5;
    public ThemePreference Theme { get; init; }
    public bool LoadExternalImagesByDefault { get; init; }
    public bool PlayNewMailSound { get; init; } = true;
    public bool ShowNewMailNotifications { get; init; } = true;
    public bool KeepRunningInBackground { get; init; } = true;
    public bool StartWithWindows { get; init; }
    public TranslationProviderChoice TranslationProvider { get; init; }
    public string? AzureTranslatorRegion { get; init; }
    public int MaxMessageMegabytes { get; init; } = 25;
    public int MaxAttachmentMegabytes { get; init; } = 25;
    public int MaxCacheMegabytes { get; init; } = 500;

    /// <summary>The ranges match the sliders of the Settings window.</summary>
    public ValidationResult Validate()
    {
        var errors = new List<ValidationError>();
        // Bounds are inclusive, so for example 1 and 60 minutes are both accepted for the sync
        // interval.
        void Range(string field, int value, int min, int max, string what)
        {
            if (value < min || value > max)
                errors.Add(new(field, $"{what} musi mieścić się w zakresie {min}–{max}."));
        }
        Range(nameof(SyncIntervalMinutes), SyncIntervalMinutes, 1, 60, "Interwał synchronizacji (min)");
        Range(nameof(MaxMessageMegabytes), MaxMessageMegabytes, 1, 100, "Limit rozmiaru wiadomości (MB)");
        Range(nameof(MaxAttachmentMegabytes), MaxAttachmentMegabytes, 1, 100, "Limit rozmiaru załącznika (MB)");
        Range(nameof(MaxCacheMegabytes), MaxCacheMegabytes, 100, 10000, "Limit lokalnego cache (MB)");
        // The region is only required when Azure is the chosen provider.
        if (TranslationProvider == TranslationProviderChoice.Azure && string.IsNullOrWhiteSpace(AzureTranslatorRegion))
            errors.Add(new(nameof(AzureTranslatorRegion), "Podaj region usługi Azure AI Translator (np. westeurope)."));
        return new(errors);
    }

    /// <summary>
    /// Multiplies in long because an int would overflow: the 10000 MB cache maximum is 10000 ×
    /// 1048576 = 10485760000 bytes, more than int.MaxValue.
    /// </summary>
    public AppLimits ToLimits() => new()
    {
        MaxMessageBytes = MaxMessageMegabytes * 1024L * 1024L,
        MaxAttachmentBytes = MaxAttachmentMegabytes * 1024L * 1024L,
        MaxCacheBytes = MaxCacheMegabytes * 1024L * 1024L,
    };
}

/// <summary>Limity przekazywane usługom przy starcie; zmiana ustawień działa po ponownym uruchomieniu.</summary>
public sealed class AppLimits
{
    public long MaxMessageBytes { get; init; }
    public long MaxAttachmentBytes { get; init; }
    public long MaxCacheBytes { get; init; }
    /// <summary>
    /// Not taken from the user settings; the retry limit is always 3 unless set explicitly.
    /// </summary>
    public int MaxRetryAttempts { get; init; } = 3;
}
