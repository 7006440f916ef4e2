using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.ValriRex
{
    /// <summary>
    /// Represents the name/value pair for the control metadata.
    /// </summary> 	
    public class ControlInfoValueElement : Jalnora.SELDAZO.Common.CommonControlInfoValue, IValriRexInstanceElement, SELDAZO.Common.IK2BInstanceElement
    {
        /// <summary>
        /// Represents the element name.
        /// </summary>
        protected string m_ElementName;
        /// <summary>
        /// This is the name part of the name/value pair.
        /// </summary>
        private string m_Name;
        /// <summary>
        /// This is an internal flag that indicates whether the name value is default or not.
        /// <remarks>
        /// When the name value is default, it will not be saved into the knowledge base.
        /// </remarks>
        /// </summary>
        private bool m_IsNameDefault;
        /// <summary>
        /// This is the value part of the name/value pair.
        /// </summary>
        private string m_Value;
        /// <summary>
        /// This is an internal flag that indicates whether the value is default or not.
        /// <remarks>
        /// When the value is default, it will not be saved into the knowledge base.
        /// </remarks>
        /// </summary>
        private bool m_IsValueDefault;
        /// <summary>
        /// This is the parent ControlInfoValuesElement object.
        /// </summary>
        private ControlInfoValuesElement m_Parent;
        /// <summary>
        /// Holds the full element parent hierarchy using '/' character as separator.
        /// </summary>
        private string m_InternalPath;
        /// <summary>
        /// Initializes a new instance of the ControlInfoValueElement class.
        /// </summary>
        public ControlInfoValueElement()
        {
            // Starts every new pair with both parts flagged as default, so a pair that is never
            // assigned writes no attributes on save.
            Initialize();
        }
        /// <summary>
        /// Initializes the ControlInfoValueElement.
        /// </summary>
        public void Initialize()
        {
            // The placeholder name stays only until LoadFrom copies the real element name in.
            m_ElementName = "<Unknown>";
            m_Name = String.Empty;
            m_IsNameDefault = true;
            m_Value = String.Empty;
            m_IsValueDefault = true;
        }
        #region IValriRexInstanceElement Members
        public ValriRexInstance Instance
        {
            get
            {
                // Assumes a parent is set and that its instance is an ValriRexInstance; a detached
                // clone has no parent here, unlike the explicit IK2BInstanceElement getter, which
                // returns null.
                return Parent.Instance;
            }
        }
        SELDAZO.Common.IK2BInstance SELDAZO.Common.IK2BInstanceElement.Instance
        {
            get
            {
				// A clone or a freshly built pair has no parent, so this path reports no instance
				// instead of failing.
				if (Parent == null)
					return null;
				return Parent.Instance;
			}
        }
		public TData GetInstance<TData>() where TData : class
		{
			// The cast goes through object so any class type can be requested; a type that does
			// not match the instance throws InvalidCastException.
			return (TData)(object)Instance;
		}
        public ControlInfoValuesElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }
        IValriRexInstanceElement IValriRexInstanceElement.Parent
        {
            get { return this.Parent; }
        }
        SELDAZO.Common.IK2BInstanceElement SELDAZO.Common.IK2BInstanceElement.Parent
        {
            get { return this.Parent; }
        }
        SELDAZO.Common.IK2BInstanceElement SELDAZO.Common.IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }
        internal string ElementName
        {
            get { return m_ElementName; }
        }
        #endregion
        /// <summary>
        /// Accessor to the name part of the name/value pair. 
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                // Any assignment, even of the same text or an empty string, clears the default
                // flag, so the name will be written on the next save.
                m_Name = value;
                m_IsNameDefault = false;
            }
        }
        /// <summary>
        /// Accessor to the values part of the name/value pair
        /// </summary>
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Same rule as Name: setting the value marks it non-default whatever the value is.
                m_Value = value;
                m_IsValueDefault = false;
            }
        }
        /// <summary>
        /// Return the value of the Element InternalPath  property.
        /// </summary> 
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }
        /// <summary>
        /// Loads the name and value from a PatternInstanceElement of type 'ControlInfoValue'. This method is used during the load operation from the knowledge base.
        /// </summary>
        /// <param name="element">The element to be used to load the attributes.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the parameter elements is null. </exception>
        /// <exception cref="PatternInstanceException">Thrown when the element is not of type 'ControlInfoValue'.</exception>
        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "ControlInfoValue")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                (this.GetType().FullName), "ControlInfoValue"));
            }
            // Resets both fields and flags first, so nothing from a previous load survives when
            // the source lacks an attribute.
            this.Initialize();
            InternalPath = element.InternalPath;
            m_ElementName = element.Name;
            m_Name = element.Attributes.GetPropertyValue<String>("name");
            // The default flag comes from the stored element, not from the loaded text, so an
            // empty value the user set explicitly stays non-default.
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");            
            m_Value = element.Attributes.GetPropertyValue<String>("value");
            m_IsValueDefault = element.Attributes.IsPropertyDefault("value");
        }
        /// <summary>
        /// Save the name and value into a PatternInstanceElement of type 'ControlInfoValue'. This method is used during the save operation to the knowledge base.
        /// </summary>
        /// <param name="element">The element where to save the attributes.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the parameter element is null. </exception>
        /// <exception cref="PatternInstanceException">Thrown when the element is not of type 'ControlInfoValue'.</exception>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "ControlInfoValue")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                    (this.GetType().FullName), "ControlInfoValue"));
            }
            // Clears the target element before writing, so a pair that is default on both parts
            // leaves the element with no name or value attributes.
            element.Initialize();
            // The serializing marker is set silently around the writes and removed silently
            // afterwards; the two calls must stay paired, or the marker stays on the element.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "value", m_Value, m_IsValueDefault);
            // The path is taken only after the element is written, so it reflects where this pair
            // is stored now.
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }
        /// <summary>
        /// Saves an attribute to a PatternInstanceElement. 
        /// </summary>
        /// <param name="element">PatternInstanceElement where the attribute is saved.</param>
        /// <param name="attName">The attribute name.</param>
        /// <param name="attValue">The attribute value.</param>
        /// <param name="isAttDefault">Indicates whether the attribute has its default value, in which case it is not saved.</param>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Both a null value and a default flag skip the write; for example, name "Min" with
            // its flag still default is not saved.
            if (attValue != null)
            {
                if (isAttDefault != true)
                {
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
                }
            }
        }
        /// <summary>
        /// Clones the object. It will not be associated with the parent object.
        /// </summary>
        /// <returns>The cloned element.</returns>
        public ControlInfoValueElement Clone() 
        {
            // The new instance starts from Initialize, and the setters then mark both parts
            // non-default, so a clone always saves both attributes, even where the source did not.
            // Parent, InternalPath and the element name are not carried over.
            ControlInfoValueElement clone = new ControlInfoValueElement();
            clone.Name = this.Name;
            clone.Value = this.Value;
            return clone;
        }
		#region IValriRexInstanceElement Members		
		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion
		/// <summary>
		/// Gets the specified element from the specified path. 
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns>The element.</returns>
		/// <exception cref="PatternInstanceException">Thrown when the child is not found.</exception>
		internal object GetElement(List<string> path)
		{
			// A pair has no children: an empty path addresses this element, and any remaining
			// segment throws with the first name that was asked for.
			if (path.Count == 0)
				return this;
			string name = path[0];
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}
        /// <summary>
        /// Return a string with the element name/value.
        /// </summary>
        /// <returns>String that contains the name/value.</returns>
        public override string ToString()
        {
            // Formats as "name - value", for example "Min - 0".
            return String.Format(System.Globalization.CultureInfo.CurrentCulture,
                "{0} - {1}", this.Name, this.Value);
        }
        /// <summary>
        /// Returns the Name
        /// </summary>
        public override string GetName()
        {
            return this.Name;
        }
        /// <summary>
        /// Returns the Value
        /// </summary>
        public override string GetValue()
        {
            return this.Value;
        }
    }
}
