/*
 * Keeps the application's shared state in one singleton, reached through Sys.Instance. Every model
 * property stays null until Init is given the data folder. Init then creates the configuration,
 * the log, the two lists, the two mail buffers backed by MailFail.xml and MailOther.xml, and the
 * mail account, all rooted in that folder.
 */
using DML2.AppSettings;

using System.Reflection;
using System.Diagnostics;

using DML2.Enums;
using System.IO;
using System.Xml.Serialization;
using DML2.IO.LastUpdateIO;

namespace DML2
{
    public class Sys
    {
        private static readonly Sys onlyOne = new Sys();
        private Sys() { }
        public static Sys Instance
        {
            get { return onlyOne; }
        }

        public string VersionText
        {
            get
            {
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // Reads the executable's file version on every access; the minor part is padded to
                // two digits, so version 2.5 reads as "2.05".
                return $"{ver.FileMajorPart}.{ver.FileMinorPart:00}";
            }
        }

        public string DataDir { get; private set; } = null;
        public Model.Config Config { get; private set; } = null;
        public Model.DmList DmList { get; private set; } = null;
        public Model.TmList TmList { get; private set; } = null;
        public Model.MailBuf MailBufFail { get; private set; } = null;
        public Model.MailBuf MailBufOther { get; private set; } = null;
        public Model.MailAccount MailAccount { get; private set; } = null;
        public Model.LogList LogList { get; private set; } = null;

        public void Init(string dataDir)
        {
            DataDir         = dataDir;
            Config          = new Model.Config(dataDir);
            LogList         = new Model.LogList(dataDir);
            // These two receive the singleton itself rather than the folder path.
            DmList          = new Model.DmList(Instance);
            TmList          = new Model.TmList(Instance);
            MailBufFail     = new Model.MailBuf(MailBufType.Fail , "", Path.Combine(dataDir, "MailFail.xml"));
            MailBufOther    = new Model.MailBuf(MailBufType.Other, "", Path.Combine(dataDir, "MailOther.xml"));
            MailAccount     = new Model.MailAccount(dataDir);
        }
    }
}
