namespace MailClient.Application.Errors;

/// <summary>A failure the application itself describes; ErrorClassifier passes its text through.</summary>
public sealed class UserFacingException : Exception
{
    public UserFacingException(UserFacingError error) : base(error.Message)
    {
        Error = error;
    }

    public UserFacingError Error { get; }
}
