/*
 * Starts the application as a single instance: a named mutex turns away a second launch, the
 * culture is fixed to Japanese, and AppStart makes sure a data folder is known before the main
 * form runs. On a first launch with no saved folder, the user picks one in a dialog; the choice is
 * saved and a marker file is created in it, and cancelling ends the program. AppStart then
 * initialises the Sys singleton with that folder, writes the version file and logs the start, so
 * Sys.Instance is ready before any form uses it.
 */
using System;
using System.Windows.Forms;

using DML2.Main;
using DML2.AppSettings;
using DML2.Forms;
using DML2.IO.LastUpdateIO;
using DML2.IO.VersionTextIO;
using System.Threading;
using System.Globalization;
using DML2.Enums;

namespace DML2
{
    static class Program
    {

        /// <summary>
        /// アプリケーションのメインエントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The named mutex is held for the whole run; createdNew is false when another instance
            // already owns it, and that second instance exits at once.
            Mutex mutex = new Mutex(true, Properties.Resources.ProductName, out bool createdNew);

            if (!createdNew)
            {
                // 2重起動中止
                mutex.Close();
                return;
            }

            // Set before any form is created, so parsing and formatting for the whole run follow
            // ja-JP rules, including the timestamps that the POP UID history reads back with
            // DateTime.TryParse.
            CultureInfo.CurrentCulture = new CultureInfo("ja-JP", false);

            try
            {
                // Both calls must come before the first window is created, because
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // A false result means the folder dialog was cancelled; returning here still runs
                // the finally block, so the mutex is released.
                if(!AppStart()) { return; }
                Application.Run(new FormMain());
                AppEnd();
            }
            finally 
            {
                mutex.ReleaseMutex();
                mutex.Close(); 
            }
        }
        /// <summary>
        /// アプリケーションの起動時処理
        /// </summary>
        /// <returns>起動処理を継続する場合はtrue。キャンセルされた場合はfalse</returns>
        static bool AppStart()
        {
            bool isChangeDataDir = false;

            /// システム共通設定 設定ファイルを開く
            SysSettings sysSetting = new SysSettings();

            /// データ保存フォルダ設定を読み込む
            string dataDir = sysSetting.LoadDataDir();
            // An empty string means no data folder has been saved yet, which is the first-run
            // case.
            if (dataDir == "")
            {
                /// データ保存フォルダ設定がない場合は起動処理を中断し、データフォルダ選択画面を表示する
                FormDataDirSelect dataDirSelect = new FormDataDirSelect();
                dataDirSelect.ShowDialog();
                if (dataDirSelect.DialogResult == DialogResult.Cancel)
                {
                    /// キャンセルした場合は起動処理を中止する
                    dataDirSelect.Dispose();
                    return false;
                }
                dataDir = dataDirSelect.DataDir;
                isChangeDataDir = true;
                dataDirSelect.Dispose();

                /// データフォルダをシステム共通他フォルダに保存
                sysSetting.SaveDataDir(dataDir);

                /// データディレクトリにファイル「_LastUpdate.txt」を作成する
                IO.LastUpdateIO.FileWriter lastUpdate = new IO.LastUpdateIO.FileWriter(dataDir);
                lastUpdate.Create();
            }

            /// システムオブジェクト「Sys」と各変数を初期化
            Sys.Instance.Init(dataDir);

            /// データフォルダにファイル「_VersionText.txt」を作成する
            IO.VersionTextIO.FileWriter versionText = new IO.VersionTextIO.FileWriter(dataDir);
            versionText.Create();

            /// 「起動」を履歴に追加する
            Sys.Instance.LogList.Add(LogType.Info ,LogLevel.Info, "アプリケーション起動。（Ver" + Sys.Instance.VersionText + "）", "");

            /// データフォルダ設定を変更した場合は履歴に追加する
            if(isChangeDataDir) { Sys.Instance.LogList.Add(LogType.Info, LogLevel.Info, $"データフォルダを「{dataDir}」に設定しました。", ""); }

            return true;
        }
        /// <summary>
        /// アプリケーションの終了時処理
        /// </summary>
        static void AppEnd()
        {
        }
    }
}
