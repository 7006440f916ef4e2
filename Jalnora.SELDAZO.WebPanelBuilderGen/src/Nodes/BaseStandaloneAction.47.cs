/*
 * Holds the designer properties of an abstract standalone action node in a web panel form
 * designer. Each property reads and writes its value by its own name through GetPropertyValue and
 * SetPropertyValue, except ActivityLogClass, which goes through ActivityLogClassProperty on
 * PropertiesObject. The class attributes declare a button control, an action variable, event
 * handlers and subroutines whose generated names are built from {InternalName}. The resolver
 * attributes name the properties that a property's visibility, default or validity depends on.
 * GetDefaultValue computes defaults from values in the property bag, from the
 * WebPanelDesignerSettings of the FormDesignerPart, from the parent node and from the KB object,
 * and it throws for any property name it does not handle.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

using LanviRa.Utils;

using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef(name: "ActionControl", type: ControlType_Enum.Button, visibility: ControlVisibilityType_Enum.Private, fieldName: "{InternalName}", usesCommonName: true)]
    [VariableDef(name: "Action", visibility: VariableVisibilityType_Enum.Private, varName: "{InternalName}_Action", usesCommonName: true)]
    [VariableDef("Activity")]
    [MethodDef("Event", type: MethodType_Enum.Function, visibility: MethodVisibilityType_Enum.Private, name: "'E_{InternalName}'", usesCommonName: true)]
    [MethodDef("ClickEvent", type: MethodType_Enum.Function, visibility: MethodVisibilityType_Enum.Private, name: "&{InternalName}_Action.Click", usesCommonName: true)]
    [MethodDef("UserSub", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Public, name: "'U_{InternalName}'", usesCommonName: false)]
    [MethodDef("SetRowPosition", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Private, name: "'E_SetRowPosition({InternalName})'", usesCommonName: true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Passes the parent node and the form designer part to the NoSkipAction base and adds no
        /// state of its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
        }

        /// <summary>
        /// Visibility is resolved against Type, and the default comes from InternalName through the
        /// "Caption" case of GetDefaultValue, which splits camel case into separate words.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Caption", value); }
        }


        /// <summary>
        /// GetDefaultValue reads this value: an Enter event makes the default ActivityLogValue
        /// Disable.
        /// </summary>
        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<EventTypeEnum>("EventType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("EventType", value); }
        }

        /// <summary>
        /// The default depends on InternalName and Type. It is empty unless Type is Image, in which
        /// case it is InternalName with its camel case split into words.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string Tooltip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Tooltip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Takes its default from the same rule as Tooltip, so both get the same text for image
        /// actions.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string AlternateText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("AlternateText"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AlternateText", value); }
        }

        /// <summary>
        /// The DefaultValue is null. DisableType and DisableImage resolve their visibility and
        /// validity against this value.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(null)]
        public ConditionType Condition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ConditionType>("Condition"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Condition", value); }
        }

        /// <summary>
        /// GetDefaultValue chooses the default from the parent node alone: Disable when the action
        /// sits under a GridColumnsNode, and Hide anywhere else.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeValidResolver("Type:Condition")]
        public DisableTypeEnum DisableType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DisableType", value); }
        }

        /// <summary>
        /// The empty default leaves TransactionName empty as well, because TransactionName takes
        /// its default from this value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Security")]
        [DefaultValue("")]
        public string EntityName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("EntityName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("EntityName", value); }
        }

        /// <summary>
        /// The default is a copy of EntityName, read from the property bag in the "TransactionName"
        /// case of GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Security")]
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        public string TransactionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("TransactionName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("TransactionName", value); }
        }

        /// <summary>
        /// Values limits the choice to the six listed strings, and the default is "None".
        /// </summary>
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        [Category("Security")]
        [DefaultValue("None")]
        public string StandardActivityType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("StandardActivityType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("StandardActivityType", value); }
        }

        [NodePropertyDefinition]
        [Category("Security")]
        [Description("User Activity")]
        [DefaultValue("")]
        public string ActivityName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ActivityName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityName", value); }
        }

        /// <summary>
        /// Visibility and validity are both resolved against Type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Image", value); }
        }

        /// <summary>
        /// Depends on three properties: Type, Condition and DisableType.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisableImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DisableImage", value); }
        }

        /// <summary>
        /// ConfirmMessage resolves its visibility against this value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// The empty resolver argument ties the default to no other property. Its text comes from
        /// the ActionConfirmMessage setting.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        [Description("Confirm Message Expression")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        public string ConfirmMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        /// <summary>
        /// Holds the stored choice only. Callers that need the value in effect should use
        /// EffectiveRowSelection, which can override this one.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Returns RowSelection only when IsStandaloneActionRelatedToGridOrFreestyle is true, and
        /// None otherwise. An action that is not tied to a grid or freestyle therefore reports None
        /// even if a different RowSelection is stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RowSelectionEnum EffectiveRowSelection()
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle)
            {
                return RowSelection;
            }
            return RowSelectionEnum.None;
        }
        
        /// <summary>
        /// Only OnlyVisibleRows and AllSelectedRows are allowed. The property is visible according
        /// to RowSelection, and its default is the RowSelectionScope setting of the designer.
        /// </summary>
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string RowSelectionScope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("RowSelectionScope"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        /// <summary>
        /// The default message is RowSelectionErrorNoMessage from WebPanelDesignerSettings.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorNoSelectLineMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
        }

        /// <summary>
        /// The default message is RowSelectionErrorOneOnlyMessage from WebPanelDesignerSettings.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
        }

        /// <summary>
        /// The default is Disable for Enter events. Any other event type takes the value that
        /// ActivityLogValueProperty holds on the KB object.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ActivityLogValue ActivityLogValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        /// <summary>
        /// The default is Create when the action has a container grid, and Event when it has none.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log default items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        /// <summary>
        /// Visibility is resolved against ActivityLogValue, the same as ActivityLogDefaultItems.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        /// <summary>
        /// The Definition type supplies the property metadata. The value is read and stored through
        /// ActivityLogClassProperty on PropertiesObject, not through the name-keyed
        /// GetPropertyValue and SetPropertyValue.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
        public string ActivityLogClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ActivityLogClassProperty.GetValue(PropertiesObject);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ActivityLogClassProperty.SetValue(PropertiesObject, value);
            }
        }

        /// <summary>
        /// Switches on the property name. Each handled case assigns value and returns true. Any
        /// name without a case reaches the throw at the end, so a property given a default resolver
        /// needs a matching case here or in an override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one. For example, "OrderLineDelete" becomes "Order Line Delete".
                    // "PDFExport" stays unchanged, because no lowercase letter is directly
                    // followed by an uppercase letter.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    WebPanelDesignerSettings settingsErrorSelectMoreThanOneLineMessage;
                    // The settings are fetched from the FormDesignerPart on every call, so a
                    // change to the designer settings shows up in later defaults.
                    settingsErrorSelectMoreThanOneLineMessage = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsErrorSelectMoreThanOneLineMessage.RowSelectionErrorOneOnlyMessage;
                    return true;
                case "ErrorNoSelectLineMessage":
                    WebPanelDesignerSettings settingsErrorNoSelectLineMessage;
                    settingsErrorNoSelectLineMessage = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsErrorNoSelectLineMessage.RowSelectionErrorNoMessage;
                    return true;
                case "DisableType":
                    // Any parent other than GridColumnsNode, including a null parent, leads to
                    // Hide.
                    if (!(ParentNode is GridColumnsNode))
                    {
                        value = DisableTypeEnum.Hide;
                    }
                    else
                    {
                        value = DisableTypeEnum.Disable;
                    }
                    return true;
                case "ConfirmMessage":
                    WebPanelDesignerSettings settingsConfirmMessage;
                    settingsConfirmMessage = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsConfirmMessage.ActionConfirmMessage;
                    return true;
                case "Tooltip":
                    // Type is read from the property bag passed in, not from this node's own
                    // properties, so the default follows the bag being resolved.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    return true;
                case "AlternateText":
                    // Mirrors the Tooltip case exactly: empty text for non-image actions, and the
                    // camel case split of InternalName for image actions.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    return true;
                case "TransactionName":
                    // An unset EntityName yields its empty default, which leaves TransactionName
                    // empty as well.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "RowSelectionScope":
                    WebPanelDesignerSettings settingsRowSelectionScope;
                    settingsRowSelectionScope = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    // Gives one of the strings allowed on RowSelectionScope, as configured in the
                    // designer settings.
                    value = settingsRowSelectionScope.RowSelectionScope;
                    return true;
                case "ActivityLogValue":
                    // EventType is read from this node, not from the bag. Enter events disable the
                    // activity log whatever the KB object holds.
                    value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Disable : ActivityLogValueProperty.GetValue(this.FormDesignerPart.KBObject);
                    return true;
                case "ActivityLogDefaultItems":
                    // Create is assigned first and replaced with Event when GetContainerGrid finds
                    // no grid above this node.
                    value = ActivityLogDefaultItems.Create;
                    if (GetContainerGrid(this) == null)
                    {
                        value = ActivityLogDefaultItems.Event;
                    }
                    return true;
            }
            // Reached for unknown names. The message is formatted with the property name and
            // AssociatedNode.
            throw new WebPanelDesignerException(string.Format(StringResources.WebPanelDesigner_DefaultValueException, propertyName, AssociatedNode));
        }
    }
}
