/*
 * Holds the fixed-data part of a pattern instance tree: one attributes section that it loads from
 * and saves to a PatternInstanceElement of type "FixedData", clones, and resolves path lookups
 * into. The element reaches its instance and parameter helper through Parent, so Parent must be
 * set before Instance, GetInstance or FixedDataParameters are read. LoadFrom calls Initialize
 * before reading children, so a reload replaces the section instead of merging into it. Setting
 * Attributes re-points the section's Parent at this element, which keeps upward navigation from
 * the section working.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common.Objects;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Common.Language;
using Artech.Packages.Patterns.WorkWithDevices;
using GarmeLin.GarroTix;
using Parameters = GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters;

namespace GarmeLin.GarroTix
{
	#region FixedDataElement

	public class FixedDataElement : CommonFixedData, IGarroTixInstanceElement
	{
		#region Identity properties

		/// <summary>
		/// Name of the source element. It stays "&lt;Unknown&gt;" until LoadFrom copies
		/// element.Name, and Clone does not carry it over.
		/// </summary>
		protected string m_ElementName;

		#endregion

		#region Element Attributes properties

		/// <summary>
		/// Never null after construction: Initialize creates an empty section, and the Attributes
		/// setter rejects null.
		/// </summary>
		private AttributesInFormSectionElement m_Attributes;

		#endregion
		
		public FixedDataElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets the element to a fresh state. LoadFrom calls it so that nothing from an earlier
		/// load survives. The new section gets its Parent here so it can reach the instance.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Attributes = new AttributesInFormSectionElement();
			m_Attributes.Parent = this;
		}

		#region Instance

		public GarroTixInstance Instance
		{
			get
			{
				// Reads through Parent directly, so this throws NullReferenceException while
				// Parent is unset. The explicit interface version below returns null instead.
				return this.Parent.Instance;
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
			// The cast goes through object so the generic conversion compiles. A TData that the
			// instance is not throws InvalidCastException rather than returning null.
			return (TData)(object)this.Instance;
		}

		private IGarroTixInstanceElement m_Parent;

		public IGarroTixInstanceElement Parent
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

		#region Element Attribute properties
		
		public AttributesInFormSectionElement Attributes
		{
			get { return m_Attributes; }
			set
			{
				if(value == null)
					throw new ArgumentNullException("value");

				m_Attributes = value;
				// Re-parenting here means an assigned section, such as the clone made in Clone,
				// points at this element and not at its former owner.
				m_Attributes.Parent = this;
			}
		}
		#endregion

		#region InternalPath

		/// <summary>
		/// Path of this element in the instance tree, refreshed from the PatternInstanceElement on
		/// every load and save.
		/// </summary>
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

			if(element.Type != "FixedData")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "FixedData"));

			Initialize();
			m_ElementName = element.Name;

			// Only children named "attributes" are read, and any other child is ignored. If
			// several are present, each replaces the last, so the final one wins.
			foreach(PatternInstanceElement child in element.Children)
			{
				#region Section attributes

				if(child.Name == "attributes")
				{
					AttributesInFormSectionElement loaded = new AttributesInFormSectionElement();
					loaded.LoadFrom(child);
					this.Attributes = loaded;
				}

				#endregion Section attributes 
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
				throw new ArgumentNullException("element");

			if(element.Type != "FixedData")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "FixedData"));

			element.Initialize();

			#region Section attributes
			if(m_Attributes != null)
			{
				// The existing "attributes" child is fetched by name rather than added, unlike the
				// collection children in OrderElement.
				PatternInstanceElement child = element.Children["attributes"];
				m_Attributes.SaveTo(child);
			}
			#endregion Section attributes 
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if(!isAttDefault && (attValue != null))
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		public FixedDataElement Clone()
		{
			// Only the attributes section is cloned. ElementName, Parent and InternalPath keep
			// their defaults, so the copy stays detached until a parent assigns it.
			return new FixedDataElement {
				Attributes = this.Attributes.Clone()
			};
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Consumes the first path segment by removing it from the caller's list, then hands the
		/// rest to the attributes section. An empty path means this element itself. The parsed
		/// index is not used here, and an unknown child name throws PatternInstanceException.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int index;
			GarroTixInstance.ParseChildPath(path[0], out childName, out index);
			path.RemoveAt(0);

			if(childName == "attributes")
			{
				if(this.Attributes != null)
					return this.Attributes.GetElement(path);

				return null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		public override string ToString()
		{
			return "Fixed Data";
		}

		#region Parameter Methods

		public override CommonAttributesInFormSection GetAttributes()
		{
			return Attributes;
		}

		public Parameters FixedDataParameters()
		{
			// Parent must implement IGetParmArgHelper. Otherwise the as-cast yields null and the
			// property access throws NullReferenceException.
			return (Parameters)(this.Parent as IGetParmArgHelper).ParametersHelper;
		}
		#endregion
	}
	#endregion
}
