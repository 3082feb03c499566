namespace MailClient.Presentation.ViewModels;

/// <summary>Skąd wzięła się nowa wiadomość — od tego zależy wstępne wypełnienie okna.</summary>
public enum ComposeMode
{
    /// <summary>
    /// New is the zero value, so a default ComposeMode means a new message.
    /// </summary>
    New,
    Reply,
    ReplyAll,
    Forward,

    /// <summary>Szkic otwarty do ponownego edytowania.</summary>
    EditDraft
}
