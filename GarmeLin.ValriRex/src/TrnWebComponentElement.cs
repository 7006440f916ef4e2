/*
 * Represents a web component placed on a transaction form inside a pattern instance. It renders
 * itself as HTML or as abstract layout from its Name alone, and it reaches its owning instance
 * through its parent element. Name is paired with a flag that records whether Name still holds its
 * default. LoadFrom reads the name and the flag from a PatternInstanceElement of type
 * "TrnWebComponent". SaveTo writes the name back only when the flag is clear and the value is
 * non-null. Clone copies only Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.ValriRex
{
	public class TrnWebComponentElement : ILayoutGenerator, ITabularSectionComponent, IValriRexInstanceElement
	{
		/// <summary>
		/// Holds the name of the pattern element this object was loaded from, and stays
		/// "&lt;Unknown&gt;" until LoadFrom runs.
		/// </summary>
		protected string m_ElementName;
		string m_Name;
		/// <summary>
		/// Stays true until Name is assigned, or after loading an element whose "name" attribute is
		/// at its default; while it is true, SaveTo does not write the attribute.
		/// </summary>
		bool m_IsNameDefault;
		#region ILayoutGenerator Members

		public string ToHtml(ItemInForm itemInForm)
		{
			// Only Name shapes the output, because the second argument is always empty here.
			return WebForm.WebComponent(Name, string.Empty);
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			return WebLayoutHelper.WebComponent(Name, string.Empty);
		}

		public string GetResponsiveSizesDescription()
		{
			return "Web Component: " + Name;
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Create a new class.
		/// </summary>
		public TrnWebComponentElement()
		{
			Initialize();
		}

		/// <summary>
		/// LoadFrom also calls this before reading attributes, so every field starts from these
		/// defaults.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
		}
		#endregion
		#region IValriRexInstanceElement Members

		/// <summary>
		/// The instance is taken from the parent, since the element stores no instance of its own.
		/// </summary>
		public ValriRexInstance Instance { get { return Parent.Instance; } }
		/// <summary>
		/// The null-conditional makes this explicit version return null when no parent is attached.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }
		public TData GetInstance<TData>() where TData : class
		{
			// Casting through object compiles for any class TData, but it throws
			// InvalidCastException at run time unless the instance is a TData.
			return (TData)(object)Instance;
		}

		private IValriRexInstanceElement m_Parent;
		public IValriRexInstanceElement Parent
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

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Parent { get { return this.Parent; } }

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal string ElementName
		{
			get { return this.m_ElementName; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the (property "Name").
		/// </summary>
		public string Name
		{
			get
			{
				return this.m_Name;
			}
			set
			{
				// Any assignment, even of an empty string, clears the default flag, so SaveTo will
				// write the value.
				this.m_Name = value;
				this.m_IsNameDefault = false;
			}
		}

		private string m_InternalPath;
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

		#endregion

		#region Save/Load

		/// <summary>
		/// Loads the object from a PatternInstanceElement.
		/// </summary>
		/// <param name="element">The element.</param>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "TrnWebComponent")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TrnWebComponent"));
			this.Initialize();
			this.m_ElementName = element.Name;
			// Gets the properties.
			this.m_Name = element.Attributes.GetPropertyValue<string>("name");
			// This flag, not the value itself, decides whether a later SaveTo writes "name" back.
			this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
		}

		/// <summary>
		/// Saves the object to an element.
		/// </summary>
		/// <param name="element">The element.</param>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "TrnWebComponent")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TrnWebComponent"));
			// The element is reset first, so only the attributes written below carry non-default
			// values.
			element.Initialize();
			// This flag is set before the attribute writes and reset after them, so it is present
			// only while this object is being serialized.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Saves the Name property.
			SaveAttribute(element, "name", m_Name, this.m_IsNameDefault);
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// For example, a Name set to "WC1" is written, while a Name never assigned since
			// construction leaves the attribute at the default it got from element.Initialize.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}


		#endregion

		public TrnWebComponentElement Clone()
		{
			// Assigning through the Name setter marks the copy's name as non-default even when the
			// source's was default; Parent, InternalPath and ElementName are not copied.
			TrnWebComponentElement newObj = new TrnWebComponentElement();
			newObj.Name = this.Name;
			return newObj;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal object GetElement(List<string> path)
		{
			// This is a leaf element, so an empty path resolves to itself and any remaining
			// segment throws, naming that first segment.
			if (path.Count == 0)
				return this;
			string nextChild = path[0];
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", nextChild, this.GetType()));
		}

		/// <summary>
		/// Use to show an object text representation in a control.
		/// </summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", this.Name);
		}
	}
}
