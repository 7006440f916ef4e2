/*
 * Models a grid's filter section inside a pattern instance: a set of filter options plus an
 * ordered mix of child elements (filter attributes, line separators, groups, columns, tabs and
 * advanced filters) kept in one list. LoadFrom fills the options and children from a
 * PatternInstanceElement of type "Filter", SaveTo writes them back under the same child tag names,
 * and Clone copies them into a detached element. Each option has a companion flag that records
 * whether it still holds its default. Setters clear that flag, and SaveTo writes only options
 * whose flag is cleared. The overrides at the end answer CommonFilter queries from these options
 * or by going through Parent as an IGridElement, so Parent must be set before they are called.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Children of every kind share the one m_Items list, so their relative order is kept, and
	/// enumerating the element walks that list directly.
	/// </summary>
	public class FilterElement : CommonFilter, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Stays "&lt;Unknown&gt;" until LoadFrom copies the source element's name; Clone does not
		/// copy it.
		/// </summary>
		protected string m_ElementName;
		private string m_DescriptionsLayout;
		/// <summary>
		/// Each m_Is...Default flag pairs with the field above it. Initialize sets it true, a
		/// public setter sets it false, and LoadFrom takes it from the source attributes.
		/// SaveAttribute skips the field while the flag is true.
		/// </summary>
		private bool m_IsDescriptionsLayoutDefault;
		private Artech.Genexus.Common.Objects.Procedure m_SummaryGenerator;
		/// <summary>
		/// Persisted form of the summary generator; the Procedure in m_SummaryGenerator is resolved
		/// from it lazily and cached.
		/// </summary>
		private Artech.Architecture.Common.Objects.KBObjectReference m_SummaryGeneratorReference;
		private bool m_IsSummaryGeneratorDefault;
		private string m_SummaryEmptyStateMessage;
		private bool m_IsSummaryEmptyStateMessageDefault;
		private GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		private bool m_IncludeCleanFiltersAction;
		private bool m_IsIncludeCleanFiltersActionDefault;
		private bool m_IncludeGenericFilter;
		private bool m_IsIncludeGenericFilterDefault;
		private string m_GenericFilterCondition;
		private bool m_IsGenericFilterConditionDefault;
		private string m_GenericFilterInviteMessage;
		private bool m_IsGenericFilterInviteMessageDefault;
		private bool m_GenericFilterSaveState;
		private bool m_IsGenericFilterSaveStateDefault;

		/// <summary>
		/// Holds all children in insertion order. Its ItemAdded handler assigns each child's Parent
		/// and rejects unknown types, and the typed views below are filtered copies of it.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		/// <summary>
		/// Set through the internal setter by the owner of this element; the Instance lookups and
		/// the grid-related overrides all walk through it.
		/// </summary>
		private IGarroTixInstanceElement m_Parent;
		/// <summary>
		/// Copied from the PatternInstanceElement on both LoadFrom and SaveTo, so it reflects the
		/// last element this object was read from or written to.
		/// </summary>
		private string m_InternalPath;

		/// <summary>
		/// Filled only by OnLoadedFrom and only read by GetGenericFilterConditionAttributes.
		/// SaveTo, Initialize and Clone do not touch it.
		/// </summary>
		private AttributeReferenceList m_GenericFilterConditionAttributes;

		#region Filter DescriptionsLayout Values

		/// <summary>
		/// Allowed values for DescriptionsLayout; Default is the same "&lt;default&gt;" text that
		/// Initialize assigns.
		/// </summary>
		public static class DescriptionsLayoutValue
		{
			public const string Default = "<default>";
			public const string Left = "Left";
			public const string Top = "Top";
		}
		#endregion

		#region Constructors
		public FilterElement()
		{
			Initialize();
		}
		#endregion

		#region Initialize

        /// <summary>
        /// Resets every option to its default, marks every option as default, and replaces m_Items
        /// with a new empty list wired to Items_ItemAdded. Calling it on a populated element
        /// therefore drops all existing children. LoadFrom relies on this to start from a clean
        /// state.
        /// </summary>
        public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_DescriptionsLayout = "<default>";
			m_IsDescriptionsLayoutDefault = true;
			m_SummaryGenerator = null;
			m_SummaryGeneratorReference = null;
			m_IsSummaryGeneratorDefault = true;
			m_SummaryEmptyStateMessage = "";
			m_IsSummaryEmptyStateMessageDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_IncludeCleanFiltersAction = false;
			m_IsIncludeCleanFiltersActionDefault = true;
			m_IncludeGenericFilter = false;
			m_IsIncludeGenericFilterDefault = true;
			m_GenericFilterCondition = "";
			m_IsGenericFilterConditionDefault = true;
			m_GenericFilterInviteMessage = "";
			m_IsGenericFilterInviteMessageDefault = true;
			m_GenericFilterSaveState = false;
			m_IsGenericFilterSaveStateDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += Items_ItemAdded;
		}
		#endregion

		/// <summary>
		/// External read-only properties
		/// </summary>
		public GarroTixInstance Instance
		{
			// Resolves the owning instance by walking up the Parent chain; with no Parent this
			// throws NullReferenceException.
			get { return this.Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// Unlike the public Instance, a null Parent yields null here because of the
			// null-conditional access.
			get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			// The cast goes through object so any TData compiles. At run time it throws
			// InvalidCastException when the instance is not a TData, and returns null when
			// Instance is null.
			return (TData)(object)this.Instance;
		}

		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// External properties
		/// </summary>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string DescriptionsLayout
		{
			get { return m_DescriptionsLayout; }
			// Assigning any value, even "<default>", clears the default flag, so SaveTo will then
			// persist it.
			set { m_DescriptionsLayout = value; m_IsDescriptionsLayoutDefault = false; }
		}

		public Artech.Genexus.Common.Objects.Procedure SummaryGenerator
		{
			get
			{
				// Lazy resolution: after LoadFrom only the reference is known, so the first read
				// looks the Procedure up in the instance's model and caches it. This read needs
				// Parent.Instance to be reachable.
				if (m_SummaryGenerator == null && m_SummaryGeneratorReference != null)
				{
					m_SummaryGenerator = (Artech.Genexus.Common.Objects.Procedure)m_SummaryGeneratorReference.GetKBObject(Instance.Model);
				}

				return m_SummaryGenerator;
			}
			set
			{
				m_SummaryGenerator = value;
				// Keeps the reference in step with the object so SaveTo persists the new value;
				// assigning null clears both.
				m_SummaryGeneratorReference = (value != null) ? new Artech.Architecture.Common.Objects.KBObjectReference(value) : null;
				m_IsSummaryGeneratorDefault = false;
			}
		}

		public string SummaryGeneratorName
		{
			// Goes through the lazy getter, so it may trigger the model lookup and shares its need
			// for a Parent.
			get { return (SummaryGenerator != null) ? SummaryGenerator.Name : null; }
		}

		public string SummaryEmptyStateMessage
		{
			get { return m_SummaryEmptyStateMessage; }
			set { m_SummaryEmptyStateMessage = value; m_IsSummaryEmptyStateMessageDefault = false; }
		}

		public GarmeLin.SELDAZO.Common.CommonElements.K2BESResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
		}

		public bool IncludeCleanFiltersAction
		{
			get { return m_IncludeCleanFiltersAction; }
			set { m_IncludeCleanFiltersAction = value; m_IsIncludeCleanFiltersActionDefault = false; }
		}

		public bool IncludeGenericFilter
		{
			get { return m_IncludeGenericFilter; }
			set { m_IncludeGenericFilter = value; m_IsIncludeGenericFilterDefault = false; }
		}

		public string GenericFilterCondition
		{
			get { return m_GenericFilterCondition; }
			set { m_GenericFilterCondition = value; m_IsGenericFilterConditionDefault = false; }
		}

		public string GenericFilterInviteMessage
		{
			get { return m_GenericFilterInviteMessage; }
			set { m_GenericFilterInviteMessage = value; m_IsGenericFilterInviteMessageDefault = false; }
		}

		public bool GenericFilterSaveState
		{
			get { return m_GenericFilterSaveState; }
			set { m_GenericFilterSaveState = value; m_IsGenericFilterSaveStateDefault = false; }
		}
		/////////////////////////////////////
		/// Subelements
		/////////////////////////////////////
		public IBaseCollection<FilterAttributeElement> FilterAttributes
		{
			// Each read scans m_Items and builds a fresh read-only collection in original order.
			// Changes to m_Items after the read are not reflected, and repeated reads repeat the
			// scan. The five typed views below follow the same pattern.
			get
			{
				BaseCollection<FilterAttributeElement> filterAttributeCollection = new BaseCollection<FilterAttributeElement>();

				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is FilterAttributeElement)
					{
						filterAttributeCollection.Add((FilterAttributeElement)element);
					}
				}

				return filterAttributeCollection.AsReadOnly();
			}
		}
		public IBaseCollection<LineSeparatorFiltersElement> LineSeparators
		{
			get
			{
				BaseCollection<LineSeparatorFiltersElement> lineSeparatorFiltersCollection = new BaseCollection<LineSeparatorFiltersElement>();

				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is LineSeparatorFiltersElement)
					{
						lineSeparatorFiltersCollection.Add((LineSeparatorFiltersElement)element);
					}
				}

				return lineSeparatorFiltersCollection.AsReadOnly();
			}
		}
		public IBaseCollection<GroupFiltersElement> Groups
		{
			get
			{
				BaseCollection<GroupFiltersElement> groupCollection = new BaseCollection<GroupFiltersElement>();

				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is GroupFiltersElement)
					{
						groupCollection.Add((GroupFiltersElement)element);
					}
				}

				return groupCollection.AsReadOnly();
			}
		}
		public IBaseCollection<ColumnsFiltersElement> Columns
		{
			get
			{
				BaseCollection<ColumnsFiltersElement> columnsCollection = new BaseCollection<ColumnsFiltersElement>();

				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is ColumnsFiltersElement)
					{
						columnsCollection.Add((ColumnsFiltersElement)element);
					}
				}

				return columnsCollection.AsReadOnly();
			}
		}
		public IBaseCollection<TabsFiltersElement> Tabs
		{
			get
			{
				BaseCollection<TabsFiltersElement> tabsCollection = new BaseCollection<TabsFiltersElement>();

				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is TabsFiltersElement)
					{
						tabsCollection.Add((TabsFiltersElement)element);
					}
				}

				return tabsCollection.AsReadOnly();
			}
		}
		public IBaseCollection<AdvancedFiltersElement> AdvancedFilters
		{
			get
			{
				BaseCollection<AdvancedFiltersElement> advancedFiltersCollection = new BaseCollection<AdvancedFiltersElement>();

				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is AdvancedFiltersElement)
					{
						advancedFiltersCollection.Add((AdvancedFiltersElement)element);
					}
				}

				return advancedFiltersCollection.AsReadOnly();
			}
		}
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			// Returns the live list, not a copy; adding through it still raises ItemAdded, so
			// Parent assignment and type checking apply.
			get { return m_Items; }
		}
        public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
        }

        /// <summary>
        /// Routes through m_Items so Items_ItemAdded sets the child's Parent, or throws for an
        /// unsupported type.
        /// </summary>
        public void Add(IGarroTixInstanceElement item)
        {
            m_Items.Add(item);
        }

		public FilterAttributeElement AddFilterAttribute()
		{
			FilterAttributeElement item = new FilterAttributeElement();
			m_Items.Add(item);
			return item;
		}
		public FilterAttributeElement AddFilterAttribute(string name)
		{
			FilterAttributeElement element = new FilterAttributeElement(name);
			m_Items.Add(element);
			return element;
		}
		public FilterAttributeElement FindFilterAttribute(string name)
		{
			// Compares names with ==, so the match is case-sensitive. When several attributes
			// share a name the collection's Find decides which is returned; when none matches it
			// returns the default.
			return FilterAttributes.Find(delegate(FilterAttributeElement filterAttributeElement) { return filterAttributeElement.Name == name; });
		}
		private void FilterAttributes_ItemAdded(object sender, CollectionItemEventArgs<FilterAttributeElement> e)
		{
			e.Data.Parent = this;
		}
		public LineSeparatorFiltersElement AddLineSeparatorFilters()
		{
			LineSeparatorFiltersElement item = new LineSeparatorFiltersElement();
			m_Items.Add(item);
			return item;
		}
		private void LineSeparators_ItemAdded(object sender, CollectionItemEventArgs<LineSeparatorFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public GroupFiltersElement AddGroupFilters()
		{
			GroupFiltersElement item = new GroupFiltersElement();
			m_Items.Add(item);
			return item;
		}
		private void Groups_ItemAdded(object sender, CollectionItemEventArgs<GroupFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public ColumnsFiltersElement AddColumnsFilters()
		{
			ColumnsFiltersElement item = new ColumnsFiltersElement();
			m_Items.Add(item);
			return item;
		}
		private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnsFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public TabsFiltersElement AddTabsFilters()
		{
			TabsFiltersElement item = new TabsFiltersElement();
			m_Items.Add(item);
			return item;
		}
		private void Tabs_ItemAdded(object sender, CollectionItemEventArgs<TabsFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		public AdvancedFiltersElement AddAdvancedFilters()
		{
			AdvancedFiltersElement item = new AdvancedFiltersElement();
			m_Items.Add(item);
			return item;
		}
		private void AdvancedFilters_ItemAdded(object sender, CollectionItemEventArgs<AdvancedFiltersElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Single handler for every child added to m_Items. It makes this element the Parent of the
		/// six supported kinds and raises PatternInstanceException for anything else. Changing the
		/// set of child kinds means updating this chain, the typed views, LoadFrom, SaveTo and
		/// GetElement together.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is FilterAttributeElement)
			{
				((FilterAttributeElement)e.Data).Parent = this;
			}
			else if (e.Data is LineSeparatorFiltersElement)
			{
				((LineSeparatorFiltersElement)e.Data).Parent = this;
			}
			else if (e.Data is GroupFiltersElement)
			{
				((GroupFiltersElement)e.Data).Parent = this;
			}
			else if (e.Data is ColumnsFiltersElement)
			{
				((ColumnsFiltersElement)e.Data).Parent = this;
			}
			else if (e.Data is TabsFiltersElement)
			{
				((TabsFiltersElement)e.Data).Parent = this;
			}
			else if (e.Data is AdvancedFiltersElement)
			{
				((AdvancedFiltersElement)e.Data).Parent = this;
			}
			else
			{
				throw new PatternInstanceException(String.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
			}
		}
		/// <summary>
		/// Internal read-only properties
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		/// <summary>
		/// Class methods
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			// The type check guards against loading a non-filter element; the message names the
			// concrete class and the expected "Filter" type.
			if (element.Type != "Filter")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Filter"));
			}

			// Must run before the reads below. It clears children from any earlier load, so
			// loading twice does not duplicate them.
			Initialize();
			m_ElementName = element.Name;
			m_DescriptionsLayout = element.Attributes.GetPropertyValue<string>("descriptionsLayout");
			m_IsDescriptionsLayoutDefault = element.Attributes.IsPropertyDefault("descriptionsLayout");
			// Only the reference is read; the Procedure itself is resolved on first access through
			// SummaryGenerator.
			m_SummaryGeneratorReference = element.Attributes.GetPropertyValue<KBObjectReference>("summaryGeneratorReference");
			m_IsSummaryGeneratorDefault = element.Attributes.IsPropertyDefault("summaryGenerator");
			m_SummaryEmptyStateMessage = element.Attributes.GetPropertyValue<string>("summaryEmptyStateMessage");
			m_IsSummaryEmptyStateMessageDefault = element.Attributes.IsPropertyDefault("summaryEmptyStateMessage");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
			m_IncludeCleanFiltersAction = element.Attributes.GetPropertyValue<bool>("includeCleanFiltersAction");
			m_IsIncludeCleanFiltersActionDefault = element.Attributes.IsPropertyDefault("includeCleanFiltersAction");
			m_IncludeGenericFilter = element.Attributes.GetPropertyValue<bool>("includeGenericFilter");
			m_IsIncludeGenericFilterDefault = element.Attributes.IsPropertyDefault("includeGenericFilter");
			m_GenericFilterCondition = element.Attributes.GetPropertyValue<string>("genericFilterCondition");
			m_IsGenericFilterConditionDefault = element.Attributes.IsPropertyDefault("genericFilterCondition");
			m_GenericFilterInviteMessage = element.Attributes.GetPropertyValue<string>("genericFilterInviteMessage");
			m_IsGenericFilterInviteMessageDefault = element.Attributes.IsPropertyDefault("genericFilterInviteMessage");
			m_GenericFilterSaveState = element.Attributes.GetPropertyValue<bool>("genericFilterSaveState");
			m_IsGenericFilterSaveStateDefault = element.Attributes.IsPropertyDefault("genericFilterSaveState");
			// Children are added in document order through Add, so each gets its Parent set. A
			// child whose name matches none of the cases is skipped without error.
			foreach (PatternInstanceElement subElement in element.Children)
			{
				switch (subElement.Name)
				{
					case "filterAttribute":
						FilterAttributeElement filterAttributeElement = new FilterAttributeElement();
						filterAttributeElement.LoadFrom(subElement);
						Add(filterAttributeElement);
						break;
					case "lineSeparator":
						LineSeparatorFiltersElement LineSeparatorFilterstFiltersElement = new LineSeparatorFiltersElement();
						LineSeparatorFilterstFiltersElement.LoadFrom(subElement);
						Add(LineSeparatorFilterstFiltersElement);
						break;
					case "Group":
						GroupFiltersElement GroupFiltersElement = new GroupFiltersElement();
						GroupFiltersElement.LoadFrom(subElement);
						Add(GroupFiltersElement);
						break;
					case "Columns":
						ColumnsFiltersElement ColumnsFiltersElement = new ColumnsFiltersElement();
						ColumnsFiltersElement.LoadFrom(subElement);
						Add(ColumnsFiltersElement);
						break;
					case "Tabs":
						TabsFiltersElement TabsFiltersElement = new TabsFiltersElement();
						TabsFiltersElement.LoadFrom(subElement);
						Add(TabsFiltersElement);
						break;
					case "AdvancedFilters":
						AdvancedFiltersElement AdvancedFiltersElement = new AdvancedFiltersElement();
						AdvancedFiltersElement.LoadFrom(subElement);
						Add(AdvancedFiltersElement);
						break;
				}
			}

			// Runs after all children are loaded, and reads an attribute that SaveTo does not
			// write back.
			OnLoadedFrom(element);
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			// Generic filter condition attributes
			m_GenericFilterConditionAttributes = element.Attributes.GetPropertyValue<AttributeReferenceList>("genericFilterConditionAttributes");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "Filter")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Filter"));
			}

			// The serializing marker is set before any attribute is written and reset only after
			// all children are saved, so every write below happens while it is present.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Only options whose default flag is cleared and whose value is not null are written.
			// For example, an IncludeGenericFilter never assigned stays unwritten, but one
			// explicitly set to false is saved as false.
			SaveAttribute(element, "descriptionsLayout", m_DescriptionsLayout, m_IsDescriptionsLayoutDefault);
			SaveAttribute(element, "summaryGeneratorReference", m_SummaryGeneratorReference, m_IsSummaryGeneratorDefault);
			SaveAttribute(element, "summaryEmptyStateMessage", m_SummaryEmptyStateMessage, m_IsSummaryEmptyStateMessageDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
			SaveAttribute(element, "includeCleanFiltersAction", m_IncludeCleanFiltersAction, m_IsIncludeCleanFiltersActionDefault);
			SaveAttribute(element, "includeGenericFilter", m_IncludeGenericFilter, m_IsIncludeGenericFilterDefault);
			SaveAttribute(element, "genericFilterCondition", m_GenericFilterCondition, m_IsGenericFilterConditionDefault);
			SaveAttribute(element, "genericFilterInviteMessage", m_GenericFilterInviteMessage, m_IsGenericFilterInviteMessageDefault);
			SaveAttribute(element, "genericFilterSaveState", m_GenericFilterSaveState, m_IsGenericFilterSaveStateDefault);
			// Children are written in m_Items order using the same tag names that LoadFrom's
			// switch recognises, so a save followed by a load rebuilds the same sequence.
			foreach (IGarroTixInstanceElement subItem in m_Items)
			{
				if (subItem is FilterAttributeElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("filterAttribute");
					((FilterAttributeElement)subItem).SaveTo(subElement);
				}
				else if (subItem is LineSeparatorFiltersElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("lineSeparator");
					((LineSeparatorFiltersElement)subItem).SaveTo(subElement);
				}
				else if (subItem is GroupFiltersElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("Group");
					((GroupFiltersElement)subItem).SaveTo(subElement);
				}
				else if (subItem is ColumnsFiltersElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("Columns");
					((ColumnsFiltersElement)subItem).SaveTo(subElement);
				}
				else if (subItem is TabsFiltersElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("Tabs");
					((TabsFiltersElement)subItem).SaveTo(subElement);
				}
				else if (subItem is AdvancedFiltersElement)
				{
					PatternInstanceElement subElement = element.Children.AddNewElement("AdvancedFilters");
					((AdvancedFiltersElement)subItem).SaveTo(subElement);
				}
			}
			// Taken after the children are added, so it reflects the element just written.
			m_InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// A null value is skipped even when its flag says non-default, which leaves the
			// attribute absent on the element.
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		/// <summary>
		/// Copies the options through the public setters, which marks every one of them non-default
		/// in the clone. For example, a DescriptionsLayout still at "&lt;default&gt;" in the
		/// original is written as "&lt;default&gt;" when the clone is saved. Reading
		/// SummaryGenerator may resolve the reference through this element's Parent. ElementName,
		/// InternalPath and the generic filter condition attributes are not carried over.
		/// </summary>
		public FilterElement Clone()
		{
			FilterElement clone = new FilterElement();
			clone.DescriptionsLayout = this.DescriptionsLayout;
			clone.SummaryGenerator = this.SummaryGenerator;
			clone.SummaryEmptyStateMessage = this.SummaryEmptyStateMessage;
			clone.ResponsiveSizes = this.ResponsiveSizes;
			clone.IncludeCleanFiltersAction = this.IncludeCleanFiltersAction;
			clone.IncludeGenericFilter = this.IncludeGenericFilter;
			clone.GenericFilterCondition = this.GenericFilterCondition;
			clone.GenericFilterInviteMessage = this.GenericFilterInviteMessage;
			clone.GenericFilterSaveState = this.GenericFilterSaveState;
			// Each child is cloned and added through Add, so Items_ItemAdded makes the clone the
			// Parent of the copied children.
			foreach (IGarroTixInstanceElement subelement in this)
			{
				clone.Add(subelement.Clone());
			}

			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Resolves a path one segment at a time. The first segment is split into a kind and an
		/// index, removed from the list (this mutates the caller's list), and the rest is passed to
		/// the selected child. An empty path returns this element.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			else
			{
				string indexKey;
				int index;
				GarroTixInstance.ParseChildPath(path[0], out indexKey, out index);
				path.RemoveAt(0);
				// The index counts within one kind, not positions in m_Items. With children
				// [filterAttribute A, Group G, filterAttribute B], the kind "filterAttribute" with
				// index 1 selects B. An index out of range falls through to return null, while an
				// unknown kind throws.
				switch (indexKey)
				{
					case "filterAttribute":
						// Each mention of FilterAttributes rebuilds the filtered collection, so
						// this branch scans m_Items once per reference.
						if (FilterAttributes != null && index >= 0 && index < FilterAttributes.Count)
						{
							return FilterAttributes[index].GetElement(path);
						}
						break;
					case "lineSeparator":
						if (LineSeparators != null && index >= 0 && index < LineSeparators.Count)
						{
							return LineSeparators[index].GetElement(path);
						}
						break;
					case "Group":
						if (Groups != null && index >= 0 && index < Groups.Count)
						{
							return Groups[index].GetElement(path);
						}
						break;
					case "Columns":
						if (Columns != null && index >= 0 && index < Columns.Count)
						{
							return Columns[index].GetElement(path);
						}
						break;
					case "Tabs":
						if (Tabs != null && index >= 0 && index < Tabs.Count)
						{
							return Tabs[index].GetElement(path);
						}
						break;
					case "AdvancedFilters":
						if (AdvancedFilters != null && index >= 0 && index < AdvancedFilters.Count)
						{
							return AdvancedFilters[index].GetElement(path);
						}
						break;
					default:
						throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", indexKey, this.GetType()));
				}
				return null;
			}
		}

	    public override string ToString()
	    {
	        // Returns a fixed label, whatever the element's contents.
	        return "Filters";
	    }

        public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
        {
            return this.ResponsiveSizes;
        }

        public override CommonAdvancedFilters GetAdvancedFilters()
        {
            // Returns the first advanced filters child in list order, or null when there is none;
            // any later ones are ignored here.
            return this.AdvancedFilters.FirstOrDefault();
        }

        public override bool GetGenerateSearchButton()
        {
            // The search button is generated unless the parent grid refreshes automatically and
            // the model's general settings set HideSearchButton. With auto refresh on and
            // HideSearchButton true the result is false; every other combination gives true.
            // Parent must be an IGridElement.
            return !(Parent as IGridElement).ValueAutomaticRefresh || !SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<bool>("HideSearchButton");
        }

        public override bool HasAutomaticRefresh()
        {
            // Read from the parent grid on each call; nothing is cached here.
            return (Parent as IGridElement).ValueAutomaticRefresh;
        }

        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            get
            {
                // Builds a new collection on every read over the current items viewed as
                // IK2BInstanceElement.
                return new BaseCollection<IK2BInstanceElement>(this.Items.ConvertEnumerable<IK2BInstanceElement>());
            }
        }

        public override string SearchButtonEvent
        {
            // Taken from the instance-wide grid settings, not from this element.
            get { return this.Instance.Settings.Grid.SearchButtonEventName; }
        }

        public override Procedure GetSummaryGenerator()
        {
            return this.SummaryGenerator;
        }

        public override string GetSummaryEmptyStateMessage()
        {
            return this.SummaryEmptyStateMessage;
        }

        public override LayoutObject GetLayoutObject()
        {
            return (Parent as IGridElement).GetLayoutObject();
        }

        public override bool LayoutSupportsFilterSummary()
        {
            // Both layout checks use the layout object of the parent grid.
            return this.GetLayoutObject().HasFilterSummary;
        }

        public override bool GetIncludeGenericFilter()
        {
            return IncludeGenericFilter;
        }

        public override string GridName
        {
            // The direct cast throws InvalidCastException when Parent is not an IGridElement,
            // unlike the as casts in the neighbouring overrides.
            get { return ((IGridElement)Parent).Name; }
        }

        public override AttributeReferenceList GetGenericFilterConditionAttributes()
        {
            // Returns whatever LoadFrom last read, or null when the element was never loaded.
            return m_GenericFilterConditionAttributes;
        }

        public override string GetGenericFilterCondition()
        {
            return this.GenericFilterCondition;
        }

        public override string GetGenericFilterInviteMessage()
        {
            return this.GenericFilterInviteMessage;
        }

        public override bool GetGenericFilterSaveState()
        {
            return this.GenericFilterSaveState;
        }

        public override bool LayoutSupportsGenericFilter()
        {
            return (Parent as IGridElement).GetLayoutObject().SupportsGenericFilters;
        }

        public override bool GetIncludeCleanFiltersAction()
        {
            return this.IncludeCleanFiltersAction;
        }

        public override CommonGridGenerationHelper GetRelatedGrid()
        {
            // Delegates to the parent grid's generation helper.
            return (Parent as IGridElement).GetGridGenerationHelper();
        }
        public override IBusinessAnalysisView GetRelatedBusinessAnalysisView()
        {
            // Returned from the parent grid element.
            return (this.Parent as IGridElement).BusinessAnalysisViewElement;
        }
    }
}
