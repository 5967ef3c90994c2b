/*
 * Sends one SMTP mail message on a background thread. The caller sets the public fields, then
 * calls SendEmail, which starts a thread running SendMessage and returns at once. SendMessage
 * builds the message from those fields, chooses the delivery method and credentials, attaches the
 * file if one is named, sends it, and can delete the attachment afterwards. The thread reads the
 * fields while it runs, so changing them after SendEmail races with it. Failures are written only
 * to the console, and the caller gets no result.
 */
using System;
using System.Net.Mail;
using System.IO;
using System.Net;
using System.Threading;

namespace Velrevio.Ribbon.FeedBack
{
    class EmailSender
    {
        public string From = string.Empty;
        public string To = string.Empty;

        public string User = string.Empty;
        public string Password = string.Empty;

        public string Subject = string.Empty;
        public string Body = string.Empty;
        public string AttachmentPath = string.Empty;

        public string Host = "127.0.0.1";
        public int Port = 25;

        public string CC = string.Empty;
        public bool IsHtml = false;

        /// <summary>
        /// Value 1 selects the IIS pickup directory and 2 a specified pickup directory; 0 or any
        /// other value sends over the network.
        /// </summary>
        public int SendUsing = 0;
        public bool UseSSL = true;
        /// <summary>
        /// Any value above zero sends User and Password as credentials; zero or a negative value
        /// sends none.
        /// </summary>
        public int AuthenticationMode = 1;

        public bool DeleteAttachmentAfterSending = false;


        public EmailSender()
        {
        }

        public void SendEmail()
        {
            // The thread is never joined, so SendEmail cannot report whether sending succeeded.
            Thread tSend = new Thread(SendMessage);
            tSend.Start();
        }

        private void SendMessage()
        {
            try
            {
                MailMessage mail = new MailMessage();
                SmtpClient SmtpServer = new SmtpClient(Host);

                mail.From = new MailAddress(From);
                // MailAddressCollection.Add parses its string, so To and CC may each hold a
                // comma-separated list of addresses.
                mail.To.Add(To);
                mail.Subject = Subject;
                mail.IsBodyHtml = IsHtml;
                mail.Body = Body;

                if (CC != string.Empty)
                    mail.CC.Add(CC);

                switch (SendUsing)
                {
                    case 0:
                        {
                            SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                            break;
                        }
                    case 1:
                        {
                            SmtpServer.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
                            break;
                        }
                    case 2:
                        {
                            SmtpServer.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                            break;
                        }
                    default:
                        {
                            SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                            break;
                        }
                }

                if (AuthenticationMode > 0)
                {
                    SmtpServer.Credentials = new NetworkCredential(User, Password);
                }

                SmtpServer.Port = Port;
                SmtpServer.EnableSsl = UseSSL;

                // An empty path means no attachment. A path that does not exist makes the
                // Attachment constructor throw, and the outer catch logs it.
                if (AttachmentPath != string.Empty)
                {
                    Attachment attachment = new Attachment(AttachmentPath);
                    mail.Attachments.Add(attachment);
                }
                
                try
                {
                    SmtpServer.Send(mail);
                    // Disposing the message also disposes the attachment and its open file stream,
                    // which must happen before File.Delete can remove the file. After a failed
                    // send nothing is disposed or deleted.
                    mail.Dispose();

                    if ((AttachmentPath != string.Empty) && (DeleteAttachmentAfterSending))
                        File.Delete(AttachmentPath);
                }
                catch (Exception ex)
                {
                    // Catches send failures only, so the attachment file is kept.
                    Console.WriteLine(ex.ToString());
                }
            }
            catch (Exception ex)
            {
                // Catches errors raised while building the message, such as a malformed From
                // address.
                Console.WriteLine(ex.ToString());
            }
        }   
    }
 }
