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
	/// Design-time definition of a business component variable: a name, a transaction and a
	/// collection flag. The transaction is kept both as a resolved object and as a
	/// KBObjectReference, so it survives save and load without holding the object.
	/// </summary>
	public class BusinessComponentDefinitionElement : CommonBusinessComponentDefinition, IGarroTixInstanceElement
	{
		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		private Transaction m_Transaction;
		private KBObjectReference m_TransactionReference;
		private bool m_IsTransactionDefault;
		private bool m_IsCollection;
		private bool m_IsIsCollectionDefault;
		private VariablesDefinitionElement m_Parent;
		private string m_InternalPath;

	#region Construct/Destroy
		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessComponentDefinitionElement"/> class.
		/// </summary>
        public BusinessComponentDefinitionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessComponentDefinitionElement"/> class.
		/// </summary>
		public BusinessComponentDefinitionElement(string name)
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
			// Each attribute has an "is default" flag. SaveTo writes only attributes whose flag is
			// false, so a field left at its initial value is not written to the XML.
			m_IsNameDefault = true;

			m_Transaction = null;
			m_TransactionReference = null;
			m_IsTransactionDefault = true;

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
                // Needs Parent to be set. A detached element throws here, and so does anything
                // that reaches the model through Instance.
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
            // Casting through object allows any reference type. A TData that
            // GarroTixInstance cannot be cast to throws InvalidCastException.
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
			// Setting the name, even to the same value or to an empty string, clears the default
			// flag, so SaveTo will write it.
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		/// <summary>
		/// Gets or sets the transaction.
		/// </summary>
		/// <value>The transaction.</value>
		public Transaction Transaction
		{
			get
			{
				// Resolved lazily from the stored reference on first read, using the owning
				// instance's model. This read needs Parent to be set. If the referenced object is
				// not a Transaction, the result stays null and the lookup is tried again on the
				// next read.
				if (m_Transaction == null && m_TransactionReference != null)
				{
					m_Transaction = m_TransactionReference.GetKBObject(Instance.Model) as Transaction;
				}
				return m_Transaction;
			}
			set
			{
				m_Transaction = value;
				// The reference is kept in step with the object, because only the reference is
				// written by SaveTo. Assigning null clears both but still marks the attribute as
				// set, and SaveAttribute skips null values.
				m_TransactionReference = value != null ? new KBObjectReference(value) : null;
				m_IsTransactionDefault = false;
			}
		}
        /// <summary>
        /// Gets the name of the transaction.
        /// </summary>
        /// <value>The name of the transaction.</value>
        public string TransactionName
        {
            get
            {
                // Reading Transaction here may trigger the model lookup.
                if (Transaction==null)
                {
                    return null;
                }
                else
                {
                    return Transaction.Name;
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
			// Assigning false still counts as set, so false is then written explicitly rather than
			// left as the default.
			set
			{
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

		if (element.Type != "BusinessComponentDefinition")
		{
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "BusinessComponentDefinition"));
		}

		// Resets every field before reading, so attributes missing from the XML come back as
		// defaults and nothing from an earlier load remains.
		Initialize();
		m_ElementName = element.Name;

		m_Name = element.Attributes.GetPropertyValue<string>("name");
		m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

		// Only the reference is loaded. The Transaction object is resolved later, when the
		// property is first read.
		m_TransactionReference = element.Attributes.GetPropertyValue<KBObjectReference>("transactionReference");
		m_IsTransactionDefault = element.Attributes.IsPropertyDefault("transactionReference");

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
			
			if (element.Type != "BusinessComponentDefinition")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "BusinessComponentDefinition"));
			}

			// The target element is cleared first, so only the attributes written below end up in
			// it.
			element.Initialize();
			// This flag is raised for the duration of the writes and reset at the end. If a
			// SaveAttribute call throws, the reset below does not run.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

		SaveAttribute(element, "name", m_Name, m_IsNameDefault);
		SaveAttribute(element, "transactionReference", m_TransactionReference, m_IsTransactionDefault);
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
		public BusinessComponentDefinitionElement Clone()
		{
			// Copies go through the public setters, so every attribute on the copy counts as set,
			// even where the source was default. Parent and InternalPath are not copied, and the
			// copy needs a parent before Instance can be used.
			BusinessComponentDefinitionElement elementCopy = new BusinessComponentDefinitionElement();
			elementCopy.Name = Name;
			// Reading Transaction resolves the reference first, so the source must have a parent
			// if it has not been resolved yet.
			elementCopy.Transaction = Transaction;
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
		// Leaf element: an empty path addresses this element, and any further section is an error.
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



		public override Transaction GetTransaction()
		{
			return this.Transaction;
		}





		public override string GetTransactionName()
		{
			return this.TransactionName;
		}



		public override bool GetIsCollection()
		{
			return this.IsCollection;
		}


		#endregion

	}
}
