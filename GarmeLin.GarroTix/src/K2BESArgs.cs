/*
 * Holds an ordered list of argument values that can be loaded from a pattern instance element
 * tree, saved back to it, cloned and navigated by path. ArgumentsElement owns a collection of
 * ArgumentElement children, and a handler on that collection points each added child's Parent back
 * at its owner. The instance is reached by walking Parent links upward, so both classes need a
 * parent chain set before Instance is read. LoadFrom and SaveTo walk the tree in the same order,
 * and each attribute keeps a flag saying whether it still holds its default, which decides whether
 * SaveTo writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	public class ArgumentsElement : CommonArguments, IGarroTixInstanceElement, IK2BInstanceElement
	{
		#region Constants

		// Element
		protected string m_ElementName;

		// Attributes
		private string m_Hidden;
		/// <summary>
		/// True while Hidden has never been assigned or was loaded as a default property;
		/// SaveAttribute skips writing the attribute while this is set.
		/// </summary>
		private bool m_IsHiddenDefault;

		// Properties
		private BaseCollection<ArgumentElement> m_Arguments;

		#endregion
		#region Variables

		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;

		#endregion

		#region Members

		public ArgumentsElement()
		{
			// The constructor and LoadFrom both go through Initialize, so a fresh object and a
			// reloaded one start from the same defaults.
			Initialize();
		}

		public void Initialize()
		{
			// Variables
			m_ElementName = "<Unknown>";

			// Attributes
			m_Hidden = "";
			m_IsHiddenDefault = true;

			// Properties
			m_Arguments = new BaseCollection<ArgumentElement>();
			// Creating a new collection here means any earlier arguments are dropped, and the
			// ItemAdded handler must be attached again so added children get their Parent set.
			m_Arguments.ItemAdded += new EventHandler<CollectionItemEventArgs<ArgumentElement>>(Arguments_ItemAdded);
		}

		public GarroTixInstance Instance
		{
			// Requires Parent to have been set, through the collection handler or the internal
			// setter, before this is read.
			get { return Parent.Instance; }
		}
		IK2BInstance IK2BInstanceElement.Instance
		{
			// The conditional access returns null when the parent is null or is not an
			// IK2BInstanceElement, rather than throwing.
			get { return (Parent as IK2BInstanceElement)?.Instance; }
		}

		/// <summary>
		/// Gets the instance of this "element" as a specific kind of object.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			// Casting through object lets any class type be requested; if the instance is not a
			// TData the cast throws InvalidCastException.
			return (TData)(object)Instance;
		}

		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#endregion

		#region Attributes

		public string Hidden
		{
			get { return m_Hidden; }
			set
			{
				m_Hidden = value;
				// Any assignment, even of an empty string, marks the value as explicitly set, so
				// SaveTo will write it when it is not null.
				m_IsHiddenDefault = false;
			}
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets the collection of Arguments.
		/// </summary>
		public IBaseCollection<ArgumentElement> Arguments
		{
			get { return m_Arguments; }
		}
		public ArgumentElement AddArgument()
		{
			ArgumentElement value = new ArgumentElement();
			// Adding to the collection raises ItemAdded, which sets the new argument's Parent to
			// this object.
			m_Arguments.Add(value);
			return value;
		}
		private void Arguments_ItemAdded(object sender, CollectionItemEventArgs<ArgumentElement> e)
		{
			// Every argument added to this collection, whether through AddArgument, LoadFrom or
			// Clone, is linked back to its owner here.
			e.Data.Parent = this;
		}

		#endregion
		#region Load & Save

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Arguments")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
					GetType().FullName, "Arguments"));
			// Initialize runs only after both checks pass, so a rejected element leaves the
			// previous contents in place.
			Initialize();
			m_ElementName = element.Name;
			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			// The default flag is read from the source element, so a value that was never set
			// there is still left unwritten by the next SaveTo.
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");
			foreach (PatternInstanceElement child in element.Children)
			{
				// Children with any other name are skipped; each matching child becomes one
				// argument in document order.
				if (child.Name == "argument")
				{
					ArgumentElement value = new ArgumentElement();
					value.LoadFrom(child);
					this.Arguments.Add(value);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Arguments")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					GetType().FullName, "Arguments"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// The hidden attribute is written only when it was set explicitly and is not null.
			SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);
			if (m_Arguments != null)
			{
				foreach (ArgumentElement value in Arguments)
				{
					// One child element named "argument" is added for each argument in collection
					// order, matching the order LoadFrom reads them back.
					PatternInstanceElement child = element.Children.AddNewElement("argument");
					value.SaveTo(child);
				}
			}
			InternalPath = element.InternalPath;
			// The serializing flag set at the start brackets every attribute and child write made
			// for this element.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		#endregion
		#region Clone

		/// <summary>
		/// Produces a deep copy: each argument is cloned, and adding the clones to the copy's
		/// collection sets their Parent to the copy.
		/// </summary>
		public ArgumentsElement Clone()
		{
			ArgumentsElement copy = new ArgumentsElement();
			// Going through the Hidden setter marks the copy's value as explicitly set regardless
			// of the source's default flag.
			copy.Hidden = this.Hidden;
			foreach (ArgumentElement value in Arguments)
			{
				copy.Arguments.Add(value.Clone());
			}
			return copy;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Paths

		/// <summary>
		/// Resolves a path of child segments starting at this element; the first segment is removed
		/// from the caller's list before descending, so the list is consumed as it is walked.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			string elementName;
			int elementIndex;
			GarroTixInstance.ParseChildPath(path[0], out elementName, out elementIndex);
			path.RemoveAt(0);
			if (elementName == "argument")
			{
				// An index outside the collection returns null instead of throwing; for example,
				// with 3 arguments an index of 3 or -1 yields null, while an unknown child name
				// throws below.
				if (Arguments != null && elementIndex >=0 && elementIndex < Arguments.Count)
				{
					return Arguments[elementIndex].GetElement(path);
				}
				return null;
			}
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, GetType()));
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			return "Arguments";
		}

		public override IBaseCollection<CommonArgument> GetArguments()
		{
			// Builds a new collection from the arguments seen as CommonArgument; changes to it are
			// made on that new collection, not on Arguments.
			return new BaseCollection<CommonArgument>(Arguments.ConvertEnumerable<CommonArgument>());
		}

		#endregion
    }
    /// <summary>
    /// A single argument holding one string value; it is a leaf, with no children to load, save or
    /// navigate.
    /// </summary>
    public class ArgumentElement : CommonArgument, IGarroTixInstanceElement, IK2BInstanceElement
    {
        #region Constants

        // Element
        protected string m_ElementName;

        // Attributes
        private string m_Value;
        /// <summary>
        /// True until Value is assigned or while it was loaded as a default property; controls
        /// whether SaveTo writes the value attribute.
        /// </summary>
        private bool m_IsValueDefault;

        #endregion
        #region Variables

        private ArgumentsElement m_Parent;
        private string m_InternalPath;

        #endregion

        #region Members

        public ArgumentElement()
        {
            Initialize();
        }

        public void Initialize()
        {
            // Variables
            m_ElementName = "<Unknown>";

            // Attributes
            m_Value = "";
            m_IsValueDefault = true;
        }

        public GarroTixInstance Instance
        {
            // Requires Parent to be set, which happens when the argument is added to an
            // ArgumentsElement collection.
            get { return Parent.Instance; }
        }
        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return (Parent as IK2BInstanceElement)?.Instance; }
        }

        /// <summary>
        /// Gets the instance of this "element" as a specific kind of object.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)Instance;
        }

        public ArgumentsElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }
        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return Parent; }
        }
        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        #endregion

        #region Attributes

        public string Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                m_IsValueDefault = false;
            }
        }

        #endregion

        #region Load & Save

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Argument")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    GetType().FullName, "Argument"));
            Initialize();
            m_ElementName = element.Name;
            m_Value = element.Attributes.GetPropertyValue<string>("value");
            // Keeping the source's default flag means loading and then saving does not turn a
            // default value into an explicit one.
            m_IsValueDefault = element.Attributes.IsPropertyDefault("value");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "Argument")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                    GetType().FullName, "Argument"));
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            // The value attribute is written only when it was set explicitly and is not null.
            SaveAttribute(element, "value", m_Value, m_IsValueDefault);
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        #endregion
        #region Clone

        public ArgumentElement Clone()
        {
            ArgumentElement copy = new ArgumentElement();
            // Only the value is copied; Parent stays unset until the copy is added to a
            // collection, and the setter marks the copy's value as explicit.
            copy.Value = this.Value;
            return copy;
        }
        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region Paths

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            string childName = path[0];
            // Any remaining path segment fails because an argument has no children.
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            // For a null Value this returns an empty string, while GetValue below returns the null
            // itself.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Value);
        }

        public override string GetValue()
        {
            return Value;
        }

        #endregion
    }
}
