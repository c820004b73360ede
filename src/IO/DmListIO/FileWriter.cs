/*
 * Saves every item of the model as a DmItem element under a DmList root. It then writes the
 * document to the model's file as UTF-8 without a byte order mark. The element names match the
 * ones DmListIO.FileReader looks up, so the fields read back by the same names.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DML2.IO.DmListIO {
    public class FileWriter {
        const string ROOT_NAME = "DmList";
        const string ITEM_NAME = "DmItem";
        const string SERIALNUM = "SerialNum";
        const string MAILADDRESS = "MailAddress";
        const string DEVICENAME = "DeviceName";
        const string TXT_NAME = "Name";
        const string INTERVAL = "Interval";
        const string BASEHOUR = "BaseHour";
        const string BATTVALUE = "BattValue";
        const string BATTLOWFLAG = "BattLowFlag";
        const string LASTUPDATE = "LastUpdate";

        private readonly XmlDocument doc;
        private readonly XmlWriteUtil util;
        private readonly Model.DmList model;

        private readonly string fileName;

        public FileWriter( Model.DmList model ) {
            this.doc = new XmlDocument();
            this.util = new XmlWriteUtil( this.doc );
            this.model = model;
            this.fileName = model.FileName;
        }

        /// <summary>
        /// Call Write once per instance. The XmlDocument is a field, and a second call would append
        /// a second root element, which XmlDocument rejects.
        /// </summary>
        public void Write() {
            XmlElement root = this.util.AddRoot( ROOT_NAME );
            // The whole document is built in memory before the file is opened, so the file is
            // truncated only once the XML is ready.
            foreach ( var item in this.model.GetEnum() ) {
                XmlElement parent = this.util.AddElement( root, ITEM_NAME );
                this.WriteDmItem( parent, item );
            }


            FileStreamEx fs = null;
            StreamWriter sw = null;
            try {
                // FileMode.Create truncates an existing file, and FileShare.None keeps readers out
                // until Close. Errors are passed on to the caller, so a failed save is not silent.
                fs = new FileStreamEx( this.fileName, FileMode.Create, FileAccess.Write, FileShare.None );
                sw = new StreamWriter( fs.FileStream, new UTF8Encoding( false ) );

                this.doc.Save( sw );
            }
            catch {
                throw;
            }
            finally {
                if ( sw != null ) {
                    sw.Close();
                }
                if ( fs != null ) {
                    fs.Close();
                }
            }
        }

        private void WriteDmItem( XmlElement parent, Model.DmItem item ) {
            this.util.AddValue( parent, SERIALNUM, item.SerialNum );
            this.util.AddValue( parent, MAILADDRESS, item.MailAddress );
            this.util.AddValue( parent, DEVICENAME, item.DeviceName );
            this.util.AddValue( parent, TXT_NAME, item.Name );
            this.util.AddValue( parent, INTERVAL, item.Interval );
            this.util.AddValue( parent, BASEHOUR, item.BaseHour );
            this.util.AddValue( parent, BATTVALUE, item.BattValue );
            // Booleans and DateTimes are written with ToString, so LastUpdate uses the current
            // culture's format, which is also the format the reader's DateTime.TryParse expects.
            this.util.AddValue( parent, BATTLOWFLAG, item.BattLowFlag );
            this.util.AddValue( parent, LASTUPDATE, item.LastUpdate );
        }
    }
}
