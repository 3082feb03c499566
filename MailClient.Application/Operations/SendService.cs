using MailClient.Domain.Model;
using MailClient.Domain.Validation;

namespace MailClient.Application.Operations;

public sealed record SendResult(Draft Draft, bool Queued, ValidationResult Validation);

public sealed class SendService
{
    public Task<Draft> SaveDraftAsync(Draft draft, CancellationToken cancellationToken) =>
        throw new NotImplementedException("Zadanie 7: wysyłanie.");

    public Task<SendResult> QueueSendAsync(Draft draft, CancellationToken cancellationToken) =>
        throw new NotImplementedException("Zadanie 7: wysyłanie.");
}
