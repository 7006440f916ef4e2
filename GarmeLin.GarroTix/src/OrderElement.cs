/*
 * Represents a compound order: a name plus an ordered list of order attribute elements, each
 * stored as an "attribute" child of a PatternInstanceElement of type "Order". Items reach the
 * Attributes collection through AddOrderAttribute, LoadFrom or Clone. In each case the ItemAdded
 * handler sets the item's Parent to this element, which is how items later reach the instance.
 * Name carries a default flag, so SaveTo writes "name" only when it was assigned or loaded as
 * non-default. GetElement walks a parsed path by index into the list, and GetAttributes exposes
 * the items as the common base type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	#region OrderElement

	public class OrderElement : CommonOrder, IGarroTixInstanceElement
	{
		#region Identity properties

		protected string m_ElementName;

		#endregion
		
		#region Element Name properties

		private string m_Name;
		/// <summary>
		/// True until Name is assigned, even when it is assigned an empty string. While it is true,
		/// SaveAttribute skips the "name" property.
		/// </summary>
		private bool m_IsNameDefault;

		#endregion
		
		#region Element Attributes properties
		
		private BaseCollection<OrderAttributeElement> m_Attributes;

		#endregion
		
		public OrderElement()
		{
			Initialize();
		}

		/// <summary>
		/// Name is set through the property, so the name counts as explicit. An empty string passed
		/// here is still written by SaveTo, because SaveAttribute only skips null.
		/// </summary>
		public OrderElement(string name)
		{
			Initialize();
			this.Name = name;
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Name = "";
			m_IsNameDefault = true;

			// A new collection is created and subscribed on every Initialize. Because LoadFrom
			// calls Initialize, a reload drops the earlier items along with the old collection.
			m_Attributes = new BaseCollection<OrderAttributeElement>();
			m_Attributes.ItemAdded += Attributes_ItemAdded;
		}

		#region Instance

		public GarroTixInstance Instance
		{
			get
			{
				// Throws while Parent is null. The explicit interface version below returns null
				// in that case.
				return ((IGarroTixInstanceElement)this.Parent).Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}

		private OrdersElement m_Parent;

		public OrdersElement Parent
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
			return Clone();
		}

		#endregion

		#region Element name

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#endregion
		#region Element Name properties

		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		#endregion
		#region Element Attributes properties
		
		public IBaseCollection<OrderAttributeElement> Attributes
		{
			get { return m_Attributes; }
		}

		#endregion

		/// <summary>Adds a new item to Attributes collection</summary>
		public OrderAttributeElement AddOrderAttribute()
		{
			OrderAttributeElement newElement = new OrderAttributeElement();
			m_Attributes.Add(newElement);
			return newElement;
		}
		/// <summary>Adds a new item to Attributes collection</summary>
		public OrderAttributeElement AddOrderAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			OrderAttributeElement newElement = new OrderAttributeElement(attribute);
			m_Attributes.Add(newElement);
			return newElement;
		}
		/// <summary>Searches an item in Attributes collection, which is of the same type as the one passed as argument</summary>
		public OrderAttributeElement FindOrderAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			// Matches items on their Attribute using the == operator against the argument, and
			// returns whatever the collection's Find reports.
			return this.Attributes.Find(
				delegate(OrderAttributeElement orderAttributeElement)
				{
					return (orderAttributeElement.Attribute == attribute);	
				}
			);
		}

		/// <summary>
		/// Runs for every Add on m_Attributes, so code that adds items never sets Parent itself.
		/// </summary>
		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<OrderAttributeElement> e)
		{
			e.Data.Parent = this;
		}

		#region InternalPath

		private string m_InternalPath;
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region Single element serialization

		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if(element == null)
				throw new ArgumentNullException("element");

			if(element.Type != "Order")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Order"));

			Initialize();
			m_ElementName = element.Name;

			// The value and its default flag are read separately. A name stored as default keeps
			// the flag true, so a later SaveTo does not write it back.
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			
			foreach(PatternInstanceElement child in element.Children)
			{
				#region Collection attribute

				// Items are appended in child order, which is the order GetElement indexes into.
				// Children with other names are ignored.
				if(child.Name == "attribute")
				{
					OrderAttributeElement loaded = new OrderAttributeElement();
					loaded.LoadFrom(child);
					this.Attributes.Add(loaded);
				}

				#endregion Collection attribute 
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
				throw new ArgumentNullException("element");

			if(element.Type != "Order")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Order"));

			element.Initialize();
			// This marker is set for the duration of the write and cleared at the end with
			// SilentResetProperty.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);

			#region Collection attribute
			if (m_Attributes != null)
			{
				foreach (OrderAttributeElement child in this.Attributes)
				{
					// Adds one new "attribute" child per item, in collection order. An empty
					// collection adds none.
					PatternInstanceElement newElement = element.Children.AddNewElement("attribute");
					child.SaveTo(newElement);
				}
			}
			#endregion Collection attribute 
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if(!isAttDefault && (attValue != null))
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		public OrderElement Clone()
		{
			// Name is copied through the property, which marks it non-default. For example, a
			// source with default name "" saves no "name", but its clone saves "name" as "". The
			// item clones become children of the copy through ItemAdded.
			OrderElement cloned = new OrderElement();
			cloned.Name = this.Name;
			foreach (OrderAttributeElement item in this.Attributes)
				cloned.Attributes.Add(item.Clone());
			return cloned;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// The first segment is parsed into a child name and an index and then removed from the
		/// caller's list. For "attribute", a negative or out-of-range index returns null rather
		/// than throwing. An unknown name throws PatternInstanceException.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int index;
			GarroTixInstance.ParseChildPath(path[0], out childName, out index);
			path.RemoveAt(0);

			if(childName == "attribute")
			{
				if(this.Attributes != null && index >= 0 && index < this.Attributes.Count)
					return this.Attributes[index].GetElement(path);

				return null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		public override string ToString()
		{
			// Uses the current culture, so the text is meant for display and not for storage.
			return string.Format(CultureInfo.CurrentCulture, "Compound Order ({0})", this.Name);
		}
		#region Parameter Methods
		public override string GetName()
		{
			return Name;
		}
		protected override IBaseCollection<CommonOrderAttribute> GetAttributes()
		{
			// Builds a new collection on each call by converting every item to
			// CommonOrderAttribute.
			return new BaseCollection<CommonOrderAttribute>(Attributes.ConvertEnumerable<CommonOrderAttribute>());
		}
		#endregion
	}
	#endregion
}
