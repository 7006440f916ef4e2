using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using System.Globalization;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Design-time definition of a variable: a name, the KB object it is based on, and the values
	/// applied at start, at refresh and at load. Base-class properties are loaded through
	/// OnLoadedFrom.
	/// </summary>
	public class VariableDefinitionElement : CommonVariableDefinition, IGarroTixInstanceElement
	{
		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		private KBObject m_BasedOn;
		private KBObjectReference m_BasedOnReference;
		private bool m_IsBasedOnDefault;
		private string m_OnStartValue;
		private bool m_IsOnStartValueDefault;
		private string m_OnRefreshValue;
		private bool m_IsOnRefreshValueDefault;
		private string m_OnLoadValue;
		private bool m_IsOnLoadValueDefault;
		private VariablesDefinitionElement m_Parent;
		private string m_InternalPath;

	#region Construct/Destroy
		/// <summary>
		/// Initializes a new instance of the <see cref="VariableDefinitionElement"/> class.
		/// </summary>
        public VariableDefinitionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VariableDefinitionElement"/> class.
		/// </summary>
		public VariableDefinitionElement(string name)
		{
			Initialize();
			Name = name;
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// ElementName keeps this placeholder until LoadFrom copies the XML element's name over
			// it.
			m_ElementName = "<Unknown>"; // Must be set by owner...
			m_Name = "";
			m_IsNameDefault = true;

			m_BasedOn = null;
			m_BasedOnReference = null;
			m_IsBasedOnDefault = true;

            // These start as empty strings and are marked default, so an untouched element writes
            // none of them.
            m_OnStartValue = "";
            m_IsOnStartValueDefault = true;

            m_OnRefreshValue = "";
            m_IsOnRefreshValueDefault = true;

            m_OnLoadValue = "";
            m_IsOnLoadValueDefault = true;
		}

	#endregion

        #region IGarroTixInstanceElement Members

        /// <summary>
        /// Gets the K2B entity services instance
        /// </summary>
        public GarroTixInstance Instance
        {
            get
            {
                // Needs Parent to be set. A detached element throws here, and so does the lazy
                // BasedOn lookup.
                return ((IGarroTixInstanceElement)Parent).Instance;
            }
        }
        IK2BInstance IK2BInstanceElement.Instance
        {
            get
            {
                // Unlike the public Instance, this interface path returns null for an element with
                // no parent.
                return ((IK2BInstanceElement)Parent)?.Instance;
            }
        }

        /// <summary>
        /// Gets the instance for the specific type.
        /// </summary>
        /// <typeparam name="TData">Type of the instance.</typeparam>
        /// <returns></returns>
        public TData GetInstance<TData>() where TData : class
        {
            // Casting through object allows any reference type. An incompatible TData throws
            // InvalidCastException.
            return (TData)(object)Instance;
        }

        #region Tree Members
		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>The parent.</value>
		public VariablesDefinitionElement Parent
		{
			get {return m_Parent;}
			internal set {m_Parent = value;}
		}

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

		#endregion
        #endregion

	#region Properties
		/// <summary>
		/// Gets the element's name (a.k.a. type).
		/// </summary>
		internal string ElementName
		{
			get {return m_ElementName;}
		}


		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get {return this.m_Name;}
			set
			{
				// Any assignment clears the default flag, so SaveTo will write the value.
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		/// <summary>
		/// Gets or sets the BasedOn attribute.
		/// </summary>
		/// <value>The BasedOn attribute.</value>
		public KBObject BasedOn
		{
			get
			{
				// Resolved lazily from the stored reference, using the owning instance's model.
				// The result is not cast, so any KB object type is accepted. A null lookup result
				// is retried on the next read.
				if (m_BasedOn == null && m_BasedOnReference != null)
				{
					m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
				}
				return m_BasedOn;
			}
			set
			{
				m_BasedOn = value;
				// The reference is kept in step with the object, because only the reference is
				// written by SaveTo. Assigning null marks the attribute as set but leaves nothing
				// to write.
				m_BasedOnReference = value != null ? new KBObjectReference(value) : null;
				m_IsBasedOnDefault = false;
			}
		}
        /// <summary>
        /// Gets the name of the BasedOn object.
        /// </summary>
        /// <value>The name of the BasedOn object.</value>
        public string BasedOnName
        {
            get
            {
                // Reading BasedOn here may trigger the model lookup.
                if (BasedOn==null)
                {
                    return null;
                }
                else
                {
                    return BasedOn.Name;
                }
            }
        }

        /// <summary>
        /// Gets or sets the OnStartValue attribute.
        /// </summary>
        /// <value>The OnStartValue attribute.</value>
        public string OnStartValue
        {
            get { return this.m_OnStartValue; }
            set
            {
                // An empty string assigned here counts as set and is written, unlike the initial
                // empty value.
                m_OnStartValue = value;
                m_IsOnStartValueDefault = false;
            }
        }
        /// <summary>
        /// Gets or sets the OnRefreshValue attribute.
        /// </summary>
        /// <value>The OnRefreshValue attribute.</value>
        public string OnRefreshValue
        {
            get { return this.m_OnRefreshValue; }
            set
            {
                // Any assignment, including an empty string, clears the default flag.
                m_OnRefreshValue = value;
                m_IsOnRefreshValueDefault = false;
            }
        }
        /// <summary>
        /// Gets or sets the OnLoadValue attribute.
        /// </summary>
        /// <value>The OnLoadValue attribute.</value>
        public string OnLoadValue
        {
            get { return this.m_OnLoadValue; }
            set
            {
                // Any assignment, including an empty string, clears the default flag.
                m_OnLoadValue = value;
                m_IsOnLoadValueDefault = false;
            }
        }
		/// <summary>
		/// Gets the internal path to this element.
		/// </summary>
		/// <value>The internal path.</value>
		public string InternalPath
		{
			get {return m_InternalPath;}
			internal set {m_InternalPath = value;}
		}
	#endregion
	#region Methods
		/// <summary>
		/// Loads the object's information from a PatternInstanceElement xml element and all its children.
		/// </summary>
	internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
	{
		InternalPath = element.InternalPath;
		if (element == null)
		{
			throw new ArgumentNullException("element");
		}

		if (element.Type != "VariableDefinition")
		{
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "VariableDefinition"));
		}

		// Resets every field before reading, so attributes missing from the XML come back as
		// defaults.
		Initialize();
		m_ElementName = element.Name;

		m_Name = element.Attributes.GetPropertyValue<string>("name");
		m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

		// Only the reference is loaded. The BasedOn object is resolved later, when the property is
		// first read.
		m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
		m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");

        m_OnStartValue = element.Attributes.GetPropertyValue<string>("onStartValue");
        m_IsOnStartValueDefault = element.Attributes.IsPropertyDefault("onStartValue");

        m_OnRefreshValue = element.Attributes.GetPropertyValue<string>("onRefreshValue");
        m_IsOnRefreshValueDefault = element.Attributes.IsPropertyDefault("onRefreshValue");

        m_OnLoadValue = element.Attributes.GetPropertyValue<string>("onLoadValue");
        m_IsOnLoadValueDefault = element.Attributes.IsPropertyDefault("onLoadValue");
		// Runs last, after this class's own fields are read, and hands the same element to the
		// base class.
		OnLoadedFrom(element);
	}

	private void OnLoadedFrom(PatternInstanceElement element)
	{
		base.LoadPropertiesFromElement(element);
	}


	/// <summary>
	/// Saves the object's information to a PatternInstanceElement xml element and all its children.
	/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if (element.Type != "VariableDefinition")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "VariableDefinition"));
			}

			// The target element is cleared first, so only the attributes written below end up in
			// it.
			element.Initialize();
			// This flag is raised for the duration of the writes and reset at the end. If a
			// SaveAttribute call throws, the reset below does not run.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

		// SaveTo writes only this class's own attributes. Base-class properties read by
		// LoadPropertiesFromElement are not written here.
		SaveAttribute(element, "name", m_Name, m_IsNameDefault);
		SaveAttribute(element, "basedOnReference", m_BasedOnReference, m_IsBasedOnDefault);
		SaveAttribute(element, "onStartValue", m_OnStartValue, m_IsOnStartValueDefault);
		SaveAttribute(element, "onRefreshValue", m_OnRefreshValue, m_IsOnRefreshValueDefault);
		SaveAttribute(element, "onLoadValue", m_OnLoadValue, m_IsOnLoadValueDefault);
		InternalPath = element.InternalPath;
		element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
	}

	/// <summary>
	/// Saves an attribute.
	/// </summary>
	private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
	{
		// Both conditions must hold: an explicitly set attribute whose value is null is not
		// written at all.
		if (!isAttDefault	&&	attValue != null)
		{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
	}

		/// <summary>
		/// Copies this instance.
		/// </summary>
		/// <returns></returns>
		public VariableDefinitionElement Clone()
		{
			// The copy gets only the five attributes below, each set through its setter, so all of
			// them count as set. Parent, InternalPath and base-class state are not copied.
			VariableDefinitionElement elementCopy = new VariableDefinitionElement();
			elementCopy.Name = Name;
			// Reading BasedOn resolves the reference first, which needs the source to have a
			// parent.
			elementCopy.BasedOn = BasedOn;
			elementCopy.OnStartValue = OnStartValue;
			elementCopy.OnRefreshValue = OnRefreshValue;
			elementCopy.OnLoadValue = OnLoadValue;
			return elementCopy;
		}

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }


	/// <summary>
	/// Gets the child or this element, represented by a path.
	/// </summary>
	/// <param name="path"> The path.</param>
	/// <exception cref="PatternInstanceException">Child not found in element.</exception>
	internal object GetElement(System.Collections.Generic.List<string> path)
	{
		// Leaf element: an empty path addresses this element, and any further section throws.
		if (path.Count == 0)
		{
			return this;
		}
		string nextSection = path[0];
		throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", nextSection, this.GetType()));
	}

	/// <summary>
	/// Gets the string representation of this element.
	/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}", Name);
		}



		#endregion

		#region ICommon methods
		public override string GetName()
		{
			return this.Name;
		}



		public override Artech.Architecture.Common.Objects.KBObject GetBasedOn()
		{
			return this.BasedOn;
		}
		public override string GetBasedOnName()
		{
			return this.BasedOnName;
		}



		public override string GetOnStartValue()
		{
			return this.OnStartValue;
		}


		public override string GetOnRefreshValue()
		{
			return this.OnRefreshValue;
		}


		public override string GetOnLoadValue()
		{
			return this.OnLoadValue;
		}



        #endregion

        #region Template members

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool GetVisible()
        {
            // Variables defined by this element always report themselves as not visible.
            return false;
        }

        #endregion
    }
}
