/*
 * Builds elements in the one XmlDocument passed to the constructor. AddRoot attaches the document
 * element, AddElement adds container children, and the AddValue overloads add leaf elements whose
 * text is the value's ToString. Leaf elements can carry an index attribute, which XmlReadUtil's
 * indexed lookups match.
 */
using System.Xml;

namespace DML2.IO {
    public class XmlWriteUtil {
        private readonly XmlDocument doc;

        public XmlWriteUtil( XmlDocument doc ) {
            this.doc = doc;
        }

        /// <summary>
        /// An XmlDocument takes only one root element, so call this once per document.
        /// </summary>
        public XmlElement AddRoot( string name ) {
            XmlElement newEl = this.doc.CreateElement( name );
            this.doc.AppendChild( newEl );

            return newEl;
        }

        public XmlElement AddElement( XmlElement parent, string name ) {
            XmlElement newEl = this.doc.CreateElement( name );
            parent.AppendChild( newEl );

            return newEl;
        }

        public XmlElement AddElement( XmlElement parent, int index, string name ) {
            XmlElement newEl = this.doc.CreateElement( name );
            newEl.SetAttribute( "index", index.ToString() );
            parent.AppendChild( newEl );

            return newEl;
        }

        #region 子要素をもつノード AddValue
        /// <summary>
        /// Every overload ends here or in the indexed string version. Each call appends a new
        /// element even if one with the same name already exists, and XmlReadUtil reads only the
        /// first.
        /// </summary>
        public void AddValue( XmlElement parent, string name, string value ) {
            XmlElement newEl = this.doc.CreateElement( name );
            newEl.InnerText = value;
            parent.AppendChild( newEl );
        }

        public void AddValue( XmlElement parent, string name, int value ) {
            this.AddValue( parent, name, value.ToString() );
        }

        /// <summary>
        /// A null value still produces an element, left empty, so each item keeps the same set of
        /// elements. XmlReadUtil then fails to parse the empty text and returns its default.
        /// </summary>
        public void AddValue( XmlElement parent, string name, int? value ) {
            if ( value.HasValue ) {
                this.AddValue( parent, name, value.ToString() );
            }
            else {
                this.AddValue( parent, name, "" );
            }
        }

        public void AddValue( XmlElement parent, string name, bool value ) {
            this.AddValue( parent, name, value.ToString() );
        }

        /// <summary>
        /// DateTime.ToString uses the current culture's general format, so the written text depends
        /// on the machine's culture settings.
        /// </summary>
        public void AddValue( XmlElement parent, string name, System.DateTime value ) {
            this.AddValue( parent, name, value.ToString() );
        }

        public void AddValue( XmlElement parent, string name, System.DateTime? value ) {
            if ( value.HasValue ) {
                this.AddValue( parent, name, value.ToString() );
            }
            else {
                this.AddValue( parent, name, "" );
            }
        }

        public void AddValue( XmlElement parent, string name, System.DateTimeOffset value ) {
            this.AddValue( parent, name, value.ToString() );
        }

        public void AddValue( XmlElement parent, int index, string name, string value ) {
            XmlElement newEl = this.doc.CreateElement( name );
            newEl.SetAttribute( "index", index.ToString() );
            newEl.InnerText = value;
            parent.AppendChild( newEl );
        }

        public void AddValue( XmlElement parent, int index, string name, int value ) {
            this.AddValue( parent, index, name, value.ToString() );
        }

        public void AddValue( XmlElement parent, int index, string name, bool value ) {
            this.AddValue( parent, index, name, value.ToString() );
        }

        public void AddValue( XmlElement parent, int index, string name, System.DateTime value ) {
            this.AddValue( parent, index, name, value.ToString() );
        }

        public void AddValue( XmlElement parent, int index, string name, System.DateTime? value ) {
            if ( value.HasValue ) {
                this.AddValue( parent, index, name, value.ToString() );
            }
            else {
                this.AddValue( parent, index, name, "" );
            }
        }

        /// <summary>
        /// DateTimeOffset.ToString also writes the offset, which GetDateTimeOffset parses back.
        /// </summary>
        public void AddValue( XmlElement parent, int index, string name, System.DateTimeOffset value ) {
            this.AddValue( parent, index, name, value.ToString() );
        }
        #endregion
    }

}
