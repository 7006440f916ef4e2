/*
 * Represents one layout control as a tag name plus two case-insensitive stores: attributes written
 * to markup, and custom properties packed into a single attribute as a small XML document. The
 * XmlNode constructor fills both stores and unpacks that attribute; startHTMLTag packs it again
 * before writing. Typed accessors store booleans, enums and integers as text. The cached RootNode
 * decides whether the form is responsive, which picks the tag name and the control-name key.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Web;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework.Services;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using static Artech.Genexus.Common.Properties.ATT;
using GenexusServices = Artech.Architecture.BL.Framework.Services;
using Artech.Common.Properties;
using LanviRa.Utils.Helpers;
using Artech.Common;
using System.Collections;

namespace LanviRa.Utils
{
	public class HTMLTag
	{
		private bool m_LoadedTag;
		public HTMLContainerTag m_Parent;
		private string m_LayoutTagName;
		private string m_HTMLTagName;
		public string tag
		{
			// If the top ancestor is not a WebForm, RootNode is null and this getter throws.
			get { return IsResponsiveForm ? m_LayoutTagName : m_HTMLTagName; }
			// Also clears the loaded flag, so TagLoaded returns null after SetTag.
			private set
			{
				m_LayoutTagName = value;
				m_HTMLTagName = value;
				m_LoadedTag = false;
			}
		}
		public override string ToString()
		{
			string s = m_HTMLTagName != null ? m_HTMLTagName : "No HTML tag";
			if (ControlName != null)
				s += " (" + ControlName + ")";
			return s;
		}
		/// <summary>
		/// With the root cache and parent reset, the next RootNode read treats this tag as its own
		/// root, which is null unless it is a WebForm.
		/// </summary>
		public virtual void Clear()
		{
			m_LoadedTag=false;
			tagProperties.Clear();
			customProperties.Clear();
			m_RootNodeLoaded=false;
			m_RootNode=null;
			m_LayoutTagName="";
			m_HTMLTagName="";
			m_Parent=null;
		}

		/// <summary>
		/// Sets the tag propiety
		/// </summary>
		/// <param name="Tag">The tag to be set as the LayoutTag and HTMLTag</param>
		public void SetTag(string Tag)
		{
			tag=Tag;
		}
		/// <summary>
		/// Gets the HTMLTagTag
		/// </summary>
		/// <returns>Null if the tag is not loaded</returns>
		public string TagLoaded
		{
			get
			{
				if (m_LoadedTag)
				{
					return m_LayoutTagName;
				}
				return null;
			}
		}
		/// <summary>
		/// Computed once and not refreshed when m_Parent changes, except through Clear.
		/// </summary>
		private bool m_RootNodeLoaded; //Cached, because this could be a slow operation.
		private WebForm m_RootNode;
		public WebForm RootNode
		{
			get
			{
				if (!m_RootNodeLoaded)
				{
					m_RootNodeLoaded=true;
					if(m_Parent!=null)
					{
						m_RootNode=m_Parent.RootNode;
					}
					else
					{
						m_RootNode=this as WebForm;
					}
				}
				return m_RootNode;
			}
		}
		public virtual bool IsResponsiveForm
		{
			get
			{
				return RootNode.IsResponsiveForm;
			}
			set
			{
				return;
			}
		}
		public virtual bool IsHTMLForm
		{
			get
			{
				return !IsResponsiveForm;
			}
		}

		/// <summary>
		/// Keys ignore case, so ControlName and controlName share one entry.
		/// </summary>
		protected Dictionary<string, object> tagProperties = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase); //Allows getting some important propirties.
		protected Dictionary<string, object> customProperties = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase); //Allows getting some important propirties.
		private const string CustomPropertyKey = "PATTERN_ELEMENT_CUSTOM_PROPERTIES";
		public HTMLTag(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent)
		{
			m_Parent=Parent;
			m_LayoutTagName=LayoutTagName;
			m_HTMLTagName=HTMLTagName;
		}
		/// <summary>
		/// Produces pairs such as a="1", b="2" for warning text; values are not escaped.
		/// </summary>
		public static string XMLNodeAttributes(XmlNode xmlnode)
		{
			List<string> attributes = new List<string>();
			foreach (XmlAttribute attribute in xmlnode.Attributes)
			{
				attributes.Add(attribute.Name + "=\"" + attribute.Value + "\"");
			}
			return String.Join(", ", attributes) ;

		}
		/// <summary>
		/// The custom-properties attribute is parsed as XML. Each Property element with at least
		/// two children gives a name from the first child and an HTML-decoded value from the
		/// second. A parse error is logged and ends only that attribute; properties already taken
		/// from it stay, and later attributes still load.
		/// </summary>
		public HTMLTag(XmlNode xmlnode, HTMLContainerTag Parent):this(xmlnode.Name, xmlnode.Name, Parent)
		{
			m_LoadedTag=true;
			if(xmlnode.Attributes!=null)
			{
				foreach(XmlAttribute atr in xmlnode.Attributes)
				{
					if (atr.Name == CustomPropertyKey)
					{
						try
						{
							System.Xml.XmlDocument doc = new XmlDocument();
							doc.LoadXml(atr.Value);
							foreach(XmlNode n in doc.FirstChild.ChildNodes)
							{
								if(n.Name=="Property" && n.ChildNodes.Count>1)
								{
									AddCustomProperty(n.ChildNodes[0].InnerText, HttpUtility.HtmlDecode(n.ChildNodes[1].InnerText));
								}
							}
						}
						catch (Exception ex)
						{
							SELDAZOOutput.InternalError("Deserializing CustomProperty value.", ex);
						}
					}
					else
					{
						AddProperty(atr.Name, atr.Value);
					}
				}
			}
		}
		/// <summary>
		/// Adds a property that will be output in go GetHTML method.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void AddProperty<T>(string key, T value)
		{
			// A null key is ignored and an existing key is overwritten. Null values are stored but
			// skipped when markup is written.
			if(key!=null)
			{
				if (tagProperties.ContainsKey(key))
				{
					tagProperties[key]=value;
				}
				else
				{
					tagProperties.Add(key, value);
				}
			}
		}
		/// <summary>
		/// Gets a property that will be output in the GetHTML method. 
		/// Returns default if no property exists.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public T GetProperty<T>(string key)
		{
			object val;
			if (tagProperties.TryGetValue(key, out val))
			{
				// Values go through Convert.ChangeType, so an int stored by AddIntProperty reads
				// back as its digits through GetProperty<string>. Text that cannot convert to T
				// throws.
				return (T)Convert.ChangeType(val, typeof(T));
			}
			return default(T);
		}
		public void AddCustomProperty<T>(string key, T value)
		{
			// Unlike AddProperty, the first value for a key wins; a repeated key or a null value
			// changes nothing.
			if(value!=null && key!=null && !customProperties.ContainsKey(key))
				customProperties.Add(key, value);
		}
		public bool GetCustomProperty(string key, out object value)
		{
			return customProperties.TryGetValue(key, out value);
		}
		public T GetCustomProperty<T>(string key)
		{
			object value;
			if (customProperties.TryGetValue(key, out value))
			{
				return Property<T>.ConvertTo(value, key);
			}
			return default(T);
		}
		public void AddBooleanCustomProperty(string key, bool? value)
		{
			// The null reaches AddCustomProperty, which drops it, so nothing is stored.
			if (!value.HasValue)
			{
				AddCustomProperty<bool?>(key, value);
				return;
			}
			AddCustomProperty<string>(key, value.Value ? Constants.GXBooleanProperty.True.ToString() : Constants.GXBooleanProperty.False.ToString());
		}
		public bool? GetBooleanCustomProperty(string key)
		{
			string s = GetCustomProperty<string>(key);
			if (s == null)
            {
				return null;
			}
			return s == Constants.GXBooleanProperty.True.ToString();
		}
		public T? GetEnumProperty<T>(string key) where T : struct
		{
			string value = GetProperty<string>(key);
			if (value == null)
				return null;
			else {
				// Whitespace is stripped before a case-insensitive parse, so stored text with
				// spaces between words still matches a member; unknown names make Enum.Parse
				// throw.
				value = Strings.RemoveWhitespace(value);
				return (T?)Enum.Parse(typeof(T), value, true);
			}
		}
		public void AddEnumProperty<T>(string key, T value)
		{
			// The first value wins, so setting ControlType on a tag that already has one keeps the
			// old value.
			if(value!=null && key!=null && !tagProperties.ContainsKey(key))
				tagProperties.Add(key, Strings.SplitCamelCase(value.ToString()));
		}
		public void AddBooleanProperty(string key, bool? value)
		{
			// Storing null overwrites any earlier value and makes startHTMLTag omit the attribute.
			if (!value.HasValue)
			{
				AddProperty<bool?>(key, value);
				return;
			}
			AddProperty<string>(key, value.Value ? Constants.GXBooleanProperty.True.ToString() : Constants.GXBooleanProperty.False.ToString());
		}
		public bool? GetBooleanProperty(string key)
		{
			string s = GetProperty<string>(key);
			if (s == null)
            {
				return null;
			}
			return s == Constants.GXBooleanProperty.True.ToString();
		}
		public int? GetIntProperty(string key)
		{
			int result;
			if (Int32.TryParse(GetProperty<string>(key), out result))
			{
				return result;
			}
			else
			{
				return null;
			}
		}
		public void AddIntProperty(string key, int? value)
		{
			AddProperty<int?>(key, value);
		}
		private string m_ControlNameId;
		protected string ControlNameId
		{
			get
			{

				// The key is chosen on first use from the form mode at that time. In HTML forms,
				// tables, texts and images use id and other controls use ControlName; responsive
				// forms use controlName.
				if(m_ControlNameId==null)
				{
					if (IsHTMLForm)
					{
						if (this is WebForm.Table || this is WebForm.Text || this is WebForm.Image)
						{
							m_ControlNameId = "id";
						}
						else
						{
							m_ControlNameId = "ControlName";
						}
					}
					else {
						m_ControlNameId = "controlName";
				}
				}
				return m_ControlNameId ;
			}
			set { m_ControlNameId = value; }
		}
		public string BaseControlName
		{
			get
			{
				return GetProperty<string>(ControlNameId) ?? GetCustomProperty<string>(ControlNameId);
			}
			set
			{
				AddProperty<string>(ControlNameId , value);
			}
		}





		/// <summary>
		/// Returns the ControlName attribute
		/// </summary>
		public virtual string ControlName
		{
			get
			{
				return BaseControlName;
			}
			set
			{
				BaseControlName = value;
			}
		}
		/// <summary>
		/// Gets the theme class of the Control
		/// </summary>
		public virtual string themeClass { get {return GetProperty<string>("class");} set { AddProperty("class", value);} }
		/// <summary>
		/// Gets the theme class reference of the control
		/// </summary>
		public virtual string themeClassRef { get {return GetProperty<string>("classref");} set { AddProperty("classref", value);} }
		/// <summary>
		/// Gets the tooltip of the control
		/// </summary>
		public virtual string Tooltip { get {return GetProperty<string>("title");} set { AddProperty("title", value);} }

		public virtual ControlType_Enum? ControlType { get { return GetEnumProperty<ControlType_Enum>("ControlType"); } set { AddEnumProperty("ControlType", value); } }
		

		
		
		internal void startHTMLTag(ref StringBuilder sb)
		{
			sb.Append("<");
			sb.Append(tag);
			// Packing replaces any earlier value of the special attribute in tagProperties, so
			// writing markup also changes this tag's properties.
			string customProperty = GetCustomPropertiesAttributeValue(customProperties);
			if(customProperty!=null)
			{
				AddProperty(CustomPropertyKey, customProperty);
			}
			foreach(KeyValuePair<string, object> property in tagProperties)
			{
				// Values are HTML-encoded. The opening tag is left unclosed for GetHTML or
				// GetInnerTagsHTML to finish.
				if(property.Key!=null && property.Value!=null)
				{
					sb.Append(' ');
					sb.Append(property.Key);
					sb.Append("=\"");
					sb.Append(HttpUtility.HtmlEncode(property.Value.ToString()));
					sb.Append("\"");
				}
			}
		}

		public static string GetCustomPropertiesAttribute(Dictionary<string, object> customProperties)
		{
			string customProperty = GetCustomPropertiesAttributeValue(customProperties);
			if (customProperty != null)
			{
				customProperty = " " + CustomPropertyKey + "=\"" + HttpUtility.HtmlEncode(customProperty) + "\"";
			}
			return customProperty;
		}

		public static string GetCustomPropertiesAttributeValue(Dictionary<string, object> customProperties)
		{
			// Null or empty input gives null, so no attribute is written. Width=10 becomes
			// <Properties><Property><Name>Width</Name><Value>10</Value></Property></Properties>.
			// Values are encoded here and the whole text is encoded again when written.
			if(customProperties == null || customProperties.Count<1)
			{
				return null;
			}
			StringBuilder sb = new System.Text.StringBuilder("<Properties>");
			foreach(KeyValuePair<string, object> property in customProperties)
			{
				sb.AppendFormat("<Property><Name>{0}</Name><Value>{1}</Value></Property>", property.Key, HttpUtility.HtmlEncode(property.Value.ToString()));
			}
			sb.Append("</Properties>");
			return sb.ToString();
		}



		/// <summary>
		/// Virtual method to return the html of the instance.
		/// </summary>
		/// <param name="sb">String of html returned</param>
		public virtual void GetHTML(ref StringBuilder sb)
		{
			startHTMLTag(ref sb);
			endHTMLTag(ref sb);
		}

		/// <summary>
		/// Ends an inline HTML control
		/// </summary>
		/// <param name="sb"></param>
		internal void endHTMLTag(ref StringBuilder sb)
		{
			sb.Append("/>");
		}
		/// <summary>
		/// Lists all the controls with a name
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerable<string> ControlNames()
		{
			if(ControlName!=null)
			{
				yield return ControlName;
			}
		}
		/// <summary>
		/// Returns true if the control name is found in the instance.
		/// </summary>
		/// <param name="ControlName"></param>
		/// <returns></returns>
		public bool HasControlName(string ControlName)
		{
			// Case-insensitive; when both this tag's name and the argument are null, it also
			// reports a match.
			if(string.Compare(this.ControlName, ControlName, true)==0)
			{
				return true;
			}
			return false;
		}
		public bool IsTag(string tag)
		{
			if(string.Compare(this.tag, tag, true)==0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The setter runs only when the key exists; otherwise the target is left unchanged.
		/// </summary>
		public void SetFromCustomProperty<T>(Action<T> property, string customPropertyName)
		{
			object value;
			if (GetCustomProperty(customPropertyName, out value))
			{
				property(Property<T>.ConvertTo(value, customPropertyName));
			}
		}





}
}
