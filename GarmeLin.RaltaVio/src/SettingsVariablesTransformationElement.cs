// A class of the prompt settings' layout rules (SettingsLayoutRuleElement's
// transformations), like its sibling in 009 (GarmeLin.GarroTix.SettingsVariablesTransformationElement).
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
	/// Renames a variable, identified by Name. The default flag records whether a name was ever
	/// set.
	/// </summary>
	public class SettingsVariablesTransformationElement : IRaltaVioSettingsElement, ISettingsVariablesTransformationElement
	{
		#region Members
		protected string m_ElementName;

		private string m_Name;
		private bool m_IsNameDefault;

		private SettingsTransformationsElement m_Parent;

		private string m_InternalPath;
		#endregion

		#region Constructors
		public SettingsVariablesTransformationElement()
		{
			Initialize();
		}
		#endregion

		#region Methods
		/// <summary>
		/// An empty name counts as default, so a save leaves out the Name attribute.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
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

		public string Name
		{
			get
			{
				return m_Name;
			}
			// Any assignment, even an empty string, makes the name explicit and saved.
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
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
		/// Takes both the value and its default state from the element, so a name left unset stays
		/// out of the next save.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "VariablesTransformation")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "VariablesTransformation"));

			Initialize();
			m_ElementName = element.Name;

			m_Name = element.Attributes.GetPropertyValue<string>("Name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("Name");

		}

		/// <summary>
		/// The Name attribute is written only when it was set explicitly and is not null. The
		/// serializing flag is raised around the write.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "VariablesTransformation")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "VariablesTransformation"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "Name", m_Name, m_IsNameDefault);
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
		/// The copy goes through the setter, so the clone always treats Name as set and saves it.
		/// </summary>
		public SettingsVariablesTransformationElement Clone()
		{
			SettingsVariablesTransformationElement cloned = new SettingsVariablesTransformationElement();
			cloned.Name = this.Name;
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


		public override string ToString()
		{
			return "VariablesTransformation";
		}
		#endregion
	}

}
