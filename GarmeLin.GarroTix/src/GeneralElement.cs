/*
 * Holds the settings of one pattern instance element of type "General" and turns them into
 * generated code and object properties. LoadFrom reads scalar attributes, their default flags and
 * named child elements from a PatternInstanceElement; SaveTo writes back only the values that were
 * explicitly set, and Clone copies everything into a detached element. Object-valued settings are
 * stored as KB object references and resolved on first read through Instance.Model, which is
 * reached through Parent, so Parent must be assigned before those getters, GetLayoutObject or
 * SetProperties run. From this state the class emits a Do Case load subroutine that creates the
 * component in each transaction mode, a rules block that begins with a parm rule, and the theme,
 * WebUX and permission prefix of a WebPanel. The parameters, arguments and GeneralObject helpers
 * are built on first use and then kept on the element.
 */
using GarmeLin.GarroTix.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils.PropertiesDefinition;
using System.Globalization;
using LanviRa.Resources;
using GarmeLin.SELDAZO.Common.CommonElements;
using Messages = LanviRa.Resources.Messages;
namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Component element for the "General" part of a pattern instance. The many interfaces are
    /// served by thin members that mostly forward to the fields below or to
    /// EntityManagerElement.Parent, plus a few generators that build code text.
    /// </summary>
    public class GeneralElement : AbstractComponentElement, IGetSettingsThemeElement, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement, ITabularElement, IK2BESComponent, IGetParmArgHelper, IGetRelatedTransactionElement, GarmeLin.SELDAZO.Common.Helpers.Arg_Par.IGetParameters, IStandardActionsSecurity, ISetProperties, IGetHelper<GeneralObject>, IRulesCode
    {
        /// <summary>
        /// Built by GetHelper on first request and kept until DeleteHelper sets it back to null.
        /// </summary>
        protected GeneralObject _tabularHelper;
        /// <summary>
        /// Created on the first read of ParametersHelper. It is built from EntityManagerElement,
        /// not from this element's Parameters.
        /// </summary>
        protected BaseParameters _parametersHelper;
        /// <summary>
        /// Created on the first read of ArgumentsHelper and reused by every later call to
        /// GetWebComponentArguments.
        /// </summary>
        protected Jalnora.SELDAZO.Common.BaseArguments _argumentsHelper;
        /// <summary>
        /// The element last passed to LoadFrom, stored by OnLoadedFrom. ItemProperties and the
        /// activity-log members read its Attributes, so they need a prior LoadFrom.
        /// </summary>
        PatternInstanceElement m_element;
        /// <summary>
        /// Filled only in OnLoadedFrom from the loaded element's attributes. Initialize does not
        /// reset it, and Clone does not copy it.
        /// </summary>
        public ComponentPosition ComponentPosition;
        /// <summary>
        /// Stays "&lt;Unknown&gt;" until LoadFrom copies the element's name. It forms the last
        /// segment of InternalPatternInstancePartPath.
        /// </summary>
        protected string m_ElementName;
        private string m_Name;
        /// <summary>
        /// Each setting comes as a value field plus an Is...Default flag. Public setters clear the
        /// flag, LoadFrom copies it from the attribute bag, and SaveAttribute writes a value only
        /// while its flag is false.
        /// </summary>
        private bool m_IsNameDefault;
        private string m_Code;
        private bool m_IsCodeDefault;
        private string m_Description;
        private bool m_IsDescriptionDefault;
        /// <summary>
        /// Cache of the resolved attribute; the reference field below is what gets persisted. The
        /// cache is filled lazily by the TitleAtt getter.
        /// </summary>
        private Artech.Genexus.Common.Objects.Attribute m_TitleAtt;
        /// <summary>
        /// Persisted form of TitleAtt. LoadFrom sets only this reference and leaves the object
        /// cache null until first access.
        /// </summary>
        private KBObjectReference m_TitleAttReference;
        private bool m_IsTitleAttDefault;
        private string m_TitleValue;
        private bool m_IsTitleValueDefault;
        private Artech.Genexus.Common.Objects.Image m_Icon;
        private KBObjectReference m_IconReference;
        private bool m_IsIconDefault;
        /// <summary>
        /// Object cache for LayoutObject. GetLayoutObject ignores it and reads
        /// m_LayoutObjectReference directly.
        /// </summary>
        private Artech.Genexus.Common.Objects.WebPanel m_LayoutObject;
        private KBObjectReference m_LayoutObjectReference;
        private bool m_IsLayoutObjectDefault;
        private Artech.Genexus.Common.Objects.WebPanel m_ResponsiveLayoutObject;
        private KBObjectReference m_ResponsiveLayoutObjectReference;
        private bool m_IsResponsiveLayoutObjectDefault;
        private string m_Condition;
        private bool m_IsConditionDefault;
        private bool m_CheckConditionInForEach;
        private bool m_IsCheckConditionInForEachDefault;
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
        /// Never null. Initialize creates it, and the Modes setter rejects null.
        /// </summary>
        private TabularModesElement m_Modes;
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
        /// Owning components collection, set only from inside the assembly. Instance, the lazy
        /// object getters and the emitted load subroutine all reach the model through it.
        /// </summary>
        private ComponentsElement m_Parent;
        /// <summary>
        /// Refreshed by both LoadFrom and SaveTo from the element they touch. It appears in the
        /// layout-not-found exception messages.
        /// </summary>
        private string m_InternalPath;
        #region Properties & Methods
        /// <summary>
        /// This run of overrides answers the base component class by returning the matching
        /// property unchanged. Any validation therefore lives in the setters and in LoadFrom, not
        /// here.
        /// </summary>
        public override string GetCode()
        {
            return Code;
        }

        public override string GetCondition()
        {
            return Condition;
        }

        public override bool ShouldCheckConditionInForEach()
        {
            return CheckConditionInForEach;
        }

        public override string GetDescription()
        {
            return Description;
        }

        /// <summary>
        /// Returns the free-text title, while GetTitleAttribute returns the attribute form; both
        /// can be set at the same time.
        /// </summary>
        public override string GetTitleExpression()
        {
            return TitleValue;
        }

        /// <summary>
        /// Reading Icon may resolve the image from its stored reference through Instance.Model.
        /// </summary>
        public override Artech.Genexus.Common.Objects.Image GetComponentIconImage()
        {
            return Icon;
        }

        public override Artech.Genexus.Common.Objects.Attribute GetTitleAttribute()
        {
            return TitleAtt;
        }

        public override string GetObjectName()
        {
            return Name;
        }

        public override Jalnora.SELDAZO.Common.ComponentPosition GetComponentPosition()
        {
            return ComponentPosition;
        }

        public override ComponentsElement GetComponentsElement()
        {
            return Parent;
        }

        public override Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
            return RelatedTransaction;
        }

        /// <summary>
        /// Fixed value for this element type, whatever its settings are.
        /// </summary>
        public override string GetComponentType()
        {
            return "MainTransaction";
        }

        /// <summary>
        /// Returns no security condition for this component type.
        /// </summary>
        public override string GetSecurityCondition()
        {
            return null;
        }
        /// <summary>
        /// Built by ArgumentsHelper with the true flag. AppendLoadComponentSubroutineCode rewrites
        /// the result by plain text substitution of "&amp;Mode,", so the exact spelling of that
        /// argument matters to the emitted code.
        /// </summary>
        public override string GetWebComponentArguments()
        {
            return ArgumentsHelper.GenerateArguments(true);
        }

        public override bool IsCollapsible()
        {
            return Collapsible;
        }

        public override bool GetStartCollapsed()
        {
            return StartCollapsed;
        }


        /// <summary>
        /// Appends a generated subroutine that shows the component container and assigns the web
        /// component's Object according to &amp;Mode. Nothing is appended when the owning
        /// collection's ComponentDistribution is "LinkList". The Insert, Update, Delete and Display
        /// branches follow in a fixed order between Do Case and EndCase. The Start/End helpers wrap
        /// that block and must be called as a pair.
        /// </summary>
        public override void AppendLoadComponentSubroutineCode(StringBuilder sb)
        {
            if (GetComponentsElement().ComponentDistribution != "LinkList")
            {
                // The returned flag records whether the start helper opened a try block, and it is
                // handed to the matching end call below.
                bool useTryCatch = AppendLoadComponentSubroutineStart(sb);

                // The container is hidden first, so any branch that does not set Visible to True
                // leaves it hidden.
                sb.AppendLine(GetComponentContainerControlName() + ".Visible = False");
                sb.AppendLine("Do Case");

                // In Insert mode the component appears only when the effective insert edit mode is
                // "InPlace". Otherwise no Create line is emitted, and the container stays hidden
                // from the line above.
                sb.AppendLine("Case &Mode = K2BTrnMode.Insert");
                if (Modes.GetEffectiveEditModeInsert() == "InPlace")
                {
                    sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");
                    // The qualified name comes from the instance's parent object and Name, and the
                    // live arguments still contain &Mode, so the component opens in the
                    // transaction's own mode.
                    sb.AppendLine(this.GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments() + ")");
                }

                // Update always shows the container. What varies is whether the component gets the
                // live mode or a forced display mode.
                sb.AppendLine("Case &Mode = K2BTrnMode.Update");
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");
                if (Modes.GetEffectiveEditModeUpdate() == "InPlace")
                {
                    // Code is inserted verbatim between the quotes. For Code "Orders" the emitted
                    // line is If &TabCode = !"Orders" or &TabCode.IsEmpty(). When that tab is
                    // active, or no tab is given, the component gets the live mode; any other tab
                    // gets display mode.
                    sb.AppendLine("If &TabCode = !\"" + this.Code + "\" or &TabCode.IsEmpty()");
                    sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments() + ")");
                    sb.AppendLine("Else");
                    // Replace swaps every "&Mode," occurrence. Arguments "&Mode, &Id" become
                    // "K2BTrnMode.Display, &Id". If &Mode is the last argument and no comma
                    // follows it, the text is left as is.
                    sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments().Replace("&Mode,", "K2BTrnMode.Display,") + ")");
                    sb.AppendLine("EndIf");
                }
                else
                {
                    // When update is not edited in place, the component is always created in
                    // display mode, whatever the active tab.
                    sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments().Replace("&Mode,", "K2BTrnMode.Display,") + ")");
                }

                // Delete follows the same rules as Update, using the effective delete edit mode
                // and the same tab test on Code.
                sb.AppendLine("Case &Mode = K2BTrnMode.Delete");
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");
                if (Modes.GetEffectiveEditModeDelete() == "InPlace")
                {
                    sb.AppendLine("If &TabCode = !\"" + this.Code + "\" or &TabCode.IsEmpty()");
                    sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments() + ")");
                    sb.AppendLine("Else");
                    sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments().Replace("&Mode,", "K2BTrnMode.Display,") + ")");
                    sb.AppendLine("EndIf");
                }
                else
                {
                    sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments().Replace("&Mode,", "K2BTrnMode.Display,") + ")");
                }

                // Display mode always uses display-mode arguments. It is the only branch wrapped
                // in the lazy-load helpers.
                sb.AppendLine("Case &Mode = K2BTrnMode.Display");
                sb.AppendLine(this.GetComponentContainerControlName() + ".Visible = True");
                // The flag tells AppendLazyLoadCodeEnd whether a lazy-load block was opened, so
                // that it closes only what was started.
                bool lazyLoadInitiated = AppendLazyLoadCodeStart(sb);
                sb.AppendLine(GetComponentWCControlName() + ".Object = " + ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName()) + ".Create(" + GetWebComponentArguments().Replace("&Mode,", "K2BTrnMode.Display,") + ")");
                AppendLazyLoadCodeEnd(sb, lazyLoadInitiated);

                sb.AppendLine("EndCase");

                // Receives the flag from the start call, so any try block opened there is closed
                // here.
                AppendLoadComponentSubroutineEnd(sb, useTryCatch);

            }
        }

        /// <summary>
        /// Reads the name from the same transaction that the Transaction property returns.
        /// </summary>
        public string TransactionName
        {
            get
            {
                return Transaction.Name;
            }
        }

        /// <summary>
        /// Resolved on every read through EntityManagerElement.Parent, with no caching on this
        /// element. It returns the same transaction as RelatedTransaction.
        /// </summary>
        public Artech.Genexus.Common.Objects.Transaction Transaction
        {
            get
            {
                return this.EntityManagerElement.Parent.Transaction;
            }
        }

        #region IGarroTixInstanceElement
        /// <summary>
        /// Joins the parent's path and this element's name with a slash. A parent path
        /// "Root/Components" and ElementName "General" give "Root/Components/General"; before
        /// LoadFrom the last segment is "&lt;Unknown&gt;".
        /// </summary>
        public string InternalPatternInstancePartPath
        {
            get
            {
                return string.Format("{0}/{1}", Parent.InternalPatternInstancePartPath, ElementName);
            }
        }
        #endregion

        #endregion

        #region ITabularElement Members

        /// <summary>
        /// True as soon as one action has a non-empty condition, or Modes carries a delete or
        /// update condition. An insert condition, if any, does not count here.
        /// </summary>
        public bool HasConditionalAction()
        {
            return Actions.GetAllActions().Any(a => !string.IsNullOrEmpty(a.GetCondition()))
            || !string.IsNullOrEmpty(Modes.DeleteCondition) || !string.IsNullOrEmpty(Modes.UpdateCondition);
        }

        /// <summary>
        /// Drops the cached GeneralObject so the next GetHelper call builds a new one from the
        /// current state, then asks the runtime for a full garbage collection.
        /// </summary>
        public void DeleteHelper()
        {
            _tabularHelper = null;
            GC.Collect();
        }

        #endregion

        /// <summary>
        /// Resolves the layout in this order: the element's own reference (responsive or standard,
        /// depending on how the instance generates), then the matching layout from freshly reloaded
        /// settings. If neither gives a key, it throws with a message naming InternalPath.
        /// </summary>
        public LayoutObject GetLayoutObject()
        {
            // In case of having a GenexusResponsive instance we will take the ResponsiveLayoutObject.
            EntityKey layoutKey = Instance.IsGeneratingResponsive ? m_ResponsiveLayoutObjectReference?.EntityKey : m_LayoutObjectReference?.EntityKey;
            // Only when the element has no reference of its own are the settings consulted.
            if (layoutKey == null)
            {
                // The settings cache is cleared before Get, so the key comes from the model's
                // current settings and not from an earlier cached copy.
                GarroTixSettings.ResetCache(Instance.Model);

                GarroTixSettings generalSettings = GarroTixSettings.Get(Instance.Model);
                // The responsive branch tolerates a missing responsive layout by producing a null
                // key. The standard branch reads GeneralLayout.Key directly.
                layoutKey = Instance.IsGeneratingResponsive ? generalSettings.Layout.ResponsiveGeneralLayout?.Key : generalSettings.Layout.GeneralLayout.Key;
            }
            if (layoutKey != null)
            {
                // The layout object is looked up by key in a model-wide cache, so repeated calls
                // for the same key share one LayoutObject.
                return LayoutObjectCache.GetLayoutObject(layoutKey, Instance.Model);
            }
            else
            {
                // In case we are using a GenexusResponsive Instance and the ResponsiveGeneratorBasedLayout is not in the settings we will show an specific exception.
                if (Instance.IsGeneratingResponsive)
                {
                    // The responsive message also reports the design system family from the
                    // general settings, which points to the setting that lacks a responsive
                    // layout.
                    throw new PatternApplicationException(String.Format(Messages.ResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath, DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(this.Instance.Model))));
                }
                throw new PatternApplicationException(String.Format(Messages.NonResponsiveLayoutNotFoundForElementExceptionMessage, InternalPath));
            }
        }

        /// <summary>
        /// Copies this element's settings onto the generated object. kbObject is expected to be a
        /// WebPanel: the as cast yields null for anything else, and the first assignment then
        /// throws. Steps run in order: description, theme, WebUX, then the permission prefix.
        /// </summary>
        public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
        {

            WebPanel webPanel = kbObject as WebPanel;

            webPanel.Description = this.Description;

            GarroTixInstance entityServicesInstance = Instance;
            // When SetObjectTheme is on, the instance theme wins. Without it, the theme comes from
            // the settings property chosen by responsive generation, and if that is empty the
            // WebPanel's Theme is reset to its default. When SetObjectTheme is off, Theme is
            // always reset.
            if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
            {
                if (entityServicesInstance.Theme != null)
                {
                    webPanel.SetPropertyValue("Theme", new Artech.Genexus.Common.CustomTypes.ThemeWebReference(entityServicesInstance.Theme.Key));
                }
                else
                {
                    // Responsive generation reads the responsive web theme setting; otherwise it
                    // reads the plain "Theme" setting.
                    string settingPropertyName = Instance.ShouldGenerateResponsive() ? ResponsiveWebThemeProperty.Instance.Name : "Theme";
                    if (generalSettings.GetPropertyValue<KBObjectReference>(settingPropertyName) != null)
                        webPanel.SetPropertyValue("Theme", new Artech.Genexus.Common.CustomTypes.ThemeWebReference(generalSettings.GetPropertyValue<KBObjectReference>(settingPropertyName).EntityKey));
                    else
                        webPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
                }
            }
            else
            {
                webPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
            }

            // set the webUX value if it has a different value than webPanel have
            if (generalSettings.GetSmoothUXValue() != webPanel.GetPropertyValue<string>("WebUX"))
                webPanel.SetPropertyValue("WebUX", generalSettings.GetSmoothUXValue());

            #region UserPermissions
            // The prefix is written only when the setting applies to all objects. It then comes
            // from the entity security name if that option is on, or else from the related
            // transaction's own prefix. A security name that fails validation writes nothing and
            // keeps the panel's existing prefix.
            if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
            {
                if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
                {
                    string EntitySecurityName = RelatedTransactionElement.EntitySecurityName;
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(EntitySecurityName))
                    {
                        webPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", EntitySecurityName);
                    }
                }
                else
                    webPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", RelatedTransaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
            }
            #endregion UserPermissions

        }

        #region Helper & Arguments & Parameters

        /// <summary>
        /// Builds the helper from the model and this element on first use. The same instance is
        /// returned on later calls until DeleteHelper clears it.
        /// </summary>
        public GeneralObject GetHelper()
        {
            if (_tabularHelper == null)
            {
                _tabularHelper = new GeneralObject(this.Instance.Model, this);
            }
            return _tabularHelper;
        }

        /// <summary>
        /// Before building the helper, both this element and EntityManagerElement are given empty
        /// ParametersElement objects if they have none. Assigning through the Parameters setter
        /// also sets the new child's Parent. The helper is cached, so later changes to either
        /// Parameters object are not reflected in which helper instance is used.
        /// </summary>
        public BaseParameters ParametersHelper
        {
            get
            {
                if (_parametersHelper == null)
                {
                    if (Parameters == null)
                    {
                        Parameters = new ParametersElement();
                    }
                    if (EntityManagerElement.Parameters == null)
                    {
                        EntityManagerElement.Parameters = new ParametersElement();
                    }
                    _parametersHelper = new EntityManagerParameters(EntityManagerElement);
                }
                return _parametersHelper;
            }
        }

        /// <summary>
        /// Built once from EntityManagerElement and this element, then reused. It supplies the
        /// argument text for GetWebComponentArguments.
        /// </summary>
        public Jalnora.SELDAZO.Common.BaseArguments ArgumentsHelper
        {
            get
            {
                if (_argumentsHelper == null)
                {
                    _argumentsHelper = new EntityManagerArguments(EntityManagerElement, this);
                    return _argumentsHelper;
                }
                return _argumentsHelper;
            }
        }
        #endregion

        #region IParameters

        /// <summary>
        /// Exposes this element's own Parameters. It can be null until ParametersHelper has run or
        /// parameters were loaded.
        /// </summary>
        public Jalnora.SELDAZO.Common.CommonParameters IParameters
        {
            get
            {
                return Parameters;
            }
        }

        #endregion

        #region IItems

        /// <summary>
        /// Builds a new collection on every read from Attributes.Items. Attributes must be set, and
        /// any item that is not an IBaseItem appears as null because of the as cast.
        /// </summary>
        public Artech.Common.Collections.IBaseCollection<GarmeLin.SELDAZO.Common.Item.IBaseItem> IItems
        {
            get
            {
                return Attributes.Items.ConvertAll<IBaseItem>(esInstanceElement => esInstanceElement as IBaseItem);
            }
        }

        #endregion

        #region IProperties

        /// <summary>
        /// Comes from the element stored at load time, not from a copy. A clone or an unloaded
        /// element has no stored element here.
        /// </summary>
        public IPropertyBag ItemProperties
        {
            get
            {
                return m_element.Attributes;
            }
        }

        /// <summary>
        /// Each activity-log member recomputes its value from ItemProperties on every access;
        /// nothing is cached on this element.
        /// </summary>
        public LanviRa.Utils.ActivityLogValue ActivityLogValue
        {
            get
            {
                return ActivityLogProperties.ActivityLogValue(ItemProperties);
            }
        }

        public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get
            {
                return ActivityLogProperties.ActivityLogDefaultItems(ItemProperties);
            }
        }

        public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItemsCollection
        {
            get
            {
                return ActivityLogProperties.ActivityLogItemsCollection(ItemProperties);
            }
        }
        public string ActivityLogClass
        {
            get
            {
                return Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogClass(ItemProperties);
            }
        }


        #endregion




        #region RulesCode
        /// <summary>
        /// Builds the rules text. It starts with a parm rule when the parameters helper produces
        /// any text, then appends the Rules, FormSection and Attributes rules in that order,
        /// skipping each one that is null. If GenerateParameters returns "in: &amp;A", the first
        /// line is parm(in: &amp;A);.
        /// </summary>
        public string RulesCode()
        {
            StringBuilder sb = new StringBuilder();
            //Generate parameters
            string paramString = ParametersHelper.GenerateParameters(true, "in: ");

            // An empty parameter string suppresses the parm rule, so an element with no parameters
            // starts directly with its other rules.
            if (paramString != string.Empty)
            {
                sb.AppendLine("parm(" + paramString + ");");
            }
            // Each child appends to the same builder, so the order of these calls is the order of
            // the rules in the output.
            if (Rules != null)
            {
                Rules.RulesCode(sb);
            }
            if (FormSection != null)
            {
                FormSection.RulesCode(sb);
            }
            if (Attributes != null)
            {
                Attributes.RulesCode(sb);
            }

            return sb.ToString();
        }

        #endregion
        #region ISettingsThemeElement

        /// <summary>
        /// Same lookup as Transaction: it goes through EntityManagerElement.Parent on every read.
        /// </summary>
        public Transaction RelatedTransaction
        {
            get
            {
                return this.EntityManagerElement.Parent.Transaction;
            }
        }

        /// <summary>
        /// A new ReferencedTransaction wrapper is created on every access from the entity manager's
        /// parent and the entity manager itself. SetProperties reads EntitySecurityName through it.
        /// </summary>
        public IReferencedTransaction RelatedTransactionElement
        {
            get
            {
                return new ReferencedTransaction(this.EntityManagerElement.Parent, this.EntityManagerElement, null, null, null);
            }
        }

        public string RelatedTransactionName
        {
            get
            {
                return this.EntityManagerElement.Parent.Transaction.Name;
            }
        }

        #endregion


        #region IStandardActionsSecurity

        /// <summary>
        /// These security and user-activity names are not stored on this element; each read
        /// forwards to EntityManagerElement.Parent.
        /// </summary>
        public string EntitySecurityName
        {
            get
            {
                return this.EntityManagerElement.Parent.EntitySecurityName;
            }
        }

        public string UserActivityInsert
        {
            get
            {
                return this.EntityManagerElement.Parent.UserActivityInsert;
            }
        }

        public string UserActivityUpdate
        {
            get
            {
                return this.EntityManagerElement.Parent.UserActivityUpdate;
            }
        }

        public string UserActivityDelete
        {
            get
            {
                return this.EntityManagerElement.Parent.UserActivityDelete;
            }
        }

        public string UserActivityDisplay
        {
            get
            {
                return this.EntityManagerElement.Parent.UserActivityDisplay;
            }
        }

        public string UserActivityList
        {
            get
            {
                return this.EntityManagerElement.Parent.UserActivityList;
            }
        }

        /// <summary>
        /// False when no Actions element exists; otherwise the actions collection decides.
        /// </summary>
        public bool GenerateAnyNoStandardActionsSecurity
        {
            get
            {
                return Actions != null && Actions.GenerateAnyActionSecurity;
            }
        }

        /// <summary>
        /// Returns the value of the security property on the entity manager's transaction.
        /// </summary>
        public bool GenerateStandardActionsSecurity
        {
            get
            {
                if (RelatedTransactionElement == null)
                {
                    return false;
                }

                return SecurityTrnProperty.Instance.GetValue(EntityManagerElement.Parent.Transaction);
            }
        }
        #endregion

        /// <summary>
        /// Starts from the defaults in Initialize with no parent, so the lazy getters and Instance
        /// cannot be used until Parent is set.
        /// </summary>
        public GeneralElement()
        {
            Initialize();
        }
        public GeneralElement( string name )
        {
            Initialize();
            // Assigned through the setter after Initialize, so the name counts as explicitly set
            // and is written by SaveTo.
            Name = name;
        }

        /// <summary>
        /// Resets every setting and its default flag, creates a fresh Modes and clears all other
        /// children. LoadFrom calls it too, so reloading discards children that the new element
        /// does not contain. Parent, InternalPath, the stored element, ComponentPosition and the
        /// cached helpers are left unchanged.
        /// </summary>
        public void Initialize()
        {
            //
            //default values, including child elements
            //
            m_ElementName = "<Unknown>";
            m_Name = "";
            m_IsNameDefault = true;
            m_Code = "";
            m_IsCodeDefault = true;
            m_Description = "";
            m_IsDescriptionDefault = true;
            m_TitleAtt = null;
            m_TitleAttReference = null;
            m_IsTitleAttDefault = true;
            m_TitleValue = "";
            m_IsTitleValueDefault = true;
            m_Icon = null;
            m_IconReference = null;
            m_IsIconDefault = true;
            m_LayoutObject = null;
            m_LayoutObjectReference = null;
            m_IsLayoutObjectDefault = true;
            m_ResponsiveLayoutObject = null;
            m_ResponsiveLayoutObjectReference = null;
            m_IsResponsiveLayoutObjectDefault = true;
            m_Condition = "";
            m_IsConditionDefault = true;
            // CheckConditionInForEach starts as true, unlike the other flags, which start as
            // false.
            m_CheckConditionInForEach = true;
            m_IsCheckConditionInForEachDefault = true;
            m_ContentWebComponent = null;
            m_ContentWebComponentReference = null;
            m_IsContentWebComponentDefault = true;
            // Both content settings start as "Transaction" from the nested value classes at the
            // end of the class.
            m_ContentInDisplayMode = ContentInDisplayModeValue.Transaction;
            m_IsContentInDisplayModeDefault = true;
            m_ContentInEditModes = ContentInEditModesValue.Transaction;
            m_IsContentInEditModesDefault = true;
            m_Collapsible = false;
            m_IsCollapsibleDefault = true;
            m_StartCollapsed = false;
            m_IsStartCollapsedDefault = true;
            // Modes is the only child created by default, and its Parent is linked right away so
            // the modes element can reach back to this one.
            m_Modes = new TabularModesElement();
            m_Modes.Parent = this;
            m_Parameters = null;
            m_Attributes = null;
            m_Actions = null;
            m_Variables = null;
            m_FormSection = null;
            m_Rules = null;
            m_Events = null;
            m_GeneXus90ErrorToFixInConversion = null;
            m_GeneXus90WaringInConversion = null;
        }

        #region ElementPropertiesMembers

        GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            // Through this interface a missing Parent yields a null instance. The public Instance
            // property below has no such guard.
            get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; }
        }

        public GarroTixInstance Instance
        {
            get
            {
                // Casts Parent to the instance-element interface and reads its Instance. A null
                // Parent throws here, and the lazy getters, GetLayoutObject and SetProperties all
                // depend on this path.
                return ((IGarroTixInstanceElement)Parent).Instance;
            }
        }

        public TData GetInstance<TData>() where TData : class
        {
            // The double cast through object lets any class type be requested. A null Instance
            // returns null; a type that does not match throws InvalidCastException.
            return (TData)(object)Instance;
        }

        /// <summary>
        /// Gets or sets the value of the Parent property.
        /// </summary>
        public new ComponentsElement Parent
        {
            // Hides the base Parent with the typed collection. Only code inside the assembly can
            // set it; neither Clone nor LoadFrom does.
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }
        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return Parent; }
        }
        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }
        /// <summary>
        /// Both interface Clone methods return the class Clone, so the copy is detached from any
        /// parent.
        /// </summary>
        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }
        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        /// <summary>
        /// Gets or sets the value of the Name property.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            // Any assignment, even of the same or an empty value, marks the name as explicitly
            // set, so SaveTo will write it.
            set
            {
                m_Name = value;
                m_IsNameDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Code property.
        /// </summary>
        public string Code
        {
            get { return m_Code; }
            set
            {
                m_Code = value;
                m_IsCodeDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Description property.
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the TitleAtt property.
        /// </summary>
        public Artech.Genexus.Common.Objects.Attribute TitleAtt
        {
            // On first read with a stored reference, the attribute is resolved through
            // Instance.Model and cached. A reference to an object that is not an Attribute makes
            // the cast throw. Later reads return the cache.
            get
            {
                if (m_TitleAtt == null && m_TitleAttReference != null)
                {
                    m_TitleAtt = (Artech.Genexus.Common.Objects.Attribute)m_TitleAttReference.GetKBObject(Instance.Model);
                }
                return m_TitleAtt;
            }
            set
            {
                // Assigning an attribute rebuilds the reference from it; assigning null clears
                // both. Either way the value then counts as explicitly set.
                m_TitleAtt = value;
                m_TitleAttReference = value != null ? new KBObjectReference(value) : null;
                m_IsTitleAttDefault = false;
            }
        }

        /// <summary>
        /// Gets the value of the TitleAtt property's Name.
        /// </summary>
        public string TitleAttName
        {
            get
            {
                // Reading the name may trigger resolution of the attribute through the model.
                return TitleAtt == null ? null : TitleAtt.Name;
            }
        }

        /// <summary>
        /// Gets or sets the value of the TitleValue property.
        /// </summary>
        public string TitleValue
        {
            get { return m_TitleValue; }
            set
            {
                m_TitleValue = value;
                m_IsTitleValueDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Icon property.
        /// </summary>
        public Artech.Genexus.Common.Objects.Image Icon
        {
            get
            {
                // Same lazy resolution as TitleAtt, using the icon reference and a cast to Image.
                if (m_Icon == null && m_IconReference != null)
                {
                    m_Icon = (Artech.Genexus.Common.Objects.Image)m_IconReference.GetKBObject(Instance.Model);
                }
                return m_Icon;
            }
            set
            {
                m_Icon = value;
                m_IconReference = value != null ? new KBObjectReference(value) : null;
                m_IsIconDefault = false;
            }
        }

        /// <summary>
        /// Gets the value of the Icon property's Name.
        /// </summary>
        public string IconName
        {
            get
            {
                return Icon == null ? null : Icon.Name;
            }
        }

        /// <summary>
        /// Gets or sets the value of the LayoutObject property.
        /// </summary>
        public Artech.Genexus.Common.Objects.WebPanel LayoutObject
        {
            get
            {
                // Resolved lazily from its reference like TitleAtt. GetLayoutObject does not use
                // this property; it reads the reference key directly.
                if (m_LayoutObject == null && m_LayoutObjectReference != null)
                {
                    m_LayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_LayoutObjectReference.GetKBObject(Instance.Model);
                }
                return m_LayoutObject;
            }
            set
            {
                m_LayoutObject = value;
                m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
                m_IsLayoutObjectDefault = false;
            }
        }

        /// <summary>
        /// Gets the value of the LayoutObject property's Name.
        /// </summary>
        public string LayoutObjectName
        {
            get
            {
                return LayoutObject == null ? null : LayoutObject.Name;
            }
        }

        /// <summary>
        /// Gets or sets the value of the ResponsiveLayoutObject property.
        /// </summary>
        public Artech.Genexus.Common.Objects.WebPanel ResponsiveLayoutObject
        {
            get
            {
                // Same lazy pattern, with a separate reference that GetLayoutObject uses when the
                // instance generates responsive output.
                if (m_ResponsiveLayoutObject == null && m_ResponsiveLayoutObjectReference != null)
                {
                    m_ResponsiveLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_ResponsiveLayoutObjectReference.GetKBObject(Instance.Model);
                }
                return m_ResponsiveLayoutObject;
            }
            set
            {
                m_ResponsiveLayoutObject = value;
                m_ResponsiveLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
                m_IsResponsiveLayoutObjectDefault = false;
            }
        }

        /// <summary>
        /// Gets the value of the ResponsiveLayoutObject property's Name.
        /// </summary>
        public string ResponsiveLayoutObjectName
        {
            get
            {
                return ResponsiveLayoutObject == null ? null : ResponsiveLayoutObject.Name;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Condition property.
        /// </summary>
        public string Condition
        {
            get { return m_Condition; }
            set
            {
                m_Condition = value;
                m_IsConditionDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the CheckConditionInForEach property.
        /// </summary>
        public bool CheckConditionInForEach
        {
            get { return m_CheckConditionInForEach; }
            set
            {
                // Marks the flag as explicitly set even when it is assigned its default of true.
                m_CheckConditionInForEach = value;
                m_IsCheckConditionInForEachDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the ContentWebComponent property.
        /// </summary>
        public Artech.Genexus.Common.Objects.WebPanel ContentWebComponent
        {
            get
            {
                // Same lazy resolution, casting the referenced object to WebPanel.
                if (m_ContentWebComponent == null && m_ContentWebComponentReference != null)
                {
                    m_ContentWebComponent = (Artech.Genexus.Common.Objects.WebPanel)m_ContentWebComponentReference.GetKBObject(Instance.Model);
                }
                return m_ContentWebComponent;
            }
            set
            {
                m_ContentWebComponent = value;
                m_ContentWebComponentReference = value != null ? new KBObjectReference(value) : null;
                m_IsContentWebComponentDefault = false;
            }
        }

        /// <summary>
        /// Gets the value of the ContentWebComponent property's Name.
        /// </summary>
        public string ContentWebComponentName
        {
            get
            {
                return ContentWebComponent == null ? null : ContentWebComponent.Name;
            }
        }

        /// <summary>
        /// Gets or sets the value of the ContentInDisplayMode property.
        /// </summary>
        public string ContentInDisplayMode
        {
            get { return m_ContentInDisplayMode; }
            set
            {
                // The content settings are plain strings. Nothing here checks them against the
                // value classes, so any text is stored and saved.
                m_ContentInDisplayMode = value;
                m_IsContentInDisplayModeDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the ContentInEditModes property.
        /// </summary>
        public string ContentInEditModes
        {
            get { return m_ContentInEditModes; }
            set
            {
                m_ContentInEditModes = value;
                m_IsContentInEditModesDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Collapsible property.
        /// </summary>
        public bool Collapsible
        {
            get { return m_Collapsible; }
            set
            {
                m_Collapsible = value;
                m_IsCollapsibleDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the StartCollapsed property.
        /// </summary>
        public bool StartCollapsed
        {
            get { return m_StartCollapsed; }
            set
            {
                m_StartCollapsed = value;
                m_IsStartCollapsedDefault = false;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Modes property.
        /// </summary>
        public TabularModesElement Modes
        {
            get { return m_Modes; }
            set
            {
                // Rejecting null keeps the invariant that Modes always exists, which
                // AppendLoadComponentSubroutineCode and Clone depend on.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                m_Modes = value;
                // The replacement Modes is linked back to this element as its parent.
                m_Modes.Parent = this;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Parameters property.
        /// </summary>
        public ParametersElement Parameters
        {
            get { return m_Parameters; }
            set
            {
                // The optional children accept null. A non-null child is linked to this element; a
                // removed child keeps its old Parent.
                m_Parameters = value;
                if (m_Parameters != null)
                {
                    m_Parameters.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Attributes property.
        /// </summary>
        public AttributesInFormSectionElement Attributes
        {
            get { return m_Attributes; }
            set
            {
                m_Attributes = value;
                if (m_Attributes != null)
                {
                    m_Attributes.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Actions property.
        /// </summary>
        public ActionsElement Actions
        {
            get { return m_Actions; }
            set
            {
                m_Actions = value;
                if (m_Actions != null)
                {
                    m_Actions.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Variables property.
        /// </summary>
        public VariablesDefinitionElement Variables
        {
            get { return m_Variables; }
            set
            {
                m_Variables = value;
                if (m_Variables != null)
                {
                    m_Variables.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the FormSection property.
        /// </summary>
        public FormSectionElement FormSection
        {
            get { return m_FormSection; }
            set
            {
                m_FormSection = value;
                if (m_FormSection != null)
                {
                    m_FormSection.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Rules property.
        /// </summary>
        public RulesElement Rules
        {
            get { return m_Rules; }
            set
            {
                m_Rules = value;
                if (m_Rules != null)
                {
                    m_Rules.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Events property.
        /// </summary>
        public EventsElement Events
        {
            get { return m_Events; }
            set
            {
                m_Events = value;
                if (m_Events != null)
                {
                    m_Events.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the GeneXus90ErrorToFixInConversion property.
        /// </summary>
        public GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
        {
            get { return m_GeneXus90ErrorToFixInConversion; }
            set
            {
                m_GeneXus90ErrorToFixInConversion = value;
                if (m_GeneXus90ErrorToFixInConversion != null)
                {
                    m_GeneXus90ErrorToFixInConversion.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the GeneXus90WaringInConversion property.
        /// </summary>
        public GeneXus90WaringInConversionElement GeneXus90WaringInConversion
        {
            get { return m_GeneXus90WaringInConversion; }
            set
            {
                m_GeneXus90WaringInConversion = value;
                if (m_GeneXus90WaringInConversion != null)
                {
                    m_GeneXus90WaringInConversion.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets the internal path of this part within the Pattern Instance
        /// </summary>
        public string InternalPath
        {
            // Set from the element at the start of LoadFrom and at the end of SaveTo.
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }
        #endregion
        #region Load & Save & Clone & Helpers
        /// <summary>
        /// Fills this element from a stored element in a set order: argument check, InternalPath,
        /// type check, Initialize, scalar attributes, children, then OnLoadedFrom. InternalPath is
        /// assigned before the type check, so it is updated even when the check then throws.
        /// </summary>
        internal void LoadFrom( PatternInstanceElement element )
        {
            if( element == null )
            {
                throw new ArgumentNullException( nameof(element) );
            }
            this.InternalPath = element.InternalPath;
            if( element.Type != "General" )
            {
                // Only elements whose Type is exactly "General" are accepted; any other type stops
                // loading before the current state is reset.
                throw new PatternInstanceException( string.Format( "Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "General" ) );
            }

            // Resetting here means a setting or child missing from the element falls back to its
            // default instead of keeping a value from an earlier load.
            Initialize();

            m_ElementName = element.Name;
            m_Name = element.Attributes.GetPropertyValue<string>( "name" );
            m_IsNameDefault = element.Attributes.IsPropertyDefault( "name" );
            m_Code = element.Attributes.GetPropertyValue<string>( "code" );
            m_IsCodeDefault = element.Attributes.IsPropertyDefault( "code" );
            m_Description = element.Attributes.GetPropertyValue<string>( "description" );
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault( "description" );
            // Only references are read for the object-valued settings. Their object caches stay
            // null from Initialize and are resolved on first getter access.
            m_TitleAttReference = element.Attributes.GetPropertyValue<KBObjectReference>( "titleAttReference" );
            m_IsTitleAttDefault = element.Attributes.IsPropertyDefault( "titleAtt" );
            m_TitleValue = element.Attributes.GetPropertyValue<string>( "titleValue" );
            m_IsTitleValueDefault = element.Attributes.IsPropertyDefault( "titleValue" );
            m_IconReference = element.Attributes.GetPropertyValue<KBObjectReference>( "iconReference" );
            m_IsIconDefault = element.Attributes.IsPropertyDefault( "icon" );
            m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>( "LayoutObjectReference" );
            m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault( "LayoutObject" );
            m_ResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>( "ResponsiveLayoutObjectReference" );
            m_IsResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault( "ResponsiveLayoutObject" );
            m_Condition = element.Attributes.GetPropertyValue<string>( "condition" );
            m_IsConditionDefault = element.Attributes.IsPropertyDefault( "condition" );
            m_CheckConditionInForEach = element.Attributes.GetPropertyValue<bool>( "checkConditionInForEach" );
            m_IsCheckConditionInForEachDefault = element.Attributes.IsPropertyDefault( "checkConditionInForEach" );
            m_ContentWebComponentReference = element.Attributes.GetPropertyValue<KBObjectReference>( "contentWebComponentReference" );
            m_IsContentWebComponentDefault = element.Attributes.IsPropertyDefault( "contentWebComponent" );
            m_ContentInDisplayMode = element.Attributes.GetPropertyValue<string>( "contentInDisplayMode" );
            m_IsContentInDisplayModeDefault = element.Attributes.IsPropertyDefault( "contentInDisplayMode" );
            m_ContentInEditModes = element.Attributes.GetPropertyValue<string>( "contentInEditModes" );
            m_IsContentInEditModesDefault = element.Attributes.IsPropertyDefault( "contentInEditModes" );
            m_Collapsible = element.Attributes.GetPropertyValue<bool>( "collapsible" );
            m_IsCollapsibleDefault = element.Attributes.IsPropertyDefault( "collapsible" );
            m_StartCollapsed = element.Attributes.GetPropertyValue<bool>( "startCollapsed" );
            m_IsStartCollapsedDefault = element.Attributes.IsPropertyDefault( "startCollapsed" );

            // Children are matched by exact name. Unknown names are ignored, and if a name
            // repeats, the last child wins because each one replaces the property. Modes is
            // replaced only when a "modes" child exists; otherwise the one from Initialize
            // remains.
            foreach( PatternInstanceElement elementChild in element.Children )
            {
                switch( elementChild.Name )
                {
                    case "modes":
                        TabularModesElement modes = new TabularModesElement();
                        modes.LoadFrom( elementChild );
                        this.Modes = modes;
                        break;
                    case "parameters":
                        ParametersElement parameters = new ParametersElement();
                        parameters.LoadFrom( elementChild );
                        this.Parameters = parameters;
                        break;
                    case "attributes":
                        AttributesInFormSectionElement attributes = new AttributesInFormSectionElement();
                        attributes.LoadFrom( elementChild );
                        this.Attributes = attributes;
                        break;
                    case "actions":
                        ActionsElement actions = new ActionsElement();
                        actions.LoadFrom( elementChild );
                        this.Actions = actions;
                        break;
                    case "variables":
                        VariablesDefinitionElement variables = new VariablesDefinitionElement();
                        variables.LoadFrom( elementChild );
                        this.Variables = variables;
                        break;
                    case "formSection":
                        FormSectionElement formSection = new FormSectionElement();
                        formSection.LoadFrom( elementChild );
                        this.FormSection = formSection;
                        break;
                    case "rules":
                        RulesElement rules = new RulesElement();
                        rules.LoadFrom( elementChild );
                        this.Rules = rules;
                        break;
                    case "events":
                        EventsElement events = new EventsElement();
                        events.LoadFrom( elementChild );
                        this.Events = events;
                        break;
                    case "GeneXus90ErrorToFixInConversion":
                        GeneXus90ErrorToFixInConversionElement generxus90ErrorToFixInConversion = new GeneXus90ErrorToFixInConversionElement();
                        generxus90ErrorToFixInConversion.LoadFrom( elementChild );
                        this.GeneXus90ErrorToFixInConversion = generxus90ErrorToFixInConversion;
                        break;
                    case "GeneXus90WaringInConversion":
                        GeneXus90WaringInConversionElement generxus90WaringInConversion = new GeneXus90WaringInConversionElement();
                        generxus90WaringInConversion.LoadFrom( elementChild );
                        this.GeneXus90WaringInConversion = generxus90WaringInConversion;
                        break;
                }
            }
            // Runs last, so the stored element and ComponentPosition reflect a fully loaded state.
            OnLoadedFrom(element);
        }

        /// <summary>
        /// Keeps the element for ItemProperties and reads the component position from its
        /// attributes.
        /// </summary>
        private void OnLoadedFrom(PatternInstanceElement element)
        {
            m_element = element;
            ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
        }

        /// <summary>
        /// Clears the target element and writes this element's state into it. The serializing flag
        /// is set on its attributes for the duration and reset at the end. Modes goes into the
        /// child returned by the "modes" indexer, while every other non-null child is added as a
        /// new child element.
        /// </summary>
        internal void SaveTo( PatternInstanceElement element )
        {
            if( element == null )
            {
                throw new ArgumentNullException( nameof(element) );
            }
            else if( element.Type != "General" )
            {
                throw new PatternInstanceException( string.Format( "Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "General" ) );
            }

            // Initializing the target first means settings that are now default, and children that
            // are now null, leave no trace from earlier saves.
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            // Only explicitly set, non-null values are written. On reload, IsPropertyDefault
            // reports true for the others, so their flags come back as default.
            SaveAttribute( element, "name", m_Name, m_IsNameDefault );
            SaveAttribute( element, "code", m_Code, m_IsCodeDefault );
            SaveAttribute( element, "description", m_Description, m_IsDescriptionDefault );
            SaveAttribute( element, "titleAttReference", m_TitleAttReference, m_IsTitleAttDefault );
            SaveAttribute( element, "titleValue", m_TitleValue, m_IsTitleValueDefault );
            SaveAttribute( element, "iconReference", m_IconReference, m_IsIconDefault );
            SaveAttribute( element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault );
            SaveAttribute( element, "ResponsiveLayoutObjectReference", m_ResponsiveLayoutObjectReference, m_IsResponsiveLayoutObjectDefault );
            SaveAttribute( element, "condition", m_Condition, m_IsConditionDefault );
            SaveAttribute( element, "checkConditionInForEach", m_CheckConditionInForEach, m_IsCheckConditionInForEachDefault );
            SaveAttribute( element, "contentWebComponentReference", m_ContentWebComponentReference, m_IsContentWebComponentDefault );
            SaveAttribute( element, "contentInDisplayMode", m_ContentInDisplayMode, m_IsContentInDisplayModeDefault );
            SaveAttribute( element, "contentInEditModes", m_ContentInEditModes, m_IsContentInEditModesDefault );
            SaveAttribute( element, "collapsible", m_Collapsible, m_IsCollapsibleDefault );
            SaveAttribute( element, "startCollapsed", m_StartCollapsed, m_IsStartCollapsedDefault );

            if( m_Modes != null )
            {
                PatternInstanceElement child = element.Children["modes"];
                m_Modes.SaveTo( child );
            }
            if( m_Parameters != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "parameters" );
                m_Parameters.SaveTo( child );
            }
            if( m_Attributes != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "attributes" );
                m_Attributes.SaveTo( child );
            }
            if( m_Actions != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "actions" );
                m_Actions.SaveTo( child );
            }
            if( m_Variables != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "variables" );
                m_Variables.SaveTo( child );
            }
            if( m_FormSection != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "formSection" );
                m_FormSection.SaveTo( child );
            }
            if( m_Rules != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "rules" );
                m_Rules.SaveTo( child );
            }
            if( m_Events != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "events" );
                m_Events.SaveTo( child );
            }
            if( m_GeneXus90ErrorToFixInConversion != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "GeneXus90ErrorToFixInConversion" );
                m_GeneXus90ErrorToFixInConversion.SaveTo( child );
            }
            if( m_GeneXus90WaringInConversion != null )
            {
                PatternInstanceElement child = element.Children.AddNewElement( "GeneXus90WaringInConversion" );
                m_GeneXus90WaringInConversion.SaveTo( child );
            }
            // Refreshed after the save, so it matches the element that now holds the data.
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes silently only when the value is not default and not null. A Name set to "" is
        /// written as ""; a Name never set is not written at all.
        /// </summary>
        private void SaveAttribute( PatternInstanceElement element, string attName, object attValue, bool isAttDefault )
        {
            if( !isAttDefault && attValue != null )
            {
                element.Attributes.SilentSetPropertyValue( attName, attValue );
            }
        }

        /// <summary>
        /// Copies every setting through the public setters, so each scalar becomes explicitly set
        /// in the clone even if it was default in the source. Object properties are read through
        /// the lazy getters, so the source needs a working Parent. The clone has no Parent,
        /// InternalPath, stored element or ComponentPosition, and its ElementName is
        /// "&lt;Unknown&gt;".
        /// </summary>
        public GeneralElement Clone()
        {
            GeneralElement clone = new GeneralElement();
            clone.Name = this.Name;
            clone.Code = this.Code;
            clone.Description = this.Description;
            clone.TitleAtt = this.TitleAtt;
            clone.TitleValue = this.TitleValue;
            clone.Icon = this.Icon;
            clone.LayoutObject = this.LayoutObject;
            clone.ResponsiveLayoutObject = this.ResponsiveLayoutObject;
            clone.Condition = this.Condition;
            clone.CheckConditionInForEach = this.CheckConditionInForEach;
            clone.ContentWebComponent = this.ContentWebComponent;
            clone.ContentInDisplayMode = this.ContentInDisplayMode;
            clone.ContentInEditModes = this.ContentInEditModes;
            clone.Collapsible = this.Collapsible;
            clone.StartCollapsed = this.StartCollapsed;
            // Modes is cloned unconditionally; the other children are cloned only when present, so
            // null children stay null in the copy.
            clone.Modes = this.Modes.Clone();
            if( this.Parameters != null )
            {
                clone.Parameters = this.Parameters.Clone();
            }
            if( this.Attributes != null )
            {
                clone.Attributes = this.Attributes.Clone();
            }
            if( this.Actions != null )
            {
                clone.Actions = this.Actions.Clone();
            }
            if( this.Variables != null )
            {
                clone.Variables = this.Variables.Clone();
            }
            if( this.FormSection != null )
            {
                clone.FormSection = this.FormSection.Clone();
            }
            if( this.Rules != null )
            {
                clone.Rules = this.Rules.Clone();
            }
            if( this.Events != null )
            {
                clone.Events = this.Events.Clone();
            }
            if( this.GeneXus90ErrorToFixInConversion != null )
            {
                clone.GeneXus90ErrorToFixInConversion = this.GeneXus90ErrorToFixInConversion.Clone();
            }
            if( this.GeneXus90WaringInConversion != null )
            {
                clone.GeneXus90WaringInConversion = this.GeneXus90WaringInConversion.Clone();
            }
            return clone;
        }

        #region Helpers Methods

        /// <summary>
        /// Resolves a relative child path. It removes the first segment from the caller's list and
        /// passes the remainder to the named child. An empty list returns this element, a known
        /// child name that is null returns null, and an unknown name throws. The index parsed from
        /// the segment is not used at this level.
        /// </summary>
        internal object GetElement( System.Collections.Generic.List<string> path )
        {
            object result = null;
            if( path.Count == 0 )
            {
                result = this;
            }
            else
            {
                string elementName;
                int index;
                // A segment may carry an index next to the name; ParseChildPath splits it so the
                // switch below matches on the bare name.
                GarroTixInstance.ParseChildPath( path[0], out elementName, out index );
                // The caller's list is changed in place, and each level consumes one segment
                // before recursing.
                path.RemoveAt( 0 );

                switch( elementName )
                {
                    case "modes":
                        if( Modes != null )
                        {
                            result = Modes.GetElement( path );
                        }
                        break;
                    case "parameters":
                        if( Parameters != null )
                        {
                            result = Parameters.GetElement( path );
                        }
                        break;
                    case "attributes":
                        if( Attributes != null )
                        {
                            result = Attributes.GetElement( path );
                        }
                        break;
                    case "actions":
                        if( Actions != null )
                        {
                            result = Actions.GetElement( path );
                        }
                        break;
                    case "variables":
                        if( Variables != null )
                        {
                            result = Variables.GetElement( path );
                        }
                        break;
                    case "formSection":
                        if( FormSection != null )
                        {
                            result = FormSection.GetElement( path );
                        }
                        break;
                    case "rules":
                        if( Rules != null )
                        {
                            result = Rules.GetElement( path );
                        }
                        break;
                    case "events":
                        if( Events != null )
                        {
                            result = Events.GetElement( path );
                        }
                        break;
                    case "GeneXus90ErrorToFixInConversion":
                        if( GeneXus90ErrorToFixInConversion != null )
                        {
                            result = GeneXus90ErrorToFixInConversion.GetElement( path );
                        }
                        break;
                    case "GeneXus90WaringInConversion":
                        if( GeneXus90WaringInConversion != null )
                        {
                            result = GeneXus90WaringInConversion.GetElement( path );
                        }
                        break;
                    default:
                        throw new PatternInstanceException( string.Format( "Child '{0}' not found in '{1}'.", elementName, GetType() ) );
                }

            }

            return result;
        }

        public override string ToString()
        {
            // Displays the element by its Description; an empty description gives an empty string.
            return string.Format( CultureInfo.CurrentCulture, "{0}", Description );
        }
        #endregion

        #endregion
        /// <summary>
        /// Allowed texts for ContentInDisplayMode; "Transaction" is the default set by Initialize.
        /// </summary>
        public static class ContentInDisplayModeValue
        {
            public const string Transaction = "Transaction";
            public const string Attributes = "Attributes";
            public const string WebComponent = "WebComponent";
        }
        /// <summary>
        /// Same three texts for ContentInEditModes, which also defaults to "Transaction".
        /// </summary>
        public static class ContentInEditModesValue
        {
            public const string Transaction = "Transaction";
            public const string Attributes = "Attributes";
            public const string WebComponent = "WebComponent";
        }
    }
}
