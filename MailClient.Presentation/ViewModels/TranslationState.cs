namespace MailClient.Presentation.ViewModels;

/// <summary>Etapy procesu tłumaczenia.</summary>
public enum TranslationState
{
    /// <summary>
    /// Idle is the zero value, so a default state means nothing has started.
    /// </summary>
    Idle,

    /// <summary>Brak klucza — bez niego nie da się przejść dalej.</summary>
    NotConfigured,

    /// <summary>Brak zgody na wysyłanie treści na zewnątrz — blokuje.</summary>
    AwaitingConsent,

    Translating,
    Completed,
    Cancelled,
    Failed
}
