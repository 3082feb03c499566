/*
 * Checks the SQLite store and the settings view model against rows seeded with raw SQL. It covers
 * loading and saving settings, encrypting the translator key, rejecting invalid values, clearing
 * the cache with confirmation, keeping the database between starts, and the range checks in
 * AppSettings.
 */
using MailClient.Application.Abstractions;
using MailClient.Application.Settings;
using MailClient.Infrastructure.Persistence;
using MailClient.Infrastructure.Settings;
using MailClient.Presentation.ViewModels;

namespace MailClient.Tests;

public class StorageTests
{
    /// <summary>
    /// The seed has one account, one inbox, two messages with 2048-byte and 1024-byte content (3072
    /// bytes in all), one draft and one queued operation for that draft. The inserts without column
    /// lists rely on the table column order.
    /// </summary>
    private const string Rows = """
        INSERT INTO accounts VALUES ('a1', 'Ja', 'me@example.com', 0, 'me', 'h', 993, 0, 'h', 465, 0);
        INSERT INTO folders (id, account_id, full_name, display_name, role) VALUES (1, 'a1', 'INBOX', 'Odebrane', 1);
        INSERT INTO messages (id, folder_id, account_id, uid, message_id, subject, date, preview, size, is_read, is_flagged, has_attachments)
            VALUES (1, 1, 'a1', 1, 'm1', 'Temat', 0, '', 2048, 0, 0, 0), (2, 1, 'a1', 2, 'm2', 'Temat 2', 0, '', 1024, 0, 0, 0);
        INSERT INTO contents VALUES (1, zeroblob(2048)), (2, zeroblob(1024));
        INSERT INTO drafts VALUES ('d1', 'a1', '', '', '', 'S', 'B', 0, NULL, NULL, NULL, 0);
        INSERT INTO operations (kind, draft_id) VALUES (0, 'd1');
        """;

    [Fact]
    public async Task Settings_window_loads_saves_keeps_the_key_encrypted_and_clears_the_cache()
    {
        using var app = new TestApp();
        // The file is written before start so that LoadAsync reads these values.
        File.WriteAllText(app.Paths.Settings, """{ "SyncIntervalMinutes": 15, "Theme": 2, "MaxCacheMegabytes": 300 }""");
        await (await app.StartAsync()).SqlAsync(Rows);
        var dialogs = app.Get<App.Services.DialogService>();
        var vm = app.Get<SettingsViewModel>();

        await vm.LoadAsync();
        Assert.Equal((15.0, 2, 300.0), (vm.SyncIntervalMinutes, vm.ThemeIndex, vm.MaxCacheMb));
        // 3072 bytes are shown as "3 KB" against the loaded 300 MB limit.
        Assert.Equal("3 KB z 300 MB", vm.CacheSizeText);

        vm.SyncIntervalMinutes = 30;
        // Index 2 is saved as the Azure provider. The region's surrounding spaces are trimmed on
        // save.
        vm.TranslationProviderIndex = 2;
        vm.AzureRegion = " westeurope ";
        vm.AzureKey = "klucz-tajny-123";
        await vm.SaveCommand.ExecuteAsync(null);
        Assert.Equal("Zapisano ustawienia.", vm.StatusText);
        var saved = new JsonSettingsStore(app.Paths.Settings).Current;
        Assert.Equal((30, TranslationProviderChoice.Azure, "westeurope"), (saved.SyncIntervalMinutes, saved.TranslationProvider, saved.AzureTranslatorRegion));
        Assert.True(vm.HasAzureKey);
        // After saving, the key box is cleared and only HasAzureKey shows that a key is stored.
        // The secrets file does not hold the plain text, but the secret store returns it.
        Assert.Equal(string.Empty, vm.AzureKey);
        Assert.DoesNotContain("klucz-tajny-123", File.ReadAllText(app.Paths.Secrets));
        Assert.Equal("klucz-tajny-123", app.Get<ISecretStore>().Get(SecretNames.TranslatorKey));

        var before = File.ReadAllText(app.Paths.Settings);
        // Both values are out of range, so both errors appear and the settings file stays
        // byte-for-byte as it was.
        vm.SyncIntervalMinutes = 0;
        vm.MaxCacheMb = 5;
        await vm.SaveCommand.ExecuteAsync(null);
        Assert.True(vm.IsError);
        Assert.Contains("Interwał synchronizacji", vm.StatusText);
        Assert.Contains("Limit lokalnego cache", vm.StatusText);
        Assert.Equal(before, File.ReadAllText(app.Paths.Settings));

        await vm.RemoveAzureKeyCommand.ExecuteAsync(null);
        Assert.False(vm.HasAzureKey);
        Assert.Null(app.Get<ISecretStore>().Get(SecretNames.TranslatorKey));

        // A declined confirmation leaves both content rows in place.
        dialogs.Confirm = false;
        await vm.ClearCacheCommand.ExecuteAsync(null);
        Assert.Equal(2L, await app.SqlAsync("SELECT COUNT(*) FROM contents"));

        dialogs.Confirm = true;
        await vm.ClearCacheCommand.ExecuteAsync(null);
        Assert.StartsWith("Wyczyszczono treść 2 wiadomości.", vm.StatusText);
        // The edited limit of 5 MB shows here even though that save was rejected.
        Assert.Equal("0 B z 5 MB", vm.CacheSizeText);
    }

    [Fact]
    public async Task Start_creates_the_data_folders_and_keeps_the_database_on_the_next_start()
    {
        using var app = new TestApp();
        // Constructing TestApp alone creates the data folders.
        Assert.True(Directory.Exists(app.Paths.WebViewData));
        // The first initialization reports a new database. The second finds the existing file and
        // keeps its rows.
        Assert.True((await new SqliteDatabase(app.Paths.Database).InitializeAsync()).Created);
        await app.SqlAsync(Rows);
        Assert.False((await new SqliteDatabase(app.Paths.Database).InitializeAsync()).Created);
        Assert.Equal(2L, await app.SqlAsync("SELECT COUNT(*) FROM messages"));
    }

    [Fact]
    public async Task Clearing_the_cache_keeps_headers_accounts_drafts_and_the_queue()
    {
        using var app = await new TestApp().StartAsync();
        await app.SqlAsync(Rows);
        // 2048 + 1024 = 3072 bytes, and clearing removes 2 content rows.
        Assert.Equal(3072, await app.Get<SqliteMailStore>().GetCacheSizeBytesAsync(default));
        Assert.Equal(2, await app.Get<SqliteMailStore>().ClearCachedContentAsync(default));
        // Every other seeded table still has rows after the cache is cleared.
        foreach (var table in new[] { "accounts", "folders", "messages", "drafts", "operations" })
            Assert.NotEqual(0L, await app.SqlAsync($"SELECT COUNT(*) FROM {table}"));
        Assert.Equal(0, await app.Get<SqliteMailStore>().GetCacheSizeBytesAsync(default));
    }

    [Fact]
    public void Settings_are_checked_against_the_slider_ranges()
    {
        // The defaults pass validation.
        Assert.True(new AppSettings().Validate().IsValid);
        // 60, 1 and 100 are the edge values that are still allowed.
        Assert.True(new AppSettings { SyncIntervalMinutes = 60, MaxMessageMegabytes = 1, MaxCacheMegabytes = 100 }.Validate().IsValid);
        // Each field is just outside its range (61, 0, 101, 99). The errors come back in field
        // order.
        var bad = new AppSettings { SyncIntervalMinutes = 61, MaxMessageMegabytes = 0, MaxAttachmentMegabytes = 101, MaxCacheMegabytes = 99 }.Validate();
        Assert.Equal(
            [nameof(AppSettings.SyncIntervalMinutes), nameof(AppSettings.MaxMessageMegabytes), nameof(AppSettings.MaxAttachmentMegabytes), nameof(AppSettings.MaxCacheMegabytes)],
            bad.Errors.Select(e => e.Field));
        var azure = new AppSettings { TranslationProvider = TranslationProviderChoice.Azure };
        // Choosing Azure makes the region required.
        Assert.NotNull(azure.Validate().FirstFor(nameof(AppSettings.AzureTranslatorRegion)));
        Assert.True((azure with { AzureTranslatorRegion = "westeurope" }).Validate().IsValid);
        // The default message limit converts to 25 × 1024 × 1024 bytes.
        Assert.Equal(25L * 1024 * 1024, new AppSettings().ToLimits().MaxMessageBytes);
    }
}
