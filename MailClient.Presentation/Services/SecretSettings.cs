/*
 * Saves and checks the translator key and the Google client secret in the secret store, trimming
 * values before saving. A null translator key removes the stored key. The store works
 * synchronously, so every method returns an already completed task.
 */
using MailClient.Application.Abstractions;

namespace MailClient.Presentation.Services;

public sealed class SecretSettings : ISecretSettings
{
    private readonly ISecretStore _secrets;

    public SecretSettings(ISecretStore secrets)
    {
        _secrets = secrets;
    }

    public Task SetTranslatorKeyAsync(string? key, CancellationToken cancellationToken)
    {
        // key?.Trim() keeps null as null, so the store deletes the entry.
        _secrets.Set(SecretNames.TranslatorKey, key?.Trim());
        return Task.CompletedTask;
    }

    public Task<bool> HasTranslatorKeyAsync(CancellationToken cancellationToken) =>
        Task.FromResult(_secrets.Get(SecretNames.TranslatorKey) is not null);

    public Task SetGoogleClientSecretAsync(string secret, CancellationToken cancellationToken)
    {
        _secrets.Set(SecretNames.GoogleClientSecret, secret.Trim());
        return Task.CompletedTask;
    }

    public Task<bool> HasGoogleClientSecretAsync(CancellationToken cancellationToken) =>
        Task.FromResult(_secrets.Get(SecretNames.GoogleClientSecret) is not null);
}
