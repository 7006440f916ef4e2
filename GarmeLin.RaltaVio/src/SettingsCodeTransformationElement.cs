// A class of the prompt settings' layout rules (SettingsLayoutRuleElement's
// transformations), like its sibling in 009 (GarmeLin.GarroTix.SettingsCodeTransformationElement).
using System;
using System.Globalization;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Settings node for one code-transformation entry. It holds a slot name and which parts
	/// (events, conditions, rules) to apply to, and has no children.
	/// </summary>
	public class SettingsCodeTransformationElement : IRaltaVioSettingsElement, GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsCodeTransformationElement
	{
		#region -- Init members --
		
		protected string m_ElementName;
		private string m_Slot;
		/// <summary>
		/// Each value has a flag that stays true until the value is set by the setter or loaded as
		/// non-default. SaveTo writes only the values whose flag is false.
		/// </summary>
		private bool m_IsSlotDefault;
		private string m_ApplyParts;
		private bool m_IsApplyPartsDefault;
	
		private SettingsTransformationsElement m_Parent;
		private string m_InternalPath;
		
		
		public SettingsCodeTransformationElement()
		{
			Initialize();
		}
		
		/// <summary>
		/// Resets every value to its default and marks it as default. LoadFrom calls this before
		/// reading, so attributes missing from the element fall back to these values.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Slot = "";
			m_IsSlotDefault = true;
			m_ApplyParts = "Events";
			m_IsApplyPartsDefault = true;
			}
		#endregion
		
		#region -- Properties --
		public RaltaVioSettings Settings
		{
			get
			{
				// This cast relies on Parent being set before Settings is read. A detached
				// element, such as a fresh Clone, has no parent and would throw here.
				return (Parent as IRaltaVioSettingsElement).Settings;
			}
		}
		
		public SettingsTransformationsElement Parent
		{
			get{ return m_Parent; }
			internal set{ m_Parent = value; }
		}
		
		IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
		{
			get { return this.Parent; }
		}
		
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}
		
		public string Slot
		{
			get
			{
				return m_Slot;
			}
			// Any assignment clears the default flag, even assigning the default value itself.
			// After that, the value is written out explicitly on save.
			set
			{
				m_Slot = value;
				m_IsSlotDefault = false;
			}
		}
		
		public string ApplyParts
		{
			get
			{
				return m_ApplyParts;
			}
			set
			{
				m_ApplyParts = value;
				m_IsApplyPartsDefault = false;
			}
		}
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		
		/// <summary>
		/// These are the accepted spellings of ApplyParts. The default set by Initialize is Events.
		/// </summary>
		public static class ApplyPartsValue
		{
			#region -- Constants --
			public const string Events = "Events";
			public const string Conditions = "Conditions";
			public const string Rules = "Rules";
			public const string EventsAndConditions = "EventsAndConditions";
			public const string EventsAndRules = "EventsAndRules";
			public const string ConditionsAndRules = "ConditionsAndRules";
			public const string All = "All";

			#endregion
		}
		#endregion

		#region -- Serialization methods --

		/// <summary>
		/// Rebuilds this element from a stored element of type "CodeTransformation". Any other type
		/// throws PatternInstanceException.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			// This line runs before the null check, so a null element fails here with a null
			// reference and not with ArgumentNullException.
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "CodeTransformation")
			{
				throw new PatternInstanceException(
					String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
						GetType().FullName, "CodeTransformation")
					);
			}
			
			// Initialize must run before the attributes are read, so that no values from an
			// earlier load remain.
			Initialize();
			m_ElementName = element.Name;
			
			
			m_Slot = element.Attributes.GetPropertyValue<string>("Slot");
			// The default flag is taken from the attribute store, so a value that was never set
			// explicitly stays omitted when saved again.
			m_IsSlotDefault = element.Attributes.IsPropertyDefault("Slot");
			
			
			m_ApplyParts = element.Attributes.GetPropertyValue<string>("ApplyParts");
			m_IsApplyPartsDefault = element.Attributes.IsPropertyDefault("ApplyParts");
			
			}
		
		/// <summary>
		/// Writes only the non-default values into the element, after clearing it.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.Type != "CodeTransformation") {
				throw new PatternInstanceException(
				String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					GetType().FullName, "CodeTransformation")
					);
			}
			// Clearing the element first means attributes that are now default do not survive from
			// an earlier save.
			element.Initialize();
			
			// The serializing marker is set for the length of the writes and removed at the end.
			// If SaveAttribute throws, the marker stays set.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "Slot", m_Slot, m_IsSlotDefault);
			
			SaveAttribute(element, "ApplyParts", m_ApplyParts, m_IsApplyPartsDefault);
			
			InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		/// <summary>
		/// Skips values that are default or null, so the stored element keeps only explicit
		/// choices.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null) {
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		
		#endregion
		
		#region -- Methods --
		/// <summary>
		/// The copy goes through the property setters, so both values are marked non-default even
		/// if they were default in the source. Parent and InternalPath are not copied.
		/// </summary>
		public SettingsCodeTransformationElement Clone()
		{
			SettingsCodeTransformationElement clone = new SettingsCodeTransformationElement();
			
			clone.Slot = this.Slot;
			clone.ApplyParts = this.ApplyParts;
			
			return clone;
		}
		
		IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
		{
			return Clone();
		}
		
		/// <summary>
		/// This element is a leaf. An empty path resolves to itself, and any remaining segment
		/// throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			
			string element = path[0];
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", element, this.GetType()));
		}
		
		public override string ToString()
		{
			return "CodeTransformation";
		}
		
		#endregion
		
	}

}
