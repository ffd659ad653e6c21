/*
 * Builds one UTF-8 HTML message and sends it over an authenticated SMTP connection. Both the
 * message and the client are disposed once Send returns or throws.
 */
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Common
{
    /// <summary>
    /// 发送邮件（SMTP）
    /// </summary>
    public class KMail
    {
        /// <summary>
        /// 发送一封HTML邮件
        /// </summary>
        /// <param name="mailFrom">发件人地址</param>
        /// <param name="port">SMTP端口，0为默认端口25</param>
        /// <param name="mailTo">收件人地址</param>
        /// <param name="smtpServer">SMTP服务器</param>
        /// <param name="password">SMTP登录密码</param>
        /// <param name="userName">SMTP登录名</param>
        /// <param name="displayName">发件人显示名</param>
        /// <param name="subject">主题</param>
        /// <param name="body">正文（HTML）</param>
        public static void sendMail(string mailFrom, int port, string mailTo, string smtpServer, string password, string userName, string displayName, string subject, string body)
        {
            using (MailMessage message = new MailMessage())
            {
                message.From = new MailAddress(mailFrom, displayName, Encoding.UTF8);
                // To.Add parses its argument as an address list, so a comma-separated mailTo
                // reaches several recipients. A malformed address throws FormatException before
                // any connection is made.
                message.To.Add(mailTo);
                message.Subject = subject;
                message.SubjectEncoding = Encoding.UTF8;
                message.Body = body;
                message.BodyEncoding = Encoding.UTF8;
                message.IsBodyHtml = true;
                // Any port of 0 or below uses the one-argument constructor and leaves the port to
                // SmtpClient; a value such as 587 is passed through unchanged.
                using (SmtpClient client = port > 0 ? new SmtpClient(smtpServer, port) : new SmtpClient(smtpServer))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.Credentials = new NetworkCredential(userName, password);
                    // Send is synchronous and throws on failure (for example SmtpException), and
                    // nothing here catches that exception.
                    client.Send(message);
                }
            }
        }
    }
}
