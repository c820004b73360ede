/*
 * Formats a TmIntervalInfo for a list view row, reading the model on each get.
 */
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// TmIntervalInfoクラスをListView用に加工するクラス
    /// </summary>
    public class TmIntervalInfoViewer
    {
        private readonly TmIntervalInfo model;

        public TmIntervalInfoViewer(TmIntervalInfo model)
        {
            this.model = model;
        }
        /// <summary>
        /// A TmNum of 3 is shown as "CH03".
        /// </summary>
        public string TmNum => $"CH{this.model.TmNum:00}";
        public string SerialNum => this.model.SerialNum;
        public string Type => this.model.Type==TmType.Normal ? "SD1M/4M" : "SD31M/32M";
        /// <summary>
        /// Under 60 the interval is shown as minutes, and otherwise as whole hours by integer
        /// division, so 45 gives "045M" and 180 gives "003H".
        /// </summary>
        public string IntervalA => (this.model.IntervalA < 60)
                                   ? $"{this.model.IntervalA:000}M"
                                   : $"{this.model.IntervalA / 60:000}H";
        public string IntervalB
        {
            get
            {
                // Normal units use only IntervalA, so their B column is blank.
                if (this.model.Type == TmType.Normal) return "";
                else
                {
                    return (this.model.IntervalB < 60)
                                  ? $"{this.model.IntervalB:000}M"
                                  : $"{this.model.IntervalB / 60:000}H";
                }
            }
        }
        public string StartMode => this.model.StartMode.GetText();
        public string StartHour
        {
            get
            {
                // The start hour appears only in Sitei mode, and every other mode leaves it blank.
                if (this.model.StartMode != TmStartMode.Sitei) return "";
                else return $"{this.model.StartHour:00}時";
            }
        }
    }
}
