using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.ElementInterfaces;
using Artech.Packages.Patterns.Objects;

using System.ComponentModel.Design;

using Artech.Common.Helpers;

using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns;
using System.Xml.Serialization;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix {
	/// <summary>
	/// Element for an "Orders" node: holds simple orders and named orders as children, keeps their
	/// Parent pointing here, and supplies them to the shared order logic as option providers.
	/// </summary>
	[Artech.Packages.Patterns.Objects.PatternElementClass(typeof(OrdersDescriptor))]
	public class OrdersElement : GarmeLin.SELDAZO.Common.CommonElements.CommonOrders, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement { 
		protected string m_ElementName;
		/// <summary>
		/// Single backing list for both child kinds; the typed SimpleOrders and Orders views are
		/// rebuilt from it on each read, so insertion order across kinds is kept.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items = null;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;
		
		//-------------------------------------------------------------------------
		//
		// Constructors
		//
		//-------------------------------------------------------------------------
			
		public OrdersElement() {
			this.Initialize();
		}

		/// <summary>
		/// Replaces the child list with a new empty one and subscribes to it again, so children
		/// held before are dropped. LoadFrom calls this before reading.
		/// </summary>
		public void Initialize() {
			m_ElementName  = "<Unknown>";
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += this.Items_ItemAdded;
		}
		
		//-------------------------------------------------------------------------
		//
		// Public properties 
		//
		//-------------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public GarroTixInstance Instance {
			// Throws if Parent is not set, because there is no null check here, unlike the
			// explicit interface version below.
			get {
				return Parent.Instance;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance {
			get {
				return (((GarmeLin.SELDAZO.Common.IK2BInstanceElement)(Parent))?.Instance);
			}
		}
		/// <summary>
		/// Goes through the public Instance, so it also throws when there is no parent.
		/// </summary>
		public TData GetInstance<TData>() where TData: class {
			return (TData)(Instance as IK2BInstance);
		}
		[System.ComponentModel.Browsable(false)]
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public IGarroTixInstanceElement Parent {
			get {
				return m_Parent;
			}
			internal set {
				this.m_Parent = value;
			}
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent {
			get {
				return Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent {
			get {
				return Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone() {
			return this.Clone();
		}

		internal string ElementName {
			get {
				return m_ElementName;
			}
		}
		
		//-------------------------------------------------------------------------
		//
		// Children
		//
		//-------------------------------------------------------------------------

		public Artech.Common.Collections.IBaseCollection<SimpleOrderElement> SimpleOrders {
			// Builds a new read-only snapshot on every access; adding to it does not reach
			// m_Items, and repeated reads in a loop allocate each time.
			get {
				// Create a subcollection of the "Children" PatternInstanceElementCollection, with the "simpleOrder" elements
				IBaseCollection<SimpleOrderElement> SubCollection = new BaseCollection<SimpleOrderElement>();
				foreach (IGarroTixInstanceElement elem in m_Items) {
				//  - Ensure the element is of the correct type ("simpleOrder"). Note that also elements of derived types are included.
					if (elem is SimpleOrderElement ) {
				//  - All the elements in the "Children" PatternInstanceElementCollection are already of the correct class,
				//    but may not represent elements of the correct type.
						SubCollection.Add((SimpleOrderElement )elem);
					}
				}

				return SubCollection.AsReadOnly();
			}
		}
		/// <summary>
		/// Snapshot of the "order" children in their order within m_Items; read-only and rebuilt on
		/// each access.
		/// </summary>
		public Artech.Common.Collections.IBaseCollection<OrderElement> Orders {
			get {
				// Create a subcollection of the "Children" PatternInstanceElementCollection, with the "order" elements
				IBaseCollection<OrderElement> SubCollection = new BaseCollection<OrderElement>();
				foreach (IGarroTixInstanceElement elem in m_Items) {
				//  - Ensure the element is of the correct type ("order"). Note that also elements of derived types are included.
					if (elem is OrderElement ) {
				//  - All the elements in the "Children" PatternInstanceElementCollection are already of the correct class,
				//    but may not represent elements of the correct type.
						SubCollection.Add((OrderElement )elem);
					}
				}

				return SubCollection.AsReadOnly();
			}
		}


		//
		// Collection methods
		//
		public Artech.Common.Collections.IBaseCollection<IGarroTixInstanceElement> Items {
			get {
				return m_Items;
			}
		}

		//
		// From IEnumerable<IGarroTixInstanceElement>
		//
		public System.Collections.Generic.IEnumerator<IGarroTixInstanceElement> GetEnumerator() {
			return m_Items.GetEnumerator();
		}

		//
		// From IEnumerable
		//
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
		}

		//
		// Add methods
		//
		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		///
		public void Add(IGarroTixInstanceElement item)
		{
			// Items_ItemAdded runs on this add, sets Parent, and throws for any type that is
			// neither SimpleOrderElement nor OrderElement.
			m_Items.Add(item);
		}

		
		public SimpleOrderElement AddSimpleOrder() {
			SimpleOrderElement elem = new SimpleOrderElement();
			m_Items.Add(elem);
			return elem;
		}

		public SimpleOrderElement AddSimpleOrder(Artech.Genexus.Common.Objects.Attribute attribute) {
			SimpleOrderElement elem = new SimpleOrderElement(attribute);
			m_Items.Add(elem);
			return elem;
		}
		/// <summary>
		/// Reference comparison; returns the first match, or whatever Find gives when there is no
		/// match.
		/// </summary>
		public SimpleOrderElement FindSimpleOrder(Artech.Genexus.Common.Objects.Attribute attribute) {
			return this.SimpleOrders.Find(delegate(SimpleOrderElement simpleOrderElement) { return simpleOrderElement.Attribute == attribute; });
		}
		/// <summary>
		/// Not subscribed anywhere in this class; Items_ItemAdded is the handler that sets Parent.
		/// </summary>
		private void SimpleOrders_ItemAdded(object sender, CollectionItemEventArgs<SimpleOrderElement> e)
		{
			e.Data.Parent = this;
		}
		
		public OrderElement AddOrder() {
			OrderElement elem = new OrderElement();
			m_Items.Add(elem);
			return elem;
		}

		public OrderElement AddOrder(string name) {
			OrderElement elem = new OrderElement(name);
			m_Items.Add(elem);
			return elem;
		}
		/// <summary>
		/// Exact, case-sensitive name match; when names repeat, only the first matching order is
		/// returned.
		/// </summary>
		public OrderElement FindOrder(string name) {
			return this.Orders.Find(delegate(OrderElement orderElement) { return orderElement.Name == name; });
		}
		private void Orders_ItemAdded(object sender, CollectionItemEventArgs<OrderElement> e)
		{
			e.Data.Parent = this;
		}
		
		//
		// Event handlers
		//
		/// <summary>
		/// Keeps the parent elements of the added children consistent.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e) {
		//  - Set the new children Parent property.
			if (e.Data is SimpleOrderElement) {
				((SimpleOrderElement)(e.Data)).Parent = this;
				return;
			}
			if (e.Data is OrderElement) {
				((OrderElement)(e.Data)).Parent = this;
				return;
			}
		//  - Throw an exception if the object is not of the expected type.
			throw new Artech.Packages.Patterns.PatternInstanceException(
				string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}

		/// <summary>
		/// Path of the stored element this was last loaded from or saved to; GetElement uses the
		/// same tree for lookups.
		/// </summary>
		public string InternalPath {
			get {
				return m_InternalPath;
			}
			internal set {
				m_InternalPath = value;
			}
		}

		//-------------------------------------------------------------------------
		//
		// Serialization methods
		//
		//-------------------------------------------------------------------------
		internal void LoadFrom(PatternInstanceElement element) {
		//  - Save the element internal path
			this.InternalPath = element.InternalPath;
		//  - Validate the "element" parameter
			if (element == null) {
				// Never reached for a null element: the InternalPath read above it fails first.
				throw new ArgumentNullException("element");
			}
			// Type is checked before Initialize, so a wrong element leaves the current children
			// untouched.
			if (element.Type != "Orders") {
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
								  this.GetType().FullName, "Orders"));
			}

		//  - Reset all the fields
			this.Initialize();
		//  - Save the element name
			m_ElementName = element.Name;
		//  - Load children
		//    * Iterate on the children (apply different logic according to the child element name)
			foreach (PatternInstanceElement child in element.Children) {
				//  * Save the child element name
				string ChildElementName = child.Name;
				//  * Apply different logic according to the child element name
				switch (ChildElementName) {
					// Child names other than "simpleOrder" and "order" are skipped without error.
					case "simpleOrder":
						SimpleOrderElement childSimpleOrder = new SimpleOrderElement();
						childSimpleOrder.LoadFrom(child);	
						// Add goes through m_Items, so the loaded child's Parent is set to this.
						this.Add(childSimpleOrder);
						break;
					case "order":
						OrderElement childOrder = new OrderElement();
						childOrder.LoadFrom(child);	
						this.Add(childOrder);
						break;
				}
			}
		}
		
		/// <summary>
		/// Rewrites the target from scratch: Initialize clears it, then one child node is written
		/// per item, in m_Items order.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element) {
		//  - Validate the "element" parameter
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			// Validation happens before element.Initialize, so a wrong target is not cleared.
			if (element.Type != "Orders") {
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
								  this.GetType().FullName, "Orders"));
			}
		//  - Reset the element
			element.Initialize();
		//  - Save children
		//    * Iterate on "Items" PatternInstanceElementCollection
			foreach (IGarroTixInstanceElement item in m_Items) {
				//  - Apply different logic according to the child element class
				if (item is SimpleOrderElement ) {
					PatternInstanceElement childElem = element.Children.AddNewElement("simpleOrder");
					((SimpleOrderElement )item).SaveTo(childElem);
					continue;
				}
				if (item is OrderElement ) {
					PatternInstanceElement childElem = element.Children.AddNewElement("order");
					((OrderElement )item).SaveTo(childElem);
					continue;
				}
			}

		//  - Save the last-saved internal path of the element
			this.InternalPath = element.InternalPath;
		//  - Signal the end of serialization
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Kept for symmetry with the leaf elements; this element has no scalar attributes to
		/// write.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) {
			if (!isAttDefault) {
				if (attValue != null) {
					element.Attributes.SilentSetPropertyValue(attName, attValue);
				}
			}
		}

		/// <summary>
		/// Deep copy of the children only; the clone has no Parent and no InternalPath, and its
		/// element name stays "&lt;Unknown&gt;".
		/// </summary>
		public OrdersElement Clone() {
			OrdersElement clone = new OrdersElement();

			foreach (IGarroTixInstanceElement element in this) {
				// Each child clone is re-parented to the new clone by the ItemAdded handler.
				clone.Add(element.Clone());
			}
			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone() {
			return this.Clone();
		}

		/// <summary>
		/// Consumes path in place: the first segment is removed before the call recurses, so the
		/// caller's list is changed.
		/// </summary>
		internal object GetElement(List<string> path) {
			if (path.Count == 0) {
				return this;
			}

			string elemName;
			int index;
			// Splits a segment such as "order[1]" into a name and an index; the index counts
			// within that child kind only, not within m_Items.
			GarroTixInstance.ParseChildPath(path[0], out elemName, out index);

			path.RemoveAt(0);

			switch (elemName) {
				case "simpleOrder":
					// An index out of range returns null rather than throwing; an unknown name
					// throws.
					if (this.SimpleOrders != null && index >= 0 && index < this.SimpleOrders.Count)
						return SimpleOrders[index].GetElement(path);
					break;

				case "order":
					if (this.Orders != null && index >= 0 && index < this.Orders.Count)
						return Orders[index].GetElement(path);
					break;

				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(
						string.Format("Child '{0}' not found in '{1}'.", elemName, this.GetType()));
			}
			return null;
		}

		public override string ToString() {
			return string.Format(CultureInfo.CurrentCulture, "{0}", "Orders");
		}

		/// <summary>
		/// Every child that implements IOrderOptionProvider, in list order.
		/// </summary>
		protected override IEnumerable<IOrderOptionProvider> GetOrderProviders()
		{
			return Items.OfType<IOrderOptionProvider>();
        }

        protected override CommonGridGenerationHelper GetGridHelper()
        {
			// Requires the parent to implement IGridElement; otherwise the null result of the cast
			// throws.
			return (Parent as IGridElement).GetGridGenerationHelper();
        }
    }
}
