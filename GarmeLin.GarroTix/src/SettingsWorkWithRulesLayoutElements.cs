/*
 * Three settings element classes hold an optional layout web panel and an ordered list of layout
 * rules, one class each for the "WorkWithRulesLayout", "WorkWithTwoPaneRulesLayout" and
 * "SubWorkWithTwoPaneRulesLayout" pattern nodes. Each loads from and saves to a
 * PatternInstanceElement whose Type must match its own ToString value, and recurses into
 * SettingsLayoutRuleElement for every "LayoutRule" child. The panel is kept as a KBObjectReference
 * and resolved lazily through the parent chain's Settings.Model, so Parent must be set before the
 * panel or its name is read from a reference alone. Rules get their Parent set by a collection
 * hook whenever they are added. GetElement walks a list of path segments down into the rules.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using System.Collections.Generic;
using SrcEntities = Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Settings element for a "WorkWithRulesLayout" pattern node; the two classes below have the
	/// same members and differ only in the node type string they accept and return.
	/// </summary>
	[Serializable()]
	public class SettingsWorkWithRulesLayoutElement : IGarroTixSettingsElement, ISettingsObjectRulesLayoutElement 
	{
		protected string m_ElementName;
		/// <summary>
		/// Not serialized, so after binary deserialization it is null and the LayoutObject getter
		/// rebuilds it from m_LayoutObjectReference.
		/// </summary>
		[NonSerialized]
		private WebPanel m_LayoutObject;
		/// <summary>
		/// The stored identity of the layout panel; LoadFrom fills it and SaveTo writes it, while
		/// m_LayoutObject and m_LayoutObjectName are caches derived from it.
		/// </summary>
		private KBObjectReference m_LayoutObjectReference;
		private string m_LayoutObjectName;
		/// <summary>
		/// True while the layout object keeps its default value; SaveTo does not write the
		/// reference while this is true.
		/// </summary>
		private bool m_IsLayoutObjectDefault;
		
		private BaseCollection<SettingsLayoutRuleElement> m_LayoutRules;
		/// <summary>
		/// Not serialized, so a deserialized instance has no parent and Settings cannot be reached
		/// until Parent is assigned again.
		/// </summary>
		[NonSerialized()]
		private SettingsLayoutElement m_Parent;
		
		[NonSerialized()]
		private string m_InternalPath;

		public SettingsWorkWithRulesLayoutElement() 
		{
			Initialize();
		}

		/// <summary>
		/// Resets every field to the empty state and creates a fresh rule collection with the
		/// ItemAdded hook attached; rules held before the call are no longer part of this element.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_LayoutObject = null;
			m_LayoutObjectReference = null;
			m_LayoutObjectName = null;
			m_IsLayoutObjectDefault = true;
			m_LayoutRules = new BaseCollection<SettingsLayoutRuleElement>();
			m_LayoutRules.ItemAdded += new EventHandler<CollectionItemEventArgs<SettingsLayoutRuleElement>>(LayoutRules_ItemAdded);
		}

		/// <summary>
		/// Not stored here: each read goes up through Parent, so the value follows whatever
		/// settings tree the element is attached to at that moment.
		/// </summary>
		public GarroTixSettings Settings
		{
			get
			{
				return ((IGarroTixSettingsElement)Parent).Settings;
			}
		}
		public SettingsLayoutElement Parent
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
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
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
		public WebPanel LayoutObject
		{
			get
			{
				// Resolved only when no panel is cached and a reference exists; the result is
				// cached, and LoadFrom clears that cache through Initialize before it reads a new
				// reference.
				if (m_LayoutObject == null && m_LayoutObjectReference != null)
				{
					m_LayoutObject = (WebPanel)m_LayoutObjectReference.GetKBObject(Settings.Model);
				}
				return m_LayoutObject;
			}
			set
			{
				// Keeps the cache, the reference and the name in step; assigning null clears all
				// three. It also marks the value as non-default, so SaveTo writes it whenever it
				// is not null.
				m_LayoutObject = value;
				m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_LayoutObjectName = value != null ? value.Name : null;
				m_IsLayoutObjectDefault = false;
			}
		}

		public string LayoutObjectName
		{
			get
			{
				// Same lazy pattern as LayoutObject: the name comes from the reference through
				// Settings.Model and is cached; it stays null while no reference is set.
				if (m_LayoutObjectName == null && m_LayoutObjectReference != null)
				{
					m_LayoutObjectName = m_LayoutObjectReference.GetName(Settings.Model);
				}
				return m_LayoutObjectName;
			}
		}
		public IBaseCollection<SettingsLayoutRuleElement> LayoutRules
		{
			get
			{
				return m_LayoutRules;
			}
		}
		/// <summary>
		/// Adding through the collection fires LayoutRules_ItemAdded, so the returned rule already
		/// has this element as its parent.
		/// </summary>
		public SettingsLayoutRuleElement AddLayoutRule()
		{
			SettingsLayoutRuleElement newElement = new SettingsLayoutRuleElement();
			m_LayoutRules.Add(newElement);
			return newElement;
		}
		
		/// <summary>
		/// Every way of adding a rule (AddLayoutRule, LoadFrom, Clone, or a caller using
		/// LayoutRules.Add) passes through this handler, which keeps each rule's Parent pointing at
		/// its owner.
		/// </summary>
		private void LayoutRules_ItemAdded(object sender, CollectionItemEventArgs<SettingsLayoutRuleElement> e)
		{
			e.Data.Parent = this;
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


		/// <summary>
		/// Rebuilds the element from a node: records its internal path, checks the node type,
		/// clears state, then reads the name, the layout reference and its default flag, and loads
		/// each child named "LayoutRule" in node order; other children are ignored.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WorkWithRulesLayout")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "WorkWithRulesLayout"));
			}
			// Initialize replaces the rule collection, so rules from an earlier load are not
			// merged with the new ones.
			Initialize();

			m_ElementName = element.Name;
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");

			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "LayoutRule")
				{
					SettingsLayoutRuleElement itemLayoutRule = new SettingsLayoutRuleElement();
					itemLayoutRule.LoadFrom(child);
					LayoutRules.Add(itemLayoutRule);
				}
			}
			
		}
		/// <summary>
		/// Clears the target node with Initialize first, so after the call it holds only what is
		/// written here.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WorkWithRulesLayout")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "WorkWithRulesLayout"));
			}
			element.Initialize();

			// The flag is set silently for the length of the write and reset silently at the end.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// A default or null reference is not written, which leaves the attribute at its
			// default in the node.
			SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);
			if (m_LayoutRules != null)
			{
				foreach (SettingsLayoutRuleElement item in LayoutRules)
				{
					// One new "LayoutRule" child per rule, in collection order, which LoadFrom
					// reads back in the same order.
					PatternInstanceElement child = element.Children.AddNewElement("LayoutRule");
					item.SaveTo(child);
				}
			}

			// The internal path is taken from the node only after everything has been written into
			// it.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies the layout object and a clone of each rule; the name, internal path and parent
		/// are not copied, so the clone starts named "&lt;Unknown&gt;" with no parent. Reading
		/// LayoutObject here can resolve the panel through Settings, and assigning it through the
		/// setter marks the clone's value as non-default.
		/// </summary>
		public SettingsWorkWithRulesLayoutElement Clone()
		{
			SettingsWorkWithRulesLayoutElement clone = new SettingsWorkWithRulesLayoutElement();

			clone.LayoutObject = LayoutObject;
			foreach (SettingsLayoutRuleElement item in LayoutRules)
			{
				clone.LayoutRules.Add(item.Clone());
			}
			return clone;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Consumes the path from the front: an empty list returns this element; otherwise the
		/// first segment is parsed into a child type and index, removed from the caller's list, and
		/// the rest is handed to the chosen rule. With three rules and a first segment for
		/// LayoutRule index 1, the call recurses into the second rule with the remaining segments;
		/// with index 3 it returns null.
		/// </summary>
		internal object GetElement(List<String> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string elemType;
			int elemIndex;
			GarroTixSettings.ParseChildPath(path[0], out elemType, out elemIndex);
			path.RemoveAt(0);

			if (elemType == "LayoutRule")
			{
				if (LayoutRules != null && elemIndex >= 0 && elemIndex < LayoutRules.Count)
				{
					return LayoutRules[elemIndex].GetElement(path);
				}
				return null;
			}
			// Any child type other than "LayoutRule" is an error rather than a null result.
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", elemType, GetType()));
		}
		/// <summary>
		/// Returns the node type string this class loads from and saves to.
		/// </summary>
		public override string ToString()
		{
			return "WorkWithRulesLayout";
		}
		#region ISettingsObjectRulesLayoutElement Members

		/// <summary>
		/// Exposes the rules through the interface type; each read builds a new collection from the
		/// current rules.
		/// </summary>
		public IBaseCollection<ISettingsLayoutRuleElement> ILayoutRules
		{
			get 
			{ 
				return new BaseCollection<ISettingsLayoutRuleElement>(LayoutRules.ConvertEnumerable<ISettingsLayoutRuleElement>());
			}
		}

		#endregion
	}

	/// <summary>
	/// Settings element for a "WorkWithTwoPaneRulesLayout" node, with the same fields, lazy lookups
	/// and load/save flow as the class above.
	/// </summary>
	[Serializable()]
	public class SettingsWorkWithTwoPaneRulesLayoutElement : IGarroTixSettingsElement, ISettingsObjectRulesLayoutElement 
	{
		protected string m_ElementName;
		[NonSerialized]
		private WebPanel m_LayoutObject;
		private KBObjectReference m_LayoutObjectReference;
		private string m_LayoutObjectName;
		private bool m_IsLayoutObjectDefault;
		
		/// <summary>
		/// Rule children in load or insertion order; each one is parented to this element by
		/// LayoutRules_ItemAdded.
		/// </summary>
		private BaseCollection<SettingsLayoutRuleElement> m_LayoutRules;
		[NonSerialized()]
		private SettingsLayoutElement m_Parent;
		
		[NonSerialized()]
		private string m_InternalPath;

		public SettingsWorkWithTwoPaneRulesLayoutElement() 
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
			m_LayoutRules.ItemAdded += new EventHandler<CollectionItemEventArgs<SettingsLayoutRuleElement>>(LayoutRules_ItemAdded);
		}

		public GarroTixSettings Settings
		{
			get
			{
				// Parent must be set and must implement IGarroTixSettingsElement. With no
				// parent, the lazy getters that need Settings.Model fail.
				return ((IGarroTixSettingsElement)Parent).Settings;
			}
		}
		public SettingsLayoutElement Parent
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
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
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
		public WebPanel LayoutObject
		{
			get
			{
				// The panel is fetched from the model once and cached; later reads return the
				// cached panel.
				if (m_LayoutObject == null && m_LayoutObjectReference != null)
				{
					m_LayoutObject = (WebPanel)m_LayoutObjectReference.GetKBObject(Settings.Model);
				}
				return m_LayoutObject;
			}
			set
			{
				m_LayoutObject = value;
				// A non-null panel yields a new reference and its name; null clears both, and
				// either way the value counts as explicitly set.
				m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_LayoutObjectName = value != null ? value.Name : null;
				m_IsLayoutObjectDefault = false;
			}
		}

		public string LayoutObjectName
		{
			get
			{
				if (m_LayoutObjectName == null && m_LayoutObjectReference != null)
				{
					m_LayoutObjectName = m_LayoutObjectReference.GetName(Settings.Model);
				}
				return m_LayoutObjectName;
			}
		}
		public IBaseCollection<SettingsLayoutRuleElement> LayoutRules
		{
			get
			{
				return m_LayoutRules;
			}
		}
		public SettingsLayoutRuleElement AddLayoutRule()
		{
			SettingsLayoutRuleElement newElement = new SettingsLayoutRuleElement();
			m_LayoutRules.Add(newElement);
			return newElement;
		}
		
		/// <summary>
		/// Assigns this element as the parent of each rule added to the collection, including those
		/// added in LoadFrom and Clone.
		/// </summary>
		private void LayoutRules_ItemAdded(object sender, CollectionItemEventArgs<SettingsLayoutRuleElement> e)
		{
			e.Data.Parent = this;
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


		/// <summary>
		/// Node type must be exactly "WorkWithTwoPaneRulesLayout"; a node of one of the sibling
		/// types is rejected with PatternInstanceException.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WorkWithTwoPaneRulesLayout")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "WorkWithTwoPaneRulesLayout"));
			}
			Initialize();

			m_ElementName = element.Name;
			// The reference and the default flag are read separately, and SaveTo uses that flag to
			// decide whether the reference is written back.
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");

			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "LayoutRule")
				{
					SettingsLayoutRuleElement itemLayoutRule = new SettingsLayoutRuleElement();
					itemLayoutRule.LoadFrom(child);
					LayoutRules.Add(itemLayoutRule);
				}
			}
			
		}
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WorkWithTwoPaneRulesLayout")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "WorkWithTwoPaneRulesLayout"));
			}
			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// SaveAttribute writes the value only when it is both non-default and non-null.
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
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Each rule is cloned, not shared, so the clone's rules are separate objects parented to
		/// the clone.
		/// </summary>
		public SettingsWorkWithTwoPaneRulesLayoutElement Clone()
		{
			SettingsWorkWithTwoPaneRulesLayoutElement clone = new SettingsWorkWithTwoPaneRulesLayoutElement();

			clone.LayoutObject = LayoutObject;
			foreach (SettingsLayoutRuleElement item in LayoutRules)
			{
				clone.LayoutRules.Add(item.Clone());
			}
			return clone;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		internal object GetElement(List<String> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string elemType;
			int elemIndex;
			GarroTixSettings.ParseChildPath(path[0], out elemType, out elemIndex);
			path.RemoveAt(0);

			if (elemType == "LayoutRule")
			{
				// An index below zero or at or past the rule count gives null instead of an
				// exception.
				if (LayoutRules != null && elemIndex >= 0 && elemIndex < LayoutRules.Count)
				{
					return LayoutRules[elemIndex].GetElement(path);
				}
				return null;
			}
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", elemType, GetType()));
		}
		public override string ToString()
		{
			return "WorkWithTwoPaneRulesLayout";
		}
		#region ISettingsObjectRulesLayoutElement Members

		public IBaseCollection<ISettingsLayoutRuleElement> ILayoutRules
		{
			get 
			{ 
				return new BaseCollection<ISettingsLayoutRuleElement>(LayoutRules.ConvertEnumerable<ISettingsLayoutRuleElement>());
			}
		}

		#endregion
	}

	/// <summary>
	/// Settings element for a "SubWorkWithTwoPaneRulesLayout" node, following the same pattern as
	/// the two classes above.
	/// </summary>
	[Serializable()]
	public class SettingsSubWorkWithTwoPaneRulesLayoutElement : IGarroTixSettingsElement, ISettingsObjectRulesLayoutElement 
	{
		protected string m_ElementName;
		[NonSerialized]
		private WebPanel m_LayoutObject;
		private KBObjectReference m_LayoutObjectReference;
		private string m_LayoutObjectName;
		private bool m_IsLayoutObjectDefault;
		
		private BaseCollection<SettingsLayoutRuleElement> m_LayoutRules;
		[NonSerialized()]
		private SettingsLayoutElement m_Parent;
		
		[NonSerialized()]
		private string m_InternalPath;

		public SettingsSubWorkWithTwoPaneRulesLayoutElement() 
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
			// The handler is attached to each new collection here, so LoadFrom, which calls
			// Initialize, keeps the parenting behaviour.
			m_LayoutRules = new BaseCollection<SettingsLayoutRuleElement>();
			m_LayoutRules.ItemAdded += new EventHandler<CollectionItemEventArgs<SettingsLayoutRuleElement>>(LayoutRules_ItemAdded);
		}

		public GarroTixSettings Settings
		{
			get
			{
				return ((IGarroTixSettingsElement)Parent).Settings;
			}
		}
		public SettingsLayoutElement Parent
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
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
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
		public WebPanel LayoutObject
		{
			get
			{
				if (m_LayoutObject == null && m_LayoutObjectReference != null)
				{
					// Needs Parent set, since Settings.Model is reached through it; the cast
					// result must be a WebPanel.
					m_LayoutObject = (WebPanel)m_LayoutObjectReference.GetKBObject(Settings.Model);
				}
				return m_LayoutObject;
			}
			set
			{
				m_LayoutObject = value;
				m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
				m_LayoutObjectName = value != null ? value.Name : null;
				m_IsLayoutObjectDefault = false;
			}
		}

		public string LayoutObjectName
		{
			get
			{
				// Name lookup goes through the model only once; a name set by the LayoutObject
				// setter is used as it is.
				if (m_LayoutObjectName == null && m_LayoutObjectReference != null)
				{
					m_LayoutObjectName = m_LayoutObjectReference.GetName(Settings.Model);
				}
				return m_LayoutObjectName;
			}
		}
		public IBaseCollection<SettingsLayoutRuleElement> LayoutRules
		{
			get
			{
				return m_LayoutRules;
			}
		}
		public SettingsLayoutRuleElement AddLayoutRule()
		{
			SettingsLayoutRuleElement newElement = new SettingsLayoutRuleElement();
			m_LayoutRules.Add(newElement);
			return newElement;
		}
		
		private void LayoutRules_ItemAdded(object sender, CollectionItemEventArgs<SettingsLayoutRuleElement> e)
		{
			e.Data.Parent = this;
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


		/// <summary>
		/// Loads state from a node of type "SubWorkWithTwoPaneRulesLayout", replacing everything
		/// held before.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "SubWorkWithTwoPaneRulesLayout")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "SubWorkWithTwoPaneRulesLayout"));
			}
			Initialize();

			m_ElementName = element.Name;
			m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");

			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "LayoutRule")
				{
					SettingsLayoutRuleElement itemLayoutRule = new SettingsLayoutRuleElement();
					itemLayoutRule.LoadFrom(child);
					LayoutRules.Add(itemLayoutRule);
				}
			}
			
		}
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "SubWorkWithTwoPaneRulesLayout")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "SubWorkWithTwoPaneRulesLayout"));
			}
			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// Only a non-default, non-null reference reaches the node; otherwise the node keeps
			// its default.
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
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// The clone takes the panel through the setter and a separate clone of each rule, but
		/// keeps its own default name, parent and internal path.
		/// </summary>
		public SettingsSubWorkWithTwoPaneRulesLayoutElement Clone()
		{
			SettingsSubWorkWithTwoPaneRulesLayoutElement clone = new SettingsSubWorkWithTwoPaneRulesLayoutElement();

			clone.LayoutObject = LayoutObject;
			foreach (SettingsLayoutRuleElement item in LayoutRules)
			{
				clone.LayoutRules.Add(item.Clone());
			}
			return clone;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Removes the first segment from the caller's list before recursing, so the caller's list
		/// is shorter after the call.
		/// </summary>
		internal object GetElement(List<String> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string elemType;
			int elemIndex;
			GarroTixSettings.ParseChildPath(path[0], out elemType, out elemIndex);
			path.RemoveAt(0);

			if (elemType == "LayoutRule")
			{
				if (LayoutRules != null && elemIndex >= 0 && elemIndex < LayoutRules.Count)
				{
					return LayoutRules[elemIndex].GetElement(path);
				}
				return null;
			}
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", elemType, GetType()));
		}
		public override string ToString()
		{
			// Matches the type string that LoadFrom and SaveTo require.
			return "SubWorkWithTwoPaneRulesLayout";
		}
		#region ISettingsObjectRulesLayoutElement Members

		public IBaseCollection<ISettingsLayoutRuleElement> ILayoutRules
		{
			get 
			{ 
				// A fresh collection of the current rules, typed as the interface, is built on
				// every read.
				return new BaseCollection<ISettingsLayoutRuleElement>(LayoutRules.ConvertEnumerable<ISettingsLayoutRuleElement>());
			}
		}

		#endregion
	}
		
}
