#region

using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using StandardActivityTypeProperty = GarmeLin.GarroTix.PropertiesDefinition.Action.StandardActivityTypeProperty;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix.Editor;
using LanviRa.Utils;

#endregion

namespace GarmeLin.GarroTix
{
	public partial class BusinessAnalysisViewElement : IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Each Is...Default flag records whether its value came from a default; SaveTo writes a
		/// value only when its flag is false.
		/// </summary>
		private bool m_IsObjectNameDefault;

		/// <summary>
		/// Gets the <see cref="GarroTixInstance"/> in which this element resides.
		/// </summary>
		public GarroTixInstance Instance
		{
			// Throws NullReferenceException when the element has no parent; the explicit interface
			// version below returns null instead.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
		}
		/// <summary>
		/// The double cast compiles for any class; asking for a type the instance is not throws
		/// InvalidCastException at run time.
		/// </summary>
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
		private Artech.Common.Collections.BaseCollection<QueryObjectElement> m_QueryObjects;
		private IGarroTixInstanceElement m_Parent;

		/// <summary>
		/// Gets or sets the <see cref="Object"/> attribute.
		/// </summary>
		public String ObjectName
		{
			get { return m_ObjectName; }
			// Any assignment, even of an unchanged value, marks the name as explicitly set so it
			// gets saved.
			set { m_ObjectName = value; m_IsObjectNameDefault = false; }
		}
		private String m_ObjectName;

		/// <summary>
		/// Gets or sets the <see cref="UpdatePolicy"/> attribute.
		/// </summary>
		public String UpdatePolicy
		{
			get { return m_UpdatePolicy; }
			set { m_UpdatePolicy = value; m_IsUpdatePolicyDefault = false; }
		}
		private String m_UpdatePolicy;
		private bool m_IsUpdatePolicyDefault;

		public static class UpdatePolicyValue
		{
			public const String ParametersAndConditions = "ParametersAndConditions";
			public const String DoNotUpdate = "DoNotUpdate";
		}

		/// <summary>
		/// Gets or sets the <see cref="ResponsiveSizes"/> attribute.
		/// </summary>
		public K2BESResponsiveSizes ResponsiveSizes
		{
			get { return m_ResponsiveSizes; }
			set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
		}
		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;

		/// <summary>
		/// Gets the <see cref="QueryObject"/> child collection.
		/// </summary>
		public IBaseCollection<QueryObjectElement> QueryObjects { get { return m_QueryObjects; } }

		//Constructors ==========================================

		/// <summary>
		/// Initializes a new instance of <see cref="BusinessAnalysisViewElement"/>.
		/// </summary>
		public BusinessAnalysisViewElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="BusinessAnalysisViewElement"/>.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_ObjectName = "";
			m_IsObjectNameDefault = true;

			// Matches UpdatePolicyValue.ParametersAndConditions; the default and the constant must
			// stay the same text.
			m_UpdatePolicy = "ParametersAndConditions";
			m_IsUpdatePolicyDefault = true;

			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;

			m_QueryObjects = new Artech.Common.Collections.BaseCollection<QueryObjectElement>();
			// Every query object added, through AddQueryObject, loading or cloning, gets this
			// element as parent through this handler.
			m_QueryObjects.ItemAdded += QueryObjects_ItemAdded;
		}

		/// <summary>
		/// Adds a new element to the collection <see cref="QueryObjects"/>.
		/// </summary>
		/// <returns>The newly created element.</returns>
		public QueryObjectElement AddQueryObject()
		{
			QueryObjectElement child = new QueryObjectElement();
			m_QueryObjects.Add(child);
			return child;
		}

		private void QueryObjects_ItemAdded(Object sender, Artech.Common.Collections.CollectionItemEventArgs<QueryObjectElement> e)
		{
			e.Data.Parent = this;
		}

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
			else if (element.Type != "BusinessAnalysisView")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
					this.GetType().FullName, "BusinessAnalysisView"));
			}

			// Initialize clears existing query objects before loading, so loading twice does not
			// duplicate children.
			Initialize();
			m_ElementName = element.Name;

			m_ObjectName = element.Attributes.GetPropertyValue<String>("objectName");
			m_IsObjectNameDefault = element.Attributes.IsPropertyDefault("objectName");
			m_UpdatePolicy = element.Attributes.GetPropertyValue<String>("UpdatePolicy");
			m_IsUpdatePolicyDefault = element.Attributes.IsPropertyDefault("UpdatePolicy");
			// Attribute names are case sensitive and must match those written in SaveTo, or a
			// saved value is lost on reload.
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");

			foreach (PatternInstanceElement childElement in element.Children)
			{
				// Children with any other name are ignored silently.
				if (childElement.Name == "queryObject")
				{
					QueryObjectElement currentQueryObjectElement = new QueryObjectElement();

					currentQueryObjectElement.LoadFrom(childElement);

					this.QueryObjects.Add(currentQueryObjectElement);
				}
			}
			// Runs after the children are loaded, so the hook sees a fully populated element.
			OnLoadedFrom(element);
		}
		// partial method for user code
		partial void OnLoadedFrom(PatternInstanceElement element);
		#region SetProperties related code

		partial void OnLoadedFrom(PatternInstanceElement element)
		{
			// Attributes
			_hasSecurity = SecurityProperty.Instance.GetValue(element.Attributes);
			_entityName = EntitySecurityNamePatternProperty.Instance.GetValue(element.Attributes);
			_transactionName = TransactionNameProperty.Instance.GetValue(element.Attributes);
			_userActivity = ActivityNameProperty.Instance.GetValue(element.Attributes);

			_standardActivityType = (StandardActivityType)StandardActivityTypeProperty.Instance.GetValue(element.Attributes);
		}

		#endregion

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
			else if (element.Type != "BusinessAnalysisView")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					this.GetType().FullName, "BusinessAnalysisView"));
			}

			// Clearing the target first means attributes and children left from an earlier save
			// never remain.
			element.Initialize();

			// The serializing flag is set before writing and reset at the end so the property
			// writes are known to come from serialization.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "objectName", m_ObjectName, m_IsObjectNameDefault);
			SaveAttribute(element, "UpdatePolicy", m_UpdatePolicy, m_IsUpdatePolicyDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);

			if (m_QueryObjects != null)
			{
				foreach (QueryObjectElement currQueryObjectElement in this.QueryObjects)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("queryObject");
					currQueryObjectElement.SaveTo(childElement);
				}
			}

			//keep just serialized data
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Values still at their default, or null, are left unwritten so the attribute keeps
		/// reporting as default on reload.
		/// </summary>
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
		/// <returns>A new <see cref="BusinessAnalysisViewElement"/>, which is a copy of this object.</returns>
		public BusinessAnalysisViewElement Clone()
		{
			// Setting the properties through their setters marks each one as non default in the
			// clone, even when it was default in the source.
			BusinessAnalysisViewElement clone = new BusinessAnalysisViewElement();

			clone.ObjectName = this.ObjectName;
			clone.UpdatePolicy = this.UpdatePolicy;
			// The responsive sizes object is assigned, not copied, so the clone shares it with the
			// source.
			clone.ResponsiveSizes = this.ResponsiveSizes;
			foreach (QueryObjectElement currQueryObject in this.QueryObjects)
			{
				clone.QueryObjects.Add(currQueryObject.Clone());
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
			// The first path segment is consumed here; the remaining list is handed to the child,
			// so the caller's list is changed.
			GarroTixInstance.ParseChildPath(path[0], out childName, out idx);
			path.RemoveAt(0);

			if (childName == "queryObject")
			{
				// An index out of range gives null, while an unknown child name throws.
				if (this.QueryObjects != null && idx >= 0 && idx < this.QueryObjects.Count)
				{
					return this.QueryObjects[idx].GetElement(path);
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

			return "Business Analysis View";

		}
	}
}
