// The prompt settings' context variable (SettingsContextElement's items), like its sibling in 009
// (GarmeLin.GarroTix.SettingsContextVariableElement), with the members 011 calls:
// SettingsContextElement defines each variable and appends its load call to the generated code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Settings for one context variable: its name, the object it is based on and the procedure
    /// that loads it, kept as live objects plus references resolved on demand.
    /// </summary>
    public class SettingsContextVariableElement : IRaltaVioSettingsElement, IContextVariable
    {
        protected string m_ElementName;
        private string m_Name;
        private bool m_IsNameDefault;
        private KBObject m_Type;
        private KBObjectReference m_TypeReference;
        private string m_TypeName;
        private bool m_IsTypeDefault;
        private Procedure m_LoadProcedure;
        private KBObjectReference m_LoadProcedureReference;
        private string m_LoadProcedureName;
        private bool m_IsLoadProcedureDefault;

        private RaltaVioSettings m_Parent;
        private string m_InternalPath;

        public SettingsContextVariableElement() { Initialize(); }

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

        public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

        public RaltaVioSettings Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return Parent; } }

        internal string ElementName { get { return m_ElementName; } }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; m_IsNameDefault = false; }
        }

        public KBObject Type
        {
            get
            {
                if (m_Type == null && m_TypeReference != null)
                    m_Type = m_TypeReference.GetKBObject(Settings.Model);
                return m_Type;
            }
            set
            {
                m_Type = value;
                m_TypeReference = (m_Type != null) ? new KBObjectReference(m_Type) : null;
                m_TypeName = (m_Type != null) ? m_Type.Name : null;
                m_IsTypeDefault = false;
            }
        }

        public string TypeName
        {
            get
            {
                if (m_TypeName == null && m_TypeReference != null)
                    m_TypeName = m_TypeReference.GetName(Settings.Model);
                return m_TypeName;
            }
        }

        public Procedure LoadProcedure
        {
            get
            {
                if (m_LoadProcedure == null && m_LoadProcedureReference != null)
                    m_LoadProcedure = (Procedure)m_LoadProcedureReference.GetKBObject(Settings.Model);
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
                    m_LoadProcedureName = m_LoadProcedureReference.GetName(Settings.Model);
                return m_LoadProcedureName;
            }
        }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            this.InternalPath = element.InternalPath;
            if (element.Type != "ContextVariable")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    GetType().FullName, "ContextVariable"));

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
                throw new ArgumentNullException("element");
            if (element.Type != "ContextVariable")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                    GetType().FullName, "ContextVariable"));

            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            SaveAttribute(element, "Name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "TypeReference", m_TypeReference, m_IsTypeDefault);
            SaveAttribute(element, "LoadProcedureReference", m_LoadProcedureReference, m_IsLoadProcedureDefault);
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        public SettingsContextVariableElement Clone()
        {
            return new SettingsContextVariableElement { Name = Name, Type = Type, LoadProcedure = LoadProcedure };
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], this.GetType()));
        }

        public override string ToString() { return string.Format(CultureInfo.CurrentCulture, "{0}", this.Name); }

        #region IContextVariable members
        public string VariableName { get { return Variables.VariableName(this.Name); } }

        /// <summary>
        /// Only attributes, domains and SDTs can type a context variable.
        /// </summary>
        public void DefineVariable(IDictionary<string, string> varDefinitionList)
        {
            if (this.Type is Artech.Genexus.Common.Objects.Attribute)
                Helper.AddVariable(varDefinitionList, this.Name, Variables.BasedOnAttribute(this.Name, (Artech.Genexus.Common.Objects.Attribute)this.Type));
            else if (this.Type is Domain)
                Helper.AddVariable(varDefinitionList, this.Name, Variables.BasedOnDomain(this.Name, (Domain)this.Type));
            else if (this.Type is SDT)
                Helper.AddVariable(varDefinitionList, this.Name, Variables.Sdt(this.Name, (SDT)this.Type));
            else
                throw new PatternApplicationException(String.Format("Context variable '{0}' must be based on an attribute, domain, or SDT.", this.Name));
        }

        /// <summary>
        /// Appends the call of the load procedure with the variable, e.g. "LoadCtx.Call(&amp;Ctx)".
        /// </summary>
        public void LoadCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("{0}.Call({1})", this.LoadProcedureName, this.VariableName));
        }
        #endregion
    }
}
