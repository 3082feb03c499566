using System.Net.Mail;

namespace MailClient.Domain.Validation;

public static class EmailRules
{
    /// <summary>A bare address such as "anna@example.com"; a display name or extra text is refused.</summary>
    public static bool IsValid(string address) =>
        MailAddress.TryCreate(address, out var parsed) && parsed.Address == address && parsed.DisplayName.Length == 0;
}
