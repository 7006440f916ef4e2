/*
 * Holds in-memory settings nodes for a code transformation, a condition operator and a pattern
 * condition, each loaded from and saved to a PatternInstanceElement whose Type must match the
 * class. Setters and LoadFrom track whether each value is still the default, and SaveTo writes
 * only values that are not. Condition operators form a tree: one item list holds nested operators
 * and pattern conditions, its ItemAdded handler links each child's Parent, and Settings is reached
 * by walking Parents upward. Pattern conditions decide IsValid by asking a layout helper whether a
 * named part is present.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	#region SettingsCodeTransformationElement
	
	/// <summary>
	/// Leaf node with no children, so GetElement resolves only an empty path.
	/// </summary>
	public class SettingsCodeTransformationElement : IGarroTixSettingsElement, GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsCodeTransformationElement
	{
		#region -- Init members --
		
		protected string m_ElementName;
		private string m_Slot;
		/// <summary>
		/// True while Slot still holds its initial or loaded default; SaveTo skips writing the
		/// attribute in that case.
		/// </summary>
		private bool m_IsSlotDefault;
		private string m_ApplyParts;
		private bool m_IsApplyPartsDefault;
	
		/// <summary>
		/// Settings reads through this reference, so reading Settings before a parent is assigned
		/// throws a NullReferenceException.
		/// </summary>
		private SettingsTransformationsElement m_Parent;
		private string m_InternalPath;
		
		
		public SettingsCodeTransformationElement()
		{
			Initialize();
		}
		
		/// <summary>
		/// Resets every value to its default and marks it default; LoadFrom calls this before
		/// reading attributes.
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
		public GarroTixSettings Settings
		{
			get
			{
				// Settings are not stored per node; they come from the parent chain.
				return (Parent as IGarroTixSettingsElement).Settings;
			}
		}
		
		public SettingsTransformationsElement Parent
		{
			get{ return m_Parent; }
			internal set{ m_Parent = value; }
		}
		
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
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
			set
			{
				m_Slot = value;
				// Any assignment, even of the default value, marks Slot as explicitly set, so
				// SaveTo will write it.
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
		/// Known values for ApplyParts; the setter stores any string without checking it against
		/// this list.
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
		/// Checks the element type, resets to defaults, then copies the element name and both
		/// attributes along with whether each attribute is still at its default.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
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
			
			Initialize();
			m_ElementName = element.Name;
			
			
			m_Slot = element.Attributes.GetPropertyValue<string>("Slot");
			// Taking the default flag from the attribute store keeps an unchanged value from being
			// written back as explicit on save.
			m_IsSlotDefault = element.Attributes.IsPropertyDefault("Slot");
			
			
			m_ApplyParts = element.Attributes.GetPropertyValue<string>("ApplyParts");
			m_IsApplyPartsDefault = element.Attributes.IsPropertyDefault("ApplyParts");
			
			}
		
		/// <summary>
		/// Writes this node into a reinitialized element of type CodeTransformation; the
		/// serializing marker is set before the attribute writes and reset after them.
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
			element.Initialize();
			
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "Slot", m_Slot, m_IsSlotDefault);
			
			SaveAttribute(element, "ApplyParts", m_ApplyParts, m_IsApplyPartsDefault);
			
			// Recorded after the writes so InternalPath matches the element just saved to.
			InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		/// <summary>
		/// Writes only explicitly set, non-null values; a default or null value leaves the
		/// attribute unset on the element.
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
		/// Copies only Slot and ApplyParts; name, parent and internal path stay at their defaults.
		/// Because the setters are used, the clone marks both values explicit, so its SaveTo writes
		/// them even when the source still had defaults.
		/// </summary>
		public SettingsCodeTransformationElement Clone()
		{
			SettingsCodeTransformationElement clone = new SettingsCodeTransformationElement();
			
			clone.Slot = this.Slot;
			clone.ApplyParts = this.ApplyParts;
			
			return clone;
		}
		
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
		
		/// <summary>
		/// With an empty path the node itself is returned; any remaining segment throws, naming the
		/// first segment.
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
	
	#endregion
	#region SettingsConditionOpElement
	
	/// <summary>
	/// Inner node of a condition tree: holds an operator and an ordered mix of nested operators and
	/// pattern conditions, and can be cloned, serialized and addressed by path.
	/// </summary>
	public class SettingsConditionOpElement : GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.BaseSettingsConditionOpElement, IEnumerable<IGarroTixSettingsElement>, IGarroTixSettingsElement, GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement, GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.IValidateRule
	{
		#region -- Init members --
		
		protected string m_ElementName;
		private string m_Operator;
		private bool m_IsOperatorDefault;
		
		/// <summary>
		/// One list holds both child kinds, so their relative order is kept and SaveTo reproduces
		/// it.
		/// </summary>
		private BaseCollection<IGarroTixSettingsElement> m_Items;
	
		private IGarroTixSettingsElement m_Parent;
		private string m_InternalPath;
		
		#region - Constant -
		public static class OperatorValue
		{
			public const string Or = "or";
			public const string And = "and";
			public const string Not = "not";
		}
		#endregion
		#region SettingsConditionOpElement()
		public SettingsConditionOpElement()
		{
			Initialize();
		}
		#endregion
		
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			// Default operator is "not".
			m_Operator = "not";
			m_IsOperatorDefault = true;
			m_Items = new BaseCollection<IGarroTixSettingsElement>();
			// The handler is attached to each new list, so after Initialize replaces the list,
			// added children are still parented and checked.
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixSettingsElement>>(Items_ItemAdded);
		}
		#endregion
		
		#region -- Properties --
		public GarroTixSettings Settings
		{
			get
			{
				return Parent.Settings;
			}
		}
		
		public IGarroTixSettingsElement Parent
		{
			get{ return m_Parent; }
			internal set{ m_Parent = value; }
		}
		
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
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
		
		public string Operator
		{
			get
			{
				return m_Operator;
			}
			set
			{
				m_Operator = value;
				m_IsOperatorDefault = false;
			}
		}
		
		#region - Child properties -
		/// <summary>
		/// Builds a new read-only filtered copy on every read; adding to it does not reach m_Items,
		/// so children must go through Add or the Add methods.
		/// </summary>
		public IBaseCollection<SettingsConditionOpElement> ConditionOps
		{
			get
			{
				IBaseCollection<SettingsConditionOpElement> conditionOps = new BaseCollection<SettingsConditionOpElement>();
				foreach (IGarroTixSettingsElement el in m_Items)
				{
					if (el is SettingsConditionOpElement)
					{
						conditionOps.Add((SettingsConditionOpElement)el);
					}
				}
				return conditionOps.AsReadOnly();
			}
		}
		
		public IBaseCollection<SettingsPatternConditionElement> PatternConditions
		{
			get
			{
				IBaseCollection<SettingsPatternConditionElement> patternConditions = new BaseCollection<SettingsPatternConditionElement>();
				foreach (IGarroTixSettingsElement el in m_Items)
				{
					if (el is SettingsPatternConditionElement)
					{
						patternConditions.Add((SettingsPatternConditionElement)el);
					}
				}
				return patternConditions.AsReadOnly();
			}
		}
		
		/// <summary>
		/// Returns the live list; adding through it still fires ItemAdded, so parents are set and
		/// other types rejected.
		/// </summary>
		public IBaseCollection<IGarroTixSettingsElement> Items
		{
			get
			{
				return m_Items;
			}
		}
		
		#region - IEnumerable<T> Members -

		public IEnumerator<IGarroTixSettingsElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
		
		#endregion
		
		#region - IEnumerable Members -

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
		
		#endregion
		#endregion
		
		#endregion
		
		#region -- Methods --
		/// <summary>
		/// Items_ItemAdded runs on this add, setting the child's Parent or throwing for an
		/// unsupported type.
		/// </summary>
		public void Add(IGarroTixSettingsElement item)
		{
			m_Items.Add(item);
		}
		
		public SettingsConditionOpElement AddConditionOp()
		{
			SettingsConditionOpElement item = new SettingsConditionOpElement();
			m_Items.Add(item);
			return item;
		}
		
		private void ConditionOps_ItemAdded(object sender, CollectionItemEventArgs<SettingsConditionOpElement> e)
		{
			e.Data.Parent = this;
		}
		public SettingsPatternConditionElement AddPatternCondition()
		{
			SettingsPatternConditionElement item = new SettingsPatternConditionElement();
			m_Items.Add(item);
			return item;
		}
		
		private void PatternConditions_ItemAdded(object sender, CollectionItemEventArgs<SettingsPatternConditionElement> e)
		{
			e.Data.Parent = this;
		}
		
		/// <summary>
		/// Only the two known child kinds are accepted; any other type throws a
		/// PatternInstanceException from inside the add.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixSettingsElement> e)
		{
			if (e.Data is SettingsConditionOpElement) {
				((SettingsConditionOpElement)e.Data).Parent = this;
			} else if (e.Data is SettingsPatternConditionElement) {
				((SettingsPatternConditionElement)e.Data).Parent = this;
			} else {
				throw new PatternInstanceException(
					String.Format("An object of an unexpected type {0} was added as child of {1}.",
						e.Data.GetType(), this.GetType())
				);
			}
		}
		#endregion
		
		#region -- Properties --
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion
		#region -- Serialization methods --
		/// <summary>
		/// Loads the operator and then the children, recursively building the subtree from the
		/// element.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "ConditionOp")
			{
				throw new PatternInstanceException(
					String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
						this.GetType().FullName, "ConditionOp")
					);
			}
			
			// Initialize replaces the item list, so loading into a used object does not keep
			// earlier children.
			Initialize();
			m_ElementName = element.Name;
			
			
			m_Operator = element.Attributes.GetPropertyValue<string>("Operator");
			m_IsOperatorDefault = element.Attributes.IsPropertyDefault("Operator");
			
			// Children are read in document order; child names other than ConditionOp and
			// PatternCondition are skipped without error.
			foreach (PatternInstanceElement childEl in element.Children)
			{
				switch (childEl.Name)
				{
				case "ConditionOp":
					SettingsConditionOpElement tmpEl = new SettingsConditionOpElement();
					tmpEl.LoadFrom(childEl);
					this.Add(tmpEl);
					break;
				case "PatternCondition":
					SettingsPatternConditionElement patternCondition = new SettingsPatternConditionElement();
					patternCondition.LoadFrom(childEl);
					this.Add(patternCondition);
					break;
				}
			}
		}
		
		/// <summary>
		/// Writes the operator and then each child into a new child element of its kind, recursing
		/// through the tree.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.Type != "ConditionOp") {
				throw new PatternInstanceException(
				String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					this.GetType().FullName, "ConditionOp")
					);
			}
			element.Initialize();
			
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "Operator", m_Operator, m_IsOperatorDefault);
			
			// Iterating m_Items keeps the original interleaving of operators and conditions in the
			// saved element.
			foreach (IGarroTixSettingsElement el in m_Items) {
				if (el is SettingsConditionOpElement) {
					PatternInstanceElement childElement;
					childElement = element.Children.AddNewElement("ConditionOp");
					((SettingsConditionOpElement)el).SaveTo(childElement);
				} else if (el is SettingsPatternConditionElement){
					PatternInstanceElement childElement;
					childElement = element.Children.AddNewElement("PatternCondition");
					((SettingsPatternConditionElement)el).SaveTo(childElement);
				}
			}
			InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null) {
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion
		
		#region -- Methods --
		/// <summary>
		/// Deep copy: copies the operator and clones each child through its own Clone, and Add
		/// re-parents each copy to the new node.
		/// </summary>
		public SettingsConditionOpElement Clone()
		{
			SettingsConditionOpElement clone = new SettingsConditionOpElement();
			
			clone.Operator = this.Operator;
			foreach(IGarroTixSettingsElement item in this)
			{
				clone.Add(item.Clone());
			}
			
			return clone;
		}
		
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
		
		/// <summary>
		/// Resolves a path by consuming one segment per level: ParseChildPath splits the first
		/// segment into a child name and an index, and the index counts only children of that kind.
		/// With items [ConditionOp, PatternCondition, PatternCondition], name PatternCondition with
		/// index 1 picks the third item. The segment is removed from the shared list before
		/// recursing.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			
			string intName;
			int index;
			
			GarroTixSettings.ParseChildPath(path[0], out intName, out index);
			// Mutates the caller's list, so callers should not expect the path intact afterwards.
			path.RemoveAt(0);
			
			switch (intName)
			{
			case "ConditionOp":
				// Each ConditionOps access rebuilds the filtered list; an out-of-range index falls
				// through to return null.
				if (ConditionOps != null && index >= 0 && index < ConditionOps.Count)
					return ConditionOps[index].GetElement(path);
				break;
			case "PatternCondition":
				if (PatternConditions != null && index >= 0 && index < PatternConditions.Count)
					return PatternConditions[index].GetElement(path);
				break;
			default:
				// An unknown child name throws, while a known name with a bad index returns null.
				throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", intName, this.GetType()));
			}
			return null;
		}
		
		public override string ToString()
		{
			// Displays the operator alone, e.g. "and".
			return String.Format(CultureInfo.CurrentCulture, "{0}", Operator);
		}
		
		#endregion
		
		#region -- Overrides --

		/// <summary>
		/// Gives the base class its interface view of this node, which is this node itself.
		/// </summary>
		protected override GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement ISettingsConditionOpElement
		{
			get 
			{
				return this;
			}
		}
		
		/// <summary>
		/// Builds a new collection on each read holding the same operator children, typed as the
		/// shared interface.
		/// </summary>
		public IBaseCollection<GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement> IConditionOps
		{
			get
			{
				return new BaseCollection<GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement>(ConditionOps.ConvertEnumerable<GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement>());
			}
		}
		
		public IBaseCollection<GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsPatternConditionElement> IPatternConditions
		{
			get
			{
				return new BaseCollection<GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsPatternConditionElement>(PatternConditions.ConvertEnumerable<GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsPatternConditionElement>());
			}
		}
		
		/// <summary>
		/// Same children as Items, typed as object, in a new collection built on each read.
		/// </summary>
		public IBaseCollection<object> IItems
		{
			get
			{
				return new BaseCollection<object>(Items.ConvertEnumerable<object>());
			}
		}
		
		/// <summary>
		/// The explicit interface member passes straight through to the base class's IsValid.
		/// </summary>
		bool GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.IValidateRule.IsValid(GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.BaseObjectLayoutHelper webFormHelper, GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.IReplaceObjectLayoutObject baseAllObject)
		{
			return base.IsValid(webFormHelper, baseAllObject);
		}
		
		#endregion
		
	}
	
	#endregion
	#region SettingsPatternConditionElement
	
	/// <summary>
	/// Leaf condition naming one layout part; IsValid reports whether that part is present.
	/// </summary>
	public class SettingsPatternConditionElement : IGarroTixSettingsElement, GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsPatternConditionElement, GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.IValidateRule
	{
		#region -- Init members --
		
		protected string m_ElementName;
		private string m_Condition;
		private bool m_IsConditionDefault;
		private IGarroTixSettingsElement m_Parent;
		private string m_InternalPath;
		
		#region - Constant -
		public static class ConditionValue
		{
			public const string Filters = "Filters";
			public const string BottomActions = "BottomActions";
			public const string TopLeftActions = "TopLeftActions";
			public const string TopRightActions = "TopRightActions";
			public const string TopActions = "TopActions";
			public const string FirstRowFixedData = "FirstRowFixedData";
			public const string BottomFixedData = "BottomFixedData";
			public const string UserPagingLeft = "UserPagingLeft";
			public const string UserPagingRight = "UserPagingRight";
			public const string UserPagingCaption = "UserPagingCaption";
			public const string FormSectionTop = "FormSectionTop";
			public const string FormSectionBottom = "FormSectionBottom";
			public const string FormSectionLeft = "FormSectionLeft";
			public const string FormSectionRight = "FormSectionRight";
			public const string OrderByComboBox = "OrderByComboBox";
			public const string BackToWorkWith = "BackToWorkWith";
		}
		#endregion
		#region SettingsPatternConditionElement()
		public SettingsPatternConditionElement()
		{
			Initialize();
		}
		#endregion
		
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			// Default condition is "Filters".
			m_Condition = "Filters";
			m_IsConditionDefault = true;
			}
		#endregion
		
		#region -- Properties --
		public GarroTixSettings Settings
		{
			get
			{
				return Parent.Settings;
			}
		}
		
		public IGarroTixSettingsElement Parent
		{
			get{ return m_Parent; }
			internal set{ m_Parent = value; }
		}
		
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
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
		
		public string Condition
		{
			get
			{
				return m_Condition;
			}
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion
		#region -- Serialization methods --
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "PatternCondition")
			{
				throw new PatternInstanceException(
					String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
						GetType().FullName, "PatternCondition")
					);
			}
			
			Initialize();
			m_ElementName = element.Name;
			
			
			// Stored as a raw string; values not in ConditionValue are accepted here and only fail
			// later in IsValid.
			m_Condition = element.Attributes.GetPropertyValue<string>("Condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("Condition");
			
			}
		
		/// <summary>
		/// Writes only the Condition attribute, and only when it was explicitly set, into a
		/// reinitialized element of type PatternCondition.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.Type != "PatternCondition") {
				throw new PatternInstanceException(
				String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					GetType().FullName, "PatternCondition")
					);
			}
			element.Initialize();
			
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "Condition", m_Condition, m_IsConditionDefault);
			
			InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null) {
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion
		
		#region -- Methods --
		/// <summary>
		/// Copies only Condition, and the setter marks it explicit in the clone.
		/// </summary>
		public SettingsPatternConditionElement Clone()
		{
			SettingsPatternConditionElement clone = new SettingsPatternConditionElement();
			
			clone.Condition = this.Condition;
			
			return clone;
		}
		
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
		
		/// <summary>
		/// Leaf: an empty path returns this; any remaining segment throws.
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
			// Displays the condition value alone, e.g. "Filters".
			return String.Format(CultureInfo.CurrentCulture, "{0}", Condition);
		}
		
		#endregion

		#region -- IValidateRule methods --

		/// <summary>
		/// Maps the condition string to one helper query against the given object; e.g.
		/// TopLeftActions calls HasActions with "Top (Left)". UserPagingLeft and UserPagingRight
		/// share HasUserPaging, so both give the same answer. Matching is exact and case-sensitive,
		/// so "filters" matches no case.
		/// </summary>
		public bool IsValid(GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.BaseObjectLayoutHelper webFormHelper, GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.IReplaceObjectLayoutObject baseAllObject)
		{
			switch (this.Condition)
			{
				case ConditionValue.BottomActions:
					return webFormHelper.HasActions(baseAllObject, "Bottom");
				case ConditionValue.BottomFixedData:
					return webFormHelper.HasBottomFixedData(baseAllObject);
				case ConditionValue.Filters:
					return webFormHelper.HasFilters(baseAllObject);
				case ConditionValue.FirstRowFixedData:
					return webFormHelper.HasFirstRowFixedData(baseAllObject);
				case ConditionValue.TopActions:
					return webFormHelper.HasActions(baseAllObject, "Top");
				case ConditionValue.TopLeftActions:
					return webFormHelper.HasActions(baseAllObject, "Top (Left)");
				case ConditionValue.TopRightActions:
					return webFormHelper.HasActions(baseAllObject, "Top (Right)");
				
				case ConditionValue.UserPagingCaption:
					return webFormHelper.HasUserPagingCaption(baseAllObject);
				case ConditionValue.UserPagingLeft:
				case ConditionValue.UserPagingRight:
					return webFormHelper.HasUserPaging(baseAllObject);
				case ConditionValue.OrderByComboBox:
					return webFormHelper.HasOrderByCombo(baseAllObject);
				case ConditionValue.FormSectionBottom:
					return webFormHelper.HasFormSection(baseAllObject, "Bottom");
				case ConditionValue.FormSectionTop:
					return webFormHelper.HasFormSection(baseAllObject, "Top");
				case ConditionValue.FormSectionRight:
					return webFormHelper.HasFormSection(baseAllObject, "Right");
				case ConditionValue.FormSectionLeft:
					return webFormHelper.HasFormSection(baseAllObject, "Left");
				case ConditionValue.BackToWorkWith:
					return webFormHelper.HasBackToWorkWith(baseAllObject);
			}
			// Reached for null or any unlisted condition value, which fails with the condition
			// named in the message.
			throw new Artech.Packages.Patterns.PatternApplicationException(String.Format(LanviRa.Resources.Messages.PatternConditionNotFoundExceptionMessage, this.Condition));
		}

		#endregion
	}
	#endregion
}
