/*
 * Lists the account's selectable IMAP folders and turns each into a domain folder with a role and
 * a display name. Only the first personal namespace is listed, and folders flagged NoSelect or
 * NonExistent are dropped. The INBOX name decides the Inbox role first, then special-use
 * attributes are checked in a fixed order.
 */
using MailClient.Domain.Model;
using MailKit;
using MailKit.Net.Imap;
using MailFolder = MailClient.Domain.Model.MailFolder;

namespace MailClient.Application.Sync;

internal static class ImapFolders
{
    /// <summary>Selectable folders of the account, with roles from the server's special-use flags.</summary>
    public static async Task<List<MailFolder>> ListAsync(ImapClient client, string accountId, CancellationToken cancellationToken)
    {
        var folders = await client.GetFoldersAsync(client.PersonalNamespaces[0], cancellationToken: cancellationToken);
        return folders
            .Where(f => !f.Attributes.HasFlag(FolderAttributes.NoSelect) && !f.Attributes.HasFlag(FolderAttributes.NonExistent))
            .Select(f =>
            {
                // The first matching arm wins: INBOX is matched by name whatever its flags, and a
                // folder flagged both Sent and Archive becomes Sent.
                var role = f.Attributes switch
                {
                    _ when f.FullName.Equals("INBOX", StringComparison.OrdinalIgnoreCase) => FolderRole.Inbox,
                    var a when a.HasFlag(FolderAttributes.Sent) => FolderRole.Sent,
                    var a when a.HasFlag(FolderAttributes.Drafts) => FolderRole.Drafts,
                    var a when a.HasFlag(FolderAttributes.Archive) => FolderRole.Archive,
                    var a when a.HasFlag(FolderAttributes.Junk) => FolderRole.Spam,
                    var a when a.HasFlag(FolderAttributes.Trash) => FolderRole.Trash,
                    _ => FolderRole.None,
                };
                // Folders with a role get a fixed Polish name; the rest keep the server's leaf
                // name, so "INBOX/Projekty" shows as "Projekty".
                return new MailFolder
                {
                    AccountId = accountId,
                    FullName = f.FullName,
                    Role = role,
                    DisplayName = role switch
                    {
                        FolderRole.Inbox => "Odebrane",
                        FolderRole.Sent => "Wysłane",
                        FolderRole.Drafts => "Wersje robocze",
                        FolderRole.Archive => "Archiwum",
                        FolderRole.Spam => "Spam",
                        FolderRole.Trash => "Kosz",
                        _ => f.Name,
                    },
                };
            })
            .ToList();
    }
}
