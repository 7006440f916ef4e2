/*
 * Holds one name and value pair of a pattern instance element of type "ControlInfoValue" and
 * records, for each half, whether it was set explicitly or left at its default. LoadFrom fills the
 * fields and default flags from a PatternInstanceElement, and SaveTo writes back only the
 * explicitly set, non-null values. The Parent link to a ControlInfoValuesElement supplies the
 * owning instance through both instance interfaces. Clone, GetName and GetValue expose the pair to
 * callers.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;

using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	public class ControlInfoValueElement : Jalnora.SELDAZO.Common.CommonControlInfoValue, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the source element's name.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		private string m_Value;
		private bool m_IsValueDefault;
		private ControlInfoValuesElement m_Parent;
		private string m_InternalPath;
		
		public ControlInfoValueElement() : base()
		{
			Initialize();
			
		}
		
		public ControlInfoValueElement(string name) {
			
			Initialize();
			Name = name;
		}
		
		/// <summary>
		/// Resets both values to empty strings and marks them as defaults, so a later SaveTo writes
		/// neither until a setter runs.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Value = "";
			m_IsValueDefault = true;
		}
		
		public GarroTixInstance Instance
		{
			get
			{
				// Unlike the explicit IK2BInstanceElement version below, this does not check for a
				// missing Parent before reading its Instance.
				return ((IGarroTixInstanceElement)Parent).Instance;
			}
		}
		
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get 
			{ 
				if (this.Parent==null)
					return null;
				return  ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent).Instance; 
			}
		}
		
		public TData GetInstance<TData>()  where TData : class
		{
			// The cast through object lets any reference type be requested; a type the instance is
			// not fails with InvalidCastException.
			return (TData)(object)Instance;
		}
		
		public ControlInfoValuesElement Parent
		{
			get 
			{ 
				return this.m_Parent; 
			}
			internal set 
			{ 
				this.m_Parent = value; 
			}
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}
		
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}
		
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return this.Clone();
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
			// Any assignment, even of an empty string, marks the name as explicitly set, so SaveTo
			// will write it.
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}
		
		public string Value
		{
			get 
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
				m_IsValueDefault = false;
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
		
		
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			if (element == null) throw new System.ArgumentNullException("element");
			// Only elements of type "ControlInfoValue" are accepted.
			if (element.Type != "ControlInfoValue") { throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "ControlInfoValue")); }
			
			// Initialize runs first, so the fields below replace a clean state rather than
			// leftovers from an earlier load.
			Initialize();
			this.m_ElementName = element.Name;
			this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			this.m_Name = element.Attributes.GetPropertyValue<System.String>("name");
			this.m_IsValueDefault = element.Attributes.IsPropertyDefault("value");
			this.m_Value = element.Attributes.GetPropertyValue<System.String>("value");
		}
		
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null) throw new System.ArgumentNullException("element");
			if (element.Type != "ControlInfoValue") { throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "ControlInfoValue")); }
			
			// Clears the target element first, so attributes that are not written below fall back
			// to the element's defaults.
			element.Initialize();
			// The serializing flag is set around the attribute writes and is reset once both are
			// saved.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// For example, with Name set to "size" and Value never assigned, only "name" is
			// written.
			this.SaveAttribute(element,"name", this.m_Name, this.m_IsNameDefault);
			this.SaveAttribute(element,"value", this.m_Value, this.m_IsValueDefault);
			this.InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && (attValue != null))
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		
		public ControlInfoValueElement Clone()
		{
			// The setters mark both values as explicitly set even when the original held defaults,
			// and the copy has no Parent, InternalPath or element name.
			ControlInfoValueElement retVal = new ControlInfoValueElement();
			retVal.Name = Name;
			retVal.Value = Value;
			return retVal;
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		
				
		internal object GetElement(List<string> path)
		{
			// An empty path resolves to this element; any remaining name is reported as not found
			// because this element has no children.
			if (path.Count == 0) { return this; }
			string name = path[0];
					throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}
		
		public override string ToString()
		{
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} - {1}", this.Name, this.Value);
		}

		public override string GetName()
		{
			return Name;
		}

		public override string GetValue()
		{
			return Value;
		}
	}

}
