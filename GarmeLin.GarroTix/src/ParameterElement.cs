/*
 * Holds one parameter entry of a pattern instance: a name and a KB object it is based on, each
 * paired with a flag telling whether the value is still the default. LoadFrom fills the fields
 * from a PatternInstanceElement of type "Parameter", and SaveTo writes back only explicitly set,
 * non-null values, with a serializing flag set on the element while it writes. BasedOn is
 * persisted as a KBObjectReference and resolved on first read through the Model of the instance
 * reached via the parent ParametersElement. The common-parameter overrides pass the name and
 * based-on object to shared code and forward the remaining queries to base members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using System.ComponentModel.Design;

using Artech.Common.Language;

using System.Xml.Serialization;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix {
	[Artech.Packages.Patterns.Objects.PatternElementClass(typeof(ParameterDescriptor))]
	public class ParameterElement : Jalnora.SELDAZO.Common.CommonParameter, IGarroTixInstanceElement { 
		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		/// <summary>
		/// Cache filled lazily from m_BasedOnReference; the reference, not this object, is what
		/// SaveTo persists.
		/// </summary>
		private KBObject m_BasedOn;
		private KBObjectReference m_BasedOnReference;
		/// <summary>
		/// Stays true until BasedOn is assigned or LoadFrom reads a non-default state; while true,
		/// SaveTo omits "basedOnReference".
		/// </summary>
		private bool m_IsBasedOnDefault;
		/// <summary>
		/// Set by the owning ParametersElement through the internal setter; Instance and BasedOn
		/// resolution need it.
		/// </summary>
		private ParametersElement m_Parent;
		private string m_InternalPath;
		
		//-------------------------------------------------------------------------
		//
		// Constructors
		//
		//-------------------------------------------------------------------------
			
		public ParameterElement() {
			this.Initialize();
		}
		
		public ParameterElement(string name) {
			this.Initialize();
			// Uses the setter, so the name counts as explicitly set and will be saved.
			Name = name;
		}

		/// <summary>
		/// Restores every field except the parent and the internal path; LoadFrom relies on this
		/// before reading.
		/// </summary>
		public void Initialize() {
			m_ElementName  = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_BasedOn = null;
			m_BasedOnReference = null;
			m_IsBasedOnDefault = true;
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
				// The null-conditional returns null when there is no parent, unlike the public
				// Instance.
				return (((GarmeLin.SELDAZO.Common.IK2BInstanceElement)(Parent))?.Instance);
			}
		}
		public TData GetInstance<TData>() where TData: class {
			// The explicit cast throws InvalidCastException when the instance is not a TData.
			return (TData)(this.Instance as IK2BInstance);
		}
		[System.ComponentModel.Browsable(false)]
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public ParametersElement Parent {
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
		[Artech.Common.Properties.DisplayName("Name")]
		public string Name {
			get {
				return m_Name;
			}
			set {
				m_Name = value;
				// Any assignment, even an empty string, marks the name as explicitly set; an empty
				// name is non-null, so SaveTo writes it.
				m_IsNameDefault = false;
			}
		}
		public KBObject BasedOn {
			get {
				// Looks the object up only when nothing is cached and a reference exists, for
				// example right after LoadFrom.
				if ((m_BasedOn == null) && (m_BasedOnReference != null)) {
					m_BasedOn = m_BasedOnReference.GetKBObject(this.Instance.Model);
				}
				return m_BasedOn;
			}
			set {
				m_BasedOn = value;
				// Assigning null clears both the object and its reference, yet still marks the
				// field explicitly set.
				m_BasedOnReference = value != null ? new KBObjectReference(value) : null;
				m_IsBasedOnDefault = false;
			}
		}
		public string BasedOnName {
			get {
				// Reads through BasedOn, so this may trigger the model lookup.
				return (BasedOn != null) ? BasedOn.Name : null;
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
			// An element of any other Type is rejected before the fields are reset.
			if (element.Type != "Parameter") {
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
								  this.GetType().FullName, "Parameter"));
			}

		//  - Reset all the fields
			this.Initialize();
		//  - Save the element name
			m_ElementName = element.Name;
		//  - Load the attribute's properties
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			// The default flags mirror the element's stored default state, independently of the
			// loaded values.
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
			m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");
		}
		
		/// <summary>
		/// Resets the target element, sets the serializing flag, writes the two fields, records the
		/// internal path, then resets the flag.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element) {
		//  - Validate the "element" parameter
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Parameter") {
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
								  this.GetType().FullName, "Parameter"));
			}
		//  - Reset the element
			element.Initialize();
		//  - Signal the begining of serialization
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
		//  - Save the attribute's properties
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "basedOnReference", m_BasedOnReference, m_IsBasedOnDefault);
		//  - Save the last-saved internal path of the element
			this.InternalPath = element.InternalPath;
		//  - Signal the end of serialization
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// A value is written only when it is explicitly set and non-null; a null BasedOn reference
		/// is skipped even if assigned.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) {
			if (!isAttDefault) {
				if (attValue != null) {
					element.Attributes.SilentSetPropertyValue(attName, attValue);
				}
			}
		}

		public ParameterElement Clone() {
			// Copying through the setters marks both fields explicitly set in the clone; reading
			// BasedOn may resolve the reference, and Parent and InternalPath are not copied.
			return new ParameterElement() {
				Name = this.Name,
				BasedOn = this.BasedOn,
			};
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone() {
			return this.Clone();
		}

		/// <summary>
		/// An empty path returns this parameter; any further segment throws because a parameter has
		/// no children.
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
			// A null name is rendered as an empty string.
			return string.Format(CultureInfo.CurrentCulture, "{0}", Name);
		}

		public override string GetName()
		{
			return Name;
		}

		public override Artech.Architecture.Common.Objects.KBObject GetBasedOn()
		{
			return BasedOn;
		}

		public override bool GetIsAttribute()
		{
			// Forwards to the base class's IsAttribute; this class adds no logic of its own.
			return base.IsAttribute;
		}

		public override string GetParameterCondition()
		{
			// Delegates to the base GetParameterCondition1 without changing its result.
			return base.GetParameterCondition1();
		}

		public override string GetParameterVariable()
		{
			// Returns the base ParameterVariable unchanged.
			return base.ParameterVariable;
		}
    }
}
