/*
 * Drives the reader's translate command through each provider setting and checks its state,
 * consent prompts and error texts. The Azure phases use a Python translator server started on a
 * free local port. Its stderr lines for POST /translate are collected into a shared list, which is
 * the evidence of whether any request actually left the app.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MailClient.Application.Settings;
using MailClient.Application.Translation;
using MailClient.Infrastructure.Translation;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;

namespace MailClient.Tests;

/// <summary>
/// Tests in the same xUnit collection never run in parallel with each other.
/// </summary>
[Collection("mail")]
public class TranslationTests
{
    private static (Process Process, Uri Endpoint) StartTranslator(List<string> calls, double delay = 0)
    {
        // Binding to port 0 lets the OS choose a free port. The listener is stopped right away so
        // the server can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var process = Process.Start(new ProcessStartInfo("python3",
            [MailServer.Repo("stubs/translator_server.py"), port.ToString(), "klucz-testowy", delay.ToString()]) { RedirectStandardError = true })!;
        // Output events arrive on a background thread while the test reads the list, hence the
        // lock.
        process.ErrorDataReceived += (_, e) =>
        {
            if (e.Data?.Contains("POST /translate") == true)
                lock (calls)
                    calls.Add(e.Data);
        };
        // Must follow the handler registration. Without it, no ErrorDataReceived events are
        // raised.
        process.BeginErrorReadLine();
        // Tries up to 100 connects, with a 100 ms sleep after each failure (about 10 s). The sleep
        // sits in the increment, so a successful connect breaks out without waiting.
        for (var i = 0; i < 100; i++, Thread.Sleep(100))
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", port);
                break;
            }
            catch (SocketException)
            {
            }
        }
        return (process, new($"http://127.0.0.1:{port}/"));
    }

    [Fact]
    public async Task Translation_follows_the_settings_and_sends_nothing_without_consent()
    {
        await MailServer.AppendAsync("iwona", ("Meeting tomorrow", false));
        using var app = await new TestApp().StartAsync();
        var reader = await ReaderTests.SelectAsync(await ReaderTests.OpenMailboxAsync(app, "iwona"), 0);
        var settings = app.Get<ISettingsStore>();
        var dialogs = app.Get<App.Services.DialogService>();
        async Task TranslateWith(TranslationProviderChoice choice)
        {
            await settings.SaveAsync(settings.Current with { TranslationProvider = choice, AzureTranslatorRegion = "westeurope" }, default);
            await reader.TranslateCommand.ExecuteAsync(null);
        }

        // With Off, the state is NotConfigured, yet the translation panel is still shown so the
        // user sees why.
        await TranslateWith(TranslationProviderChoice.Off);
        Assert.Equal(TranslationState.NotConfigured, reader.TranslationState);
        Assert.True(reader.IsTranslationVisible);

        // Demo returns the subject unchanged, marks it as a demo and never asks for consent.
        await TranslateWith(TranslationProviderChoice.Demo);
        Assert.Equal((TranslationState.Completed, true, "Meeting tomorrow", 0),
            (reader.TranslationState, reader.IsDemoTranslation, reader.TranslatedSubject, dialogs.ConsentAsked));

        var calls = new List<string>();
        var (translator, endpoint) = StartTranslator(calls);
        using var _ = translator;
        try
        {
            app.Get<AzureTranslatorProvider>().Endpoint = endpoint;
            await TranslateWith(TranslationProviderChoice.Azure);
            // Azure without a stored key stops as NotConfigured before any consent prompt.
            Assert.Equal(TranslationState.NotConfigured, reader.TranslationState);
            Assert.Contains("Brak klucza", reader.TranslationInfo);

            await app.Get<ISecretSettings>().SetTranslatorKeyAsync("klucz-testowy", default);
            await reader.TranslateCommand.ExecuteAsync(null);
            // With a key stored, the command asks for consent exactly once and waits in
            // AwaitingConsent.
            Assert.Equal((TranslationState.AwaitingConsent, 1), (reader.TranslationState, dialogs.ConsentAsked));
            dialogs.Consent = TranslationConsent.Declined;
            await reader.TranslateCommand.ExecuteAsync(null);
            Assert.Equal(TranslationState.Cancelled, reader.TranslationState);
            // An empty list proves the declined attempt sent nothing to the server.
            Assert.Empty(calls);

            dialogs.Consent = TranslationConsent.Granted;
            await reader.TranslateCommand.ExecuteAsync(null);
            // The server answers with a "[pl] " prefix, so the subject, plain body and HTML body
            // all show translated text.
            Assert.Equal((TranslationState.Completed, false, "[pl] Meeting tomorrow"), (reader.TranslationState, reader.IsDemoTranslation, reader.TranslatedSubject));
            Assert.StartsWith("[pl] Treść: Meeting tomorrow", reader.TranslatedBody);
            Assert.StartsWith("<h1>[pl] Meeting tomorrow</h1>", reader.TranslatedHtml);
            // The log line arrives asynchronously over stderr, so the test polls until exactly one
            // call is recorded.
            await TestApp.Until(() => calls.Count == 1);

            await app.Get<ISecretSettings>().SetTranslatorKeyAsync("zly-klucz", default);
            await reader.TranslateCommand.ExecuteAsync(null);
            // A key the server rejects ends in Failed with a hint about the key, not in a cancel.
            Assert.Equal(TranslationState.Failed, reader.TranslationState);
            Assert.Contains("Sprawdź klucz", reader.TranslationInfo);
            reader.HideTranslationCommand.Execute(null);
            Assert.False(reader.IsTranslationVisible);
        }
        finally
        {
            // Runs even when an assertion throws. Disposing the Process object alone would not
            // stop the server.
            translator.Kill();
        }

        // The delay argument makes the server hold each request, so the command is still running
        // 500 ms later.
        var (slow, slowEndpoint) = StartTranslator(calls, delay: 10);
        using var __ = slow;
        try
        {
            await app.Get<ISecretSettings>().SetTranslatorKeyAsync("klucz-testowy", default);
            app.Get<AzureTranslatorProvider>().Endpoint = slowEndpoint;
            // Not awaited, so the cancel command can be issued while the translation is in flight.
            var running = reader.TranslateCommand.ExecuteAsync(null);
            await Task.Delay(500);
            Assert.Equal(TranslationState.Translating, reader.TranslationState);
            reader.TranslateCancelCommand.Execute(null);
            // Awaiting after the cancel ensures the command has finished before its final state is
            // checked.
            await running;
            Assert.Equal(TranslationState.Cancelled, reader.TranslationState);
        }
        finally
        {
            slow.Kill();
        }
    }
}
