namespace MailClient.Presentation.Services;

/// <summary>Stan widoku — obowiązkowe komunikaty zamiast pustych list.</summary>
public enum ViewState
{
    Idle,
    Loading,
    Ready,
    /// <summary>
    /// Empty and NoResults are separate states, so each can show its own message.
    /// </summary>
    Empty,
    NoResults,
    Error,
    /// <summary>Nothing stored for the folder and no connection to fetch it.</summary>
    Offline
}
