/*
 * Formats a TmItem's fields as display strings for list rows and node labels, returning "" for
 * missing values instead of null. Connected units show a two-digit channel number in front of the
 * block text, while unconnected ones show only the block text.
 */
using System;
using DML2.Enums;

namespace DML2.Model
{
    public class TmItemViewer
    {
        // プロパティ

        private readonly TmItem model; // モデル

        // コンストラクタ

        public TmItemViewer(TmItem model)
        {
            this.model = model;
        }

        public string NodeText
        {
            get
            {
                // TMユニット（シリアル番号、TMブロック、接続番号、名称）
                string name = model.Name;
                string serial = model.SerialNum;
                string tmblock = model.Block.GetText();
                // ConnectTmNum 3 formats as "03", so a connected unit reads "[serial CH03"
                // followed by the block text, "] " and the name.
                string connum = model.ConnectTmNum.ToString("00");
                if (model.ConnectDmID != "")
                {
                    return "[" + serial + " CH" + connum + tmblock + "] " + name;
                }
                else
                {
                    return "[" + serial + tmblock + "] " + name;
                }
            }
        }

        public string TmNumText
        {
            get
            {
                string tmblock = model.Block.GetText();
                string connum = model.ConnectTmNum.ToString("00");
                if (model.ConnectDmID != "")
                {
                    return connum + tmblock;
                }
                else
                {
                    // Block None returns "" directly instead of using its GetText output.
                    if (model.Block == TmBlock.None)
                    {
                        return "";
                    }
                    else
                    {
                        return tmblock;
                    }
                }
            }
        }

        public string SerialNum
        {
            get { return model.SerialNum; }
        }

        public string Name
        {
            get { return model.Name; }
        }

        public string Interval
        {
            get
            {
                if (model.Interval == null) return "";
                // Intervals are in minutes. Values below 60 show as zero-padded minutes and the
                // rest as whole hours, so 45 gives "045M" and 90 gives "001H", dropping the
                // remainder.
                if (model.Interval < 60) return string.Format("{0:000}M", model.Interval);
                return string.Format("{0:000}H", model.Interval / 60);
            }
        }

        public string BattValue
        {
            get
            {
                if (model.BattValue == null) return "";
                // With an integer value in tenths of a volt, 36 splits into 3 and 6 and shows as
                // "3.6V".
                return string.Format(@"{0}.{1}V", model.BattValue / 10, model.BattValue % 10);
            }
        }

        public string LastUpdate
        {
            get
            {
                if (model.LastUpdate == null) return "";
                return ((DateTime)model.LastUpdate).ToString("yyyy/MM/dd HH:mm");
            }
        }

        public string LastTimestamp
        {
            get
            {
                // The timestamp comes from the unit's CsvBufNama buffer, not from the item itself.
                if (model.CsvBufNama.LastTimestamp == null) return "";
                return ((DateTime)model.CsvBufNama.LastTimestamp).ToString("yyyy/MM/dd HH:mm");
            }
        }
    }
}
