/*
 * Opens a FileStream, retrying while the file is briefly unavailable. The constructor retries on a
 * plain IOException, pausing one second each time, and gives up after six attempts. The listed
 * IOException subclasses, and every other exception, are rethrown on the first failure.
 */
using System;
using System.IO;
using System.Threading;

namespace DML2.IO {
    public class FileStreamEx {
        public FileStreamEx( string path, FileMode mode, FileAccess access, FileShare share ) {
            int retryCount = 0;

            bool keepTrying = true;
            while ( keepTrying ) {
                try {
                    this.fs = new FileStream( path, mode, access, share );
                }
                catch ( DirectoryNotFoundException ) {
                    throw;
                }
                catch ( DriveNotFoundException ) {
                    throw;
                }
                catch ( EndOfStreamException ) {
                    throw;
                }
                catch ( FileLoadException ) {
                    throw;
                }
                catch ( PathTooLongException ) {
                    throw;
                }
                catch ( FileNotFoundException ) {
                    throw;
                }
                catch ( IOException ) {
                    // retryCount is checked before it is incremented: failures one to five sleep
                    // and retry, and the sixth failure is rethrown.
                    if ( retryCount++ >= 5 ) {
                        throw;
                    }
                    Thread.Sleep( 1000 );
                    continue;
                }
                catch ( Exception ) {
                    throw;
                }
                keepTrying = false;
            }
        }

        private FileStream fs;
        public FileStream FileStream => this.fs;

        /// <summary>
        /// Closes the stream once and clears the field, so a repeated Close does nothing and
        /// FileStream returns null afterward.
        /// </summary>
        public void Close() {
            if ( this.fs != null ) {
                this.fs.Close();
                this.fs = null;
            }
        }
    }
}
