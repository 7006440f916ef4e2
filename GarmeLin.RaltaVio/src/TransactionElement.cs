/*
 * Holds one "Transaction" element of a RaltaVio pattern instance: a transaction reference, three
 * after-action strings and a collection of prompt children. LoadFrom fills the fields from a
 * PatternInstanceElement, and SaveTo writes them back. Each value has a default flag, and SaveTo
 * writes a value only when its flag is false. The transaction object itself is resolved lazily
 * from its reference through the parent instance's model, so Parent must be set before Transaction
 * is read on an element that holds only a reference. Prompts added to the collection get this
 * element as their Parent through the ItemAdded handler.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using System.Collections.Generic;
using System.Globalization;

namespace GarmeLin.RaltaVio
{
	public class TransactionElement : IRaltaVioInstanceElement, IK2BInstanceElement
	{
        #region Public static fields
        /// <summary>
        /// Of these option sets, only AfterInsert and AfterUpdate offer EntityManager; AfterDelete
        /// has just None and ReturnToCaller.
        /// </summary>
        public static class AfterDeleteValue
        {
            public const string None = "None";
            public const string ReturnToCaller = "Return to Caller";
        }
		public static class AfterInsertValue
        {
            public const string None = "None";
            public const string ReturnToCaller = "Return to Caller";
            public const string EntityManager = "EntityManager";
        }
		public static class AfterUpdateValue
        {
            public const string None = "None";
            public const string ReturnToCaller = "Return to Caller";
			public const string EntityManager = "EntityManager";
        }
		#endregion

		#region Constructors

		public TransactionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every value to its default state and replaces the prompt collection. The
		/// "&lt;default&gt;" strings go together with default flags set to true, so SaveTo skips
		/// them. The ItemAdded handler must be attached to each new collection, or added prompts
		/// would not get their Parent set.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";										
			m_Transaction = null;
			m_TransactionReference = null;
			m_IsTransactionDefault = true;
			m_AfterInsert = "<default>";
			m_IsAfterInsertDefault = true;
			m_AfterUpdate = "<default>";
			m_IsAfterUpdateDefault = true;
			m_AfterDelete = "<default>";
			m_IsAfterDeleteDefault = true;
			m_Prompts = new BaseCollection<PromptElement>();
			m_Prompts.ItemAdded += Prompts_ItemAdded;
		}

		/// <summary>
		/// Requires Parent to be set and to implement IRaltaVioInstanceElement, otherwise this
		/// throws.
		/// </summary>
		public RaltaVioInstance Instance { get { return ((IRaltaVioInstanceElement)Parent).Instance; } }
        /// <summary>
        /// Unlike the public Instance, this returns null when Parent is null instead of throwing.
        /// </summary>
        IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance;  } }

        public TData GetInstance<TData>() where TData : class
        {
            // Casting through object lets any TData compile. It throws InvalidCastException at run
            // time when the instance is not a TData.
            return (TData)(object)Instance;
        }

        public RaltaVioInstance Parent {
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent { get { return Parent; } }
        IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }

        IK2BInstanceElement IK2BInstanceElement.Clone() { return Clone(); }


        #endregion

		#region Public Properties		
		internal string ElementName
		{
			get { return m_ElementName; }
		}
		public Artech.Genexus.Common.Objects.Transaction Transaction
		{
			get
			{
				// The transaction is resolved from the reference only on first access and then
				// cached. After LoadFrom only the reference is set, so this is the path that needs
				// Instance.Model.
				if (m_Transaction == null)
				{
					if (m_TransactionReference != null)
						m_Transaction = (Artech.Genexus.Common.Objects.Transaction)m_TransactionReference.GetKBObject(Instance.Model);
				}
				return m_Transaction;
			}
			set
			{
				m_Transaction = value;
				// The reference is kept in step with the object so that SaveTo, which writes only
				// the reference, persists the new value. Setting null clears both.
				m_TransactionReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsTransactionDefault = false;
			}
		}

		public string TransactionName
		{
			get
			{
				// Reading Transaction here can trigger the lazy lookup, so this also depends on
				// Parent being set.
				if (Transaction != null)
					return Transaction.Name;
				else
					return null;
			}
		}
		public string AfterInsert
		{
			get { return m_AfterInsert; }
			set
			{
				m_AfterInsert = value;
				// Any assignment, including the same or a null value, marks the value as
				// explicitly set, so SaveTo will write it unless it is null.
				m_IsAfterInsertDefault = false;
			}
		}
		public string AfterUpdate
		{
			get { return m_AfterUpdate; }
			set
			{
				m_AfterUpdate = value;
				m_IsAfterUpdateDefault = false;
			}
		}
		public string AfterDelete
		{
			get { return m_AfterDelete; }
			set
			{
				m_AfterDelete = value;
				m_IsAfterDeleteDefault = false;
			}
		}

		public IBaseCollection<PromptElement> Prompts { get { return m_Prompts; } }
		#endregion

		#region Public Methods

		public PromptElement AddPrompt()
		{
			PromptElement prompt = new PromptElement();
			m_Prompts.Add(prompt);
			return prompt;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Runs for every prompt added to this element's current collection, from AddPrompt,
		/// LoadFrom or Clone, so each prompt can reach its owning transaction.
		/// </summary>
		private void Prompts_ItemAdded(Object sender, CollectionItemEventArgs<PromptElement> e)
		{
			e.Data.Parent = this;
		}
		#endregion

		#region Public Properties
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
        #endregion

        #region Internal methods

        /// <summary>
        /// Loads the transaction (this element) from an element.
        /// </summary>
        /// <param name="element">The element to load from.</param>
        /// <exception cref="System.ArgumentNullException">element is null</exception>
        /// <exception cref="PatternInstanceException">element type is not 'Transaction'</exception>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;

            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Transaction")
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Transaction"));

            // Clears earlier state, including the prompts, so loading into a used element does not
            // add the file's prompts to the old ones.
            Initialize();

            m_ElementName = element.Name;

            // Only the reference is loaded; m_Transaction stays null until the Transaction getter
            // resolves it.
            m_TransactionReference = element.Attributes.GetPropertyValue<KBObjectReference>("transactionReference");
            m_IsTransactionDefault = element.Attributes.IsPropertyDefault("transaction");
            m_AfterInsert = element.Attributes.GetPropertyValue<string>("afterInsert");
            m_IsAfterInsertDefault = element.Attributes.IsPropertyDefault("afterInsert");
            m_AfterUpdate = element.Attributes.GetPropertyValue<string>("afterUpdate");
            m_IsAfterUpdateDefault = element.Attributes.IsPropertyDefault("afterUpdate");
            m_AfterDelete = element.Attributes.GetPropertyValue<string>("afterDelete");
            m_IsAfterDeleteDefault = element.Attributes.IsPropertyDefault("afterDelete");

            // Children not named "prompt" are ignored. Prompts keep file order, which is the order
            // the indexes in GetElement refer to.
            foreach (PatternInstanceElement child in element.Children)
            {
                if (child.Name == "prompt")
                {
                    PromptElement promptElement = new PromptElement();
                    promptElement.LoadFrom(child);
                    Prompts.Add(promptElement);
                }
            }
        }

        /// <summary>
        /// Saves the transaction (this element) to an element.
        /// </summary>
        /// <param name="element">The element to save to.</param>
        /// <exception cref="System.ArgumentNullException">element is null</exception>
        /// <exception cref="PatternInstanceException">element type is not 'Transaction'</exception>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Transaction")
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Transaction"));

            // Clears the target first, so the output holds only what this element writes next.
            element.Initialize();

            // The serializing flag is set for the duration of the writes and reset at the end. Its
            // effect on other readers of these attributes is not visible here.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Default values are not written. On a later LoadFrom, IsPropertyDefault then reports
            // them as default again, so the round trip keeps the default flags.
            SaveAttribute(element, "transactionReference", m_TransactionReference, m_IsTransactionDefault);
            SaveAttribute(element, "afterInsert", m_AfterInsert, m_IsAfterInsertDefault);
            SaveAttribute(element, "afterUpdate", m_AfterUpdate, m_IsAfterUpdateDefault);
            SaveAttribute(element, "afterDelete", m_AfterDelete, m_IsAfterDeleteDefault);
            if (m_Prompts != null)
            {
	            foreach (PromptElement prompt in Prompts)
	            {
	                // One "prompt" child per prompt, in collection order, mirroring what LoadFrom
	                // reads back.
	                PatternInstanceElement promptElement = element.Children.AddNewElement("prompt");
	                prompt.SaveTo(promptElement);
	            }	
            }
            InternalPath = element.InternalPath;

            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Saves the value 'attValue' to property 'attName', only if it is no default and its value is not null.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, Object attValue, bool isAttDefault)
        {
            // Both a default flag and a null value suppress the write. A value set explicitly to
            // null is therefore stored the same way as a default.
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        public TransactionElement Clone()
        {
            // The new element has no Parent or InternalPath. Reading Transaction on the source may
            // still resolve it through the source's Parent.
            TransactionElement element = new TransactionElement();

            // Copying through the setters clears all four default flags on the clone. A value that
            // was default in the source is then saved explicitly from the clone, unless it is
            // null.
            element.Transaction = Transaction;
            element.AfterInsert = AfterInsert;
            element.AfterUpdate = AfterUpdate;
            element.AfterDelete = AfterDelete;
            
            foreach (PromptElement prompt in Prompts)
            {
                // Each prompt is cloned rather than shared. Adding it to the clone's collection
                // sets the prompt's Parent to the clone.
                element.Prompts.Add(prompt.Clone());
	        }
            
            return element;
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Gets an element of the transaction using a child path (for internal use only).
        /// </summary>
        internal object GetElement(List<string> path)
        {
            // An empty path means the path is fully consumed and addresses this element.
            if (path.Count == 0)
                return this;

            string prefix; int index;
            RaltaVioInstance.ParseChildPath(path[0], out prefix, out index);
            // The caller's list is consumed in place, so the same list passed on to the prompt
            // holds only the remaining segments.
            path.RemoveAt(0);
            if (prefix == "prompt")
                return ((Prompts != null) && (index >= 0) && (index < Prompts.Count)) ? Prompts[index].GetElement(path) : null;
            else
                throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", prefix, GetType()));
        }

        #endregion

        public override string ToString()
        {
	        // With no transaction resolved, TransactionName is null and this formats as
	        // "Transaction ()".
	        return String.Format(CultureInfo.CurrentCulture, "Transaction ({0})", TransactionName);
        }

		#region Private Fields
		protected string m_ElementName;
		private Artech.Genexus.Common.Objects.Transaction m_Transaction;
		private KBObjectReference m_TransactionReference;
		private bool m_IsTransactionDefault;
		private string m_AfterInsert;
		private bool m_IsAfterInsertDefault;
		private string m_AfterUpdate;
		private bool m_IsAfterUpdateDefault;
		private string m_AfterDelete;
		private bool m_IsAfterDeleteDefault;
		private BaseCollection<PromptElement> m_Prompts;
		private RaltaVioInstance m_Parent;
		private string m_InternalPath;
		#endregion
	}
}
