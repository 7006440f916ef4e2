/*
 * Represents a user-defined region of a transaction form and renders it as a section. Both
 * renderers first give the region a name from the form when its name is empty. They then look up
 * content in the form's DataArea XML. ToHtml copies the inner XML of the div whose id equals Name.
 * ToAbstractLayout reuses a matching section, wraps a matching table, or emits a placeholder text
 * block, and it records the name in the form's UserRegionControlNames. Name and ThemeClass each
 * carry a default flag, and SaveTo writes only the values that are non-default and non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using System.Xml;
using Artech.Genexus.Common;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.ValriRex
{
	public class UserRegionElement : ILayoutGenerator, ITabularSectionComponent, IValriRexInstanceElement
	{
		protected string m_ElementName;
		string m_Name;
		bool m_IsNameDefault;
		/// <summary>
		/// Starts as "Section_UserRegionEdit" and is passed to the section begin helpers in both
		/// renderers.
		/// </summary>
		string m_ThemeClass;
		bool m_IsThemeClassDefault;
		#region ILayoutGenerator Members

		public string ToHtml(ItemInForm itemInForm)
		{
			StringBuilder html = new StringBuilder();
			// The name is settled before the section is opened, so the section and the div lookup
			// use the same name.
			AssignNameIfEmpty();
			html.Append(WebFormHelper.BeginSection(this.Name, this.ThemeClass));
			// When DataArea is empty, the section is emitted with no content between its begin and
			// end.
			if (!String.IsNullOrEmpty(Instance.TrnForm.DataArea))
			{
				XmlDocument xDataArea = new XmlDocument();
				// LoadXml throws XmlException when DataArea is not well-formed XML.
				xDataArea.LoadXml(Instance.TrnForm.DataArea);
				// The union matches either tag case. For Name "UR1", the query is //div[@id="UR1"]
				// | //DIV[@id="UR1"], and only the first match's inner XML is copied, without the
				// div tag itself.
				XmlNode xDiv = xDataArea.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]",this.Name));
				if (xDiv != null)
				{
					html.Append(xDiv.InnerXml);
				}
			}
			html.Append(WebFormHelper.EndSection());
			return html.ToString();
		}

		private void AssignNameIfEmpty()
		{
			if (this.Name == string.Empty)
			{
				// Setting through the Name setter clears the default flag, so SaveTo will persist
				// the generated name.
				this.Name = Instance.TrnForm.GetNextUserRegionName();
			}
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			AssignNameIfEmpty();
            // The name is added on every call, after it has been settled by AssignNameIfEmpty.
            Instance.TrnForm.UserRegionControlNames.Add(Name);
			XmlDocument xDataArea=null;
			if(!String.IsNullOrEmpty(Instance.TrnForm.DataArea))
			{
				xDataArea = new XmlDocument();
				xDataArea.LoadXml(Instance.TrnForm.DataArea);
			}
			if (xDataArea!=null)
			{
				// The lookups run in order: a section with this controlName is returned unchanged,
				// then a matching table is wrapped, and otherwise a placeholder is built.
				XmlNode xSection = xDataArea.SelectSingleNode("//section[@controlName=\"" + Name + "\"]");
				if (xSection != null)
					return xSection.OuterXml;
				XmlNode xTable = xDataArea.SelectSingleNode("//table[@controlName=\"" + Name + "\"]");
				if (xTable != null)
				{
					// For Name "UR1", the table's controlName becomes
					// "UR1migratedUserRegionControlName". The change applies only to this parsed
					// copy, and the DataArea string is left as it was.
					xTable.Attributes["controlName"].Value = Name + "migratedUserRegionControlName";
					StringBuilder str = new StringBuilder();
					str.Append(WebLayoutHelper.BeginSection(this.Name, this.ThemeClass));
					str.Append(WebLayoutHelper.BeginSectionItem());
					str.Append(xTable.OuterXml);
					str.Append(WebLayoutHelper.EndSectionItem());
					str.Append(WebLayoutHelper.EndSection());
					return str.ToString();
				}
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(this.Name, this.ThemeClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The placeholder's control name is "UserRegionTextBlock_" followed by Name, for
			// example "UserRegionTextBlock_UR1".
			sb.Append(WebLayoutHelper.TextBlock(String.Format("UserRegionTextBlock_{0}", Name), null, "User Region placeholder - Replace this textblock with the section's content"));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		public string GetResponsiveSizesDescription()
		{
			return "User Region: " + Name;
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Create a new class.
		/// </summary>
		public UserRegionElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_ThemeClass = "Section_UserRegionEdit";
			m_IsThemeClassDefault = true;
		}
		#endregion
		#region IValriRexInstanceElement Members

		public ValriRexInstance Instance { get { return Parent.Instance; } }
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		private IValriRexInstanceElement m_Parent;
		public IValriRexInstanceElement Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Parent { get { return this.Parent; } }

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal string ElementName
		{
			get { return this.m_ElementName; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the (property "Name").
		/// </summary>
		public string Name
		{
			get
			{
				return this.m_Name;
			}
			set
			{
				this.m_Name = value;
				this.m_IsNameDefault = false;
			}
		}

		/// <summary>
		/// Gets and sets the (property "ThemeClass").
		/// </summary>
		public string ThemeClass
		{
			get
			{
				return this.m_ThemeClass;
			}
			set
			{
				// As with Name, any assignment marks ThemeClass non-default, so SaveTo will write
				// it.
				this.m_ThemeClass = value;
				this.m_IsThemeClassDefault = false;
			}
		}

		private string m_InternalPath;
		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		#endregion

		#region Save/Load

		/// <summary>
		/// Loads the object from a PatternInstanceElement.
		/// </summary>
		/// <param name="element">The element.</param>
		internal void LoadFrom(PatternInstanceElement element)
		{
			// InternalPath is copied from the element, so a loaded object keeps the same path as
			// its source.
			this.InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "UserRegion")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "UserRegion"));
			this.Initialize();
			this.m_ElementName = element.Name;
			// Gets the properties.
			this.m_Name = element.Attributes.GetPropertyValue<string>("name");
			// Each value is read together with its default flag, and the flag decides whether
			// SaveTo writes that attribute back.
			this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			this.m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			this.m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
		}

		/// <summary>
		/// Saves the object to an element.
		/// </summary>
		/// <param name="element">The element.</param>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "UserRegion")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "UserRegion"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Saves the Name property.
			SaveAttribute(element, "name", m_Name, this.m_IsNameDefault);
			// Saves the ThemeClass property.
			SaveAttribute(element, "themeClass", m_ThemeClass, this.m_IsThemeClassDefault);
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}


		#endregion

		public UserRegionElement Clone()
		{
			UserRegionElement newObj = new UserRegionElement();
			newObj.Name = this.Name;
			// Both values go through the setters, so the copy treats Name and ThemeClass as
			// explicitly set; Parent and InternalPath are not copied.
			newObj.ThemeClass = this.ThemeClass;
			return newObj;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal object GetElement(List<string> path)
		{
			// An empty path resolves to this element, and any further segment throws, naming the
			// first segment.
			if (path.Count == 0)
				return this;
			string nextChild = path[0];
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", nextChild, this.GetType()));
		}

		/// <summary>
		/// Use to show an object text representation in a control.
		/// </summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "UserRegion", this.Name);
		}
	}
}
