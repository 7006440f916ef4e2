/*
 * Defines the abstract designer node for a standalone action (button, image or text) on a web
 * panel form. It exposes the action's editable properties and answers the designer's
 * default-value, visibility and validity questions about them. It also produces the source text
 * the form needs: variables, event bodies, helper subroutines, initialization code and security
 * checks. The MethodDef attributes declare each generated method, and the
 * BaseDesignerNodeMethodImplementer attributes bind generator methods to those ids. The event body
 * comes from GenerateMainMethodContentForAction, which branches on grid placement, row selection
 * mode and conditional confirm, and ends every path in DoUserEvent. Subclasses supply the control
 * name, the variable id and the action type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Messages = LanviRa.Resources.Messages;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using StandardActivityType = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType;
using StandardActivityTypeProperty = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityTypeProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each attribute's first argument is the id other code uses to find the artifact: "UserSub"
    /// here matches GetEventNameFromId("UserSub") and the UserSub method implementer below. In the
    /// name templates the {InternalName} placeholder stands for the node's internal name, so an
    /// action named Delete declares Delete_Action, 'E_Delete' and 'U_Delete'.
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.PROTECTED, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, @"'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, @"'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("RequiredConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, @"'U_RequiredConfirm({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Enter marks an action whose event is not produced by this node. The click and main event
        /// generators return null for it, its activity log property is hidden, and its activity log
        /// value defaults to None.
        /// </summary>
        public enum EventTypeEnum
        {
            Custom,
            Enter
        }

        /// <summary>
        /// Ids used to look up generated controls. Action matches the ControlDef id declared on the
        /// class.
        /// </summary>
        internal static class ControlsId
        {
            public const string Action = "ActionControl";
            public const string ContainerTable = "ContainerTable";
        }

        /// <summary>
        /// Id of the action variable. It matches the first VariableDef attribute on the class.
        /// </summary>
        internal static class VariablesId
        {
            public const string Action = "Action";
        }

        /// <summary>
        /// String values stored in RowSelectionScope. The generators compare scopes by string
        /// equality against AllSelectedRows only, so any other value, including empty or null,
        /// takes the visible-rows branch.
        /// </summary>
        public static class RowSelectionScopeEnum
        {
            public const string OnlyVisibleRows = "OnlyVisibleRows";
            public const string AllSelectedRows = "AllSelectedRows";
        }

        /// <summary>
        /// Name of the generated control. Every control-level assignment emitted here (Visible,
        /// Enabled, TooltipText, FromImage) and the security visibility check are written against
        /// it.
        /// </summary>
        internal abstract string GetControlName();

        /// <summary>
        /// Id under which GetVariables registers the action's text or image variable. The text
        /// initializer resolves the variable's name through this same id, so the two must agree.
        /// </summary>
        internal abstract string VariableInternalId { get; }

        /// <summary>
        /// Declared action type (button, image or text). Most resolvers read it from the property
        /// bag. Initialization uses GetEffectiveActionType instead, which replaces it for actions
        /// inside a group.
        /// </summary>
        public abstract ActionTypeEnum Type { get; set; }

        #region Properties

        /// <summary>Caption</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17076,Caption+Property,"/>

        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        public string Caption
        {
            // The default comes from GetDefaultValue, which splits the internal name at
            // lower-to-upper case boundaries.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }
        /// <summary>EventType</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17169,Event Type Property,"/>

        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            get { return GetPropertyValue<EventTypeEnum>("EventType"); }
            set { SetPropertyValue("EventType", value); }
        }
        /// <summary>Tooltip</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17180,TooltipText Property,"/>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [NodePropertyDefinition]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>AlternateText</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17169,AlternateText Property,"/>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [NodePropertyDefinition]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        [DefaultValue(null)]
        [NodePropertyDefinition]
        public ConditionType Condition
        {
            // Read through GetConditionValue from the node's own Attributes, while the setter
            // writes the same "Condition" key through the generic property store.
            get { return GetConditionValue(Attributes); }
            set { SetPropertyValue("Condition", value); }
        }

        /// <summary>Returns the condition value as a string, without the ';' at the end</summary>        
        public string GetConditionText()
        {
            // Returns the condition without its trailing semicolon so it can be wrapped as "If ("
            // + text + ")". When no condition is set, null is passed to RemoveSemicolon, and
            // callers test the result with IsNullOrEmpty before emitting any condition code.
            return ConditionsHelper.RemoveSemicolon(Condition?.Data);
        }

        /// <summary>Returns the condition value as a string, without the ';' at the end</summary>  
        public string GetConditionText(IPropertyBag propertyBag)
        {
            // Same as the parameterless overload, but reads the condition from the bag handed to a
            // resolver instead of from this node's Attributes, so visibility and validity answers
            // follow the values being edited.
            return ConditionsHelper.RemoveSemicolon(GetConditionValue(propertyBag)?.Data);
        }

        private ConditionType GetConditionValue(IPropertyBag propertyBag)
        {
            const string defCondition_Internalname = "Condition";

            // The condition is stored under the fixed key "Condition", the same key the Condition
            // setter writes.
            return ConditionType.GetConditionTypePropertyValue(propertyBag, defCondition_Internalname);
        }

        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        [BaseDesignerNodeValidResolver("Type:Condition")]
        [TypeConverter(typeof(TypeConverters.DisableTypeEnumConverter))]
        [NodePropertyDefinition]
        public DisableTypeEnum DisableType
        {
            // Chooses how a false condition is shown. Hide toggles the control's Visible property
            // and Disable toggles Enabled. Text actions with Disable keep their caption and only
            // change Enabled.
            get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
            set { SetPropertyValue("DisableType", value); }
        }

        [NodePropertyDefinition(Definition = typeof(SecurityProperty))]
        public bool Security
        {
            // Stored through a shared property definition on Attributes. When true, GetVariables
            // adds the Activity variable, the main event body is wrapped in an authorization
            // check, and GetSecurityCode emits an activity list entry with a visibility test.
            get { return SecurityProperty.Instance.GetValue(Attributes); }
            set { SecurityProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(EntitySecurityNameProperty))]
        public string EntityName
        {
            get { return EntitySecurityNameProperty.Instance.GetValue(Attributes); }
            set { EntitySecurityNameProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(TransactionNameProperty))]
        public string TransactionName
        {
            get { return TransactionNameProperty.Instance.GetValue(Attributes); }
            set { TransactionNameProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
        public StandardActivityType StandardActivityType
        {
            get { return StandardActivityTypeProperty.Instance.GetValue(Attributes); }
            set { StandardActivityTypeProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ActivityNameProperty))]
        public string ActivityName
        {
            get { return ActivityNameProperty.Instance.GetValue(Attributes); }
            set { ActivityNameProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>Image</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17180,Image Property,"/>
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisableImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
            set { SetPropertyValue("DisableImage", value); }
        }

        /// <summary>Do Confirm</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17143,Do Confirm,"/>
        [NodePropertyDefinition(Definition = typeof(ConfirmProperty))]
        public ConfirmTypeEnum Confirm
        {
            // Conditional adds the confirm message, RequiredConfirm and dialog code around the
            // user call, and enables the RequiredConfirm and ConfirmNo helper subroutines.
            get { return ConfirmProperty.Instance.GetValue(Attributes); }
            set { ConfirmProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(GenerateConfirmNoSubroutineProperty))]
        public bool GenerateConfirmNoSubroutine
        {
            // Only matters when Confirm is Conditional. It gates the ConfirmNo placeholder
            // subroutine.
            get { return GenerateConfirmNoSubroutineProperty.Instance.GetValue(Attributes); }
            set { GenerateConfirmNoSubroutineProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>Do Confirm Message</summary>
        /// <see cref="http://wiki.genexus.com/commwiki/servlet/wiki?17225,Do Confirm Message,"/>
        [NodePropertyDefinition(Definition = typeof(ConfirmMessageProperty))]
        public string ConfirmMessage
        {
            // Emitted unquoted as the right-hand side of an assignment to the form's
            // ConfirmMessage variable. The stored text must therefore already be a valid
            // expression, for example a quoted literal or a variable.
            get { return ConfirmMessageProperty.Instance.GetValue(Attributes); }
            set { ConfirmMessageProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// How many grid rows the action acts on. It only has effect through EffectiveRowSelection.
        /// </summary>
        public enum RowSelectionEnum
        {
            None,
            Single,
            Multiple
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        [NodePropertyDefinition]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// The stored RowSelection only counts when the action belongs to a grid's actions node,
        /// either directly or through an action group. Anywhere else the result is None, so a value
        /// left over after moving the node is ignored by every generator.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle)
                return RowSelection;
            return RowSelectionEnum.None;

        }

        /// <summary>
        /// The default comes from the designer settings; see GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        [Category("MultiRow")]
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        public string RowSelectionScope
        {
            get { return GetPropertyValue<string>("RowSelectionScope"); }
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [Category("MultiRow")]
        [NodePropertyDefinition]
        public string ErrorNoSelectLineMessage
        {
            get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
            set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [Category("MultiRow")]
        [NodePropertyDefinition]
        public string ErrorSelectMoreThanOneLineMessage
        {
            get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
            set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log")]
        [NodePropertyDefinition()]
        public ActivityLogValue ActivityLogValue
        {
            // Include turns on activity log output in DoUserEvent and, for secured actions,
            // logging of unauthorized access.
            get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        [BaseDesignerNodeValuesResolver(typeof(ActivityLogDefaultItemsResolver))]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log default items")]
        [NodePropertyDefinition]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        [NodePropertyDefinition()]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return ActionActivityLogClassProperty.Instance.GetValue(Attributes); }
            set { ActionActivityLogClassProperty.Instance.SetValue(Attributes, value); }
        }

        #endregion

        /// <summary>
        /// Supplies the allowed values for ActivityLogDefaultItems by delegating every call to
        /// ActivityLog. It always asks for the Action owner's values, whatever property bag is
        /// passed.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : IValuesResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return ActivityLog.GetNonExclusiveValuesSupported();
            }
            public string GetNameFromValue(object value)
            {
                return ActivityLog.GetNameFromValue(value);
            }
            public object GetValueFromName(string name)
            {
                return ActivityLog.GetValueFromName(name);
            }
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return ActivityLog.GetValues(PropertiesOwner.Action);
            }
        }

        /// <summary>
        /// Parent and form part are only passed on to the base node.
        /// </summary>
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) :
            base(parentNode, formDesignerPart)
        { }

        /// <summary>
        /// Answers the designer's request for a default value of one property, reading related
        /// values from the bag being edited. Each handled name returns true with a value. Any name
        /// not listed throws, so a new BaseDesignerNodeDefaultValueResolver on a property needs a
        /// case here.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // The regex inserts a space only where a lowercase letter is followed by an
                    // uppercase one. "ConfirmOrder" becomes "Confirm Order", "SaveXML" becomes
                    // "Save XML", and "XMLSave" stays unchanged. A null internal name gives an
                    // empty caption.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty,
                        "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "DisableType":
                    // Text actions default to Hide. Other actions directly under grid columns
                    // default to Disable, and every remaining case defaults to Hide.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                        value = DisableTypeEnum.Hide; // hide
                    else if (Parent is GridColumnsNode)
                        value = DisableTypeEnum.Disable; // disable
                    else
                        value = DisableTypeEnum.Hide; // hide
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        // The two row-selection error messages and the selection scope take their
                        // defaults from the designer settings object of the form part, not from
                        // the property bag.
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorMoreThanOneRowSelected;
                        return true;
                    }
                case "ErrorNoSelectLineMessage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorNoneRowsSelected;
                        return true;
                    }
                case "Tooltip":
                case "AlternateText":
                    // Only image actions get a default tooltip and alternate text, which is the
                    // internal name split the same way as the caption. Every other type defaults
                    // to an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
                            "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "RowSelectionScope":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.RowSelectionScope;
                        return true;
                    }
                case "ActivityLogValue":
                    // Actions raised on Enter default to no logging. All other actions inherit the
                    // activity log setting read from the knowledge base object that owns the form.
                    value = EventType == EventTypeEnum.Enter ? ActivityLogValue.None : ActivityLogProperty.Instance.GetValue(FormDesignerPart.KBObject);
                    return true;
                case "ActivityLogDefaultItems":
                    // GetContainerGrid walks every ancestor, so an action anywhere below a grid
                    // defaults to DoNotInclude, and an action outside any grid defaults to
                    // Include.
                    value = (GetContainerGrid(this) != null) ? ActivityLogDefaultItems.DoNotInclude : ActivityLogDefaultItems.Include;
                    return true;
                default:
                    // Reaching this means a resolver attribute names a property with no case
                    // above.
                    throw new Exception.WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Tells the designer whether a property is shown for this node, based on the node's
        /// position in the tree and the values in the bag. Names without a case throw.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The governing actions node is either the direct parent or, for an action inside a
            // group, the grandparent. It is null when neither is an actions node.
            ActionsNode actionsNode = Parent as ActionsNode ?? Parent.Parent as ActionsNode;

            switch (propertyName)
            {
                case "Tooltip":
                    // An actions node that always renders tooltips forces the tooltip to be shown,
                    // even inside a group. Otherwise tooltips are hidden for group members.
                    if ((actionsNode != null) && (actionsNode.AlwaysRendersTooltips))
                        return true;
                    return !(Parent is ActionGroupNode);
                case "Image":
                    if ((actionsNode != null) && (actionsNode.AlwaysRendersImages))
                        return true;
                    // As with tooltips, an actions node that always renders images shows the Image
                    // property for every type. Otherwise it is shown only for image actions.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                case "DisableImage":
                    // Shown only for an image action that has a condition and uses Disable.
                    // IsValid accepts any value when one of these fails, so a hidden DisableImage
                    // never blocks validation.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
                        propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable &&
                        !string.IsNullOrEmpty(GetConditionText(propertyBag));
                case "DisableType":
                    // The checks run in order. Without a condition the property is hidden. Under
                    // columns or an action group it is hidden. Directly under an actions node it
                    // is shown even for text actions. Elsewhere it is hidden only for text
                    // actions.
                    if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
                        return false;
                    if (Parent is ColumnsNode)
                        return false;
                    if (Parent is ActionGroupNode)
                        return false;
                    if (Parent is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;

                case "Caption":
                    // Image actions render no caption, so the caption is hidden for them.
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorNoSelectLineMessage":
                    {
                        RowSelectionEnum rowSelection = propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection");
                        // Both error messages also require the action to sit in a grid's actions
                        // node. The "more than one" message applies only to Single selection,
                        // because Multiple accepts any count above zero.
                        return ((rowSelection != RowSelectionEnum.None) && IsStandaloneActionRelatedToGridOrFreestyle);
                    }
                case "ErrorSelectMoreThanOneLineMessage":
                    return ((propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single) &&
                        IsStandaloneActionRelatedToGridOrFreestyle);
                case "AlternateText":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return true;
                    return false;
                case "RowSelectionScope":
                    // The scope only applies to Multiple selection on a form whose root has smooth
                    // UX. The root is cast directly to WebFormNode here.
                    return ((propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple) && ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX());
                case "ActivityLogValue":
                    // The model is taken from the resolver's bag, while the Enter test reads this
                    // node's own EventType.
                    return EventType != EventTypeEnum.Enter && ActivityLog.GetActivityLogSettingsVisible(ResolverHelper.GetModel(propertyBag));
                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Both log item properties follow this node's stored ActivityLogValue, not the
                    // value in the bag.
                    return ActivityLog.GetActivityLogDefaultItemsVisible(ActivityLogValue);
                default:
                    throw new Exception.WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Validates a property value for the designer. Image must be non-null only for image
        /// actions, and DisableImage only when it is visible (image, Disable and a condition).
        /// DisableType always passes, and other names throw. For example, a button with no image is
        /// valid, while an image action with no image falls through to the final null test and is
        /// invalid.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return true;
                    break;
                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
                        || propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable
                        || string.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return true;
                    break;
                case "DisableType":
                    return true;
                default:
                    throw new Exception.WebPanelDesignerException(
                        string.Format(Messages.PELRETECUnableToValidateProperty,
                        Path, propertyName, value));
            }
            // Reached only by the two image cases whose preconditions hold: the value is valid
            // exactly when it is not null.
            return (value != null) ? true : false;
        }

        /// <summary>
        /// Subclasses override this for actions shown as combo items. When it is true and the form
        /// uses the combo generator, Initialize emits nothing and HideAction removes the combo item
        /// instead of hiding a control.
        /// </summary>
        public virtual bool IsComboAction
        {
            get { return false; }
        }

        /// <summary>
        /// Lazily yields the variables this action needs. Outside an action group, a text action
        /// gets a character variable, and the image and layout-cell cases get a varchar variable. A
        /// group member inside grid columns gets one variable whose type depends on Type. A secured
        /// action always adds the Activity variable.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!(Parent is ActionGroupNode))
            {
                Variable variable;
                if (Type == ActionTypeEnum.Text)
                {
                    // The text action's value is its caption, so the variable is character typed
                    // and registered under VariableInternalId, the id the text initializer uses to
                    // find it.
                    variable = new Variable(varPart);
                    variable.Type = eDBType.CHARACTER;
                    yield return new FormVariable(variable, VariableInternalId);
                }
                else if (Type == ActionTypeEnum.Image && Parent is GridColumnsNode || Parent is LayoutContentNode)
                {
                    variable = new Variable(varPart);
                    variable.Type = eDBType.VARCHAR;
                    yield return new FormVariable(variable, VariableInternalId);
                }

            }
            else if (IsInsideParentType<GridColumnsNode>())
            {
                // Group members inside grid columns are rendered as text by
                // GetEffectiveActionType. Text or Button gives a character variable and Image
                // gives varchar.
                Variable variable = new Variable(varPart);
                variable.Type = ((Type == ActionTypeEnum.Text) || (Type == ActionTypeEnum.Button)) ? eDBType.CHARACTER : eDBType.VARCHAR;
                yield return new FormVariable(variable, VariableInternalId);
            }

            if (Security)
            {
                Variable variable = new Variable(varPart);
                // The Activity variable's type is parsed from the standard variable definition
                // into the new variable. It is registered under the name without the ampersand
                // prefix.
                DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, variable);
                yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
            }
        }

        /// <summary>
        /// Produces the click event body only for image or text actions placed in a layout cell,
        /// when the event is not Enter, the parent is not a group and no actions node takes over
        /// invocation. GenerateMainMethodForAction returns null for exactly these layout-cell
        /// cases, so the body is emitted in one event only.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Event Enter implementation belongs to Form Node
            if ((EventType != EventTypeEnum.Enter) && !(Parent is ActionGroupNode))
            {
                // Event Enter and predefined Grid Actions implementation belong to the Grid Columns
                if (Parent is ActionsNode actionsNode && actionsNode.HandlesActionInvocation)
                    return null;
                // Layout cells hold image and text actions as clickable variables, so their code
                // goes in the variable's Click event rather than the named user event.
                if (Parent is LayoutContentNode) // Table Cell
                {
                    if ((Type == ActionTypeEnum.Image) || (Type == ActionTypeEnum.Text))
                        return GenerateMainMethodContentForAction();
                }
            }
            // Null tells the generator this method has no content for the node.
            return null;
        }

        /// <summary>
        /// Emits the row-position event used before a conditional confirm on grid-initialized
        /// actions. It loops over the grid lines and compares every selected key with its stored
        /// key variable, and the first matching line runs DoUserEvent. The comparison depends on
        /// the grid type: attributes for base-table grids, CurrentItem fields for SDT grids, and
        /// plain variables for any other grid.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (NeedSetRowPositionSubrutine)
            {
                // NeedSetRowPositionSubrutine already read this grid's IsNestedGrid, so it is not
                // null here.
                BaseGridNode baseGridNode = GetParent<BaseGridNode>();

                // In every branch the first match ends the loop with Exit, so the event runs once.
                if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    // Each selected key becomes "attribute = &keyVariable", and the keys are
                    // joined with " and ". Keys CustomerId and OrderId with key variables K1 and
                    // K2 give "If CustomerId = &K1 and OrderId = &K2".
                    IEnumerable<string> attributes = baseGridNode.GridAttributes.Where(a => a.IsSelectedKey()).
                        Select(item => item.Attribute.GetName(FormDesignerPart.Model) + " = &" + item.GridKeyVariableName);
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetControlNameFromId("Grid"));
                    stringBuilder.AppendLine("If " + string.Join(" and ", attributes.ToArray()));
                    //Do the Event
                    DoUserEvent(stringBuilder);
                    //End do the Event
                    stringBuilder.AppendLine("Exit");
                    stringBuilder.AppendLine("EndIf");
                    stringBuilder.AppendLine("EndFor");
                    return stringBuilder.ToString();
                }

                if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // Only SDT variable items take part. Each compares the current item's field
                    // with its key variable, for example "&Items.CurrentItem.Id= &IdKey".
                    IEnumerable<string> attributes = baseGridNode.GridSDTVariables.
                        Where(a => a.IsSelectedKey() && a is SDTVariableNode).Cast<SDTVariableNode>().
                        Select(item => "&" + item.GetVariableSDT() + ".CurrentItem" + "." + item.Field + "= &" + item.GridKeyVariableName);
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetControlNameFromId("Grid"));
                    stringBuilder.AppendLine("If " + string.Join(" and ", attributes.ToArray()));
                    //Do the Event
                    DoUserEvent(stringBuilder);
                    //End do the Event
                    stringBuilder.AppendLine("Exit");
                    stringBuilder.AppendLine("EndIf");
                    stringBuilder.AppendLine("EndFor");
                    return stringBuilder.ToString();
                }
                else
                {
                    // Any grid type other than the two above compares the grid variables'
                    // effective names with their key variables.
                    IEnumerable<string> gridAttributes = baseGridNode.GridVariables.Where(a => a.IsSelectedKey()).
                        Select(item => "&" + item.GetEffectiveVariableName() + " = &" + item.GridKeyVariableName);
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetControlNameFromId("Grid"));
                    stringBuilder.AppendLine("If " + string.Join(" and ", gridAttributes.ToArray()));
                    //Do the Event
                    DoUserEvent(stringBuilder);
                    //End do the Event
                    stringBuilder.AppendLine("Exit");
                    stringBuilder.AppendLine("EndIf");
                    stringBuilder.AppendLine("EndFor");
                    return stringBuilder.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Emits a placeholder subroutine holding a single comment line. It is emitted only when
        /// confirm is Conditional and the flag asks for it.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            if ((Confirm == ConfirmTypeEnum.Conditional) && GenerateConfirmNoSubroutine)
            {
                StringBuilder sbHelp = new StringBuilder();
                sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return sbHelp.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Emits two commented example lines (set the flag, set the message) followed by an
            // active line setting ConfirmationRequired to True. Without user edits, confirmation
            // is therefore always required when the main body calls this subroutine and then tests
            // the flag.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode webformNode = FormDesignerPart.RootElement as WebFormNode;
                return $"//&{webformNode.GetVariableNameFromId("ConfirmationRequired")} = True" + $"\r\n//&{webformNode.GetVariableNameFromId("ConfirmMessage")} = \".........\"" + $"\r\n&{webformNode.GetVariableNameFromId("ConfirmationRequired")} = True";
            }
            return null;
        }

        /// <summary>
        /// Builds commented template code for the user subroutine of a grid action with row
        /// selection. Single selection shows a commented loop over the selected row. Multiple
        /// selection shows either the new multirow loop with the available row-selection variables
        /// or the older iterator pattern. Every other case returns an empty string rather than
        /// null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            // Same placement test as IsStandaloneActionRelatedToGridOrFreestyle: the action sits
            // in an actions node under a grid, directly or through a group.
            if ((((Parent is ActionsNode) && (Parent.Parent is BaseGridNode)) ||
                (((Parent is ActionGroupNode)) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode))))
            {
                if (EffectiveRowSelection() != RowSelectionEnum.None)
                {
                    BaseGridNode baseGridNode;
                    // The grid is the grandparent for a direct member of the actions node, and the
                    // great-grandparent when a group sits in between.
                    if (Parent is ActionsNode)
                        baseGridNode = (BaseGridNode)Parent.Parent;
                    else
                        baseGridNode = (BaseGridNode)Parent.Parent.Parent;
                    if (EffectiveRowSelection() == RowSelectionEnum.Single)
                    {
                        baseGridNode.StartCommentedForeachSelected(sbHelp);
                        sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                        baseGridNode.EndCommentedForeachSelected(sbHelp);
                    }
                    else
                    {
                        // The grid decides which selection model its code uses. The same choice is
                        // made in GenerateMainMethodContentForAction, so the helper template
                        // matches the generated body.
                        if (baseGridNode.ShouldGenerateNewRowSelection())
                        {
                            baseGridNode.StartCommentedForeachMultirowSelection(sbHelp);
                            sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                            // Lists the row-selection variables three per commented line.
                            PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                            baseGridNode.EndCommentedForeachMultirowSelection(sbHelp);
                        }
                        else
                        {
                            GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                        }
                    }
                }
            }
            return sbHelp.ToString();
        }

        /// <summary>
        /// Appends the grid's row-selection variable names as commented lines, at most
        /// maxVariablesPerLine per line. With a limit of 3 and items A to E, the output is
        /// "////\t\t&amp;A, &amp;B, &amp;C" then "////\t\t&amp;D, &amp;E". The count resets at each
        /// full line, and the final check ends a partial line. With no qualifying items nothing is
        /// appended.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int count = 0;
            foreach (IGridItem item in baseGridNode.GridItems)
            {
                if (item.GenerateRowSelectionVariable)
                {
                    count++;
                    if (count == 1)
                    {
                        sbHelp.Append("////\t\t&" + item.GridRowSelectionVariableName);
                    }
                    else
                    {
                        sbHelp.Append(", &" + item.GridRowSelectionVariableName);
                    }
                    if (count == maxVariablesPerLine)
                    {
                        count = 0;
                        sbHelp.AppendLine();
                    }

                }
            }
            if (count != 0)
            {
                sbHelp.AppendLine();
            }
        }


        /// <summary>
        /// Writes the commented form of the older multirow iterator pattern, which uses the same
        /// three grid artifacts the main body calls live: reset, get next and the has-next flag.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendLine("// Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
            sbHelp.AppendLine("// Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
            sbHelp.AppendLine("// Do While &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
            sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
            sbHelp.AppendLine("// EndDo");
        }

        /// <summary>
        /// Emits the named 'E_' event body. It returns null for Enter events, for group members
        /// when the form uses the combo generator, for image or text actions in layout cells
        /// (handled by the click event), and when the actions node handles invocation itself.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType != EventTypeEnum.Enter)
            {
                if ((Parent is ActionGroupNode && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Combo))
                    return null;
                if ((Parent is LayoutContentNode) && (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
                    return null;
                // Event Enter and predefined Grid Actions implementation belong to the Grid Columns
                if (Parent is ActionsNode actionsNode && actionsNode.HandlesActionInvocation)
                    return null;
                return GenerateMainMethodContentForAction();
            }
            return null;
        }
        /// <summary>
        /// Emits code that clears IsSelected on selected items. With AllSelectedRows every item in
        /// the collection is cleared. Otherwise only items whose keys match a line of the loaded
        /// grid are cleared, and the inner loop exits after the first match so each item is handled
        /// once.
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == RowSelectionScopeEnum.AllSelectedRows)
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Fills the SelectedItems collection the user code will work on. AllSelectedRows assigns
        /// the whole collection. Any other scope starts a new collection and adds each selected
        /// item that matches a line currently in the grid, so only selected rows present in the
        /// loaded grid are processed.
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == RowSelectionScopeEnum.AllSelectedRows)
            {
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + " = &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
            }
            else
            {
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + " = new()");
                sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + ".Add(&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ")");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Builds the full body of the action's event. For an action in a grid's actions node it
        /// first checks row selection (none, exactly one, or at least one) and shows the configured
        /// messages on failure. It then optionally routes through the conditional confirm dialog,
        /// and finally calls DoUserEvent. Actions elsewhere only get the confirm wrapper. A secured
        /// action has the whole body wrapped in an authorization check.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sbHelp = new StringBuilder();
            WebFormNode webformNode = this.FormDesignerPart.RootElement as WebFormNode;
            // Requires an actions node as parent or grandparent plus any grid ancestor. When the
            // action is not in a grid's actions node, EffectiveRowSelection is None, so these
            // actions take the no-selection branch further down.
            if (InsideActionsNode && (IsInsideParentType<BaseGridNode>()))
            {
                BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;

                if (EffectiveRowSelection() != RowSelectionEnum.None)
                {
                    if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                    {
                        if (baseGridNode.ShouldGenerateNewRowSelection())
                        {
                            // With the new selection model, SelectedItems is built first according
                            // to the scope, before the iterator events run.
                            AppendMainMethodMultipleSelectionScopeCode(sbHelp, baseGridNode, RowSelectionScope);
                        }

                        // Multiple selection: reset the iterator and fetch the first item. If
                        // nothing is available, show the no-selection message; otherwise run the
                        // user code, possibly behind a confirm. For WithoutBaseTable and Empty
                        // grids, the grid's Reload variable is set to False on the message path.
                        sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                        sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                        sbHelp.AppendLine("If &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = False");
                        if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                        {
                            sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                        }
                        // The configured message text is placed directly between double quotes in
                        // the generated call.
                        sbHelp.AppendLine("LanviRaMsg(\"" + this.ErrorNoSelectLineMessage + "\", LanviRaMessageType.Info)");
                        sbHelp.AppendLine("Else");
                        //ConditionalConfirm logic goes on deeper
                        if (this.Confirm == ConfirmTypeEnum.Conditional)
                        {
                            // Confirm path: assign the message expression, run RequiredConfirm,
                            // and if the flag is set, store the user subroutine's name in
                            // ConfirmationSubId and show the dialog. Otherwise run the user code
                            // at once. Action rows in grid columns or freestyle sections also
                            // record the selected keys, as decided by NeedSetRowPositionSubrutine.
                            sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmMessage") + " = " + this.ConfirmMessage);
                            sbHelp.AppendLine("Do " + this.GetEventNameFromId("RequiredConfirm"));
                            sbHelp.AppendLine("If &" + webformNode.GetVariableNameFromId("ConfirmationRequired") + " = True");
                            sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmationSubId") + " = !\"" + this.GetEventNameFromId("UserSub") + "\"");
                            if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                            {
                                sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                            }
                            if (NeedSetRowPositionSubrutine)
                            {
                                baseGridNode.SetSelectedKeysSource(sbHelp);
                            }
                            AppendDisplayConfirmDialogCode(sbHelp, webformNode);
                            sbHelp.AppendLine("Else");
                            this.DoUserEvent(sbHelp);
                            sbHelp.AppendLine("EndIf");
                        }
                        else
                        {
                            this.DoUserEvent(sbHelp);
                        }
                        sbHelp.AppendLine("EndIf");
                    }
                    else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                    {
                        if (baseGridNode.ShouldGenerateNewRowSelection())
                        {
                            // Single selection with the new model counts selected lines. With zero
                            // it shows the no-selection message; with more than one it shows the
                            // other message. The Else emitted after this block runs the action
                            // when the count is exactly one. The two EndIf lines at the end close
                            // both open If levels.
                            sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
                            sbHelp.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
                            sbHelp.AppendLine("If &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
                            sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + "+=1");
                            sbHelp.AppendLine("EndIf");
                            sbHelp.AppendLine("EndFor");
                            sbHelp.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
                            if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                            {
                                sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                            }
                            sbHelp.AppendLine("LanviRaMsg(\"" + this.ErrorNoSelectLineMessage + "\", LanviRaMessageType.Info)");
                            sbHelp.AppendLine("Else");
                            sbHelp.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " > 1");
                            if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                            {
                                sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                            }
                            sbHelp.AppendLine("LanviRaMsg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\", LanviRaMessageType.Info)");
                        }
                        else
                        {
                            // The older model checks the count through the iterator. The first
                            // fetch failing means nothing is selected, and a second fetch
                            // succeeding means more than one row is selected. It leaves the same
                            // two open If levels as the new model.
                            sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                            sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                            sbHelp.AppendLine("If &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = False");
                            if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                            {
                                sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                            }
                            sbHelp.AppendLine("LanviRaMsg(\" " + this.ErrorNoSelectLineMessage + " \", LanviRaMessageType.Info)");
                            sbHelp.AppendLine("Else");
                            sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                            sbHelp.AppendLine("If &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                            if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                            {
                                sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                            }
                            sbHelp.AppendLine("LanviRaMsg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\", LanviRaMessageType.Info)");
                        }

                        //ConditionalConfirm logic goes on deeper
                        sbHelp.AppendLine("Else");
                        if (this.Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmMessage") + " = " + this.ConfirmMessage);
                            sbHelp.AppendLine("Do " + this.GetEventNameFromId("RequiredConfirm"));
                            sbHelp.AppendLine("If &" + webformNode.GetVariableNameFromId("ConfirmationRequired") + " = True");
                            sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmationSubId") + " = !\"" + this.GetEventNameFromId("UserSub") + "\"");
                            if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                            {
                                sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                            }
                            if (NeedSetRowPositionSubrutine)
                            {
                                baseGridNode.SetSelectedKeysSource(sbHelp);
                            }
                            AppendDisplayConfirmDialogCode(sbHelp, webformNode);
                            sbHelp.AppendLine("Else");
                            // The older model's iterator was advanced by the count checks above,
                            // so it is reset before the user code runs.
                            if (!baseGridNode.ShouldGenerateNewRowSelection())
                            {
                                sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                            }
                            this.DoUserEvent(sbHelp);
                            sbHelp.AppendLine("EndIf");
                        }
                        else
                        {
                            if (!baseGridNode.ShouldGenerateNewRowSelection())
                            {
                                sbHelp.AppendLine("Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                            }
                            this.DoUserEvent(sbHelp);
                        }
                        sbHelp.AppendLine("EndIf");
                        sbHelp.AppendLine("EndIf");
                    }
                }
                else
                {
                    //ConditionalConfirm logic goes on the first level
                    if (this.Confirm == ConfirmTypeEnum.Conditional)
                    {
                        // No row selection inside a grid's actions node: the same confirm wrapper
                        // as above, applied directly at the first level.
                        sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmMessage") + " = " + this.ConfirmMessage);
                        sbHelp.AppendLine("Do " + this.GetEventNameFromId("RequiredConfirm"));
                        sbHelp.AppendLine("If &" + webformNode.GetVariableNameFromId("ConfirmationRequired") + " = True");
                        sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmationSubId") + " = !\"" + this.GetEventNameFromId("UserSub") + "\"");
                        if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                        {
                            sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            baseGridNode.SetSelectedKeysSource(sbHelp);
                        }
                        AppendDisplayConfirmDialogCode(sbHelp, webformNode);
                        sbHelp.AppendLine("Else");
                        this.DoUserEvent(sbHelp);
                        sbHelp.AppendLine("EndIf");
                    }
                    else
                    {
                        this.DoUserEvent(sbHelp);
                    }
                }
            }
            else
            {
                //ConditionalConfirm logic goes on the first level
                if (this.Confirm == ConfirmTypeEnum.Conditional)
                {
                    // Actions outside a grid's actions node. The grid ancestor is only used when
                    // the action lives inside grid columns or a freestyle section, which is also
                    // the only place the Reload and selected-key lines are added.
                    sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmMessage") + " = " + this.ConfirmMessage);
                    sbHelp.AppendLine("Do " + this.GetEventNameFromId("RequiredConfirm"));
                    sbHelp.AppendLine("If &" + webformNode.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    sbHelp.AppendLine("&" + webformNode.GetVariableNameFromId("ConfirmationSubId") + " = !\"" + this.GetEventNameFromId("UserSub") + "\"");
                    BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
                    if (this.IsInitializedInLoadEvent())
                    {
                        BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
                        if ((gridType == BaseGridNode.GridType_Enum.WithoutBaseTable) || (gridType == BaseGridNode.GridType_Enum.Empty))
                        {
                            sbHelp.AppendLine("&" + baseGridNode.GetVariableNameFromId("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            baseGridNode.SetSelectedKeysSource(sbHelp);
                        }
                    }
                    AppendDisplayConfirmDialogCode(sbHelp, webformNode);
                    sbHelp.AppendLine("Else");
                    this.DoUserEvent(sbHelp);
                    sbHelp.Append("EndIf");
                }
                else
                {
                    this.DoUserEvent(sbHelp);
                }
            }

            StringBuilder completeText = new StringBuilder();
            // Authorization code wraps the generated body: &Activity is filled, then
            // SELDAZOIsAuthorizedActivity guards it. The matching EndIf is appended after the
            // body, so both Security checks must stay in step.
            if (this.Security)
            {
                // The Activity object is filled with literal entity, transaction and activity
                // names, the program name and the standard activity type enum member name. The
                // authorization call is then opened as an If around the body.
                completeText.AppendLine(StandardVariables.Activity.Name + " = new()");
                completeText.AppendLine(StandardVariables.Activity.Name + ".EntityName = !\"" + this.EntityName + "\"");
                completeText.AppendLine(StandardVariables.Activity.Name + ".TransactionName = !\"" + this.TransactionName + "\"");
                completeText.AppendLine(StandardVariables.Activity.Name + ".UserActivityType = !\"" + this.ActivityName + "\"");
                completeText.AppendLine(StandardVariables.Activity.Name + ".PgmName = &PgmName");
                completeText.AppendLine(string.Format("{0}.StandardActivityType = SELDAZOStandardActivityType.{1}", StandardVariables.Activity.Name, this.StandardActivityType.ToString()));
                completeText.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity.Name + ")");
            }
            completeText.AppendLine(sbHelp.ToString());
            if (this.Security)
            {
                // When logging is on, unauthorized attempts get an Else branch that writes a log
                // entry using the permission derived from the Activity variable.
                if (this.ActivityLogValue == ActivityLogValue.Include)
                {
                    completeText.AppendLine("Else");
                    ActivityLog.LogUnauthorizedActionAccess(ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.InternalName,
                        ActivityLog.GetPermissionFromActivityName + "(" + StandardVariables.Activity.Name + ")", completeText);
                }
                completeText.AppendLine("EndIf");
            }
            return completeText.ToString();
        }

        /// <summary>
        /// Makes the form's conditional confirm dialog visible. Only the ClassicReverseWeb
        /// generator first copies the confirm message variable into the dialog's ConfirmMessage
        /// property.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.ClassicReverseWeb)
            {
                sb.AppendLine(webformNode.GetControlNameFromId("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetVariableNameFromId("ConfirmMessage"));
            }
            sb.AppendLine(webformNode.GetControlNameFromId("ConditionalConfirmDialog") + ".Visible = True");
        }

        /// <summary>
        /// Generated methods for this node never declare parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// No user-written parameters are kept for these methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// For a secured action, returns code that adds its activity to the form's activity list,
        /// plus a check that hides the control when the list item at beforeIndex is not authorized.
        /// afterIndex is beforeIndex + 1, so each secured node uses the next slot: beforeIndex 3
        /// checks Item(3) and hands 4 to the next node. The load and check code must keep that same
        /// order.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (this.Security)
            {
                StringBuilder sbLoadSDTs = new StringBuilder();
                sbLoadSDTs.Append(GenerateSecuritySDTLoadCode());
                loadSDT = sbLoadSDTs.ToString();

                StringBuilder sbCheckPermission = new StringBuilder();
                sbCheckPermission.AppendLine($"If not &{FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")}.Item({beforeIndex}).IsAuthorized");
                sbCheckPermission.AppendLine($"{GetControlName()}.Visible = False");
                sbCheckPermission.AppendLine("EndIf");
                checkPermission = sbCheckPermission.ToString();
                afterIndex = beforeIndex + 1;
                return true;
            }
            // Unsecured actions defer to the base node's behavior.
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        /// <summary>
        /// Returns the action's initialization code for one form event, or an empty string when it
        /// belongs elsewhere. Refresh only runs with smooth UX, and Start only without it. Combo
        /// items and actions whose actions node initializes them get nothing. Actions in grid
        /// columns or freestyle sections only initialize in Load. For example, a grid-column action
        /// on a smooth UX form is skipped in Start and Refresh and generated in Load.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool isSmooth = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sbInitialize = new StringBuilder();

            if (event_type == Event_Type.Refresh && !isSmooth)
            {
                return string.Empty;
            }
            if (event_type == Event_Type.Start && isSmooth)
            {
                return string.Empty;
            }
            if (this.IsComboAction && (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Combo))
            {
                return string.Empty;
            }
            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
                return string.Empty;
            }

            if (Parent is ActionsNode actionsNode)
            {
                if (actionsNode.HandlesActionInitialization)
                    return string.Empty;
            }

            this.GenerateActionInitializationCode(sbInitialize);
            return sbInitialize.ToString();
        }

        /// <summary>
        /// Dispatches on the effective type, not the declared one, so group members are initialized
        /// as text or button. Any other type value emits nothing.
        /// </summary>
        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            switch (this.GetEffectiveActionType())
            {
                case (ActionTypeEnum.Button):
                    GenerateButtonActionInitializationCode(sb);
                    break;
                case (ActionTypeEnum.Image):
                    GenerateImageActionInitializationCode(sb);
                    break;
                case (ActionTypeEnum.Text):
                    GenerateTextActionInitializationCode(sb);
                    break;
            }
        }

        public void ShowAction(StringBuilder sb)
        {
            // Counterpart to HideAction; it always targets the control's Visible property, even
            // for combo items.
            sb.AppendLine(this.GetControlName() + ".Visible = True");
        }

        public void HideAction(StringBuilder sb)
        {
            if (this.IsComboAction && (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Combo))
            {
                // Combo items are removed from the parent group's combo variable by internal name
                // instead of being hidden. The parent is cast to ActionGroupNode on this path.
                sb.AppendLine("&" + ((ActionGroupNode)this.Parent).GetVariableNameFromId("Combo") + ".RemoveItem(!\"" + this.InternalName + "\")");
            }
            else
            {
                sb.AppendLine(this.GetControlName() + ".Visible = False");
            }
        }

        /// <summary>
        /// With a condition, toggles Visible (Hide) or Enabled (Disable). The tooltip is set in the
        /// true branch only when it is non-empty and is cleared in the false branch. Without a
        /// condition only the tooltip is set. For a condition "&amp;Mode = 1" with Hide, the output
        /// starts "If (&amp;Mode = 1)" then "Control.Visible = True".
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this.GetConditionText()))
            {
                string displayProperty =
                    (this.DisableType == DisableTypeEnum.Hide) ? "Visible" : "Enabled";
                sb.AppendLine("If (" + this.GetConditionText() + ")");
                sb.AppendLine(this.GetControlName() + "." + displayProperty + " = True");
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine(this.GetControlName() + ".TooltipText = \"" + this.Tooltip + "\"");
                }
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlName() + "." + displayProperty + " = False");
                sb.AppendLine(this.GetControlName() + ".TooltipText = \"\"");
                sb.AppendLine("EndIf");
            }
            else
            {
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine(this.GetControlName() + ".TooltipText = \"" + this.Tooltip + "\"");
                }
            }
        }

        /// <summary>
        /// Text actions are driven through their variable rather than the control. Hide sets the
        /// caption, visibility and tooltip when the condition holds, and otherwise clears the
        /// caption, hides the variable and clears the tooltip. Disable always sets the caption and
        /// tooltip and only toggles Enabled. Without a condition, only the caption and tooltip are
        /// set.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this.GetConditionText()))
            {
                if (this.DisableType == DisableTypeEnum.Hide)
                {
                    sb.AppendLine("If (" + this.GetConditionText() + ")");
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + " = \"" + this.Caption + "\"");
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Visible = True");

                    if (!string.IsNullOrEmpty(this.Tooltip))
                        sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Tooltiptext = \"" + this.Tooltip + "\"");

                    sb.AppendLine("Else");
                    // The empty string is written as a literal with the ! prefix, which also marks
                    // the other literal names emitted in this node.
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + " = !\"\"");
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Visible = False");
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Tooltiptext = \"\"");
                    sb.AppendLine("EndIf");
                }
                else if (this.DisableType == DisableTypeEnum.Disable)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + " = \"" + this.Caption + "\"");
                    if (!string.IsNullOrEmpty(this.Tooltip))
                        sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Tooltiptext = \"" + this.Tooltip + "\"");
                    sb.AppendLine("If (" + this.GetConditionText() + ")");
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Enabled = True");
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Enabled = False");
                    sb.AppendLine("EndIf");
                }
                else
                {
                    sb.AppendLine("// Disable type not supported for Text actions");
                }
            }
            else
            {
                sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + " = \"" + this.Caption + "\"");

                if (!string.IsNullOrEmpty(this.Tooltip))
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariableInternalId) + ".Tooltiptext = \"" + this.Tooltip + "\"");
            }
        }

        /// <summary>
        /// Image actions load their picture by name with FromImage, with the name emitted unquoted.
        /// With a condition, the false branch switches to DisableImage when one is set, then
        /// toggles Visible or Enabled and clears the tooltip.
        /// </summary>
        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            // The image name is resolved before any branch, so it is used for both the conditional
            // and the unconditional output.
            var value = Image.GetName(FormDesignerPart.Model);
            string displayProperty = (this.DisableType == DisableTypeEnum.Hide) ? "Visible" : "Enabled";

            if (!string.IsNullOrEmpty(this.GetConditionText()))
            {
                sb.AppendLine("If (" + this.GetConditionText() + ")");
                sb.AppendLine(GetControlName() + ".FromImage(" + value + ")");
                sb.AppendLine(GetControlName() + "." + displayProperty + " = True");
                if (!string.IsNullOrEmpty(this.Tooltip))
                    sb.AppendLine(GetControlName() + ".TooltipText = \"" + this.Tooltip + "\"");
                sb.AppendLine("Else");
                if (DisableImage != null)
                    sb.AppendLine(GetControlName() + ".FromImage(" + DisableImage.GetName(FormDesignerPart.Model) + ")");
                sb.AppendLine(GetControlName() + "." + displayProperty + " = False");
                sb.AppendLine(GetControlName() + ".TooltipText = \"\"");
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine(GetControlName() + ".FromImage(" + value + ")");
                if (!string.IsNullOrEmpty(this.Tooltip))
                    sb.AppendLine(GetControlName() + ".TooltipText = \"" + this.Tooltip + "\"");
            }
        }

        /// <summary>
        /// Actions inside a group ignore their own Type: inside grid columns they act as text, and
        /// everywhere else as buttons. Only actions outside a group use the declared Type.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            if (!(Parent is ActionGroupNode))
            {
                return this.Type;
            }
            if (IsInsideParentType<GridColumnsNode>())
            {
                return ActionTypeEnum.Text;
            }
            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Appends activity log code and then, on every path, the call to the user subroutine.
        /// Outside a grid, the access is logged with an empty key. Inside a grid the row selection
        /// decides the shape: no selection logs once with the grid keys, Single logs inside a loop
        /// over the selected row, and Multiple opens one entry, adds key properties per selected
        /// row inside the loop and writes the entry after it.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            BaseGridNode containerGrid = GetContainerGrid(this);
            if (containerGrid == null)
            {
                ActivityLog.LogActionAccess(ActivityLogClass, this.ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, ActivityLog.GridKey.Empty, sb);
            }
            else
            {
                // A fresh key collection per call, filled only by LogActionAccess.
                ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
                RowSelectionEnum rowSelection = EffectiveRowSelection();
                switch (rowSelection)
                {
                    case RowSelectionEnum.None:
                        LogActionAccess(sb, containerGrid, gridKey);
                        break;

                    case RowSelectionEnum.Single:
                        containerGrid.StartForeachSelected(sb);
                        LogActionAccess(sb, containerGrid, gridKey);
                        containerGrid.EndForeachSelected(sb);
                        break;

                    case RowSelectionEnum.Multiple:
                        // For Multiple selection the log entry is opened before the row loop and
                        // written after it, so all selected rows share one entry. Nothing is
                        // emitted unless logging is Include.
                        if (this.ActivityLogValue == ActivityLogValue.Include)
                        {
                            ActivityLog.StartLogEntry(ActivityLogDefaultItems, InternalName, ActivityLog.Parameters.Empty, null, sb);
                            containerGrid.StartForeachMultirowSelection(sb);
                            foreach (var item in containerGrid.GridItems)
                            {
                                string name, value;
                                if (GetGridKeyItemLogData(item, out name, out value))
                                {
                                    if (ActivityLog.GetExpressionToLog(item.TypeInfo, name, value, out var logExpression))
                                        ActivityLog.AddLogProperty(logExpression.Item1, logExpression.Item2, sb);
                                }
                            }
                            ActivityLog.AddActivityLogItems(this.ActivityLogItems, sb);
                            containerGrid.EndForeachMultirowSelection(sb);
                            ActivityLog.AddLogEntry(ActivityLog.EntryTypeInformation, ActivityLogClass, sb);
                        }
                        break;
                    default:
                        // Any row selection value outside the three known members is reported as
                        // an internal error, and no log code is added for it.
                        SELDAZOOutput.InternalError($"Unhandled Row Selection mode in grid {containerGrid.InternalName}.");
                        break;
                }
            }

            // The user subroutine call comes last, after any log entry has been written.
            sb.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        /// <summary>
        /// When logging is Include, collects every selected-key grid item into the key and writes
        /// one access entry. Otherwise nothing is appended.
        /// </summary>
        private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
        {
            if (ActivityLogValue == ActivityLogValue.Include)
            {
                foreach (IGridItem gridItem in containerGrid.GridItems)
                {
                    if (GetGridKeyItemLogData(gridItem, out string name, out string value))
                        gridKey.Add(name, value, gridItem.TypeInfo);
                }
                ActivityLog.LogActionAccess(ActivityLogClass, this.ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, gridKey, sb);
            }
        }

        /// <summary>
        /// Gives the log name and value for one grid item, returning false for items that are not
        /// selected keys or are of an unlisted kind. Attributes and variables log their value
        /// expression under the same text. SDT fields use the qualified field name, with the row
        /// expression for Single and the row-selection variable for Multiple; with no selection
        /// they are skipped.
        /// </summary>
        private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            name = null;
            value = null;
            if (!item.IsSelectedKey())
                return false;

            if (item is AttributeNode attr)
            {
                name = attr.ValueExpression;
                value = attr.ValueExpression;
            }
            else if (item is VariableNode variable)
            {
                name = variable.ValueExpression;
                value = variable.ValueExpression;
            }
            else if (item is SDTVariableNode sdtVariable)
            {
                name = KBObjectUtils.StructureItem.GetQualifiedName(sdtVariable.SDTObject, sdtVariable.FieldSpecifier);
                if (RowSelection == RowSelectionEnum.Single)
                    value = sdtVariable.ValueExpression;
                else if (RowSelection == RowSelectionEnum.Multiple)
                    value = "&" + sdtVariable.GridRowSelectionVariableName;
                else
                    return false;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Walks up from the node's parent to the nearest grid ancestor, returning null at the
        /// root. The node passed in is never itself returned.
        /// </summary>
        public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            BaseDesignerNode parentNode = node.Parent;
            while ((parentNode != null) && !(parentNode is BaseGridNode))
            {
                parentNode = parentNode.Parent;
            }
            return (parentNode as BaseGridNode);
        }

        /// <summary>
        /// Actions under grid columns or a freestyle section at any depth are set up per row in the
        /// Load event; Initialize and the confirm path both rely on this test.
        /// </summary>
        private bool IsInitializedInLoadEvent()
        {
            return (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>());
        }

        /// <summary>
        /// True only for an actions node directly under a grid, or for a group inside such an
        /// actions node. These are the two placements where row selection applies.
        /// </summary>
        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            get
            {
                return (((Parent is ActionsNode) && (Parent.Parent is BaseGridNode)) ||
                    ((Parent is ActionGroupNode) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode)));
            }
        }

        /// <summary>
        /// Conditional confirm on an action initialized in Load, inside a grid that is not nested.
        /// Short-circuit evaluation means the grid lookup only runs once the first two tests pass.
        /// </summary>
        internal bool NeedSetRowPositionSubrutine
        {
            get
            {
                return ((this.Confirm == ConfirmTypeEnum.Conditional) &&
                    (this.IsInitializedInLoadEvent())
                    && (!GetParent<BaseGridNode>().IsNestedGrid));
            }
        }

        /// <summary>
        /// Parent.Parent is only read when the direct parent is not an actions node.
        /// </summary>
        private bool InsideActionsNode
        {
            get
            {
                return ((Parent is ActionsNode) || (Parent.Parent is ActionsNode));
            }
        }

        /// <summary>
        /// Emits code that creates an activity list item with this action's entity, transaction,
        /// activity name, program name and standard type, then appends it to the form's list. It
        /// returns null when the action is not secured. The order in which nodes append decides the
        /// index GetSecurityCode checks.
        /// </summary>
        internal string GenerateSecuritySDTLoadCode()
        {
            if (this.Security)
            {
                string sdtItemName = "&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(sdtItemName + " = new()");
                sb.AppendLine(sdtItemName + ".Activity.EntityName = !\"" + this.EntityName + "\"");
                sb.AppendLine(sdtItemName + ".Activity.TransactionName = !\"" + this.TransactionName + "\"");
                sb.AppendLine(sdtItemName + ".Activity.UserActivityType = !\"" + this.ActivityName + "\"");
                sb.AppendLine(sdtItemName + ".Activity.PgmName = &Pgmname");
                sb.AppendLine(string.Format("{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{1}", sdtItemName, this.StandardActivityType.ToString()));
                sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + sdtItemName + ")");
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Method ids matching the MethodDef attributes on the class, for callers that look
        /// generated events up by id.
        /// </summary>
        public static class EventsInternalId
        {
            public const string ClickEvent = "ClickEvent";
            public const string Event = "Event";
            public const string UserSub = "UserSub";
            public const string RequiredConfirm = "RequiredConfirm";
            public const string SetRowPosition = "SetRowPosition";
            public const string ConfirmNo = "ConfirmNo";
        }

        /// <summary>
        /// Hide maps to the Visible property and Disable to Enabled in every initializer above.
        /// </summary>
        public enum DisableTypeEnum
        {
            Hide,
            Disable
        }
    }
}
