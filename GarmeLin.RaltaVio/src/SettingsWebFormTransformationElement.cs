// A class of the prompt settings' layout rules (SettingsLayoutRuleElement's
// transformations), like its sibling in 009 (GarmeLin.GarroTix.SettingsWebFormTransformationElement).
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;

namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Replaces web-form markup that matches an HTML tag and an id with the given code. Each value
	/// keeps a flag showing whether it still holds its default.
	/// </summary>
	public class SettingsWebFormTransformationElement : IRaltaVioSettingsElement, ISettingsWebFormTransformationElement
	{
		#region Members
		protected string m_ElementName;

		private string m_Tag;
		private bool m_IsTagDefault;

		private string m_TagId;
		private bool m_IsTagIdDefault;

		private string m_HTMLReplaceCode;
		private bool m_IsHTMLReplaceCodeDefault;

		private SettingsTransformationsElement m_Parent;

		private string m_InternalPath;
		#endregion

		#region Constructors
		public SettingsWebFormTransformationElement()
		{
			Initialize();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Defaults are tag "table", empty id and empty replacement, all marked as default, so a
		/// save writes none of them.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Tag = "table";
			m_IsTagDefault = true;
			m_TagId = "";
			m_IsTagIdDefault = true;
			m_HTMLReplaceCode = "";
			m_IsHTMLReplaceCodeDefault = true;
		}

		public RaltaVioSettings Settings
		{
			get
			{
				return Parent.Settings;
			}
		}

		public SettingsTransformationsElement Parent
		{
			get
			{
				return m_Parent;
			}
			// We want to be able to set the parent only internally
			internal set
			{
				m_Parent = value;
			}
		}

		IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// Any assignment marks the tag as non-default, even one equal to "table", so it will be
		/// saved.
		/// </summary>
		public string Tag
		{
			get
			{
				return m_Tag;
			}
			set
			{
				m_Tag = value;
				m_IsTagDefault = false;
			}
		}

		public string TagId
		{
			get
			{
				return m_TagId;
			}
			set
			{
				m_TagId = value;
				m_IsTagIdDefault = false;
			}
		}

		public string HTMLReplaceCode
		{
			get
			{
				return m_HTMLReplaceCode;
			}
			set
			{
				m_HTMLReplaceCode = value;
				m_IsHTMLReplaceCodeDefault = false;
			}
		}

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

		#region Serialization
		/// <summary>
		/// Reads the three attributes along with whether each is still at its default in the
		/// element. This keeps default values out of later saves.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "WebFormTransformation")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "WebFormTransformation"));

			Initialize();
			m_ElementName = element.Name;

			m_Tag = element.Attributes.GetPropertyValue<string>("Tag");
			m_IsTagDefault = element.Attributes.IsPropertyDefault("Tag");

			m_TagId = element.Attributes.GetPropertyValue<string>("TagId");
			m_IsTagIdDefault = element.Attributes.IsPropertyDefault("TagId");

			m_HTMLReplaceCode = element.Attributes.GetPropertyValue<string>("HTMLReplaceCode");
			m_IsHTMLReplaceCodeDefault = element.Attributes.IsPropertyDefault("HTMLReplaceCode");

		}

		/// <summary>
		/// Writes only the attributes that were set explicitly. The serializing flag is raised
		/// around the writes and reset at the end.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "WebFormTransformation")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "WebFormTransformation"));

			element.Initialize();

			// The flag is set silently so that no change events fire while the element is written.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "Tag", m_Tag, m_IsTagDefault);
			SaveAttribute(element, "TagId", m_TagId, m_IsTagIdDefault);
			SaveAttribute(element, "HTMLReplaceCode", m_HTMLReplaceCode, m_IsHTMLReplaceCodeDefault);
		InternalPath = element.InternalPath;
		element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				// We use this way of setting the properties because we want
				// to avoid events firing because during serialization we
				// shouldn't let the attributes get changed in the serialized
				// form.
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion

		#region Cloning
		/// <summary>
		/// Values are copied through the setters, which clear the default flags. The clone
		/// therefore saves all three attributes, even where the source held defaults.
		/// </summary>
		public SettingsWebFormTransformationElement Clone()
		{
			SettingsWebFormTransformationElement cloned = new SettingsWebFormTransformationElement();
			cloned.Tag = this.Tag;
			cloned.TagId = this.TagId;
			cloned.HTMLReplaceCode = this.HTMLReplaceCode;
			return cloned;
		}

		IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region GetElement method
		/// <summary>
		/// This is a leaf. An empty path returns the element, and any further segment throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}
		#endregion

		#region Enumerations
		/// <summary>
		/// Tag names that the editor offers. The Tag property accepts any string, not only these.
		/// </summary>
		public static class TagValue
		{
			public const string Table = "table";
			public const string Td = "td";
			public const string Tr = "tr";
			public const string Div = "div";
		}
		#endregion


		public override string ToString()
		{
			return "WebFormTransformation";
		}
		#endregion

		#region Class attributes
		#endregion

		#region Element members as interface members
		#endregion

		#region Support for generation integration

		#endregion
	}

}
