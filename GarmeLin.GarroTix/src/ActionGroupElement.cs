/*
 * Models one action group of a pattern instance. A group has a name, a caption and a layout, owns
 * an ordered list of ActionElement children, and sits inside an ActionsElement. LoadFrom and
 * SaveTo map it to and from an "ActionGroup" pattern element, storing each child as an "action"
 * element. The CommonActionGroup overrides expose the same data to shared generation helpers.
 * Every action added to Actions, whether by AddAction, LoadFrom or Clone, gets this group as its
 * Parent through the ItemAdded handler wired in Initialize. Instance lookups climb through Parent,
 * so they need the group to be inside an ActionsElement.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix
{
	public class ActionGroupElement : CommonActionGroup, IGetHelper<IActionImplementation>, IGarroTixInstanceElement
	{
		#region Fields
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// True while the name has not been set explicitly; SaveTo skips default values, so they
		/// are not written as attributes.
		/// </summary>
		private bool m_IsNameDefault;
		private string m_Caption;
		private bool m_IsCaptionDefault;
		private BaseCollection<ActionElement> m_Actions;
		private ActionsElement m_Parent;
		private string m_InternalPath;

		#endregion

		#region CommonActionGroup members
		public override string GetName()
		{
			return this.Name;
		}

		public override string GetCaption()
		{
			return this.Caption;
		}

		public override string GetLayout()
		{
			return this.Layout;
		}

		public override Artech.Common.Collections.IBaseCollection<CommonAction> GetActionsInGroup()
		{
			// Builds a new collection on each call, so callers get a snapshot typed as
			// CommonAction, and adding to it does not add to this group.
			return new BaseCollection<CommonAction>(Actions.ConvertEnumerable<CommonAction>());
		}

		public override int GetActionGroupPositionInGrid()
		{
			// One-based position among the parent's action groups only, with plain actions
			// ignored. With items [action, group A, action, group B], group B is at index 1 of
			// ActionGroups and this returns 2. Requires Parent to be set.
			return Parent.ActionGroups.IndexOf(this) + 1;
		}

		public override IK2BInstance GetK2BInstance()
		{
			return Instance;
		}
		#endregion

		#region IGetHelper
		public IActionImplementation GetHelper()
		{
			return new GarmeLin.SELDAZO.Common.Helpers.Actions.ActionGroup(this);
		}
		#endregion

		public string Layout { get; set; }

		#region Constructors

		public ActionGroupElement()
		{
			Initialize();
		}

		public ActionGroupElement(string name)
		{
			Initialize();
			this.Name = name;
		}

		/// <summary>
		/// Resets every field to its default and creates a new, empty action collection, so calling
		/// it on a populated group drops its actions; LoadFrom relies on this before reading
		/// children.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Name = "";
			m_IsNameDefault = true;

			m_Caption = "";
			m_IsCaptionDefault = true;

			m_Actions = new BaseCollection<ActionElement>();
			// Subscribing here, before any child can be added, is what makes each added action
			// point back to this group.
			m_Actions.ItemAdded += new EventHandler<CollectionItemEventArgs<ActionElement>>(Actions_ItemAdded);
		}
		#endregion

		#region Properties

		public GarroTixInstance Instance
		{
			// Requires Parent to be set; the explicit IK2BInstanceElement version below returns
			// null instead when there is no parent.
			get { return ((IGarroTixInstanceElement)this.Parent).Instance; }
		}
		
		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return Parent != null ? ((IK2BInstanceElement)Parent).Instance : null; }
		}
		
		public T GetInstance<T>() where T : class
		{
			// The cast through object lets any class T compile; the result is null when Instance
			// is null, and an InvalidCastException is thrown when the instance is not a T.
			return (T)(object)this.Instance;
		}
		
		public ActionsElement Parent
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

		public String Name
		{
			get { return m_Name; }
			// Any assignment, even of an empty string, marks the name as explicitly set, so SaveTo
			// will write it.
			set { m_Name = value; m_IsNameDefault = false; }
		}

		public String Caption
		{
			get { return m_Caption; }
			set { m_Caption = value; m_IsCaptionDefault = false; }
		}

		public IBaseCollection<ActionElement> Actions
		{
			get { return m_Actions; }
		}

		public ActionElement AddAction()
		{
			ActionElement child = new ActionElement();
			this.m_Actions.Add(child);
			return child;
		}

		public ActionElement AddAction(string name)
		{
			ActionElement child = new ActionElement(name);
			this.m_Actions.Add(child);
			return child;
		}

		/// <summary>
		/// Matches on Name with C# string equality, which is case-sensitive and ordinal.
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
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			else if (element.Type != "ActionGroup")
				throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ActionGroup"));
			// Runs after the type checks, so a rejected element leaves the current state
			// untouched; it also clears any actions from an earlier load.
			Initialize();
			
			m_ElementName = element.Name;
			
			// The fields are assigned directly rather than through the setters, so the default
			// flags come from the stored element instead of being forced to false.
			m_Name = element.Attributes.GetPropertyValue<String>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Caption = element.Attributes.GetPropertyValue<String>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");

			// Only children named "action" are loaded; any other child element is ignored.
			foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement childElement in element.Children)
			{
				if (childElement.Name == "action")
				{
					ActionElement child = new ActionElement();
					child.LoadFrom(childElement);
					this.Actions.Add(child);
				}
			}
			OnLoadedFrom(element);
		}
		
		private void OnLoadedFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			// Layout is loaded here and written by SaveTo, but Clone does not copy it.
			Layout = element.Attributes.GetPropertyValue<String>("layout");
		}
		
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			else if (element.Type != "ActionGroup")
				throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ActionGroup"));
			element.Initialize();
			// This flag stays set while the attributes and children are written and is reset at
			// the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "name", this.m_Name, this.m_IsNameDefault);
			SaveAttribute(element, "caption", this.m_Caption, this.m_IsCaptionDefault);
			// Layout has no default flag, so it is written whenever it is not null.
			SaveAttribute(element, "layout", this.Layout, false);
			
			if (m_Actions != null)
			foreach (ActionElement childPatternElement in this.Actions)
			{
				// Each action goes to a new "action" child in collection order, which is the order
				// LoadFrom reads them back in.
				Artech.Packages.Patterns.Objects.PatternInstanceElement childElement = element.Children.AddNewElement("action");
				childPatternElement.SaveTo(childElement);
			}
			
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes an attribute only when it was explicitly set and is not null, so default values
		/// stay absent and read back with IsPropertyDefault true.
		/// </summary>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		
		/// <summary>
		/// Copies the name, the caption and a clone of each action. The copied actions get the
		/// clone as Parent through its ItemAdded handler, while the clone itself has no Parent
		/// until it is added to an ActionsElement.
		/// </summary>
		public ActionGroupElement Clone()
		{
			ActionGroupElement clone = new ActionGroupElement();
			clone.Name = this.Name;
			clone.Caption = this.Caption;
			
			foreach (ActionElement action in this.Actions)
				clone.Actions.Add(action.Clone());
			
			return clone;
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		
		/// <summary>
		/// Resolves a path of child segments. It removes the first segment from the caller's list
		/// before recursing, so that list is changed. An empty path returns this group, an "action"
		/// segment with an out-of-range index returns null, and any other child type throws.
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
			}
			throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
		}

		public override string ToString()
		{
			return String.Format("{0}", Name);
		}
		#endregion
	}
}
