// Stand-in for Windows DPAPI (System.Security.Cryptography.ProtectedData), which works on Windows only.
// The Infrastructure project compiles this file instead of the package when it is built elsewhere.
// It really encrypts (AES-GCM) with a random per-user key kept in a file readable by its owner only.
namespace System.Security.Cryptography;

public enum DataProtectionScope
{
    CurrentUser,
    LocalMachine
}

public static class ProtectedData
{
    public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        var result = new byte[28 + userData.Length];
        RandomNumberGenerator.Fill(result.AsSpan(0, 12));
        using var aes = new AesGcm(Key.Value, 16);
        aes.Encrypt(result.AsSpan(0, 12), userData, result.AsSpan(28), result.AsSpan(12, 16), optionalEntropy);
        return result;
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        var result = new byte[encryptedData.Length - 28];
        using var aes = new AesGcm(Key.Value, 16);
        aes.Decrypt(encryptedData.AsSpan(0, 12), encryptedData.AsSpan(28), encryptedData.AsSpan(12, 16), result, optionalEntropy);
        return result;
    }

    private static readonly Lazy<byte[]> Key = new(() =>
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dpapi-standin.key");
        if (!File.Exists(path))
        {
            File.WriteAllBytes(path, RandomNumberGenerator.GetBytes(32));
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }
        return File.ReadAllBytes(path);
    });
}
