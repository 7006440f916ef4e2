using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Represents a list of ControlInfoValues for a specific control
	/// </summary>
	public class ControlInfoValuesElement : CommonControlInfoValues, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlInfoValuesElement"/> class.
		/// </summary>
		public ControlInfoValuesElement() : base()
		{
			Initialize();
		}

		#endregion

		#region IGarroTixInstanceElement

		/// <summary>
		/// Initialize this object.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Hidden = "";
			m_IsHiddenDefault = true;
			m_ControlInfoValues = new BaseCollection<ControlInfoValueElement>();
			// Every entry added to the collection, by any route, gets this element as its parent
			// through this handler.
			m_ControlInfoValues.ItemAdded += new EventHandler<CollectionItemEventArgs<ControlInfoValueElement>>(ControlInfoValues_ItemAdded);
		}

		/// <summary>
		/// The instance that this element belongs to.
		/// </summary>
		public GarroTixInstance Instance
		{
			// This throws if Parent is not set. The explicit interface version below returns null
			// in that case.
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
		}

		/// <summary>
		/// The instance that this element belongs to
		/// </summary>
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// The instance that this element belongs to.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			// The cast throws when the instance is not a TData; it does not return null.
			TData instance = (TData)(object)Instance;
			return instance;
		}

		private ControlInfoElement m_Parent;

		/// <summary>
		/// The parent element.
		/// </summary>
		public ControlInfoElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		/// <summary>
		/// Make a deep copy of this element.
		/// </summary>
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		protected string m_ElementName;

		/// <summary>
		/// The name of this element.
		/// </summary>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#endregion

		#region Attributes

		private string m_Hidden;

		/// <summary>
		/// Getter of Hidden. Set value
		/// </summary>
		public string Hidden
		{
			get
			{
				return m_Hidden;
			}
			set
			{
				m_Hidden = value;
				// Any assignment, even of an empty string, marks the value as explicitly set, so
				// SaveTo always writes it afterwards.
				m_IsHiddenDefault = false;
			}
		}

		private bool m_IsHiddenDefault;

		#endregion

		#region Child Elements

		private BaseCollection<ControlInfoValueElement> m_ControlInfoValues;

		/// <summary>
		/// The list of ControlInfoValueElement objects related to a ControlInfoValues object.
		/// Each ControlInfoValueElement represents a specific rule of a control info having many rules.
		/// </summary>
		public IBaseCollection<ControlInfoValueElement> ControlInfoValues
		{
			get { return m_ControlInfoValues; }
		}

		/// <summary>
		/// Add a new control info value rule item to the collection
		/// </summary>
		/// <returns>New ControlInfoValueElement created</returns>
		public ControlInfoValueElement AddControlInfoValue()
		{
			ControlInfoValueElement newElement = new ControlInfoValueElement();
			m_ControlInfoValues.Add(newElement);
			return newElement;
		}

		/// <summary>
		/// Add a new control info value to the collection
		/// </summary>
		/// <returns>New ControlInfoValueElement created</returns>
		public ControlInfoValueElement AddControlInfoValue(string name)
		{
			ControlInfoValueElement newElement = new ControlInfoValueElement(name);
			m_ControlInfoValues.Add(newElement);
			return newElement;
		}

		/// <summary>
		/// Find a control info value.
		/// </summary>
		public ControlInfoValueElement FindControlInfoValue(string name)
		{
			return this.ControlInfoValues.Find(controlInfoValueElement => controlInfoValueElement.Name == name);
		}

		/// <summary>
		/// Sets the parents for the added ControlInfoValues elements.
		/// </summary>
		private void ControlInfoValues_ItemAdded(object sender, CollectionItemEventArgs<ControlInfoValueElement> e)
		{
			e.Data.Parent = this;
		}

		private string m_InternalPath;

		/// <summary>
		/// The internal path of this element.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region Serialize

		/// <summary>
		/// Load this object from XML.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			// The type check runs before anything is read, and a mismatch resets this object to
			// its defaults first, so the failed load never leaves values from an earlier load
			// behind.
			if (element.Type != "ControlInfoValues")
			{
				Initialize();
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ControlInfoValues"));
			}

			InternalPath = element.InternalPath;

			m_ElementName = element.Name;
			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			// Remembering whether "hidden" was left at its default lets SaveTo write it back only
			// when it was set or given explicitly, so a reload and save round-trips the same
			// attribute set.
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");

			// Children are matched by element name and any name other than "controlInfoValue" is
			// skipped. Loaded entries are appended to the existing list.
			foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement childElement in element.Children)
			{
				string childElementType = childElement.Name;

				if (childElementType == "controlInfoValue")
				{
					ControlInfoValueElement controlInfoValue = new ControlInfoValueElement();
					// The entry is added before LoadFrom so the ItemAdded handler has already set
					// its Parent while the child loads.
					ControlInfoValues.Add(controlInfoValue);
					controlInfoValue.LoadFrom(childElement);
				}
			}
		}

		/// <summary>
		/// Save this element to an XML element.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "ControlInfoValues")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ControlInfoValues"));

			// The target element is reset first so that repeated saves don't accumulate duplicate
			// "controlInfoValue" children.
			element.Initialize();
			// This flag is set for the span of the save and reset at the end; it is written
			// silently, like the other attributes here.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

			if (ControlInfoValues != null)
			{
				foreach (ControlInfoValueElement controlInfoValue in ControlInfoValues)
				{
					Artech.Packages.Patterns.Objects.PatternInstanceElement childElement = element.Children.AddNewElement("controlInfoValue");
					controlInfoValue.SaveTo(childElement);
				}
			}

			// The path is taken from the target element after saving, so it matches the element
			// just written.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Save an attribute.
		/// </summary>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// An attribute is written only when it was explicitly set. A value that is still the
			// default is left out, so the element keeps its default.
			if (!isAttDefault)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		#endregion

		#region Clone

		/// <summary>
		/// Copy object
		/// </summary>
		public ControlInfoValuesElement Clone()
		{
			ControlInfoValuesElement clone = new ControlInfoValuesElement();
			// Assigning through the property marks Hidden as non-default on the clone, even if
			// this element still has the default. The clone also keeps the initial "<Unknown>"
			// element name and gets no parent or internal path.
			clone.Hidden = this.Hidden;

			foreach (ControlInfoValueElement controlInfoValue in this.ControlInfoValues)
			{
				// Each entry is cloned on its own; adding it to the clone's collection makes the
				// clone its parent through ItemAdded.
				clone.ControlInfoValues.Add(controlInfoValue.Clone());
			}

			return clone;
		}

		/// <summary>
		/// Copy object
		/// </summary>
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Path

		/// <summary>
		/// Get element of entity services instance elements.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			// Path resolution consumes the list in place: each level removes its own head before
			// passing the rest down. An empty list means this element is the target.
			if (path.Count == 0)
				return this;

			string type;
			int index;

			GarroTixInstance.ParseChildPath(path[0], out type, out index);
			path.RemoveAt(0);

			if (type == "controlInfoValue")
			{
				// An index outside the range yields null rather than an exception; an unknown
				// child type throws instead.
				if ((this.ControlInfoValues != null) && (index >= 0) && (index < this.ControlInfoValues.Count))
					return ControlInfoValues[index].GetElement(path);
				else
					return null;
			}
			else
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", type, this.GetType()));
		}

		#endregion

		public override string ToString()
		{
			return "Values";
		}

		public override IBaseCollection<CommonControlInfoValue> GetControlInfoValues()
		{
			// The result is a new collection, so adding to or removing from it leaves this
			// element's own list unchanged.
			return new BaseCollection<CommonControlInfoValue>(this.ControlInfoValues.ConvertEnumerable<CommonControlInfoValue>());
		}
	}
}
