/*
 * Holds one prompt-rules layout setting: an optional layout web panel plus an ordered list of
 * child layout-rule elements. LoadFrom and SaveTo map it to and from a pattern instance element of
 * type "PromptRulesLayout", and Clone copies it. GetElement walks a path down into its rules. The
 * layout panel is stored as a reference and only resolved through the owning settings' model when
 * first read, so Parent must be set before LayoutObject or LayoutObjectName can resolve anything.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Common.Helpers;

namespace GarmeLin.RaltaVio
{
	public class SettingsPromptRulesLayoutElement : ISettingsObjectRulesLayoutElement, IRaltaVioSettingsElement
	{
		#region Const. Parameters
		protected string m_ElementName;
		private WebPanel m_LayoutObject;
		private KBObjectReference m_LayoutObjectReference;
		private string m_LayoutObjectName;
		private bool m_IsLayoutObjectDefault;
		private BaseCollection<SettingsLayoutRuleElement> m_LayoutRules;
		private SettingsLayoutElement m_Parent;		
		private string m_InternalPath;
		#endregion

		public IBaseCollection<ISettingsLayoutRuleElement> ILayoutRules
		{
			// A new collection is built on every get, so callers should read LayoutRules when they
			// need the live list.
			get { return new BaseCollection<ISettingsLayoutRuleElement>(LayoutRules.ConvertEnumerable<ISettingsLayoutRuleElement>()); }
		}

		public SettingsPromptRulesLayoutElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_LayoutObject = null;
			m_LayoutObjectReference = null;
			m_LayoutObjectName = null;
			m_IsLayoutObjectDefault = true;
			m_LayoutRules = new BaseCollection<SettingsLayoutRuleElement>();
			// The ItemAdded handler gives each rule added through AddLayoutRule, LoadFrom or Clone
			// this element as its Parent. Initialize creates a fresh collection each time, so the
			// handler must be attached again here.
			m_LayoutRules.ItemAdded += new EventHandler<CollectionItemEventArgs<SettingsLayoutRuleElement>>(LayoutRules_ItemAdded);
		}

		#region IRaltaVioSettingsElement Members
		/// <summary>
		/// Settings is found by walking up the parent chain, so it throws when Parent is still
		/// null.
		/// </summary>
		public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }
		public SettingsLayoutElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return Parent; } }
		internal string ElementName { get { return m_ElementName; } }
		#endregion

		public WebPanel LayoutObject
		{
			get
			{
				// Resolves the panel only on first read and caches it. Until then only the
				// reference read by LoadFrom is held.
				if (m_LayoutObject == null && m_LayoutObjectReference != null)
				{
					m_LayoutObject = (WebPanel)m_LayoutObjectReference.GetKBObject(Settings.Model);
				}
				return m_LayoutObject;
			}
			set
			{
				// The object, its reference and its name are kept in step. Marking the value as
				// non-default makes SaveTo write the reference.
				m_LayoutObject = value;
				m_LayoutObjectReference = m_LayoutObject != null ? new KBObjectReference(m_LayoutObject) : null;
				m_LayoutObjectName = m_LayoutObject != null ? m_LayoutObject.Name : null;
				m_IsLayoutObjectDefault = false;
			}
		}

		public string LayoutObjectName
		{
			get
			{
				// Takes the name from the reference through the model without loading the panel
				// itself.
				if (m_LayoutObjectName == null && m_LayoutObjectReference != null)
				{
					m_LayoutObjectName = m_LayoutObjectReference.GetName(Settings.Model);
				}
				return m_LayoutObjectName;
			}
		}

		#region LayoutRules
		public IBaseCollection<SettingsLayoutRuleElement> LayoutRules { get { return m_LayoutRules; } }

		public SettingsLayoutRuleElement AddLayoutRule()
		{
			SettingsLayoutRuleElement elem = new SettingsLayoutRuleElement();
			m_LayoutRules.Add(elem);
			return elem;
		}

		private void LayoutRules_ItemAdded(object sender, CollectionItemEventArgs<SettingsLayoutRuleElement> e)
		{
			e.Data.Parent = this;
		}
		#endregion

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#region Load settings
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null) { throw new ArgumentNullException("element"); }
			if (element.Type != "PromptRulesLayout") { throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "PromptRulesLayout")); }

			// Resets all state first, so loading again drops rules that were loaded earlier.
			Initialize();

			m_ElementName = element.Name;
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			// The value comes from "LayoutObjectReference", while the default flag is taken from
			// the "LayoutObject" property.
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");

			foreach (PatternInstanceElement child in element.Children)
			{ // Layout rules
				// Children with any other name are skipped.
				if (child.Name == "LayoutRule")
				{
					SettingsLayoutRuleElement item = new SettingsLayoutRuleElement();
					item.LoadFrom(child);
					LayoutRules.Add(item);
				}
			}
		}
		#endregion

		#region Save settings
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null) { throw new ArgumentNullException("element"); }
			if (element.Type != "PromptRulesLayout") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "PromptRulesLayout")); }

			// The element is cleared first, so each save rebuilds its children from the current
			// rules.
			element.Initialize();

			// This flag is set silently while writing and reset at the end of SaveTo.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);

			if (m_LayoutRules != null)
			{
				foreach (SettingsLayoutRuleElement item in LayoutRules)
				{
					PatternInstanceElement child = element.Children.AddNewElement("LayoutRule");
					item.SaveTo(child);
				}
			}

			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes the attribute only when it was set explicitly and is not null. Otherwise the
		/// element keeps its value from Initialize.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion

		#region Clone
		public SettingsPromptRulesLayoutElement Clone()
		{
			SettingsPromptRulesLayoutElement clone = new SettingsPromptRulesLayoutElement();
			// Going through the setter resolves this panel and marks the clone's value as
			// explicit. The clone's SaveTo then writes the reference even when this instance held
			// the default. ElementName, Parent and InternalPath are not copied.
			clone.LayoutObject = this.LayoutObject;
			foreach (SettingsLayoutRuleElement item in LayoutRules)
			{
				clone.LayoutRules.Add(item.Clone());
			}
			return clone;
		}
		IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return Clone(); }
		#endregion

		#region GetElement
		/// <summary>
		/// Uses up the path list in place: the first segment is parsed and removed, and the rest is
		/// passed to the chosen rule. If the segment parses as "LayoutRule" with index 1 and there
		/// are two rules, the second rule resolves the remainder. An index out of range returns
		/// null, and any other name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0) { return this; }

			string elemName;
			int elemIndex;
			RaltaVioSettings.ParseChildPath(path[0], out elemName, out elemIndex);
			path.RemoveAt(0);

			switch (elemName)
			{
				case "LayoutRule":
					if (LayoutRules != null && elemIndex >= 0 && elemIndex < LayoutRules.Count)
					{
						return LayoutRules[elemIndex].GetElement(path);
					}
					break;
				default: throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elemName, GetType()));
			}
			return null;
		}
		#endregion

		public override string ToString()
		{
			// Matches the element type that LoadFrom and SaveTo require.
			return "PromptRulesLayout";
		}
	}
}
