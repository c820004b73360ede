/*
 * Wraps a DmItem and turns its values into display strings for a tree node. Null model values
 * become empty strings, and numbers become fixed-width text. The wrapper holds only a reference,
 * so each getter reads the model's current values.
 */
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// データロガーリストの"DmItem"クラスをTreeNode用に加工するラッパ
    /// </summary>
    public class DmItemViewer
    {
        private readonly DmItem model;

        public DmItemViewer(DmItem model)
        {
            this.model = model;
        }

        public string NodeText => $"[{this.model.SerialNum}] {this.model.Name}";
        public string MailAddress => this.model.MailAddress;
        public string DeviceName => this.model.DeviceName;
        public string SerialNum => this.model.SerialNum;
        public string Name => this.model.Name;
        public string Interval
        {
            get
            {
                if (this.model.Interval is null) return "";
                // Values under 60 are shown as minutes, and other values as whole hours by integer
                // division: 15 gives "015M", 120 gives "002H" and 90 gives "001H".
                return (this.model.Interval < 60) ? $"{this.model.Interval:000}M" : $"{this.model.Interval / 60:000}H";
            }
        }
        public string BaseHour
        {
            get
            {
                if (this.model.BaseHour is null) return "";
                return $"{this.model.BaseHour:00}時";
            }
        }
        public string BattValue
        {
            get
            {
                if (this.model.BattValue is null) return "";
                // BattValue is read as tenths, so 36 splits into 36 / 10 and 36 % 10 and is shown
                // as "3.6V".
                return $"{this.model.BattValue / 10}.{this.model.BattValue % 10}V";
            }
        }
        public string LastUpdate
        {
            get
            {
                if (this.model.LastUpdate is null) { return ""; }
                // The timestamp gets a fixed 24-hour format with minutes, such as "2020/01/05
                // 09:07".
                return this.model.LastUpdate.Value.ToString("yyyy/MM/dd HH:mm");
            }
        }
    }
}
