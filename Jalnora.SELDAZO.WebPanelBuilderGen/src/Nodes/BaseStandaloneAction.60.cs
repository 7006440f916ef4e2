/*
 * An abstract base for a standalone action node in a web panel designer. Its class attributes
 * declare the event, subs, variables and control it generates, with names built from templates on
 * {InternalName}. Each node property is stored in a shared property bag under a string key equal
 * to the property name, read and written through GetPropertyValue and SetPropertyValue. Resolver
 * attributes give colon-separated names of the properties a default, validity or visibility check
 * is tied to. GetDefaultValue computes those defaults from the passed property bag, this node's
 * own properties, its container grid and designer-wide settings read from the root
 * FormDesignerPart.
 */
using System;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common.Objects;
using System.ComponentModel.Design;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Holds no state of its own; the parent node and the form designer part go straight to the
        /// NoSkipAction base.
        /// </summary>
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
        }

        #region Node Properties

        /// <summary>
        /// Visibility follows Type, and the default comes from InternalName through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get { return (string)(GetPropertyValue<string>("Caption")); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// EventType also drives the ActivityLogValue default, since an Enter event leaves the
        /// activity log as NotDefined.
        /// </summary>
        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            get { return (EventTypeEnum)GetPropertyValue<EventTypeEnum>("EventType"); }
            set { SetPropertyValue("EventType", value); }
        }

        /// <summary>
        /// The default is filled in only for image actions (see GetDefaultValue); visibility is
        /// tied to OnParentChange.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return (string)(GetPropertyValue<string>("Tooltip")); }
            set { SetPropertyValue("Tooltip", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AlternateText
        {
            get { return (string)(GetPropertyValue<string>("AlternateText")); }
            set { SetPropertyValue("AlternateText", value); }
        }

        /// <summary>
        /// Declared with a null default, and other properties such as DisableType and DisableImage
        /// list Condition in their resolvers.
        /// </summary>
        [DefaultValue(null)]
        [NodePropertyDefinition]
        public ConditionType Condition
        {
            get { return (ConditionType)GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        /// <summary>
        /// The default depends on the container grid, not on this property's own value: Disable
        /// inside a GridColumnsNode, otherwise Hide.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeValidResolver("Type:Condition")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        public DisableTypeEnum DisableType
        {
            get { return (DisableTypeEnum)GetPropertyValue<DisableTypeEnum>("DisableType"); }
            set { SetPropertyValue("DisableType", value); }
        }

        /// <summary>
        /// Security settings start here; an empty EntityName also gives an empty TransactionName
        /// default.
        /// </summary>
        [Category("Security")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string EntityName
        {
            get { return (string)(GetPropertyValue<string>("EntityName")); }
            set { SetPropertyValue("EntityName", value); }
        }

        /// <summary>
        /// Defaults to the current EntityName value, read from the property bag in GetDefaultValue.
        /// </summary>
        [Category("Security")]
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        [NodePropertyDefinition]
        public string TransactionName
        {
            get { return (string)(GetPropertyValue<string>("TransactionName")); }
            set { SetPropertyValue("TransactionName", value); }
        }

        /// <summary>
        /// Only the six names in Values can be picked, and None is the default.
        /// </summary>
        [Category("Security")]
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        [DefaultValue("None")]
        public string StandardActivityType
        {
            get { return (string)(GetPropertyValue<string>("StandardActivityType")); }
            set { SetPropertyValue("StandardActivityType", value); }
        }

        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Security")]
        [Description("User Activity")]
        public string ActivityName
        {
            get { return (string)(GetPropertyValue<string>("ActivityName")); }
            set { SetPropertyValue("ActivityName", value); }
        }

        /// <summary>
        /// Both validity and visibility are resolved against Type, so the image is offered only for
        /// some action types.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("Type")]
        public KBObjectReference Image
        {
            get { return (KBObjectReference)GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        /// <summary>
        /// Resolved against Type, Condition and DisableType together, since a disabled-state image
        /// only matters when the action can be disabled.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        public KBObjectReference DisableImage
        {
            get { return (KBObjectReference)GetPropertyValue<KBObjectReference>("DisableImage"); }
            set { SetPropertyValue("DisableImage", value); }
        }

#region

        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return (ConfirmTypeEnum)GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// Shown only when Confirm calls for it; the default text comes from the
        /// WebPanelDesignerSettings ConfirmMessage.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [Description("Confirm Message Expression")]
        [Category("Confirm")]
        public string ConfirmMessage
        {
            get { return (string)(GetPropertyValue<string>("ConfirmMessage")); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get { return (RowSelectionEnum)GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Callers should use this rather than RowSelection directly. A stored RowSelection counts
        /// only when the action is related to a grid or freestyle; otherwise the result is always
        /// None.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            RowSelectionEnum rowSelection = RowSelectionEnum.None;
            if (IsStandaloneActionRelatedToGridOrFreestyle)
                rowSelection = this.RowSelection;
            return rowSelection;
        }

        /// <summary>
        /// Limited to the two listed scopes, with the default taken from the designer settings.
        /// </summary>
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string RowSelectionScope
        {
            get { return (string)(GetPropertyValue<string>("RowSelectionScope")); }
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        /// <summary>
        /// Visible only when OnParentChange and RowSelection allow it; the default message comes
        /// from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [Category("MultiRow")]
        public string ErrorNoSelectLineMessage
        {
            get { return (string)(GetPropertyValue<string>("ErrorNoSelectLineMessage")); }
            set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [Category("MultiRow")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            get { return (string)(GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage")); }
            set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
        }

        #endregion
        /// <summary>
        /// The default depends on EventType and on whether the form is a transaction free style
        /// (see GetDefaultValue).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log")]
        [BaseDesignerNodeVisibleResolver("")] 
        public ActivityLogValue ActivityLogValue
        {
            get { return (ActivityLogValue)GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        /// <summary>
        /// Shown only when ActivityLogValue allows it; the default is None inside any container
        /// grid and Both outside one.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log default items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return (ActivityLogDefaultItems)GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        [NodePropertyDefinition]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return (ActivityLogItemsCollection)GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        #endregion


        /// <summary>
        /// Each handled name sets value and returns true, so false is never returned; any other
        /// name throws. Most cases read inputs from the passed bag, but DisableType,
        /// ActivityLogValue and ActivityLogDefaultItems read this node's own EventType or container
        /// grid.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // The pattern matches a lowercase letter followed by an uppercase one, and $1
                    // $2 puts a space between them; for InternalName "SaveRecord" the pair "eR"
                    // becomes "e R", giving "Save Record".
                    value = Helpers.Beautify(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", @"$1 $2");
                    return true;
                case "Tooltip":
                    // Only Image actions get a generated tooltip; every other type gets an empty
                    // string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Helpers.Beautify(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", @"$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "AlternateText":
                    // The same rule as Tooltip: a spaced-out InternalName for Image actions, an
                    // empty string otherwise.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Helpers.Beautify(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", @"$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "DisableType":
                    // The type check also fails on null, so a node outside any grid falls through
                    // to Hide.
                    if (GetContainerGrid(this) is GridColumnsNode)
                    {
                        value = DisableTypeEnum.Disable;
                        return true;
                    }
                    else
                    {
                        value = DisableTypeEnum.Hide;
                        return true;
                    }
                // Copies the EntityName already in the bag, so the two stay equal until
                // TransactionName is set by hand.
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "RowSelectionScope":
                    // Root must be a FormDesignerPart, or the cast throws. The settings variable
                    // declared here is in scope across the whole switch, so the later cases assign
                    // it again without declaring it.
                    WebPanelDesignerSettings settings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RowSelectionScope;
                    return true;

                case "ErrorNoSelectLineMessage":
                    settings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ErrorNoSelectLineMessage;
                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    settings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ErrorSelectMoreThanOneLineMessage;
                    return true;

                case "ConfirmMessage":
                    settings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ConfirmMessage;
                    return true;

                case "ActivityLogValue":
                    // Trace: an Enter event gives NotDefined; otherwise a transaction free style
                    // form gives OnlyCustom, and any other form gives YesWithFlowLogic.
                    value = (EventType == EventTypeEnum.Enter) ? ActivityLogValue.NotDefined : (((FormDesignerPart)Root).IsTransactionFreeStyle() ? ActivityLogValue.OnlyCustom : ActivityLogValue.YesWithFlowLogic);
                    return true;
                case "ActivityLogDefaultItems":
                    // Unlike DisableType, any non-null container grid counts here, not only a
                    // GridColumnsNode.
                    if (GetContainerGrid(this) != null)
                        value = ActivityLogDefaultItems.None;
                    else
                        value = ActivityLogDefaultItems.Both;
                    return true;
            }

            // Reached for any property name with no case above; the message is formatted with that
            // name and this node's runtime type name.
            throw new WebPanelDesignerException(string.Format(MessagesManager.GetString("Message_Construction_UnimplementedDefaultValueResolver"), propertyName, this.GetType().ToString()));
        }
    }
}
