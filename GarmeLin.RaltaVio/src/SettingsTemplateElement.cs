/*
 * Holds the template-level settings of a RaltaVio settings tree: whether the prompt is the main
 * object, the prompt description and whether prompt encryption is disabled. Each value is paired
 * with a flag saying it is still the default; Initialize sets all flags, and any property setter
 * clears its flag. LoadFrom reads values and flags from a pattern element of type Template, and
 * SaveTo writes back only the values no longer at their default. Settings is reached through the
 * parent, which the owning settings code sets.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
	public class SettingsTemplateElement : IRaltaVioSettingsElement
	{
		#region Private members
		/// <summary>
		/// Defaults to "&lt;Unknown&gt;" until LoadFrom copies the element's name.
		/// </summary>
		protected string m_ElementName;

		private string m_PromptIsMain;
		private bool m_IsPromptIsMainDefault;
		private string m_PromptDescription;
		private bool m_IsPromptDescriptionDefault;
		private bool m_DisablePromptEncryption;
		private bool m_IsDisablePromptEncryptionDefault;
        private string m_InternalPath;
		private RaltaVioSettings m_Parent;
		#endregion // Private members

		#region Public definitions
		public static class PromptIsMainValue
		{
			public const string True = "True";
			public const string False = "False";
		}
		public static class PromptDescriptionValue
		{
			public const string TrnDescription = "<TrnDescription>";
		}
		#endregion // Public definitions

		#region Construction and initialization

		/// <summary>
		/// Initialization constructor.
		/// </summary>
		public SettingsTemplateElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// Sets every value to its default and marks all three as default, so SaveTo writes
			// nothing until a setter or LoadFrom changes them.
			m_ElementName = "<Unknown>";

			m_PromptIsMain = PromptIsMainValue.False;
			m_IsPromptIsMainDefault = true;
			m_PromptDescription = "K2BT_PromptDescription";
			m_IsPromptDescriptionDefault = true;
			m_DisablePromptEncryption = false;
			m_IsDisablePromptEncryptionDefault = true;
		}
		#endregion // Construction and initialization

		#region Public properties

		#region IRaltaVioSettingsElement implementation
		public RaltaVioSettings Settings
        {
            // Delegates to the parent, so it depends on Parent having been set.
            get { return ((IRaltaVioSettingsElement)this.Parent).Settings; }
        }

		public RaltaVioSettings Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		/// <summary>
		/// Gets the parent.
		/// </summary>
		IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
		{
			get { return Parent; }
		}
		#endregion // IRaltaVioSettingsElement

		/// <summary>
		/// Gets the name of the element.
		/// </summary>
		/// <value>The name of the element.</value>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string PromptIsMain
		{
			get { return m_PromptIsMain; }
			// Assigning any value, even the default one, marks the setting as explicit so SaveTo
			// will write it.
			set
			{
				m_PromptIsMain = value;
				m_IsPromptIsMainDefault = false;
			}
		}

		public string PromptDescription
		{
			get { return m_PromptDescription; }
			set
			{
				m_PromptDescription = value;
				m_IsPromptDescriptionDefault = false;
			}
		}

		public bool DisablePromptEncryption
		{
			get { return m_DisablePromptEncryption; }
			set
			{
				m_DisablePromptEncryption = value;
				m_IsDisablePromptEncryptionDefault = false;
			}
		}

		public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }
        #endregion

		#region Methods for serialization

		/// <param name="element">Attribute element</param>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			// Taken from the element before the type check, so it is updated even when the element
			// type is rejected.
			InternalPath = element.InternalPath;

			if (element.Type != "Template")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Template"));

			// Resets everything first so that no value from an earlier load survives.
			Initialize();

			m_ElementName = element.Name;
			// Properties
			m_PromptIsMain = element.Attributes.GetPropertyValue<string>("PromptIsMain");
			// The default flags come from the element itself, so a value that was never set there
			// stays default and is not written back by SaveTo.
			m_IsPromptIsMainDefault = element.Attributes.IsPropertyDefault("PromptIsMain");
			m_PromptDescription = element.Attributes.GetPropertyValue<string>("PromptDescription");
			m_IsPromptDescriptionDefault = element.Attributes.IsPropertyDefault("PromptDescription");
			m_DisablePromptEncryption = element.Attributes.GetPropertyValue<bool>("DisablePromptEncryption");
			m_IsDisablePromptEncryptionDefault = element.Attributes.IsPropertyDefault("DisablePromptEncryption");
		}

		/// <param name="element">Attribute element</param>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Template")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Template"));

			// The element is re-initialized before writing, and the serialization flag is set
			// silently around the writes and reset at the end.
			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "PromptIsMain", m_PromptIsMain, m_IsPromptIsMainDefault);
			SaveAttribute(element, "PromptDescription", m_PromptDescription, m_IsPromptDescriptionDefault);
			SaveAttribute(element, "DisablePromptEncryption", m_DisablePromptEncryption, m_IsDisablePromptEncryptionDefault);

			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <param name="element">Attribute element</param>
		/// <param name="attName">Attribute name</param>
		/// <param name="attValue">Attribute value</param>
		/// <param name="isAttDefault">Flag indicating if attribute is using default value</param>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// A value is written only when it was set explicitly and is not null; the boolean
			// setting is never null, so only its flag matters.
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion // Methods for serialization

		#region Cloning methods
		public SettingsTemplateElement Clone()
		{
			// Copies values through the setters, so all three are marked non-default in the clone
			// even when the source still used defaults; the name, parent and internal path are not
			// copied.
			return new SettingsTemplateElement()
			{
				PromptIsMain = this.PromptIsMain,
				PromptDescription = this.PromptDescription,
				DisablePromptEncryption = this.DisablePromptEncryption
			};
		}
		/// <summary>
		/// Clones this instance.
		/// </summary>
		IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
		{
			return Clone();
		}
		#endregion // Cloning methods

		#region GetElement infrastructure
		/// <param name="path">Path</param>
		internal object GetElement(List<string> path)
		{
			// An empty path resolves to this element; any non-empty path throws because a template
			// element has no children.
			if (path.Count == 0)
				return this;

			string name = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}
		#endregion // GetElement infrastructure
		#region Auxiliary methods

		public override string ToString()
		{
			// Returns the same text as the element type checked in LoadFrom and SaveTo.
			return "Template";
		}
		#endregion // Auxiliary methods
	}
}
