/*
 * Writes a single timestamp to last_update.ini in the given directory. Create writes a fixed
 * initial stamp followed by CRLF. Update writes the current local time as yyyy/MM/dd HH:mm with no
 * line ending. Both truncate the file and hold it exclusively while writing, and any failure is
 * ignored.
 */
using System;
using System.Text;
using System.IO;

namespace DML2.IO.LastUpdateIO
{
    public class FileWriter
    {
        private readonly string dir;
        private readonly string filename = "last_update.ini";

        /// <summary>
        /// Rebuilt from dir on every access.
        /// </summary>
        public string FilePath { get{ return Path.Combine(dir, filename); } }

        public FileWriter(string dir)
        {
            this.dir = dir;
        }

        public void Create()
        {
            WriteToFile("1899/12/30 00:00\r\n");
        }
        
        public void Update()
        {
            WriteToFile(DateTime.Now.ToString("yyyy/MM/dd HH:mm"));
        }

        private void WriteToFile(string buf)
        {
            FileStreamEx exFs = null;
            StreamWriter exSw = null;
            try{
                exFs = new FileStreamEx(FilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                // This file and version.txt use Shift-JIS, while the other files are UTF-8 without
                // a BOM.
                exSw = new StreamWriter(exFs.FileStream, Encoding.GetEncoding("shift-jis"));

                exSw.Write(buf);
            }catch{
                // The failure is not reported; the finally block still closes whatever was opened.
                return;
            }finally{
                if(exSw != null){ exSw.Close(); }
                if(exFs != null){ exFs.Close(); }
            }
        }
    }
}
