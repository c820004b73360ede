/*
 * Reads typed values from the child elements of a given XML node. Every lookup goes through
 * GetText, which runs name as an XPath expression relative to the parent and returns the first
 * match's InnerText, or null if nothing matches. Each typed overload then parses that text and
 * returns its defaultValue on null or on a failed parse. The indexed overloads pick the element
 * whose index attribute equals the given number, which matches what XmlWriteUtil writes.
 */
using DML2.Enums;
using System;
using System.Xml;

namespace DML2.IO {
    // 指定ノード配下のテキスト型データを取得する
    /// <summary>
    /// Reads XML values by child element name, falling back to a default when the node is
    /// missing or its text does not parse.
    /// </summary>
    public class XmlReadUtil {
        /// <summary>
        /// SelectSingleNode returns only the first match, so when a child element is duplicated,
        /// the later ones are ignored.
        /// </summary>
        public XmlNode GetNode( XmlNode parent, string name ) {
            return parent.SelectSingleNode( name );
        }

        public XmlNode GetNode( XmlNode parent, int index, string name ) {
            // Builds an XPath such as Item[@index='3'], which matches an element written by
            // XmlWriteUtil's indexed AddElement or AddValue with index 3.
            return parent.SelectSingleNode( String.Format( "{0}[@index='{1}']", name, index ) );
        }

        #region 親ノード持ち GetText
        public string GetText( XmlNode parent, string name ) {
            XmlNode node = parent.SelectSingleNode( name );
            if ( node == null ) {
                return null;
            }
            // InnerText joins the text of all descendants, and an empty element gives an empty
            // string, not null.
            return node.InnerText;
        }

        public string GetText( XmlNode parent, int index, string name ) {
            return this.GetText( parent, String.Format( "{0}[@index='{1}']", name, index ) );
        }

        /// <summary>
        /// Only a missing node gives the default. An empty element returns an empty string.
        /// </summary>
        public string GetText( XmlNode parent, string name, string defaultValue ) {
            string retVal = this.GetText( parent, name );
            if ( retVal == null ) {
                return defaultValue;
            }
            return retVal;
        }

        /// <summary>
        /// Example: &lt;Interval&gt;15&lt;/Interval&gt; gives 15. An empty element, or text such as
        /// 15m, fails TryParse and gives defaultValue.
        /// </summary>
        public int GetInt( XmlNode parent, string name, int defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            int buf;
            if ( !int.TryParse( txt, out buf ) ) {
                return defaultValue;
            }

            return buf;
        }

        /// <summary>
        /// Works like the int version but allows a null default. An empty element, which
        /// XmlWriteUtil writes for a null value, therefore reads back as that default.
        /// </summary>
        public int? GetInt( XmlNode parent, string name, int? defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            int buf;
            if ( !int.TryParse( txt, out buf ) ) {
                return defaultValue;
            }

            return buf;
        }

        /// <summary>
        /// bool.TryParse accepts True or False in any letter case, which covers what bool.ToString
        /// writes in XmlWriteUtil.
        /// </summary>
        public bool GetBool( XmlNode parent, string name, bool defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            bool buf;
            if ( !bool.TryParse( txt, out buf ) ) {
                return defaultValue;
            }

            return buf;
        }

        /// <summary>
        /// DateTime.TryParse reads the text using the current culture's formats, the same culture
        /// that XmlWriteUtil's ToString writes with.
        /// </summary>
        public DateTime GetDateTime( XmlNode parent, string name, DateTime defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            DateTime buf;
            if ( !DateTime.TryParse( txt, out buf ) ) {
                return defaultValue;
            }

            return buf;
        }

        public DateTime? GetDateTime( XmlNode parent, string name, DateTime? defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            DateTime buf;
            if ( !DateTime.TryParse( txt, out buf ) ) {
                return defaultValue;
            }

            return buf;
        }

        public DateTimeOffset GetDateTimeOffset( XmlNode parent, string name, DateTimeOffset defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            DateTimeOffset buf;
            if ( !DateTimeOffset.TryParse( txt, out buf ) ) {
                return defaultValue;
            }

            return buf;
        }

        /// <summary>
        /// EnumUtil.IsDefined must accept the text before EnumUtil.GetEnum converts it; otherwise
        /// defaultValue is returned.
        /// </summary>
        public T GetEnum<T>( XmlNode parent, string name, T defaultValue ) {
            string txt = this.GetText( parent, name );
            if ( txt == null ) {
                return defaultValue;
            }

            if ( !EnumUtil.IsDefined<T>( txt ) ) {
                return defaultValue;
            }

            return EnumUtil.GetEnum<T>( txt );
        }

        /// <summary>
        /// The indexed overloads below only build the index XPath and delegate to the named
        /// versions, so they follow the same fallback rules.
        /// </summary>
        public string GetText( XmlNode parent, int index, string name, string defaultValue ) {
            return this.GetText( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }

        public int GetInt( XmlNode parent, int index, string name, int defaultValue ) {
            return this.GetInt( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }

        public bool GetBool( XmlNode parent, int index, string name, bool defaultValue ) {
            return this.GetBool( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }

        public DateTime GetDateTime( XmlNode parent, int index, string name, DateTime defaultValue ) {
            return this.GetDateTime( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }

        public DateTime? GetDateTime( XmlNode parent, int index, string name, DateTime? defaultValue ) {
            return this.GetDateTime( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }

        public DateTimeOffset GetDateTimeOffset( XmlNode parent, int index, string name, DateTimeOffset defaultValue ) {
            return this.GetDateTimeOffset( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }

        public T GetEnum<T>( XmlNode parent, int index, string name, T defaultValue ) {
            return this.GetEnum<T>( parent, string.Format( "{0}[@index='{1}']", name, index ), defaultValue );
        }
        #endregion
    }
}
