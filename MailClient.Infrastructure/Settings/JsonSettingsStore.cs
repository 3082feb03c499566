/*
 * Loads AppSettings from a JSON file once, in the constructor, and uses defaults when the file is
 * missing or holds JSON null. SaveAsync writes the file first and only then replaces Current and
 * raises Changed, so a failed write leaves both unchanged.
 */
using System.Text.Json;
using MailClient.Application.Settings;

namespace MailClient.Infrastructure.Settings;

public sealed class JsonSettingsStore : ISettingsStore
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    private readonly string _path;

    public JsonSettingsStore(string path)
    {
        _path = path;
        Current = File.Exists(path) ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path), Options) ?? new() : new();
    }

    public AppSettings Current { get; private set; }

    public event EventHandler<AppSettings>? Changed;

    public async Task SaveAsync(AppSettings settings, CancellationToken cancellationToken)
    {
        await File.WriteAllTextAsync(_path, JsonSerializer.Serialize(settings, Options), cancellationToken);
        Current = settings;
        Changed?.Invoke(this, settings);
    }
}
