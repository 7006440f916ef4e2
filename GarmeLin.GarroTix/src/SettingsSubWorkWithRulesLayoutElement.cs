/*
 * Holds the settings of one SubWorkWithRulesLayout pattern element: an optional web panel used as
 * the layout object and an ordered list of LayoutRule children. LoadFrom resets the object and
 * reads the stored object reference and each rule child. SaveTo clears a target element and writes
 * them back, calling each rule's own SaveTo. The panel and its name come lazily from the stored
 * reference via Settings.Model, reached through Parent, so the element needs a parent before those
 * getters resolve. GetElement descends into the rules by path segments, and Clone makes a detached
 * deep copy.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix
{
	public class SettingsSubWorkWithRulesLayoutElement : IGarroTixSettingsElement, ISettingsObjectRulesLayoutElement
	{
		protected string m_ElementName;
		private WebPanel m_LayoutObject;
		/// <summary>
		/// Persistent reference from which the panel and its name are resolved on demand.
		/// </summary>
		private KBObjectReference m_LayoutObjectReference;
		private string m_LayoutObjectName;
		/// <summary>
		/// True until the layout object is assigned; SaveTo writes the reference only when it is
		/// false.
		/// </summary>
		private bool m_IsLayoutObjectDefault;
		private BaseCollection<SettingsLayoutRuleElement> m_LayoutRules;
		private SettingsLayoutElement m_Parent;
		private string m_InternalPath;
		
		public SettingsSubWorkWithRulesLayoutElement()
		{
			// Initialize holds the setup so LoadFrom can call it again to reset.
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_LayoutObject = null;
			m_LayoutObjectReference = null;
			m_LayoutObjectName = null;
			m_IsLayoutObjectDefault = true;
			// A new collection replaces the old one, which is how a reload discards earlier rules.
			// The ItemAdded subscription sets the Parent of every added rule to this element,
			// whichever path added it: AddLayoutRule, LoadFrom, Clone or LayoutRules.Add.
			m_LayoutRules = new BaseCollection<SettingsLayoutRuleElement>();
			m_LayoutRules.ItemAdded += LayoutRules_ItemAdded;
		}

		public GarroTixSettings Settings
		{
			// Throws when Parent is unset; both lazy getters below rely on it.
			get { return (Parent as IGarroTixSettingsElement).Settings; }
		}

		public SettingsLayoutElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return Parent; }
		}

		internal string ElementName { get { return m_ElementName; } }
		
		public WebPanel LayoutObject
		{
			get
			{
				// Resolved once and cached; later calls return the cached panel until the setter
				// replaces it.
				if(m_LayoutObject == null && m_LayoutObjectReference != null)
				{
					m_LayoutObject = (WebPanel)m_LayoutObjectReference.GetKBObject(Settings.Model);
				}
				return m_LayoutObject;
			}
			set
			{ 
				m_LayoutObject = value;
				// Reference and name follow the new panel. Assigning null clears them but still
				// marks the value non-default, and SaveAttribute then writes nothing for the null
				// reference.
				m_LayoutObjectReference = (m_LayoutObject != null) ? new KBObjectReference(m_LayoutObject) : null;
				m_LayoutObjectName = (m_LayoutObject != null) ? m_LayoutObject.Name : null;
				m_IsLayoutObjectDefault = false;
			}
		}
	
		public string LayoutObjectName
		{
			get
			{
				// Resolved through the model only when nothing is cached; the setter fills the
				// cache directly.
				if(m_LayoutObjectName == null && m_LayoutObjectReference != null)
				{
					m_LayoutObjectName = m_LayoutObjectReference.GetName(Settings.Model);
				}
				return m_LayoutObjectName;
			}
		}
	
		public IBaseCollection<SettingsLayoutRuleElement> LayoutRules
		{
			get { return m_LayoutRules; }
		}

		public SettingsLayoutRuleElement AddLayoutRule()
		{
			SettingsLayoutRuleElement item = new SettingsLayoutRuleElement();
			// The rule's Parent is assigned by the ItemAdded handler.
			m_LayoutRules.Add(item);
			return item;
		}

		private void LayoutRules_ItemAdded(object sender, CollectionItemEventArgs<SettingsLayoutRuleElement> e)
		{
			e.Data.Parent = this;
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if(element == null)
			{
				throw new ArgumentNullException("element");
			}

			// The type must match exactly; ToString returns the same text.
			if(element.Type != "SubWorkWithRulesLayout")
			{
				throw new PatternInstanceException(String.Format(
					"Objects of class '{0}' can only be loaded from elements of type '{1}'",
					GetType().FullName, 
					"SubWorkWithRulesLayout"));
			}

			//Initialize the object
			Initialize();

			//Load fields
			m_ElementName = element.Name;
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");

			//Load children
			foreach(PatternInstanceElement child in element.Children)
			{
				// Non-LayoutRule children are ignored. Rules are added in document order, which
				// gives the indices GetElement uses.
				if(child.Name == "LayoutRule")
				{
					SettingsLayoutRuleElement item = new SettingsLayoutRuleElement();
					item.LoadFrom(child);
					LayoutRules.Add(item);
				}
			}

		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}

			if(element.Type != "SubWorkWithRulesLayout")
			{
				throw new PatternInstanceException(String.Format(
					"Objects of class '{0}' can only be saved to elements of type '{1}'",
					GetType().FullName, 
					"SubWorkWithRulesLayout"));
			}

			//Initialize the element
			element.Initialize();
			// Set silently before anything is written and reset at the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            
			//Save fields
			SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);

			//Save children
			if(m_LayoutRules != null)
			{
				// Each rule gets its own new LayoutRule child, in collection order, so indices
				// stay stable across save and reload.
				foreach(SettingsLayoutRuleElement item in LayoutRules)
				{
					PatternInstanceElement child = element.Children.AddNewElement("LayoutRule");
					item.SaveTo(child);
				}
			}

			// Read after writing, so this object now refers to the element it was saved into.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Skipped attributes keep whatever element.Initialize left, so default or null
			// references are not written.
			if(!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public SettingsSubWorkWithRulesLayoutElement Clone()
		{
			SettingsSubWorkWithRulesLayoutElement clonedObject = new SettingsSubWorkWithRulesLayoutElement();
			// The setter copies the panel, resolving it first if needed, which requires Parent,
			// and marks the copy's layout object as explicitly set. ElementName, InternalPath and
			// Parent are not copied, so the copy starts unattached.
			clonedObject.LayoutObject = LayoutObject;

			//Clone children
			foreach (SettingsLayoutRuleElement item in LayoutRules)
			{
				// Rules are deep-cloned; the copy's ItemAdded handler parents each clone to it.
				clonedObject.LayoutRules.Add(item.Clone());
			}

			return clonedObject;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		internal object GetElement(List<string> path)
		{
			// The caller's list shrinks by one segment per level because of the RemoveAt below;
			// pass a copy if it is needed afterwards.
			if(path.Count == 0)
				return this;

			string childName;
			int childIdx;

			GarroTixSettings.ParseChildPath(path[0], out childName, out childIdx);

			path.RemoveAt(0);

			if(childName == "LayoutRule") //List of LayoutRule objects
			{
				// With three rules, index 0 descends into the first rule with the remaining
				// segments, while index 3 or a negative index returns null.
				if(LayoutRules != null && childIdx >= 0 && childIdx < LayoutRules.Count)
					return LayoutRules[childIdx].GetElement(path);
				return null;
			}
			else //wrong element
			{
			// Names other than LayoutRule throw instead of returning null.
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}

		public override string ToString()
		{
			return "SubWorkWithRulesLayout";
		}
		
		public IBaseCollection<ISettingsLayoutRuleElement> ILayoutRules
		{
			// Creates a new collection per call, so membership changes on the result do not reach
			// LayoutRules; the rule objects are the same instances.
			get { return new BaseCollection<ISettingsLayoutRuleElement>(LayoutRules.ConvertEnumerable<ISettingsLayoutRuleElement>()); }
		}
	}
}
