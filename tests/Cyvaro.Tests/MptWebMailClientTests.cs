using System.IO;
using Cyvaro.FrameWork.NftyClient;
using Xunit;

namespace Cyvaro.Tests
{
    public class MailServerStandIn : StandIn
    {
        public MailServerStandIn() : base("mailserver/mail_server.py", "outbox") { }

        public string Outbox
        {
            get { return Path.Combine(Folder, "outbox"); }
        }
    }

    public class MptWebMailClientTests : IClassFixture<MailServerStandIn>
    {
        private readonly MailServerStandIn server;
        private readonly NotificationServerInfo info;

        public MptWebMailClientTests(MailServerStandIn server)
        {
            this.server = server;
            // The base URL ends with a slash and carries the port the fixture picked.
            info.strServerName = "http://127.0.0.1:" + server.Port + "/";
        }

        /// <summary>
        /// Builds a message with only From, To, Subject and body set, so each test changes just
        /// what it checks.
        /// </summary>
        private static MPTMailMessage Message(string to)
        {
            MPTMailMessage message = new MPTMailMessage();
            message.From = "ops@example.com";
            message.To = to;
            message.Subject = "Report";
            message.Message = "See attached.";
            return message;
        }

        [Fact]
        public void SendMailDeliversRecipientsBodyAndAttachment()
        {
            string file = Path.Combine(server.Folder, "report.bin");
            // The zero, 255, CR and LF bytes make sure the attachment arrives byte for byte, with
            // no text conversion.
            byte[] bytes = { 0, 1, 2, 250, 255, 10, 13 };
            File.WriteAllBytes(file, bytes);
            MPTMailMessage message = Message("a@example.com,b@example.com");
            message.CC = "c@example.com";
            // The non-ASCII subject must come back unchanged in mail.txt.
            message.Subject = "Relevé für Zoë";
            message.Attachmentlist.Add(file);
            ErrorInfo err = new ErrorInfo();

            Assert.True(new MptWebMailClient().SendMail(message, info, ref err));
            // On success the client writes the text "true" into strRemarks and leaves the error
            // number at 0.
            Assert.Equal("true", err.strRemarks);
            Assert.Equal(0, err.nErrorNumber);
            string mail = Directory.GetDirectories(server.Outbox)[0];
            // The comma-separated recipient strings come out joined with ", ", and the unset BCC
            // header is present but empty.
            Assert.Equal("from: ops@example.com\nto: a@example.com, b@example.com\ncc: c@example.com\nbcc: \nsubject: Relevé für Zoë\n\nSee attached.",
                File.ReadAllText(Path.Combine(mail, "mail.txt")));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(mail, "report.bin")));
        }

        [Fact]
        public void SendMailFailsForRefusedOrMissingRecipients()
        {
            ErrorInfo err = new ErrorInfo();
            // A single bad address fails the whole send, even though the first recipient is valid.
            // strRemarks becomes "false", with error number 3 and the server's message.
            Assert.False(new MptWebMailClient().SendMail(Message("a@example.com,zoë"), info, ref err));
            Assert.Equal("false", err.strRemarks);
            Assert.Equal("Invalid address: zoë", err.strErrorMsg);
            Assert.Equal(3, err.nErrorNumber);

            err = new ErrorInfo();
            // An empty To list also fails, but unlike the refused case it leaves strRemarks null.
            Assert.False(new MptWebMailClient().SendMail(Message(""), info, ref err));
            Assert.Null(err.strRemarks);
        }
    }
}
