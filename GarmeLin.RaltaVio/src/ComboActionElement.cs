/*
 * Models a combo action as a pattern-instance element with a name, caption, layout and an ordered
 * list of action-in-combo children, each of which gets this element as its parent when added.
 * LoadFrom rebuilds the state from a "ComboAction" PatternInstanceElement, reading children first
 * and attributes after. SaveTo writes the children and then the attributes back. GetElement
 * resolves a child path, Clone copies the element, and the CommonComboAction overrides and
 * GetHelper expose the data to shared action helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;

namespace GarmeLin.RaltaVio
{
	public class ComboActionElement : CommonComboAction, IRaltaVioInstanceElement, IK2BInstanceElement, IGetHelper<IActionImplementation>
	{
		#region Instance variables
		/// <summary>
		/// Holds the name of the element this was loaded from, and "&lt;Unknown&gt;" until LoadFrom
		/// runs.
		/// </summary>
		protected string m_ElementName;

		private string m_Name;
		/// <summary>
		/// True means the value was never set, so SaveAttribute skips writing it; the Name setter
		/// clears it.
		/// </summary>
		private bool m_IsNameDefault;

		private string m_Caption;
		private bool m_IsCaptionDefault;

		/// <summary>
		/// Every item added here gets this element as its Parent through ActionInComboes_ItemAdded.
		/// </summary>
		private BaseCollection<ActionInComboElement> m_ActionInComboes;

		private ActionsElement m_Parent;

		private string m_InternalPath;

		#endregion

		#region Constructors

		public ComboActionElement()
		{
			Initialize();

		}

		public ComboActionElement(string name)
		{
			Initialize();
			this.Name = name;
		}

		/// <summary>
		/// Resets name, caption and both default flags, and replaces the child collection, dropping
		/// any existing children; Layout, Parent and InternalPath are left as they are.
		/// </summary>
		public void Initialize()
		{
			this.m_Name = "";

			m_ElementName = "<Unknown>";

			this.m_Caption = "";

			this.m_IsCaptionDefault = true;

			this.m_IsNameDefault = true;

			m_ActionInComboes = new BaseCollection<ActionInComboElement>();
			// This subscription lets children added by AddActionInCombo, LoadFrom, Clone or
			// directly through ActionInComboes all receive their Parent.
			m_ActionInComboes.ItemAdded += new EventHandler<CollectionItemEventArgs<ActionInComboElement>>(ActionInComboes_ItemAdded);

		}

		#endregion

		#region IRaltaVioInstanceElement implementation and other IK2BInstanceElement Properties
		public RaltaVioInstance Instance
		{
			// Dereferences Parent without a check, unlike the explicit IK2BInstanceElement version
			// below, which returns null when there is no parent.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return this.Parent == null ? null : this.Parent.Instance; }
		}

		public T GetInstance<T>() where T : class
		{
			return (T)(object)this.Instance;
		}

		public ActionsElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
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

		#endregion

		#region Properties

		public string Name
		{
			get { return m_Name; }
			// Any assignment, even of an empty string, marks the name as non-default so that
			// SaveTo writes it.
			set 
			{
			
				m_Name = value;

				m_IsNameDefault = false;

			}
		}

		public string Caption
		{
			get { return m_Caption; }
			set
			{
			
				m_Caption = value;

				m_IsCaptionDefault = false;

			}
		}


		public IBaseCollection<ActionInComboElement> ActionInComboes
		{
			get { return m_ActionInComboes; }
		}


		#endregion

		#region Methods

		public ActionInComboElement AddActionInCombo()
		{
			ActionInComboElement actionInComboElement = new ActionInComboElement();
			m_ActionInComboes.Add(actionInComboElement);
			return actionInComboElement;
		}

		public ActionInComboElement AddActionInCombo(string name)
		{
			ActionInComboElement actionInComboElement = new ActionInComboElement(name);
			m_ActionInComboes.Add(actionInComboElement);
			return actionInComboElement;
		}

		public ActionInComboElement FindActionInCombo(string name)
		{
			// Returns the first child whose Name equals the argument under ordinal string
			// equality.
			return this.ActionInComboes.Find(actionInComboElement => actionInComboElement.Name == name);
		}


		private void ActionInComboes_ItemAdded(object sender, CollectionItemEventArgs<ActionInComboElement> e)
		{
			e.Data.Parent = this;
		}

		#endregion

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "ComboAction")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ComboAction"));
			}
			else
			{
				// Clearing first means loading into a used object replaces its children instead of
				// appending to them.
				this.Initialize();

				m_ElementName = element.Name;

				this.InternalPath = element.InternalPath;


				foreach (PatternInstanceElement childElement in element.Children)
				{
					string childElementName = childElement.Name;

					// Children with any other name are ignored.
					if (childElementName == "actionInCombo")
					{
						ActionInComboElement child = new ActionInComboElement();
						child.LoadFrom(childElement);
						this.ActionInComboes.Add(child);
					}

				}

				this.OnLoadedFrom(element);

				this.Name = element.Attributes.GetPropertyValue<string>("name");

				// The Name setter above has just cleared the default flag, so it is restored here
				// from the stored attributes; Caption avoids this by writing the field directly.
				this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

				this.m_Caption = element.Attributes.GetPropertyValue<string>("caption");

				this.m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");

			}
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			Layout = element.Attributes.GetPropertyValue<string>("layout");
		}

		internal void SaveTo(PatternInstanceElement element)
		{

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "ComboAction")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ComboAction"));
			}
			else
			{
				element.Initialize();

				if (m_ActionInComboes != null)
				{
					foreach (ActionInComboElement actionInComboElement in this.ActionInComboes)
					{
						PatternInstanceElement actionInComboNode = element.Children.AddNewElement("actionInCombo");
						actionInComboElement.SaveTo(actionInComboNode);
					}
				}


				this.InternalPath = element.InternalPath;

				// Keep any new attribute writes between this flag set and its reset below.
				element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);//Para poder setear y despues saber que no hay que actualizar

				this.SaveAttribute(element, "name", m_Name, m_IsNameDefault);

				this.SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);

				// Layout is always treated as non-default, so it is written whenever it is not
				// null.
				this.SaveAttribute(element, "layout", Layout, false);

				element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");

			}
		}

		/// <summary>
		/// Writes only values that are non-default and non-null; for example, name "Edit" with the
		/// flag false is stored, while a null caption is skipped even when non-default.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault)
			{
				if (attValue != null)
				{
					element.Attributes.SilentSetPropertyValue(attName, attValue);
				}
			}

		}

		/// <summary>
		/// The setters mark Name and Caption as non-default on the copy even when they were default
		/// on the original; Layout, InternalPath and Parent are not copied. The cloned children are
		/// re-parented to the copy through ItemAdded.
		/// </summary>
		public ComboActionElement Clone()
		{
			ComboActionElement clonedComboAction = new ComboActionElement();
			clonedComboAction.Name = Name;

			clonedComboAction.Caption = Caption;

			foreach (var item in this.ActionInComboes)
			{
				clonedComboAction.ActionInComboes.Add(item.Clone());
			}

			return clonedComboAction;
		}


		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Consumes the caller's list by removing the first segment on each level. An empty path
		/// returns this element. For "actionInCombo" with index 1 and two children, the rest of the
		/// path goes to the second child; index 2 returns null; any other child type throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childType;
			int index;
			RaltaVioInstance.ParseChildPath(path[0], out childType, out index);
			path.RemoveAt(0);

			if (childType == "actionInCombo")
			{
				if (this.ActionInComboes != null &&
					index >= 0 && index < this.ActionInComboes.Count)
					return this.ActionInComboes[index].GetElement(path);
			}
			else
			{
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
			}

			return null;
		}

		public override string ToString()
		{
			// A null Name gives an empty string.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Name);
		}

		#region CommonComboAction implementation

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

		public override IBaseCollection<CommonActionInCombo> GetActionsInCombo()
		{
			// Builds a new collection on each call from the children converted to
			// CommonActionInCombo.
			return new BaseCollection<CommonActionInCombo>(this.ActionInComboes.ConvertEnumerable<CommonActionInCombo>());
		}


		public string Layout { get; set; }

		#endregion

		#region IGetHelper<IActionImplementation>
		public IActionImplementation GetHelper()
		{
			// Creates a new ComboAction wrapper around this element on every call.
			return new ComboAction(this);
		}
		#endregion
	}
}
