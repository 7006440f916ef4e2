/*
 * Holds the settings of one entity-manager element of a pattern instance and turns them into
 * generated source text for a web panel and its events. LoadFrom reads the element's attributes
 * and child elements into fields, each paired with an "is default" flag, and SaveTo writes back
 * only the values whose flag is cleared. Most members reach the model, settings and transaction
 * through Parent, so Parent must be set first, and ItemProperties and MasterPage only have values
 * after LoadFrom. The generators return or append code strings whose branches depend on the
 * effective components UI mode, either TabbedView or DefinedInComponents, and on the layout object
 * that GetLayoutObject resolves. Several generated pieces call one another by fixed names, such as
 * the subroutines 'CheckTabConditions', 'LoadAllTabs' and 'UpdateCommentsStatus', so emitters and
 * callers have to stay in step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using System.ComponentModel.Design;
using Artech.Architecture.Common.Descriptors;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;
using Artech.Common.Collections;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using GlobalEventsHelper = Artech.Architecture.Common.Objects.GlobalEventsHelper;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Most members go through Parent to reach the instance, the model and the related transaction,
    /// so an element that has no Parent can only be loaded, saved or cloned.
    /// </summary>
    public class EntityManagerElement : IGetSettingsThemeElement, IGarroTixInstanceElement, IK2BInstanceElement, ISetProperties, IGetHelper<BaseAllObject>, IGetParmArgHelper, IGetRelatedTransactionElement, IGetParameters, IRulesCode
    {


        /// <summary>
        /// These control names come from the shared layout definitions and are pasted verbatim into
        /// the generated code below, for example EntityEventSubscriptionImage + ".Visible = ...".
        /// </summary>
        public static readonly string EntityEventSubscriptionImage = Jalnora.SELDAZO.Common.LayoutObject.EntityManagerEventSubscriptionImage;
        public static readonly string EntityCommentsImage = Jalnora.SELDAZO.Common.LayoutObject.EntityManagerCommentsImage;
        public static readonly string EntityCloseCommentsImage = Jalnora.SELDAZO.Common.LayoutObject.EntityManagerCloseCommentsImage;
        public static readonly string EntityCommentsSection = Jalnora.SELDAZO.Common.LayoutObject.EntityManagerCommentsSection;
        public static readonly string InstanceCommentsComponent = Jalnora.SELDAZO.Common.LayoutObject.EntityManagerInstanceCommentsComponent;

        /// <summary>
        /// Starts empty and is only read and written through EntitySecurityNameAddedByPrepare;
        /// nothing else in this class uses it.
        /// </summary>
        string _entitySecurityNameAddedByPrepare = string.Empty;

        /// <summary>
        /// Set only by OnLoadedFrom, so ItemProperties and the ActivityLog* properties dereference
        /// null until LoadFrom has run.
        /// </summary>
        private PatternInstanceElement m_element;
        /// <summary>
        /// "&lt;Unknown&gt;" until LoadFrom copies the source element's name;
        /// InternalPatternInstancePartPath uses it as the path segment for this element.
        /// </summary>
        protected string m_ElementName;
        /// <summary>
        /// Each setting is stored as a value plus an m_Is...Default flag; public setters clear the
        /// flag, and SaveAttribute writes a value only when its flag is false and the value is not
        /// null.
        /// </summary>
        private string m_Name;
        private bool m_IsNameDefault;
        private bool m_UseBaseTrn;
        private bool m_IsUseBaseTrnDefault;
        private string m_Description;
        private bool m_IsDescriptionDefault;
        private string m_Caption;
        private bool m_IsCaptionDefault;
        /// <summary>
        /// The attribute and web panel settings keep both a resolved object and a
        /// KBObjectReference. Only the reference is loaded and saved, and the object is resolved
        /// from the model the first time it is read.
        /// </summary>
        private Artech.Genexus.Common.Objects.Attribute m_CaptionAtt;
        private KBObjectReference m_CaptionAttReference;
        private bool m_IsCaptionAttDefault;
        private string m_CaptionValue;
        private bool m_IsCaptionValueDefault;
        private Artech.Genexus.Common.Objects.WebPanel m_LayoutObject;
        private KBObjectReference m_LayoutObjectReference;
        private bool m_IsLayoutObjectDefault;
        private Artech.Genexus.Common.Objects.WebPanel m_ResponsiveLayoutObject;
        private KBObjectReference m_ResponsiveLayoutObjectReference;
        private bool m_IsResponsiveLayoutObjectDefault;
        private Artech.Genexus.Common.Objects.WebPanel m_ComponentDefinedResponsiveLayoutObject;
        private KBObjectReference m_ComponentDefinedResponsiveLayoutObjectReference;
        private bool m_IsComponentDefinedResponsiveLayoutObjectDefault;
        private bool m_BackToWorkWith;
        private bool m_IsBackToWorkWithDefault;
        private string m_BackToWorkWithCaption;
        private bool m_IsBackToWorkWithCaptionDefault;
        private bool m_UseParametersToCreateComponents;
        private bool m_IsUseParametersToCreateComponentsDefault;
        private string m_ComponentsUIGeneration;
        private bool m_IsComponentsUIGenerationDefault;
        private string m_ConvertedFrom90InstanceName;
        private bool m_IsConvertedFrom90InstanceNameDefault;
        private ParametersElement m_Parameters;
        private FixedDataElement m_FixedData;
        private ComponentsElement m_Components;
        private VariablesDefinitionElement m_Variables;
        private RulesElement m_Rules;
        private EventsElement m_Events;
        private FormSectionElement m_FormSection;
        private GeneXus90ErrorToFixInConversionElement m_GeneXus90ErrorToFixInConversion;
        private GeneXus90WaringInConversionElement m_GeneXus90WaringInConversion;
        /// <summary>
        /// The owning transaction element; set by the container through the internal setter and
        /// never copied by Clone.
        /// </summary>
        private TransactionElement m_Parent;
        /// <summary>
        /// Copied from the pattern element by both LoadFrom and SaveTo, and used in the
        /// layout-not-found exception messages.
        /// </summary>
        private string m_InternalPath;

        /// <summary>
        /// Looks first at the instance's own theme, then at a general-settings property, and
        /// returns null when neither is set. The property is the responsive web theme property when
        /// the instance generates responsive output and "Theme" otherwise.
        /// </summary>
        public Artech.Genexus.Common.CustomTypes.ThemeWebReference ActualThemeReference
        {
            get
            {
                if (this.Instance.Theme != null)
                    return new Artech.Genexus.Common.CustomTypes.ThemeWebReference(this.Instance.Theme);

                // Each read of this property fetches the general settings again, so callers that
                // read it twice do the lookup twice.
                Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(this.Instance.Model);
                string themePropertyName = (this.Instance.ShouldGenerateResponsive()) ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";
                KBObjectReference generalSettingsTheme = generalSettings.GetPropertyValue<KBObjectReference>(themePropertyName);
                if (generalSettingsTheme != null)
                    return new Artech.Genexus.Common.CustomTypes.ThemeWebReference(generalSettingsTheme.EntityKey);
                return null;
            }
        }

        /// <summary>
        /// Initialize gives every field its default and, above all, creates an empty Components
        /// group, so Components is never null after construction.
        /// </summary>
        public EntityManagerElement()
        {
            this.Initialize();
        }


        /// <summary>
        /// Copies the element's settings onto the generated web panel. A null object or a
        /// non-WebPanel object raises PatternApplicationException before anything is changed.
        /// </summary>
        public void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings)
        {
            if (kbObject == null)
                throw new Artech.Packages.Patterns.PatternApplicationException(string.Format("{0} Is Null", "KBObject"));
            if (!(kbObject is Artech.Genexus.Common.Objects.WebPanel))
                throw new Artech.Packages.Patterns.PatternApplicationException(string.Format("{0} is not a {1}", kbObject.Name, "WebPanel"));

            Artech.Genexus.Common.Objects.WebPanel webPanel = kbObject as Artech.Genexus.Common.Objects.WebPanel;
            GarroTixSettings settings = this.Instance.Settings;
            // The history component only gets the WEB_COMP property set to "Yes"; the early return
            // skips the description, master page, theme, security and WebUX steps.
            if (patternObject == GarroTixObject.HistoryComponent)
            {
                webPanel.SetPropertyValue("WEB_COMP", "Yes");
                return;
            }

            webPanel.Description = this.Description;
            SetMasterPageInEntityManager(webPanel);
            // STD_FUNC_OBJECT is set to "No" only when the template asks for it; otherwise the
            // panel's current value is left as it is.
            if (settings.Template.SetAllowNonStandardFunctions)
                webPanel.SetPropertyValue("STD_FUNC_OBJECT", "No");

            // With SetObjectTheme on, the resolved theme is written, or the property is reset when
            // no theme resolves; with it off, the theme is always reset to its default.
            if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
            {
                if (this.ActualThemeReference != null)
                    webPanel.SetPropertyValue("Theme", this.ActualThemeReference);
                else
                    webPanel.GetPropertyDefinition("Theme").ResetValue(webPanel);
            }
            else
            {
                webPanel.GetPropertyDefinition("Theme").ResetValue(kbObject);
            }

            // The permission prefix is written only when SetPermissionPrefixInAllObjects is on. It
            // is then either the entity security name, written only if ValidatePermissionPrefix
            // accepts it, or a copy of the related transaction's own prefix property.
            if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
            {
                if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
                {
                    string permissionPrefix = this.RelatedTransactionElement.EntitySecurityName;
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(permissionPrefix))
                        webPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", permissionPrefix);
                }
                else
                {
                    webPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", this.RelatedTransaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
                }
            }

            // WebUX is written only when it differs from the smooth-UX value in general settings,
            // so an equal value leaves the property untouched.
            if (generalSettings.GetSmoothUXValue() != webPanel.GetPropertyValue<string>("WebUX"))
                webPanel.SetPropertyValue("WebUX", generalSettings.GetSmoothUXValue());
        }

        /// <summary>
        /// Resets MasterPage first, so the value read back is the panel's default. It then applies
        /// the instance's MasterPageObject when present and different by object key; with no
        /// instance master page it falls back to the layout object's master page.
        /// </summary>
        private void SetMasterPageInEntityManager(Artech.Genexus.Common.Objects.WebPanel entityManager)
        {
            entityManager.ResetProperty("MasterPage");
            WebPanelReference currentMasterPage = entityManager.GetPropertyValue<WebPanelReference>("MasterPage");
            if ((object)currentMasterPage != null && (object)this.MasterPage != null)
            {
                if (currentMasterPage.ObjKey != this.MasterPage.ObjKey)
                    entityManager.SetPropertyValue("MasterPage", this.MasterPage);
            }
            else if ((object)this.MasterPage != null)
            {
                entityManager.SetPropertyValue("MasterPage", this.MasterPage);
            }
            else
            {
                // Reaching this branch calls GetLayoutObject, which throws
                // PatternApplicationException when neither the element nor the settings name a
                // layout.
                entityManager.SetPropertyValue("MasterPage", this.GetLayoutObject().MasterPageReference);
            }
        }


        /// <summary>
        /// Initializes all the fields of the instance element using the default values of each field
        /// </summary>
        public void Initialize()
        {
            // Runs from the constructor and again at the start of LoadFrom, so a reload first
            // discards every previously loaded value and child.
            m_ElementName = "<Unknown>";
            m_Name = "";
            m_IsNameDefault = true;
            // UseBaseTrn is the only boolean that defaults to true; it decides whether the
            // generated 'CheckTabConditions' For Each names the base transaction.
            m_UseBaseTrn = true;
            m_IsUseBaseTrnDefault = true;
            m_Description = "";
            m_IsDescriptionDefault = true;
            m_Caption = "";
            m_IsCaptionDefault = true;
            m_CaptionAtt = null;
            m_CaptionAttReference = null;
            m_IsCaptionAttDefault = true;
            m_CaptionValue = "";
            m_IsCaptionValueDefault = true;
            m_LayoutObject = null;
            m_LayoutObjectReference = null;
            m_IsLayoutObjectDefault = true;
            m_ResponsiveLayoutObject = null;
            m_ResponsiveLayoutObjectReference = null;
            m_IsResponsiveLayoutObjectDefault = true;
            m_ComponentDefinedResponsiveLayoutObject = null;
            m_ComponentDefinedResponsiveLayoutObjectReference = null;
            m_IsComponentDefinedResponsiveLayoutObjectDefault = true;
            m_BackToWorkWith = false;
            m_IsBackToWorkWithDefault = true;
            m_BackToWorkWithCaption = "";
            m_IsBackToWorkWithCaptionDefault = true;
            m_UseParametersToCreateComponents = false;
            m_IsUseParametersToCreateComponentsDefault = true;
            // The stored default is TabbedView, and GetComponentsUIGenerationEffectiveValue also
            // forces TabbedView for any instance that is not set to responsive web design.
            m_ComponentsUIGeneration = GarmeLin.GarroTix.EntityManagerElement.ComponentsUIGenerationValue.TabbedView;
            m_IsComponentsUIGenerationDefault = true;
            m_ConvertedFrom90InstanceName = "";
            m_IsConvertedFrom90InstanceNameDefault = true;
            m_Parameters = null;
            m_FixedData = null;
            // Components is the only child created here; every other child stays null until
            // LoadFrom finds it or a setter assigns it.
            m_Components = new ComponentsElement();
            m_Components.Parent = this;
            m_Variables = null;
            m_Rules = null;
            m_Events = null;
            m_FormSection = null;
            m_GeneXus90ErrorToFixInConversion = null;
            m_GeneXus90WaringInConversion = null;
        }


        #region IGarroTixInstanceElement Members

        /// <summary>
        /// Returns the instance that contains this element
        /// </summary>
        public GarroTixInstance Instance
        {
            get
            {
                // The cast of a null Parent yields null, so reading Instance with no Parent throws
                // NullReferenceException. The explicit IK2BInstanceElement version below returns
                // null instead through the ?. operator.
                return ((IGarroTixInstanceElement)this.Parent).Instance;
            }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return ((IK2BInstanceElement)this.Parent)?.Instance; }
        }

        /// <summary>
        /// Returns a strong-typed instance that contains this element
        /// </summary>
        /// <typeparam name="TData">The same as the Instance property</typeparam>
        public TData GetInstance<TData>() where TData : class
        {
            // Casting through object allows any reference type argument; a TData that the instance
            // is not raises InvalidCastException at run time.
            return (TData)(object)Instance;
        }


        /// <summary>
        /// Returns the parent of this element
        /// </summary>
        public TransactionElement Parent
        {
            get { return m_Parent; }
            // Only this assembly can reparent the element, which keeps Instance,
            // RelatedTransaction and the generators tied to the containing transaction element.
            internal set { m_Parent = value; }
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return this.Parent; }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return this.Parent; }
        }

        /// <summary>
        /// Both explicit Clone implementations return the typed Clone below, so they carry the same
        /// rules about default flags and which fields are copied.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }

        #endregion


        /// <summary>
        /// Used only inside this assembly, where it forms the path segment in
        /// InternalPatternInstancePartPath.
        /// </summary>
        internal string ElementName { get { return m_ElementName; } }


        //Description:
        //        Name of the object that will be created
        public
        string Name
        {
            get { return m_Name; }
            // Any assignment, even of the value already held, clears the default flag, so SaveTo
            // will then write this attribute; every setting setter below follows the same rule.
            set
            {
                m_Name = value;
                m_IsNameDefault = false;
            }
        }


        //Description:
        //        Determines if work with uses Base Transaction
        public
        bool UseBaseTrn
        {
            get { return m_UseBaseTrn; }
            set
            {
                m_UseBaseTrn = value;
                m_IsUseBaseTrnDefault = false;
            }
        }


        //Description:
        //        Work with description
        public
        string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }


        //Description:
        //        Title of the work with
        public
        string Caption
        {
            get { return m_Caption; }
            set
            {
                m_Caption = value;
                m_IsCaptionDefault = false;
            }
        }


        //Description:
        //        Attribute used to the Caption
        public
        Artech.Genexus.Common.Objects.Attribute CaptionAtt
        {
            get
            {
                // When the reference is set but the model returns null, the field stays null and
                // the lookup is repeated on the next read. A reference to an object that is not an
                // Attribute raises InvalidCastException.
                if ((m_CaptionAtt == null) && (m_CaptionAttReference != null))
                    m_CaptionAtt = (Artech.Genexus.Common.Objects.Attribute)m_CaptionAttReference.GetKBObject(this.Instance.Model);
                return m_CaptionAtt;
            }
            // The setter keeps object and reference in step: a value builds a new reference, and
            // null clears both.
            set
            {
                m_CaptionAtt = value;
                m_CaptionAttReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsCaptionAttDefault = false;
            }
        }


        /// <summary>
        /// Null when no caption attribute is set or the reference no longer resolves.
        /// </summary>
        public string CaptionAttName
        {
            get
            {
                if (CaptionAtt == null) return null;
                return CaptionAtt.Name;
            }
        }


        //Description:
        //        Constant tittle
        public
        string CaptionValue
        {
            get { return m_CaptionValue; }
            set
            {
                m_CaptionValue = value;
                m_IsCaptionValueDefault = false;
            }
        }


        //Description:
        //        Layout WebPanel that will be constructed
        public
        Artech.Genexus.Common.Objects.WebPanel LayoutObject
        {
            // Resolves lazily like CaptionAtt. GetLayoutObject does not use this property; it
            // reads m_LayoutObjectReference directly.
            get
            {
                if ((m_LayoutObject == null) && (m_LayoutObjectReference != null))
                    m_LayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_LayoutObjectReference.GetKBObject(this.Instance.Model);
                return m_LayoutObject;
            }
            set
            {
                m_LayoutObject = value;
                m_LayoutObjectReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsLayoutObjectDefault = false;
            }
        }


        public string LayoutObjectName
        {
            get
            {
                if (LayoutObject == null) return null;
                return LayoutObject.Name;
            }
        }


        //Description:
        //        Layout WebPanel that will be constructed
        public
        Artech.Genexus.Common.Objects.WebPanel ResponsiveLayoutObject
        {
            // Used by GetLayoutObject, through its reference field, only when generating
            // responsive output in TabbedView mode.
            get
            {
                if ((m_ResponsiveLayoutObject == null) && (m_ResponsiveLayoutObjectReference != null))
                    m_ResponsiveLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_ResponsiveLayoutObjectReference.GetKBObject(this.Instance.Model);
                return m_ResponsiveLayoutObject;
            }
            set
            {
                m_ResponsiveLayoutObject = value;
                m_ResponsiveLayoutObjectReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsResponsiveLayoutObjectDefault = false;
            }
        }


        public string ResponsiveLayoutObjectName
        {
            get
            {
                if (ResponsiveLayoutObject == null) return null;
                return ResponsiveLayoutObject.Name;
            }
        }


        //Description:
        //        Layout WebPanel that will be constructed
        public
        Artech.Genexus.Common.Objects.WebPanel ComponentDefinedResponsiveLayoutObject
        {
            // Used by GetLayoutObject, through its reference field, only when generating
            // responsive output and the effective mode is DefinedInComponents.
            get
            {
                if ((m_ComponentDefinedResponsiveLayoutObject == null) && (m_ComponentDefinedResponsiveLayoutObjectReference != null))
                    m_ComponentDefinedResponsiveLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)m_ComponentDefinedResponsiveLayoutObjectReference.GetKBObject(this.Instance.Model);
                return m_ComponentDefinedResponsiveLayoutObject;
            }
            set
            {
                m_ComponentDefinedResponsiveLayoutObject = value;
                m_ComponentDefinedResponsiveLayoutObjectReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsComponentDefinedResponsiveLayoutObjectDefault = false;
            }
        }


        public string ComponentDefinedResponsiveLayoutObjectName
        {
            get
            {
                if (ComponentDefinedResponsiveLayoutObject == null) return null;
                return ComponentDefinedResponsiveLayoutObject.Name;
            }
        }


        //Description:
        //        Determines if Back to Work With button will be generated
        public
        bool BackToWorkWith
        {
            get { return m_BackToWorkWith; }
            set
            {
                m_BackToWorkWith = value;
                m_IsBackToWorkWithDefault = false;
            }
        }


        //Description:
        //        Back to work with button caption
        public
        string BackToWorkWithCaption
        {
            get { return m_BackToWorkWithCaption; }
            set
            {
                m_BackToWorkWithCaption = value;
                m_IsBackToWorkWithCaptionDefault = false;
            }
        }


        //Description:
        //        Determines if behavior specification is multi-component or not
        public
        bool UseParametersToCreateComponents
        {
            get { return m_UseParametersToCreateComponents; }
            set
            {
                m_UseParametersToCreateComponents = value;
                m_IsUseParametersToCreateComponentsDefault = false;
            }
        }


        //Description:
        //        Determines if UI is generated based on common properties or component specific properties
        public
        string ComponentsUIGeneration
        {
            get { return m_ComponentsUIGeneration; }
            set
            {
                m_ComponentsUIGeneration = value;
                m_IsComponentsUIGenerationDefault = false;
            }
        }


        //Description:
        //        Original object name in Gen90
        public
        string ConvertedFrom90InstanceName
        {
            get { return m_ConvertedFrom90InstanceName; }
            set
            {
                m_ConvertedFrom90InstanceName = value;
                m_IsConvertedFrom90InstanceNameDefault = false;
            }
        }


        public
        ParametersElement Parameters
        {
            get { return m_Parameters; }
            // Child setters accept null, which removes that child from the next SaveTo; a non-null
            // child is reparented to this element so its own lookups reach this instance.
            set
            {
                m_Parameters = value;
                if (m_Parameters != null)
                    m_Parameters.Parent = this;
            }
        }


        public
        FixedDataElement FixedData
        {
            get { return m_FixedData; }
            set
            {
                m_FixedData = value;
                if (m_FixedData != null)
                    m_FixedData.Parent = this;
            }
        }


        public
        ComponentsElement Components
        {
            get { return m_Components; }
            set
            {
                // Unlike the other children, Components rejects null. This keeps Components
                // non-null for Clone, SaveTo and every generator that calls
                // Components.GetComponents without a check.
                if (value == null) throw new ArgumentNullException("value");
                m_Components = value;
                m_Components.Parent = this;
            }
        }


        public
        VariablesDefinitionElement Variables
        {
            get { return m_Variables; }
            set
            {
                m_Variables = value;
                if (m_Variables != null)
                    m_Variables.Parent = this;
            }
        }


        public
        RulesElement Rules
        {
            get { return m_Rules; }
            set
            {
                m_Rules = value;
                if (m_Rules != null)
                    m_Rules.Parent = this;
            }
        }


        public
        EventsElement Events
        {
            get { return m_Events; }
            set
            {
                m_Events = value;
                if (m_Events != null)
                    m_Events.Parent = this;
            }
        }


        public
        FormSectionElement FormSection
        {
            get { return m_FormSection; }
            set
            {
                m_FormSection = value;
                if (m_FormSection != null)
                    m_FormSection.Parent = this;
            }
        }


        public
        GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
        {
            get { return m_GeneXus90ErrorToFixInConversion; }
            set
            {
                m_GeneXus90ErrorToFixInConversion = value;
                if (m_GeneXus90ErrorToFixInConversion != null)
                    m_GeneXus90ErrorToFixInConversion.Parent = this;
            }
        }


        public
        GeneXus90WaringInConversionElement GeneXus90WaringInConversion
        {
            get { return m_GeneXus90WaringInConversion; }
            set
            {
                m_GeneXus90WaringInConversion = value;
                if (m_GeneXus90WaringInConversion != null)
                    m_GeneXus90WaringInConversion.Parent = this;
            }
        }


        /// <summary>
        /// Written by LoadFrom and SaveTo from the pattern element's own path.
        /// </summary>
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }



        /// <summary>
        /// Initializes the fields of the instance element using the attributes and children in the pattern part
        /// </summary>
        internal
        void LoadFrom(PatternInstanceElement element)
        {
            // Throws PatternInstanceException for any element whose Type is not "EntityManager".
            this.InternalPath = element.InternalPath;
            if (element == null) throw new ArgumentNullException("element");
            if (element.Type != "EntityManager")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "EntityManager"));

            // Resetting here means an attribute or child that is absent from the element keeps its
            // default or stays null instead of keeping a value from an earlier load.
            Initialize();
            m_ElementName = element.Name;
            // Values and default flags are read separately, so a value that was saved explicitly
            // but equals the default still counts as non-default.
            m_Name = element.Attributes.GetPropertyValue<string>("name");
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
            m_UseBaseTrn = element.Attributes.GetPropertyValue<bool>("useBaseTrn");
            m_IsUseBaseTrnDefault = element.Attributes.IsPropertyDefault("useBaseTrn");
            m_Description = element.Attributes.GetPropertyValue<string>("description");
            m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
            m_Caption = element.Attributes.GetPropertyValue<string>("caption");
            m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
            // Reference settings read their value from the key ending in "Reference" and their
            // default flag from the key without that suffix, such as "captionAtt". Only references
            // are loaded; the objects resolve on first read.
            m_CaptionAttReference = element.Attributes.GetPropertyValue<KBObjectReference>("captionAttReference");
            m_IsCaptionAttDefault = element.Attributes.IsPropertyDefault("captionAtt");
            m_CaptionValue = element.Attributes.GetPropertyValue<string>("captionValue");
            m_IsCaptionValueDefault = element.Attributes.IsPropertyDefault("captionValue");
            m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
            m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");
            m_ResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
            m_IsResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("ResponsiveLayoutObject");
            m_ComponentDefinedResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ComponentDefinedResponsiveLayoutObjectReference");
            m_IsComponentDefinedResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("ComponentDefinedResponsiveLayoutObject");
            m_BackToWorkWith = element.Attributes.GetPropertyValue<bool>("backToWorkWith");
            m_IsBackToWorkWithDefault = element.Attributes.IsPropertyDefault("backToWorkWith");
            m_BackToWorkWithCaption = element.Attributes.GetPropertyValue<string>("backToWorkWithCaption");
            m_IsBackToWorkWithCaptionDefault = element.Attributes.IsPropertyDefault("backToWorkWithCaption");
            m_UseParametersToCreateComponents = element.Attributes.GetPropertyValue<bool>("useParametersToCreateComponents");
            m_IsUseParametersToCreateComponentsDefault = element.Attributes.IsPropertyDefault("useParametersToCreateComponents");
            m_ComponentsUIGeneration = element.Attributes.GetPropertyValue<string>("componentsUIGeneration");
            m_IsComponentsUIGenerationDefault = element.Attributes.IsPropertyDefault("componentsUIGeneration");
            m_ConvertedFrom90InstanceName = element.Attributes.GetPropertyValue<string>("ConvertedFrom90InstanceName");
            m_IsConvertedFrom90InstanceNameDefault = element.Attributes.IsPropertyDefault("ConvertedFrom90InstanceName");

            // Children are matched by name, so their order does not matter. Unrecognised names are
            // skipped, and a repeated name replaces the earlier child because each case assigns
            // through the property setter.
            foreach (PatternInstanceElement child in element.Children)
            {
                switch (child.Name)
                {
                    case "parameters":
                        ParametersElement parametersChild = new ParametersElement();
                        parametersChild.LoadFrom(child);
                        this.Parameters = parametersChild;
                        break;
                    case "fixedData":
                        FixedDataElement fixedDataChild = new FixedDataElement();
                        fixedDataChild.LoadFrom(child);
                        this.FixedData = fixedDataChild;
                        break;
                    case "components":
                        ComponentsElement componentsChild = new ComponentsElement();
                        componentsChild.LoadFrom(child);
                        this.Components = componentsChild;
                        break;
                    case "variables":
                        VariablesDefinitionElement variablesChild = new VariablesDefinitionElement();
                        variablesChild.LoadFrom(child);
                        this.Variables = variablesChild;
                        break;
                    case "rules":
                        RulesElement rulesChild = new RulesElement();
                        rulesChild.LoadFrom(child);
                        this.Rules = rulesChild;
                        break;
                    case "events":
                        EventsElement eventsChild = new EventsElement();
                        eventsChild.LoadFrom(child);
                        this.Events = eventsChild;
                        break;
                    case "formSection":
                        FormSectionElement formSectionChild = new FormSectionElement();
                        formSectionChild.LoadFrom(child);
                        this.FormSection = formSectionChild;
                        break;
                    case "GeneXus90ErrorToFixInConversion":
                        GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversionChild = new GeneXus90ErrorToFixInConversionElement();
                        GeneXus90ErrorToFixInConversionChild.LoadFrom(child);
                        this.GeneXus90ErrorToFixInConversion = GeneXus90ErrorToFixInConversionChild;
                        break;
                    case "GeneXus90WaringInConversion":
                        GeneXus90WaringInConversionElement GeneXus90WaringInConversionChild = new GeneXus90WaringInConversionElement();
                        GeneXus90WaringInConversionChild.LoadFrom(child);
                        this.GeneXus90WaringInConversion = GeneXus90WaringInConversionChild;
                        break;
                }
            }

            // Runs after all fields are filled, so the work it does sees the fully loaded element.
            OnLoadedFrom(element);
        }


        /// <summary>
        /// Defines extra fields or operations you want to execute after the fields were initialized in the LoadFrom(...) method
        /// </summary>
        private void OnLoadedFrom(PatternInstanceElement element)
        {
            // MasterPage is read from the "MasterPageObject" attribute, but SaveTo writes no
            // attribute for it and Clone does not copy it.
            this.MasterPage = element.Attributes.GetPropertyValue<WebPanelReference>("MasterPageObject");

            // Keeping the source element means ItemProperties reads the element's current
            // attributes rather than a copy taken at load time.
            m_element = element;
        }


        /// <summary>
        /// Stores the contents of the instance element in the specified pattern instance element
        /// </summary>
        internal
        void SaveTo(PatternInstanceElement element)
        {
            // The element must already have Type "EntityManager"; any other type raises
            // PatternInstanceException.
            if (element == null) throw new ArgumentNullException("element");
            if (element.Type != "EntityManager")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "EntityManager"));
            // The element is reinitialised first, so only the attributes and children written
            // below remain on it after saving.
            element.Initialize();
            // The serializing flag is set silently before the writes and reset at the end of
            // SaveTo.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            // Each call writes the attribute only when its default flag is false and its value is
            // not null; see SaveAttribute.
            SaveAttribute(element, "name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "useBaseTrn", m_UseBaseTrn, m_IsUseBaseTrnDefault);
            SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
            SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
            SaveAttribute(element, "captionAttReference", m_CaptionAttReference, m_IsCaptionAttDefault);
            SaveAttribute(element, "captionValue", m_CaptionValue, m_IsCaptionValueDefault);
            SaveAttribute(element, "LayoutObjectReference", m_LayoutObjectReference, m_IsLayoutObjectDefault);
            SaveAttribute(element, "ResponsiveLayoutObjectReference", m_ResponsiveLayoutObjectReference, m_IsResponsiveLayoutObjectDefault);
            SaveAttribute(element, "ComponentDefinedResponsiveLayoutObjectReference", m_ComponentDefinedResponsiveLayoutObjectReference, m_IsComponentDefinedResponsiveLayoutObjectDefault);
            SaveAttribute(element, "backToWorkWith", m_BackToWorkWith, m_IsBackToWorkWithDefault);
            SaveAttribute(element, "backToWorkWithCaption", m_BackToWorkWithCaption, m_IsBackToWorkWithCaptionDefault);
            SaveAttribute(element, "useParametersToCreateComponents", m_UseParametersToCreateComponents, m_IsUseParametersToCreateComponentsDefault);
            SaveAttribute(element, "componentsUIGeneration", m_ComponentsUIGeneration, m_IsComponentsUIGenerationDefault);
            SaveAttribute(element, "ConvertedFrom90InstanceName", m_ConvertedFrom90InstanceName, m_IsConvertedFrom90InstanceNameDefault);

            if (m_Parameters != null)
            {
                PatternInstanceElement parametersChild = element.Children.AddNewElement("parameters");
                m_Parameters.SaveTo(parametersChild);
            }

            if (m_FixedData != null)
            {
                PatternInstanceElement fixedDataChild = element.Children.AddNewElement("fixedData");
                m_FixedData.SaveTo(fixedDataChild);
            }

            // Components reuses the child already named "components" on the element instead of
            // calling AddNewElement as the other children do.
            if (m_Components != null)
            {
                PatternInstanceElement componentsChild = element.Children["components"];
                m_Components.SaveTo(componentsChild);
            }

            if (m_Variables != null)
            {
                PatternInstanceElement variablesChild = element.Children.AddNewElement("variables");
                m_Variables.SaveTo(variablesChild);
            }

            if (m_Rules != null)
            {
                PatternInstanceElement rulesChild = element.Children.AddNewElement("rules");
                m_Rules.SaveTo(rulesChild);
            }

            if (m_Events != null)
            {
                PatternInstanceElement eventsChild = element.Children.AddNewElement("events");
                m_Events.SaveTo(eventsChild);
            }

            if (m_FormSection != null)
            {
                PatternInstanceElement formSectionChild = element.Children.AddNewElement("formSection");
                m_FormSection.SaveTo(formSectionChild);
            }

            if (m_GeneXus90ErrorToFixInConversion != null)
            {
                PatternInstanceElement GeneXus90ErrorToFixInConversionChild = element.Children.AddNewElement("GeneXus90ErrorToFixInConversion");
                m_GeneXus90ErrorToFixInConversion.SaveTo(GeneXus90ErrorToFixInConversionChild);
            }

            if (m_GeneXus90WaringInConversion != null)
            {
                PatternInstanceElement GeneXus90WaringInConversionChild = element.Children.AddNewElement("GeneXus90WaringInConversion");
                m_GeneXus90WaringInConversion.SaveTo(GeneXus90WaringInConversionChild);
            }


            // The internal path is refreshed from the element after the children have been
            // written.
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }


        private
        void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // For example, after Name = "" the flag is false and the value is not null, so "" is
            // written; a non-null value whose flag is still true is skipped, and null is never
            // written.
            if ((!isAttDefault) && (attValue != null))
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        /// <summary>
        /// Returns a copy of the instance element
        /// </summary>
        /// <returns>A copy of the instance element</returns>
        public
        EntityManagerElement Clone()
        {
            // The clone is built through public setters, so every default flag on it is cleared,
            // even for settings that were default on the source. A later SaveTo of the clone
            // writes all non-null values.
            EntityManagerElement clone = new EntityManagerElement();
            clone.Name = this.Name;
            clone.UseBaseTrn = this.UseBaseTrn;
            clone.Description = this.Description;
            clone.Caption = this.Caption;
            // Reading CaptionAtt, LayoutObject and the responsive layouts may resolve references
            // through Instance, so cloning needs a Parent whenever a reference is set but its
            // object has not been resolved yet.
            clone.CaptionAtt = this.CaptionAtt;
            clone.CaptionValue = this.CaptionValue;
            clone.LayoutObject = this.LayoutObject;
            clone.ResponsiveLayoutObject = this.ResponsiveLayoutObject;
            clone.ComponentDefinedResponsiveLayoutObject = this.ComponentDefinedResponsiveLayoutObject;
            clone.BackToWorkWith = this.BackToWorkWith;
            clone.BackToWorkWithCaption = this.BackToWorkWithCaption;
            clone.UseParametersToCreateComponents = this.UseParametersToCreateComponents;
            clone.ComponentsUIGeneration = this.ComponentsUIGeneration;
            clone.ConvertedFrom90InstanceName = this.ConvertedFrom90InstanceName;
            // Children are deep-copied through their own Clone methods. Parent, InternalPath,
            // ElementName, MasterPage, the source element and the AddedByPrepare values are not
            // copied.
            if (this.Parameters != null)
                clone.Parameters = this.Parameters.Clone();
            if (this.FixedData != null)
                clone.FixedData = this.FixedData.Clone();
            // No null check is needed because the Components setter never lets the field become
            // null.
            clone.Components = this.Components.Clone();
            if (this.Variables != null)
                clone.Variables = this.Variables.Clone();
            if (this.Rules != null)
                clone.Rules = this.Rules.Clone();
            if (this.Events != null)
                clone.Events = this.Events.Clone();
            if (this.FormSection != null)
                clone.FormSection = this.FormSection.Clone();
            if (this.GeneXus90ErrorToFixInConversion != null)
                clone.GeneXus90ErrorToFixInConversion = this.GeneXus90ErrorToFixInConversion.Clone();
            if (this.GeneXus90WaringInConversion != null)
                clone.GeneXus90WaringInConversion = this.GeneXus90WaringInConversion.Clone();

            return clone;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return this.Clone();
        }


        /// <summary>
        /// Walks a path of child segments. An empty path returns this element; otherwise the first
        /// segment is removed from the caller's list and the rest is handed to the named child.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0) return this;
            string childElement;
            int index;
            // The segment is split into a child name and an index; the index is not used at this
            // level.
            GarroTixInstance.ParseChildPath(path[0], out childElement, out index);
            // Removing the segment changes the caller's list. For example, ["components", "x"]
            // becomes ["x"] before Components.GetElement is called.
            path.RemoveAt(0);

            switch (childElement)
            {
                case "parameters":
                    if (Parameters != null) return Parameters.GetElement(path);
                    break;
                case "fixedData":
                    if (FixedData != null) return FixedData.GetElement(path);
                    break;
                case "components":
                    if (Components != null) return Components.GetElement(path);
                    break;
                case "variables":
                    if (Variables != null) return Variables.GetElement(path);
                    break;
                case "rules":
                    if (Rules != null) return Rules.GetElement(path);
                    break;
                case "events":
                    if (Events != null) return Events.GetElement(path);
                    break;
                case "formSection":
                    if (FormSection != null) return FormSection.GetElement(path);
                    break;
                case "GeneXus90ErrorToFixInConversion":
                    if (GeneXus90ErrorToFixInConversion != null) return GeneXus90ErrorToFixInConversion.GetElement(path);
                    break;
                case "GeneXus90WaringInConversion":
                    if (GeneXus90WaringInConversion != null) return GeneXus90WaringInConversion.GetElement(path);
                    break;
                // An unknown child name throws PatternInstanceException, while a known child that
                // is null falls through to return null.
                default:
                    throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElement, this.GetType()));
            }
            return null;
        }


        /// <summary>
        /// Formats with the current culture and shows the description, for example "EntityManager
        /// (Customers)".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "EntityManager ({0})", Description);
        }


        /// <summary>
        /// Any instance whose WebFormDefaults is not exactly "Responsive Web Design" gets
        /// TabbedView whatever the stored value is. A responsive instance with DefinedInComponents
        /// stored returns DefinedInComponents.
        /// </summary>
        public string GetComponentsUIGenerationEffectiveValue()
        {
            if (this.Instance.WebFormDefaults != "Responsive Web Design")
                return EntityManagerElement.ComponentsUIGenerationValue.TabbedView;
            return this.ComponentsUIGeneration;
        }

        public string EntitySecurityNameAddedByPrepare
        {
            get { return _entitySecurityNameAddedByPrepare; }
            set { _entitySecurityNameAddedByPrepare = value; }
        }

        public bool AddedByPrepare { get; set; }
        /// <summary>
        /// Returns true at the first user-defined component argument whose value names an attribute
        /// in the model, and false when no component has such an argument.
        /// </summary>
        public bool HasAttributesInUserDefinedTabs
        {
            get
            {
                // Uses the same attribute lookup as UserDefinedAttributesAssignment, so this
                // property is true exactly when that method emits at least one assignment.
                foreach (UserDefinedElement userDefined in this.Components.GetComponents().Where(c => c is UserDefinedElement).OfType<UserDefinedElement>())
                {
                    if (userDefined.Arguments != null)
                    {
                        foreach (var argument in userDefined.Arguments.Arguments)
                        {
                            KBObject attribute = Artech.Genexus.Common.Objects.Attribute.Get(this.Instance.Settings.Model, argument.Value);
                            if (attribute != null)
                                return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when any component reports a dynamic title; false when there are no components.
        /// </summary>
        public bool HasComponentsWithDynamicTitle()
        {
            return this.Components.GetComponents().Any(c => c.HasDynamicTitle());
        }

        /// <summary>
        /// These constants are compared by plain string equality with the stored and effective
        /// ComponentsUIGeneration values, so any other stored string matches neither branch.
        /// </summary>
        public static class ComponentsUIGenerationValue
        {
            public const string TabbedView = "TabbedView";
            public const string DefinedInComponents = "DefinedInComponents";
        }


        /// <summary>
        /// Names of the two variables that the generated K2BT_RefreshEntityManager global event
        /// receives its parameters in.
        /// </summary>
        public static readonly string GlobalEventEntityManagerNameVariableName = "GE_EntityManagerName";
        public static readonly string GlobalEventComponentNameVariableName = "GE_ComponentName";

        /// <summary>
        /// The conditional components are split by ShouldCheckConditionInForEach: this property
        /// checks the ones tested inside the generated For Each, and the next one checks the rest.
        /// The same split is used by the private Get...ConditionalComponents methods.
        /// </summary>
        public bool HasConditionalTabsInForEach
        {
            get
            {
                foreach (AbstractComponentElement subComponent in this.SubordinatedComponents())
                {
                    if (subComponent.IsConditional && subComponent.ShouldCheckConditionInForEach())
                        return true;
                }
                return false;
            }
        }

        public bool HasConditionalTabsOutsideForEach
        {
            get
            {
                foreach (AbstractComponentElement subComponent in this.SubordinatedComponents())
                {
                    if (subComponent.IsConditional && !subComponent.ShouldCheckConditionInForEach())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// These fixed names are pasted into the generated code by the generators below, so each
        /// one has to match the control or variable it refers to.
        /// </summary>
        public string GetTabsControlName() { return "TabsControl"; }
        internal string GetAvailableComponentsVariableName() { return "AvailableComponents"; }
        internal string GetNextComponentCodeVariableName() { return "NextComponentCode"; }
        internal string GetTabCodeVariableName() { return "TabCode"; }
        internal string GetRelatedTransactionNameVariableName() { return "RelatedTransactionName"; }
        internal string GetComponentTitleControlName() { return "ComponentTitle"; }
        internal string GetTableModalControlName() { return "TableModal"; }
        internal string GetPopupComponentControlName() { return "PopupComponent"; }

        /// <summary>
        /// Returns every component of the Components group, in the order GetComponents yields them.
        /// </summary>
        public IEnumerable<AbstractComponentElement> SubordinatedComponents()
        {
            return Components.GetComponents();
        }

        /// <summary>
        /// Compares codes with ordinal, case-sensitive string equality.
        /// </summary>
        public bool TabCodeExists(string tabCode)
        {
            return this.SubordinatedComponents().Any(comp => comp.GetCode() == tabCode);
        }

        /// <summary>
        /// Cached helper; it is built on the first GetHelper call and dropped by DeleteHelper.
        /// </summary>
        EntityManagerObject _entityManagerHelper;
        /// <summary>
        /// Builds the helper from the instance's model, so it needs Parent, and keeps returning the
        /// same object until DeleteHelper is called.
        /// </summary>
        public BaseAllObject GetHelper()
        {
            if (_entityManagerHelper == null)
                _entityManagerHelper = new EntityManagerObject(this.Instance.Model, this);
            return _entityManagerHelper;
        }

        /// <summary>
        /// After this call the next GetHelper builds a fresh helper; the method also asks the
        /// runtime for a full garbage collection.
        /// </summary>
        public void DeleteHelper()
        {
            _entityManagerHelper = null;
            GC.Collect();
        }

        public string ObjectName
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Qualifies Name with the module of the instance's parent object.
        /// </summary>
        public string QualifiedName
        {
            get { return Instance.ParentObject.GetQualifiedName(this.ObjectName); }
        }

        /// <summary>
        /// Builds a new ReferencedTransaction on each read, so two reads return different objects.
        /// </summary>
        public IReferencedTransaction RelatedTransactionElement
        {
            get { return new ReferencedTransaction(this.Parent, this, null, null, null); }
        }

        /// <summary>
        /// With no WorkWith siblings this throws, and with one it returns that one. Otherwise it
        /// returns the last WorkWith that comes before this element among its siblings, or the
        /// first WorkWith when none comes before it.
        /// </summary>
        public WorkWithElement WorkWith
        {
            get
            {
                if (this.Parent.WorkWiths.Count == 0)
                    throw new Artech.Packages.Patterns.PatternApplicationException(Messages.EntityManagerHasNoAssociatedWorkWithExceptionMessage);
                if (this.Parent.WorkWiths.Count == 1)
                    return this.Parent.WorkWiths[0];

                // For example, siblings [WW1, this, WW2] give WW1, [WW1, WW2, this] give WW2, and
                // [this, WW1, WW2] give WW1 through this initial value.
                WorkWithElement workWith = this.Parent.WorkWiths[0];
                foreach (IGarroTixInstanceElement sibling in this.Parent)
                {
                    if (sibling is WorkWithElement)
                        workWith = sibling as WorkWithElement;
                    if (sibling == this)
                        return workWith;
                }
                return workWith;
            }
        }

        /// <summary>
        /// Null unless the loaded element had a MasterPageObject attribute.
        /// </summary>
        private Artech.Genexus.Common.CustomTypes.WebPanelReference MasterPage { get; set; }

        /// <summary>
        /// Reads the attributes of the element given to LoadFrom and throws NullReferenceException
        /// when LoadFrom has not run.
        /// </summary>
        public IPropertyBag ItemProperties
        {
            get { return m_element.Attributes; }
        }

        /// <summary>
        /// The four activity-log properties are computed on each read from ItemProperties, so they
        /// need LoadFrom to have run.
        /// </summary>
        public ActivityLogValue ActivityLogValue
        {
            get { return ActivityLogProperties.ActivityLogValue(ItemProperties); }
        }

        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return ActivityLogProperties.ActivityLogDefaultItems(ItemProperties); }
        }

        public ActivityLogItemsCollection ActivityLogItemsCollection
        {
            get { return ActivityLogProperties.ActivityLogItemsCollection(ItemProperties); }
        }

        public string ActivityLogClass
        {
            get { return ActivityLogProperties.ActivityLogClass(ItemProperties); }
        }

        /// <summary>
        /// For example, a parent path "P", an element name "EntityManager" and child index 2 give
        /// "P/EntityManager[2]".
        /// </summary>
        public string InternalPatternInstancePartPath
        {
            get { return string.Format("{0}/{1}[{2}]", this.Parent.InternalPatternInstancePartPath, this.ElementName, this.Parent.GetChildIndex(this)); }
        }

        /// <summary>
        /// Uses the same RequiresSetOptionsCode test as ItemsStartCode, so the options-code
        /// variables are declared exactly when that code is emitted.
        /// </summary>
        public void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            if (Jalnora.SELDAZO.Common.DesignSystemManagement.RequiresSetOptionsCode(this.Instance.Model, this.ActualThemeReference, this.MasterPage))
                Helper.AddVariables(varDefinitions, Jalnora.SELDAZO.Common.DesignSystemManagement.DefineOptionsCodeVariables());
        }

        /// <summary>
        /// Created on first use and then reused for every later read.
        /// </summary>
        BaseParameters _parametersHelper;
        public BaseParameters ParametersHelper
        {
            get
            {
                if (_parametersHelper == null)
                {
                    // Creating an empty Parameters here has a side effect: afterwards SaveTo
                    // writes a "parameters" child even when none was loaded.
                    if (Parameters == null)
                        Parameters = new ParametersElement();
                    _parametersHelper = new GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters.EntityManagerParameters(this);
                }
                return _parametersHelper;
            }
        }
        /// <summary>
        /// Created once, with no extra context passed as the second argument, and reused
        /// afterwards.
        /// </summary>
        BaseArguments _argumentsHelper;
        public Jalnora.SELDAZO.Common.BaseArguments ArgumentsHelper
        {
            get
            {
                if (_argumentsHelper == null)
                {
                    _argumentsHelper = new GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments.EntityManagerArguments(this, null);
                }
                return _argumentsHelper;
            }
        }

        /// <summary>
        /// Returns the raw Parameters child, which may be null, unlike ParametersHelper, which
        /// creates it.
        /// </summary>
        public Jalnora.SELDAZO.Common.CommonParameters IParameters
        {
            get { return Parameters; }
        }

        /// <summary>
        /// Builds the rules text in a fixed order: the parm rule, the element's own rules, the
        /// fixed-data attribute rules, then the form-section rules.
        /// </summary>
        public string RulesCode()
        {
            StringBuilder sb = new StringBuilder();
            // The parm rule is emitted only when the helper returns non-empty text; for example a
            // result "X" becomes the line "parm(X);".
            string parameters = ParametersHelper.GenerateParameters(true, "in: ");
            if (parameters != string.Empty)
                sb.AppendLine(@"parm(" + parameters + ");");
            if (Rules != null)
            {
                Rules.RulesCode(sb);
            }
            if (FixedData != null) FixedData.Attributes.RulesCode(sb);
            if (FormSection != null)
                FormSection.RulesCode(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Appends start-event code for the fixed data, variables and form section, then the
        /// design-system options code when RequiresSetOptionsCode is true.
        /// </summary>
        public void ItemsStartCode(StringBuilder sb)
        {
            if (FixedData != null)
            {
                // When the layout does not place the first fixed-data row on its own, the
                // remaining rows are enumerated. This covers both direct items and items held
                // inside containers, and Union drops repeats.
                if (!this.GetLayoutObject().HasFirstRowFixedData)
                {
                    // Enumerate the row elements too
                    foreach (IBaseItem item in FixedData.GetRemovingFirstRow().Where(i => i is IBaseItem).Cast<IBaseItem>().Union(
                        FixedData.GetRemovingFirstRow().Where(c => c is IItemContainer).SelectMany(c => ((IItemContainer)c).GetIItems())))
                        item.ItemStartCode(sb);
                }
                else
                {
                    // When the layout does show a first fixed-data row, only the fixed-data
                    // attributes emit their start code.
                    FixedData.Attributes.ItemsStartCode(sb);
                }
            }
            if (Variables != null)
                Variables.ItemsStartCode(sb);
            if (FormSection != null)
                FormSection.ItemsStartCode(sb);
            if (Jalnora.SELDAZO.Common.DesignSystemManagement.RequiresSetOptionsCode(this.Instance.Model, this.ActualThemeReference, this.MasterPage))
                Jalnora.SELDAZO.Common.DesignSystemManagement.SetOptionsCode(sb, Instance.Model);
        }

        /// <summary>
        /// Refresh counterpart of ItemsStartCode for fixed data, variables and the form section; it
        /// emits no options code.
        /// </summary>
        public void ItemsRefreshCode(StringBuilder sb)
        {
            if (FixedData != null) FixedData.Attributes.ItemsRefreshCode(sb);
            if (Variables != null)
                Variables.ItemsRefreshCode(sb);
            if (FormSection != null)
                FormSection.ItemsRefreshCode(sb);
        }

        /// <summary>
        /// Returns an assignment of K2BPgmDesc.Caption only when the layout has no first-row fixed
        /// data, FixedData exists, panel titles are on and the first row has elements; otherwise it
        /// returns an empty string.
        /// </summary>
        public string AssignFixedDataCaption()
        {
            if (!this.GetLayoutObject().HasFirstRowFixedData && FixedData != null && SELDAZOGeneralSettings.Get(this.Instance.Model).GeneratePanelTitles)
            {
                IBaseCollection<IK2BInstanceElement> firstRow = FixedData.GetFirstRow();
                if (!firstRow.IsEmpty())
                {
                    GarroTixSettings settings = this.Instance.Settings;
                    // Elements that yield no expression are dropped. The query is lazy, so
                    // FirstOrDefault and Skip below each run it again.
                    var fixedDataExpressions = firstRow.Select(e => GetFixedDataValueExpression(e)).Where(e => !string.IsNullOrEmpty(e));
                    string fixedDataValue = fixedDataExpressions.FirstOrDefault() ?? "";
                    // Folds the values left to right: with expressions A, B, C and list label L
                    // the result is format("L", format("L", A, B), C).
                    foreach (string expression in fixedDataExpressions.Skip(1))
                    {
                        fixedDataValue = "format(\"" + settings.Labels.FixedDataListItem + "\", " + fixedDataValue + ", " + expression + ")";
                    }

                    // The description is placed inside string quotes, and the folded value becomes
                    // the last argument of the TitleWithFixedData format.
                    return "K2BPgmDesc.Caption = format(\"" + settings.Labels.TitleWithFixedData + "\", \"" + Description + "\", " + fixedDataValue + ")";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only variables in the form section and attributes produce an expression; any other
        /// element type returns null and is filtered out by the caller.
        /// </summary>
        private string GetFixedDataValueExpression(IK2BInstanceElement element)
        {
            if (element is VariableInFormSectionElement)
            {
                return GetSerializedFixedDataExpression(((VariableInFormSectionElement)element).VariableName, ((element as VariableInFormSectionElement).BasedOn as ITypedObject));
            }
            if (element is AttributeElement)
            {
                return GetSerializedFixedDataExpression(((AttributeElement)element).GetBaseItemName(), ((element as AttributeElement).Attribute));
            }
            return null;
        }


        /// <summary>
        /// Without a type the name is returned unchanged. Boolean, date and datetime values get
        /// ".ToFormattedString()", so "X" becomes "X.ToFormattedString()", while all other types
        /// keep the bare name.
        /// </summary>
        private string GetSerializedFixedDataExpression(string variableName, ITypedObject basedOn)
        {
            if (basedOn == null) return variableName;

            switch (basedOn.Type)
            {
                case eDBType.BOOLEAN:
                case eDBType.DATE:
                case eDBType.DATETIME:
                    return variableName + ".ToFormattedString()";
                default:
                    return variableName;
            }
        }

        /// <summary>
        /// Emits one assignment for each distinct argument value that names an attribute of the
        /// model; for example "CustomerId" becomes "&amp;UDCustomerId = CustomerId".
        /// </summary>
        public string UserDefinedAttributesAssignment()
        {
            StringBuilder sb = new StringBuilder();
            BaseCollection<string> variablesAssigned = new BaseCollection<string>();
            foreach (UserDefinedElement userDefined in this.Components.GetComponents().Where(c => c is UserDefinedElement).OfType<UserDefinedElement>())
            {
                if (userDefined.Arguments != null)
                {
                    foreach (var argument in userDefined.Arguments.Arguments)
                    {
                        KBObject attribute = Artech.Genexus.Common.Objects.Attribute.Get(this.Instance.Settings.Model, argument.Value);
                        // variablesAssigned keeps a name that several user-defined components
                        // share from being assigned twice.
                        if (attribute != null && !variablesAssigned.Contains(argument.Value))
                        {
                            sb.AppendLine(string.Format("&{0}{1} = {1}", "UD", argument.Value));
                            variablesAssigned.Add(argument.Value);
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Together these two filters split the conditional components by where their condition is
        /// checked; non-conditional components are in neither list.
        /// </summary>
        private IEnumerable<AbstractComponentElement> GetForeachConditionalComponents()
        {
            return this.Components.GetComponents().Where(c => c.IsConditional && c.ShouldCheckConditionInForEach());
        }
        private IEnumerable<AbstractComponentElement> GetStandaloneConditionalComponents()
        {
            return this.Components.GetComponents().Where(c => c.IsConditional && !c.ShouldCheckConditionInForEach());
        }

        /// <summary>
        /// Emits the 'CheckTabConditions' subroutine only when there is at least one conditional
        /// component. Callers emit "Do 'CheckTabConditions'" only when
        /// Components.ContainsConditionalTabs() is true.
        /// </summary>
        private void AppendCheckComponentConditions(StringBuilder sb)
        {
            IEnumerable<AbstractComponentElement> standaloneConditionalComponents = this.GetStandaloneConditionalComponents();
            IEnumerable<AbstractComponentElement> foreachConditionalComponents = this.GetForeachConditionalComponents();
            if (!standaloneConditionalComponents.IsEmpty() || !foreachConditionalComponents.IsEmpty())
            {
                sb.AppendLine("Sub 'CheckTabConditions'");
                if (!foreachConditionalComponents.IsEmpty())
                {
                    // With UseBaseTrn false the base transaction name is empty, so the line is
                    // just "For Each " and is followed by the parameter where-condition.
                    sb.AppendLine("For Each " + this.GetBaseTrnForStartEventForEachCommand());

                    sb.AppendLine(this.ParametersHelper.WhereCondition());

                    foreach (AbstractComponentElement subComponent in foreachConditionalComponents)
                    {
                        AppendComponentConditionCheckCode(sb, subComponent);
                    }
                    sb.AppendLine("EndFor");
                }
                // Conditions that do not need a For Each are tested after EndFor, still inside the
                // same subroutine.
                if (!standaloneConditionalComponents.IsEmpty())
                {
                    foreach (AbstractComponentElement subComponent in standaloneConditionalComponents)
                    {
                        AppendComponentConditionCheckCode(sb, subComponent);
                    }
                }
                sb.AppendLine("EndSub");
            }
        }

        /// <summary>
        /// Only the effective DefinedInComponents mode emits the group-icon, dynamic-title and
        /// card-icon lines. The subscription and comments setup and the helper's end-of-start code
        /// are appended in every mode.
        /// </summary>
        public string GetStartEventInitializationCode()
        {
            StringBuilder code = new StringBuilder();
            // This checks the effective value, so non-responsive instances set to
            // DefinedInComponents do not get this initialization.
            if (this.GetComponentsUIGenerationEffectiveValue() == GarmeLin.GarroTix.EntityManagerElement.ComponentsUIGenerationValue.DefinedInComponents)
            {
                // Load the basic properties of the panel/container
                foreach (ComponentsElement group in this.Components.GetComponentGroups().Where(g => g.Icon != null && (g.Parent is EntityManagerElement || ((ComponentsElement)g.Parent).ComponentDistribution == "Cards")))
                {
                    // Each matching group's container table gets its icon link; for example a
                    // group whose icon is "Img" emits "<container>.Icon = Img.Link()".
                    code.AppendLine(string.Format("{0}.Icon = {1}.Link()", group.GetContainerTableControlName(), group.Icon.QualifiedName));
                }
                foreach (AbstractComponentElement component in this.Components.GetComponents().Where(c => c.HasDynamicTitle()))
                {
                    component.AppendDynamicTitleUpdateCode(code);
                }
                // Component icons are set only for components whose own group uses the "Cards"
                // distribution.
                foreach (AbstractComponentElement component in this.Components.GetComponents().Where(c => c.GetComponentIconImage() != null && c.GetComponentsElement().ComponentDistribution == "Cards"))
                {
                    code.AppendLine(string.Format("{0}.{1} = {2}.Link()", component.GetComponentContainerControlName(), "Icon", component.GetComponentIconImage().QualifiedName));
                }
            }
            // The subscription and comments lines call the 'UpdateSubscriptionStatus' and
            // 'UpdateCommentsStatus' subroutines. GenerateSubscriptionAndCommentsEvents defines
            // them under the same Effective* conditions.
            AppendSubscriptionAndCommentsInitialization(code);
            this.GetHelper().StartEventEndCode(code);
            return code.ToString();
        }

        /// <summary>
        /// Emits an If/Else block that sets the component's flag variable to True when its
        /// condition holds and to False otherwise.
        /// </summary>
        private static void AppendComponentConditionCheckCode(StringBuilder sb, AbstractComponentElement subComponent)
        {
            sb.AppendLine("If " + subComponent.GetCondition());
            sb.AppendLine("&" + subComponent.GetConditionFlagVariableName() + " = True");
            sb.AppendLine("Else");
            sb.AppendLine("&" + subComponent.GetConditionFlagVariableName() + " = False");
            sb.AppendLine("EndIf");
        }

        private void AppendTabbedViewLoadTabsSubroutine(StringBuilder sb)
        {
            // 'LoadAllTabs' rebuilds &Tabs from scratch each time, and every component appends its
            // own entry.
            sb.AppendLine("Sub 'LoadAllTabs'");
            sb.AppendLine("&Tabs = new()");
            foreach (AbstractComponentElement subComponent in this.SubordinatedComponents())
            {
                subComponent.AppendLoadTabVariableCode(sb);
            }
            sb.AppendLine("EndSub");
            // 'Load Tab', which the form's tabs call after 'LoadAllTabs', puts each
            // loaded tab's component in its tab page.
            if (!this.ShouldGenerateTabbedView())
            {
                sb.AppendLine("Sub 'Load Tab'");
                sb.AppendLine("For &Tab in &Tabs");
                sb.AppendLine("Do Case");
                foreach (AbstractComponentElement subComponent in this.SubordinatedComponents())
                {
                    // One Case for each component code; for example a component coded "Orders"
                    // emits Case &Tab.Code = !"Orders" and loads its web component from
                    // &Tab.WebComponent.
                    sb.AppendLine("Case &Tab.Code = !\"" + subComponent.GetCode() + "\"");
                    sb.AppendLine(subComponent.GetComponentWCControlName() + ".Object = CreateFromURL(&Tab.WebComponent)");
                }
                sb.AppendLine("EndCase");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndSub");
            }
        }

        /// <summary>
        /// Emits the initialisation of the title variable for each component that has a dynamic
        /// title, and nothing when none do.
        /// </summary>
        public string InitializeVariablesForComponentDynamicTitles()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AbstractComponentElement component in this.Components.GetComponents().Where(c => c.HasDynamicTitle()))
            {
                component.AppendVariableForComponentDynamicTitleInitializationCode(sb);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Always starts with the optional 'CheckTabConditions' subroutine, then adds the
        /// tabbed-view subroutines or the Components group's load subroutines, depending on the
        /// effective mode.
        /// </summary>
        public string GenerateComponentLoadSubroutines()
        {
            StringBuilder sb = new StringBuilder();

            AppendCheckComponentConditions(sb);

            if (this.GetComponentsUIGenerationEffectiveValue() == GarmeLin.GarroTix.EntityManagerElement.ComponentsUIGenerationValue.TabbedView)
            {
                AppendTabbedViewLoadTabsSubroutine(sb);
            }
            else
            {
                this.Components.AppendLoadComponentsSubroutineCode(sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The entity name passed to the notification and comment procedures is the parent's entity
        /// security name.
        /// </summary>
        private string GetEntityName()
        {
            return this.EntitySecurityName;
        }

        /// <summary>
        /// These subroutine names are used both in the Do calls of
        /// AppendSubscriptionAndCommentsInitialization and in the Sub definitions of
        /// GenerateSubscriptionAndCommentsEvents.
        /// </summary>
        private string GetUpdateSubscriptionStatusSubroutineName()
        {
            return "UpdateSubscriptionStatus";
        }
        private string GetUpdateCommentsStatusSubroutineName()
        {
            return "UpdateCommentsStatus";
        }

        /// <summary>
        /// Only composite primary keys need the collection. For keys A and B it emits
        /// "&amp;RefKeyCollection = new()" and then one Add of "&amp;A.ToString().Trim()" and one
        /// of "&amp;B.ToString().Trim()".
        /// </summary>
        private void AppendInitializeRefKeyCollection(StringBuilder sb)
        {
            if (this.RelatedTransaction.Structure.Root.PrimaryKey.Count > 1)
            {
                sb.AppendLine("&" + GetRefKeyCollectionVariableName() + " = new()");
                foreach (TransactionAttribute key in this.RelatedTransaction.Structure.Root.PrimaryKey)
                {
                    sb.AppendLine("&" + GetRefKeyCollectionVariableName() + ".Add(&" + key.Name + ".ToString().Trim())");
                }
            }
        }

        /// <summary>
        /// A single-key transaction uses the trimmed key, such as "&amp;Id.ToString().Trim()";
        /// otherwise the JSON of &amp;RefKeyCollection is used, so AppendInitializeRefKeyCollection
        /// must be emitted first in the same block.
        /// </summary>
        private string GetInstanceRefKey()
        {
            if (this.RelatedTransaction.Structure.Root.PrimaryKey.Count == 1)
            {
                return "&" + this.RelatedTransaction.Structure.Root.PrimaryKey.First().Name + ".ToString().Trim()";
            }
            return "&" + GetRefKeyCollectionVariableName() + ".ToJson()";
        }

        /// <summary>
        /// The names of the generated variables shared by the comments and notification code; the
        /// same strings are pasted wherever those variables are used.
        /// </summary>
        public string GetRefKeyCollectionVariableName()
        {
            return "RefKeyCollection";
        }

        public string GetMessageCollectionVariableName()
        {
            return "MessageCollection";
        }

        public string GetCommentThreadIdVariableName()
        {
            return "CommentThreadId";
        }

        public string GetNotificationInfoVariableName()
        {
            return "NotificationInfo";
        }

        public string GetEntityDescriptionVariableName()
        {
            return "EntityDescription";
        }

        /// <summary>
        /// Subscription and comments setup for the start code; each part is emitted only when its
        /// GetEffective* check is true.
        /// </summary>
        private void AppendSubscriptionAndCommentsInitialization(StringBuilder sb)
        {
            if (this.GetEffectiveAllowEventSubscriptionValue())
            {
                sb.AppendLine("Do '" + GetUpdateSubscriptionStatusSubroutineName() + "'");

                // The icon is visible only in Display mode; when the model has the notifications
                // check procedure, the result of that procedure is also required.
                if (BasicObjectNames.Procedures.ProcedureShouldShowNotificationsModuleInUIExists(this.Instance.Model))
                {
                    sb.AppendLine(EntityManagerElement.EntityEventSubscriptionImage + ".Visible = (&Mode = K2BTrnMode.Display) and LanviRa.IntegrationProcedures.ShouldShowNotificationsModuleInUI()");
                }
                else
                {
                    sb.AppendLine(EntityManagerElement.EntityEventSubscriptionImage + ".Visible = (&Mode = K2BTrnMode.Display)");
                }
            }
            // The comments section starts closed with a placeholder component. Only when &TabCode
            // is "LanviRa.Comments" does it open and create the real comments component.
            if (this.GetEffectiveAllowUserCommentsValue())
            {
                sb.AppendLine(EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection");
                sb.AppendLine(EntityManagerElement.InstanceCommentsComponent + ".Object = LanviRaComponentPlaceHolder.Create()");
                sb.AppendLine("Do '" + GetUpdateCommentsStatusSubroutineName() + "'");
                // The If opened on either branch is closed by the single EndIf emitted after the
                // component creation.
                if (BasicObjectNames.Procedures.ProcedureShouldShowCommentsModuleInUIExists(this.Instance.Model))
                    sb.AppendLine("If &TabCode = !\"LanviRa.Comments\" and LanviRa.IntegrationProcedures.ShouldShowCommentsModuleInUI()");
                else
                    sb.AppendLine("If &TabCode = !\"LanviRa.Comments\"");
                AppendInitializeRefKeyCollection(sb);
                sb.AppendLine(EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection + !\" \" + StyleClass:K2BT_CommentsFloatingSectionOpen");
                // The link passed to the comments component replaces the tab code argument with
                // "LanviRa.Comments", so following it reopens this page with comments open.
                sb.AppendLine(EntityManagerElement.InstanceCommentsComponent +
                    ".Object = EntityComments.Create(!\"" + this.GetEntityName() +
                    "\", " + this.GetInstanceRefKey() +
                    ", &Pgmname, " + this.ObjectName + ".Link(" + this.ArgumentsHelper.GenerateArguments(true).Replace("&Tab.Code", "!\"LanviRa.Comments\"") + "), &" + GetEntityDescriptionVariableName() + ")");
                sb.AppendLine("EndIf");

                if (BasicObjectNames.Procedures.ProcedureShouldShowCommentsModuleInUIExists(this.Instance.Model))
                    sb.AppendLine(EntityManagerElement.EntityCommentsImage + ".Visible = (&Mode = K2BTrnMode.Display) and LanviRa.IntegrationProcedures.ShouldShowCommentsModuleInUI()");
                else
                    sb.AppendLine(EntityManagerElement.EntityCommentsImage + ".Visible = (&Mode = K2BTrnMode.Display)");
            }
        }

        /// <summary>
        /// All four conditions must hold. The layout check comes last, so GetLayoutObject, which
        /// can throw, runs only when the module is installed, the output is responsive and the
        /// parent allows subscriptions.
        /// </summary>
        internal bool GetEffectiveAllowEventSubscriptionValue()
            => CollaborationModuleHelper.IsModuleInstalled(this.Instance.Model)
                && this.Instance.IsGeneratingResponsive
                && this.Parent.AllowEventSubscription
                && this.GetLayoutObject().SupportsEventSubscription;

        /// <summary>
        /// Same order as the subscription check, with AllowUserComments and the layout's comments
        /// support in place of the subscription conditions.
        /// </summary>
        internal bool GetEffectiveAllowUserCommentsValue()
            => CollaborationModuleHelper.IsModuleInstalled(this.Instance.Model)
                && this.Instance.IsGeneratingResponsive
                && this.Parent.AllowUserComments
                && this.GetLayoutObject().SupportsEntityComments;

        /// <summary>
        /// Uses the transaction's description attribute when it has one; otherwise it joins the
        /// primary key, so keys A and B give "&amp;EntityDescription = A.ToString() + !\" - \" +
        /// B.ToString()".
        /// </summary>
        public string AssignCommentViewDescriptionVariable()
        {
            if (this.GetEffectiveAllowUserCommentsValue())
            {
                Transaction trn = this.Parent.Transaction;
                if (trn.Structure.Root.DescriptionAttribute != null)
                    return "&" + GetEntityDescriptionVariableName() + " = " + trn.Structure.Root.DescriptionAttribute.Name + ".ToString()";
                else
                    return "&" + GetEntityDescriptionVariableName() + " = " + string.Join(" + !\" - \" + ", trn.Structure.Root.PrimaryKey.Select(a => a.Name + ".ToString()"));
            }
            return string.Empty;
        }

        /// <summary>
        /// Emits the event handlers and subroutines that the start code calls, each under the same
        /// Effective* check as its caller.
        /// </summary>
        public string GenerateSubscriptionAndCommentsEvents()
        {
            StringBuilder code = new StringBuilder();
            Artech.Architecture.Common.Objects.KBModel model = this.Instance.Model;

            // The click handler toggles the user's subscription to this instance and then
            // refreshes the icon through 'UpdateSubscriptionStatus'.
            if (this.GetEffectiveAllowEventSubscriptionValue())
            {
                code.AppendLine("Event " + EntityManagerElement.EntityEventSubscriptionImage + ".Click");

                // The opening If and its closing EndIf are both guarded by the same
                // procedure-existence test, so the generated block stays balanced.
                if (BasicObjectNames.Procedures.ProcedureShouldShowNotificationsModuleInUIExists(this.Instance.Model))
                    code.AppendLine("If LanviRa.IntegrationProcedures.ShouldShowNotificationsModuleInUI()");

                AppendInitializeRefKeyCollection(code);
                code.AppendLine("If not LanviRa.Notifications.IsSubscribedToInstanceEvents(!\"" + GetEntityName() + "\", " + GetInstanceRefKey() + ", K2BGetUserCode())");
                code.AppendLine("LanviRa.Notifications.SubscribeToInstanceEvents(!\"" + GetEntityName() + "\", " + GetInstanceRefKey() + ", K2BGetUserCode())");
                code.AppendLine("Else");
                code.AppendLine("LanviRa.Notifications.UnsubscribeToInstanceEvents(!\"" + GetEntityName() + "\", " + GetInstanceRefKey() + ", K2BGetUserCode())");
                code.AppendLine("EndIf");
                code.AppendLine("Do '" + GetUpdateSubscriptionStatusSubroutineName() + "'");

                if (BasicObjectNames.Procedures.ProcedureShouldShowNotificationsModuleInUIExists(this.Instance.Model))
                    code.AppendLine("EndIf");

                code.AppendLine("EndEvent");

                // The status subroutine sets the icon image and its tooltip text from the current
                // subscription state.
                code.AppendLine("Sub '" + GetUpdateSubscriptionStatusSubroutineName() + "'");
                AppendInitializeRefKeyCollection(code);
                code.AppendLine("If LanviRa.Notifications.IsSubscribedToInstanceEvents(!\"" + GetEntityName() + "\", " + GetInstanceRefKey() + ", K2BGetUserCode())");
                code.AppendLine(EntityManagerElement.EntityEventSubscriptionImage + ".FromImage(LanviRa_SubscriptionOn)");
                code.AppendLine(EntityManagerElement.EntityEventSubscriptionImage + ".TooltipText = \"K2BT_Subscribed\"");
                code.AppendLine("Else");
                code.AppendLine(EntityManagerElement.EntityEventSubscriptionImage + ".FromImage(LanviRa_SubscriptionOff)");
                code.AppendLine(EntityManagerElement.EntityEventSubscriptionImage + ".TooltipText = \"K2BT_NotSubscribed\"");
                code.AppendLine("EndIf");
                code.AppendLine("EndSub");
            }

            // The comments part defines 'UpdateCommentsStatus', an optional close handler, the
            // icon click toggle and the OnMessage handler.
            if (this.GetEffectiveAllowUserCommentsValue())
            {
                code.AppendLine("Sub '" + GetUpdateCommentsStatusSubroutineName() + "'");
                AppendInitializeRefKeyCollection(code);
                code.AppendLine("If LanviRa.Comments.GetEntityInstanceUnreadCommentCount(!\"" + GetEntityName() + "\", " + GetInstanceRefKey() + ") > 0");
                code.AppendLine(EntityManagerElement.EntityCommentsImage + ".FromImage(LanviRa_CommentsOn)");
                code.AppendLine("Else");
                code.AppendLine(EntityManagerElement.EntityCommentsImage + ".FromImage(LanviRa_Comments)");
                code.AppendLine("EndIf");

                code.AppendLine("EndSub");

                // The close-icon handler is emitted only when the layout has a close action for
                // entity-manager comments.
                if (this.GetLayoutObject().HasEntityManagerCommentsCloseAction)
                {
                    code.AppendLine("Event " + EntityManagerElement.EntityCloseCommentsImage + ".Click");
                    if (BasicObjectNames.Procedures.ProcedureShouldShowCommentsModuleInUIExists(this.Instance.Model))
                        code.AppendLine("If LanviRa.IntegrationProcedures.ShouldShowCommentsModuleInUI()");
                    code.AppendLine(EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection");
                    if (BasicObjectNames.Procedures.ProcedureShouldShowCommentsModuleInUIExists(this.Instance.Model))
                        code.AppendLine("EndIf");
                    code.AppendLine("EndEvent");
                }
                // A click with the section closed opens it, resets the icon and recreates the
                // comments component; a click with it open closes it again.
                code.AppendLine("Event " + EntityManagerElement.EntityCommentsImage + ".Click");
                if (BasicObjectNames.Procedures.ProcedureShouldShowCommentsModuleInUIExists(this.Instance.Model))
                    code.AppendLine("If LanviRa.IntegrationProcedures.ShouldShowCommentsModuleInUI()");
                code.AppendLine("If " + EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection");
                code.AppendLine(EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection + !\" \" + StyleClass:K2BT_CommentsFloatingSectionOpen");
                code.AppendLine(EntityManagerElement.EntityCommentsImage + ".FromImage(LanviRa_Comments)");
                AppendInitializeRefKeyCollection(code);

                code.AppendLine(EntityManagerElement.InstanceCommentsComponent +
                    ".Object = EntityComments.Create(!\"" + this.GetEntityName() +
                    "\", " + this.GetInstanceRefKey() +
                    ", &Pgmname, " + this.ObjectName + ".Link(" + this.ArgumentsHelper.GenerateArguments(true).Replace("&Tab.Code", "!\"LanviRa.Comments\"") + "), &" + GetEntityDescriptionVariableName() + ")");

                code.AppendLine("Else");
                code.AppendLine(EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection");
                code.AppendLine("EndIf");
                if (BasicObjectNames.Procedures.ProcedureShouldShowCommentsModuleInUIExists(this.Instance.Model))
                    code.AppendLine("EndIf");

                code.AppendLine("EndEvent");

                // The notification message is JSON: item 1 is the instance reference key and item
                // 2 the comment thread id.
                code.AppendLine("Event OnMessage(&" + GetNotificationInfoVariableName() + ")");
                AppendInitializeRefKeyCollection(code);
                code.AppendLine("&" + GetMessageCollectionVariableName() + ".FromJson(&" + GetNotificationInfoVariableName() + ".Message)");
                code.AppendLine("Do Case");
                code.AppendLine("Case &" + GetNotificationInfoVariableName() + ".Id = K2BT_CommentWebNotificationIds.NewComment");
                // Only notifications for this instance and this program are handled; both sides
                // are trimmed before they are compared.
                code.AppendLine("If &" + GetMessageCollectionVariableName() + ".Item(1).Trim() = " + GetInstanceRefKey() + " and &" + GetNotificationInfoVariableName() + ".Object.Trim() = &Pgmname.Trim()");
                code.AppendLine("Do '" + GetUpdateCommentsStatusSubroutineName() + "'");
                code.AppendLine("If " + EntityManagerElement.EntityCommentsSection + ".Visible = True");
                code.AppendLine("&" + GetCommentThreadIdVariableName() + ".FromString(&" + GetMessageCollectionVariableName() + ".Item(2))");
                code.AppendLine(string.Format(@"{0}.{1}(&{2})", GlobalEventsHelper.GetGlobalEventsQualifiedName(model),
                    "K2BT_NewCommentsAvailable",
                    GetCommentThreadIdVariableName()
                ));
                code.AppendLine("EndIf");
                code.AppendLine("EndIf");
                // Unlike the other two cases, the thread-deleted case checks for the open section
                // class instead of Visible = True.
                code.AppendLine("Case &" + GetNotificationInfoVariableName() + ".Id = K2BT_CommentWebNotificationIds.ThreadDeleted");
                code.AppendLine("If &" + GetMessageCollectionVariableName() + ".Item(1).Trim() = " + GetInstanceRefKey() + " and &" + GetNotificationInfoVariableName() + ".Object.Trim() = &Pgmname.Trim()");
                code.AppendLine("Do '" + GetUpdateCommentsStatusSubroutineName() + "'");
                code.AppendLine("If " + EntityManagerElement.EntityCommentsSection + ".Class = StyleClass:K2BT_CommentsFloatingSection + !\" \" + StyleClass:K2BT_CommentsFloatingSectionOpen");
                code.AppendLine("&" + GetCommentThreadIdVariableName() + ".FromString(&" + GetMessageCollectionVariableName() + ".Item(2))");
                code.AppendLine(string.Format(@"{0}.{1}(&{2})", GlobalEventsHelper.GetGlobalEventsQualifiedName(model),
                    "K2BT_ThreadDeleted",
                    GetCommentThreadIdVariableName()
                ));
                code.AppendLine("EndIf");
                code.AppendLine("EndIf");
                code.AppendLine("Case &" + GetNotificationInfoVariableName() + ".Id = K2BT_CommentWebNotificationIds.ThreadResolved");
                code.AppendLine("If &" + GetMessageCollectionVariableName() + ".Item(1).Trim() = " + GetInstanceRefKey() + " and &" + GetNotificationInfoVariableName() + ".Object.Trim() = &Pgmname.Trim()");
                code.AppendLine("Do '" + GetUpdateCommentsStatusSubroutineName() + "'");
                code.AppendLine("If " + EntityManagerElement.EntityCommentsSection + ".Visible = True");
                code.AppendLine("&" + GetCommentThreadIdVariableName() + ".FromString(&" + GetMessageCollectionVariableName() + ".Item(2))");
                code.AppendLine(string.Format(@"{0}.{1}(&{2})", GlobalEventsHelper.GetGlobalEventsQualifiedName(model),
                    "K2BT_ThreadResolved",
                    GetCommentThreadIdVariableName()
                ));
                code.AppendLine("EndIf");
                code.AppendLine("EndIf");
                code.AppendLine("EndCase");
                code.AppendLine("EndEvent");
            }

            return code.ToString();
        }

        /// <summary>
        /// Returns an empty string unless the effective mode is DefinedInComponents.
        /// </summary>
        public string GenerateRefreshEntityManagerGlobalEvent()
        {
            StringBuilder code = new StringBuilder();
            Artech.Architecture.Common.Objects.KBModel model = this.Instance.Model;
            if (this.GetComponentsUIGenerationEffectiveValue() == ComponentsUIGenerationValue.DefinedInComponents)
            {
                code.AppendLine(string.Format(@"Event {0}.{1}(&{2}, &{3})", GlobalEventsHelper.GetGlobalEventsQualifiedName(model),
                    "K2BT_RefreshEntityManager",
                    EntityManagerElement.GlobalEventEntityManagerNameVariableName,
                    EntityManagerElement.GlobalEventComponentNameVariableName
                ));
                // An empty entity-manager name applies to every open entity manager; otherwise the
                // name must match &Pgmname, ignoring case and surrounding blanks.
                code.AppendLine("If &" + EntityManagerElement.GlobalEventEntityManagerNameVariableName + ".IsEmpty() or &" + EntityManagerElement.GlobalEventEntityManagerNameVariableName + ".Trim().ToLower() = &Pgmname.Trim().ToLower()");
                code.AppendLine("Do Case");
                // Components in "LinkList" groups get no Case, so asking one of them to refresh
                // does nothing.
                foreach (AbstractComponentElement component in this.SubordinatedComponents().Where(c => c.GetComponentsElement().ComponentDistribution != "LinkList"))
                {
                    code.AppendLine("Case &" + EntityManagerElement.GlobalEventComponentNameVariableName + " = !\"" + component.GetCode() + "\"");
                    // Collapsible cards and components in GX tabs have their loaded flag reset, so
                    // their load subroutine runs again.
                    if (component.IsCollapsibleCard() || component.IsIncludedInGXTabs())
                    {
                        code.AppendLine("&" + component.GetIsLoadedVariableName() + " = False");
                    }
                    code.AppendLine("Do " + component.GetLoadComponentSubroutineName());
                }
                // An empty component name refreshes the whole panel instead of one component.
                code.AppendLine("Case &" + EntityManagerElement.GlobalEventComponentNameVariableName + ".IsEmpty()");
                code.AppendLine("Refresh");
                code.AppendLine("EndCase");
                code.AppendLine("EndIf");
                code.AppendLine("EndEvent");
            }
            return code.ToString();
        }

        /// <summary>
        /// The event always loads the form section and refreshes the items; the tab, context,
        /// component and navigation code is added only when hasSmoothUX is true.
        /// </summary>
        public string GenerateRefreshEvent(bool hasSmoothUX)
        {
            StringBuilder code = new StringBuilder();
            code.AppendLine("Event Refresh");
            if (this.FormSection != null)
                this.FormSection.LoadCode(code);
            this.ItemsRefreshCode(code);
            // Within the smooth-UX part the order is tab selection, context load, component load,
            // then next-tab context and, outside TabbedView, the modal window code.
            if (hasSmoothUX)
            {
                if (this.GetComponentsUIGenerationEffectiveValue() == EntityManagerElement.ComponentsUIGenerationValue.DefinedInComponents)
                {
                    AppendTabInitializationCode(code);
                }
                this.Instance.Settings.Context.AppendContextLoadCode(code);
                this.AppendComponentsLoadCode(code);
                if (this.GetComponentsUIGenerationEffectiveValue() == EntityManagerElement.ComponentsUIGenerationValue.TabbedView)
                {
                    AppendTrnContextNextTabConfigurationUpdateCodeForTabbedView(code);
                }
                else
                {
                    AppendTrnContextNextTabConfigurationUpdateCodeForComponents(code);
                    AppendShowComponentInModalWindowCode(code);
                }
            }
            code.AppendLine("EndEvent");
            return code.ToString();
        }

        /// <summary>
        /// Emits tab-selection code for components placed in GX tabs, activating every enclosing
        /// tab page of the component named by &amp;TabCode.
        /// </summary>
        private void AppendTabInitializationCode(StringBuilder sb)
        {
            foreach (AbstractComponentElement comp in this.Components.GetComponents())
            {
                if (comp.IsIncludedInGXTabs())
                {
                    if (comp is GeneralElement)
                    {
                        // The general component also matches an empty &TabCode, so it is the tab
                        // selected when no tab code is given.
                        sb.AppendLine("If &TabCode = !\"" + comp.GetCode() + "\" or &TabCode.IsEmpty()");
                    }
                    else
                    {
                        sb.AppendLine("If &TabCode = !\"" + comp.GetCode() + "\"");
                    }
                    // Each tuple names an enclosing tab control, the page to activate and its
                    // zero-based index.
                    foreach ((string tabName, string activePageControlName, int tabIndex) in comp.GetParentTabCodes())
                    {
                        sb.AppendLine(tabName + ".ActivePageControlName = !\"" + activePageControlName + "\"");
                        sb.AppendLine(tabName + ".SelectTab(" + (tabIndex + 1) + ")"); // GX Index based on one
                    }
                    sb.AppendLine("EndIf");
                }
            }
        }

        /// <summary>
        /// Returns the tabbed-view configuration on its own, with the same content
        /// AppendComponentsLoadCode emits for a tabbed view.
        /// </summary>
        public string GetTabbedViewConfiguration()
        {
            StringBuilder code = new StringBuilder();
            GetTabsConfigurationForTabbedView(code);
            return code.ToString();
        }
        /// <summary>
        /// Three cases: a TabbedView with a tabbed view object, a TabbedView drawn on the form's
        /// own tabs, and components-defined UI.
        /// </summary>
        public void AppendComponentsLoadCode(StringBuilder sb)
        {
            if (this.GetComponentsUIGenerationEffectiveValue() == EntityManagerElement.ComponentsUIGenerationValue.TabbedView)
            {
                if (this.ShouldGenerateTabbedView())
                    GetTabsConfigurationForTabbedView(sb);
                else
                    GetTabsConfigurationForAbstractFormTabs(sb);
            }
            else
            {
                this.LoadComponentsForComponentsDefinedUI(sb);
            }
        }

        /// <summary>
        /// Sets up the lazy-loading variables, runs the condition check when there are conditional
        /// tabs, then calls the group's load subroutine.
        /// </summary>
        private void LoadComponentsForComponentsDefinedUI(StringBuilder sb)
        {
            this.Components.InitializeVariablesForComponentsLazyLoading(sb);
            if (this.Components.ContainsConditionalTabs())
            {
                sb.AppendLine("Do 'CheckTabConditions'");
            }
            sb.AppendLine("Do " + this.Components.GetLoadComponentGroupSubroutineName());
        }

        /// <summary>
        /// Generates the code that shows and hides the tabs of the form tabs control.
        /// </summary>
        private void GetTabsConfigurationForAbstractFormTabs(StringBuilder sb)
        {
            // The selected page is taken from &TabCode before the tabs are shown or hidden.
            sb.AppendLine("&SelectedTabCode = &TabCode");
            sb.AppendLine(this.GetTabsControlName() + ".ActivePageControlName = &SelectedTabCode");

            // Subordinated components
            IBaseCollection<AbstractComponentElement> subComponents = new BaseCollection<AbstractComponentElement>(this.SubordinatedComponents());

            // Every tab except the first is hidden; for example three components emit HideTab(2)
            // and HideTab(3). The first tab is never hidden.
            for (int i = 2; i <= subComponents.Count; i++)
            {
                sb.AppendLine(string.Format("{0}.HideTab({1})", this.GetTabsControlName(), i));
            }

            if (this.Components.ContainsConditionalTabs())
                sb.AppendLine("Do 'CheckTabConditions'");

            sb.AppendLine("Do 'LoadAllTabs'");
            sb.AppendLine();

            // With more than one component, each tab after the first is shown again only if its
            // code is in &Tabs, so conditional tabs left out by 'LoadAllTabs' stay hidden.
            if (subComponents.Count > 1)
            {
                sb.AppendLine("For &Tab in &Tabs");
                sb.AppendLine("Do Case");
                int i = 1;
                foreach (AbstractComponentElement component in subComponents)
                {
                    // The position i matches the tab index hidden above, so the second component
                    // maps to ShowTab(2).
                    if (i > 1)
                    {
                        sb.AppendLine("Case &Tab.Code = !'" + component.GetCode() + "'");
                        sb.AppendLine(string.Format("{0}.ShowTab({1})", this.GetTabsControlName(), i));
                    }
                    i++;
                }
                sb.AppendLine("EndCase");
                sb.AppendLine("EndFor");
            }
            sb.AppendLine("Do 'Load Tab'");
        }

        /// <summary>
        /// Runs the optional condition check, fills &amp;Tabs, then creates the tabbed view
        /// component from the layout's tabbed view object when the layout has one.
        /// </summary>
        private void GetTabsConfigurationForTabbedView(StringBuilder sb)
        {
            if (this.Components.ContainsConditionalTabs())
                sb.AppendLine("Do 'CheckTabConditions'");

            sb.AppendLine("Do 'LoadAllTabs'");
            // GetTabbedViewObject is called twice, and each call resolves the layout object again.
            if (this.GetTabbedViewObject() != null)
            {
                sb.AppendLine("TabbedView.Object = " + this.GetTabbedViewObject().Name + ".Create(&Mode, &Tabs, &TabCode)");
            }
        }

        /// <summary>
        /// Wraps the tabbed-view navigation code in a string.
        /// </summary>
        public string GetTrnContextNextTabConfigurationUpdateCode()
        {
            StringBuilder sb = new StringBuilder();
            AppendTrnContextNextTabConfigurationUpdateCodeForTabbedView(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Reads the current tab's transaction context, records the entity manager and the next tab
        /// in it and saves it. When ForceNextTabOnParalelTransaction is set, it also prepares the
        /// next parallel transaction to return to this page.
        /// </summary>
        public void AppendTrnContextNextTabConfigurationUpdateCodeForTabbedView(StringBuilder sb)
        {
            sb.AppendLine("&CurrentTab = K2BGetCurrentTabItem.Udp(&Tabs, &TabCode)");
            sb.AppendLine("K2BGetTrnContextByName.Call(&CurrentTab.RelatedTransaction, &TrnContext)");
            sb.AppendLine("&NextTab = K2BGetNextTabItem.Udp(&Tabs, &TabCode)");
            // The caller URL is kept before the context is changed, so it can be given to the next
            // transaction as its return address.
            sb.AppendLine("&CurrentUrl = &TrnContext.CallerUrl");
            AppendEntityManagerInTrnContext(sb);
            sb.AppendLine("&TrnContext.EntityManagerNextTaskCode = &NextTab.Code");
            // When AllowNextTabOnUpdate is off, Update mode always continues in Display mode. The
            // matching EndIf is emitted under the same test.
            if (!this.Instance.Settings.Transaction.AllowNextTabOnUpdate)
            {
                sb.AppendLine("If &Mode = K2BTrnMode.Update");
                sb.AppendLine("&TrnContext.EntityManagerNextTaskCode = &NextTab.Code");
                sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Display");
                sb.AppendLine("Else");
            }
            sb.AppendLine("If &NextTab.ComponentType = K2BComponentType.ParalelTransaction");
            sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Update");
            sb.AppendLine("Else");
            sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Display");
            sb.AppendLine("EndIf");
            if (!this.Instance.Settings.Transaction.AllowNextTabOnUpdate)
            {
                sb.AppendLine("EndIf");
            }
            sb.AppendLine("K2BSetTrnContextByName.Call(&CurrentTab.RelatedTransaction, &TrnContext)");
            // The next tab's own context is set to return to the entity manager at &CurrentUrl
            // after an update.
            if (this.Instance.Settings.Transaction.ForceNextTabOnParalelTransaction)
            {
                sb.AppendLine("If &NextTab.ComponentType = K2BComponentType.ParalelTransaction");
                sb.AppendLine("K2BGetTrnContextByName.Call(&NextTab.RelatedTransaction, &TrnContext)");
                sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.EntityManager");
                sb.AppendLine("&TrnContext.ReturnMode = K2BTrnReturnMode.CallerObject");
                sb.AppendLine("&TrnContext.CallerUrl = &CurrentUrl");
                sb.AppendLine("K2BSetTrnContextByName.Call(&NextTab.RelatedTransaction, &TrnContext)");
                sb.AppendLine("EndIf");
            }
        }

        /// <summary>
        /// The entity manager name comes from the request's script name at run time, not from
        /// ObjectName.
        /// </summary>
        private void AppendEntityManagerInTrnContext(StringBuilder sb)
        {
            sb.AppendLine($"&TrnContext.EntityManagerName = LanviRa.GetObjectNameFromScriptName({StandardVariables.HttpRequest.Name}.ScriptName)");
            // Looks up the generated web panel by the instance module and ObjectName to read its
            // encryption setting.
            Artech.Genexus.Common.Objects.WebPanel wpObj = Artech.Genexus.Common.Objects.WebPanel.Get(this.Instance.Model, new Artech.Architecture.Common.Objects.QualifiedName(Instance.Module, ObjectName));
            // A non-default USE_ENCRYPTION other than "UMPV" yields the helper's value for the
            // object; anything else, including a missing panel, yields an empty string.
            if (wpObj != null && !wpObj.IsPropertyDefault("USE_ENCRYPTION") && wpObj.GetPropertyValue<string>("USE_ENCRYPTION") != "UMPV")
            {
                sb.AppendLine($"&TrnContext.EntityManagerEncryptUrlParameters = !\"{LanviRa.Utils.Helpers.WebObjectHelper.GetEncryptUrlParametersValueForObject(wpObj)}\"");
            }
            else
            {
                sb.AppendLine($"&TrnContext.EntityManagerEncryptUrlParameters = !\"\"");
            }
        }

        /// <summary>
        /// Components-UI counterpart of the tabbed-view navigation: the current transaction comes
        /// from a Case on &amp;TabCode, and the next code comes from the available components.
        /// </summary>
        public void AppendTrnContextNextTabConfigurationUpdateCodeForComponents(StringBuilder sb)
        {
            IEnumerable<ParalelTransactionElement> paralelTransactions = this.Components.GetComponents().
                Where(c => c is ParalelTransactionElement).
                Select(c => (ParalelTransactionElement)c);

            sb.AppendLine("&" + this.GetNextComponentCodeVariableName() + " = K2BGetNextComponentCode(&" + this.GetAvailableComponentsVariableName() + ", &" + this.GetTabCodeVariableName() + ")");
            sb.AppendLine("Do Case");

            bool isFirstCase = true;
            // Only components that have a related transaction get a Case, and each sets the
            // related transaction name to its qualified name.
            foreach (AbstractComponentElement component in this.Components.GetComponents().Where(c => c.GetRelatedTransaction() != null))
            {
                if (isFirstCase)
                {
                    // The first such component also matches an empty tab code, so it acts as the
                    // default component.
                    sb.AppendLine("Case &" + this.GetTabCodeVariableName() + " = !\"" + component.GetCode() + "\" or &" + this.GetTabCodeVariableName() + " = !\"\"");
                    isFirstCase = false;
                }
                else
                {
                    sb.AppendLine("Case &" + this.GetTabCodeVariableName() + " = !\"" + component.GetCode() + "\"");
                }
                sb.AppendLine(string.Format(@"&{0} = !""{1}""", this.GetRelatedTransactionNameVariableName(), component.GetRelatedTransaction().QualifiedName));
            }

            sb.AppendLine("EndCase");

            sb.AppendLine(@"K2BGetTrnContextByName.Call(&" + this.GetRelatedTransactionNameVariableName() + ", &TrnContext)");
            sb.AppendLine("&CurrentUrl = &TrnContext.CallerUrl");
            this.AppendEntityManagerInTrnContext(sb);
            sb.AppendLine("&TrnContext.EntityManagerNextTaskCode = &" + this.GetNextComponentCodeVariableName());
            if (!this.Instance.Settings.Transaction.AllowNextTabOnUpdate)
            {
                sb.AppendLine("If &Mode = K2BTrnMode.Update");
                // This reads the same next component code variable used elsewhere in this method.
                sb.AppendLine("&TrnContext.EntityManagerNextTaskCode = &" + this.GetNextComponentCodeVariableName());
                sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Display");
                sb.AppendLine("Else");
            }
            // The next task opens in Update mode only when the next code is one of the parallel
            // transactions; otherwise, and when there are none, it opens in Display mode.
            if (!paralelTransactions.IsEmpty())
            {
                sb.AppendLine("If " + string.Join(" or ", paralelTransactions.Select(c => "&" + this.GetNextComponentCodeVariableName() + " = !\"" + c.GetCode() + "\"")));
                sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Update");
                sb.AppendLine("Else");
                sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Display");
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("&TrnContext.EntityManagerNextTaskMode = K2BTrnMode.Display");
            }
            if (!this.Instance.Settings.Transaction.AllowNextTabOnUpdate)
            {
                sb.AppendLine("EndIf");
            }
            sb.AppendLine(@"K2BSetTrnContextByName.Call(&" + this.GetRelatedTransactionNameVariableName() + ", &TrnContext)");
            // Each parallel transaction's context is set to return to the entity manager at
            // &CurrentUrl when it is the next component.
            if (!paralelTransactions.IsEmpty())
            {
                sb.AppendLine("Do Case");
                foreach (ParalelTransactionElement component in paralelTransactions)
                {
                    sb.AppendLine("Case &" + this.GetNextComponentCodeVariableName() + " = !\"" + component.GetCode() + "\"");
                    sb.AppendLine(string.Format(@"{0}.Call(!""{1}"", &TrnContext)", "K2BGetTrnContextByName", component.RelatedTransaction.QualifiedName));
                    sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.EntityManager");
                    sb.AppendLine("&TrnContext.ReturnMode = K2BTrnReturnMode.CallerObject");
                    sb.AppendLine("&TrnContext.CallerUrl = &CurrentUrl");
                    sb.AppendLine(string.Format(@"{0}.Call(!""{1}"", &TrnContext)", "K2BSetTrnContextByName", component.RelatedTransaction.QualifiedName));
                }
                sb.AppendLine("EndCase");
            }
            // The forced navigation uses a Do Case for several parallel transactions, a single If
            // for exactly one, and nothing for none; it uses the transaction's Name rather than
            // its qualified name.
            if (this.Instance.Settings.Transaction.ForceNextTabOnParalelTransaction)
            {
                IEnumerable<AbstractComponentElement> components = this.Components.GetComponents().Where(c => c is ParalelTransactionElement);
                if (components.Count() > 1)
                {
                    sb.AppendLine("Do Case");
                    foreach (AbstractComponentElement component in components)
                    {
                        sb.AppendLine("Case &" + this.GetNextComponentCodeVariableName() + " = !\"" + component.GetCode() + "\"");
                        sb.AppendLine("K2BGetTrnContextByName.Call(!\"" + component.GetRelatedTransaction().Name + "\", &TrnContext)");
                        sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.EntityManager");
                        sb.AppendLine("&TrnContext.ReturnMode = K2BTrnReturnMode.CallerObject");
                        sb.AppendLine("&TrnContext.CallerUrl = &CurrentUrl");
                        sb.AppendLine("K2BSetTrnContextByName.Call(!\"" + component.GetRelatedTransaction().Name + "\", &TrnContext)");
                    }
                    sb.AppendLine("EndCase");
                }
                else if (components.Count() == 1)
                {
                    AbstractComponentElement component = components.First();
                    sb.AppendLine("If &" + this.GetNextComponentCodeVariableName() + " = !\"" + component.GetCode() + "\"");
                    sb.AppendLine("K2BGetTrnContextByName.Call(!\"" + component.GetRelatedTransaction().Name + "\", &TrnContext)");
                    sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.EntityManager");
                    sb.AppendLine("&TrnContext.ReturnMode = K2BTrnReturnMode.CallerObject");
                    sb.AppendLine("&TrnContext.CallerUrl = &CurrentUrl");
                    sb.AppendLine("K2BSetTrnContextByName.Call(!\"" + component.GetRelatedTransaction().Name + "\", &TrnContext)");
                    sb.AppendLine("EndIf");
                }
            }
        }

        /// <summary>
        /// Emits modal-window code for components that are edited or shown in a popup, based on the
        /// general component's transaction.
        /// </summary>
        private void AppendShowComponentInModalWindowCode(StringBuilder sb)
        {
            Artech.Genexus.Common.Objects.Transaction trn = this.Components.General.Transaction;
            IEnumerable<AbstractComponentElement> tabularComponents = this.Components.GetComponents().Where(c => c is ParalelTransactionElement || c is GeneralElement);
            // The modal is hidden first, so it stays hidden in every mode that the Case below does
            // not handle.
            sb.AppendLine(this.GetTableModalControlName() + ".Visible = False");
            // The Do Case is emitted only when insert uses a popup or some tabular component
            // updates or deletes in one.
            if (this.Components.General.Modes.GetEffectiveEditModeInsert() == "PopUp" ||
                tabularComponents.Any(c =>
                {
                    return ComponentIsShownInPopupInMode("Update", c) ||
                           ComponentIsShownInPopupInMode("Delete", c);
                }))
            {
                sb.AppendLine("Do Case");
                if (this.Components.General.Modes.GetEffectiveEditModeInsert() == "PopUp")
                {
                    sb.AppendLine("Case &Mode = K2BTrnMode.Insert");
                    this.AssignModalTitle(sb, @"format(""" + trn.GetPropertyValue<string>("LanviRa_InsertTitle") + @""", """ + trn.Description + @""")");
                    sb.AppendLine(this.GetTableModalControlName() + ".Visible = True");
                    // The web component gets the mode followed by every primary-key variable; for
                    // keys A and B the arguments are "K2BTrnMode.Insert, &A, &B".
                    if (this.Components.General.ContentInEditModes == "WebComponent")
                    {
                        string arguments = "K2BTrnMode.Insert, " + string.Join(", ", trn.Structure.Root.PrimaryKey.Select(att => "&" + att.Name));
                        sb.AppendLine(string.Format("{0}.Object = {1}.Create({2})", this.GetPopupComponentControlName(), this.Components.General.ContentWebComponent.QualifiedName, arguments));
                    }
                    else
                    {
                        this.AppendOpenTransactionInModalWindowCode(sb, trn, "Insert");
                    }
                }
                this.AppendComponentInvokationForMode(sb, tabularComponents, "Update", "LanviRa_UpdateTitle");
                this.AppendComponentInvokationForMode(sb, tabularComponents, "Delete", "LanviRa_DeleteTitle");
                this.AppendLinkListComponentDisplayInModalCode(sb);

                sb.AppendLine("EndCase");
            }
        }

        /// <summary>
        /// Layouts with the modal window user control get the title on the modal itself; others put
        /// it on the ComponentTitle caption.
        /// </summary>
        private void AssignModalTitle(StringBuilder sb, string valueExpression)
        {
            if (this.GetLayoutObject().ContainsModalWindowUC)
            {
                sb.AppendLine(this.GetTableModalControlName() + ".ModalTitle = " + valueExpression);
            }
            else
            {
                sb.AppendLine(this.GetComponentTitleControlName() + ".Caption = " + valueExpression);
            }
        }

        /// <summary>
        /// Components in "LinkList" groups are opened in the modal in Display mode, each picked by
        /// its code.
        /// </summary>
        private void AppendLinkListComponentDisplayInModalCode(StringBuilder sb)
        {
            IEnumerable<AbstractComponentElement> linkListComponents = this.Components.GetComponentGroups().Where(g => g.ComponentDistribution == "LinkList").SelectMany(g => g.GetComponents());
            if (linkListComponents.Any())
            {
                sb.AppendLine("Case &Mode = K2BTrnMode.Display");
                sb.AppendLine("Do Case");

                foreach (AbstractComponentElement component in linkListComponents)
                {
                    sb.AppendLine("Case &TabCode = !\"" + component.GetCode() + "\"");
                    this.AssignModalTitle(sb, component.HasDynamicTitle() ? "&" + component.GetDynamicTitleVariableName() : component.GetDescription().DelimitText());
                    sb.AppendLine(this.GetTableModalControlName() + ".Visible = True");
                    sb.AppendLine(this.GetPopupComponentControlName() + ".Object = " + component.GetObjectName() + ".Create(" + component.GetWebComponentArguments() + ")");
                }

                sb.AppendLine("EndCase");
            }
        }

        /// <summary>
        /// Emits the Case for one mode, listing only the tabular components that show that mode in
        /// a popup, and nothing when there are none.
        /// </summary>
        private void AppendComponentInvokationForMode(StringBuilder sb, IEnumerable<AbstractComponentElement> tabularComponents, string mode, string titleProperty)
        {
            IEnumerable<AbstractComponentElement> tabularComponentsUpdatedInPopup = tabularComponents.Where(c => ComponentIsShownInPopupInMode(mode, c));
            if (!tabularComponentsUpdatedInPopup.IsEmpty())
            {
                sb.AppendLine("Case &Mode = K2BTrnMode." + mode);
                sb.AppendLine("Do Case");
                foreach (AbstractComponentElement component in tabularComponentsUpdatedInPopup)
                {
                    Artech.Genexus.Common.Objects.Transaction trn = component.GetRelatedTransaction();
                    // The general component also matches an empty tab code, as in
                    // AppendTabInitializationCode.
                    if (component is GeneralElement)
                    {
                        sb.AppendLine("Case &TabCode = !\"" + component.GetCode() + "\" or &TabCode.IsEmpty()");
                    }
                    else
                    {
                        sb.AppendLine("Case &TabCode = !\"" + component.GetCode() + "\"");
                    }
                    this.AssignModalTitle(sb, @"format(""" + trn.GetPropertyValue<string>(titleProperty) + @""", " + trn.Description.DelimitText() + ")");
                    sb.AppendLine(this.GetTableModalControlName() + ".Visible = True");
                    // The 'as' cast assumes the component implements ITabularElement; the callers
                    // pass only general and parallel-transaction components.
                    if ((component as ITabularElement).ContentInEditModes == "WebComponent")
                    {
                        string arguments = "K2BTrnMode." + mode + ", " + string.Join(", ", trn.Structure.Root.PrimaryKey.Select(att => "&" + att.Name));
                        sb.AppendLine(string.Format("{0}.Object = {1}.Create({2})", this.GetPopupComponentControlName(), (component as ITabularElement).ContentWebComponent.QualifiedName, arguments));
                    }
                    else
                    {
                        this.AppendOpenTransactionInModalWindowCode(sb, trn, mode);
                    }
                }
                sb.AppendLine("EndCase");
            }
        }

        /// <summary>
        /// Anything that is not a GeneralElement is cast to ParalelTransactionElement, which throws
        /// InvalidCastException for any other component type.
        /// </summary>
        private static TabularModesElement GetTabularModesElementFromTabularElement(AbstractComponentElement c)
        {
            TabularModesElement modes;
            if (c is GeneralElement)
            {
                modes = ((GeneralElement)c).Modes;
            }
            else
            {
                modes = ((ParalelTransactionElement)c).Modes;
            }

            return modes;
        }

        /// <summary>
        /// Only "Update" and "Delete" are recognised; for example mode "Insert" always gives false
        /// here, and insert popups are checked separately.
        /// </summary>
        private static bool ComponentIsShownInPopupInMode(string mode, AbstractComponentElement c)
        {
            TabularModesElement modes = GetTabularModesElementFromTabularElement(c);

            return (mode == "Update" && modes.GetEffectiveEditModeUpdate() == "PopUp") ||
                (mode == "Delete" && modes.GetEffectiveEditModeDelete() == "PopUp");
        }

        /// <summary>
        /// Creates the transaction itself as the popup component and builds its arguments from the
        /// transaction's first parm signature.
        /// </summary>
        private void AppendOpenTransactionInModalWindowCode(StringBuilder sb, Artech.Genexus.Common.Objects.Transaction trn, string mode)
        {
            // For a transaction that is not a web component, a note line is emitted and then "//"
            // with no newline, so the Create line that follows is commented out in the generated
            // code.
            if (trn.GetPropertyValue<string>("WEB_COMP") != "Yes")
            {
                sb.AppendLine(string.Format(@"// The web component is not initalized using transaction ""{0}"" because the transaction is not a Web Component. Apply GarroTix to that transaction.", trn.QualifiedName));
                sb.Append("//");
            }
            string arguments = null;
            // Parameters are mapped by name: "Mode" becomes K2BTrnMode.<mode> and the rest become
            // &name, so parm(&Mode, &Id) in Update gives "K2BTrnMode.Update, &Id". With no
            // signature, the mode plus the key variables are used.
            if (trn.Rules != null && !trn.Rules.Signatures.IsEmpty())
            {
                arguments = string.Join(", ", trn.Rules.Signatures.First().Parameters.Select(par => (par.Name == "Mode") ? "K2BTrnMode." + mode : "&" + par.Name));
            }
            else
            {
                arguments = "K2BTrnMode." + mode + ", " + string.Join(", ", trn.Structure.Root.PrimaryKey.Select(att => "&" + att.Name));
            }

            sb.AppendLine(string.Format("{0}.Object = {1}.Create({2})", this.GetPopupComponentControlName(), trn.QualifiedName, arguments));
        }

        /// <summary>
        /// Comes from the parent transaction element, so it needs Parent.
        /// </summary>
        public Artech.Genexus.Common.Objects.Transaction RelatedTransaction => Parent.Transaction;

        /// <summary>
        /// Gives the text after "For Each" in 'CheckTabConditions': the transaction name, or an
        /// empty string when UseBaseTrn is false.
        /// </summary>
        public string GetBaseTrnForStartEventForEachCommand()
        {
            if (this.UseBaseTrn == false)
                return string.Empty;
            return this.RelatedTransactionName;
        }

        public string RelatedTransactionName => Parent.Transaction.Name;

        /// <summary>
        /// These members pass the parent's security and activity values straight through, with no
        /// fallback of their own.
        /// </summary>
        public string EntitySecurityName
            => Parent.EntitySecurityName;

        public string UserActivityInsert
            => Parent.UserActivityInsert;

        public string UserActivityUpdate
            => Parent.UserActivityUpdate;

        public string UserActivityDelete
            => Parent.UserActivityDelete;

        public string UserActivityDisplay
            => Parent.UserActivityDisplay;

        public string UserActivityList
            => Parent.UserActivityList;

        /// <summary>
        /// Fixed to false for this element.
        /// </summary>
        public bool GenerateAnyNoStandardActionsSecurity => false;

        /// <summary>
        /// Read from the security property of the parent's transaction on each access.
        /// </summary>
        public bool GenerateStandardActionsSecurity
        {
            get
            {
                return Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(this.Parent.Transaction);
            }
        }

        /// <summary>
        /// Chooses the layout reference by output type and effective mode, falls back to the
        /// matching layout in the settings, and returns the cached layout object for that key.
        /// </summary>
        public Jalnora.SELDAZO.Common.LayoutObject GetLayoutObject()
        {
            EntityKey layoutKey;
            // Responsive TabbedView uses the responsive layout, responsive DefinedInComponents
            // uses the component-defined layout, and non-responsive output uses the plain layout.
            if (this.Instance.IsGeneratingResponsive)
            {
                if (this.GetComponentsUIGenerationEffectiveValue() == GarmeLin.GarroTix.EntityManagerElement.ComponentsUIGenerationValue.TabbedView)
                {
                    layoutKey = this.m_ResponsiveLayoutObjectReference?.EntityKey;
                }
                else
                {
                    layoutKey = this.m_ComponentDefinedResponsiveLayoutObjectReference?.EntityKey;
                }
            }
            else
            {
                layoutKey = this.m_LayoutObjectReference?.EntityKey;
            }

            //if the layout is not configured, we use the layout in the settings
            if (layoutKey == null)
            {
                // The settings cache is reset before reading, so every fallback reads the settings
                // again.
                GarroTixSettings.ResetCache(this.Instance.Model);
                var settings = GarroTixSettings.Get(this.Instance.Model);
                if (this.Instance.IsGeneratingResponsive)
                {
                    if (this.GetComponentsUIGenerationEffectiveValue() == GarmeLin.GarroTix.EntityManagerElement.ComponentsUIGenerationValue.TabbedView)
                    {
                        layoutKey = settings.Layout.ResponsiveEntityManagerLayout?.Key;
                    }
                    else
                    {
                        layoutKey = settings.Layout.ResponsiveComponentDefinedEntityManagerLayout?.Key;
                    }
                }
                else
                {
                    layoutKey = settings.Layout.EntityManagerLayout?.Key;
                }
            }
            // For example, responsive TabbedView output with no responsive layout on the element
            // uses settings.Layout.ResponsiveEntityManagerLayout when that is set.
            if (layoutKey != null)
            {
                return LayoutObjectCache.GetLayoutObject(layoutKey, this.Instance.Model);
            }
            // With no layout anywhere it throws; the responsive message also names the design
            // system family from general settings.
            if (this.Instance.IsGeneratingResponsive)
            {
                LanviRa.Utils.PropertiesDefinition.DesignSystemFamily dsFamily = LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(this.Instance.Model));
                throw new Artech.Packages.Patterns.PatternApplicationException(string.Format(Messages.ResponsiveLayoutNotFoundForElementExceptionMessage, this.InternalPath, dsFamily));
            }
            else
                throw new Artech.Packages.Patterns.PatternApplicationException(string.Format(Messages.NonResponsiveLayoutNotFoundForElementExceptionMessage, this.InternalPath));
        }

        /// <summary>
        /// Null when the layout has no tabbed view reference or the referenced object is not a
        /// WebPanel; each call resolves the layout again.
        /// </summary>
        public Artech.Genexus.Common.Objects.WebPanel GetTabbedViewObject()
        {
            Jalnora.SELDAZO.Common.LayoutObject layout = this.GetLayoutObject();
            if (layout.TabbedViewReference != null)
                return layout.TabbedViewReference.GetKBObject(this.Instance.Model) as Artech.Genexus.Common.Objects.WebPanel;
            else
                return null;
        }
        /// <summary>
        /// Always true for non-responsive output; responsive output needs a tabbed view object and
        /// the stored, not effective, ComponentsUIGeneration set to TabbedView.
        /// </summary>
        public bool ShouldGenerateTabbedView()
        {
            return (!this.Instance.IsGeneratingResponsive
                || (this.GetTabbedViewObject() != null && this.ComponentsUIGeneration == GarmeLin.GarroTix.EntityManagerElement.ComponentsUIGenerationValue.TabbedView));
        }

    }
}
