/*
 * Sends mail through System.Net.Mail into a pickup folder (setting MailPickupDirectory, relative
 * to the current directory), where each message lands as an .eml file for a mail server or a
 * person to pick up.
 */
using System.IO;
using System.Net.Mail;

namespace DNQUtilities
{
    public class Email
    {
        public void Send(MailMessage message)
        {
            string folder = Path.GetFullPath(Settings.Get("MailPickupDirectory", "mail"));
            Directory.CreateDirectory(folder);
            using (SmtpClient client = new SmtpClient())
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = folder;
                client.Send(message);
            }
        }
    }
}
