using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;

using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Design-time reference to a data selector, with an optional arguments child. Unlike the
	/// variable definitions, its parent is any entity-services element, not only a variables
	/// definition.
	/// </summary>
	public class DataSelectorElement : IGarroTixInstanceElement
	{
		protected string m_ElementName;
		private DataSelector m_DataSelectorObject;
		private KBObjectReference m_DataSelectorObjectReference;
		private bool m_IsDataSelectorObjectDefault;
		private ArgumentsElement m_Arguments;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;

	#region Construct/Destroy
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSelectorElement"/> class.
		/// </summary>
        public DataSelectorElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// ElementName keeps this placeholder until LoadFrom copies the XML element's name over
			// it.
			m_ElementName = "<Unknown>"; // Must be set by owner...
			m_DataSelectorObject = null;
			m_DataSelectorObjectReference = null;
			m_IsDataSelectorObjectDefault = true;

			// A null Arguments means there is no child. SaveTo then writes no "arguments" element,
			// and GetElement returns null for that section.
			m_Arguments = null;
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
                // selector lookup.
                return Parent.Instance;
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
		public IGarroTixInstanceElement Parent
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
		/// Gets or sets the DataSelectorObject.
		/// </summary>
		/// <value>The DataSelectorObject.</value>
		public DataSelector DataSelectorObject
		{
			get
			{
				if (m_DataSelectorObject == null && m_DataSelectorObjectReference != null)
				{
					// Resolved lazily from the reference, using the owning instance's model. If
					// the object is not a DataSelector, the result stays null and the lookup is
					// tried again on the next read.
					m_DataSelectorObject = m_DataSelectorObjectReference.GetKBObject(Instance.Model) as DataSelector;
				}
				return m_DataSelectorObject;
			}
			set
			{
				m_DataSelectorObject = value;
				// Only the reference is written by SaveTo, so it must follow every assignment.
				m_DataSelectorObjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsDataSelectorObjectDefault = false;
			}
		}
        /// <summary>
        /// Gets the name of the DataSelectorObject.
        /// </summary>
        /// <value>The name of the DataSelectorObject.</value>
        public string DataSelectorObjectName
        {
            get
            {
                if (DataSelectorObject==null)
                {
                    return null;
                }
                else
                {
                    return DataSelectorObject.Name;
                }
            }
        }

		/// <summary>
		/// Gets or sets the arguments.
		/// </summary>
		/// <value>The arguments.</value>
		public ArgumentsElement Arguments
		{
			get
			{
				return m_Arguments;
			}
			set
			{
				m_Arguments = value;
				// Attaching sets this element as the arguments' parent, so the arguments can reach
				// Instance. Replacing or clearing the arguments does not detach the previous
				// object.
				if(m_Arguments != null)
				{
					m_Arguments.Parent = this;
				}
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

        if (element.Type != "DataSelector")
        {
            throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "DataSelector"));
        }

        // Clears Arguments as well, so a reload without an "arguments" child leaves none.
        Initialize();
        m_ElementName = element.Name;

		m_DataSelectorObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("dataSelectorObjectReference");
		m_IsDataSelectorObjectDefault = element.Attributes.IsPropertyDefault("dataSelectorObject");

        // Every child named "arguments" is loaded. If there are several, the last one wins, and
        // other children are ignored.
        foreach (PatternInstanceElement childElement in element.Children)
        {
             if(childElement.Name == "arguments")
            {
                ArgumentsElement arguments = new ArgumentsElement();
                // The child is loaded before it is attached, so it has no parent while LoadFrom
                // runs.
                arguments.LoadFrom(childElement);
                this.Arguments = arguments;
            }
        }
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
        
        if (element.Type != "DataSelector")
        {
            throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "DataSelector"));
        }

		// The target is cleared first, so any old "arguments" child is removed before a new one is
		// added.
		element.Initialize();
        // This flag is raised for the duration of the writes and reset at the end. If a write
        // throws, the reset below does not run.
        element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

		SaveAttribute(element, "dataSelectorObjectReference", m_DataSelectorObjectReference, m_IsDataSelectorObjectDefault);
		if(this.Arguments != null)
		{
			PatternInstanceElement argumentsElement = element.Children.AddNewElement("arguments");
			this.Arguments.SaveTo(argumentsElement);
		}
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
    public DataSelectorElement Clone()
    {
        DataSelectorElement elementCopy = new DataSelectorElement();
		// Reading DataSelectorObject resolves the reference, which needs the source to have a
		// parent. The setter then marks the copy's selector as set.
		elementCopy.DataSelectorObject = this.DataSelectorObject;
		if(this.Arguments != null)
		{
			// The arguments are cloned rather than shared, and the Arguments setter makes the copy
			// their parent.
			elementCopy.Arguments = this.Arguments.Clone();
		}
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
    internal object GetElement(List<string> path)
    {
        if (path.Count == 0)
        {
            return this;
        }
		string nextSection;
		int index;
		// Only the section name is used. The parsed index is ignored, because this element has at
		// most one "arguments" child.
		GarroTixInstance.ParseChildPath(path[0], out nextSection, out index);
		// The path list is changed in place. Callers passing their own list will see its first
		// entry removed.
		path.RemoveAt(0);
		if(nextSection == "arguments")
		{
			if (this.Arguments != null)
			{
				return this.Arguments.GetElement(path);
			}
			else
			{
				// A missing arguments child returns null instead of throwing, unlike an unknown
				// section name.
				return null;
			}
		}
		else
		{
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", nextSection, this.GetType()));
		}
    }

	/// <summary>
	/// Gets the string representation of this element.
	/// </summary>
		public override string ToString()
		{
			// Always returns this fixed text, whatever selector is set.
			return "DataSelector";
}

	#endregion
	}
}
