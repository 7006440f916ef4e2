/*
 * Models one tab of a tabbed form section as an ordered, mixed list of child elements, and
 * converts it to and from a pattern-instance element tree. LoadFrom resets the tab, reads its
 * description and responsive sizes, then builds a typed child for each recognized child node.
 * SaveTo writes the same data back under the matching node names, keeping item order. Every child
 * passes through m_Items, whose ItemAdded handler links it back to this tab as Parent, and the
 * typed collection properties are filtered snapshots of that one list. GetElement walks a path of
 * child segments down through those snapshots, and the ICommonTabHandler overrides expose the
 * description, the sizes and a name derived from the owning TabsElement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Common.Collections;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// Implements IEnumerable over its children, so a foreach on a tab yields m_Items in insertion
	/// order. It is both a CommonTab for the shared handler code and an IValriRexInstanceElement
	/// that can sit inside a TabsElement.
	/// </summary>
	public class TabElement : CommonTab, IEnumerable<IValriRexInstanceElement>, IValriRexInstanceElement
	{
		#region Attributes

		/// <summary>
		/// Holds "&lt;Unknown&gt;" until LoadFrom copies the source element's Name. Clone doesn't
		/// copy it, so a clone keeps the placeholder.
		/// </summary>
		protected string m_ElementName = "<Unknown>";

        private string m_Description = "Tab";
		/// <summary>
		/// The two Is...Default flags start true and are cleared by the property setters.
		/// SaveAttribute writes a value only when its flag is false, so an untouched Description of
		/// "Tab" is not persisted, while explicitly assigning "Tab" is.
		/// </summary>
		private bool m_IsDescriptionDefault = true;
		private ValriRexResponsiveSizes m_ResponsiveSizes = null;
		private bool m_IsResponsiveSizesDefault = true;
		/// <summary>
		/// The single backing list for all children regardless of type. Its order is the order
		/// SaveTo writes and GetEnumerator yields. Initialize replaces it, which is why the handler
		/// subscription is redone there.
		/// </summary>
		private BaseCollection<IValriRexInstanceElement> m_Items = new BaseCollection<IValriRexInstanceElement> ();
		/// <summary>
		/// Set only through the internal Parent setter by whatever adds this tab to a TabsElement.
		/// It is null for a free-standing or cloned tab.
		/// </summary>
		private TabsElement m_Parent;
		private string m_InternalPath;
		#endregion

		#region constructors

		public TabElement ()
		{
			Initialize ();
		}

		/// <summary>
		/// Restores the constructor state and is also run by LoadFrom to drop previously loaded
		/// data. It swaps in a new collection rather than clearing the old one, so a reference from
		/// an earlier Items call no longer tracks this tab. The ItemAdded subscription has to be
		/// reattached to the new list, or added children would get no Parent. m_Parent and
		/// m_InternalPath are left untouched.
		/// </summary>
		public void Initialize ()
		{

            m_ElementName = "<Unknown>";

            m_Description = "Tab";
			m_IsDescriptionDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Items = new BaseCollection<IValriRexInstanceElement> ();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IValriRexInstanceElement>> (Items_ItemAdded);
		}
		#endregion

		#region Core properties and methods

		public ValriRexInstance Instance 
		{ 
			// Unlike the explicit interface version, this dereferences Parent directly, so it
			// requires the tab to be attached to a TabsElement.
			get { return Parent.Instance; } 
		}
		
		IK2BInstance IK2BInstanceElement.Instance 
		{ 
			// Returns null instead of throwing when the tab has no Parent.
			get { return Parent?.Instance; } 
		}

		/// <summary>
		/// The cast throws InvalidCastException when TData is not a type that ValriRexInstance
		/// converts to by reference.
		/// </summary>
		public TData GetInstance<TData>()  where TData : class
		{
			return (TData)(object)Instance;
		}

		public TabsElement Parent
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

		/// <summary>
		/// Both explicit Parent implementations return the same TabsElement, typed as the interface
		/// each caller expects.
		/// </summary>
		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{ 
			get { return Parent; } 
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{ 
			get { return Parent; } 
		}
		#endregion

		#region Properties

		/// <summary>
		/// Reads "&lt;Unknown&gt;" for any tab that was built in code or cloned rather than loaded.
		/// </summary>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                // Any assignment, even of the default text, marks the description as explicitly
                // set, so SaveTo will write it.
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }

		public ValriRexResponsiveSizes ResponsiveSizes
		{
			get
			{
				return m_ResponsiveSizes;
			}
			set
			{
				// As with Description, any assignment clears the default flag, including null. A
				// null value is still skipped by SaveAttribute.
				m_ResponsiveSizes = value;
				m_IsResponsiveSizesDefault = false;
			}
		}

		#endregion

		#region Collection-Type-Properties

		/// <summary>
		/// Each typed collection below scans m_Items and returns a new read-only snapshot of the
		/// matching kind, in list order. It costs a full pass per access and doesn't reflect later
		/// additions. Children must be added through Items or the Add methods, not through these
		/// snapshots.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes
		{
			get
			{
				BaseCollection<AttributeElement> items = new BaseCollection<AttributeElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is AttributeElement)
					{
						items.Add (item as AttributeElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			get
			{
				BaseCollection<VariableInFormSectionElement> items = new BaseCollection<VariableInFormSectionElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is VariableInFormSectionElement)
					{
						items.Add (item as VariableInFormSectionElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<BCVariableElement> BcVariables
		{
			get
			{
				BaseCollection<BCVariableElement> items = new BaseCollection<BCVariableElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is BCVariableElement)
					{
						items.Add (item as BCVariableElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<LineSeparatorElement> LineSeparators
		{
			get
			{
				BaseCollection<LineSeparatorElement> items = new BaseCollection<LineSeparatorElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LineSeparatorElement)
					{
						items.Add (item as LineSeparatorElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<GroupElement> Groups
		{
			get
			{
				BaseCollection<GroupElement> items = new BaseCollection<GroupElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is GroupElement)
					{
						items.Add (item as GroupElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<ColumnsElement> Columns
		{
			get
			{
				BaseCollection<ColumnsElement> items = new BaseCollection<ColumnsElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is ColumnsElement)
					{
						items.Add (item as ColumnsElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<TabsElement> Tabs
		{
			get
			{
				BaseCollection<TabsElement> items = new BaseCollection<TabsElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TabsElement)
					{
						items.Add (item as TabsElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<LevelGridElement> LevelGrids
		{
			get
			{
				BaseCollection<LevelGridElement> items = new BaseCollection<LevelGridElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LevelGridElement)
					{
						items.Add (item as LevelGridElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<LevelFreeStyleElement> LevelFreeStyles
		{
			get
			{
				BaseCollection<LevelFreeStyleElement> items = new BaseCollection<LevelFreeStyleElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LevelFreeStyleElement)
					{
						items.Add (item as LevelFreeStyleElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<TrnWebComponentElement> WebComponents
		{
			get
			{
				BaseCollection<TrnWebComponentElement> items = new BaseCollection<TrnWebComponentElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TrnWebComponentElement)
					{
						items.Add (item as TrnWebComponentElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<TrnFormActionElement> Actions
		{
			get
			{
				BaseCollection<TrnFormActionElement> items = new BaseCollection<TrnFormActionElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TrnFormActionElement)
					{
						items.Add (item as TrnFormActionElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<TextblockElement> Textblocks
		{
			get
			{
				BaseCollection<TextblockElement> items = new BaseCollection<TextblockElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TextblockElement)
					{
						items.Add (item as TextblockElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		public IBaseCollection<UserRegionElement> UserRegions
		{
			get
			{
				BaseCollection<UserRegionElement> items = new BaseCollection<UserRegionElement> ();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is UserRegionElement)
					{
						items.Add (item as UserRegionElement);
					}
				}
				return items.AsReadOnly ();
			}
		}

		/// <summary>
		/// Unlike the typed properties, this returns the live list itself. Adding through it raises
		/// ItemAdded, which sets the child's Parent or throws for an unsupported type.
		/// </summary>
		public IBaseCollection<IValriRexInstanceElement> Items
		{
			get
			{
				return m_Items;
			}
		}
		#endregion

		#region IEnumerable<IValriRexInstanceElement> implementation

		/// <summary>
		/// Yields children in insertion order, the same order SaveTo uses when writing child nodes.
		/// </summary>
		public IEnumerator<IValriRexInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
		}

		#endregion

		#region Collection-Type-Add-Methods

		/// <summary>
		/// Accepts any element, but Items_ItemAdded allows only the thirteen supported child kinds
		/// and throws PatternInstanceException for anything else.
		/// </summary>
		public void Add (IValriRexInstanceElement item)
		{
			m_Items.Add (item);
		}

		/// <summary>
		/// Each Add... helper creates a fresh element and appends it to m_Items, so the ItemAdded
		/// handler assigns this tab as its Parent. It then returns the element for further setup.
		/// </summary>
		public AttributeElement AddAttribute ()
		{
			AttributeElement item = new AttributeElement ();
			m_Items.Add (item);
			return item;
		}

		public AttributeElement AddAttribute (Artech.Genexus.Common.Objects.Attribute attribute)
		{
			AttributeElement item = new AttributeElement (attribute);
			m_Items.Add (item);
			return item;
		}

		/// <summary>
		/// Searches an Attributes snapshot, comparing with == on the Attribute object. When several
		/// elements hold the same attribute, the first in list order wins.
		/// </summary>
		public AttributeElement FindAttribute (Artech.Genexus.Common.Objects.Attribute attribute)
		{
			return Attributes.Find (delegate (AttributeElement attributeElement)
			{
				return (attributeElement.Attribute == attribute);
			});
		}

		void Attributes_ItemAdded (object sender, CollectionItemEventArgs<AttributeElement> e)
		{
			e.Data.Parent = this;
		}

		public VariableInFormSectionElement AddVariableInFormSection ()
		{
			VariableInFormSectionElement item = new VariableInFormSectionElement ();
			m_Items.Add (item);
			return item;
		}

		public VariableInFormSectionElement AddVariableInFormSection (string name)
		{
			VariableInFormSectionElement item = new VariableInFormSectionElement (name);
			m_Items.Add (item);
			return item;
		}

		/// <summary>
		/// Matches names with C# string equality, which is ordinal and case-sensitive, so "Foo" and
		/// "foo" are different variables. FindBCVariable, FindTrnFormAction and FindTextblock match
		/// the same way.
		/// </summary>
		public VariableInFormSectionElement FindVariableInFormSection (string name)
		{
			return Variables.Find (delegate (VariableInFormSectionElement variableInFormSectionElement)
			{
				return (variableInFormSectionElement.Name == name);
			});
		}

		void Variables_ItemAdded (object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}

		public BCVariableElement AddBCVariable ()
		{
			BCVariableElement item = new BCVariableElement ();
			m_Items.Add (item);
			return item;
		}

		public BCVariableElement AddBCVariable (string name)
		{
			BCVariableElement item = new BCVariableElement (name);
			m_Items.Add (item);
			return item;
		}

		public BCVariableElement FindBCVariable (string name)
		{
			return BcVariables.Find (delegate (BCVariableElement bCVariableElement)
			{
				return (bCVariableElement.Name == name);
			});
		}

		void BcVariables_ItemAdded (object sender, CollectionItemEventArgs<BCVariableElement> e)
		{
			e.Data.Parent = this;
		}

		public LineSeparatorElement AddLineSeparator ()
		{
			LineSeparatorElement item = new LineSeparatorElement ();
			m_Items.Add (item);
			return item;
		}

		void LineSeparators_ItemAdded (object sender, CollectionItemEventArgs<LineSeparatorElement> e)
		{
			e.Data.Parent = this;
		}

		public GroupElement AddGroup ()
		{
			GroupElement item = new GroupElement ();
			m_Items.Add (item);
			return item;
		}

		void Groups_ItemAdded (object sender, CollectionItemEventArgs<GroupElement> e)
		{
			e.Data.Parent = this;
		}

		public ColumnsElement AddColumns ()
		{
			ColumnsElement item = new ColumnsElement ();
			m_Items.Add (item);
			return item;
		}

		void Columns_ItemAdded (object sender, CollectionItemEventArgs<ColumnsElement> e)
		{
			e.Data.Parent = this;
		}

		public TabsElement AddTabs ()
		{
			TabsElement item = new TabsElement ();
			m_Items.Add (item);
			return item;
		}

		void Tabs_ItemAdded (object sender, CollectionItemEventArgs<TabsElement> e)
		{
			e.Data.Parent = this;
		}

		public LevelGridElement AddLevelGrid ()
		{
			LevelGridElement item = new LevelGridElement ();
			m_Items.Add (item);
			return item;
		}

		void LevelGrids_ItemAdded (object sender, CollectionItemEventArgs<LevelGridElement> e)
		{
			e.Data.Parent = this;
		}

		public LevelFreeStyleElement AddLevelFreeStyle ()
		{
			LevelFreeStyleElement item = new LevelFreeStyleElement ();
			m_Items.Add (item);
			return item;
		}

		void LevelFreeStyles_ItemAdded (object sender, CollectionItemEventArgs<LevelFreeStyleElement> e)
		{
			e.Data.Parent = this;
		}

		public TrnWebComponentElement AddTrnWebComponent ()
		{
			TrnWebComponentElement item = new TrnWebComponentElement ();
			m_Items.Add (item);
			return item;
		}

		void WebComponents_ItemAdded (object sender, CollectionItemEventArgs<TrnWebComponentElement> e)
		{
			e.Data.Parent = this;
		}

		public TrnFormActionElement AddTrnFormAction ()
		{
			TrnFormActionElement item = new TrnFormActionElement ();
			m_Items.Add (item);
			return item;
		}

		public TrnFormActionElement AddTrnFormAction (string name)
		{
			TrnFormActionElement item = new TrnFormActionElement (name);
			m_Items.Add (item);
			return item;
		}

		public TrnFormActionElement FindTrnFormAction (string name)
		{
			return Actions.Find (delegate (TrnFormActionElement trnFormActionElement)
			{
				return (trnFormActionElement.Name == name);
			});
		}

		void Actions_ItemAdded (object sender, CollectionItemEventArgs<TrnFormActionElement> e)
		{
			e.Data.Parent = this;
		}

		public TextblockElement AddTextblock ()
		{
			TextblockElement item = new TextblockElement ();
			m_Items.Add (item);
			return item;
		}

		public TextblockElement AddTextblock (string name)
		{
			TextblockElement item = new TextblockElement (name);
			m_Items.Add (item);
			return item;
		}

		public TextblockElement FindTextblock (string name)
		{
			return Textblocks.Find (delegate (TextblockElement textblockElement)
			{
				return (textblockElement.Name == name);
			});
		}

		void Textblocks_ItemAdded (object sender, CollectionItemEventArgs<TextblockElement> e)
		{
			e.Data.Parent = this;
		}

		public UserRegionElement AddUserRegion ()
		{
			UserRegionElement item = new UserRegionElement ();
			m_Items.Add (item);
			return item;
		}

		void UserRegions_ItemAdded (object sender, CollectionItemEventArgs<UserRegionElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Runs for every addition to m_Items, including those made by LoadFrom and Clone, and is
		/// the one place where children get linked to this tab. Each child's Parent setter is
		/// reached through a cast to its concrete type. Supporting a new child kind therefore means
		/// adding a branch here as well as in LoadFrom, SaveTo and GetElement.
		/// </summary>
		void Items_ItemAdded (object sender, CollectionItemEventArgs<IValriRexInstanceElement> e)
		{
			if (e.Data is AttributeElement)
			{
				((AttributeElement)(e.Data)).Parent = this;
			}
			else if (e.Data is VariableInFormSectionElement)
			{
				((VariableInFormSectionElement)(e.Data)).Parent = this;
			}
			else if (e.Data is BCVariableElement)
			{
				((BCVariableElement)(e.Data)).Parent = this;
			}
			else if (e.Data is LineSeparatorElement)
			{
				((LineSeparatorElement)(e.Data)).Parent = this;
			}
			else if (e.Data is GroupElement)
			{
				((GroupElement)(e.Data)).Parent = this;
			}
			else if (e.Data is ColumnsElement)
			{
				((ColumnsElement)(e.Data)).Parent = this;
			}
			else if (e.Data is TabsElement)
			{
				((TabsElement)(e.Data)).Parent = this;
			}
			else if (e.Data is LevelGridElement)
			{
				((LevelGridElement)(e.Data)).Parent = this;
			}
			else if (e.Data is LevelFreeStyleElement)
			{
				((LevelFreeStyleElement)(e.Data)).Parent = this;
			}
			else if (e.Data is TrnWebComponentElement)
			{
				((TrnWebComponentElement)(e.Data)).Parent = this;
			}
			else if (e.Data is TrnFormActionElement)
			{
				((TrnFormActionElement)(e.Data)).Parent = this;
			}
			else if (e.Data is TextblockElement)
			{
				((TextblockElement)(e.Data)).Parent = this;
			}
			else if (e.Data is UserRegionElement)
			{
				((UserRegionElement)(e.Data)).Parent = this;
			}
			else
			{
				// Reports both the rejected child type and this class. For example, adding a
				// TabElement directly to a tab lands here, because tabs hold TabsElement
				// containers and not TabElement.
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType ()));
			}
		}
		#endregion

		#region Loader / Saver

		/// <summary>
		/// Records where this tab sits in the instance tree. It is refreshed from the element on
		/// both load and save.
		/// </summary>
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

		internal void LoadFrom (PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException ("element");
			}

			// Only allow loading from 'Tab' elements
			if (element.Type != "Tab")
			{
				throw new PatternInstanceException (string.Format ("Objects of class '{0}' can only be loaded from elements of type '{1}'", base.GetType().FullName, "Tab"));
			}

			// Clear existing state
			Initialize();

			// Load this element's name and required attributes
			m_ElementName = element.Name;
			// The default flags are taken from the element too, so a property that was never set
			// there stays default and is not written back by SaveTo.
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault ("description");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<ValriRexResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault ("responsiveSizes");

			// Traverse all elements loading the elements contained in the tab
			foreach(PatternInstanceElement child in element.Children)
			{
				// Children are dispatched on their node Name, which must exactly match the names
				// SaveTo writes, including the capitalized "Group", "Columns" and "Tabs". Nodes
				// with any other name are skipped without error. Each child is fully loaded before
				// Add attaches it, so its Parent is unset while its own LoadFrom runs.
				switch (child.Name)
				{
					case "attribute":
						AttributeElement attributeElement = new AttributeElement ();
						attributeElement.LoadFrom (child);
						Add (attributeElement);
						break;
					case "variable":
						VariableInFormSectionElement variableElement = new VariableInFormSectionElement ();
						variableElement.LoadFrom (child);
						Add (variableElement);
						break;
					case "bcVariable":
						BCVariableElement bCVariableElement = new BCVariableElement ();
						bCVariableElement.LoadFrom (child);
						Add (bCVariableElement);
						break;
					case "lineSeparator":
						LineSeparatorElement lineSeparatorElement = new LineSeparatorElement ();
						lineSeparatorElement.LoadFrom (child);
						Add (lineSeparatorElement);
						break;
					case "Group":
						GroupElement groupElement = new GroupElement ();
						groupElement.LoadFrom (child);
						Add (groupElement);
						break;
					case "Columns":
						ColumnsElement columnsElement = new ColumnsElement ();
						columnsElement.LoadFrom (child);
						Add (columnsElement);
						break;
					case "Tabs":
						// Nested Tabs make loading recursive, since a TabsElement holds further
						// TabElement instances in its Tabs collection.
						TabsElement tabsElement = new TabsElement ();
						tabsElement.LoadFrom (child);
						Add (tabsElement);
						break;
					case "levelGrid":
						LevelGridElement levelGridElement = new LevelGridElement ();
						levelGridElement.LoadFrom (child);
						Add (levelGridElement);
						break;
					case "levelFreeStyle":
						LevelFreeStyleElement levelFreeStyleElement = new LevelFreeStyleElement ();
						levelFreeStyleElement.LoadFrom (child);
						Add (levelFreeStyleElement);
						break;
					case "webComponent":
						TrnWebComponentElement trnWebComponentElement = new TrnWebComponentElement ();
						trnWebComponentElement.LoadFrom (child);
						Add (trnWebComponentElement);
						break;
					case "action":
						TrnFormActionElement trnFormActionElement = new TrnFormActionElement ();
						trnFormActionElement.LoadFrom (child);
						Add (trnFormActionElement);
						break;
					case "textblock":
						TextblockElement textblockElement = new TextblockElement ();
						textblockElement.LoadFrom (child);
						Add (textblockElement);
						break;
					case "userRegion":
						UserRegionElement userRegionElement = new UserRegionElement ();
						userRegionElement.LoadFrom (child);
						Add (userRegionElement);
						break;
				}
			}
		}

		internal void SaveTo (PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException ("element");
			}

			// Only allow saving to 'Tab' elements
			if (element.Type != "Tab")
			{
				throw new PatternInstanceException (string.Format ("Objects of class '{0}' can only be saved to elements of type '{1}'", base.GetType().FullName, "Tab"));
			}

			// Resets the target element before anything is written into it.
			element.Initialize();

			// The serializing flag is set silently before the writes and removed at the end, with
			// SaveAttribute and each child's SaveTo running in between.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute (element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute (element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);

			// Children are written in m_Items order, so an interleaving such as attribute, group,
			// attribute survives a save and reload. Each child gets a new node whose name LoadFrom
			// maps back to the same type.
			foreach(IValriRexInstanceElement item in m_Items)
			{
				if (item is AttributeElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("attribute");
					((AttributeElement)item).SaveTo (child);
				}
				else if (item is VariableInFormSectionElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("variable");
					((VariableInFormSectionElement)item).SaveTo (child);
				}
				else if (item is BCVariableElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("bcVariable");
					((BCVariableElement)item).SaveTo (child);
				}
				else if (item is LineSeparatorElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("lineSeparator");
					((LineSeparatorElement)item).SaveTo (child);
				}
				else if (item is GroupElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("Group");
					((GroupElement)item).SaveTo (child);
				}
				else if (item is ColumnsElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("Columns");
					((ColumnsElement)item).SaveTo (child);
				}
				else if (item is TabsElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("Tabs");
					((TabsElement)item).SaveTo (child);
				}
				else if (item is LevelGridElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("levelGrid");
					((LevelGridElement)item).SaveTo (child);
				}
				else if (item is LevelFreeStyleElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("levelFreeStyle");
					((LevelFreeStyleElement)item).SaveTo (child);
				}
				else if (item is TrnWebComponentElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("webComponent");
					((TrnWebComponentElement)item).SaveTo (child);
				}
				else if (item is TrnFormActionElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("action");
					((TrnFormActionElement)item).SaveTo (child);
				}
				else if (item is TextblockElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("textblock");
					((TextblockElement)item).SaveTo (child);
				}
				else if (item is UserRegionElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement ("userRegion");
					((UserRegionElement)item).SaveTo (child);
				}
			}
			// Taken after the children are added, from the element this tab was saved into.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes nothing when the value is still default or is null, leaving the property at the
		/// element's own default. For example, a loaded tab whose responsiveSizes was default saves
		/// without that property.
		/// </summary>
		void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		#endregion

		#region Clone

		/// <summary>
		/// Produces a detached copy whose children are cloned through their own Clone and re-added,
		/// so ItemAdded makes the clone their Parent. ElementName, InternalPath and Parent are not
		/// copied. Assigning Description and ResponsiveSizes through the setters marks both as
		/// explicitly set, so the clone's SaveTo writes them even when the source still had
		/// defaults.
		/// </summary>
		public new TabElement Clone()
		{
			TabElement clone = new TabElement ();

			clone.Description = this.Description;
			clone.ResponsiveSizes = this.ResponsiveSizes;

			foreach (IValriRexInstanceElement e in this) 
			{
				clone.Add (e.Clone ());
			}

			return clone;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone ()
		{
			return Clone();
		}

		IK2BInstanceElement IK2BInstanceElement.Clone ()
		{
			return Clone();
		}

		#endregion

		#region Get element
		/// <summary>
		/// Resolves a path of child segments relative to this tab. The list is consumed: the first
		/// segment is removed before recursing, so callers that need the path afterwards must pass
		/// a copy. The index from ParseChildPath counts only children of the named kind, so a
		/// segment parsed as "Group" with index 1 selects the second GroupElement even if
		/// attributes come before it in m_Items. An empty path returns this tab, and an
		/// out-of-range index returns null.
		/// </summary>
		internal object GetElement(List<string> path)
		{
            if (path.Count == 0)
            {
                return this;
            }

            string typeName;
            int localIndex;
            ValriRexInstance.ParseChildPath(path[0], out typeName, out localIndex);
            path.RemoveAt(0);
            switch (typeName)
            {
                case "attribute":
                    // Each typed property is evaluated afresh for the null check, the count and
                    // the indexer, so one successful step builds three snapshots.
                    if (Attributes != null && localIndex >= 0 && localIndex < Attributes.Count)
                    {
                        return Attributes[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "variable":
                    if (Variables != null && localIndex >= 0 && localIndex < Variables.Count)
                    {
                        return Variables[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "bcVariable":
                    if (BcVariables != null && localIndex >= 0 && localIndex < BcVariables.Count)
                    {
                        return BcVariables[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "lineSeparator":
                    if (LineSeparators != null && localIndex >= 0 && localIndex < LineSeparators.Count)
                    {
                        return LineSeparators[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "Group":
                    if (Groups != null && localIndex >= 0 && localIndex < Groups.Count)
                    {
                        return Groups[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "Columns":
                    if (Columns != null && localIndex >= 0 && localIndex < Columns.Count)
                    {
                        return Columns[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "Tabs":
                    if (Tabs != null && localIndex >= 0 && localIndex < Tabs.Count)
                    {
                        return Tabs[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "levelGrid":
                    if (LevelGrids != null && localIndex >= 0 && localIndex < LevelGrids.Count)
                    {
                        return LevelGrids[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "levelFreeStyle":
                    if (LevelFreeStyles != null && localIndex >= 0 && localIndex < LevelFreeStyles.Count)
                    {
                        return LevelFreeStyles[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "webComponent":
                    if (WebComponents != null && localIndex >= 0 && localIndex < WebComponents.Count)
                    {
                        return WebComponents[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "action":
                    if (Actions != null && localIndex >= 0 && localIndex < Actions.Count)
                    {
                        return Actions[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "textblock":
                    if (Textblocks != null && localIndex >= 0 && localIndex < Textblocks.Count)
                    {
                        return Textblocks[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                case "userRegion":
                    if (UserRegions != null && localIndex >= 0 && localIndex < UserRegions.Count)
                    {
                        return UserRegions[localIndex].GetElement(path);
                    }
                    else
                    {
                        return null;
                    }

                    // An unrecognized type name is treated as an error rather than a miss, unlike
                    // a bad index, which yields null.
                    default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", typeName, this.GetType ()));
			}
		}

		/// <summary>
		/// Shows the description, which is "Tab" until it is set or loaded.
		/// </summary>
		public override string ToString ()
		{
			return string.Format (CultureInfo.CurrentCulture, "{0}", Description);
		}
		#endregion

		#region ICommonTabHandler implementation

		public override string GetDescription()
		{
			return Description;
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
		{
			return ResponsiveSizes;
		}

		/// <summary>
		/// Requires a Parent. The suffix is this tab's position among the parent's tabs, so a
		/// ControlName of "MainTabs" and the third tab give "MainTabs2".
		/// </summary>
		public override string GetUniqueName()
		{
			return Parent.ControlName + Parent.Tabs.IndexOf(this).ToString();
		}

		/// <summary>
		/// Builds a new collection from Items on every access, so it is a snapshot typed for the
		/// shared handler code and not a view onto m_Items.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems => new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>());

		#endregion
	}

}
