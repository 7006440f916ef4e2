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
	public partial class CalendarElement : CommonCalendarNode, IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Gets the <see cref="GarroTixInstance"/> in which this element resides.
		/// </summary>
		public GarroTixInstance Instance
		{
			// Throws NullReferenceException when the element has not been added to a calendar view
			// yet.
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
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
		public CalendarViewElement Parent {
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent { get { return this.Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return this.Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return this.Clone(); }

		internal String ElementName { get { return m_ElementName; } }

		protected String m_ElementName;
		private CalendarViewElement m_Parent;

		//Constructors ==========================================

		/// <summary>
		/// Initializes a new instance of <see cref="CalendarElement"/>.
		/// </summary>
		public CalendarElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CalendarElement"/>.
		/// </summary>
		public void Initialize()
		{
			// Only the name is reset; all other calendar state belongs to the base node and is
			// loaded by OnLoadedFromPatternInstanceElement.
			m_ElementName = "<Unknown>";
		}

		/// <summary>
		/// The base calendar node reaches its view through the parent, so it must be attached to a
		/// CalendarViewElement before use.
		/// </summary>
		public override Jalnora.SELDAZO.Common.Helpers.Calendar.ICalendarViewNode GetCalendarView() => Parent;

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
			else if (element.Type != "Calendar")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
					this.GetType().FullName, "Calendar"));
			}

			// Initialize runs before the name is set so a reload starts from the same state as a
			// new element.
			Initialize();
			m_ElementName = element.Name;

			OnLoadedFrom(element);
		}
		// partial method for user code
		partial void OnLoadedFrom(PatternInstanceElement element);

		partial void OnLoadedFrom(PatternInstanceElement element)
		{
			// The base class reads the calendar settings from the element's attributes here.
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
			else if (element.Type != "Calendar")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					this.GetType().FullName, "Calendar"));
			}

			// Clearing the element leaves it with no attributes or children; this element writes
			// none of its own.
			element.Initialize();

			//keep just serialized data
			this.InternalPath = element.InternalPath;
			// The reset pairs with the flag set by the parent view's SaveTo on its own element.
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
		/// <returns>A new <see cref="CalendarElement"/>, which is a copy of this object.</returns>
		public CalendarElement Clone()
		{
			// The clone is a fresh element with no name or parent; it gets its parent when added
			// to a view's Calendars collection.
			CalendarElement clone = new CalendarElement();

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

			// A calendar has no children, so any non-empty path throws, naming the raw first
			// segment.
			String childName = path[0];

			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> object that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> object that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{

			// Shows "<Unknown>" until the element is loaded from a named element.
			return ElementName;

		}
	}
}
