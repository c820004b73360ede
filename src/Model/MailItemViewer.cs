/*
 * Adapts a MailItem for list display: the subject as it is, the sender only for received mails,
 * and the send time formatted to the second.
 */
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// 送受信するメールを格納するクラス
    /// </summary>
    public class MailItemViewer
    {
        private readonly MailItem model;
        public MailItemViewer(MailItem model)
        {
            this.model = model;
        }
        public string Subject => this.model.Subject;
        public string From
        {
            get
            {
                // Any type other than Recv shows an arrow instead of a sender.
                if (this.model.MailType != MailType.Recv) { return "-->"; }
                else { return this.model.From; }
            }
        }
        public string SendTime => this.model.SendTime.ToString("yyyy/MM/dd HH:mm:ss");
    }
}
