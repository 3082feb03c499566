"""aiosmtpd handler for the test mail server: drops each relayed message into its recipient's
Maildir under ROOT and refuses recipients that have none."""
import mailbox
import os


class Maildrop:
    def __init__(self, root):
        self.root = root

    @classmethod
    def from_cli(cls, parser, root):
        return cls(root)

    async def handle_RCPT(self, server, session, envelope, address, options):
        if not os.path.isdir(os.path.join(self.root, address, "Maildir")):
            return "550 5.1.1 Nie ma takiej skrzynki"
        envelope.rcpt_tos.append(address)
        return "250 OK"

    async def handle_DATA(self, server, session, envelope):
        for rcpt in envelope.rcpt_tos:
            mailbox.Maildir(os.path.join(self.root, rcpt, "Maildir")).add(envelope.content)
        return "250 OK"
