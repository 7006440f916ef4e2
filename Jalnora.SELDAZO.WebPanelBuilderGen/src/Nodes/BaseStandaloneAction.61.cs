/*
 * Declares the designer properties of a standalone action node and supplies their computed
 * defaults. Each property reads and writes the node's property store through GetPropertyValue and
 * SetPropertyValue, keyed by the property's own name. GetDefaultValue is handed the same property
 * names and returns the default for each one. A default comes from another property in the bag,
 * from this node's parent or event type, or from the form designer's web panel settings. The
 * class-level templates fill {InternalName} with the node's name, so a node named Save gives the
 * variable Save_Action, the event 'E_Save' and the click event &Save_Action.Click.
 */
#region

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Activity")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction
    {
        /// <summary>
        /// Only passes the parent node and the form designer part to the base class.
        /// GetDefaultValue later reads FormDesignerPart for settings and ParentNode for
        /// DisableType.
        /// </summary>
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
        }

        /// <summary>
        /// The default-value resolver lists InternalName, which is the one property the Caption
        /// case of GetDefaultValue reads.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        public string Caption
        {
            // The string key must match the case label in GetDefaultValue. Otherwise a missing
            // default for this property reaches the default branch and throws.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Besides storing a value, EventType also decides the ActivityLogValue default: Enter
        /// gives the type's default value.
        /// </summary>
        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            get { return GetPropertyValue<EventTypeEnum>("EventType"); }
            set { SetPropertyValue("EventType", value); }
        }

        /// <summary>
        /// Declares InternalName and Type as default inputs, matching the Tooltip case, which reads
        /// both. AlternateText below shares that case.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        /// <summary>
        /// The declared default is a null ConditionType, so code that reads Condition must allow
        /// for null.
        /// </summary>
        [DefaultValue((string)null)]
        [NodePropertyDefinition]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        /// <summary>
        /// The default resolver names Type and OnParentChange, but the DisableType case in
        /// GetDefaultValue looks only at this node's ParentNode.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type:Condition")]
        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        public DisableTypeEnum DisableType
        {
            get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
            set { SetPropertyValue("DisableType", value); }
        }

        /// <summary>
        /// Starts empty, and TransactionName takes this value as its default.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Security")]
        public string EntityName
        {
            get { return GetPropertyValue<string>("EntityName"); }
            set { SetPropertyValue("EntityName", value); }
        }

        /// <summary>
        /// The default is copied from EntityName at the moment it is resolved. Setting
        /// TransactionName explicitly breaks that link.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        [Category("Security")]
        [NodePropertyDefinition]
        public string TransactionName
        {
            get { return GetPropertyValue<string>("TransactionName"); }
            set { SetPropertyValue("TransactionName", value); }
        }

        /// <summary>
        /// The allowed values come from the Values list in the attribute, and the default is None.
        /// </summary>
        [Category("Security")]
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        [DefaultValue("None")]
        public string StandardActivityType
        {
            get { return GetPropertyValue<string>("StandardActivityType"); }
            set { SetPropertyValue("StandardActivityType", value); }
        }

        /// <summary>
        /// Stored as free text, with an empty default.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Security")]
        [Description("User Activity")]
        public string ActivityName
        {
            get { return GetPropertyValue<string>("ActivityName"); }
            set { SetPropertyValue("ActivityName", value); }
        }

        /// <summary>
        /// The resolvers key visibility and validity on Type. This matches the Type check in
        /// GetDefaultValue that treats Image actions separately.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Type")]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        /// <summary>
        /// Visibility and validity depend on Type, Condition and DisableType together.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        public KBObjectReference DisableImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
            set { SetPropertyValue("DisableImage", value); }
        }

        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// The empty resolver list means the default takes no other property as input. It comes
        /// from WebPanelDesignerSettings.ConfirmMessage.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [Description("Confirm Message Expression")]
        [Category("Confirm")]
        [NodePropertyDefinition]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        /// <summary>
        /// This raw value can differ from the one generation should use. EffectiveRowSelection
        /// applies the grid or freestyle check.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Returns the stored RowSelection only when IsStandaloneActionRelatedToGridOrFreestyle
        /// holds. Any other action gets None, whatever RowSelection holds.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle)
                return RowSelection;
            return RowSelectionEnum.None;
        }

        /// <summary>
        /// Limited to OnlyVisibleRows or AllSelectedRows. The default comes from the designer
        /// settings, not from RowSelection.
        /// </summary>
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [Category("MultiRow")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        public string RowSelectionScope
        {
            get { return GetPropertyValue<string>("RowSelectionScope"); }
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        /// <summary>
        /// Lists RowSelection for its default, yet GetDefaultValue reads the message only from the
        /// settings. The same holds for the next property.
        /// </summary>
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorNoSelectLineMessage
        {
            get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
            set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
            set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
        }

        /// <summary>
        /// The default depends on this node's EventType, read directly from the instance, as shown
        /// in GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Activity log")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("SELDAZO Activity Log")]
        public ActivityLogValue ActivityLogValue
        {
            get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        /// <summary>
        /// Shown only according to ActivityLogValue. Its default depends on whether the action sits
        /// in a container grid.
        /// </summary>
        [Category("SELDAZO Activity Log")]
        [Description("Activity log default items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        /// <summary>
        /// Has no default resolver and no case in GetDefaultValue. Resolving a default for it
        /// throws.
        /// </summary>
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [NodePropertyDefinition]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

		/// <summary>
		/// Returns true and sets value for each supported property name. Any other name throws, so
		/// the method never returns false. It is virtual, so a subclass can add cases before
		/// falling through to this one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;
            // Several cases read from the properties bag passed in, not from this node's getters.
            // Some cases read this node's own state, such as ParentNode, EventType or
            // FormDesignerPart.
            switch (propertyName)
            {
                case "Caption":
                    // Puts a space between a lowercase letter and the uppercase letter after it:
                    // "CustomerName" becomes "Customer Name". A run of capitals is left as is, so
                    // "XMLFile" stays unchanged and "getURL" becomes "get URL".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "Tooltip":
                case "AlternateText":
                    // Any type other than Image gets an empty default. An Image action reuses the
                    // spaced InternalName caption as its text.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        value = string.Empty;
                    else
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "DisableType":
                    // Inside a grid's columns the action defaults to Disable. Elsewhere it
                    // defaults to Hide.
                    if (ParentNode is GridColumnsNode)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;
                    return true;
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ConfirmMessage":
                    // Each settings-based case fetches WebPanelDesignerSettings again through
                    // FormDesignerPart. The default therefore reflects the settings current at
                    // resolve time.
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ConfirmMessage;
                    return true;
                case "RowSelectionScope":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RowSelectionScope;
                    return true;
                case "ErrorNoSelectLineMessage":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ErrorNoSelectLineMessage;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ErrorSelectMoreThanOneLineMessage;
                    return true;
                case "ActivityLogValue":
                    // This compares this instance's EventType, not a value from the properties
                    // bag. Enter gives default(ActivityLogValue), and any other event type takes
                    // the general settings' DefaultActivityLogValue.
                    if (EventType == EventTypeEnum.Enter)
                        value = default(ActivityLogValue);
                    else
                        value = FormDesignerPart.GeneralSettings.DefaultActivityLogValue;
                    return true;
                case "ActivityLogDefaultItems":
                    // Outside a container grid, the enum value 2 is cast directly. Inside one,
                    // LocationScreenSizeIpAddess is used.
                    if (GetContainerGrid(this) == null)
                        value = (LanviRa.Utils.ActivityLogDefaultItems)2;
                    else
                        value = LanviRa.Utils.ActivityLogDefaultItems.LocationScreenSizeIpAddess;
                    return true;
                default:
                    // Reports the unsupported property name and this node's InternalName through
                    // the formatted PropertyWithoutDefaultValue message.
                    throw new WebPanelDesignerException(string.Format(Messages.PropertyWithoutDefaultValue, propertyName, InternalName));
            }
        }
    }
}
