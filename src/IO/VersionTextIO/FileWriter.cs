/*
 * Writes Sys.Instance.VersionText as one line to version.txt in the given directory, encoded as
 * Shift-JIS and replacing any existing file.
 */
using System.IO;
using System.Text;

namespace DML2.IO.VersionTextIO {
    public class FileWriter {
        private readonly string dir;
        private readonly string filename = "version.txt";

        public FileWriter( string dir ) {
            this.dir = dir;
        }

        public string FilePath {
            get {
                return Path.Combine( this.dir, this.filename );
            }
        }

        public void Create() {
            FileStreamEx fs = null;
            StreamWriter sw = null;
            try {
                fs = new FileStreamEx( this.FilePath, FileMode.Create, FileAccess.Write, FileShare.None );
                sw = new StreamWriter( fs.FileStream, Encoding.GetEncoding( "shift-jis" ) );
                sw.WriteLine( Sys.Instance.VersionText );
            }
            catch {
                return;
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
    }
}
