/*
 * Raises a CallUp event on a minute schedule anchored to a base minute of the day, polling every
 * five seconds with a WinForms timer. On each tick it either delivers a call-up that was held back
 * while locked, or checks whether the current whole minute is on the schedule and has not fired
 * yet. Callers set Lock around work that must not be interrupted. A call-up that falls due during
 * the lock is kept as a single pending flag and fires on the first tick after unlocking.
 */
using System;
using System.Windows.Forms;

namespace DML2.Main
{
    public class AutoRecvTimer
    {
        private readonly Timer timer;
        private bool isLocked;
        private bool isReserved;
        
        // プロパティ

        public int Interval { get; set; } = 60;
        public int BaseTime { get; set; } = 5;
        public DateTime LastTime { get; private set; } = DateTime.MinValue;
        public bool Enabled
        {
            get { return timer.Enabled; }
            set { timer.Enabled = value; OnEnabledChanged(); }
        }

        // コンストラクタ

        public AutoRecvTimer()
        {
            isLocked = false;   // ロックされているかどうか
            isReserved = false; //　ロックされているときにコールアップが発生した場合にtrueにする。ロック解除時に再コールアップするため用
            timer = new Timer();
            timer.Interval = 5000;
            timer.Tick += Timer_Tick;
        }

        // メソッド

        public void Lock(bool value)
        {
            this.isLocked = value;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // ロック状態が解かれた場合は予約済コールアップを実行する
            if (isReserved && !isLocked)
            {
                isReserved = false;
                OnCallUp();
                return;
            }


            // 今の時刻を取得し、秒を消した状態のdatetimeをつくる
            var nowTime = DateTime.Now;
            // Seconds are dropped so that every tick within one minute produces the same value,
            // and the LastTime check below then fires only once per minute. With BaseTime 5 and
            // Interval 60, 10:05 gives (600+5+1440-5)%60 = 0, so it is due; the added 1440 keeps
            // the sum non-negative for minutes before BaseTime.
            nowTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, nowTime.Hour, nowTime.Minute, 0);

            // 指定されたインターバルと基準時分及び直前のコールアップ時刻をもとに、今が期限かどうか判定する
            int diftime = ((nowTime.Hour * 60) + nowTime.Minute + 1440 - BaseTime) % Interval;

            // 期限以内で且つ直前のコールアップ時刻と違っていればコールアップする
            if ((diftime == 0) && (nowTime > LastTime))
            {
                // LastTime advances even while locked, so several due minutes during one lock
                // collapse into a single pending call-up.
                LastTime = nowTime;
                if (isLocked)
                {
                    // ロック中のときはロック解除後に行うため、予約フラグを設定しておく
                    isReserved = true;
                }
                else
                { 
                    OnCallUp();
                }
            }
        }

        public event EventHandler CallUp;
        private void OnCallUp()
        {
            CallUp?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler EnabledChanged;
        private void OnEnabledChanged()
        {
            EnabledChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
