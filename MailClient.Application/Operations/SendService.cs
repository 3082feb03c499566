/*
 * Saves drafts and queues them for sending. Queueing validates the sender account and the
 * To/Cc/Bcc addresses, always saves the draft with its new state, and queues the send operation
 * only when there are no errors.
 */
using MailClient.Application.Abstractions;
using MailClient.Domain.Model;
using MailClient.Domain.Validation;
using MimeKit;

namespace MailClient.Application.Operations;

public sealed record SendResult(Draft Draft, bool Queued, ValidationResult Validation);

/// <summary>Wersje robocze i kolejka wysyłki: treść zawsze zostaje zapisana.</summary>
public sealed class SendService
{
    private readonly IDraftRepository _drafts;
    private readonly IOperationRepository _operations;
    private readonly IAccountRepository _accounts;

    public SendService(IDraftRepository drafts, IOperationRepository operations, IAccountRepository accounts)
    {
        _drafts = drafts;
        _operations = operations;
        _accounts = accounts;
    }

    public async Task<Draft> SaveDraftAsync(Draft draft, CancellationToken cancellationToken)
    {
        await _drafts.SaveDraftAsync(draft, cancellationToken);
        return draft;
    }

    /// <summary>The content is stored whatever the validation says; only a valid draft is queued.</summary>
    public async Task<SendResult> QueueSendAsync(Draft draft, CancellationToken cancellationToken)
    {
        var errors = new List<ValidationError>();
        // The sender account must still exist among the stored accounts.
        if (!(await _accounts.GetAccountsAsync(cancellationToken)).Any(a => a.Id == draft.AccountId))
            errors.Add(new("Account", "Wybierz konto nadawcy."));
        if (string.IsNullOrWhiteSpace(draft.To))
            errors.Add(new("To", "Podaj co najmniej jednego adresata."));
        foreach (var (field, text) in new[] { ("To", draft.To), ("Cc", draft.Cc), ("Bcc", draft.Bcc) })
        {
            if (!string.IsNullOrWhiteSpace(text) && !(InternetAddressList.TryParse(text, out var list)
                && list.Count > 0 && list.All(a => a is MailboxAddress m && EmailRules.IsValid(m.Address))))
                errors.Add(new(field, "Nieprawidłowy adres e-mail. Rozdziel adresy przecinkami."));
        }
        var validation = new ValidationResult(errors);
        // LastError is cleared on every attempt. A valid draft becomes Queued, and an invalid one
        // goes back to Working so it can be edited.
        var stored = draft with { State = validation.IsValid ? DraftState.Queued : DraftState.Working, LastError = null };
        await _drafts.SaveDraftAsync(stored, cancellationToken);
        // The draft is saved before its send operation is queued, so the queue never points at an
        // unsaved draft state.
        if (validation.IsValid)
            await _operations.QueueSendAsync(stored.Id, cancellationToken);
        return new(stored, validation.IsValid, validation);
    }
}
