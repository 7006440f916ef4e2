/*
 * Holds one event entry mapped by XmlSerializer: Name and Merge are read and written as XML
 * attributes, while Code is a child element.
 */
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Packages.Common.UI.MasterPage
{
	public class EventDefinition
	{
		private string m_name;

		private bool m_merge;

		private string m_code;

		[XmlAttribute("name")]
		public string Name
		{
			get
			{
				return this.m_name;
			}
			set
			{
				this.m_name = value;
			}
		}

		[XmlAttribute("merge")]
		public bool Merge
		{
			get
			{
				return this.m_merge;
			}
			set
			{
				this.m_merge = value;
			}
		}

		[XmlElement("code")]
		public string Code
		{
			get
			{
				return this.m_code;
			}
			set
			{
				this.m_code = value;
			}
		}

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create instances.
		/// </summary>
		public EventDefinition()
		{
		}
	}
}
