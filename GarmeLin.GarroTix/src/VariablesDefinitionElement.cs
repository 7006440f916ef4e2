/*
 * Holds an ordered, mixed list of variable, SDT, business component and SDT item definitions for a
 * pattern instance, and loads and saves it through a PatternInstanceElement of type
 * "VariablesDefinition". All four kinds live in the single m_Items collection. Typed properties
 * such as Variables and Sdts build a new read-only filtered copy on every access, so indexes into
 * them count only items of that kind. The Items_ItemAdded handler sets each added item's Parent to
 * this container and throws for any other type, which is how children reach the owning instance.
 * SaveTo writes children in m_Items order under one node name per kind, the same names LoadFrom
 * and GetElement switch on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	public class VariablesDefinitionElement: CommonVariablesDefinition, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement
	{
		#region VariablesDefinitionElement_Constructor
		public VariablesDefinitionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Creates a new item list and attaches the parent-setting handler. LoadFrom calls this
		/// again, which drops the items held before.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}
		#endregion

		#region Instance_Parent
		/// <summary>
		/// This 'Instance' property had been included because the WPWizard's Runtime Generator needs that property to all
		/// IK2BInstanceElement elements
		/// </summary>
		public GarroTixInstance Instance
		{
			// Resolves through Parent; a null Parent throws here, while the explicit interface
			// version below returns null.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// To avoid explicit cast to <see cref="GarroTixInstance"/>
		/// </summary>
		/// <typeparam name="TData"></typeparam>
		/// <returns></returns>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		protected string m_ElementName;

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

		#endregion

		#region Clone

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Properties
		internal string ElementName
		{
			get { return m_ElementName; }
		}


		/// <summary>
		/// Rebuilt on each access by scanning m_Items, so it is a read-only snapshot in insertion
		/// order. For example, items [variable A, sdt S, variable B] give Variables [A, B], so
		/// Variables[1] is B. New variables must go through Add or AddVariableDefinition.
		/// </summary>
		public IBaseCollection<VariableDefinitionElement> Variables
		{
			get
			{
				IBaseCollection<VariableDefinitionElement> ret = new BaseCollection<VariableDefinitionElement>();
				foreach (IGarroTixInstanceElement e in m_Items)
				{
					if (e is VariableDefinitionElement)
						ret.Add((VariableDefinitionElement)e);
				}

				return ret.AsReadOnly();
			}
		}

		/// <summary>
		/// Same filtering as Variables, keeping only SDT definitions.
		/// </summary>
		public IBaseCollection<SDTDefinitionElement> Sdts
		{
			get
			{
				IBaseCollection<SDTDefinitionElement> ret = new BaseCollection<SDTDefinitionElement>();
				foreach (IGarroTixInstanceElement e in m_Items)
				{
					if (e is SDTDefinitionElement)
						ret.Add((SDTDefinitionElement)e);
				}

				return ret.AsReadOnly();
			}
		}

		public IBaseCollection<BusinessComponentDefinitionElement> BusinessComponents
		{
			get
			{
				IBaseCollection<BusinessComponentDefinitionElement> ret = new BaseCollection<BusinessComponentDefinitionElement>();
				foreach (IGarroTixInstanceElement e in m_Items)
				{
					if (e is BusinessComponentDefinitionElement)
						ret.Add((BusinessComponentDefinitionElement)e);
				}

				return ret.AsReadOnly();
			}
		}

		public IBaseCollection<SDTItemDefinitionElement> SdtItems
		{
			get
			{
				IBaseCollection<SDTItemDefinitionElement> ret = new BaseCollection<SDTItemDefinitionElement>();
				foreach (IGarroTixInstanceElement e in m_Items)
				{
					if (e is SDTItemDefinitionElement)
						ret.Add((SDTItemDefinitionElement)e);
				}

				return ret.AsReadOnly();
			}
		}

		private BaseCollection<IGarroTixInstanceElement> m_Items;


		/// <summary>
		/// The live underlying list. Adding to it raises ItemAdded, which sets the item's Parent or
		/// throws for an unsupported type.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get { return m_Items; }
		}



		#endregion

		#region IEnumerable<IGarroTixInstanceElement> Members

		/// <summary>
		/// Enumeration covers items of every kind in insertion order.
		/// </summary>
		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		#endregion

		#region Other methods
		/// <summary>
		/// Accepts any IGarroTixInstanceElement at compile time, but the ItemAdded handler throws
		/// PatternInstanceException for anything other than the four definition kinds.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}

		/// <summary>
		/// Each Add helper creates the item, adds it to m_Items so the handler sets its Parent, and
		/// returns it for further setup.
		/// </summary>
		public VariableDefinitionElement AddVariableDefinition()
		{
			VariableDefinitionElement item = new VariableDefinitionElement();
			m_Items.Add(item);
			return item;
		}

		public VariableDefinitionElement AddVariableDefinition(string name)
		{
			VariableDefinitionElement item = new VariableDefinitionElement(name);
			m_Items.Add(item);
			return item;
		}

		public VariableDefinitionElement FindVariableDefinition(string name)
		{
			// Filters to variables first, then returns the first whose Name equals name by ordinal
			// comparison.
			return Variables.Find(variableDefinitionElement => { return variableDefinitionElement.Name == name; });
		}

		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableDefinitionElement> e)
		{
			e.Data.Parent = this;
		}

		public SDTDefinitionElement AddSDTDefinition()
		{
			SDTDefinitionElement item = new SDTDefinitionElement();
			m_Items.Add(item);
			return item;
		}

		public SDTDefinitionElement AddSDTDefinition(string name)
		{
			SDTDefinitionElement item = new SDTDefinitionElement(name);
			m_Items.Add(item);
			return item;
		}

		public SDTDefinitionElement FindSDTDefinition(string name)
		{
			return Sdts.Find(sDTDefinitionElement => { return sDTDefinitionElement.Name == name; });
		}

		private void Sdts_ItemAdded(object sender, CollectionItemEventArgs<SDTDefinitionElement> e)
		{
			e.Data.Parent = this;
		}

		public BusinessComponentDefinitionElement AddBusinessComponentDefinition()
		{
			BusinessComponentDefinitionElement item = new BusinessComponentDefinitionElement();
			m_Items.Add(item);
			return item;
		}

		public BusinessComponentDefinitionElement AddBusinessComponentDefinition(string name)
		{
			BusinessComponentDefinitionElement item = new BusinessComponentDefinitionElement(name);
			m_Items.Add(item);
			return item;
		}

		public BusinessComponentDefinitionElement FindBusinessComponentDefinition(string name)
		{
			return BusinessComponents.Find(businessComponentDefinitionElement => { return businessComponentDefinitionElement.Name == name; });
		}

		private void BusinessComponents_ItemAdded(object sender, CollectionItemEventArgs<BusinessComponentDefinitionElement> e)
		{
			e.Data.Parent = this;
		}

		public SDTItemDefinitionElement AddSDTItemDefinition()
		{
			SDTItemDefinitionElement item = new SDTItemDefinitionElement();
			m_Items.Add(item);
			return item;
		}

		public SDTItemDefinitionElement AddSDTItemDefinition(string name)
		{
			SDTItemDefinitionElement item = new SDTItemDefinitionElement(name);
			m_Items.Add(item);
			return item;
		}

		public SDTItemDefinitionElement FindSDTItemDefinition(string name)
		{
			return SdtItems.Find(sDTItemDefinitionElement => { return sDTItemDefinitionElement.Name == name; });
		}

		private void SdtItems_ItemAdded(object sender, CollectionItemEventArgs<SDTItemDefinitionElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Each supported kind has its own concretely typed Parent setter, so the item is cast to
		/// that type before the assignment. The checks run in the order listed.
		/// </summary>
		void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is VariableDefinitionElement)
				((VariableDefinitionElement)e.Data).Parent = this;
			else if (e.Data is SDTDefinitionElement)
				((SDTDefinitionElement)e.Data).Parent = this;
			else if (e.Data is BusinessComponentDefinitionElement)
				((BusinessComponentDefinitionElement)e.Data).Parent = this;
			else if (e.Data is SDTItemDefinitionElement)
				((SDTItemDefinitionElement)e.Data).Parent = this;
			else
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
		}


		private IGarroTixInstanceElement m_Parent;



		#endregion

		#region Load and Save
		private string m_InternalPath;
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

			if (element.Type != "VariablesDefinition")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "VariablesDefinition"));

			// Initialize replaces the item list before reading, so children from an earlier load
			// are discarded.
			Initialize();
			m_ElementName = element.Name;
			// Children are added through Add in source order, so mixed kinds keep their relative
			// positions. Child nodes with unrecognised names are skipped.
			foreach (PatternInstanceElement child in element.Children)
			{
				string name = child.Name;
				switch (name)
				{
					case "variable":
						VariableDefinitionElement variable = new VariableDefinitionElement();
						variable.LoadFrom(child);
						this.Add(variable);
						break;
					case "sdt":
						SDTDefinitionElement sdt = new SDTDefinitionElement();
						sdt.LoadFrom(child);
						this.Add(sdt);
						break;
					case "businessComponent":
						BusinessComponentDefinitionElement businessComponent = new BusinessComponentDefinitionElement();
						businessComponent.LoadFrom(child);
						this.Add(businessComponent);
						break;
					case "sdtItem":
						SDTItemDefinitionElement sdtItem = new SDTItemDefinitionElement();
						sdtItem.LoadFrom(child);
						this.Add(sdtItem);
						break;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "VariablesDefinition")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "VariablesDefinition"));

			// This container writes no attributes of its own, only child nodes.
			element.Initialize();
			// Each item gets a child node named after its kind. The names match the cases in
			// LoadFrom, so a saved list reloads with the same kinds in the same order.
			foreach (IGarroTixInstanceElement ch in m_Items)
			{
				if (ch is VariableDefinitionElement)
				{
					PatternInstanceElement chElement = element.Children.AddNewElement("variable");
					((VariableDefinitionElement)ch).SaveTo(chElement);
				}
				else if (ch is SDTDefinitionElement)
				{
					PatternInstanceElement chElement = element.Children.AddNewElement("sdt");
					((SDTDefinitionElement)ch).SaveTo(chElement);
				}
				else if (ch is BusinessComponentDefinitionElement)
				{
					PatternInstanceElement chElement = element.Children.AddNewElement("businessComponent");
					((BusinessComponentDefinitionElement)ch).SaveTo(chElement);
				}
				else if (ch is SDTItemDefinitionElement)
				{
					PatternInstanceElement chElement = element.Children.AddNewElement("sdtItem");
					((SDTItemDefinitionElement)ch).SaveTo(chElement);
				}
			}


			// InternalPath is read from the target after the children have been written.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		#region Clone
		public VariablesDefinitionElement Clone()
		{
			VariablesDefinitionElement ret = new VariablesDefinitionElement();
			// Each item is cloned through its own Clone and added through Add, so the copies get
			// the new container as Parent and keep their order.
			foreach (var elem in this)
				ret.Add(elem.Clone());

			return ret;
		}
		#endregion

		#region IK2BInstanceElement Members


		#region GetElement
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string curName;
			int curIdx;
			// The parsed index counts within the filtered list of the named kind, not within
			// m_Items. With items [variable, sdt, variable], a variable segment with index 1
			// selects the third item. An out-of-range index gives null, and an unknown name
			// throws.
			GarroTixInstance.ParseChildPath(path[0], out curName, out curIdx);
			// Removing the segment changes the caller's list, which then holds only the remainder
			// passed to the child.
			path.RemoveAt(0);

			switch (curName)
			{
				case "variable":
					return Variables != null && curIdx >= 0 && curIdx < Variables.Count ? Variables[curIdx].GetElement(path) : null;
				case "sdt":
					return Sdts != null && curIdx >= 0 && curIdx < Sdts.Count ? Sdts[curIdx].GetElement(path) : null;
				case "businessComponent":
					return BusinessComponents != null && curIdx >= 0 && curIdx < BusinessComponents.Count ? BusinessComponents[curIdx].GetElement(path) : null;
				case "sdtItem":
					return SdtItems != null && curIdx >= 0 && curIdx < SdtItems.Count ? SdtItems[curIdx].GetElement(path) : null;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", curName, GetType()));
			}
		}


		#endregion

		#endregion

		public override string ToString()
		{
			return "Variables";
		}

		#region Overrides

		public override IBaseCollection<CommonVariableDefinition> GetVariables()
		{
			// Each of these overrides wraps a new filtered snapshot in a new collection typed by
			// the common base class, for code that works through CommonVariablesDefinition.
			return new BaseCollection<CommonVariableDefinition>(this.Variables.ConvertEnumerable<CommonVariableDefinition>());
		}

		public override IBaseCollection<CommonSDTDefinition> GetSdts()
		{
			return new BaseCollection<CommonSDTDefinition>(this.Sdts.ConvertEnumerable<CommonSDTDefinition>());
		}

		public override IBaseCollection<CommonBusinessComponentDefinition> GetBusinessComponents()
		{
			return new BaseCollection<CommonBusinessComponentDefinition>(this.BusinessComponents.ConvertEnumerable<CommonBusinessComponentDefinition>());
		}

		public override IBaseCollection<SDTItemDefinition> GetSDTItems()
		{
			return new BaseCollection<SDTItemDefinition>(this.SdtItems.ConvertEnumerable<SDTItemDefinition>());
		}
		#endregion
	}
}
