#region

using System;
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

#endregion

namespace GarmeLin.GarroTix
{
	public partial class CalendarViewElement : CommonCalendarViewNode, IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Gets the <see cref="GarroTixInstance"/> in which this element resides.
		/// </summary>
		public GarroTixInstance Instance
		{
			// Throws NullReferenceException when no parent is set.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
		}
		public TData GetInstance<TData>() where TData : class
						=> (TData)(object)Instance;

		/// <summary>
		/// Gets the Parent Pattern Instance Element of this Element, if any.
		/// Returns null if this element is the root element of the <see cref="GarroTixInstance"/> pattern.
		/// </summary>
		public IGarroTixInstanceElement Parent {
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent { get { return this.Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return this.Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return this.Clone(); }

		internal String ElementName { get { return m_ElementName; } }

		protected String m_ElementName;
		private String m_Dummy;
		private bool m_IsDummyDefault;
		private Artech.Common.Collections.BaseCollection<CalendarElement> m_Calendars;
		private IGarroTixInstanceElement m_Parent;

		/// <summary>
		/// Gets or sets the <see cref="Dummy"/> attribute.
		/// </summary>
		public String Dummy
		{
			get { return m_Dummy; }
			set { m_Dummy = value; m_IsDummyDefault = false; }
		}

		/// <summary>
		/// Gets the <see cref="Calendar"/> child collection.
		/// </summary>
		public IBaseCollection<CalendarElement> Calendars { get { return m_Calendars; } }

		//Constructors ==========================================

		/// <summary>
		/// Initializes a new instance of <see cref="CalendarViewElement"/>.
		/// </summary>
		public CalendarViewElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CalendarViewElement"/>.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Dummy = "";
			m_IsDummyDefault = true;

			m_Calendars = new Artech.Common.Collections.BaseCollection<CalendarElement>();
			// Every calendar added, through AddCalendar, loading or cloning, gets this view as
			// parent through this handler.
			m_Calendars.ItemAdded += Calendars_ItemAdded;
		}

		/// <summary>
		/// Adds a new element to the collection <see cref="Calendars"/>.
		/// </summary>
		/// <returns>The newly created element.</returns>
		public CalendarElement AddCalendar()
		{
			CalendarElement child = new CalendarElement();
			m_Calendars.Add(child);
			return child;
		}

		private void Calendars_ItemAdded(Object sender, Artech.Common.Collections.CollectionItemEventArgs<CalendarElement> e)
		{
			e.Data.Parent = this;
		}
		public override System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.Common.Helpers.Calendar.ICalendarNode> GetCalendars() => Calendars;

		/// <summary>
		/// These casts assume the parent grid implements each interface; a parent that does not
		/// throws InvalidCastException.
		/// </summary>
		public override Jalnora.SELDAZO.Common.ICollectionView GetCollectionView() => (Jalnora.SELDAZO.Common.ICollectionView) Parent;

		public override Jalnora.SELDAZO.Common.IFilterContext GetFilterContext() => (Jalnora.SELDAZO.Common.IFilterContext) Parent;

		/// <summary>
		/// The parent is cast to IGridElement first and then to the component and transaction
		/// interfaces, so both must be implemented.
		/// </summary>
		public override GarmeLin.SELDAZO.Common.CommonElements.CommonActions GetRelatedActions() =>
			((IGridElement)Parent).Actions;

		public override Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction() => ((IGridElement)Parent).RelatedTransaction;

		// Serialization ==========================================

		/// <summary>
		/// Gets or sets the path to this element within the instance's internal element tree.
		/// </summary>
		public String InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }
		private String m_InternalPath;

		/// <summary>
		/// Loads this object from the specified <see cref="PatternInstanceElement"/>.
		/// </summary>
		/// <param name="element"><see cref="PatternInstanceElement"/> containing the data to load.</param>
		internal void LoadFrom(PatternInstanceElement element)
		{
			//store internal path where this object came from
			this.InternalPath = element.InternalPath;

			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			else if (element.Type != "CalendarView")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
					this.GetType().FullName, "CalendarView"));
			}

			// Initialize replaces the calendar collection, so calendars from an earlier load are
			// dropped.
			Initialize();
			m_ElementName = element.Name;

			m_Dummy = element.Attributes.GetPropertyValue<String>("dummy");
			m_IsDummyDefault = element.Attributes.IsPropertyDefault("dummy");

			foreach (PatternInstanceElement childElement in element.Children)
			{
				// Children named other than "calendar" are skipped.
				if (childElement.Name == "calendar")
				{
					CalendarElement currentCalendarElement = new CalendarElement();

					currentCalendarElement.LoadFrom(childElement);

					this.Calendars.Add(currentCalendarElement);
				}
			}
			OnLoadedFrom(element);
		}
		// partial method for user code
		partial void OnLoadedFrom(PatternInstanceElement element);

		partial void OnLoadedFrom(PatternInstanceElement element)
		{
			// Runs after the calendars are loaded, so base logic that walks GetCalendars sees all
			// of them.
			base.OnLoadedFromPatternInstanceElement(element);
		}

		/// <summary>
		/// Saves this object to the specified <see cref="PatternInstanceElement"/>.
		/// </summary>
		/// <param name="element"><see cref="PatternInstanceElement"/> that will receive the data saved.</param>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			else if (element.Type != "CalendarView")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					this.GetType().FullName, "CalendarView"));
			}

			element.Initialize();

			// The flag stays set while children are saved and is reset only after all of them are
			// written.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// "dummy" is written only when set explicitly and not null.
			SaveAttribute(element, "dummy", m_Dummy, m_IsDummyDefault);

			if (m_Calendars != null)
			{
				foreach (CalendarElement currCalendarElement in this.Calendars)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("calendar");
					currCalendarElement.SaveTo(childElement);
				}
			}

			//keep just serialized data
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, String attName, Object attValue, Boolean isAttDefault)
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
		/// Clones this object into a new instance.
		/// </summary>
		/// <returns>A new <see cref="CalendarViewElement"/>, which is a copy of this object.</returns>
		public CalendarViewElement Clone()
		{
			CalendarViewElement clone = new CalendarViewElement();

			// The setter marks Dummy as explicitly set in the clone even when the source used the
			// default.
			clone.Dummy = this.Dummy;
			foreach (CalendarElement currCalendar in this.Calendars)
			{
				clone.Calendars.Add(currCalendar.Clone());
			}

			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Gets an element specified by its path within the pattern instance hierarchy.
		/// </summary>
		/// <param name="path">A list of strings identifying the path to the element within the pattern instance hierarchy.
		/// The list is in root to leaf order. The path for a subtree appended to an existing part of the pattern instance hierarchy">.</param>
		/// <returns>An element if the path is valid, null otherwise.</returns>
		internal Object GetElement(List<String> path)
		{
			//if no path, return this Element
			if (path.Count == 0)
			{
				return this;
			}

			String childName;
			Int32 idx;
			// The first path segment is consumed here and the rest goes to the calendar, so the
			// caller's list is changed.
			GarroTixInstance.ParseChildPath(path[0], out childName, out idx);
			path.RemoveAt(0);

			if (childName == "calendar")
			{
				// An out-of-range index gives null, while an unknown child name throws.
				if (this.Calendars != null && idx >= 0 && idx < this.Calendars.Count)
				{
					return this.Calendars[idx].GetElement(path);
				}
				else
				{
					return null;
				}
			}
			else
			{
				throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> object that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> object that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{

			return ElementName;

		}
	}
}
