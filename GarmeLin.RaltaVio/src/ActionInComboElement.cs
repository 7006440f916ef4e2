/*
 * Holds the settings of one action shown inside a combo action group and hands them to shared
 * generation code through the overridden Get* methods of its base class. Each setting is a field
 * paired with a flag that stays true until a property setter, or a load that finds the stored
 * attribute non-default, marks it as explicitly set. LoadFrom resets everything with Initialize,
 * reads the "arguments" child and each attribute from a pattern instance element, and keeps that
 * element so ItemProperties can read its attribute bag; SaveTo writes back only values whose flag
 * is false. Instance, Gxobject and several Get* methods walk up through Parent, so the element
 * must be attached to a ComboActionElement before they are used.
 */
namespace GarmeLin.RaltaVio
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Objects;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.SELDAZO.Common;
    using GarmeLin.SELDAZO.Common.CommonElements;
    using GarmeLin.SELDAZO.Common.Item;
    using System;
    using System.Collections.Generic;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The explicit interface members further down forward to Parent, Instance and Clone, so both
    /// instance-element interfaces see the same parent chain as the public members.
    /// </summary>
    public class ActionInComboElement : CommonActionInCombo, IRaltaVioInstanceElement, IK2BInstanceElement
    {
        #region Variables

        /// <summary>
        /// The pattern element last passed to LoadFrom. It stays null for an element built by a
        /// constructor or by Clone, so ItemProperties throws a NullReferenceException until
        /// LoadFrom has run.
        /// </summary>
        private PatternInstanceElement m_element;
        /// <summary>
        /// Name of the source pattern element, "&lt;Unknown&gt;" until LoadFrom copies it; SaveTo
        /// never writes it back.
        /// </summary>
        protected string m_ElementName;

        private String m_Name;
        /// <summary>
        /// Each m_Is...Default flag records whether its value is still a default. SaveAttribute
        /// skips any field whose flag is true, so a value equal to its default is still written
        /// once a setter has cleared the flag.
        /// </summary>
        private Boolean m_IsNameDefault;

        private String m_Caption;
        private Boolean m_IsCaptionDefault;

        /// <summary>
        /// Cache for the object behind m_GxobjectReference. LoadFrom fills only the reference, so
        /// the object is looked up in the model on the first read of Gxobject.
        /// </summary>
        private KBObject m_Gxobject;
        private KBObjectReference m_GxobjectReference;
        /// <summary>
        /// This flag is loaded from the "gxobject" attribute while the reference itself is loaded
        /// from "gxobjectReference"; SaveTo writes "gxobjectReference" under this same flag.
        /// </summary>
        private Boolean m_IsGxobjectDefault;

        private String m_Condition;
        private Boolean m_IsConditionDefault;

        private Boolean m_RefreshGrid;
        private Boolean m_IsRefreshGridDefault;

        private String m_EntityName;
        private Boolean m_IsEntityNameDefault;

        private String m_TransactionName;
        private Boolean m_IsTransactionNameDefault;

        private String m_StandardActivityType;
        private Boolean m_IsStandardActivityTypeDefault;

        private String m_ActivityName;
        private Boolean m_IsActivityNameDefault;

        /// <summary>
        /// Holds one of the RowSelectionValue strings; GetRowSelection may replace it with None
        /// depending on the parent's layout.
        /// </summary>
        private String m_RowSelection;
        private Boolean m_IsRowSelectionDefault;

        private Boolean m_ClearSelectionAfterActionExecution;
        private Boolean m_IsClearSelectionAfterActionExecutionDefault;

        private Boolean m_ErrorNotSelectedLines;
        private Boolean m_IsErrorNotSelectedLinesDefault;

        /// <summary>
        /// Starts as the literal "&lt;default&gt;", the same marker text that
        /// PopUpHeightValue.Default and PopUpWidthValue.Default use.
        /// </summary>
        private String m_ErrorMessage;
        private Boolean m_IsErrorMessageDefault;

        private Boolean m_ShowActionOnlyIfAvailable;
        private Boolean m_IsShowActionOnlyIfAvailableDefault;

        private String m_Target;
        private Boolean m_IsTargetDefault;

        private Boolean m_PopUpAutoresize;
        private Boolean m_IsPopUpAutoresizeDefault;

        private String m_PopUpHeight;
        private Boolean m_IsPopUpHeightDefault;

        private String m_PopUpWidth;
        private Boolean m_IsPopUpWidthDefault;

        private String m_EventBeginCode;
        private Boolean m_IsEventBeginCodeDefault;

        private String m_EventEndCode;
        private Boolean m_IsEventEndCodeDefault;

        /// <summary>
        /// Optional child element; the Arguments setter points its Parent back at this element.
        /// </summary>
        private ArgumentsElement m_Arguments;

        /// <summary>
        /// Set only through the internal Parent setter, so attaching the element to a combo is done
        /// by code inside this assembly.
        /// </summary>
        private ComboActionElement m_Parent;
        /// <summary>
        /// Copied from the pattern element on both LoadFrom and SaveTo.
        /// </summary>
        private string m_InternalPath;
        #endregion


        #region ActionProperties

        /// <summary>
        /// Most Get* overrides below hand the stored property values to the base class; those
        /// returning constants fix behaviour that this element does not expose as a setting.
        /// </summary>
        public override string GetName()
        {
            return this.Name;
        }

        public override KBObject GetGxobject()
        {
            return this.Gxobject;
        }

        public override string GetGxobjectName()
        {
            return this.GxobjectName;
        }

        /// <summary>
        /// Reads the attribute bag of the element last loaded, not the fields, so values assigned
        /// through setters after LoadFrom appear here only once they are saved into that same
        /// element.
        /// </summary>
        public override IPropertyBag ItemProperties
        {
            get { return m_element.Attributes; }
        }

        public override string GetCondition()
        {
            return this.Condition;
        }

        public override string GetActivityName()
        {
            return this.ActivityName;
        }

        public override string GetCaption()
        {
            return this.Caption;
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        /// <summary>
        /// Inside a parent whose Layout is "InGrid" the stored value is ignored. For example,
        /// RowSelection "Multiple" yields "None" under an "InGrid" parent and "Multiple" under any
        /// other layout. Parent must be set or this throws.
        /// </summary>
        public override string GetRowSelection()
        {
            if (this.Parent.Layout != "InGrid")
            {
                return this.RowSelection;
            }
            else
            {
                return RowSelectionValue.None;
            }
        }

        /// <summary>
        /// The scope is fixed; there is no stored setting for it.
        /// </summary>
        public override string GetRowSelectionScope()
        {
            return "OnlyVisibleRows";
        }

        /// <summary>
        /// The decision belongs to the grandparent and is made per model, so this needs Parent,
        /// Parent.Parent and Instance to be reachable.
        /// </summary>
        public override bool ShouldGenerateRowSelectionDeprecatedCode()
        {
            return this.Parent.Parent.ShouldGenerateDeprecatedRowSelection(this.Instance.Model);
        }
        
        /// <summary>
        /// Both conditions must hold: the stored flag and a SmoothUX value exactly equal to
        /// "SMOOTH" (ordinal, case-sensitive). For example, the flag true with any other setting
        /// value returns false.
        /// </summary>
        public override bool GetShowActionOnlyIfAvailable()
        {
            return ShowActionOnlyIfAvailable && SELDAZOGeneralSettings.Get(Instance.Model).GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// EventAlreadyDefined and EventNameSet are inherited state, not fields of this class.
        /// </summary>
        public override bool GetEventAlreadyDefined()
        {
            return this.EventAlreadyDefined;
        }

        public override bool GetEventNameSet()
        {
            return this.EventNameSet;
        }

        public override bool GetErrorNotSelectedLines()
        {
            return this.ErrorNotSelectedLines;
        }

        public override string GetErrorMessage()
        {
            return this.ErrorMessage;
        }

        /// <summary>
        /// Asks the instance about the action Name, so the result follows Name and not
        /// StandardActivityType.
        /// </summary>
        public override bool GetIsStandardSecurityActivity()
        {
            return Instance.IsStandardSecurityActivity(Name);
        }

        /// <summary>
        /// The entity security name is taken straight from EntityName.
        /// </summary>
        public override string GetEntitySecurityName()
        {
            return this.EntityName;
        }

        public override string GetRelatedTransactionName()
        {
            return this.TransactionName;
        }

        /// <summary>
        /// The security activity type comes from StandardActivityType, which defaults to
        /// StandardActivityTypeValue.None.
        /// </summary>
        public override string GetSecurityActivityType()
        {
            return this.StandardActivityType;
        }

        public override string GetTarget()
        {
            return this.Target;
        }

        public override bool GetPopUpAutoresize()
        {
            return this.PopUpAutoresize;
        }

        public override string GetPopUpWidth()
        {
            return this.PopUpWidth;
        }

        public override string GetPopUpHeight()
        {
            return this.PopUpHeight;
        }

        public override bool GetRefreshGrid()
        {
            return this.RefreshGrid;
        }
        
        /// <summary>
        /// Global refresh is never requested; only the grid refresh from RefreshGrid can be turned
        /// on.
        /// </summary>
        public override bool GetGlobalRefresh()
        {
            return false;
        }

        public override string GetEventBeginCode()
        {
            return this.EventBeginCode;
        }

        public override string GetEventEndCode()
        {
            return this.EventEndCode;
        }

        /// <summary>
        /// Climbs three levels of parents to reach the grid generation helper, so every level of
        /// that chain must be attached.
        /// </summary>
        public override IEnumerable<IGenericGridItem> GetAssociatedGridAttributes()
        {
            return this.Parent.Parent.Parent.GetGridGenerationHelper().GetGridItems();
        }
        
        /// <summary>
        /// The action is shown in every size class, with no stored setting for any of the four.
        /// </summary>
        public override bool GetShowInExtraSmall()
        {
            return true;
        }

        public override bool GetShowInSmall()
        {
            return true;
        }

        public override bool GetShowInMedium()
        {
            return true;
        }

        public override bool GetShowInLarge()
        {
            return true;
        }

        /// <summary>
        /// Confirmation is off, with an empty message, since this element stores no confirm
        /// setting.
        /// </summary>
        public override string GetConfirmMessage()
        {
            return string.Empty;
        }

        public override bool GetConfirm()
        {
            return false;
        }

        public override bool GetClearSelectionAfterActionExecution()
        {
            return this.ClearSelectionAfterActionExecution;
        }

        /// <summary>
        /// Returns the ArgumentsElement typed as CommonArguments; null when none was loaded or
        /// assigned.
        /// </summary>
        public override CommonArguments GetArguments()
        {
            return m_Arguments;
        }

        /// <summary>
        /// No transaction context is supplied for evaluating Condition.
        /// </summary>
        public override Transaction GetConditionContextTransaction()
        {
            return null;
        }

        /// <summary>
        /// Goes through the public Instance, so it carries the same requirement of an attached
        /// parent.
        /// </summary>
        public override IK2BInstance GetK2BInstance()
        {
            return this.Instance;
        }

        #endregion

        #region Constructors

		/// <summary>
		/// Leaves every flag true, so a SaveTo right after construction writes no attributes.
		/// </summary>
		public ActionInComboElement() 
		{ 
			Initialize();
		}
        
        /// <summary>
        /// Name is assigned through its setter, so the name flag becomes false and SaveTo writes
        /// "name".
        /// </summary>
        public ActionInComboElement(string name)
        {
			Initialize();
			Name = name;
		}

        /// <summary>
        /// Resets every setting and flag and drops Arguments, but leaves m_Parent, m_element and
        /// m_InternalPath as they were. LoadFrom calls this first so settings and arguments from an
        /// earlier load do not survive. ErrorNotSelectedLines is the only boolean that starts true.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";

            m_Name = "";
            m_IsNameDefault = true;

            m_Caption = "";
            m_IsCaptionDefault = true;
            
            m_Gxobject = null;
            m_GxobjectReference = null;
            m_IsGxobjectDefault = true;

            m_Condition = "";
            m_IsConditionDefault = true;

            m_RefreshGrid = false;
            m_IsRefreshGridDefault = true;

            m_EntityName = "";
            m_IsEntityNameDefault = true;

            m_TransactionName = "";
            m_IsTransactionNameDefault = true;

            m_StandardActivityType = StandardActivityTypeValue.None;
            m_IsStandardActivityTypeDefault = true;

            m_ActivityName = "";
            m_IsActivityNameDefault = true;

            m_RowSelection = RowSelectionValue.None;
            m_IsRowSelectionDefault = true;

            m_ClearSelectionAfterActionExecution = false;
            m_IsClearSelectionAfterActionExecutionDefault = true;

            m_ErrorNotSelectedLines = true;
            m_IsErrorNotSelectedLinesDefault = true;

            m_ErrorMessage = "<default>";
            m_IsErrorMessageDefault = true;

            m_ShowActionOnlyIfAvailable = false;
            m_IsShowActionOnlyIfAvailableDefault = true;

            m_Target = TargetValue.Standard;
            m_IsTargetDefault = true;

            m_PopUpAutoresize = false;
            m_IsPopUpAutoresizeDefault = true;

            m_PopUpHeight = PopUpHeightValue.Default;
            m_IsPopUpHeightDefault = true;

            m_PopUpWidth = PopUpWidthValue.Default;
            m_IsPopUpWidthDefault = true;
            
            m_EventBeginCode = "";
            m_IsEventBeginCodeDefault = true;

            m_EventEndCode = "";
            m_IsEventEndCodeDefault = true;

            m_Arguments = null;
		}

        public RaltaVioInstance Instance
        {
            // A hard cast through Parent: with no parent this throws, and a parent whose instance
            // is not a RaltaVioInstance gives an InvalidCastException.
            get { return ((IRaltaVioInstanceElement)Parent).Instance; }
        }

        #endregion

        /// <summary>
        /// Returns the typed parent, which is null while the element is unattached.
        /// </summary>
        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Unlike the public Instance, the null-conditional operator makes this return null when
        /// there is no parent instead of throwing.
        /// </summary>
        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return ((IK2BInstanceElement)Parent)?.Instance; }
        }

        /// <summary>
        /// The cast through object compiles for any reference type but throws InvalidCastException
        /// at run time unless the RaltaVioInstance is a TData; it also throws when there is no
        /// parent.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)this.Instance;
        }

        /// <summary>
        /// Everything reached through Instance depends on this link.
        /// </summary>
        public ComboActionElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return this.Parent; }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        /// <summary>
        /// Every setter below clears its default flag even when assigning the default value. For
        /// example, Name = "" makes SaveTo write "name" as an empty string, while Name = null
        /// clears the flag but SaveAttribute still writes nothing.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                m_IsNameDefault = false;
            }
        }

        public string Caption
        {
            get { return m_Caption; }
            set
            {
                m_Caption = value;
                m_IsCaptionDefault = false;
            }
        }

        /// <summary>
        /// The getter resolves the stored reference against Instance.Model only while the cache is
        /// empty, so a lookup that yields null is retried on each read. The setter replaces both
        /// object and reference together; assigning null clears both.
        /// </summary>
        public KBObject Gxobject
        {
            get
            {
                if (m_GxobjectReference != null && m_Gxobject == null)
                {
                    m_Gxobject = m_GxobjectReference.GetKBObject(Instance.Model);
                }
                return m_Gxobject;
            }
            set
            {
                m_Gxobject = value;
                m_GxobjectReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsGxobjectDefault = false;
            }
        }

        /// <summary>
        /// Null when there is no object; reading it may trigger the lazy lookup in Gxobject.
        /// </summary>
        public string GxobjectName
        {
            get { return Gxobject != null ? Gxobject.Name : null; }
        }

        public string Condition
        {
            get { return m_Condition; }
            set
            {
                m_Condition = value;
                m_IsConditionDefault = false;
            }
        }

        public Boolean RefreshGrid
        {
            get { return m_RefreshGrid; }
            set
            {
                m_RefreshGrid = value;
                m_IsRefreshGridDefault = false;
            }
        }

        public string EntityName
        {
            get { return m_EntityName; }
            set
            {
                m_EntityName = value;
                m_IsEntityNameDefault = false;
            }
        }

        public string TransactionName
        {
            get { return m_TransactionName; }
            set
            {
                m_TransactionName = value;
                m_IsTransactionNameDefault = false;
            }
        }

        public string StandardActivityType
        {
            get { return m_StandardActivityType; }
            set
            {
                m_StandardActivityType = value;
                m_IsStandardActivityTypeDefault = false;
            }
        }

        public string ActivityName
        {
            get { return m_ActivityName; }
            set
            {
                m_ActivityName = value;
                m_IsActivityNameDefault = false;
            }
        }

        public string RowSelection
        {
            get { return m_RowSelection; }
            set
            {
                m_RowSelection = value;
                m_IsRowSelectionDefault = false;
            }
        }

        public bool ClearSelectionAfterActionExecution
        {
            get { return m_ClearSelectionAfterActionExecution; }
            set
            {
                m_ClearSelectionAfterActionExecution = value;
                m_IsClearSelectionAfterActionExecutionDefault = false;
            }
        }

        public bool ErrorNotSelectedLines
        {
            get { return m_ErrorNotSelectedLines; }
            set
            {
                m_ErrorNotSelectedLines = value;
                m_IsErrorNotSelectedLinesDefault = false;
            }
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
            set
            {
                m_ErrorMessage = value;
                m_IsErrorMessageDefault = false;
            }
        }

        public bool ShowActionOnlyIfAvailable
        {
            get { return m_ShowActionOnlyIfAvailable; }
            set
            {
                m_ShowActionOnlyIfAvailable = value;
                m_IsShowActionOnlyIfAvailableDefault = false;
            }
        }

        public string Target
        {
            get { return m_Target; }
            set
            {
                m_Target = value;
                m_IsTargetDefault = false;
            }
        }

        public bool PopUpAutoresize
        {
            get { return m_PopUpAutoresize; }
            set
            {
                m_PopUpAutoresize = value;
                m_IsPopUpAutoresizeDefault = false;
            }
        }

        public string PopUpHeight
        {
            get { return m_PopUpHeight; }
            set
            {
                m_PopUpHeight = value;
                m_IsPopUpHeightDefault = false;
            }
        }

        public string PopUpWidth
        {
            get { return m_PopUpWidth; }
            set
            {
                m_PopUpWidth = value;
                m_IsPopUpWidthDefault = false;
            }
        }
        
        public string EventBeginCode
        {
            get { return m_EventBeginCode; }
            set
            {
                m_EventBeginCode = value;
                m_IsEventBeginCodeDefault = false;
            }
        }

        public string EventEndCode
        {
            get { return m_EventEndCode; }
            set
            {
                m_EventEndCode = value;
                m_IsEventEndCodeDefault = false;
            }
        }

        /// <summary>
        /// Linking the child back means the arguments can reach this action through their Parent;
        /// an arguments element that is replaced keeps its old Parent.
        /// </summary>
        public ArgumentsElement Arguments
        {
            get { return m_Arguments; }
            set
            {
                m_Arguments = value;
                if (m_Arguments != null)
                {
                    m_Arguments.Parent = this;
                }
            }
        }

        /// <summary>
        /// Settable only inside the assembly; LoadFrom and SaveTo both overwrite it from the
        /// element.
        /// </summary>
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

		#region Save, Load

        /// <summary>
        /// Fields are assigned directly, not through setters, so each default flag comes from
        /// IsPropertyDefault on the element rather than being forced to false.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            // Only elements typed exactly "ActionInCombo" are accepted; anything else throws
            // before any state changes.
            if (element.Type != "ActionInCombo") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ActionInCombo")); }

			Initialize();

            // If several children are named "arguments", each one is loaded in turn and the last
            // one ends up in Arguments.
            foreach (PatternInstanceElement child in element.Children)
            {
                if (child.Name == "arguments")
                {
                    var obj = new ArgumentsElement();
                    obj.LoadFrom(child);
                    this.Arguments = obj;
                }
            }
            m_ElementName = element.Name;
            m_Name = element.Attributes.GetPropertyValue<String>("name");
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
            m_Caption = element.Attributes.GetPropertyValue<String>("caption");
            m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			// Initialize has already cleared m_Gxobject, so the next read of Gxobject resolves
			// this reference again.
			m_GxobjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference");
            m_IsGxobjectDefault = element.Attributes.IsPropertyDefault("gxobject");
			m_Condition = element.Attributes.GetPropertyValue<String>("condition");
            m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			m_RefreshGrid = element.Attributes.GetPropertyValue<Boolean>("refreshGrid");
            m_IsRefreshGridDefault = element.Attributes.IsPropertyDefault("refreshGrid");
			m_EntityName = element.Attributes.GetPropertyValue<String>("entityName");
            m_IsEntityNameDefault = element.Attributes.IsPropertyDefault("entityName");
			m_TransactionName = element.Attributes.GetPropertyValue<String>("transactionName");
            m_IsTransactionNameDefault = element.Attributes.IsPropertyDefault("transactionName");
			m_StandardActivityType = element.Attributes.GetPropertyValue<String>("standardActivityType");
            m_IsStandardActivityTypeDefault = element.Attributes.IsPropertyDefault("standardActivityType");
			m_ActivityName = element.Attributes.GetPropertyValue<String>("activityName");
            m_IsActivityNameDefault = element.Attributes.IsPropertyDefault("activityName");
			m_RowSelection = element.Attributes.GetPropertyValue<String>("rowSelection");
            m_IsRowSelectionDefault = element.Attributes.IsPropertyDefault("rowSelection");
			m_ClearSelectionAfterActionExecution = element.Attributes.GetPropertyValue<Boolean>("clearSelectionAfterActionExecution");
            m_IsClearSelectionAfterActionExecutionDefault = element.Attributes.IsPropertyDefault("clearSelectionAfterActionExecution");
			m_ErrorNotSelectedLines = element.Attributes.GetPropertyValue<Boolean>("errorNotSelectedLines");
            m_IsErrorNotSelectedLinesDefault = element.Attributes.IsPropertyDefault("errorNotSelectedLines");
			m_ErrorMessage = element.Attributes.GetPropertyValue<String>("errorMessage");
            m_IsErrorMessageDefault = element.Attributes.IsPropertyDefault("errorMessage");
			m_ShowActionOnlyIfAvailable = element.Attributes.GetPropertyValue<Boolean>("showActionOnlyIfAvailable");
            m_IsShowActionOnlyIfAvailableDefault = element.Attributes.IsPropertyDefault("showActionOnlyIfAvailable");
			m_Target = element.Attributes.GetPropertyValue<String>("target");
            m_IsTargetDefault = element.Attributes.IsPropertyDefault("target");
			m_PopUpAutoresize = element.Attributes.GetPropertyValue<Boolean>("popUpAutoresize");
            m_IsPopUpAutoresizeDefault = element.Attributes.IsPropertyDefault("popUpAutoresize");
			m_PopUpHeight = element.Attributes.GetPropertyValue<String>("popUpHeight");
            m_IsPopUpHeightDefault = element.Attributes.IsPropertyDefault("popUpHeight");
			m_PopUpWidth = element.Attributes.GetPropertyValue<String>("popUpWidth");
            m_IsPopUpWidthDefault = element.Attributes.IsPropertyDefault("popUpWidth");
			m_EventBeginCode = element.Attributes.GetPropertyValue<String>("EventBeginCode");
            m_IsEventBeginCodeDefault = element.Attributes.IsPropertyDefault("EventBeginCode");
			m_EventEndCode = element.Attributes.GetPropertyValue<String>("EventEndCode");
            m_IsEventEndCodeDefault = element.Attributes.IsPropertyDefault("EventEndCode");

			// The source element is kept only after all attributes are read, and from then on
			// ItemProperties reads from it.
			this.InternalPath = element.InternalPath;
			OnLoadedFrom(element);
        }

        private void OnLoadedFrom(PatternInstanceElement element)
        {
            m_element = element;
        }

        /// <summary>
        /// Mirrors LoadFrom with the same type check. It calls element.Initialize before adding the
        /// arguments child and any attributes, and adds that child only when Arguments is set.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null) { throw new ArgumentNullException("element"); }
            if (element.Type != "ActionInCombo") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ActionInCombo")); }

			element.Initialize();

            if (Arguments != null)
            {
                PatternInstanceElement child = element.Children.AddNewElement("arguments");
                Arguments.SaveTo(child);
            }
            // The "PatternInstanceElementIsSerializing" marker is set silently before the
            // attribute writes and reset silently at the end, bracketing them.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            this.SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
            // The cached object is not saved, only its reference; a null reference is skipped by
            // SaveAttribute even when the flag is false.
            this.SaveAttribute(element, "gxobjectReference", m_GxobjectReference, m_IsGxobjectDefault);
            this.SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
            this.SaveAttribute(element, "refreshGrid", m_RefreshGrid, m_IsRefreshGridDefault);
            this.SaveAttribute(element, "entityName", m_EntityName, m_IsEntityNameDefault);
            this.SaveAttribute(element, "transactionName", m_TransactionName, m_IsTransactionNameDefault);
            this.SaveAttribute(element, "standardActivityType", m_StandardActivityType, m_IsStandardActivityTypeDefault);
            this.SaveAttribute(element, "activityName", m_ActivityName, m_IsActivityNameDefault);
            this.SaveAttribute(element, "rowSelection", m_RowSelection, m_IsRowSelectionDefault);
            this.SaveAttribute(element, "clearSelectionAfterActionExecution", m_ClearSelectionAfterActionExecution, m_IsClearSelectionAfterActionExecutionDefault);
            this.SaveAttribute(element, "errorNotSelectedLines", m_ErrorNotSelectedLines, m_IsErrorNotSelectedLinesDefault);
            this.SaveAttribute(element, "errorMessage", m_ErrorMessage, m_IsErrorMessageDefault);
            this.SaveAttribute(element, "showActionOnlyIfAvailable", m_ShowActionOnlyIfAvailable, m_IsShowActionOnlyIfAvailableDefault);
            this.SaveAttribute(element, "target", m_Target, m_IsTargetDefault);
            this.SaveAttribute(element, "popUpAutoresize", m_PopUpAutoresize, m_IsPopUpAutoresizeDefault);
            this.SaveAttribute(element, "popUpHeight", m_PopUpHeight, m_IsPopUpHeightDefault);
            this.SaveAttribute(element, "popUpWidth", m_PopUpWidth, m_IsPopUpWidthDefault);
            this.SaveAttribute(element, "EventBeginCode", m_EventBeginCode, m_IsEventBeginCodeDefault);
            this.SaveAttribute(element, "EventEndCode", m_EventEndCode, m_IsEventEndCodeDefault);
			// "name" is written after all other attributes.
			this.SaveAttribute(element, "name", m_Name, m_IsNameDefault);

			// After saving, this element's InternalPath follows the element it was saved into.
			this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes only values that were explicitly set and are not null. For example, Caption =
        /// "Go" writes caption "Go"; a Caption never set leaves the attribute untouched; Caption =
        /// null writes nothing. Value types such as the booleans arrive boxed.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

		#endregion

        /// <summary>
        /// Copies through the public setters, so every default flag in the clone becomes false and
        /// a later SaveTo of the clone writes all non-null values, including ones that were
        /// defaults in the source. Parent, InternalPath, ElementName and the loaded element are not
        /// copied, and Arguments is cloned in turn rather than shared.
        /// </summary>
        public ActionInComboElement Clone()
        {
            ActionInComboElement clone = new ActionInComboElement();
            clone.Name = this.Name;
            clone.Caption = this.Caption;
            // Reading this.Gxobject can resolve the reference through this element's own Instance,
            // so cloning an unattached element with a stored reference throws.
            clone.Gxobject = this.Gxobject;
            clone.Condition = this.Condition;
            clone.RefreshGrid = this.RefreshGrid;
            clone.EntityName = this.EntityName;
            clone.TransactionName = this.TransactionName;
            clone.StandardActivityType = this.StandardActivityType;
            clone.ActivityName = this.ActivityName;
            clone.RowSelection = this.RowSelection;
            clone.ClearSelectionAfterActionExecution = this.ClearSelectionAfterActionExecution;
            clone.ErrorNotSelectedLines = this.ErrorNotSelectedLines;
            clone.ErrorMessage = this.ErrorMessage;
            clone.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
            clone.Target = this.Target;
            clone.PopUpAutoresize = this.PopUpAutoresize;
            clone.PopUpHeight = this.PopUpHeight;
            clone.PopUpWidth = this.PopUpWidth;
            clone.EventBeginCode = this.EventBeginCode;
            clone.EventEndCode = this.EventEndCode;
            clone.Arguments = (this.Arguments != null) ? this.Arguments.Clone() : null;
            return clone;
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Consumes the path in place by removing its first segment, so callers see a shortened
        /// list afterwards. An empty path returns this element. Only "arguments" is recognised and
        /// the parsed index is ignored. For example, ["arguments", X] continues as
        /// Arguments.GetElement([X]), missing arguments give null, and any other child name throws
        /// PatternInstanceException.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0) { return this; }

            string childName;
            int childIndex;
            RaltaVioInstance.ParseChildPath(path[0], out childName, out childIndex);
            path.RemoveAt(0);

            if (childName == "arguments")
            {
                if (this.Arguments != null) { return this.Arguments.GetElement(path); }
                else { return null; }
            }

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
        }

        /// <summary>
        /// Returns Name formatted with the current culture; a null Name gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Name);
        }

        /// <summary>
        /// The "&lt;default&gt;" marker stands for no explicit popup height; PopUpWidthValue below
        /// uses the same marker for width.
        /// </summary>
        public static class PopUpHeightValue
        {
            public const string Default = "<default>";
        }

        public static class PopUpWidthValue
        {
            public const string Default = "<default>";
        }

        /// <summary>
        /// Accepted values for RowSelection; None is the starting value and the value forced under
        /// an "InGrid" layout.
        /// </summary>
        public static class RowSelectionValue
        {
            public const string None = "None";
            public const string Single = "Single";
            public const string Multiple = "Multiple";
        }

        /// <summary>
        /// Accepted values for StandardActivityType; None is the starting value.
        /// </summary>
        public static class StandardActivityTypeValue
        {
            public const string List = "List";
            public const string Display = "Display";
            public const string Insert = "Insert";
            public const string Update = "Update";
            public const string Delete = "Delete";
            public const string None = "None";
        }

        /// <summary>
        /// Accepted values for Target; Standard is the starting value.
        /// </summary>
        public static class TargetValue
        {
            public const string Standard = "Standard";
            public const string Blank = "_blank";
            public const string PopUp = "PopUp";
        }
    }
}
