/*
 * Holds one context variable of the GarroTix settings: a name, a type object and a load procedure,
 * each backed by a knowledge-base reference and a flag telling whether it still has its default
 * value. LoadFrom reads these from a pattern instance element of type ContextVariable, and SaveTo
 * writes them back, skipping values that are default or null. Objects and names are resolved
 * lazily through Settings, which is reached through Parent, so Parent must be set before any
 * reference is resolved. As an IContextVariable it builds a variable definition from the type and
 * a call string for the load procedure.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;
using Ext = Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using System.Globalization;
using Artech.Genexus.Common.Helpers;
using GarmeLin;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.GarroTix
{
    public class SettingsContextVariableElement : IGarroTixSettingsElement, IContextVariable
    {
        protected string m_ElementName;
        private string m_Name;
        private bool m_IsNameDefault;
        /// <summary>
        /// The type is kept three ways: the object, its reference and its name. The setter fills
        /// all three together, while LoadFrom stores only the reference and the getters fill the
        /// other two on first read.
        /// </summary>
        private KBObject m_Type;
        private KBObjectReference m_TypeReference;
        private string m_TypeName;
        private bool m_IsTypeDefault;
        private Procedure m_LoadProcedure;
        private KBObjectReference m_LoadProcedureReference;
        private string m_LoadProcedureName;
        private bool m_IsLoadProcedureDefault;

        private GarroTixSettings m_Parent;
        private string m_InternalPath;

        public SettingsContextVariableElement() { Initialize(); }

        /// <summary>
        /// Resets every value and marks all three as default. Parent and InternalPath are left
        /// untouched, so LoadFrom can call this without detaching the element.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_Name = "";
            m_IsNameDefault = true;
            m_Type = null;
            m_TypeReference = null;
            m_TypeName = null;
            m_IsTypeDefault = true;
            m_LoadProcedure = null;
            m_LoadProcedureReference = null;
            m_LoadProcedureName = null;
            m_IsLoadProcedureDefault = true;
        }

        /// <summary>
        /// Casting a null Parent to the interface gives null, and reading Settings from it throws.
        /// Because of this, the lazy getters below need Parent to be set first.
        /// </summary>
        public GarroTixSettings Settings { get { return ((IGarroTixSettingsElement)Parent).Settings; } }

        public GarroTixSettings Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IGarroTixSettingsElement IGarroTixSettingsElement.Parent { get { return Parent; } }

        internal string ElementName { get { return m_ElementName; } }

        public string Name
        {
            get { return m_Name; }
            // Any assignment marks the name as non-default, even an empty string, so SaveTo will
            // then write it.
            set { m_Name = value; m_IsNameDefault = false; }
        }

        public KBObject Type
        {
            get
            {
                if (m_Type == null && m_TypeReference != null)
                {
                    m_Type = m_TypeReference.GetKBObject(this.Settings.Model);
                }
                return m_Type;
            }
            set
            {
                m_Type = value;
                // Assigning null clears the reference and the name as well, but still marks the
                // value as non-default. SaveAttribute skips it anyway, because the value is null.
                m_TypeReference = ((m_Type != null) ? new KBObjectReference(m_Type) : null);
                m_TypeName = ((m_Type != null) ? m_Type.Name : null);
                m_IsTypeDefault = false;
            }
        }

        public string TypeName
        {
            get
            {
                if (m_TypeName == null && m_TypeReference != null)
                {
                    m_TypeName = m_TypeReference.GetName(Settings.Model);
                }
                return m_TypeName;
            }
        }

        public Procedure LoadProcedure
        {
            get
            {
                if (m_LoadProcedure == null && m_LoadProcedureReference != null)
                {
                    m_LoadProcedure = (Procedure)m_LoadProcedureReference.GetKBObject(Settings.Model);
                }
                return m_LoadProcedure;
            }
            set
            {
                m_LoadProcedure = value;
                m_LoadProcedureReference = (m_LoadProcedure != null) ? new KBObjectReference(m_LoadProcedure) : null;
                m_LoadProcedureName = (m_LoadProcedure != null) ? m_LoadProcedure.Name : null;
                m_IsLoadProcedureDefault = false;
            }
        }

        public string LoadProcedureName
        {
            get
            {
                if (m_LoadProcedureName == null && m_LoadProcedureReference != null)
                {
                    m_LoadProcedureName = m_LoadProcedureReference.GetName(Settings.Model);
                }
                return m_LoadProcedureName;
            }
        }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }


        /// <summary>
        /// The element's type is checked only after InternalPath has been copied from it.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
			this.InternalPath = element.InternalPath;
            if (element.Type != "ContextVariable")
            {
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    GetType().FullName, "ContextVariable"));
            }

            // Clears any cached objects and names first, so the getters resolve them again from
            // the newly read references.
            Initialize();
            m_ElementName = element.Name;
            m_Name = element.Attributes.GetPropertyValue<string>("Name");
            m_IsNameDefault = element.Attributes.IsPropertyDefault("Name");
            m_TypeReference = element.Attributes.GetPropertyValue<KBObjectReference>("TypeReference");
            m_IsTypeDefault = element.Attributes.IsPropertyDefault("Type");
            m_LoadProcedureReference = element.Attributes.GetPropertyValue<KBObjectReference>("LoadProcedureReference");
            m_IsLoadProcedureDefault = element.Attributes.IsPropertyDefault("LoadProcedure");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "ContextVariable")
            {
                throw new PatternInstanceException(string.Format(
                    "Objects of class '{0}' can only be saved to elements of type '{1}'",
                    GetType().FullName, "ContextVariable"));
            }

            element.Initialize();
            // This flag is set silently before the attributes are written and reset once they are
            // done.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            SaveAttribute(element, "Name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "TypeReference", m_TypeReference, m_IsTypeDefault);
            SaveAttribute(element, "LoadProcedureReference", m_LoadProcedureReference, m_IsLoadProcedureDefault);
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes an attribute only when it is non-default and not null. In every other case the
        /// element keeps whatever element.Initialize() left in it.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null) element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// The copy goes through the public setters, so all three values are marked non-default in
        /// it. Parent and InternalPath are not copied. Reading Type and LoadProcedure here may
        /// resolve this instance's references, so this instance needs a Parent.
        /// </summary>
        public SettingsContextVariableElement Clone()
        {
            return new SettingsContextVariableElement
            {
                Name = Name,
                Type = Type,
                LoadProcedure = LoadProcedure
            };
        }

        IGarroTixSettingsElement IGarroTixSettingsElement.Clone() { return this.Clone(); }

        /// <summary>
        /// A context variable has no children. An empty path selects this element, and any other
        /// path throws. For example, a path of ["X"] fails with "Child 'X' not found in …".
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0) return this;
            string childLocation = path[0];
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childLocation, this.GetType()));
        }

        /// <summary>
        /// A null Name is formatted as an empty string.
        /// </summary>
        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{0}", this.Name); }

        #region IContextVariable members
        public string VariableName { get { return Variables.VariableName(this.Name); } }

        /// <summary>
        /// The type is tested in this order: attribute, then domain, then SDT. A null or unresolved
        /// Type matches none of them, because `is` is false for null, so it reaches the exception.
        /// </summary>
        public void DefineVariable(IDictionary<string, string> varDefinitionList)
        {
            if (this.Type is Artech.Genexus.Common.Objects.Attribute)
            {
                Helper.AddVariable(varDefinitionList, this.Name, Variables.BasedOnAttribute(this.Name, (Artech.Genexus.Common.Objects.Attribute)this.Type));
            }
            else if (this.Type is Artech.Genexus.Common.Objects.Domain)
            {
                Helper.AddVariable(varDefinitionList, this.Name, Variables.BasedOnDomain(this.Name, (Artech.Genexus.Common.Objects.Domain)this.Type));
            }
            else if (this.Type is Artech.Genexus.Common.Objects.SDT)
            {
                Helper.AddVariable(varDefinitionList, this.Name, Variables.Sdt(this.Name, (Artech.Genexus.Common.Objects.SDT)this.Type));
            }
            else
                throw new PatternApplicationException(String.Format("Context variable '{0}' must be based on an attribute, domain, or SDT.", this.Name));
        }
        /// <summary>
        /// With a load procedure name P and a variable name V, this returns "P.Call(V)". If there
        /// is no load procedure, the null name is formatted as empty, which gives ".Call(V)".
        /// </summary>
        public string LoadCode()
        {
            return string.Format("{0}.Call({1})", this.LoadProcedureName, this.VariableName);
        }
        #endregion
    }
}
