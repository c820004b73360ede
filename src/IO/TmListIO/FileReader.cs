/*
 * Loads TmItem records from the model's XML list file. Read opens the file through FileStreamEx
 * with read sharing, loads it, and turns each TmItem element under the TmList root into a
 * Model.TmItem. A missing file, a load error or a missing root leaves ReadedItems as it was, which
 * on a first call is the empty array from the constructor.
 */
using DML2.Enums;
using System.IO;
using System.Text;
using System.Xml;

namespace DML2.IO.TmListIO {
    public class FileReader {
        const string ROOT_NAME = "TmList";
        const string ITEM_NAME = "TmItem";
        const string SERIALNUM = "SerialNum";
        const string BLOCK = "Block";
        const string TXT_NAME = "Name";
        const string INTERVAL = "Interval";
        const string BATTVALUE = "BattValue";
        const string BATTLOWFLAG = "BattLowFlag";
        const string RS485ERRFLAG = "Rs485ErrFlag";
        const string LASTUPDATE = "LastUpdate";
        const string DM_ID = "DmID";
        const string TM_NUM = "TmNum";

        private readonly XmlDocument doc;
        private readonly XmlReadUtil util;
        private readonly Model.TmList model;

        private readonly string fileName;
        public Model.TmItem[] ReadedItems { get; private set; }

        public FileReader( Model.TmList model ) {
            this.doc = new XmlDocument();
            this.util = new XmlReadUtil();
            this.model = model;
            this.fileName = model.FileName;
            this.ReadedItems = new Model.TmItem[0];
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

                // Every exception from opening or parsing is caught and ends Read quietly; the
                // finally block closes both streams first.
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


            var newItems = new System.Collections.Generic.List<Model.TmItem>();
            XmlNodeList itemNodes = root.SelectNodes( ITEM_NAME );
            // ReadTmItem returns null for an element that lacks SerialNum or a usable Block, and
            // that null is added to the array unchanged.
            foreach ( XmlNode itemNode in itemNodes ) {
                newItems.Add( this.ReadTmItem( itemNode ) );
            }
            this.ReadedItems = newItems.ToArray();
        }

        /// <summary>
        /// SerialNum and Block are required because the TmItem constructor takes both. The Block
        /// text must pass TmBlockExt.IsDefined before GetEnum converts it.
        /// </summary>
        private Model.TmItem ReadTmItem( XmlNode parent ) {
            string serialNum = this.util.GetText( parent, SERIALNUM );
            if ( serialNum == null ) {
                return null;
            }

            TmBlock block;
            string blockStr = this.util.GetText( parent, BLOCK );
            if ( blockStr == null ) {
                return null;
            }
            if ( !TmBlockExt.IsDefined( blockStr ) ) {
                return null;
            }
            block = TmBlockExt.GetEnum( blockStr );

            var buf = new Model.TmItem( serialNum, block );
            // The remaining fields default to what the new TmItem already holds, so an absent or
            // unparsable element keeps that value. The DmID and TmNum elements fill ConnectDmID
            // and ConnectTmNum.
            buf.Name = this.util.GetText( parent, TXT_NAME, buf.Name );
            buf.Interval = this.util.GetInt( parent, INTERVAL, buf.Interval );
            buf.LastUpdate = this.util.GetDateTime( parent, LASTUPDATE, buf.LastUpdate );
            buf.ConnectDmID = this.util.GetText( parent, DM_ID, buf.ConnectDmID );
            buf.ConnectTmNum = this.util.GetInt( parent, TM_NUM, buf.ConnectTmNum );
            // The battery and RS-485 flags are applied through setter methods rather than through
            // properties.
            buf.SetBattValue( this.util.GetInt( parent, BATTVALUE, buf.BattValue ) );
            buf.SetBattLowFlag( this.util.GetBool( parent, BATTLOWFLAG, buf.BattLowFlag ) );
            buf.SetRs485ErrFlag( this.util.GetBool( parent, RS485ERRFLAG, buf.Rs485ErrFlag ) );

            return buf;
        }

    }
}
