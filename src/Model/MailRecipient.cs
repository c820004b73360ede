/*
 * Pairs one mail address with its address type. Both are fixed at construction and cannot change
 * afterwards.
 */
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// 送受信バッファの受信宛先アドレスを格納するクラス
    /// </summary>
    public class MailRecipient
    {
        public AddressType AddressType { get; }
        public string MailAddress { get; }

        public MailRecipient(AddressType type, string mailAddress)
        {
            this.AddressType = type;
            this.MailAddress = mailAddress;
        }
    }
}
