using MailClient.Domain.Model;

namespace MailClient.Application.Translation;

public interface ITranslationProvider
{
    string ServiceName { get; }

    /// <summary>False for a provider that works on this machine; only one that sends text out needs consent.</summary>
    bool SendsTextOut { get; }

    /// <summary>What is missing before it can translate, or null.</summary>
    string? ConfigurationProblem { get; }

    Task<IReadOnlyList<string>> TranslateAsync(IReadOnlyList<string> texts, string language, CancellationToken cancellationToken);
}

public interface ITranslationProviderResolver
{
    /// <summary>The provider the settings choose; null when translation is off.</summary>
    ITranslationProvider? Resolve();
}

public enum TranslationOutcomeKind
{
    Completed,
    NotConfigured,
    Declined,
    Unanswered
}

public sealed record TranslationOutcome(TranslationOutcomeKind Kind, string? Info = null, string? Subject = null, string? Body = null, bool IsDemo = false);

public sealed class TranslationService
{
    private readonly ITranslationProviderResolver _resolver;

    public TranslationService(ITranslationProviderResolver resolver)
    {
        _resolver = resolver;
    }

    /// <summary>
    /// Translates the subject and body into Polish. A provider that sends the text out gets it only after
    /// the consent callback grants it; a null answer means nobody answered.
    /// </summary>
    public async Task<TranslationOutcome> TranslateAsync(MessageDetail message,
        Func<TranslationConsentRequest, Task<TranslationConsent?>> askConsent, CancellationToken cancellationToken)
    {
        if (_resolver.Resolve() is not { } provider)
            return new(TranslationOutcomeKind.NotConfigured, "Tłumaczenie jest wyłączone. Wybierz dostawcę w Ustawieniach.");
        if (provider.ConfigurationProblem is { } problem)
            return new(TranslationOutcomeKind.NotConfigured, problem);
        string[] texts = [message.Summary.Subject, message.BodyText];
        if (provider.SendsTextOut)
        {
            var consent = await askConsent(new(provider.ServiceName, texts.Sum(t => t.Length)));
            if (consent is not TranslationConsent.Granted)
                return new(consent is null ? TranslationOutcomeKind.Unanswered : TranslationOutcomeKind.Declined);
        }
        var translated = await provider.TranslateAsync(texts, "pl", cancellationToken);
        return new(TranslationOutcomeKind.Completed, null, translated[0], translated[1], !provider.SendsTextOut);
    }
}
