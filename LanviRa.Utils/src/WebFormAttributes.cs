/*
 * Keeps a custom-properties value as XML text and parses it into a name/value dictionary only when
 * a reader or SetProperty first touches it. All lookups and edits go through that one cached
 * dictionary, so values changed with SetProperty show up when GetXmlString rebuilds the text. The
 * original string itself is never changed. GetXml parses the rebuilt text again to return a node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Genexus.Common.Parts;
using System.Security;

namespace LanviRa.Utils
{
	public class WebFormAttributes
	{

		/// <summary>
		/// Parses and builds the same Properties/Property/Name/Value format used for the
		/// custom-properties attribute.
		/// </summary>
		public class Custom
		{
			/// <summary>
			/// This is the same attribute name that HTMLTag reads and writes for custom properties.
			/// </summary>
			public const string Name = "PATTERN_ELEMENT_CUSTOM_PROPERTIES";

			private readonly string m_stringvalues;
			/// <summary>
			/// With no string, the dictionary starts empty.
			/// </summary>
			public Custom()
			{
			}
			public Custom(string stringValues)
				: this()
			{
				m_stringvalues = stringValues;
			}

			Dictionary<string, string> m_values;
			private Dictionary<string, string> ValuesDictionary
			{
				get
				{
					if (m_values == null)
					{
						m_values = new Dictionary<string, string>();
						if (m_stringvalues != null)
						{
							XmlDocument doc = new XmlDocument();
							try
							{
								// Malformed XML is swallowed and gives an empty set of values.
								doc.LoadXml(m_stringvalues);
							}
							catch (XmlException)
							{
							}

							// "//Property" matches Property elements at any depth, not only under
							// the root. After a failed load the document is empty, so nothing
							// matches.
							foreach (XmlNode node in doc.SelectNodes("//Property"))
							{
								XmlNode name = node.SelectSingleNode("./Name");
								if (name != null)
								{
									XmlNode val = node.SelectSingleNode("./Value");
									if (val != null)
									{
										// Throws on a repeated Name, since Add rejects duplicate
										// keys.
										m_values.Add(name.InnerText, val.InnerText);
									}
								}
							}
						}
					}
					return m_values;
				}
			}
			public IEnumerable<KeyValuePair<string, string>> Values
			{
				get { return ValuesDictionary; }
			}

			public bool HasProperty(string propertyName)
			{
				return ValuesDictionary.ContainsKey(propertyName);
			}

			public bool HasPropertyWithValue(string propertyName, string propertyValue)
			{
				// Both the name and the value are compared case-sensitively. A missing name gives
				// false.
				return ValuesDictionary.ContainsKey(propertyName) && ValuesDictionary[propertyName] == propertyValue;
			}

			public void SetProperty(string propertyName, string propertyValue)
			{
				if (HasProperty(propertyName))
					ValuesDictionary[propertyName] = propertyValue;
				else
					ValuesDictionary.Add(propertyName, propertyValue);
			}

			public string GetXmlString()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<Properties>");
				foreach (KeyValuePair<string, string> kv in Values)
				{
					sb.Append("<Property>");
					sb.Append("<Name>");
					sb.Append(kv.Key);
					sb.Append("</Name>");
					sb.Append("<Value>");
					// Only values are escaped; names are inserted as they are.
					sb.Append(SecurityElement.Escape(kv.Value));
					sb.Append("</Value>");
					sb.Append("</Property>");
				}
				sb.Append("</Properties>");
				return sb.ToString();
			}

			public XmlNode GetXml()
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(GetXmlString());
				// FirstChild is the Properties element because no XML declaration is written. A
				// name containing markup characters makes LoadXml throw.
				return doc.FirstChild;
			}
		}
	}
}
