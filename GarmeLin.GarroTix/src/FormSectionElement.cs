/*
 * Keeps an ordered list of a form section's children, each a WebComponentElement or an
 * AttributesSectionElement, and converts it to and from a PatternInstanceElement of type
 * FormSection. Every addition goes through that list, whose ItemAdded handler sets the child's
 * Parent to this section and rejects any other type. The typed views WebComponents and
 * AttributesSections are rebuilt by filtering the list on each access. Loading, saving and cloning
 * keep list order, and path lookup indexes into the typed views, so an index counts only children
 * of that kind.
 */
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using System;
using System.Collections.Generic;

namespace GarmeLin.GarroTix
{
	public class FormSectionElement : CommonFormSection, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement
	{
		protected string m_ElementName;
		/// <summary>
		/// One mixed list, so web components and attributes sections keep their interleaved order.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;

		public FormSectionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Replaces the list with a new empty one and hooks Items_ItemAdded to it; without the
		/// hook, added children would get no Parent. LoadFrom relies on this to discard earlier
		/// children.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}

		/// <summary>
		/// Throws NullReferenceException while Parent is null; the explicit interface property
		/// below yields null instead.
		/// </summary>
		public GarroTixInstance Instance => Parent.Instance;

		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IGarroTixInstanceElement Parent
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

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName => m_ElementName;

		/// <summary>
		/// Builds a new read-only collection on every read, so the result is a snapshot: items
		/// added later do not appear in it, and each access filters the whole list again.
		/// </summary>
		public IBaseCollection<WebComponentElement> WebComponents
		{
			get
			{
				BaseCollection<WebComponentElement> baseCollection = new BaseCollection<WebComponentElement>();
				foreach (IGarroTixInstanceElement item in (IEnumerable<IGarroTixInstanceElement>)m_Items)
				{
					if (item is WebComponentElement webComponent)
					{
						baseCollection.Add(webComponent);
					}
				}
				return baseCollection.AsReadOnly();
			}
		}

		/// <summary>
		/// Same filtering as WebComponents, keeping only attributes sections in list order.
		/// </summary>
		public IBaseCollection<AttributesSectionElement> AttributesSections
		{
			get
			{
				BaseCollection<AttributesSectionElement> baseCollection = new BaseCollection<AttributesSectionElement>();
				foreach (IGarroTixInstanceElement item in (IEnumerable<IGarroTixInstanceElement>)m_Items)
				{
					if (item is AttributesSectionElement attributesSection)
					{
						baseCollection.Add(attributesSection);
					}
				}
				return baseCollection.AsReadOnly();
			}
		}

		/// <summary>
		/// Exposes the live list itself; adding through it still raises ItemAdded, which sets
		/// Parent or throws.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items => m_Items;

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
		}

		/// <summary>
		/// Goes straight to the list so the ItemAdded handler assigns Parent; an item of any other
		/// element type makes that handler throw PatternInstanceException.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}

		public WebComponentElement AddWebComponent()
		{
			WebComponentElement webComponentElement = new WebComponentElement();
			m_Items.Add(webComponentElement);
			return webComponentElement;
		}

		/// <summary>
		/// The name goes through the Name setter, so it counts as explicitly set and SaveTo writes
		/// it unless it is null.
		/// </summary>
		public WebComponentElement AddWebComponent(string name)
		{
			WebComponentElement webComponentElement = new WebComponentElement(name);
			m_Items.Add(webComponentElement);
			return webComponentElement;
		}

		/// <summary>
		/// Filters into a new snapshot and returns the first web component whose Name is ordinally
		/// equal to name.
		/// </summary>
		public WebComponentElement FindWebComponent(string name)
		{
			return WebComponents.Find((WebComponentElement webComponentElement) => webComponentElement.Name == name);
		}

		private void WebComponents_ItemAdded(object sender, CollectionItemEventArgs<WebComponentElement> e)
		{
			e.Data.Parent = this;
		}

		public AttributesSectionElement AddAttributesSection()
		{
			AttributesSectionElement attributesSectionElement = new AttributesSectionElement();
			m_Items.Add(attributesSectionElement);
			return attributesSectionElement;
		}

		private void AttributesSections_ItemAdded(object sender, CollectionItemEventArgs<AttributesSectionElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Adopts only the two child types that SaveTo and GetElement handle; an item of any other
		/// type throws instead of being kept without a parent.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is WebComponentElement)
			{
				((WebComponentElement)(object)e.Data).Parent = this;
			}
			else if (e.Data is AttributesSectionElement)
			{
				((AttributesSectionElement)(object)e.Data).Parent = this;
			}
			else
			{
				throw new PatternInstanceException($"An object of an unexpected type {e.Data.GetType()} was added as child of {GetType()}.");
			}
		}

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

		/// <summary>
		/// Children named webComponent or attributesSection are loaded and added in document order,
		/// and Add sets their Parent. Children with any other name are skipped without error.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "FormSection")
			{
				throw new PatternInstanceException($"Objects of class '{GetType().FullName}' can only be loaded from elements of type 'FormSection'");
			}
			// Drops any children from an earlier load before reading the new ones.
			Initialize();
			m_ElementName = element.Name;
			foreach (PatternInstanceElement child in element.Children)
			{
				string type = child.Name;
				switch (type)
				{
				case "webComponent":
					WebComponentElement webComponentElement = new WebComponentElement();
					webComponentElement.LoadFrom(child);
					Add(webComponentElement);
					break;
				case "attributesSection":
					AttributesSectionElement attributesSectionElement = new AttributesSectionElement();
					attributesSectionElement.LoadFrom(child);
					Add(attributesSectionElement);
					break;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "FormSection")
			{
				throw new PatternInstanceException($"Objects of class '{GetType().FullName}' can only be saved to elements of type 'FormSection'");
			}
			// Clears the target, then adds one child per item in list order, named after its kind,
			// so a later load reproduces the same interleaving.
			element.Initialize();
			foreach (IGarroTixInstanceElement item in (IEnumerable<IGarroTixInstanceElement>)m_Items)
			{
				if (item is WebComponentElement)
				{
					PatternInstanceElement patternInstanceElement = element.Children.AddNewElement("webComponent");
					((WebComponentElement)(object)item).SaveTo(patternInstanceElement);
				}
				else if (item is AttributesSectionElement)
				{
					PatternInstanceElement patternInstanceElement = element.Children.AddNewElement("attributesSection");
					((AttributesSectionElement)(object)item).SaveTo(patternInstanceElement);
				}
			}
			// Read after writing so the path reflects the element just saved to.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies every child through its own Clone, and Add re-parents each copy to the new
		/// section. The copy's element name, parent and internal path stay at their initial values.
		/// </summary>
		public FormSectionElement Clone()
		{
			FormSectionElement formSectionElement = new FormSectionElement();
			foreach (IGarroTixInstanceElement item in this)
			{
				formSectionElement.Add(item.Clone());
			}
			return formSectionElement;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Parses the first segment into a name and an index and removes it from the caller's list.
		/// The index counts within the typed view, so attributesSection with index 0 is the first
		/// attributes section even if web components come before it. An index out of range yields
		/// null, and an unknown name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			GarroTixInstance.ParseChildPath(path[0], out string name, out int index);
			path.RemoveAt(0);
			switch (name)
			{
			case "webComponent":
				// Each WebComponents read here builds a fresh filtered snapshot.
				if (WebComponents != null && index >= 0 && index < WebComponents.Count)
				{
					return ((IList<WebComponentElement>)WebComponents)[index].GetElement(path);
				}
				return null;
			case "attributesSection":
				if (AttributesSections != null && index >= 0 && index < AttributesSections.Count)
				{
					return ((IList<AttributesSectionElement>)AttributesSections)[index].GetElement(path);
				}
				return null;
			default:
				throw new PatternInstanceException($"Child '{name}' not found in '{GetType()}'.");
			}
		}

		public override string ToString()
		{
			return "FormSection";
		}

		/// <summary>
		/// Each call returns a new collection, converted to the common base type, from a fresh
		/// filtered view.
		/// </summary>
		public override IBaseCollection<CommonWebComponent> GetWebComponents()
		{
			return new BaseCollection<CommonWebComponent>(WebComponents.ConvertEnumerable<CommonWebComponent>());
		}

		public override IBaseCollection<CommonAttributesSection> GetAttributesSections()
		{
			return new BaseCollection<CommonAttributesSection>(AttributesSections.ConvertEnumerable<CommonAttributesSection>());
		}

		/// <summary>
		/// A new collection on each read, holding every item in list order.
		/// </summary>
		public override IBaseCollection<IK2BInstanceElement> IItems => new BaseCollection<IK2BInstanceElement>(Items.ConvertEnumerable<IK2BInstanceElement>());
	}
}
