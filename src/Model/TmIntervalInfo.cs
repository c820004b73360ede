/*
 * Builds one row of connector information from one or two TmItem values: unit type, serial number,
 * intervals and start settings. The one-item constructor gives a Normal row that uses only
 * IntervalA. The two-item constructor gives a Multi row, taking the number and serial from the
 * first item when present and from the second otherwise. An interval an item lacks keeps the
 * default of 60 minutes. Both constructors set the start mode to Teiji and the start hour to 0.
 */
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// タイムコネクタの状態を一覧表示する情報
    /// </summary>
    public class TmIntervalInfo
    {
        /// <summary>1～12</summary>
        public int TmNum { get; }
        /// <summary>データロガーの固有番号</summary>
        public string SerialNum { get; }
        /// <summary>タイムコネクタの種類</summary>
        public TmType Type { get; }
        /// <summary>タイムコネクタNo.A 測定開始モード</summary>
        public TmStartMode StartMode { get; set; }
        /// <summary>測定開始時刻</summary>
        public int StartHour { get; set; }
        /// <summary>タイムコネクタNo.A 測定間隔(単位：分)</summary>
        public int IntervalA { get; set; } = 60;
        /// <summary>タイムコネクタNo.B 測定間隔(単位：分)</summary>
        public int IntervalB { get; set; } = 60;

        public TmIntervalInfo(TmItem tmItem)
        {
            this.Type = TmType.Normal;
            this.TmNum = tmItem.ConnectTmNum;
            this.SerialNum = tmItem.SerialNum;
            if (tmItem.Interval.HasValue) this.IntervalA = tmItem.Interval.Value;
            this.StartMode = TmStartMode.Teiji;
            this.StartHour = 0;
        }

        public TmIntervalInfo(TmItem tmA, TmItem tmB)
        {
            this.Type = TmType.Multi;
            // At least one item must be non-null. If both are null, the else branch reads tmB and
            // throws.
            if (!(tmA is null))
            {
                this.TmNum = tmA.ConnectTmNum;
                this.SerialNum = tmA.SerialNum;
            }
            else
            {
                this.TmNum = tmB.ConnectTmNum;
                this.SerialNum = tmB.SerialNum;
            }

            if (!(tmA is null)) { if (tmA.Interval.HasValue) this.IntervalA = tmA.Interval.Value; }
            if (!(tmB is null)) { if (tmB.Interval.HasValue) this.IntervalB = tmB.Interval.Value; }
            this.StartMode = TmStartMode.Teiji;
            this.StartHour = 0;
        }
    }
}
