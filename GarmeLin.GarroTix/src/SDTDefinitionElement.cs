using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using System.Globalization;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Design-time definition of a structured data type variable: a name, the SDT object and a
	/// collection flag. The SDT is kept both as an object and as a KBObjectReference, so it can be
	/// saved without holding the object.
	/// </summary>
	public class SDTDefinitionElement : CommonSDTDefinition, IGarroTixInstanceElement
	{
		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		private SDT m_SDT;
		private KBObjectReference m_SDTReference;
		private bool m_IsSDTDefault;
		private bool m_IsCollection;
		private bool m_IsIsCollectionDefault;
		private VariablesDefinitionElement m_Parent;
		private string m_InternalPath;

	#region Construct/Destroy
		/// <summary>
		/// Initializes a new instance of the <see cref="SDTDefinitionElement"/> class.
		/// </summary>
        public SDTDefinitionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SDTDefinitionElement"/> class.
		/// </summary>
		public SDTDefinitionElement(string name)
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

			m_SDT = null;
			m_SDTReference = null;
			m_IsSDTDefault = true;

			// Each "is default" flag decides whether SaveTo writes the paired field. True means
			// the field is skipped.
			m_IsCollection = false;
			m_IsIsCollectionDefault = true;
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
                // Needs Parent to be set. A detached element throws here, and so does the lazy SDT
                // lookup.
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
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		/// <summary>
		/// Gets or sets the SDT.
		/// </summary>
		/// <value>The SDT.</value>
		public SDT SDT
		{
			get
			{
				// Resolved lazily from the reference, using the owning instance's model. If the
				// object is not an SDT, the result stays null and the lookup is tried again on the
				// next read.
				if (m_SDT == null && m_SDTReference != null)
				{
					m_SDT = m_SDTReference.GetKBObject(Instance.Model) as SDT;
				}
				return m_SDT;
			}
			set
			{
				m_SDT = value;
				// Only the reference is written by SaveTo, so it must follow every assignment.
				// Assigning null marks the attribute as set but leaves nothing to write.
				m_SDTReference = value != null ? new KBObjectReference(value) : null;
				m_IsSDTDefault = false;
			}
		}
        /// <summary>
        /// Gets the name of the SDT.
        /// </summary>
        /// <value>The name of the SDT.</value>
        public string SDTName
        {
            get
            {
                // Reading SDT here may trigger the model lookup.
                if (SDT==null)
                {
                    return null;
                }
                else
                {
                    return SDT.Name;
                }
            }
        }

		/// <summary>
		/// Gets or sets the is collection flag.
		/// </summary>
		/// <value>The is collection flag.</value>
		public bool IsCollection
		{
			get {return this.m_IsCollection;}
			set
			{
				// Assigning false still counts as set, so false is then written explicitly.
				m_IsCollection = value;
				m_IsIsCollectionDefault = false;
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

		if (element.Type != "SDTDefinition")
		{
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "SDTDefinition"));
		}

		// Resets every field before reading, so attributes missing from the XML come back as
		// defaults.
		Initialize();
		m_ElementName = element.Name;

		m_Name = element.Attributes.GetPropertyValue<string>("name");
		m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

		// Only the reference is loaded. The SDT object is resolved later, when the property is
		// first read.
		m_SDTReference = element.Attributes.GetPropertyValue<KBObjectReference>("SDTReference");
		m_IsSDTDefault = element.Attributes.IsPropertyDefault("SDT");

		m_IsCollection = element.Attributes.GetPropertyValue<bool>("isCollection");
		m_IsIsCollectionDefault = element.Attributes.IsPropertyDefault("isCollection");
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
			
			if (element.Type != "SDTDefinition")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "SDTDefinition"));
			}

			// The target element is cleared first, so only the attributes written below end up in
			// it.
			element.Initialize();
			// This flag is raised for the duration of the writes and reset at the end. If a
			// SaveAttribute call throws, the reset below does not run.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

		SaveAttribute(element, "name", m_Name, m_IsNameDefault);
		SaveAttribute(element, "SDTReference", m_SDTReference, m_IsSDTDefault);
		SaveAttribute(element, "isCollection", m_IsCollection, m_IsIsCollectionDefault);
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
		public SDTDefinitionElement Clone()
		{
			// The setters mark every attribute on the copy as set. Parent and InternalPath are not
			// copied.
			SDTDefinitionElement elementCopy = new SDTDefinitionElement();
			elementCopy.Name = Name;
			// Reading SDT resolves the reference first, which needs the source to have a parent.
			elementCopy.SDT = SDT;
			elementCopy.IsCollection = IsCollection;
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



		public override SDT GetSDT()
		{
			return this.SDT;
		}





		public override string GetSDTName()
		{
			return this.SDTName;
		}



		public override bool GetIsCollection()
		{
			return this.IsCollection;
		}


		#endregion

	}
}
