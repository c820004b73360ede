/*
 * Saves every item of the model as a TmItem element under a TmList root. It writes the result to
 * the model's file as UTF-8 without a byte order mark, using the element names that
 * TmListIO.FileReader reads back.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DML2.IO.TmListIO {
    public class FileWriter {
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
        private readonly XmlWriteUtil util;
        private readonly Model.TmList model;

        private readonly string fileName;

        public FileWriter( Model.TmList model ) {
            this.doc = new XmlDocument();
            this.util = new XmlWriteUtil( this.doc );
            this.model = model;
            this.fileName = model.FileName;
        }

        /// <summary>
        /// Call Write once per instance. The document is a field, and a second call would try to
        /// append a second root, which XmlDocument rejects.
        /// </summary>
        public void Write() {
            XmlElement root = this.util.AddRoot( ROOT_NAME );
            // The XML is built fully before the file is opened with FileMode.Create, so a failure
            // while building leaves the existing file untouched.
            foreach ( var item in this.model.GetEnum() ) {
                XmlElement parent = this.util.AddElement( root, ITEM_NAME );
                this.WriteTmItem( parent, item );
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

        private void WriteTmItem( XmlElement parent, Model.TmItem item ) {
            this.util.AddValue( parent, SERIALNUM, item.SerialNum );
            // Block is written by name through ToString. The reader accepts it back only when
            // TmBlockExt.IsDefined accepts that text.
            this.util.AddValue( parent, BLOCK, item.Block.ToString() );
            this.util.AddValue( parent, TXT_NAME, item.Name );
            this.util.AddValue( parent, INTERVAL, item.Interval );
            this.util.AddValue( parent, BATTVALUE, item.BattValue );
            this.util.AddValue( parent, BATTLOWFLAG, item.BattLowFlag );
            this.util.AddValue( parent, RS485ERRFLAG, item.Rs485ErrFlag );
            this.util.AddValue( parent, LASTUPDATE, item.LastUpdate );
            this.util.AddValue( parent, DM_ID, item.ConnectDmID );
            // ConnectTmNum is turned into text here. The reader parses it with GetInt and falls
            // back to the TmItem default when it does not parse.
            this.util.AddValue( parent, TM_NUM, item.ConnectTmNum.ToString() );
        }
    }
}
