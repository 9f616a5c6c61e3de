/*
 * Sends a small binary file through SendFileViaMail to a netDumbster SMTP server on a random
 * loopback port, then parses what arrived with MimeKit and checks the recipient, subject, body and
 * attachment bytes. A second test stops the server first and expects the SmtpException to reach
 * the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using MimeKit;
using netDumbster.smtp;
using Xunit;
using ZendeRia;

namespace ZendeRia.Tests
{
    /// <summary>
    /// SMTP_PORT is set for the whole process, so these tests run one after the other.
    /// </summary>
    public class SendFileViaMailTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server; SendMail
        /// falls back to localhost when SMTP_HOST is unset.
        /// </summary>
        private readonly SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();

        public void Dispose()
        {
            server.Stop();
            // Clearing SMTP_PORT keeps the port of a stopped server from leaking into the next
            // test.
            Environment.SetEnvironmentVariable("SMTP_PORT", null);
        }

        [Fact]
        public void SendMailDeliversTheFileToTheAddress()
        {
            Environment.SetEnvironmentVariable("SMTP_PORT", server.Configuration.Port.ToString());
            string file = Path.Combine(Path.GetTempPath(), "HLRefCheckResult.bin");
            // Bytes 250 and 255 check that the attachment's transfer encoding keeps non-ASCII
            // bytes intact.
            byte[] content = { 0, 1, 2, 250, 255 };
            File.WriteAllBytes(file, content);

            SendFileViaMail.SendMail(file, "Reference Result from Sensor 42", "The overall result is passed", "service@example.com");
            File.Delete(file);

            Assert.Equal(1, server.ReceivedEmailCount);
            // Data holds the raw message text, which MimeKit parses into headers, body and parts.
            MimeMessage mail = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(server.ReceivedEmail[0].Data)));
            Assert.Equal("service@example.com", mail.To.Mailboxes.Single().Address);
            Assert.Equal("Reference Result from Sensor 42", mail.Subject);
            Assert.Equal("The overall result is passed", mail.TextBody.Trim());
            MimePart attachment = (MimePart)mail.Attachments.Single();
            Assert.Equal("HLRefCheckResult.bin", attachment.FileName);
            MemoryStream received = new MemoryStream();
            attachment.Content.DecodeTo(received);
            Assert.Equal(content, received.ToArray());
        }

        [Fact]
        public void SendMailPassesOnTheErrorsOfTheServer()
        {
            int port = server.Configuration.Port;
            // Nothing listens on the freed port any more, so SmtpClient.Send cannot connect.
            server.Stop();
            Environment.SetEnvironmentVariable("SMTP_PORT", port.ToString());
            string file = Path.GetTempFileName();

            Assert.Throws<SmtpException>(() => SendFileViaMail.SendMail(file, "subject", "body", "service@example.com"));
            File.Delete(file);
        }
    }
}
