namespace MailClient.Presentation.Services;

/// <summary>Sygnalizacja przyjścia poczty: okienko i dźwięk. Wybór źródła dźwięku leży po stronie
/// widoku (wbudowany, własny plik, dźwięk systemowy), więc metoda przyjmuje dane, a nie stan.</summary>
public interface INewMailNotifier
{
    /// <summary>
    /// count is passed apart from latest, so the two may differ.
    /// </summary>
    void NotifyNewMail(int count, IReadOnlyList<NewMailItem> latest);

    void PlayPreview();
}
