namespace MailClient.Domain.Validation;

public sealed record ValidationError(string Field, string Message);

public sealed class ValidationResult
{
    public ValidationResult(IEnumerable<ValidationError> errors) => Errors = [.. errors];

    public static ValidationResult Valid { get; } = new([]);

    public IReadOnlyList<ValidationError> Errors { get; }
    public bool IsValid => Errors.Count == 0;

    public string? FirstFor(string field) => Errors.FirstOrDefault(e => e.Field == field)?.Message;
}
