/*
 * A string-to-string dictionary that can merge another packet into itself and write its entries as
 * XML. Each key becomes an Item element with the key in its Name attribute and the value as text.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Library
{
public class Packet : Dictionary<string, string> {
	public void Import(Packet a_packet) {
		// The indexer overwrites a key that already exists instead of throwing, so the imported
		// values win.
		foreach (KeyValuePair<string, string> item in a_packet) this[item.Key] = item.Value;
		}
	public string MarkupOut(bool a_indent) {
		StringBuilder ret_text = new StringBuilder();
		XmlWriterSettings xws = new XmlWriterSettings();
		xws.OmitXmlDeclaration = true;
		xws.Indent = a_indent;
		using (XmlWriter xw = XmlWriter.Create( ret_text, xws )) {
			xw.WriteStartElement( "Packet" );
			foreach (KeyValuePair<string, string> item in this) {
				xw.WriteStartElement( "Item" );
				xw.WriteAttributeString( "Name", item.Key );
				xw.WriteString( item.Value );
				xw.WriteEndElement();
				}
			xw.WriteEndElement();
			}
		// This is read only after the using block, because disposing the writer flushes its
		// buffered output into the builder.
		return( ret_text.ToString() );
		}
	}
public class InitFile {
	}
public class ProxySetup {
	}
}
