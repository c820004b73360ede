using DML2.Enums;
using DML2.Model;
using System;
using System.Collections.Generic;

namespace DML2.IO.DataMailIO {
    public class TmPart {
        public int? BattValue { get; private set; }
        public int TmNum { get; private set; }
        public TmBlock Block { get; private set; }
        public string SerialNum { get; private set; }
        public DateTime FirstTime { get; private set; }
        public DateTime LastTime { get; private set; }
        public int? Interval { get; private set; }
        public int ChNum { get; private set; }
        /// <summary>
        /// 中継器から測定値が読めなかった場合。DML2未対応
        /// </summary>
        public bool IsError { get; private set; }
        public int CommandNum { get; private set; }
        public int ErrorNum { get; private set; }

        public CsvLine[] CsvLines { get; private set; }

        /// <summary>
        /// Returns null when the unit number, either header time, the interval or the channel count
        /// fails to parse. A battery value or serial number that does not parse is tolerated.
        /// </summary>
        public static TmPart Create( string section ) {
            var csvLines = new List<CsvLine>();
            var buf = new TmPart();

            string[] lines = section.Split( new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
            for ( int lineno = 0; lineno < lines.Length; lineno++ ) {
                var str = lines[lineno];

                // The error line can appear at any position. Fields parsed from earlier lines are
                // kept, and CsvLines stays null because this return skips the final assignment.
                if ( str.StartsWith( "ERR=" ) ) {
                    if ( !ParseError( buf, str ) ) {
                        return null;
                    }
                    return buf;
                }

                if ( lineno == 0 ) {
                    if ( !ParseTmNum( buf, str ) ) {
                        return null;
                    }
                }
                else if ( lineno == 1 ) {
                    ParseBattValue( buf, str );
                }
                else if ( lineno == 2 ) {
                    ParseSerialNum( buf, str );
                }
                else if ( lineno == 3 ) {
                    if ( !ParseFirstTime( buf, str ) ) {
                        return null;
                    }
                    if ( !ParseLastTime( buf, str ) ) {
                        return null;
                    }
                    if ( !ParseInterval( buf, str ) ) {
                        return null;
                    }
                    if ( !ParseChNum( buf, str ) ) {
                        return null;
                    }
                }
                else {
                    // A row whose timestamp fails to parse is dropped without failing the section.
                    CsvLine line = ParseDataLine( buf.LastTime, str );
                    if ( line != null ) {
                        csvLines.Add( line );
                    }
                }
            }
            buf.CsvLines = csvLines.ToArray();

            return buf;
        }

        /// <summary>
        /// Reads three two-digit fields after "ERR=": characters 4-5 are the unit number, 6-7 the
        /// command number and 8-9 the error number. The line must be at least ten characters long,
        /// because Substring throws on a shorter one.
        /// </summary>
        private static bool ParseError( TmPart newItem, string line ) {
            int tmnum;
            if ( !int.TryParse( line.Substring( 4, 2 ), out tmnum ) ) {
                return false;
            }
            int cmdnum;
            if ( !int.TryParse( line.Substring( 6, 2 ), out cmdnum ) ) {
                return false;
            }
            int errnum;
            if ( !int.TryParse( line.Substring( 8, 2 ), out errnum ) ) {
                return false;
            }
            newItem.IsError = true;
            newItem.TmNum = tmnum;
            newItem.CommandNum = cmdnum;
            newItem.ErrorNum = errnum;
            return true;
        }

        private static bool ParseTmNum( TmPart newItem, string line ) {
            // 数字, A, Bからなる文字列
            // →tmNum, blockに分解する
            // 最後の文字が数字ならブロックはないと判断する
            // 最後の文字が数字でなければ最後の文字をブロックとし、
            // それより前の文字列を数字に変換する。

            string tmNumStr;
            string blockStr;
            // Examples: "12A" gives 12 and block A, "12" gives 12 with no block, and "12C" gives
            // 12 with TmBlock.None. "A" leaves an empty number string, which fails to parse.
            if ( char.IsDigit( line, line.Length - 1 ) ) {
                tmNumStr = line;
                blockStr = "";
            }
            else {
                tmNumStr = line.Substring( 0, line.Length - 1 );
                blockStr = line.Substring( line.Length - 1, 1 );
            }

            int tmNum;
            if ( !int.TryParse( tmNumStr, out tmNum ) ) {
                return false;
            }
            newItem.TmNum = tmNum;

            switch ( blockStr ) {
                case "A":
                    newItem.Block = TmBlock.A;
                    break;
                case "B":
                    newItem.Block = TmBlock.B;
                    break;
                default:
                    newItem.Block = TmBlock.None;
                    break;
            }

            return true;// tmNumの分解は成功している
        }

        private static void ParseBattValue( TmPart newItem, string line ) {
            double battValue;
            if ( !double.TryParse( line, out battValue ) ) {
                return;
            }
            // Scaled by ten and truncated, so "3.6" becomes 36.
            newItem.BattValue = ( int )( battValue * 10 );
        }

        private static void ParseSerialNum( TmPart newItem, string line ) {
            newItem.SerialNum = line;
        }

        /// <summary>
        /// Header layout by character: 0-9 is the first time and 10-19 the last time, each as
        /// yyMMddHHmm; 20-22 are the interval digits, 23 is the interval unit and 41-42 the channel
        /// count. A header shorter than 43 characters makes one of these Substring calls throw.
        /// </summary>
        private static bool ParseFirstTime( TmPart newItem, string line ) {
            // An all-zero field, in either time, is accepted and set to the fixed DateTime built
            // below instead of failing the parse.
            if ( line.Substring( 0, 10 ) == "0000000000" ) {
                newItem.FirstTime = new DateTime( 2000, 1, 1, 0, 0, 0 );
                return true;
            }
            string year = line.Substring( 0, 2 );
            string month = line.Substring( 2, 2 );
            string day = line.Substring( 4, 2 );
            string hour = line.Substring( 6, 2 );
            string minute = line.Substring( 8, 2 );

            DateTime time;
            if ( !DateTime.TryParse(
                $"20{year}/{month}/{day} {hour}:{minute}"
                , out time
                ) ) {
                return false;
            }
            newItem.FirstTime = time;
            return true;
        }

        private static bool ParseLastTime( TmPart newItem, string line ) {
            if ( line.Substring( 10, 10 ) == "0000000000" ) {
                newItem.LastTime = new DateTime( 2000, 1, 1, 0, 0, 0 );
                return true;
            }
            string year = line.Substring( 10, 2 );
            string month = line.Substring( 12, 2 );
            string day = line.Substring( 14, 2 );
            string hour = line.Substring( 16, 2 );
            string minute = line.Substring( 18, 2 );

            DateTime time;
            if ( !DateTime.TryParse(
                $"20{year}/{month}/{day} {hour}:{minute}"
                , out time
                ) ) {
                return false;
            }
            newItem.LastTime = time;
            return true;
        }

        private static bool ParseInterval( TmPart newItem, string line ) {
            // "M" keeps the value as minutes, and any other unit letter is taken as hours, so
            // "001H" gives 60.
            string intervalStr = line.Substring( 20, 3 );
            string unit = line.Substring( 23, 1 );

            int time;
            if ( !int.TryParse( intervalStr, out time ) ) {
                return false;
            }

            if ( unit == "M" ) {
                newItem.Interval = time;
            }
            else {
                newItem.Interval = time * 60;
            }
            return true;
        }

        private static bool ParseChNum( TmPart newItem, string line ) {
            int chNum;
            if ( !int.TryParse( line.Substring( 41, 2 ), out chNum ) ) {
                return false;
            }

            newItem.ChNum = chNum;
            return true;
        }

        /// <summary>
        /// Rows carry only MMddHHmm, so the year is taken from last.
        /// </summary>
        private static CsvLine ParseDataLine( DateTime last, string line ) {
            string month = line.Substring( 0, 2 );
            string day = line.Substring( 2, 2 );
            string hour = line.Substring( 4, 2 );
            string minute = line.Substring( 6, 2 );

            DateTime time;
            if ( !DateTime.TryParse(
                $"{last.Year}/{month}/{day} {hour}:{minute}"
                , out time
                ) ) {
                return null;
            }
            // 年またぎだったら時間を丸める
            if ( time > last ) {
                // Example: when last falls in January, a December row first parses into the same
                // year, lands after last, and is moved back one year.
                time = time.AddYears( -1 );
            }

            var values = new List<CsvValue>();
            // A value slot that does not parse stays empty, so later values keep their channel
            // position; a last slot shorter than six characters is not read.
            for ( int i = 8; i + 6 <= line.Length; i += 6 ) {
                int value;
                if ( int.TryParse( line.Substring( i, 6 ), out value ) ) {
                    values.Add( new CsvValueNama( value ) );
                }
                else {
                    values.Add( new CsvValueEmpty() );
                }
            }

            // Values are kept in slot order, one per six-character slot after the eight-character
            // timestamp.
            return new CsvLine( time, values.ToArray() );
        }
    }
}
