/*
 * Parses a mail body into a battery value, serial number, interval and base hour, plus the sender
 * address. Create reads only the text before the first '#', splits it into non-blank CRLF lines
 * and passes fixed line positions to the private Parse helpers. Each helper leaves its property
 * unset when its text does not parse.
 */
using System;

namespace DML2.IO.DataMailIO {
    public class DmPart {
        public string SerialNum { get; private set; }
        public int? BattValue { get; private set; }
        public int? Interval { get; private set; }
        public int? BaseHour { get; private set; }
        public string FromAddress { get; private set; }

        public static DmPart Create( string body, string fromAddress ) {
            var buf = new DmPart();

            string[] sections = body.Split( new[] { "#" }, StringSplitOptions.RemoveEmptyEntries );
            if ( sections.Length < 1 ) {
                return null;
            }
            // RemoveEmptyEntries drops blank lines, so the positions below count only non-empty
            // lines; with fewer than three of them, Create returns null.
            string[] lines = sections[0].Split( new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
            if ( lines.Length < 3 ) {
                return null;
            }

            // lines[0] is not read. A fourth line holds both the interval and the base hour:
            // "010M07" gives Interval 10 and BaseHour 7.
            ParseBattValue( buf, lines[1] );
            ParseSerialNum( buf, lines[2] );
            if ( lines.Length >= 4 ) {
                ParseInterval( buf, lines[3] );
                ParseBaseHour( buf, lines[3] );
            }
            buf.FromAddress = fromAddress;

            return buf;
        }

        private static void ParseBattValue( DmPart newItem, string line ) {
            double buf;
            if ( !double.TryParse( line, out buf ) ) {
                return;
            }
            // Scaled by ten and truncated toward zero, so "3.6" becomes 36.
            newItem.BattValue = ( int )( buf * 10 );
        }

        private static void ParseSerialNum( DmPart newItem, string line ) {
            newItem.SerialNum = line;
        }

        private static void ParseInterval( DmPart newItem, string line ) {
            if ( line == "" ) {
                return;
            }
            if ( line.Length < 4 ) {
                return;
            }
            // Three digits, then a unit letter. "M" keeps the value as minutes and any other
            // letter is taken as hours, so "002H" gives 120.
            string intervalStr = line.Substring( 0, 3 );
            string unit = line.Substring( 3, 1 );

            int time;
            if ( !int.TryParse( intervalStr, out time ) ) {
                return;
            }

            if ( unit == "M" ) {
                newItem.Interval = time;
            }
            else {
                newItem.Interval = time * 60;
            }
        }

        private static void ParseBaseHour( DmPart newItem, string line ) {
            if ( line == "" ) {
                return;
            }
            if ( line.Length < 6 ) {
                return;
            }

            int time;
            if ( !int.TryParse( line.Substring( 4, 2 ), out time ) ) {
                return;
            }

            newItem.BaseHour = time;
        }
    }
}
