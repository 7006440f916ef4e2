/*
 * Holds one ordering entry of a pattern instance: an attribute, a description and an ascending
 * flag, each paired with a flag telling whether the value is still the default. LoadFrom reads
 * these from a PatternInstanceElement of type "OrderAttribute", and SaveTo writes back only the
 * values that were set explicitly and are non-null, between setting and resetting a serializing
 * flag on that element. The attribute is kept as a KBObjectReference and resolved when first read,
 * through the Model of the instance reached via the parent OrderElement. The base-class getter
 * overrides hand these values to shared code.
 */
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
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix {
	[Artech.Packages.Patterns.Objects.PatternElementClass(typeof(OrderAttributeDescriptor))]
	public class OrderAttributeElement : GarmeLin.SELDAZO.Common.CommonElements.CommonOrderAttribute, IGarroTixInstanceElement { 
		protected string m_ElementName;
		/// <summary>
		/// Cache of the resolved attribute; it is filled lazily from m_AttributeReference, which is
		/// the value that actually gets persisted.
		/// </summary>
		private Attribute m_Attribute;
		private KBObjectReference m_AttributeReference;
		/// <summary>
		/// Each m_Is...Default flag stays true until its setter runs or LoadFrom reads the
		/// element's default state; SaveTo skips any field whose flag is still true.
		/// </summary>
		private bool m_IsAttributeDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private bool m_Ascending;
		private bool m_IsAscendingDefault;
		/// <summary>
		/// Assigned by the owning OrderElement through the internal setter; Instance, and so lazy
		/// attribute resolution, need it to be set.
		/// </summary>
		private OrderElement m_Parent;
		/// <summary>
		/// Copied from the PatternInstanceElement at the start of LoadFrom and near the end of
		/// SaveTo.
		/// </summary>
		private string m_InternalPath;
		
		//-------------------------------------------------------------------------
		//
		// Constructors
		//
		//-------------------------------------------------------------------------
			
		public OrderAttributeElement() {
			this.Initialize();
		}
		
		public OrderAttributeElement(Attribute attribute) {
			this.Initialize();
			// Goes through the property setter, so the reference is built and the attribute counts
			// as explicitly set.
			Attribute = attribute;
		}

		/// <summary>
		/// Resets every field except the parent and the internal path; LoadFrom calls it so that
		/// values from an earlier load do not survive.
		/// </summary>
		public void Initialize() {
			m_ElementName  = "<Unknown>";
			m_Attribute = null;
			m_AttributeReference = null;
			m_IsAttributeDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Ascending = true;
			m_IsAscendingDefault = true;
		}

		//-------------------------------------------------------------------------
		//
		// Public properties 
		//
		//-------------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public GarroTixInstance Instance {
			get {
				return ((IGarroTixInstanceElement)(Parent)).Instance;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance {
			get {
				// The null-conditional yields null when no parent is set, where the public
				// Instance dereferences the parent directly.
				return (((GarmeLin.SELDAZO.Common.IK2BInstanceElement)(Parent))?.Instance);
			}
		}
		public TData GetInstance<TData>() where TData: class {
			// The explicit cast to TData throws InvalidCastException when the instance is not of
			// that type; it yields null only when there is no instance.
			return (TData)(this.Instance as IK2BInstance);
		}
		[System.ComponentModel.Browsable(false)]
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public OrderElement Parent {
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
			// Returns the typed clone, which has no Parent until it is added to a parent.
			return this.Clone();
		}

		internal string ElementName {
			get {
				return m_ElementName;
			}
		}
		public Attribute Attribute {
			get {
				// Resolves only when nothing is cached and a reference exists, as happens right
				// after LoadFrom, which sets just the reference.
				if ((m_Attribute == null) && (m_AttributeReference != null)) {
					m_Attribute = (Attribute)m_AttributeReference.GetKBObject(this.Instance.Model);
				}
				return m_Attribute;
			}
			set {
				m_Attribute = value;
				// Keeps the reference in step with the object; assigning null clears both.
				m_AttributeReference = value != null ? new KBObjectReference(value) : null;
				// Even a null assignment counts as explicitly set, but SaveAttribute still skips
				// the null value.
				m_IsAttributeDefault = false;
			}
		}
		public string AttributeName {
			get {
				// Reads through the property, so this can trigger the lazy lookup in the model.
				return (Attribute != null) ? Attribute.Name : null;
			}
		}
		[Artech.Common.Properties.DisplayName("Description")]
		public string Description {
			get {
				return m_Description;
			}
			set {
				m_Description = value;
				// Any assignment, including the current value, marks the description as explicitly
				// set.
				m_IsDescriptionDefault = false;
			}
		}
		public bool Ascending {
			get {
				return m_Ascending;
			}
			set {
				m_Ascending = value;
				m_IsAscendingDefault = false;
			}
		}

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
				throw new ArgumentNullException("element");
			}
			// The element's Type must match exactly; a mismatch throws before any field is
			// touched.
			if (element.Type != "OrderAttribute") {
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
								  this.GetType().FullName, "OrderAttribute"));
			}

		//  - Reset all the fields
			this.Initialize();
		//  - Save the element name
			m_ElementName = element.Name;
		//  - Load the attribute's properties
			m_AttributeReference = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
			// The default flags come from the element's own default state, not from comparing the
			// loaded value.
			m_IsAttributeDefault = element.Attributes.IsPropertyDefault("attribute");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_Ascending = element.Attributes.GetPropertyValue<bool>("ascending");
			m_IsAscendingDefault = element.Attributes.IsPropertyDefault("ascending");
		}
		
		internal void SaveTo(PatternInstanceElement element) {
		//  - Validate the "element" parameter
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.Type != "OrderAttribute") {
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
								  this.GetType().FullName, "OrderAttribute"));
			}
		//  - Reset the element
			element.Initialize();
		//  - Signal the begining of serialization
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
		//  - Save the attribute's properties
			SaveAttribute(element, "attributeReference", m_AttributeReference, m_IsAttributeDefault);
			// Description and Ascending are saved only when explicitly set; for example, Ascending
			// = false set by code is boxed and written.
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "ascending", m_Ascending, m_IsAscendingDefault);
		//  - Save the last-saved internal path of the element
			this.InternalPath = element.InternalPath;
		//  - Signal the end of serialization
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a value only when it is explicitly set and non-null; an explicit empty
		/// description is still written because it is not null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) {
			if (!isAttDefault) {
				if (attValue != null) {
					element.Attributes.SilentSetPropertyValue(attName, attValue);
				}
			}
		}

		public OrderAttributeElement Clone() {
			// Copies through the setters, so every field of the clone counts as explicitly set;
			// reading Attribute may first resolve the reference, and Parent and InternalPath are
			// not copied.
			return new OrderAttributeElement() {
				Attribute = this.Attribute,
				Description = this.Description,
				Ascending = this.Ascending,
			};
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone() {
			return this.Clone();
		}

		/// <summary>
		/// Path navigation ends here: an empty path returns this element, and any remaining segment
		/// throws because this element has no children.
		/// </summary>
		internal object GetElement(List<string> path) {
			if (path.Count == 0) {
				return this;
			}

			string elemName = path[0];

			throw new Artech.Packages.Patterns.PatternInstanceException(
				string.Format("Child '{0}' not found in '{1}'.", elemName, this.GetType()));
		}

		public override string ToString() {
			// When AttributeName is null, string.Format renders it as an empty string.
			return string.Format(CultureInfo.CurrentCulture, "{0}", AttributeName);
		}

		public override bool GetAscending()
		{
			return this.Ascending;
		}

		public override Attribute GetAttribute()
		{
			return Attribute;
		}

		public override string GetAttributeName()
		{
			return this.AttributeName;
		}

		public override string GetDescription()
		{
			return this.Description;
		}

		public override bool GetVisible()
		{
			// Order attributes of this class are always reported as visible.
			return true;
		}
    }
}
