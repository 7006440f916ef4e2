/*
 * Represents a transaction-form pattern instance as an object tree. It reads the "Instance" root
 * element and its "TrnForm" child from a pattern instance, writes them back, and turns internal
 * paths such as "/instance/TrnForm/..." into typed elements. Load caches the built object as a
 * property on the pattern instance, runs the auto-link and popover generators once, and drops the
 * cache when the pattern part raises InstanceChanged. FastLoad builds a fresh object with no cache
 * and no preparation. The IGet members give the theme helpers, grid settings and transaction theme
 * that form elements ask the instance for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix;
using GarmeLin.ValriRex.Helpers.Form.Items;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns;

namespace GarmeLin.ValriRex
{
    public class ValriRexInstance :
        IK2BInstance, IGetItemHelper, IGetGridSettings, IGetObjectTheme, IValriRexInstanceElement
    {
        #region Load Management

        /// <summary>
        /// Property key under which Load stores the built object on the pattern instance;
        /// AssociatedInstance_InstanceChanged resets the same key.
        /// </summary>
        const string k_CacheProperty = "ValriRexInstance-Object";

        protected Artech.Packages.Patterns.Objects.PatternInstance _currentInstance;
        /// <summary>
        /// Guards Prepare so the link and popover generators run at most once per object.
        /// </summary>
        private bool m_Prepared;        

        /// <summary>
        /// Read from the model on every access; no copy is kept in this object.
        /// </summary>
        public ValriRexSettings Settings { get { return ValriRexSettings.Get(Model); } }

        /// <summary>
        /// On a cache hit the stored object is returned unchanged. On a miss it is built, prepared,
        /// subscribed to change events and only then cached, so a cached object is always prepared.
        /// </summary>
        public static ValriRexInstance Load(PatternInstance instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }

            ValriRexInstance fetch = instance.GetPropertyValue<ValriRexInstance>(k_CacheProperty);
            if (fetch != null) {
                return fetch;
            }

            ValriRexInstance load = new ValriRexInstance(instance);
            load.Prepare(instance);
            instance.PatternPart.InstanceChanged += load.AssociatedInstance_InstanceChanged;
            instance.SilentSetPropertyValue(k_CacheProperty, load);
            return load;
        }

        /// <summary>
        /// Resets the cache key on the instance given in the event args, so the next Load for it
        /// rebuilds and prepares a new object.
        /// </summary>
        void AssociatedInstance_InstanceChanged(object sender, InstanceChangedEventArgs args)
        {
            args.Instance.ResetProperty(k_CacheProperty);
        }

        /// <summary>
        /// Skips the cache, Prepare and the event subscription, so _currentInstance stays null:
        /// AllAttributes() then returns an empty collection, and SelectElements needs
        /// _currentInstance, which only Prepare sets.
        /// </summary>
        public static ValriRexInstance FastLoad(PatternInstance instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }

            return new ValriRexInstance(instance);
        }

        private void Prepare(PatternInstance instance)
        {
            // Set before the generators run because AutoPopOverAttributes calls the parameterless
            // AllAttributes, which reads this field.
            _currentInstance = instance;

            if (!m_Prepared)
            {                
                PrepareAll();

                // One metadata collection is shared by both generators, links first and popovers
                // second.
                BaseCollection<AttributeMetadataNode> attMetadata = new BaseCollection<AttributeMetadataNode>();                
                
                AutoLinkAttributes(instance, attMetadata);
                AutoPopOverAttributes(instance, attMetadata);
                m_Prepared = true;
            }
        }

        private void AutoLinkAttributes(PatternInstance instance, BaseCollection<AttributeMetadataNode> attMetadata)
        {
            AutoLinkGenerator genLinks = new AutoLinkGenerator();

            // Runs only when the model's general setting GenerateAutoLinksInTransaction is true
            // and the form has an attribute collection.
            if ((bool)SELDAZOGeneralSettings.Get(instance.Model).GetPropertyValue("GenerateAutoLinksInTransaction") && TrnForm.Attributes != null)
            {
                foreach (AttributeElement att in AllAttributes(instance))
                {
                    // Skips the root level's description attribute. When the root has no
                    // description attribute, the condition is false for every attribute and no
                    // links are generated.
                    if (ParentObject.Structure.Root.DescriptionAttribute != null && att.Attribute != ParentObject.Structure.Root.DescriptionAttribute.Attribute)
                    {
                        genLinks.GenerateLink(att, att.Instance.Model, attMetadata);
                    }
                }
            }
        }

        private void AutoPopOverAttributes(PatternInstance instance, BaseCollection<AttributeMetadataNode> attMetadata)
        {
            AutoPopOverGenerator genUsePopOver = new AutoPopOverGenerator();

            if (TrnForm.Attributes != null)
            {
                foreach (AttributeElement att in AllAttributes())
                {
                    // Popovers are generated only for attributes that the transaction's root
                    // structure level contains, as reported by ContainsAttribute with its second
                    // argument true.
                    if (TrnForm.Parent.ParentObject.Structure.Root.ContainsAttribute(att.Attribute, true))
                    {
                        genUsePopOver.GeneratePopOver(att, att.Instance.Model, attMetadata);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty collection rather than throwing when no pattern instance has been
        /// attached by Prepare.
        /// </summary>
        public BaseCollection<AttributeElement> AllAttributes()
        {
            if (this._currentInstance != null)
                 return AllAttributes(this._currentInstance);
            return new BaseCollection<AttributeElement>();
        }

        public BaseCollection<AttributeElement> AllAttributes(PatternInstance patternInstance)
        {
            BaseCollection<AttributeElement> attributes = new BaseCollection<AttributeElement>();
            // The XPath "//attribute" selects attribute elements at any depth of the pattern part,
            // not only direct children.
            IEnumerable<PatternInstanceElement> elementsAttribute = patternInstance.PatternPart.SelectElements("//attribute");

            foreach (PatternInstanceElement element in elementsAttribute)
            {
                // Each raw element is turned into its typed AttributeElement through path
                // resolution, so an element whose path does not resolve makes GetElement throw.
                attributes.Add(TrnForm.Instance.GetElement<AttributeElement>(element));
            }
            return attributes;
        }
        #endregion

        private void PrepareAll()
        {
        }

        #region IGet Section Helper/Grid Setting/Themed Object
        /// <summary>
        /// Maps an element to a theme helper by its kind: level grid, level free style, or
        /// attributes section (tabular or summary by IsTabular). Any other kind defers to its
        /// parent. The instance's own Parent is null, so a chain that reaches the instance without
        /// a match throws NotImplementedException.
        /// </summary>
        public ITabularSectionThemeHelper GetItemHelper(IK2BInstanceElement elem)
        {
            if (elem is LevelGridElement)
                return TrnGridSectionThemeHelper.getInstance();
            if (elem is LevelFreeStyleElement)
                return TrnFreeStyleThemeHelper.getInstance();
            if (elem is AttributesInFormSectionElement)
            {
                if ((elem as AttributesInFormSectionElement).IsTabular)
                    return TrnTabularSectionThemeHelper.getInstance();
                else
                    return TrnSummarySectionThemeHelper.getInstance();
            }
            if (elem.Parent != null)
                return GetItemHelper(elem.Parent);
            else
                throw new NotImplementedException("Item Helper Factory");
        }

        /// <summary>
        /// The element argument is not used. The transaction grid settings are returned when they
        /// implement TData, otherwise default(TData), which is null for reference types.
        /// </summary>
        public TData GetGridSettings<TData>(IK2BInstanceElement intanceElement) where TData : IGridDisplaySettings
        {
            IGridDisplaySettings data = Settings.Grid.TrnGrid;
            if (data is TData)
                return (TData)data;
            return default(TData);
        }

        public TData GetObjectTheme<TData>(IK2BInstanceElement k2bInstanceElement) where TData : class
        {
            // Cast through object, so a TData that does not match the transaction theme's type
            // throws InvalidCastException, while a null theme comes back as null.
            return (TData)(object)this.Settings.Theme.Transaction;
        }

        public bool IsGeneratingResponsive
        {
            get
            {
                Transaction trn = ParentObject;
                var gxinstance = K2BPattern.EntityServices.Instance.GetInstance(trn);

                // When the transaction has an associated GarroTix instance, its answer is used.
                // Otherwise the form counts as responsive exactly when the transaction's
                // WebFormDefaults property is 0.
                var es = gxinstance != null ? GarroTixInstance.FastLoad(gxinstance) : null;
                if (es != null)
                    return es.IsGeneratingResponsive;
                else
                    return trn.GetPropertyValue<int>("WebFormDefaults") == 0;
            }
        }
        #endregion

        /// <summary>
        /// Lazy iterator: nothing is selected until enumeration, and each element is resolved
        /// through GetElement&lt;T&gt;, which throws on a path outside the instance or an element
        /// of the wrong type.
        /// </summary>
        public IEnumerable<T> SelectElements<T>(string xpath)
            where T : class
        {
            foreach (PatternInstanceElement element in _currentInstance.PatternPart.SelectElements(xpath))
            {
                yield return GetElement<T>(element);
            }
        }

        public IEnumerable<IDataItemWithControlInfo> GetDataItemInFormElements()
        {
            // Union drops duplicates by default equality, so a data item present both as attribute
            // and among the form variables appears once.
            return AllAttributes().Cast<IDataItemWithControlInfo>().Union(this.TrnForm.GetAllVariablesInFormSection());
        }
        
        public ValriRexInstance(KBModel model)
        {
            // Only the model and its root module are set here; Id, Name and ParentObject stay at
            // their defaults until LoadFrom fills them.
            m_Model = model;
            m_Module = model.RootModule;

            Initialize();
        }

        /// <summary>
        /// The chained model constructor runs Initialize first, and LoadFrom then initializes again
        /// before reading the instance.
        /// </summary>
        public ValriRexInstance(PatternInstance instance) :
            this(instance.Model)
        {
            LoadFrom(instance);
        }

        public void Initialize()
        {
            // Placeholder name kept until LoadFrom(PatternInstanceElement) copies the element's
            // name.
            m_ElementName = "<Unknown>";
            m_Theme = null;
            m_ThemeReference = null;
            // While this is true, SaveTo does not write ThemeReference.
            m_IsThemeDefault = true;

            m_TrnForm = new TrnFormElement();
            // Back-link from the form to this instance; the TrnForm setter keeps it for
            // replacement forms.
            m_TrnForm.Parent = this;
        }

        #region Public Members

        public KBModel Model
        {
            get { return m_Model; }
        }

        public Module Module
        {
            get { return m_Module; }
        }

        public int Id
        {
            get { return m_Id; }
        }

        public string Name
        {
            get { return m_Name; }
            internal set { m_Name = value; }
        }

        public Transaction ParentObject
        {
            get { return m_ParentObject; }
            private set { m_ParentObject = value; }
        }


        #endregion

        #region IK2BInstanceElement Members

        /// <summary>
        /// The instance is the root of the element tree: both Instance views return itself and both
        /// Parent views return null.
        /// </summary>
        ValriRexInstance IValriRexInstanceElement.Instance
        {
            get { return this; }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return this; }
        }

        /// <summary>
        /// Casts this through object, so TData must be a type this class is or implements, or
        /// InvalidCastException is thrown.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)this;
        }

        IValriRexInstanceElement IValriRexInstanceElement.Parent
        {
            get { return null; }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return null; }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion



        internal string ElementName
        {
            get { return m_ElementName; }
        }

        #region Theme

        public Theme Theme
        {
            get
            {
                // Resolved lazily from the stored reference on the first read and then kept; with
                // no reference the getter returns null.
                if (m_Theme == null && m_ThemeReference != null)
                {
                    m_Theme = (Theme)m_ThemeReference.GetKBObject(Model);
                }

                return m_Theme;
            }
            set
            {
                m_Theme = value;
                // Setting any value, null included, marks the theme as non-default. Null also
                // clears the reference, and SaveAttribute then skips the null, leaving the
                // element's ThemeReference as it was.
                m_ThemeReference = (m_Theme != null ? new KBObjectReference(m_Theme) : null);
                m_IsThemeDefault = false;
            }
        }

        public string ThemeName
        {
            get
            {
                return (Theme != null ? Theme.Name : null);
            }
        }

        #endregion

        public TrnFormElement TrnForm
        {
            get { return m_TrnForm; }
            set
            {
                // A null form is refused so that the back-link assignment and later GetElement
                // calls always have a form to use.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_TrnForm = value;
                m_TrnForm.Parent = this;
            }
        }

        #region Private Members

        #region Attributes

        readonly KBModel m_Model;
        Module m_Module;
        int m_Id;
        string m_Name;
        protected string m_ElementName;
        Theme m_Theme;
        KBObjectReference m_ThemeReference;
        bool m_IsThemeDefault;
        Transaction m_ParentObject;
        TrnFormElement m_TrnForm;    
        string m_InternalPath;
        #endregion

        #region Load and Save Methods

        private void LoadFrom(PatternInstance instance)
        {
            // Resets all element state before copying id, name and module from the pattern
            // instance.
            Initialize();

            m_Id = instance.Id;
            m_Name = instance.Name;
            m_Module = instance.Module;
            LoadFrom(instance.PatternPart.RootElement);

            // Set after the element tree is read; the cast throws if the instance's KB object is
            // not a Transaction.
            ParentObject = (Transaction)instance.KBObject;
        }

        public void SaveTo(PatternInstance instance)
        {
            SaveTo(instance.PatternPart.RootElement);
        }        

        #endregion

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }
        
        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Recorded before the type check, so even an element that is then rejected leaves its
            // path stored here.
            this.InternalPath = element.InternalPath;

            if (element.Type != "Instance")
            {
                throw new PatternInstanceException(
                    String.Format(
                        "Objects of class '{0}' can only be loaded from elements of type '{1}'",
                        this.GetType().FullName, "Instance"));
            }

            Initialize();

            m_ElementName = element.Name;
            // Theme is not resolved here: only the reference is kept, and the Theme getter loads
            // the object on first use.
            m_ThemeReference = element.Attributes.GetPropertyValue<KBObjectReference>("ThemeReference");

            // The default flag comes from the element's "Theme" property, while the value is read
            // from "ThemeReference".
            m_IsThemeDefault = element.Attributes.IsPropertyDefault("Theme");

            // If no child is named "TrnForm", the empty form created by Initialize remains; if
            // several are, the last one read replaces the earlier ones.
            foreach (PatternInstanceElement child in element.Children)
            {
                if (child.Name == "TrnForm")
                {
                    TrnFormElement trnForm = new TrnFormElement();
                    trnForm.LoadFrom(child);
                    TrnForm = trnForm;
                }
            }
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element.Type != "Instance")
            {
                throw new PatternInstanceException(
                    String.Format(
                        "Objects of class '{0}' can only be saved to elements of type '{1}'",
                        this.GetType().FullName, "Instance"));
            }

            element.Initialize();

            // The serializing flag stays set on the element's attributes while the theme and form
            // are written, and is reset at the end.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            SaveAttribute(element, "ThemeReference", m_ThemeReference, m_IsThemeDefault);

            if (m_TrnForm != null)
            {
                // The form is written into the element's child named "TrnForm", the same name that
                // LoadFrom looks for.
                PatternInstanceElement trnFormElement = element.Children["TrnForm"];
                m_TrnForm.SaveTo(trnFormElement);
            }

            // Taken after writing, so InternalPath matches the element this object was last saved
            // to.
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes only a non-default, non-null value; otherwise the attribute on the element is not
        /// touched.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        /// <summary>
        /// Copies only the theme and a cloned form. Id, Name, ParentObject, ElementName and
        /// InternalPath are not carried over. Assigning Theme through its setter marks the clone's
        /// theme as non-default even when the source was default.
        /// </summary>
        public ValriRexInstance Clone()
        {
            return new ValriRexInstance(Model)
            {
                Theme = Theme,
                TrnForm = TrnForm.Clone(),
            };
        }

        IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region GetElement Methods

        public TElement GetElement<TElement>(PatternInstanceElement element)
            where TElement : class
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            string internalPath = element.InternalPath;

            // For example, "/instance/TrnForm/x" splits into ["instance", "TrnForm", "x"]; empty
            // entries from leading or doubled slashes are dropped.
            List<string> path = new List<string>(internalPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

            // The first segment must be exactly "instance" in lower case; a path with no segments
            // also throws.
            if (path.Count < 1 || path[0] != "instance")
            {
                throw new PatternInstanceException(
                    String.Format(
                        "Element with path {0} not found in instance", element.Path));
            }

            path.RemoveAt(0);   // Remove the first Element

            object retElement = GetElement(path);

            // A null result passes through as null; only a non-null result of the wrong type
            // throws.
            if (retElement != null && !(retElement is TElement))
            {
                throw new PatternInstanceException(
                    String.Format(
                        "Element with path {0} is not of type {1}", internalPath, typeof(TElement).FullName));
            }

            return (TElement)retElement;
        }

        #region Path

        #region Child Path Parse Methods

        /// <summary>
        /// Captures a word-character name and an optional bracketed number, as in "Level[2]".
        /// </summary>
        private static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");

        /// <summary>
        /// Parses one path segment. For example, "Level[2]" gives name "Level" and index 1, and
        /// "TrnForm" gives index 0. If the name group is empty the whole segment is kept as the
        /// name, and digits too large for Int32 leave the index at 0.
        /// </summary>
        internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
        {
            Match match = ms_Regex.Match(childPath);

            childName = childPath;

            if (match.Groups["name"].Length > 0)
            {
                childName = match.Groups["name"].Value;
            }

            childIndex = 0;

            if (match.Groups["index"].Length > 0)
            {
                int matchValue;
                if (Int32.TryParse(match.Groups["index"].Value, out matchValue))
                {
                    childIndex = matchValue - 1; // Las colecciones empiezan con indice 0
                }
            }
        }

        #endregion

        /// <summary>
        /// Takes the first segment off the caller's list, which is therefore changed, and hands the
        /// rest to the matching child. An empty path means the instance itself.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }

            string childName;
            int childIndex;

            ParseChildPath(path[0], out childName, out childIndex);
            path.RemoveAt(0); // Remove Child we are trying to get

            // Only "TrnForm" is recognized and any index in that segment is ignored; every other
            // name throws.
            switch (childName)
            {
                case "TrnForm":
                    {
                        if (TrnForm != null)
                        {
                            return TrnForm.GetElement(path);
                        }
                        else
                        {
                            return null;
                        }
                    }
            }
            throw new PatternInstanceException(
                String.Format(
                    "Child '{0}' not found in '{1}'.", childName, GetType()));
        }

        #endregion

        #endregion

        #region ToString

        /// <summary>
        /// Always returns the same fixed text and includes no instance data such as Name or Id.
        /// </summary>
        public override string ToString()
        {
            return String.Format("K2B Trn Form Pattern Instance");
        }

        #endregion
    }
}
