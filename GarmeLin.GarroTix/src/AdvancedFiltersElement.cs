/*
 * Holds an advanced-filters setup: a title, an empty-state text and an ordered list of filter
 * attributes. It moves that setup to and from a PatternInstanceElement of type "AdvancedFilters".
 * LoadFrom resets the object through Initialize, then rebuilds it from the element's attributes
 * and its "filterAttribute" children. SaveTo writes the setup back and skips values still marked
 * as default. Each filter attribute added to the collection gets this object as its Parent through
 * the ItemAdded handler, and Instance is reached through this object's own Parent.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
	using Artech.Common.Diagnostics;
	using System.Linq;
	using GarmeLin.SELDAZO.Common;
	using Artech.Common.Helpers;
	using GarmeLin.SELDAZO.Common.CommonElements;
	using Artech.Genexus.Common.Objects;
	using Artech.Common.Helpers.Strings;
	using Artech.Genexus.Common;
	using GarmeLin.SELDAZO.Common.Item;

	public class AdvancedFiltersElement : CommonAdvancedFilters, IGarroTixInstanceElement
	{
		protected string m_ElementName;
		private string m_Title;
		/// <summary>
		/// Each default flag records whether its value is still the default; the public setters
		/// clear it, and SaveTo writes only values whose flag is false.
		/// </summary>
		private bool m_IsTitleDefault;
		private string m_EmptyStateText;
		private bool m_IsEmptyStateTextDefault;

		private BaseCollection<FilterAttributeElement> m_FilterAttributes;

		private FilterElement m_Parent;

		private string m_InternalPath;
		public AdvancedFiltersElement() : base()
		{
			Initialize();
		}

		/// <summary>
		/// Resets all state and creates a fresh collection with ItemAdded hooked up. LoadFrom calls
		/// it again, so any reference kept to the old FilterAttributes collection stops reflecting
		/// this object.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Title = "";
			m_IsTitleDefault = true;
			m_EmptyStateText = "";
			m_IsEmptyStateTextDefault = true;
			m_FilterAttributes = new BaseCollection<FilterAttributeElement>();
			m_FilterAttributes.ItemAdded += new EventHandler<CollectionItemEventArgs<FilterAttributeElement>>(FilterAttributes_ItemAdded);
		}

		public GarroTixInstance Instance
		{
			// The cast goes through Parent, so Parent must be set before this is read.
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// The null-conditional makes this return null when Parent is null, instead of failing.
			get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
		}

		public TData GetInstance<TData>()
			where TData : class
		{
			// The double cast through object throws InvalidCastException at run time when TData is
			// not compatible with the instance's type.
			return (TData)(object)this.Instance;
		}

		public FilterElement Parent
		{
			get { return this.m_Parent; }
			internal set { this.m_Parent = value; }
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

		internal string ElementName
		{
			get { return this.m_ElementName; }
		}

		public string Title
		{
			get { return this.m_Title; }
			set
			{
				this.m_Title = value;
				this.m_IsTitleDefault = false;
			}
		}

		public string EmptyStateText
		{
			get { return this.m_EmptyStateText; }
			set
			{
				this.m_EmptyStateText = value;
				this.m_IsEmptyStateTextDefault = false;
			}
		}

		public IBaseCollection<FilterAttributeElement> FilterAttributes
		{
			get { return this.m_FilterAttributes; }
		}

		public FilterAttributeElement AddFilterAttribute()
		{
			FilterAttributeElement element = new FilterAttributeElement();
			// Adding through the collection raises ItemAdded, which sets the new element's Parent
			// to this object.
			this.m_FilterAttributes.Add(element);
			return element;
		}

		public FilterAttributeElement AddFilterAttribute(string name)
		{
			FilterAttributeElement element = new FilterAttributeElement(name);
			this.m_FilterAttributes.Add(element);
			return element;
		}

		public FilterAttributeElement FindFilterAttribute(string name)
		{
			return this.FilterAttributes.Find(filterAttributeElement => {
				// The == comparison is ordinal and case-sensitive, so "Name" and "name" do not
				// match.
				return filterAttributeElement.Name == name;
			});
		}

		private void FilterAttributes_ItemAdded(object sender, CollectionItemEventArgs<FilterAttributeElement> e)
		{
			e.Data.Parent = this;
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
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "AdvancedFilters")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "AdvancedFilters"));
			}
			this.Initialize();
			m_ElementName = element.Name;
			// Values and their default flags are read separately, so a value that was default when
			// loaded is not written out by a later SaveTo.
			m_Title = element.Attributes.GetPropertyValue<string>("title");
			m_IsTitleDefault = element.Attributes.IsPropertyDefault("title");
			m_EmptyStateText = element.Attributes.GetPropertyValue<string>("emptyStateText");
			m_IsEmptyStateTextDefault = element.Attributes.IsPropertyDefault("emptyStateText");
			foreach (PatternInstanceElement element_Child in element.Children)
			{
				// Children with any other name are skipped without error.
				if (element_Child.Name == "filterAttribute")
				{
					FilterAttributeElement filterAttribute = new FilterAttributeElement();
					filterAttribute.LoadFrom(element_Child);
					this.FilterAttributes.Add(filterAttribute);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "AdvancedFilters")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "AdvancedFilters"));
			}
			element.Initialize();
			// The flag stays set while attributes and children are written and is reset only as
			// the last step.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			this.SaveAttribute(element, "title", m_Title, m_IsTitleDefault);
			this.SaveAttribute(element, "emptyStateText", m_EmptyStateText, m_IsEmptyStateTextDefault);
			if (m_FilterAttributes != null)
			{
				foreach (FilterAttributeElement filterAttribute in this.FilterAttributes)
				{
					PatternInstanceElement element_FilterAttributes = element.Children.AddNewElement("filterAttribute");
					filterAttribute.SaveTo(element_FilterAttributes);
				}
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// For example, a title "Filters" with m_IsTitleDefault false is written, while a title
			// still at its default, or a null value, leaves the property unset on the element.
			if (!isAttDefault &&
				attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		public AdvancedFiltersElement Clone()
		{
			// The copy goes through the public setters, so the clone's title and empty-state text
			// count as non-default. Parent and InternalPath are not copied, and each cloned filter
			// attribute gets the clone as its Parent through ItemAdded.
			AdvancedFiltersElement aux = new AdvancedFiltersElement();
			aux.Title = this.Title;
			aux.EmptyStateText = this.EmptyStateText;
			foreach (FilterAttributeElement filterAttribute in this.FilterAttributes)
			{
				aux.FilterAttributes.Add(filterAttribute.Clone());
			}
			return aux;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Consumes the path in place: RemoveAt(0) shortens the caller's list at each level. An
		/// index outside the collection yields null, and any child name other than
		/// "filterAttribute" throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			else
			{
				string childName;
				int childIdx;
				GarroTixInstance.ParseChildPath(path[0], out childName, out childIdx);
				path.RemoveAt(0);
				if (childName == "filterAttribute")
				{
					return (FilterAttributes != null && childIdx >= 0 && childIdx < FilterAttributes.Count) ? FilterAttributes[childIdx].GetElement(path) : null;
				}

				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}

		public override string ToString()
		{
			return "Advanced Filters";
		}

		protected override string GetTitle()
		{
			return this.Title;
		}

		protected override string GetEmptyStateText()
		{
			return this.EmptyStateText;
		}

		public override IList<IElementRelativePositionItem> GetIItems()
		{
			// Keeps only the items that implement IElementRelativePositionItem and preserves their
			// order.
			return new List<IElementRelativePositionItem>(this.IItems.Where(i => i is IElementRelativePositionItem).Cast<IElementRelativePositionItem>());
		}

		public IBaseCollection<IK2BInstanceElement> IItems
		{
			get
			{
				// Builds a new collection on each call, so adding to or removing from the result
				// leaves FilterAttributes unchanged.
				return new BaseCollection<IK2BInstanceElement>(this.FilterAttributes.ConvertEnumerable<IK2BInstanceElement>());
			}
		}
	}
}
