/*
 * Models a pattern-instance element that shows a related transaction as a web component inside a
 * components container. It answers the base component contract from its own stored properties. It
 * also writes GeneXus procedural text: the load subroutine that chooses which Create arguments to
 * use for each transaction mode, and the parm and rules text for the generated panel. The layout
 * is looked up first from the element's own reference and then from model-wide settings, and the
 * lookup throws when neither yields a key. Parameter, argument and tabular helpers are built
 * lazily and cached in fields, and most security values are read from the related transaction.
 */
using System;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common;
using ActivityLogValue = LanviRa.Utils.ActivityLogValue;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Udm.Framework;
using System.Linq;
using GarmeLin.SELDAZO.Common.Helpers;

using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;

namespace GarmeLin.GarroTix
{
	public partial class ParalelTransactionElement :
		AbstractComponentElement,
		IGetSettingsThemeElement,
		IGarroTixInstanceElement,
		IK2BInstanceElement,
        ITabularElement,
        IK2BESComponent, 
        IGetParmArgHelper,
        IGetRelatedTransactionElement,
        IGetParameters,
        IStandardActionsSecurity,
        ISetProperties,
        IGetHelper<GeneralObject>,
        IRulesCode,
        ISecurity
	{
		#region Structure constants

		/// <summary>
		/// m_element is the source element kept by OnLoadedFrom so that ItemProperties can read its
		/// raw attributes. ComponentPosition is a public field filled from those attributes on load
		/// and returned as is by GetComponentPosition.
		/// </summary>
		private Artech.Packages.Patterns.Objects.PatternInstanceElement m_element; public ComponentPosition ComponentPosition;
        /// <summary>
        /// Accepted string values for ContentInDisplayMode. They are compared as plain strings, so
        /// spelling and case must match exactly. Initialize starts the property at Transaction.
        /// </summary>
        public static class ContentInDisplayModeValue
        {
            public const string Transaction = "Transaction";
            
            public const string Attributes = "Attributes";
            
            public const string WebComponent = "WebComponent";
        }
        
        /// <summary>
        /// Accepted string values for ContentInEditModes, with the same exact-match rule as above.
        /// Initialize also defaults this property to Transaction.
        /// </summary>
        public static class ContentInEditModesValue
        {
            public const string Transaction = "Transaction";
            
            public const string Attributes = "Attributes";
            
            public const string WebComponent = "WebComponent";
        }
        
        /// <summary>
        /// PatternInstance holds this value until a real instance is chosen, because Initialize
        /// sets it as the default.
        /// </summary>
        public static class PatternInstanceValue
        {
            public const string NotSet = "NotSet";
        }
        
        #endregion

		#region Internal members

		/// <summary>
		/// Starts as &lt;Unknown&gt; and takes the source element's name on load. It feeds the
		/// segment name in InternalPatternInstancePartPath.
		/// </summary>
		protected string m_ElementName;
        
        /// <summary>
        /// Each value field is paired with an Is...Default flag. Setters clear the flag, and
        /// SaveAttribute writes a value only when its flag is false and the value is not null, so
        /// untouched values are left out of the saved element.
        /// </summary>
        private string m_Name;
        private bool m_IsNameDefault;
        
        private string m_Code;
        private bool m_IsCodeDefault;
        
        private string m_Description;
        private bool m_IsDescriptionDefault;
        
		/// <summary>
		/// For KB-object properties the KBObjectReference is what gets loaded and saved. The object
		/// field is resolved lazily from Instance.Model on first get and then reused.
		/// </summary>
		private Artech.Genexus.Common.Objects.Attribute m_TitleAtt;
        private KBObjectReference m_TitleAttReference;
        private bool m_IsTitleAttDefault;
        
        private string m_TitleValue;
        private bool m_IsTitleValueDefault;
        
		private Artech.Genexus.Common.Objects.Image m_Icon;
        private KBObjectReference m_IconReference;
        private bool m_IsIconDefault;
        
		private Artech.Genexus.Common.Objects.Transaction m_RelatedTransaction;
        private KBObjectReference m_RelatedTransactionReference;
        private bool m_IsRelatedTransactionDefault;
        
		private Artech.Genexus.Common.Objects.WebPanel m_LayoutObject;
        private KBObjectReference m_LayoutObjectReference;
        private bool m_IsLayoutObjectDefault;
        
		private Artech.Genexus.Common.Objects.WebPanel m_ResponsiveLayoutObject;
        private KBObjectReference m_ResponsiveLayoutObjectReference;
        private bool m_IsResponsiveLayoutObjectDefault;
        
        private string m_Condition;
        private bool m_IsConditionDefault;
        
        /// <summary>
        /// Defaults to true in Initialize, unlike the two other boolean properties, which default
        /// to false.
        /// </summary>
        private bool m_CheckConditionInForEach;
        private bool m_IsCheckConditionInForEachDefault;
        
        private string m_PatternInstance;
        private bool m_IsPatternInstanceDefault;
        
		private Artech.Genexus.Common.Objects.WebPanel m_ContentWebComponent;
        private KBObjectReference m_ContentWebComponentReference;
        private bool m_IsContentWebComponentDefault;
        
        private string m_ContentInDisplayMode;
        private bool m_IsContentInDisplayModeDefault;
        
        private string m_ContentInEditModes;
        private bool m_IsContentInEditModesDefault;
        
        private bool m_Collapsible;
        private bool m_IsCollapsibleDefault;
        
        private bool m_StartCollapsed;
        private bool m_IsStartCollapsedDefault;
        
		
		/// <summary>
		/// Never null: Initialize creates it and the Modes setter rejects null. Load and save can
		/// therefore treat modes as always present.
		/// </summary>
		private TabularModesElement m_Modes;
		
		/// <summary>
		/// These children stay null until they are loaded or assigned. Each consumer below checks
		/// for null or creates one on demand.
		/// </summary>
		private ParametersElement m_Parameters;
		private AttributesInFormSectionElement m_Attributes;
		private ActionsElement m_Actions;
		private VariablesDefinitionElement m_Variables;
		private FormSectionElement m_FormSection;
		private RulesElement m_Rules;
		private EventsElement m_Events;
        
		private GeneXus90ErrorToFixInConversionElement m_GeneXus90ErrorToFixInConversion;
		private GeneXus90WaringInConversionElement m_GeneXus90WaringInConversion;
        
		/// <summary>
		/// Instance is read through this parent without a null check. The element must therefore be
		/// attached to a ComponentsElement before it resolves KB objects or builds helpers.
		/// </summary>
		private ComponentsElement m_Parent;

		/// <summary>
		/// Set from the pattern element on both load and save. The layout lookup puts it into its
		/// exception messages to name the failing element.
		/// </summary>
		private string m_InternalPath;

        /// <summary>
        /// The overrides below answer the base component contract directly from this element's
        /// stored properties, with no extra logic.
        /// </summary>
        public override string GetCode()
        {
            return this.Code;
        }

        public override string GetCondition()
        {
            return this.Condition;
        }

        public override bool ShouldCheckConditionInForEach()
        {
            return this.CheckConditionInForEach;
        }

        public override string GetDescription()
        {
            return this.Description;
        }

        public override string GetTitleExpression()
        {
            return this.TitleValue;
        }

        public override Artech.Genexus.Common.Objects.Image GetComponentIconImage()
        {
            return this.Icon;
        }

        public override Artech.Genexus.Common.Objects.Attribute GetTitleAttribute()
        {
            return this.TitleAtt;
        }

        public override string GetObjectName()
        {
            return this.Name;
        }

        public override ComponentPosition GetComponentPosition()
        {
            return ComponentPosition;
        }
        public override ComponentsElement GetComponentsElement()
        {
            return this.Parent;
        }

        public override Transaction GetRelatedTransaction()
        {
            return this.RelatedTransaction;
        }
        
        /// <summary>
        /// The fixed type name matches the element type that LoadFrom and SaveTo demand.
        /// </summary>
        public override string GetComponentType()
        {
            return "ParalelTransaction";
        }

        /// <summary>
        /// Security-check code is produced only when the related transaction has the SecurityTrn
        /// property set. Otherwise null is returned, meaning no condition is emitted.
        /// </summary>
        public override string GetSecurityCondition()
        {
            if (Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(RelatedTransaction))
                return Security.CheckSecurityCode(this);
            else
                return null;
        }

        /// <summary>
        /// The returned argument text still contains &amp;Mode. The load subroutine below either
        /// keeps it or swaps it for display mode.
        /// </summary>
        public override string GetWebComponentArguments()
        {
            return this.ArgumentsHelper.GenerateArguments(true);
        }

        public override bool IsCollapsible()
        {
            return this.Collapsible;
        }

        public override bool GetStartCollapsed()
        {
            return this.StartCollapsed;
        }
        /// <summary>
        /// Writes the GeneXus subroutine that creates the embedded component for the current
        /// &amp;Mode. Nothing is written at all when the container's distribution is LinkList. For
        /// Update and Delete, an InPlace edit mode passes the live &amp;Mode only to the tab whose
        /// code equals &amp;TabCode; every other tab, and every non-InPlace setup, opens in display
        /// mode. For example, with Code Orders and InPlace update, the text reads If &amp;TabCode =
        /// "Orders", then Create with the plain arguments, Else Create with the arguments turned to
        /// display mode. Display mode creation is wrapped in lazy-load code.
        /// </summary>
        public override void AppendLoadComponentSubroutineCode(StringBuilder sb)
        {
            if (this.GetComponentsElement().ComponentDistribution != "LinkList")
            {
                // The flag returned by the start helper is handed to
                // AppendLoadComponentSubroutineEnd so the opening and closing code stay paired.
                bool needDisplayModeCode = AppendLoadComponentSubroutineStart(sb);

                // The container is hidden before Do Case, and the case list has no Otherwise
                // branch. Any mode not listed, such as insert, therefore leaves the component
                // hidden.
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = False");
                sb.AppendLine("Do Case");
                sb.AppendLine("Case &Mode = K2BTrnMode.Update");
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");

                if (this.Modes.GetEffectiveEditModeUpdate() == "InPlace")
                {
                    // Only the tab currently being edited receives the real mode.
                    sb.AppendLine("If &TabCode = \"" + this.Code + "\"");
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments() + ")");
                    sb.AppendLine("Else");
                    // String.Replace swaps every occurrence of the text &Mode in the argument list
                    // for K2BTrnMode.Display, so the component opens read-only.
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments().Replace("&Mode", "K2BTrnMode.Display") + ")");
                    sb.AppendLine("EndIf");
                }
                else
                {
                    // Without InPlace editing, update never passes the live mode to this
                    // component.
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments().Replace("&Mode", "K2BTrnMode.Display") + ")");
                }

                sb.AppendLine("Case &Mode = K2BTrnMode.Delete");
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");

                // Delete follows the same rule as update, but it is driven by the effective delete
                // edit mode.
                if (this.Modes.GetEffectiveEditModeDelete() == "InPlace")
                {
                    sb.AppendLine("If &TabCode = \"" + this.Code + "\"");
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments() + ")");
                    sb.AppendLine("Else");
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments().Replace("&Mode", "K2BTrnMode.Display") + ")");
                    sb.AppendLine("EndIf");

                }
                else
                {
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments().Replace("&Mode", "K2BTrnMode.Display") + ")");
                }

                sb.AppendLine("Case &Mode = K2BTrnMode.Display");
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");

                // lazyLoad records whether the start helper opened a wrapper, so that
                // AppendLazyLoadCodeEnd closes exactly what was opened.
                bool lazyLoad = this.AppendLazyLoadCodeStart(sb);
                sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(this.GetComponentsElement().Instance.ParentObject, this.GetObjectName()) + ".Create(" + this.GetWebComponentArguments().Replace("&Mode", "K2BTrnMode.Display") + ")");

                this.AppendLazyLoadCodeEnd(sb, lazyLoad);

                // EndCase must come before the subroutine end, because the end helper closes the
                // enclosing block.
                sb.AppendLine("EndCase");
                AppendLoadComponentSubroutineEnd(sb, needDisplayModeCode);
            }
        }
        #endregion

		#region Internal Members
		
        /// <summary>
        /// Both values are read through EntityManagerElement, not through this element's
        /// RelatedTransaction property.
        /// </summary>
        public string TransactionName
        {
            get { return EntityManagerElement.RelatedTransactionName; }
        }

        public Transaction Transaction
        {
            get { return EntityManagerElement.RelatedTransaction; }
        }

        #endregion

        #region IPartInstanceElement Members

        /// <summary>
        /// Builds parent path, element name and child index. For a parent path P, element name
        /// ParalelTransaction and index 2, the result is P/ParalelTransaction[2]. Before load, the
        /// name segment is &lt;Unknown&gt;.
        /// </summary>
        public string InternalPatternInstancePartPath
        {
            get { return string.Format("{0}/{1}[{2}]", this.Parent.InternalPatternInstancePartPath, this.ElementName, this.Parent.GetChildIndex(this)); }
        }
        #endregion
        
        #region IConditionalAction Members

        public bool HasConditionalAction()
        {
            // Return true if at least one action has condition or delete or update modes have condition.
            return Actions.GetAllActions().Any(a => !String.IsNullOrEmpty(a.GetCondition())) ||
                !String.IsNullOrEmpty(Modes.DeleteCondition) || !String.IsNullOrEmpty(Modes.UpdateCondition);
        }
        #endregion

        #region IK2BESComponent Members
        /// <summary>
        /// Picks the responsive or classic layout reference according to
        /// Instance.IsGeneratingResponsive. The null-conditional gives a null key when that
        /// reference is unset. On that fallback path only, the settings cache is reset and the
        /// general layout key is read from the model settings. A key from either source is resolved
        /// through LayoutObjectCache; with no key, a PatternApplicationException is thrown.
        /// </summary>
        public LayoutObject GetLayoutObject()
        {
            EntityKey generalLayoutKey = Instance.IsGeneratingResponsive ? m_ResponsiveLayoutObjectReference?.EntityKey : m_LayoutObjectReference?.EntityKey;

            if (generalLayoutKey == null)
            {
                GarroTixSettings.ResetCache(Instance.Model);
                GarroTixSettings settings = GarroTixSettings.Get(Instance.Model);

                // If the settings key is also null, execution reaches one of the throws below.
                if (Instance.IsGeneratingResponsive)
                    generalLayoutKey = settings.Layout.ResponsiveGeneralLayout.Key;
                else
                    generalLayoutKey = settings.Layout.GeneralLayout.Key;
            }

            if (generalLayoutKey != null)
                return LayoutObjectCache.GetLayoutObject(generalLayoutKey, Instance.Model);

            // The responsive error message includes the design system family from the general
            // settings, so the message shows which family lacks a layout.
            if (Instance.IsGeneratingResponsive)
            {
                LanviRa.Utils.PropertiesDefinition.DesignSystemFamily designSystemFamily = LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Instance.Model));
                throw new Artech.Packages.Patterns.PatternApplicationException(string.Format(LanviRa.Resources.Messages.ResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath, designSystemFamily));
            }

            throw new Artech.Packages.Patterns.PatternApplicationException(string.Format(LanviRa.Resources.Messages.NonResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath));
        }
        /// <summary>
        /// Writes generation-time properties onto the produced web panel: description, theme,
        /// WebUX, permission prefix and security level. Each value comes from this element, the
        /// instance or the general settings passed in.
        /// </summary>
        public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
        {
            WebPanel mainPanel = kbObject as WebPanel;

            // Description in design mode
            mainPanel.Description = this.Description;

            GarroTixInstance instance = Instance;

            // Theme precedence is the instance theme first, then the general settings theme, then
            // a reset to the default. When SetObjectTheme is off, the theme is always reset.
            if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
            {
                if (instance.Theme != null)
                    mainPanel.SetPropertyValue("Theme", new ThemeWebReference(instance.Theme.Key));
                else
                {
                    // The settings property name depends on ShouldGenerateResponsive. Responsive
                    // generation reads the responsive web theme property, and classic generation
                    // reads Theme.
                    string themePropertyName = Instance.ShouldGenerateResponsive() ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";

                    if (generalSettings.GetPropertyValue<KBObjectReference>(themePropertyName) != null)
                        mainPanel.SetPropertyValue("Theme", new ThemeWebReference(generalSettings.GetPropertyValue<KBObjectReference>(themePropertyName).EntityKey));
                    else
                        mainPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
                }
            }
            else
            {
                mainPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
            }
            
            // WebUX is written only when the stored value differs from the settings value.
            if (generalSettings.GetSmoothUXValue() != mainPanel.GetPropertyValue<string>("WebUX"))
                mainPanel.SetPropertyValue("WebUX", generalSettings.GetSmoothUXValue());

            if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
            {

                // With this option on, the entity security name is used only if it passes
                // validation. A name that fails validation leaves the panel's prefix unchanged
                // rather than falling back to the transaction's prefix.
                if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
                {
                    string permissionPrefix = this.EntitySecurityName;
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(permissionPrefix))
                        mainPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", permissionPrefix);
                }
                else
                    mainPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", RelatedTransaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
            }
            // High security is set only when both the template option and HasSecurity are true.
            // Otherwise the level is left as it is, not reset.
            if (instance.Settings.Template.SetAuthorizationToWebComponents && this.HasSecurity)
                mainPanel.SetPropertyValue("IntegratedSecurityLevel", "SecurityHigh");

        }
        #endregion

        #region IGetHelper<GeneralObject> Members
        /// <summary>
        /// Creates the GeneralObject once and reuses it until DeleteHelper clears it.
        /// </summary>
        public GeneralObject GetHelper()
        {
            if (_tabularHelper == null)
                this._tabularHelper = new GeneralObject(Instance.Model, this);

            return this._tabularHelper;
        }

        protected GeneralObject _tabularHelper;
        #endregion

        #region IGetParameters and IGetArguments
        /// <summary>
        /// Creates an empty ParametersElement when none exists, so a later SaveTo will write an
        /// empty parameters child. Explicit parameters select TabularParameters over the related
        /// transaction; an empty list falls back to the entity manager's parameters. The choice is
        /// cached, so parameters added afterwards do not switch the helper type.
        /// </summary>
        public GarmeLin.SELDAZO.Common.Helpers.Arg_Par.BaseParameters ParametersHelper 
        {
            get
            {
                if (this._parametersHelper == null)
                {
                    if (Parameters == null)
                        Parameters = new ParametersElement();

                    if (Parameters.Parameters.Count > 0)
                        this._parametersHelper = new Helpers.Parameters_Arguments.Parameters.TabularParameters(this.RelatedTransaction, this);
                    else
                        this._parametersHelper = new Helpers.Parameters_Arguments.Parameters.EntityManagerParameters(EntityManagerElement);
                }
                
                return this._parametersHelper;
            }
        }

        /// <summary>
        /// Arguments always come from the entity manager, whatever this element's own parameters
        /// are. The helper is cached after the first access.
        /// </summary>
        public BaseArguments ArgumentsHelper
        {
            get
            {
                if (this._argumentsHelper == null)
                {
                    this._argumentsHelper = new Helpers.Parameters_Arguments.Arguments.EntityManagerArguments(EntityManagerElement, this);
                }
                return this._argumentsHelper;
            }
        }

        protected GarmeLin.SELDAZO.Common.Helpers.Arg_Par.BaseParameters _parametersHelper;
        protected BaseArguments _argumentsHelper;

        #endregion

        #region IK2BComponent Members
        /// <summary>
        /// Items are converted with as, so any item that is not an IBaseItem becomes a null entry
        /// in the returned collection.
        /// </summary>
        public IBaseCollection<IBaseItem> IItems
        {
            get { return this.Attributes.Items.ConvertAll<IBaseItem>(esInstanceElement => esInstanceElement as IBaseItem); }
        }

        #endregion

        #region IOnlineItem Members

        /// <summary>
        /// m_element is assigned only in OnLoadedFrom. The activity-log properties below therefore
        /// depend on the element having been loaded.
        /// </summary>
        public IPropertyBag ItemProperties
        {
            get { return m_element.Attributes; }
        }

        public ActivityLogValue ActivityLogValue
        {
            get { return ActivityLogProperties.ActivityLogValue(this.ItemProperties); }
        }

        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return ActivityLogProperties.ActivityLogDefaultItems(this.ItemProperties); }
        }

        public ActivityLogItemsCollection ActivityLogItemsCollection
        {
            get { return ActivityLogProperties.ActivityLogItemsCollection(this.ItemProperties); }
        }

        public string ActivityLogClass
        {
            get { return ActivityLogProperties.ActivityLogClass(this.ItemProperties); }
        }

        #endregion

        #region Security

        /// <summary>
        /// Reads SecurityProperty, which is a different transaction property from the SecurityTrn
        /// one checked in GetSecurityCondition.
        /// </summary>
        public bool HasSecurity
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        string ISecurity.TransactionName
        {
            get { return this.RelatedTransactionName; }
        }

        /// <summary>
        /// Always reports Insert, whatever the current mode is.
        /// </summary>
        public StandardActivityType StandardActivityType
        {
            get { return StandardActivityType.Insert; }
        }

        public string EntityName
        {
            get { return this.EntitySecurityName; }
        }

        /// <summary>
        /// Reports the transaction's list activity, not the insert, update, delete or display ones
        /// defined below.
        /// </summary>
        public string UserActivity
        {
            get { return this.UserActivityList; }
        }

        public string ObjectName
        {
            get { return Name; }
        }

        #endregion
        
        #region Security commands

        /// <summary>
        /// Builds the rules text. When the parameter helper yields non-empty text P, the first line
        /// is parm(P);. The parm line is followed by the rules, form-section and attribute rules in
        /// that order, and each part is skipped when its child is null.
        /// </summary>
        public string RulesCode()
        {
            StringBuilder sb = new StringBuilder();
            
            string sInParameters = this.ParametersHelper.GenerateParameters(true, "in: ");
            
            if (sInParameters != String.Empty)
            {
                sb.AppendLine(String.Format("parm({0});", sInParameters));
            }

            if (this.Rules != null)
                this.Rules.RulesCode(sb);

            if (this.FormSection != null)
                this.FormSection.RulesCode(sb);

            if (this.Attributes != null)
                this.Attributes.RulesCode(sb);

            return sb.ToString();
        }

        /// <summary>
        /// A new wrapper is built on every access, with null passed for its last three arguments.
        /// </summary>
        public IReferencedTransaction RelatedTransactionElement
        {
            get {
                return new ReferencedTransaction(RelatedTransaction, this.Instance.Settings, null, null, null);
            }
        }

        public string EntitySecurityName
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        public string UserActivityInsert
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.InsertUserActivityProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        public string UserActivityUpdate
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.UpdateUserActivityProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        public string UserActivityDelete
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.DeleteUserActivityProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        public string UserActivityDisplay
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        public string UserActivityList
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ListUserActivityProperty.Instance.GetValue(this.RelatedTransaction); }
        }

        /// <summary>
        /// False when no actions element exists. Otherwise the actions element decides.
        /// </summary>
        public bool GenerateAnyNoStandardActionsSecurity
        {
            get { return this.Actions != null && this.Actions.GenerateAnyActionSecurity; }
        }

        public bool GenerateStandardActionsSecurity
        {
            get {
                if (this.RelatedTransactionElement == null)
                    return false;

                // Reads SecurityTrn from the transaction held by the freshly built wrapper.
                return Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(this.RelatedTransactionElement.Transaction); }
        }

        #endregion

        #region IGetHelper Members
        
        /// <summary>
        /// Clears only the tabular helper, and the next GetHelper call rebuilds it. The parameter
        /// and argument helpers stay cached.
        /// </summary>
        public void DeleteHelper()
        {
            this._tabularHelper = null;
        }

        #endregion
	}
}
