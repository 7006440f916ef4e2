/*
 * Holds the actions node of a grid or tabular element. That node is one ordered list mixing
 * standalone ActionElement and ActionGroupElement children, exposed to shared generation code
 * through the CommonActions overrides. Items is the only store; the Actions and ActionGroups
 * properties are filtered copies rebuilt on every read. Every add goes through m_Items, whose
 * ItemAdded handler sets the child's Parent and rejects any other type. LoadFrom and SaveTo map
 * the node to an "Actions" pattern element with "action" and "actionGroup" children, keeping their
 * interleaved order, and GetElement walks a path down into them.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix
{
	public class ActionsElement : CommonActions, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement, IK2BInstanceElement
	{
		#region Fields

		protected string m_ElementName;
		/// <summary>
		/// Mixed list of actions and action groups in their stored order; both typed views are
		/// derived from it.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;

		#endregion

		#region Methods (CommonActions implementation)
		public override Artech.Common.Collections.IBaseCollection<CommonAction> GetActions()
		{
			return new BaseCollection<CommonAction>(Actions.ConvertEnumerable<CommonAction>());
		}

		public override Artech.Common.Collections.IBaseCollection<CommonActionGroup> GetActionGroups()
		{
			return new BaseCollection<CommonActionGroup>(ActionGroups.ConvertEnumerable<CommonActionGroup>());
		}

		public override IEnumerable<GarmeLin.SELDAZO.Common.Item.IGenericGridItem> GetAssociatedGridAttributes()
		{
			// Grid items are only available when the parent is a grid element; any other parent
			// yields an empty sequence rather than an error.
			if (this.Parent is IGridElement)
				return ((IGridElement)Parent).GetGridGenerationHelper().GetGridItems();
			return Enumerable.Empty<GarmeLin.SELDAZO.Common.Item.IGenericGridItem>();
		}

		public override bool GetGenerateAnyActionSecurity()
		{
			return GenerateAnyActionSecurity;
		}

		/// <summary>
		/// A grid parent is asked for its layout through IFilterContext and a tabular parent
		/// through ITabularElement; any other parent type throws PatternApplicationException.
		/// </summary>
		protected override LayoutObject GetParentLayoutObject()
		{
			if (this.Parent is IGridElement)
				return ((IFilterContext)this.Parent).GetLayoutObject();
			if (this.Parent is ITabularElement)
				return ((ITabularElement)this.Parent).GetLayoutObject();

			throw new PatternApplicationException(Messages.UnsupportedParentActionsNodeExceptionMessage);
		}

		public override IK2BInstance GetInstance()
		{
			return this.Instance;
		}

		public override KBModel GetKBModel()
		{
			// Goes through Instance, which reads Parent without a null check, so a parent is
			// required.
			return this.Instance.Model;
		}
		#endregion

		#region Constructors

		public ActionsElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			// Wired before any child can be added, so every item receives this node as Parent.
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}
		#endregion

		#region Properties

		public GarroTixInstance Instance
		{
			get { return this.Parent.Instance; }
		}
		
		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return Parent != null ? ((IK2BInstanceElement)Parent).Instance : null; }
		}
		
		public T GetInstance<T>() where T : class
		{
			// The result is null when Instance is null, and an InvalidCastException is thrown when
			// the instance is not a T.
			return (T)(object)this.Instance;
		}
		
		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}
		
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}
		
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		/// <summary>
		/// Rebuilt from m_Items on every access, so callers get a new snapshot of the standalone
		/// actions in item order. New actions must go through AddAction or Add, which write to
		/// m_Items.
		/// </summary>
		public IBaseCollection<ActionElement> Actions
		{
			get
			{
				IBaseCollection<ActionElement> elements = new BaseCollection<ActionElement>();
				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is ActionElement)
						elements.Add((ActionElement)element);
				}
				return elements.AsReadOnly();
			}
		}
		/// <summary>
		/// Filters the same way as Actions but keeps groups. Indices here count groups only, which
		/// GetElement and each group's grid position depend on.
		/// </summary>
		public IBaseCollection<ActionGroupElement> ActionGroups
		{
			get
			{
				IBaseCollection<ActionGroupElement> elements = new BaseCollection<ActionGroupElement>();
				foreach (IGarroTixInstanceElement element in m_Items)
				{
					if (element is ActionGroupElement)
						elements.Add((ActionGroupElement)element);
				}
				return elements.AsReadOnly();
			}
		}

		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get { return m_Items; }
		}
		#endregion

		#region Methods

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// Accepts only ActionElement or ActionGroupElement; for anything else the ItemAdded
		/// handler throws PatternInstanceException.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}

		public ActionElement AddAction()
		{
			ActionElement child = new ActionElement();
			this.m_Items.Add(child);
			return child;
		}

		public ActionElement AddAction(string name)
		{
			ActionElement child = new ActionElement(name);
			this.m_Items.Add(child);
			return child;
		}

		/// <summary>
		/// Searches standalone actions only; actions inside groups are not matched.
		/// </summary>
		public ActionElement FindAction(string name)
		{
			return Actions.Find(delegate (ActionElement actionElement)
			{
				return actionElement.Name == name;
			});
		}

		void Actions_ItemAdded(object sender, CollectionItemEventArgs<ActionElement> e)
		{
			e.Data.Parent = this;
		}

		public ActionGroupElement AddActionGroup()
		{
			ActionGroupElement child = new ActionGroupElement();
			this.m_Items.Add(child);
			return child;
		}

		public ActionGroupElement AddActionGroup(string name)
		{
			ActionGroupElement child = new ActionGroupElement(name);
			this.m_Items.Add(child);
			return child;
		}

		public ActionGroupElement FindActionGroup(string name)
		{
			return ActionGroups.Find(delegate (ActionGroupElement actionGroupElement)
			{
				return actionGroupElement.Name == name;
			});
		}

		void ActionGroups_ItemAdded(object sender, CollectionItemEventArgs<ActionGroupElement> e)
		{
			e.Data.Parent = this;
		}
		
		/// <summary>
		/// Sets Parent for the two accepted types and returns; the throw is reached only when the
		/// item is neither.
		/// </summary>
		void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is ActionElement)
			{
				((ActionElement)e.Data).Parent = this;
				return;
			}
			else if (e.Data is ActionGroupElement)
			{
				((ActionGroupElement)e.Data).Parent = this;
				return;
			}
			
			throw new PatternInstanceException(String.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			else if (element.Type != "Actions")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Actions"));
			// Runs after the type checks and discards existing items, so loading replaces the
			// content rather than appending to it.
			Initialize();
			
			m_ElementName = element.Name;
			
			foreach (PatternInstanceElement childElement in element.Children)
			{
				string childType = childElement.Name;
				
				// Child names other than "action" and "actionGroup" are skipped; Add keeps file
				// order and sets each child's Parent.
				switch (childType)
				{
					case "action": { ActionElement child = new ActionElement(); child.LoadFrom(childElement); this.Add(child); break; }
					case "actionGroup": { ActionGroupElement child = new ActionGroupElement(); child.LoadFrom(childElement); this.Add(child); break; }
				}
			}
		}
			
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			else if (element.Type != "Actions")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Actions"));
			// Clears the target element before writing, then emits children in m_Items order, so
			// actions and groups stay interleaved as they were loaded.
			element.Initialize();
			
			foreach (IGarroTixInstanceElement childPatternElement in m_Items)
			{
				if (childPatternElement is ActionElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("action");
					((ActionElement)childPatternElement).SaveTo(childElement);
				}
				else if (childPatternElement is ActionGroupElement)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("actionGroup");
					((ActionGroupElement)childPatternElement).SaveTo(childElement);
				}
			}
			
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		
		/// <summary>
		/// Clones each child through the IGarroTixInstanceElement interface and adds it with Add,
		/// so the copies get the clone as Parent; the clone itself starts with no Parent.
		/// </summary>
		public ActionsElement Clone()
		{
			ActionsElement clone = new ActionsElement();
			
			foreach (IGarroTixInstanceElement child in this)
			{
				clone.Add(child.Clone());
			}
			
			return clone;
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		
		/// <summary>
		/// An index counts only children of the named type. With items [action, group, action],
		/// "action" index 1 selects the third item and "actionGroup" index 0 the second.
		/// Out-of-range indices return null, unknown types throw, and the first segment is removed
		/// from the caller's list.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0) return this;
			
			string childType;
			int childIndex;
			GarroTixInstance.ParseChildPath(path[0], out childType, out childIndex);
			path.RemoveAt(0);
			
			switch (childType)
			{
				case "action": return (this.Actions != null && childIndex >= 0 && childIndex < this.Actions.Count) ? this.Actions[childIndex].GetElement(path) : null;
				case "actionGroup": return (this.ActionGroups != null && childIndex >= 0 && childIndex < this.ActionGroups.Count) ? this.ActionGroups[childIndex].GetElement(path) : null;
			}
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
		}

		public override string ToString()
		{
			return "Actions";
		}
		#endregion
	}
}
