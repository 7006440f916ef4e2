/*
 * Builds the in-memory model of a prompt pattern instance over a transaction and caches it on the
 * PatternInstance. It is the root of an element tree that is loaded from and saved to the
 * instance's pattern part. Load returns the cached object if there is one. Otherwise it builds the
 * tree, prepares it by putting standard Cancel and Insert actions in front of each prompt's
 * actions and generating pop-overs for prompt attributes, subscribes to InstanceChanged to drop
 * the cache, and stores the result. FastLoad builds the tree without preparing or caching it. The
 * class also answers theme, item-helper, grid-settings and security queries for descendant
 * elements, and resolves elements by their internal path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using StandardActivityType = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType;

namespace GarmeLin.RaltaVio
{
    public class RaltaVioInstance : IK2BInstance, IGetObjectTheme, IGetItemHelper, IGetGridSettings, IManagerSecurity, IRaltaVioInstanceElement, IK2BInstanceElement
    {
        /// <summary>
        /// Resolved from the model on each access. No copy is kept on the instance.
        /// </summary>
        public RaltaVioSettings Settings
        {
            get
            {
                return RaltaVioSettings.Get(Model);
            }
        }
        #region Load

        #region Static - Instance

        const string k_CacheProperty = "RaltaVioInstance-Object";

        /// <summary>
        /// Returns the object cached on the PatternInstance when present, so repeated loads share
        /// one prepared tree. Otherwise the object is built and prepared once. The InstanceChanged
        /// subscription resets the cache property, so the next Load after a change rebuilds the
        /// tree.
        /// </summary>
        public static RaltaVioInstance Load(PatternInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            RaltaVioInstance cached = instance.GetPropertyValue<RaltaVioInstance>(k_CacheProperty);
            if (cached != null)
            {
                return cached;
            }

            RaltaVioInstance InstanceElem = new RaltaVioInstance(instance);

            EventsHandlers.CheckCurrentModel(instance.Model);

            InstanceElem.Prepare(instance);

            instance.PatternPart.InstanceChanged += InstanceElem.AssociatedInstance_InstanceChanged;

            instance.SilentSetPropertyValue(k_CacheProperty, InstanceElem);

            return InstanceElem;
        }

        /// <summary>
        /// Builds a new tree on every call. It does no model check, no preparation, no cache lookup
        /// and no change subscription, so the prompts get none of the standard actions that
        /// PrepareAll adds.
        /// </summary>
        public static RaltaVioInstance FastLoad(PatternInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            RaltaVioInstance InstanceElem = new RaltaVioInstance(instance);
            return InstanceElem;
        }

        /// <summary>
        /// Guards Prepare so that actions are not added to the same tree twice.
        /// </summary>
        bool m_Prepared;

        private void Prepare(PatternInstance instance)
        {
            if (!m_Prepared)
            {
                PrepareAll();

                AutoPopOverAttributes(instance);
                m_Prepared = true;
            }
        }

        /// <summary>
        /// Runs the pop-over generator over every attribute under the prompts. All calls share one
        /// hashElems collection.
        /// </summary>
        private void AutoPopOverAttributes(PatternInstance instance)
        {
            BaseCollection<AttributeMetadataNode> hashElems = new BaseCollection<AttributeMetadataNode>();
            AutoPopOverGenerator generator = new AutoPopOverGenerator();
            if (this?.Transaction?.Prompts != null)
            {
                foreach (AttributeElement attElement in AllAttributes(instance))
                    generator.GeneratePopOver(attElement, attElement.Instance.Model, hashElems);
            }
        }

        /// <summary>
        /// Selects the pattern-part elements at //prompt/attribute and maps each one to its loaded
        /// AttributeElement through the path lookup in GetElement.
        /// </summary>
        public BaseCollection<AttributeElement> AllAttributes(PatternInstance patternInstance)
        {
            BaseCollection<AttributeElement> attributes = new BaseCollection<AttributeElement>();

            foreach (PatternInstanceElement attElem in patternInstance.PatternPart.SelectElements("//prompt/attribute"))
            {
                attributes.Add(Transaction.Instance.GetElement<AttributeElement>(attElem));
            }

            return attributes;
        }

        /// <summary>
        /// For each prompt, makes sure Events exists and then prepends the standard actions. Cancel
        /// is prepended first and Insert after it, so the result is Insert, Cancel, then the
        /// prompt's own actions. Cancel depends on the Cancel DefaultMode setting. Insert depends
        /// on the prompt's Modes.Insert.
        /// </summary>
        private void PrepareAll()
        {
            foreach (PromptElement prompt in Transaction.Prompts)
            {
                if (prompt.Events == null)
                {
                    prompt.Events = new EventsElement();
                }
                if (prompt.Instance.Settings.StandardActions.Cancel.DefaultMode)
                {
                    SettingsActionElement st = Settings.StandardActions.Cancel;
                    // Cancel is placed at the bottom and has no condition and no target object.
                    // Caption, tooltip, images, button class and alternate text are merged with
                    // the Cancel action settings.
                    ActionElement action = new ActionElement("Cancel");
                    {
                        action.EventNameSet = true;
                        action.EventName = "Cancel";
                        action.EventAlreadyDefined = false;
                        action.Condition = string.Empty;
                        action.Gxobject = null;
                        action.Caption = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Caption, st.Caption);
                        action.Tooltip = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Tooltip, st.Tooltip);
                        action.Image = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Image, st.Image);
                        action.DisabledImage = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.DisabledImage, st.DisabledImage);
                        action.ButtonClass = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.ButtonClass, st.ButtonClass);
                        action.AlternateText = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.AlternateText, st.AlternateText);
                        action.Layout = "Bottom";
                    }
                    if (prompt.Actions == null)
                    {
                        prompt.Actions = new ActionsElement();
                    }
                    AddBeginAction(prompt, action);
                }
                // Standard Action Insert
                if (prompt.Modes.Insert)
                {
                    SettingsActionElement st = Settings.StandardActions.Insert;
                    ActionElement action = new ActionElement("Insert");
                    {
                        action.Layout = st.Layout;
                        action.EventNameSet = true;
                        // With Name "Insert" this gives the event name "'DoInsert'".
                        action.EventName = string.Format(CultureInfo.InvariantCulture, "'Do{0}'", action.Name);
                        action.EventAlreadyDefined = false;
                        action.EventBeginCode = "Do 'PrepareTransaction'";
                        action.Condition = prompt.Modes.InsertCondition;
                        action.Caption = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Caption, st.Caption);
                        // The caption is merged twice: first with the Insert caption from the
                        // settings, then with this instance's Name.
                        action.Caption = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Caption, Name);
                        action.Target = "Standard";
                        action.Tooltip = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Tooltip, st.Tooltip);
                        action.Image = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.Image, st.Image);
                        action.DisabledImage = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.DisabledImage, st.DisabledImage);
                        action.ButtonClass = st.ButtonClass;
                        action.ObjectName = Transaction.Transaction.Name;
                        action.ModuleName = Transaction.Transaction.QualifiedName.ModuleName;
                        action.AlternateText = GarmeLin.SELDAZO.Common.Helper.MergeProperty(action.AlternateText, st.AlternateText);
                        // Security data is attached only when the prompt asks for it. Otherwise
                        // the action is marked with StandardActivityType.None.
                        if (prompt.GenerateStandardActionsSecurity)
                        {
                            action.ActivityName = InsertUserActivityProperty.Instance.GetValue(Transaction.Transaction);
                            action.TransactionName = prompt.RelatedTransactionName;
                            action.StandardActivityType = StandardActivityType.Insert;
                            action.EntityName = prompt.EntitySecurityName;
                        }
                        else
                        {
                            action.StandardActivityType = StandardActivityType.None;
                        }

                        action.ShowInExtraSmall = st.ShowInExtraSmall;
                        action.ShowInSmall = st.ShowInSmall;
                        action.ShowInMedium = st.ShowInMedium;
                        action.ShowInLarge = st.ShowInLarge;
                        action.Arguments = Helpers.TransactionArgumentHelper.SetTransactionStandardArguments(prompt, Transaction.Transaction);
                    }
                    if (prompt.Actions == null)
                    {
                        prompt.Actions = new ActionsElement();
                    }
                    AddBeginAction(prompt, action);
                }
            }
        }

        /// <summary>
        /// Puts the action first. It copies the current items, replaces Actions with a new
        /// collection, adds the action, and then re-adds the copied items in their original order.
        /// </summary>
        private void AddBeginAction(PromptElement promptElement, ActionElement action)
        {
            if (promptElement.Actions != null)
            {
                BaseCollection<IRaltaVioInstanceElement> tmp_collection = new BaseCollection<IRaltaVioInstanceElement>(promptElement.Actions.Items);
                promptElement.Actions = new ActionsElement();
                promptElement.Actions.Add(action);
                foreach (IRaltaVioInstanceElement elem in tmp_collection)
                {
                    promptElement.Actions.Add(elem);
                }
            }
            else
            {
                promptElement.Actions = new ActionsElement();
                promptElement.Actions.Add(action);
            }
        }

        /// <summary>
        /// Drops the cached instance so the next Load rebuilds it from the changed pattern part.
        /// </summary>
        private void AssociatedInstance_InstanceChanged(object sender, InstanceChangedEventArgs args)
        {
            args.Instance.ResetProperty(k_CacheProperty);
        }


        #endregion

        #endregion

        public T GetObjectTheme<T>(IK2BInstanceElement k2bInstanceElement) where T : class
        {
            return Settings.Theme.Prompt as T;
        }

        /// <summary>
        /// The checks run in order. An element whose parent is an AttributesElement gets the grid
        /// helper. Fixed data and filter elements get their own helpers. An attributes section gets
        /// the top helper only when Layout is "Top", and any other layout gets the bottom helper.
        /// Anything else asks its parent, and reaching the root, whose Parent is null, throws.
        /// </summary>
        public GarmeLin.SELDAZO.Common.Item.ITabularSectionThemeHelper GetItemHelper(IK2BInstanceElement elem)
        {
            if (elem.Parent is AttributesElement)
            {
                return Helpers.Item.PromptGridItemHelper.getInstance();
            }
            else if (elem is FixedDataElement)
            {
                return Helpers.Item.PromptFixedDataItemHelper.getInstance();
            }
            else if (elem is FilterElement)
            {
                return Helpers.Item.PromptFilterItemHelper.getInstance();
            }
            else if (elem is AttributesSectionElement)
            {
               if((elem as AttributesSectionElement).Layout == "Top")
                    return Helpers.Item.PromptAttributesSectionTopItemHelper.getInstance();
               else
                    return Helpers.Item.PromptAttributesSectionBottomItemHelper.getInstance();

            }

                if (elem.Parent != null)
                {
                    return GetItemHelper(elem.Parent);
                }

            throw new NotImplementedException("Item Helper Factory");
        }

        /// <summary>
        /// Casts through object to T. If T does not match the runtime type of the prompt grid
        /// settings, an InvalidCastException is thrown.
        /// </summary>
        public T GetGridSettings<T>(IK2BInstanceElement intanceElement) where T : IGridDisplaySettings
        {
            return (T)(object)Settings.Grid.PromptGrid;
        }


        private int _autoNumber = 0;

        /// <summary>
        /// Increments before returning, so the first read after ResetAutoNumber gives 1, then 2,
        /// and so on.
        /// </summary>
        public int GetNextNumber
        {
            get
            {
                _autoNumber++;
                return _autoNumber;
            }
        }

        public void ResetAutoNumber()
        {
            _autoNumber = 0;
        }
        /// <summary>
        /// Only "Insert" maps to an activity type. Every other activity, "List" included, gives an
        /// empty string.
        /// </summary>
        public string SecurityActivityType(string activity)
        {
            switch (activity)
            {
                 case "Insert":
                    return "Insert";
                default:
                    return "";
            }
        }

        /// <summary>
        /// "List" and "Insert" count as standard security activities. Everything else does not.
        /// </summary>
        public bool IsStandardSecurityActivity(string activity)
        {
            switch (activity)
            {
                case "List":
                    return true;
                case "Insert":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True while WebFormDefaults holds its Initialize default, "Responsive Web Design".
        /// </summary>
        public bool IsGeneratingResponsive
        {
            get
            {
                return WebFormDefaults == RaltaVioInstance.WebFormDefaultsValue.ResponsiveWebDesign;
            }
        }

        public static class WebFormDefaultsValue
        {
            public const string ResponsiveWebDesign = "Responsive Web Design";
            public const string PreviousVersionsCompatible = "Previous versions compatible";
        }


        /// <summary>
        /// Starts at the model's root module. The PatternInstance constructor replaces that with
        /// the instance's own module during LoadFrom.
        /// </summary>
        public RaltaVioInstance(KBModel model)
        {
            m_Model = model;
            m_Module = model.RootModule;

            Initialize();
        }

        public RaltaVioInstance(PatternInstance instance) : this(instance.Model)
        {
            LoadFrom(instance);
        }

        /// <summary>
        /// Resets the serialized values and their default flags, and sets a fresh empty
        /// TransactionElement parented to this. Id, Name and Module are left alone, so the
        /// Initialize inside LoadFrom(element) keeps what LoadFrom(instance) has just set.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";

            m_AssociatedContext = "";
            m_IsAssociatedContextDefault = true;

            m_WebFormDefaults = RaltaVioInstance.WebFormDefaultsValue.ResponsiveWebDesign;
            m_IsWebFormDefaultsDefault = true;

            m_Theme = null;
            m_ThemeReference = null;
            m_IsThemeDefault = true;

            m_Transaction = new TransactionElement();
            m_Transaction.Parent = this;

        }
        private readonly KBModel m_Model;
        private Module m_Module;
        private int m_Id;
        private string m_Name;

        public KBModel Model
        {
            get
            {
                return m_Model;
            }
        }

        public Module Module
        {
            get
            {
                return m_Module;
            }
        }

        public int Id
        {
            get
            {
                return m_Id;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            internal set
            {
                m_Name = value;
            }
        }

        private Transaction m_ParentObject = null;

        public Transaction ParentObject
        {
            get
            {  return m_ParentObject; }
            private set
            {  m_ParentObject = value; }
        }


        /// <summary>
        /// This is the root of the element tree. It is its own Instance and has no Parent.
        /// </summary>
        RaltaVioInstance IRaltaVioInstanceElement.Instance
        {
            get
            {
                return this;
            }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            get
            {
                return this;
            }
        }

        public T GetInstance<T>() where T : class
        {
            return this as T;
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
        {
            get
            {
                return null;
            }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get
            {
                return null;
            }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }


        protected string m_ElementName;

        internal string ElementName
        {
            get
            {
                return m_ElementName;
            }
        }
        private string m_AssociatedContext;
        private bool m_IsAssociatedContextDefault;

        private string m_WebFormDefaults;
        private bool m_IsWebFormDefaultsDefault;
        private Theme m_Theme;
        private KBObjectReference m_ThemeReference;
        private bool m_IsThemeDefault;
        private TransactionElement m_Transaction;

        public string AssociatedContext
        {
            get
            {
                return m_AssociatedContext;
            }
            set
            {

                m_AssociatedContext = value;
                m_IsAssociatedContextDefault = false;

            }
        }

        public string WebFormDefaults
        {
            get
            {
                return m_WebFormDefaults;
            }
            set
            {

                m_WebFormDefaults = value;
                m_IsWebFormDefaultsDefault = false;
            }
        }

        /// <summary>
        /// Resolves the theme from the stored reference on first access and caches it. With neither
        /// a theme nor a reference, it returns null.
        /// </summary>
        public Theme Theme
        {
            get
            {
                if ((m_Theme == null) && (m_ThemeReference != null))
                {
                    m_Theme = (Theme)m_ThemeReference.GetKBObject(Model);
                }
                return m_Theme;
            }
            set
            {

                // Keeps the object and its reference in step. Null clears both.
                m_Theme = value;
                m_ThemeReference = value != null ? new KBObjectReference(value) : null;
                m_IsThemeDefault = false;
            }
        }

        public string ThemeName
        {
            get
            {
                return Theme == null ? null : Theme.Name;
            }
        }


        /// <summary>
        /// Rejects null, and re-parents the assigned element to this instance so that descendants
        /// can reach it.
        /// </summary>
        public TransactionElement Transaction
        {
            get
            {
                return m_Transaction;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_Transaction = value;
                m_Transaction.Parent = this;
            }
        }

        /// <summary>
        /// Copies id, name and module before loading the root element, then casts the instance's KB
        /// object to Transaction. A KB object of another type makes the cast throw.
        /// </summary>
        private void LoadFrom(PatternInstance instance)
        {
            this.Initialize();
            m_Id = instance.Id;
            m_Name = instance.Name;
            m_Module = instance.Module;
            LoadFrom(instance.PatternPart.RootElement);
            this.ParentObject = (Transaction)instance.KBObject;
        }

        public void SaveTo(PatternInstance instance)
        {
            SaveTo(instance.PatternPart.RootElement);
        }

        private string m_InternalPath;

        public string InternalPath
        {
            get
            {
                return m_InternalPath;
            }
            internal set
            {
                m_InternalPath = value;
            }
        }

        /// <summary>
        /// Reads the instance attributes and their default flags, then loads the child elements.
        /// Only a child named "transaction" is recognised. Other children are ignored, and if
        /// several transaction children exist, the last one loaded wins.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "Instance")
            {
                throw new PatternInstanceException(
                    string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                  this.GetType().FullName, "Instance"));
            }
            this.Initialize();
            this.m_ElementName = element.Name;
            this.m_AssociatedContext = element.Attributes.GetPropertyValue<string>("associatedContext");
            this.m_IsAssociatedContextDefault = element.Attributes.IsPropertyDefault("associatedContext");
            this.m_WebFormDefaults = element.Attributes.GetPropertyValue<string>("webFormDefaults");
            this.m_IsWebFormDefaultsDefault = element.Attributes.IsPropertyDefault("webFormDefaults");
            this.m_ThemeReference = element.Attributes.GetPropertyValue<KBObjectReference>("ThemeReference");
            this.m_IsThemeDefault = element.Attributes.IsPropertyDefault("Theme");

            foreach (PatternInstanceElement child in element.Children)
            {
                switch (child.Name)
                {
                    case "transaction":
                        {
                            TransactionElement elem = new TransactionElement();
                            elem.LoadFrom(child);
                            this.Transaction = elem;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clears the root element and writes only the non-default, non-null attributes, with the
        /// serializing flag set around the writes. It then saves the transaction into the child
        /// named "transaction" and records the element's internal path.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "Instance")
            {
                throw new PatternInstanceException(
                    string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                  this.GetType().FullName, "Instance"));
            }

            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            this.SaveAttribute(element, "associatedContext", this.m_AssociatedContext, this.m_IsAssociatedContextDefault);
            this.SaveAttribute(element, "webFormDefaults", this.m_WebFormDefaults, this.m_IsWebFormDefaultsDefault);
            this.SaveAttribute(element, "ThemeReference", this.m_ThemeReference, this.m_IsThemeDefault);

            if (this.m_Transaction != null)
            {
                PatternInstanceElement child = element.Children["transaction"];
                this.m_Transaction.SaveTo(child);
            }
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Skips values that are still default or are null, so they read back as default on the
        /// next load.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if ((!isAttDefault) && (attValue != null))
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        /// <summary>
        /// The clone shares the Model but gets a deep copy of the transaction. It is given values
        /// through setters, so they are all marked non-default. Id and Name are not copied, and
        /// Module stays the model's root module.
        /// </summary>
        public RaltaVioInstance Clone()
        {
            RaltaVioInstance clone = new RaltaVioInstance(Model);
            {
                clone.AssociatedContext = this.AssociatedContext;
                clone.WebFormDefaults = this.WebFormDefaults;
                clone.Theme = this.Theme;
                clone.Transaction = this.Transaction.Clone();
            }
            return clone;
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Splits the internal path on "/", requires the first segment to be "instance", and walks
        /// the remaining segments down from this root. For example,
        /// "/instance/transaction/prompt[1]" becomes ["transaction", "prompt[1]"]. A found object
        /// of another type throws, but a null result is returned as null.
        /// </summary>
        public TElement GetElement<TElement>(PatternInstanceElement element) where TElement : class
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            string absolutePath = element.InternalPath;

            List<string> matches = new List<string>(absolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            if (matches.Count < 1 || matches[0] != "instance")
            {
                throw new PatternInstanceException(string.Format(CultureInfo.InvariantCulture, "Element with path {0} not found in instance", element.Path));
            }
            matches.RemoveAt(0);

            object obj = GetElement(matches);
            if (obj != null && !(obj is TElement))
            {
                throw new PatternInstanceException(string.Format(CultureInfo.InvariantCulture, "Element with path {0} is not of type {1}", absolutePath, typeof(TElement).FullName));
            }
            return (TElement)obj;
        }

        /// <summary>
        /// Matches a name made of word characters, optionally followed by a bracketed one-based
        /// index.
        /// </summary>
        static private Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");

        /// <summary>
        /// Turns a one-based bracket index into a zero-based one. "prompt[2]" gives name "prompt"
        /// and index 1, and "prompt" gives index 0. When the name group is empty, the whole input
        /// is kept as the name.
        /// </summary>
        internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
        {
            Match oMatch = ms_Regex.Match(childPath);

            childName = childPath;
            if (oMatch.Groups["name"].Length > 0)
            {
                childName = oMatch.Groups["name"].Value;
            }

            childIndex = 0;
            if ((oMatch.Groups["index"].Length > 0) && int.TryParse(oMatch.Groups["index"].Value, out childIndex))
            {
                childIndex -= 1;
            }
        }

        /// <summary>
        /// Consumes the first path segment, so the caller's list is shortened. "transaction" passes
        /// the rest of the path on to the transaction element. Any other name throws.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }

            string childName = String.Empty;
            int childIndex = 0;
            RaltaVioInstance.ParseChildPath(path[0], out childName, out childIndex);
            path.RemoveAt(0);

            if (childName == "transaction")
            {
                return Transaction != null ? Transaction.GetElement(path) : null;
            }
            
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.",
                childName, this.GetType()));
        }

        /// <summary>
        /// A fixed label. No instance data is included.
        /// </summary>
        public override string ToString()
        {
            return "K2B Prompt Pattern Instance";
        }
    }

}
