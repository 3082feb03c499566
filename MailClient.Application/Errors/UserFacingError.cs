namespace MailClient.Application.Errors;

/// <summary>Błąd opisany dla użytkownika: co się stało i co może zrobić.</summary>
public sealed record UserFacingError(string Title, string Message, string Remedy);
