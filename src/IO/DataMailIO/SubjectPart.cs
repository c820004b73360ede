/*
 * Parses a space-separated subject made of IDCDATA, a two-digit-year date, a time and an index
 * number. It returns null when there are fewer than four tokens, the first token is not IDCDATA,
 * or the date-time or the index fails to parse.
 */
using System;

namespace DML2.IO.DataMailIO {
    public class SubjectPart {
        public DateTime CreateTime { get; private set; }
        public int Index { get; private set; }

        public static SubjectPart Create( string subj ) {
            var buf = new SubjectPart();

            string[] parts = subj.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
            if ( parts.Length < 4 ) {
                return null;
            }
            if ( parts[0] != "IDCDATA" ) {
                return null;
            }
            DateTime createTime;
            // The "20" prefix turns the two-digit year into a four-digit one before parsing.
            if ( !DateTime.TryParse( "20" + parts[1] + " " + parts[2], out createTime ) ) {
                return null;
            }
            buf.CreateTime = createTime;
            int index;
            if ( !int.TryParse( parts[3], out index ) ) {
                return null;
            }
            buf.Index = index;

            return buf;
        }
    }
}
