/*
 * Defines the designer node that stands for a standalone action on a web panel, so that settings,
 * a condition, security data, image, confirmation, row selection and activity logging can be
 * edited per action. Each property is stored by name in the node's property bag through
 * GetPropertyValue and SetPropertyValue, except ActivityLogClass, which goes through a shared
 * property definition. The class-level attributes declare the subroutines, events, variable and
 * control generated for the action, and their names are built from the node's InternalName.
 * GetDefaultValue supplies the computed defaults that several resolver attributes depend on. It
 * reads the passed property bag, the web panel designer settings, the containing grid and the
 * parent node.
 */
using System;
using System.CodeDom;
using System.ComponentModel;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Nodes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each generated name substitutes the node's InternalName into a template. For an InternalName
    /// of Delete this yields the private sub 'U_Delete', the events 'E_Delete' and
    /// &amp;Delete_Action.Click, the public variable Delete_Action, a control named Delete and the
    /// sub 'E_SetRowPosition(Delete)'.
    /// </summary>
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// When unset, GetDefaultValue derives the default from InternalName by passing it through
        /// SplitCamelCaseString, which is why InternalName is named as the default resolver.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("Type")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }
        /// <summary>
        /// GetDefaultValue reads this value from the node itself rather than from the passed
        /// property bag. An Enter event makes the ActivityLogValue default False.
        /// </summary>
        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            get { return GetPropertyValue<EventTypeEnum>("EventType"); }
            set { SetPropertyValue("EventType", value); }
        }
        /// <summary>
        /// The default depends on where the node sits: Disable under a GridColumnsNode parent, Hide
        /// anywhere else.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("Type:Condition")]
        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        public DisableTypeEnum DisableType
        {
            get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
            set { SetPropertyValue("DisableType", value); }
        }

        /// <summary>
        /// Only an Image-type action gets a non-empty default, the camel-case-split InternalName.
        /// Every other type defaults to an empty string, hence Type in the resolver list.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }
        /// <summary>
        /// Defaults are computed exactly as for Tooltip: the split InternalName for Image actions,
        /// an empty string otherwise.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        /// <summary>
        /// A null Condition is the declared default, so code reading this must accept null.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(null)]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }



        #region Action properties


        /// <summary>
        /// Defaults to an empty string, and TransactionName copies whatever this holds when no
        /// value of its own is set.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Security"), DefaultValue("")]
        public string EntityName
        {
            get { return GetPropertyValue<string>("EntityName"); }
            set { SetPropertyValue("EntityName", value); }
        }


        /// <summary>
        /// With no explicit value, GetDefaultValue returns the EntityName from the same property
        /// bag.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Security")]
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        public string TransactionName
        {
            get { return GetPropertyValue<string>("TransactionName"); }
            set { SetPropertyValue("TransactionName", value); }
        }

        /// <summary>
        /// The Values string lists the allowed choices between braces, separated by semicolons, and
        /// None is the declared default.
        /// </summary>
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        [Category("Security"), DefaultValue("None")]
        public string StandardActivityType
        {
            get { return GetPropertyValue<string>("StandardActivityType"); }
            set { SetPropertyValue("StandardActivityType", value); }
        }

        [NodePropertyDefinition]
        [Category("Security"), DefaultValue("")]
        [Description("User Activity")]
        public string ActivityName
        {
            get { return GetPropertyValue<string>("ActivityName"); }
            set { SetPropertyValue("ActivityName", value); }
        }

        #endregion


        #region Image properties

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        /// <summary>
        /// Visibility and validity are resolved against Type, Condition and DisableType, unlike
        /// Image, which depends only on Type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisableImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
            set { SetPropertyValue("DisableImage", value); }
        }
        #endregion

        #region confirm properties
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }
        /// <summary>
        /// The default comes from the web panel designer settings' ConfirmMessage, so changing the
        /// panel-wide setting changes every action that has no explicit message.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        [Description("Confirm Message Expression")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        #endregion

        #region RowSelection properties

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Returns the stored RowSelection only when the action is related to a grid or freestyle.
        /// Otherwise it returns None whatever value is stored, so callers should use this instead
        /// of the raw property.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle)
            {
                return RowSelection;
            }
            return RowSelectionEnum.None;
        }


        /// <summary>
        /// The default is the panel-wide RowSelectDefaultValue from the web panel designer
        /// settings. The allowed values are OnlyVisibleRows and AllSelectedRows.
        /// </summary>
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        [Category("MultiRow")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string RowSelectionScope
        {
            get { return GetPropertyValue<string>("RowSelectionScope"); }
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        /// <summary>
        /// The default text is the settings' ErrorNoSelectLine.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [Category("MultiRow")]
        public string ErrorNoSelectLineMessage
        {
            get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
            set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
        }

        /// <summary>
        /// The default text is the settings' ErrorSelectMoreThanOneLine.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [Category("MultiRow")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
            set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
        }

        #endregion

        #region ActivityLog properties
        /// <summary>
        /// An empty resolver list is given, yet GetDefaultValue derives this default from EventType
        /// and the web panel settings.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ActivityLogValue ActivityLogValue
        {
            get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        /// <summary>
        /// The default is SelectedRows when the node sits inside a grid, and Parameters otherwise.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log default items")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        [NodePropertyDefinition]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }
        #endregion ActivityLog properties

        /// <summary>
        /// Unlike the other properties, this one reads and writes through the shared
        /// ActionActivityLogClassProperty instance, applied to this node's property values.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return ActionActivityLogClassProperty.Instance.GetValue(this.GetPropertyValues()); }
            set { ActionActivityLogClassProperty.Instance.SetValue(this.GetPropertyValues(), value); }
        }

        /// <summary>
        /// The constructor is protected, so only subclasses can create nodes. The parent node and
        /// form designer part are handed to the base class unchanged.
        /// </summary>
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {

        }

        #region BaseDesignerNode overrides

        /// <summary>
        /// Every handled property sets value and returns true, so the method never returns false.
        /// An unhandled name throws a WebPanelDesignerException built from the property name and
        /// the concrete type name, and subclasses override this to add their own cases.
        /// InternalName, Type and EntityName are read from the passed bag, while EventType, the
        /// parent node and the container grid come from this node.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = properties.GetPropertyValue<string>("InternalName").SplitCamelCaseString();
                    return true;
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ConfirmMessage":
                    // FormDesignerPart must actually be a FormDesignerPart, or this cast throws.
                    // Each settings-based case fetches the settings separately rather than sharing
                    // one lookup.
                    var webPanelDesignerSettings3 = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelDesignerSettings3.ConfirmMessage;
                    return true;
                case "Tooltip":
                    // Example: for an Image action with InternalName SaveOrder, the default is
                    // SaveOrder passed through SplitCamelCaseString. For a non-Image type it is
                    // string.Empty.
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? properties.GetPropertyValue<string>("InternalName").SplitCamelCaseString() : string.Empty;
                    return true;
                case "AlternateText":
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? properties.GetPropertyValue<string>("InternalName").SplitCamelCaseString() : string.Empty;
                    return true;
                case "RowSelectionScope":
                    var webPanelDesignerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelDesignerSettings.RowSelectDefaultValue;
                    return true;

                case "ActivityLogDefaultItems":
                    // GetContainerGrid returning non-null is what makes the node count as inside a
                    // grid.
                    value = (this.GetContainerGrid() != null) ? ActivityLogDefaultItems.SelectedRows : ActivityLogDefaultItems.Parameters;
                    return true;
                case "ActivityLogValue":
                    // An Enter event forces False. Any other event type takes the ActivityLogValue
                    // resolved from the web panel settings' property values.
                    value = (EventType == EventTypeEnum.Enter) ? ActivityLogValue.False : ActivityLogValue.GetValue(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GetPropertyValues());
                    return true;
                case "ErrorNoSelectLineMessage":
                    var webPanelDesignerSettings1 = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelDesignerSettings1.ErrorNoSelectLine;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    var webPanelDesignerSettings2 = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelDesignerSettings2.ErrorSelectMoreThanOneLine;
                    return true;
                case "DisableType":
                    // The parent's runtime type decides the value. Only a direct GridColumnsNode
                    // parent gives Disable; a deeper grid ancestor does not.
                    value = (this.ParentNode is GridColumnsNode) ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
                    return true;

            }
            // This is reached for any property not listed above, including Condition, EntityName
            // and RowSelection.
            throw new WebPanelDesignerException(String.Format(WebPanelBuilderGen.NoDefaultValueMsg, propertyName, this.GetType().Name));
        }
        #endregion

    }
}
