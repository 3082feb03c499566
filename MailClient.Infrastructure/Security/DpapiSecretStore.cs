/*
 * Keeps named string secrets in one JSON file that maps each name to the Base64 form of its
 * DPAPI-encrypted UTF-8 bytes. Every Get and Set rereads the whole file, and Set rewrites it
 * completely. Both run under one lock, so concurrent calls in this process cannot lose each
 * other's updates.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using MailClient.Application.Abstractions;

namespace MailClient.Infrastructure.Security;

/// <summary>Jeden plik z nazwanymi sekretami, każdy zaszyfrowany przez DPAPI dla bieżącego użytkownika.</summary>
public sealed class DpapiSecretStore : ISecretStore
{
    private readonly string _path;
    private readonly Lock _lock = new();

    public DpapiSecretStore(string path)
    {
        _path = path;
    }

    public string? Get(string name)
    {
        lock (_lock)
        {
            // An unknown name returns null. A stored value decrypts only for the same Windows user
            // that saved it.
            return Read().TryGetValue(name, out var value)
                ? Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser))
                : null;
        }
    }

    public void Set(string name, string? value)
    {
        lock (_lock)
        {
            var all = Read();
            // Passing null removes the entry rather than storing an empty value.
            if (value is null)
                all.Remove(name);
            else
                all[name] = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
            File.WriteAllText(_path, JsonSerializer.Serialize(all));
        }
    }

    private Dictionary<string, string> Read() =>
        File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path))! : [];
}
