using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Represents a prompt control info value.
    /// </summary>
    public class ControlInfoValueElement : CommonControlInfoValue, IRaltaVioInstanceElement
    {
        protected string m_ElementName;

        private string m_Name;
        private bool m_IsNameDefault;
        private string m_Value;
        private bool m_IsValueDefault;
        private ControlInfoValuesElement m_Parent;
        private string m_InternalPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlInfoValueElement"/> class.
        /// </summary>
        public ControlInfoValueElement()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Resets every field to its unset state; properties start as defaults so that SaveTo
            // writes nothing for them until a setter runs.
            m_ElementName = ("<Unknown>");
            m_Name = ("");
            m_Value = ("");
            m_IsNameDefault = (true);
            m_IsValueDefault = (true);
        }

        #region IRaltaVioInstanceElement Members

        /// <summary>
        /// Gets the K2B pattern instance.
        /// </summary>
        public RaltaVioInstance Instance
        {
            get {
                // Throws if Parent is null or does not implement IRaltaVioInstanceElement; the
                // explicit K2B implementation below returns null on a null parent instead.
                return ((IRaltaVioInstanceElement)this.Parent).Instance;
            }
        }

        /// <summary>
        /// See <see cref="P:GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance"/>.
        /// </summary>
        GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            get {
                // Unlike the public Instance, a missing parent yields null here rather than an
                // exception.
                return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent)?.Instance;
            }
        }

        /// <summary>
        /// See <see cref="M:GarmeLin.SELDAZO.Common.IK2BInstanceElement.GetInstance``1"/>.
        /// </summary>
        public TData GetInstance<TData>()
            where TData : class
        {
            // Casts through object, so a TData that is not RaltaVioInstance or one of its bases
            // throws InvalidCastException instead of returning null.
            return (TData)(object)Instance;
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        public ControlInfoValuesElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        /// <summary>
        /// See <see cref="P:GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent"/>.
        /// </summary>
        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// See <see cref="P:GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent"/>
        /// </summary>
        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// See <see cref="M:GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone"/>.
        /// </summary>
        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region Internal properties

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            // Assigning any value, even the one already held or null, clears the default flag so
            // the name is saved explicitly.
            get { return m_Name; }
            set
            {
                m_Name = value;
                m_IsNameDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            // Same rule as Name: any assignment marks the value as explicitly set.
            get { return m_Value; }
            set
            {
                m_Value = value;
                m_IsValueDefault = false;
            }
        }

        /// <summary>
        /// Gets the internal path.
        /// </summary>
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        #endregion

        #region Save-Load

        /// <summary>
        /// Loads from.
        /// </summary>
        /// <param name="element">The element.</param>
        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            if (element.Type != "ControlInfoValue")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ControlInfoValue"));
            }

            // Resets fields first so nothing from a previous load survives, including the element
            // name.
            Initialize();

            m_ElementName = element.Name;

            //
            // Reading properties.
            //
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
            // The default flag is read separately from the value, keeping a default the same as an
            // explicitly set value that matches it.
            m_Name = element.Attributes.GetPropertyValue<string>("name");
            m_IsValueDefault = element.Attributes.IsPropertyDefault("value");
            m_Value = element.Attributes.GetPropertyValue<string>("value");

            //
            // Internal path.
            //
            InternalPath = element.InternalPath;
        }

        /// <summary>
        /// Saves to.
        /// </summary>
        /// <param name="element">The element.</param>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            else if (element.Type != "ControlInfoValue")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ControlInfoValue"));
            }

            // Clears the target element before writing, so attributes left out by SaveAttribute
            // end up absent rather than stale.
            element.Initialize();

            // This flag is set around the writes and reset at the end; an exception in between
            // leaves it set.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            //
            // Saving properties.
            //
            SaveAttribute(element, "name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "value", m_Value, m_IsValueDefault);

            //
            // Internal path.
            //
            InternalPath = element.InternalPath;

            // Must stay after all attribute writes so every write happens while the flag is on.
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Skips defaults and nulls, so a property set to null is saved the same as an unset
            // one.
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        #endregion

        /// <summary>
        /// Creates a new clone.
        /// </summary>
        /// <returns>The clone.</returns>
        public ControlInfoValueElement Clone()
        {
            // The clone has no parent and no internal path; reading its Instance throws until a
            // parent is assigned. Copying through the setters marks both properties as non-default
            // even when the source held defaults.
            ControlInfoValueElement clone = new ControlInfoValueElement();
            clone.Name = Name;
            clone.Value = Value;
            return clone;
        }

        /// <summary>
        /// Creates a new clone.
        /// </summary>
        /// <returns>The clone.</returns>
        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Gets child element.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The element.</returns>
        internal object GetElement(List<string> path)
        {
            // This element has no children, so only an empty path resolves; any remaining segment
            // is reported as not found.
            if (path.Count == 0)
            {
                return this;
            }

            // Last path element.
            string lastPath = path[0];

            throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", lastPath, this.GetType()));
        }

        public override string ToString()
        {
            // Example: Name "min" and Value "0" format as "min - 0".
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} - {1}", Name, Value);
        }

        public override string GetName()
        {
            return Name;
        }
        public override string GetValue()
        {
            return Value;
        }
    }

}
