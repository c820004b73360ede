/*
 * Splits a mail body on '#' followed by CRLF and parses each section after the first into a
 * TmPart. It returns null if any of those sections fails to parse.
 */
using System;
using System.Collections.Generic;

namespace DML2.IO.DataMailIO {
    public class TmParts {
        public static TmPart[] Create( string body ) {
            string[] sections = body.Split( new[] { "#\r\n" }, StringSplitOptions.RemoveEmptyEntries );

            var buf = new List<TmPart>();
            // 0番目には親の計量器の情報が入っている
            for ( int i = 1; i < sections.Length; i++ ) {
                string section = sections[i];
                // $で囲まれている情報は読みに行かない
                if ( section.StartsWith( "$" ) ) {
                    // Stopping here also skips every section that follows.
                    break;
                }

                TmPart newItem = TmPart.Create( section );
                if ( newItem == null ) {
                    return null;
                }
                buf.Add( newItem );
            }

            return buf.ToArray();
        }
    }
}
