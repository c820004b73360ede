/*
 * Loads DmItem records from the model's XML list file. Read opens the file through FileStreamEx
 * with read sharing, loads it into an XmlDocument, then maps each DmItem element under the DmList
 * root to a Model.DmItem. A missing file, a load failure or a missing root leaves ReadedItems
 * unchanged: the empty array from the constructor, or the result of an earlier Read.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DML2.IO.DmListIO {
    public class FileReader {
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
        private readonly XmlReadUtil util;
        private readonly Model.DmList model;

        private readonly string fileName;
        public Model.DmItem[] ReadedItems { get; private set; }

        public FileReader( Model.DmList model ) {
            this.doc = new XmlDocument();
            this.util = new XmlReadUtil();
            this.model = model;
            this.fileName = model.FileName;
            this.ReadedItems = new Model.DmItem[0];
        }

        public void Read() {
            if ( !File.Exists( this.fileName ) ) {
                return;
            }

            FileStreamEx fs = null;
            StreamReader sr = null;
            try {
                fs = new FileStreamEx( this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read );
                sr = new StreamReader( fs.FileStream, new UTF8Encoding( false ) );

                // Any error while opening or parsing is caught and Read returns without changing
                // ReadedItems; the finally block still closes both streams.
                this.doc.Load( sr );
            }
            catch {
                return;
            }
            finally {
                if ( sr != null ) {
                    sr.Close();
                }
                if ( fs != null ) {
                    fs.Close();
                }
            }


            XmlNode root = this.doc.SelectSingleNode( ROOT_NAME );
            if ( root == null ) {
                return;
            }


            var newItems = new System.Collections.Generic.List<Model.DmItem>();
            XmlNodeList itemNodes = root.SelectNodes( ITEM_NAME );
            // An element without SerialNum makes ReadDmItem return null, and that null is added to
            // the array as it is.
            foreach ( XmlNode itemNode in itemNodes ) {
                newItems.Add( this.ReadDmItem( itemNode ) );
            }
            this.ReadedItems = newItems.ToArray();
        }

        /// <summary>
        /// Every other field starts from the value the new DmItem already holds, so a missing
        /// element, or text that fails to parse, leaves that value in place.
        /// </summary>
        private Model.DmItem ReadDmItem( XmlNode parent ) {
            string serialNum = this.util.GetText( parent, SERIALNUM );
            if ( serialNum == null ) {
                return null;
            }

            var buf = new Model.DmItem( serialNum );
            buf.MailAddress = this.util.GetText( parent, MAILADDRESS, buf.MailAddress );
            buf.DeviceName = this.util.GetText( parent, DEVICENAME, buf.DeviceName );
            buf.Name = this.util.GetText( parent, TXT_NAME, buf.Name );
            buf.Interval = this.util.GetInt( parent, INTERVAL, buf.Interval );
            buf.BaseHour = this.util.GetInt( parent, BASEHOUR, buf.BaseHour );
            buf.LastUpdate = this.util.GetDateTime( parent, LASTUPDATE, buf.LastUpdate );
            // The battery fields are set through SetBattValue and SetBattLowFlag rather than
            // through property setters.
            buf.SetBattValue( this.util.GetInt( parent, BATTVALUE, buf.BattValue ) );
            buf.SetBattLowFlag( this.util.GetBool( parent, BATTLOWFLAG, buf.BattLowFlag ) );

            return buf;
        }

    }
}
