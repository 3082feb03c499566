using MailClient.Domain.Model;

namespace MailClient.Application.Abstractions;

public interface IMessageRepository
{
    Task<long> GetCacheSizeBytesAsync(CancellationToken cancellationToken);

    /// <summary>Usuwa zapisane treści i załączniki; nagłówki zostają. Zwraca liczbę wiadomości.</summary>
    Task<int> ClearCachedContentAsync(CancellationToken cancellationToken);
}

public interface IDraftRepository
{
    Task<Draft?> GetDraftAsync(Guid id, CancellationToken cancellationToken);
}
