/*
 * Turns view-model values such as flags, counts, view and translation states and errors into
 * visibility, font weights, Polish label text and InfoBar severities for the UI. Every method is a
 * pure function of its arguments with no shared state, so the methods can be called in any order.
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Text;
using MailClient.Application.Errors;
using MailClient.Presentation.Services;
using MailClient.Presentation.ViewModels;
using Windows.UI.Text;

namespace MailClient.App
{
    public static class Ui
    {
        /// <summary>
        /// True maps to Visible and false to Collapsed.
        /// </summary>
        public static Visibility Visible(bool value) => value ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// This is the inverse of Visible: true hides the element and false shows it.
        /// </summary>
        public static Visibility Collapsed(bool value) => value ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// A null, empty or whitespace-only string collapses the element.
        /// </summary>
        public static Visibility NotEmpty(string? value) =>
            string.IsNullOrWhiteSpace(value) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// The names argument is a comma-separated list of enum names, compared exactly and
        /// case-sensitively with no trimming. For example, "Loading,Error" shows for Error, but
        /// "Loading, Error" does not, because the split yields " Error" with a leading space.
        /// </summary>
        public static Visibility State(ViewState state, string names) =>
            names.Split(',').Contains(state.ToString(), StringComparer.Ordinal) ? Visibility.Visible : Visibility.Collapsed;

        public static Visibility State(ViewState state, ViewState shown) => Visible(state == shown);

        public static Visibility Translation(TranslationState state, TranslationState shown) => Visible(state == shown);

        /// <summary>
        /// This uses the same comma-list matching as State, including its sensitivity to case and
        /// spaces.
        /// </summary>
        public static Visibility Translation(TranslationState state, string names) =>
            names.Split(',').Contains(state.ToString(), StringComparer.Ordinal) ? Visibility.Visible : Visibility.Collapsed;

        public static bool IsNotNull(object? value) => value is not null;

        public static bool Not(bool value) => !value;

        /// <summary>
        /// Unread items render semibold so they stand out, and read items use normal weight.
        /// </summary>
        public static FontWeight Weight(bool isRead) => isRead ? FontWeights.Normal : FontWeights.SemiBold;

        public static string ReadLabel(bool isRead) => isRead ? "Oznacz jako nieprzeczytaną" : "Oznacz jako przeczytaną";
        public static string FlagLabel(bool isFlagged) => isFlagged ? "Usuń flagę" : "Oznacz flagą";
        public static string FlagGlyph(bool isFlagged) => isFlagged ? "\uE7C1" : "\uE7C1";
        public static string PlainTextLabel(bool showPlain) => showPlain ? "Pokaż formatowanie" : "Pokaż jako tekst";

        /// <summary>
        /// Only a count of exactly 1 gets the singular sentence. Any other value, including 0, uses
        /// the plural form with the number in parentheses.
        /// </summary>
        public static string BlockedImagesText(int count) =>
            count == 1
                ? "Zablokowano 1 obraz zewnętrzny, aby chronić Twoją prywatność."
                : $"Zablokowano obrazy zewnętrzne ({count}), aby chronić Twoją prywatność.";

        /// <summary>
        /// The message and the remedy are joined with a single space, and a null error gives an
        /// empty string.
        /// </summary>
        public static string BannerMessage(UserFacingError? error) =>
            error is null ? string.Empty : error.Message + " " + error.Remedy;

        public static string ConflictText(int count) => count == 1
            ? "1 zmiana nie mogła zostać zapisana na serwerze (konflikt)."
            : $"{count} zmian nie mogło zostać zapisanych na serwerze (konflikt).";

        /// <summary>
        /// Zero and negative values both collapse the element.
        /// </summary>
        public static Visibility Positive(int value) => value > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The isDemo flag only affects the Completed title. Any state not listed in the switch
        /// yields an empty string.
        /// </summary>
        public static string TranslationTitle(TranslationState state, bool isDemo)
        {
            return state switch
            {
                TranslationState.Completed => isDemo ? "Tryb demonstracyjny – to nie jest tłumaczenie" : "Tłumaczenie na język polski",
                TranslationState.NotConfigured => "Tłumaczenie nie jest skonfigurowane",
                TranslationState.Translating => "Tłumaczenie…",
                TranslationState.AwaitingConsent => "Oczekiwanie na zgodę",
                TranslationState.Cancelled => "Anulowano",
                TranslationState.Failed => "Nie udało się przetłumaczyć",
                _ => string.Empty
            };
        }

        /// <summary>
        /// A demo success shows as a warning, not a success. Unlisted states, such as Translating,
        /// fall back to Informational.
        /// </summary>
        public static InfoBarSeverity TranslationSeverity(TranslationState state, bool isDemo)
        {
            return state switch
            {
                TranslationState.Completed => isDemo ? InfoBarSeverity.Warning : InfoBarSeverity.Success,
                TranslationState.Failed => InfoBarSeverity.Error,
                TranslationState.NotConfigured => InfoBarSeverity.Warning,
                _ => InfoBarSeverity.Informational
            };
        }
    }
}
