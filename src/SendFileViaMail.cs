using System;
using System.Net.Mail;

namespace ZendeRia
{
    /// <summary>
    /// Sends a file as the attachment of one mail over SMTP. The server, port and sender are read
    /// from the environment: SMTP_HOST (default localhost), SMTP_PORT (default 25) and SMTP_FROM
    /// (default RefCheck@localhost). Errors of the server reach the caller.
    /// </summary>
    public static class SendFileViaMail
    {
        public static void SendMail(string file, string subject, string body, string to)
        {
            string host = Environment.GetEnvironmentVariable("SMTP_HOST") ?? "localhost";
            int port = int.Parse(Environment.GetEnvironmentVariable("SMTP_PORT") ?? "25");
            string from = Environment.GetEnvironmentVariable("SMTP_FROM") ?? "RefCheck@localhost";

            // Disposing the message also closes the attachment, so the file is not left open.
            using (MailMessage message = new MailMessage(from, to, subject, body))
            using (SmtpClient client = new SmtpClient(host, port))
            {
                message.Attachments.Add(new Attachment(file));
                client.Send(message);
            }
        }
    }
}
