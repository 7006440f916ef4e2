/*
 * Holds the Objects section of the FendaVio settings: two procedure-name templates, each with a
 * flag marking whether it is still the default, plus extra properties. LoadFrom fills it from a
 * pattern element of type Objects. SaveTo writes it back, writing only values that are not
 * defaults. Assigning either name through its property clears that name's flag. The name resolvers
 * read these templates and replace <InstanceName>.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
namespace SELDAZO.Patterns.FendaVio
{
    public class SettingsObjectsElement : IFendaVioSettingsElement
    {
        #region "Private Members"
        protected string m_ElementName;
        /// <summary>
        /// SaveTo writes these as attributes; LoadFrom empties the dictionary through Initialize
        /// and does not refill it.
        /// </summary>
        protected IDictionary<string, object> m_XProperties;
        private string m_LoadProcedureName;
        /// <summary>
        /// While a flag is true, SaveTo leaves the matching attribute unwritten.
        /// </summary>
        private bool m_IsLoadProcedureNameDefault;
        private string m_InitializationProcedureName;
        private bool m_IsInitializationProcedureNameDefault;
        private FendaVioSettings m_Parent;
        private string m_InternalPath;
        #endregion
        #region "Constructors"
        public SettingsObjectsElement()
        {
            Initialize();
        }
        /// <summary>
        /// Resets the names, flags and extra properties; Parent and InternalPath are left
        /// untouched.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_XProperties = new Dictionary<string, object>();
            m_LoadProcedureName = "<InstanceName>StaticMenuLoad";
            m_IsLoadProcedureNameDefault = true;
            m_InitializationProcedureName = "<InstanceName>GetMenuInitialization";
            m_IsInitializationProcedureNameDefault = true;
        }

        #endregion
        #region "Properties"
        /// <summary>
        /// Goes through Parent, so it throws a NullReferenceException while no parent is set.
        /// </summary>
        public FendaVioSettings Settings { get { return ((IFendaVioSettingsElement)Parent).Settings; } }

        public FendaVioSettings Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }
        IFendaVioSettingsElement IFendaVioSettingsElement.Parent
        {
            get { return Parent; }

        }
        internal string ElementName { get { return m_ElementName; } }

        #endregion
        #region "public Methods"
        public void SetPropertyValue(string name, object val)
        {
            m_XProperties[name] = val;
        }
        public bool TryGetPropertyValue(string name, out object val)
        {
            return m_XProperties.TryGetValue(name, out val);
        }
        #endregion

        #region "Other Properties"
        public string LoadProcedureName
        {
            get { return m_LoadProcedureName; }
            // Any assignment, even of the default text, marks the name as not default, so SaveTo
            // writes it.
            set
            {
                m_LoadProcedureName = value;
                m_IsLoadProcedureNameDefault = false;
            }
        }
        public string InitializationProcedureName
        {
            get { return m_InitializationProcedureName; }
            set
            {
                m_InitializationProcedureName = value;
                m_IsInitializationProcedureNameDefault = false;
            }
        }
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set
            {
                m_InternalPath = value;
            }
        }
        #endregion
        #region "Internal Methods"
        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // InternalPath is set before the type check, so an element of the wrong type still
            // updates it before the exception.
            InternalPath = element.InternalPath;
            if (element.Type != "Objects")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Objects"));
            }
            // Runs after the type check and before the reads, clearing values left by an earlier
            // load.
            this.Initialize();
            m_ElementName = element.Name;
            m_LoadProcedureName = element.Attributes.GetPropertyValue<string>("LoadProcedureName");
            m_IsLoadProcedureNameDefault = element.Attributes.IsPropertyDefault("LoadProcedureName");
            m_InitializationProcedureName = element.Attributes.GetPropertyValue<string>("InitializationProcedureName");
            m_IsInitializationProcedureNameDefault = element.Attributes.IsPropertyDefault("InitializationProcedureName");
        }
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "Objects")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Objects"));
            }
            // The element is cleared first, and PatternInstanceElementIsSerializing stays set
            // until all writes are done.
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            foreach (var item in m_XProperties)
            {
                // Extra properties carry no default flag, so each non-null value is written.
                SaveAttribute(element, item.Key, item.Value, false);
            }
            SaveAttribute(element, "LoadProcedureName", m_LoadProcedureName, m_IsLoadProcedureNameDefault);
            SaveAttribute(element, "InitializationProcedureName", m_InitializationProcedureName, m_IsInitializationProcedureNameDefault);
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }
        /// <summary>
        /// Skips default or null values, so an untouched LoadProcedureName is not written.
        /// </summary>
        void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        public SettingsObjectsElement Clone()
        {
            // The initializer uses the setters, so the clone marks both names as not default;
            // Parent, InternalPath and extra properties are not copied.
            return new SettingsObjectsElement() { LoadProcedureName = LoadProcedureName, InitializationProcedureName = InitializationProcedureName };
        }

        IFendaVioSettingsElement IFendaVioSettingsElement.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// There are no children: an empty path returns this element, and any other path throws,
        /// naming its first entry.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }
            string name = path[0];
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
        }

        public override string ToString()
        {
            return "Objects";
        }
        #endregion        

    }
}
