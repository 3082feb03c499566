/*
 * Supplies the translation back ends and picks one from the settings. The demo provider returns
 * its input unchanged and sends nothing out. The Azure provider posts all texts in one request
 * with the stored key and the configured region, and returns one string per input in the same
 * order. The resolver reads the setting on every call, so a provider change applies to the next
 * translation.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using MailClient.Application.Abstractions;
using MailClient.Application.Errors;
using MailClient.Application.Settings;
using MailClient.Application.Translation;

namespace MailClient.Infrastructure.Translation;

/// <summary>Tryb demonstracyjny: nic nie wysyła i niczego nie tłumaczy — zwraca tekst bez zmian.</summary>
public sealed class DemoTranslationProvider : ITranslationProvider
{
    public string ServiceName => "Demo (lokalnie)";
    public bool SendsTextOut => false;
    public string? ConfigurationProblem => null;

    /// <summary>
    /// Returns the very list it was given.
    /// </summary>
    public Task<IReadOnlyList<string>> TranslateAsync(IReadOnlyList<string> texts, string language, CancellationToken cancellationToken) =>
        Task.FromResult(texts);
}

/// <summary>Azure AI Translator (Translator Text API 3.0, the translate call).</summary>
public sealed class AzureTranslatorProvider : ITranslationProvider
{
    private readonly HttpClient _http;
    private readonly ISecretStore _secrets;
    private readonly ISettingsStore _settings;

    public AzureTranslatorProvider(HttpClient http, ISecretStore secrets, ISettingsStore settings)
    {
        _http = http;
        _secrets = secrets;
        _settings = settings;
    }

    /// <summary>
    /// The base keeps its trailing slash so the relative translate path is appended to it; without
    /// the slash, the last path segment would be replaced.
    /// </summary>
    public Uri Endpoint { get; set; } = new("https://api.cognitive.microsofttranslator.com/");
    public string ServiceName => "Azure AI Translator (Microsoft)";
    public bool SendsTextOut => true;

    /// <summary>
    /// Reads and decrypts the key on every access, and reports only a missing key.
    /// </summary>
    public string? ConfigurationProblem => _secrets.Get(SecretNames.TranslatorKey) is null
        ? "Brak klucza Azure AI Translator. Dodaj go w Ustawieniach."
        : null;

    public async Task<IReadOnlyList<string>> TranslateAsync(IReadOnlyList<string> texts, string language, CancellationToken cancellationToken)
    {
        // The body is a JSON array with one object per text, so ["a","b"] becomes
        // [{"Text":"a"},{"Text":"b"}]. language goes into the to parameter exactly as given.
        using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Endpoint, $"translate?api-version=3.0&to={language}"))
        {
            Content = new StringContent(JsonSerializer.Serialize(texts.Select(t => new { Text = t })), Encoding.UTF8, "application/json"),
        };
        request.Headers.Add("Ocp-Apim-Subscription-Key", _secrets.Get(SecretNames.TranslatorKey));
        request.Headers.Add("Ocp-Apim-Subscription-Region", _settings.Current.AzureTranslatorRegion);
        using var response = await _http.SendAsync(request, cancellationToken);
        // The body is parsed before the status check so an error response can supply the service's
        // own message and code.
        using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync(cancellationToken));
        if (!response.IsSuccessStatusCode)
        {
            // Without an error property the HTTP reason phrase is shown. A 401 or 403 gets advice
            // to check the key and region, and any other status gets advice to retry later.
            var error = json.RootElement.TryGetProperty("error", out var e) ? $"{e.GetProperty("message").GetString()} ({e.GetProperty("code")})" : response.ReasonPhrase;
            throw new UserFacingException(new("Nie udało się przetłumaczyć", $"Azure AI Translator odrzucił żądanie: {error}",
                response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden
                    ? "Sprawdź klucz i region w Ustawieniach."
                    : "Spróbuj ponownie później."));
        }
        // Each result item corresponds to one input text in order, and only its first translation
        // is used.
        return json.RootElement.EnumerateArray().Select(item => item.GetProperty("translations")[0].GetProperty("text").GetString()!).ToList();
    }
}

public sealed class TranslationProviderResolver : ITranslationProviderResolver
{
    private readonly ISettingsStore _settings;
    private readonly DemoTranslationProvider _demo;
    private readonly AzureTranslatorProvider _azure;

    public TranslationProviderResolver(ISettingsStore settings, DemoTranslationProvider demo, AzureTranslatorProvider azure)
    {
        _settings = settings;
        _demo = demo;
        _azure = azure;
    }

    /// <summary>
    /// Any choice other than Demo or Azure gives null, meaning no provider.
    /// </summary>
    public ITranslationProvider? Resolve() => _settings.Current.TranslationProvider switch
    {
        TranslationProviderChoice.Demo => _demo,
        TranslationProviderChoice.Azure => _azure,
        _ => null,
    };
}
