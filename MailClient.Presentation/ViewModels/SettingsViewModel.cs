/*
 * Backs the settings screen by copying the stored settings into bindable properties and writing
 * them back. LoadAsync fills the properties from the current settings, checks which secrets are
 * present and measures the cache. SaveAsync builds a new settings record from the properties,
 * validates it, stores any newly typed secrets and then persists the record, reporting the result
 * through StatusText and IsError. Other commands remove the translator key, clear cached message
 * bodies or play a sound preview.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MailClient.Application.Abstractions;
using MailClient.Application.Errors;
using MailClient.Application.Settings;
using MailClient.Presentation.Services;

namespace MailClient.Presentation.ViewModels;

public sealed partial class SettingsViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;
    private readonly ISecretSettings _secretSettings;
    private readonly IMessageRepository _messages;
    private readonly IDialogService _dialogs;
    /// <summary>
    /// Optional; when it is null, PreviewSound does nothing.
    /// </summary>
    private readonly INewMailNotifier? _soundPreview;

    [ObservableProperty]
    private bool _playNewMailSound;

    [ObservableProperty]
    private bool _showNewMailNotifications;

    [ObservableProperty]
    private bool _keepRunningInBackground;

    [ObservableProperty]
    private bool _startWithWindows;

    [ObservableProperty]
    private double _syncIntervalMinutes;

    [ObservableProperty]
    private int _themeIndex;

    [ObservableProperty]
    private bool _loadExternalImagesByDefault;

    [ObservableProperty]
    private int _translationProviderIndex;

    [ObservableProperty]
    private string _azureRegion = string.Empty;

    /// <summary>
    /// Holds only a newly typed key; stored keys are never read back into it, and it is emptied
    /// after a successful write.
    /// </summary>
    [ObservableProperty]
    private string _azureKey = string.Empty;

    [ObservableProperty]
    private string _googleClientSecret = string.Empty;

    /// <summary>
    /// Tracks whether a translator key is stored, since the stored key itself is never loaded into
    /// the view.
    /// </summary>
    [ObservableProperty]
    private bool _hasAzureKey;

    [ObservableProperty]
    private bool _hasGoogleSecret;

    [ObservableProperty]
    private double _maxMessageMb;

    [ObservableProperty]
    private double _maxAttachmentMb;

    [ObservableProperty]
    private double _maxCacheMb;

    [ObservableProperty]
    private string _cacheSizeText = "—";

    [ObservableProperty]
    private string? _statusText;

    [ObservableProperty]
    private bool _isError;

    public SettingsViewModel(
        ISettingsStore settings,
        ISecretSettings secretSettings,
        IMessageRepository messages,
        IDialogService dialogs,
        INewMailNotifier? soundPreview = null)
    {
        _settings = settings;
        _secretSettings = secretSettings;
        _messages = messages;
        _dialogs = dialogs;
        _soundPreview = soundPreview;
    }

    [RelayCommand]
    private void PreviewSound() => _soundPreview?.PlayPreview();

    /// <summary>
    /// The list order must match the ThemePreference values, because ThemeIndex is cast to and from
    /// that enum by position.
    /// </summary>
    public static IReadOnlyList<string> ThemeOptions { get; } = new[] { "Systemowy", "Jasny", "Ciemny" };

    /// <summary>
    /// The list order must match TranslationProviderChoice, because TranslationProviderIndex is
    /// cast directly to that enum.
    /// </summary>
    public static IReadOnlyList<string> TranslationOptions { get; } = new[]
    {
        "Wyłączone",
        "Demo (lokalnie, bez tłumaczenia)",
        "Azure AI Translator"
    };

    public static string UiLanguageText => "Polski (jedyny dostępny język interfejsu w tej wersji)";

    /// <summary>
    /// Enum settings become list indexes by integer cast, and a null region becomes an empty string
    /// so the text box is never bound to null.
    /// </summary>
    public async Task LoadAsync()
    {
        var s = _settings.Current;
        SyncIntervalMinutes = s.SyncIntervalMinutes;
        ThemeIndex = (int)s.Theme;
        LoadExternalImagesByDefault = s.LoadExternalImagesByDefault;
        PlayNewMailSound = s.PlayNewMailSound;
        ShowNewMailNotifications = s.ShowNewMailNotifications;
        KeepRunningInBackground = s.KeepRunningInBackground;
        StartWithWindows = s.StartWithWindows;
        TranslationProviderIndex = (int)s.TranslationProvider;
        AzureRegion = s.AzureTranslatorRegion ?? string.Empty;
        MaxMessageMb = s.MaxMessageMegabytes;
        MaxAttachmentMb = s.MaxAttachmentMegabytes;
        MaxCacheMb = s.MaxCacheMegabytes;

        HasAzureKey = await _secretSettings.HasTranslatorKeyAsync(CancellationToken.None);
        HasGoogleSecret = await _secretSettings.HasGoogleClientSecretAsync(CancellationToken.None);
        // Runs last so that the limit it shows uses the MaxCacheMb value set above.
        await RefreshCacheSizeAsync();
    }

    /// <summary>
    /// The limit comes from the MaxCacheMb shown on screen, not the saved value, truncated to whole
    /// megabytes. For example, 512 gives 536,870,912 bytes.
    /// </summary>
    private async Task RefreshCacheSizeAsync()
    {
        var bytes = await _messages.GetCacheSizeBytesAsync(CancellationToken.None);
        var limit = (long)MaxCacheMb * 1024L * 1024L;
        CacheSizeText = $"{Formatting.FileSize(bytes)} z {Formatting.FileSize(limit)}";
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        StatusText = null;
        IsError = false;

        var previous = _settings.Current;
        // The `with` copy keeps any fields of the previous record that this view does not edit.
        // The double casts truncate, so 15.7 minutes is saved as 15.
        var updated = previous with
        {
            SyncIntervalMinutes = (int)SyncIntervalMinutes,
            Theme = (ThemePreference)ThemeIndex,
            LoadExternalImagesByDefault = LoadExternalImagesByDefault,
            PlayNewMailSound = PlayNewMailSound,
            ShowNewMailNotifications = ShowNewMailNotifications,
            KeepRunningInBackground = KeepRunningInBackground,
            StartWithWindows = StartWithWindows,
            TranslationProvider = (TranslationProviderChoice)TranslationProviderIndex,
            AzureTranslatorRegion = string.IsNullOrWhiteSpace(AzureRegion) ? null : AzureRegion.Trim(),
            MaxMessageMegabytes = (int)MaxMessageMb,
            MaxAttachmentMegabytes = (int)MaxAttachmentMb,
            MaxCacheMegabytes = (int)MaxCacheMb
        };

        // Validation happens before any write, so invalid input stores neither secrets nor
        // settings.
        var validation = updated.Validate();
        if (!validation.IsValid)
        {
            IsError = true;
            StatusText = string.Join(" ", validation.Errors.Select(e => e.Message));
            return;
        }

        try
        {
            // Blank input means the stored key is kept unchanged. The secret is written before the
            // settings are saved, so a later failure still leaves it stored and the box cleared.
            if (!string.IsNullOrWhiteSpace(AzureKey))
            {
                await _secretSettings.SetTranslatorKeyAsync(AzureKey, CancellationToken.None);
                AzureKey = string.Empty;
                HasAzureKey = true;
            }

            if (!string.IsNullOrWhiteSpace(GoogleClientSecret))
            {
                await _secretSettings.SetGoogleClientSecretAsync(GoogleClientSecret, CancellationToken.None);
                GoogleClientSecret = string.Empty;
                HasGoogleSecret = true;
            }

            await _settings.SaveAsync(updated, CancellationToken.None);
            // The limits are compared as saved integers, so a change only in the fractional part
            // does not count as a change.
            var limitsChanged = previous.MaxMessageMegabytes != updated.MaxMessageMegabytes
                              || previous.MaxAttachmentMegabytes != updated.MaxAttachmentMegabytes
                              || previous.MaxCacheMegabytes != updated.MaxCacheMegabytes;
            StatusText = limitsChanged
                ? "Zapisano. Nowe limity zaczną obowiązywać po ponownym uruchomieniu aplikacji."
                : "Zapisano ustawienia.";
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            var error = ErrorClassifier.ToUserError(ex);
            IsError = true;
            StatusText = $"{error.Message} {error.Remedy}";
        }
    }

    [RelayCommand]
    private async Task RemoveAzureKeyAsync()
    {
        if (await _dialogs.ConfirmAsync("Usunąć klucz?", "Klucz Azure Translator zostanie usunięty z chronionego magazynu. Tłumaczenie przestanie działać do czasu podania nowego klucza.", "Usuń klucz", "Anuluj"))
        {
            // Passing null is how removal is requested. The flag and status are updated only after
            // confirmation and a completed call.
            await _secretSettings.SetTranslatorKeyAsync(null, CancellationToken.None);
            HasAzureKey = false;
            IsError = false;
            StatusText = "Usunięto klucz usługi tłumaczeń.";
        }
    }

    [RelayCommand]
    private async Task ClearCacheAsync()
    {
        var confirmed = await _dialogs.ConfirmAsync(
            "Wyczyścić lokalny cache?",
            "Z dysku zostaną usunięte zapisane treści wiadomości i załączników. Nagłówki, konta, wersje robocze i kolejka zostaną zachowane. Treści zostaną pobrane ponownie z serwera przy następnej synchronizacji – do tego czasu nie będą dostępne offline.",
            "Wyczyść cache",
            "Anuluj");
        // Declining leaves the status text and cache untouched.
        if (!confirmed)
        {
            return;
        }

        try
        {
            // The call returns the number of messages whose cached content was cleared, and that
            // number goes into the status message.
            var removed = await _messages.ClearCachedContentAsync(CancellationToken.None);
            IsError = false;
            StatusText = $"Wyczyszczono treść {removed} wiadomości. Zostanie pobrana ponownie podczas synchronizacji.";
            // Re-measures the cache so the size text reflects the cleared content.
            await RefreshCacheSizeAsync();
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Unlike SaveAsync, failures here appear in a dialog, and the previous status text
            // stays unchanged.
            await _dialogs.ShowErrorAsync(ErrorClassifier.ToUserError(ex));
        }
    }
}
