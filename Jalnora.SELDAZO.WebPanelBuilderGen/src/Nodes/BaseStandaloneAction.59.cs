/*
 * Defines a designer node for a standalone action button. The class attributes declare the click
 * event, a row-position routine, an event and a user sub, plus an action variable and an
 * input-button control, each named from the node's InternalName. Each property stores its value
 * under its own name through GetPropertyValue and SetPropertyValue. Resolver attributes name,
 * separated by colons, the other properties that drive its visibility, validity or default.
 * GetDefaultValue computes those defaults from the passed property bag, the part's web panel
 * designer settings, the node's parent or container grid, or the owning KB object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Parsing;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region StandaloneAction

    [MethodDef("ClickEvent", MethodType_Enum.Modified, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click")]
    [MethodDef("SetRowPosition", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action")]
    [MethodDef("Event", MethodType_Enum.Modified, MethodVisibilityType_Enum.Private, "'E_{InternalName}'")]
    [MethodDef("UserSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.InputButton, ControlVisibilityType_Enum.Private, "{InternalName}")]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        /// <summary>
        /// Both arguments go straight to the base constructor. GetDefaultValue later casts Part to
        /// FormDesignerPart for its settings-based defaults.
        /// </summary>
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
        { }

        /// <summary>
        /// Defaults to InternalName with a space before each capital that follows a lowercase
        /// letter; "SaveOrder" becomes "Save Order".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition()]
        public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

        /// <summary>
        /// Has no default resolver of its own, but the ActivityLogValue default reads it: an Enter
        /// event yields ActivityLogValue.None.
        /// </summary>
        [NodePropertyDefinition()]
        public EventTypeEnum EventType { get { return GetPropertyValue<EventTypeEnum>("EventType"); } set { SetPropertyValue("EventType", value); } }

        /// <summary>
        /// The resolver lists InternalName and Type, the two inputs its default reads. Only
        /// Image-type actions get a spaced InternalName; every other type gets an empty string.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string Tooltip { get { return GetPropertyValue<string>("Tooltip"); } set { SetPropertyValue("Tooltip", value); } }

        /// <summary>
        /// Its default follows the same rule as Tooltip: a spaced InternalName for Image-type
        /// actions, otherwise an empty string.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AlternateText { get { return GetPropertyValue<string>("AlternateText"); } set { SetPropertyValue("AlternateText", value); } }

        /// <summary>
        /// Defaults to null, meaning no condition is set; DisableType and DisableImage list
        /// Condition among their resolver inputs.
        /// </summary>
        [DefaultValue((string)null)]
        [NodePropertyDefinition()]
        public ConditionType Condition { get { return GetPropertyValue<ConditionType>("Condition"); } set { SetPropertyValue("Condition", value); } }

        /// <summary>
        /// The default depends only on the parent node: Disable under a GridColumnsNode, otherwise
        /// Hide. Validity is checked against Type and Condition.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeValidResolver("Type:Condition")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        [NodePropertyDefinition()]
        public DisableTypeEnum DisableType
        {
            get
            {
                return GetPropertyValue<DisableTypeEnum>("DisableType");
            }
            set
            {
                SetPropertyValue("DisableType", value);
            }
        }

        /// <summary>
        /// An empty default here carries into TransactionName, whose default copies this value.
        /// </summary>
        [Category("Security")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string EntityName { get { return GetPropertyValue<string>("EntityName"); } set { SetPropertyValue("EntityName", value); } }


        /// <summary>
        /// Mirrors EntityName until set explicitly; EntityName "Customer" gives TransactionName
        /// "Customer".
        /// </summary>
        [Category("Security")]
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        [NodePropertyDefinition()]
        public string TransactionName
        {
            get
            {
                return GetPropertyValue<string>("TransactionName");
            }
            set
            {
                SetPropertyValue("TransactionName", value);
            }
        }

        [Category("Security")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Description("User Activity")]
        public string ActivityName { get { return GetPropertyValue<string>("ActivityName"); } set { SetPropertyValue("ActivityName", value); } }

        /// <summary>
        /// Restricted to the six listed values and starts as "None".
        /// </summary>
        [Category("Security")]
        [DefaultValue("None")]
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        public string StandardActivityType { get { return GetPropertyValue<string>("StandardActivityType"); } set { SetPropertyValue("StandardActivityType", value); } }

        /// <summary>
        /// Visibility and validity both depend on the action's Type; only Image objects can be
        /// referenced.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Type")]
        public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { SetPropertyValue("Image", value); } }

        /// <summary>
        /// Visibility and validity depend on Type, Condition and DisableType together.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        public KBObjectReference DisableImage { get { return GetPropertyValue<KBObjectReference>("DisableImage"); } set { SetPropertyValue("DisableImage", value); } }

        [Category("Confirm")]
        [NodePropertyDefinition()]
        public ConfirmTypeEnum Confirm
        {
            get
            {
                return GetPropertyValue<ConfirmTypeEnum>("Confirm");
            }
            set
            {
                SetPropertyValue("Confirm", value);
            }
        }

        /// <summary>
        /// Shown depending on Confirm. The default is the ConfirmMessage from the part's
        /// WebPanelDesignerSettings rather than a fixed string.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Confirm")]
        [NodePropertyDefinition()]
        [Description("Confirm Message Expression")]
        public string ConfirmMessage
        {
            get
            {
                return GetPropertyValue<string>("ConfirmMessage");
            }
            set
            {
                SetPropertyValue("ConfirmMessage", value);
            }
        }

        /// <summary>
        /// The stored value can differ from the one in force; EffectiveRowSelection applies the
        /// grid or freestyle check.
        /// </summary>
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public RowSelectionEnum RowSelection
        {
            get
            {
                return GetPropertyValue<RowSelectionEnum>("RowSelection");
            }
            set
            {
                SetPropertyValue("RowSelection", value);
            }
        }

        /// <summary>
        /// Returns the stored RowSelection only when IsStandaloneActionRelatedToGridOrFreestyle is
        /// true. Otherwise it returns None, whatever value is stored.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
        }

        /// <summary>
        /// Limited to OnlyVisibleRows or AllSelectedRows. The default comes from the designer
        /// settings, and the property is visible depending on RowSelection.
        /// </summary>
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string RowSelectionScope
        {
            get
            {
                return GetPropertyValue<string>("RowSelectionScope");
            }
            set
            {
                SetPropertyValue("RowSelectionScope", value);
            }
        }

        /// <summary>
        /// The default message comes from the designer settings; visibility depends on the parent
        /// change and on RowSelection.
        /// </summary>
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [NodePropertyDefinition()]
        public string ErrorNoSelectLineMessage { get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); } set { SetPropertyValue("ErrorNoSelectLineMessage", value); } }


        /// <summary>
        /// Follows the same rule as ErrorNoSelectLineMessage: the default comes from settings, and
        /// visibility is tied to RowSelection.
        /// </summary>
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [NodePropertyDefinition()]
        public string ErrorSelectMoreThanOneLineMessage { get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); } set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); } }

        /// <summary>
        /// Defaults to None for Enter events; otherwise it takes the owning KB object's activity
        /// log value.
        /// </summary>
        [Category("SELDAZO Activity Log")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Activity log")]
        public ActivityLogValue ActivityLogValue
        {
            get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        /// <summary>
        /// Visible depending on ActivityLogValue. The default depends on whether the node sits
        /// inside a grid.
        /// </summary>
        [Category("SELDAZO Activity Log")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Activity log default items")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        /// <summary>
        /// Has no default-value resolver, so GetDefaultValue has no case for it.
        /// </summary>
        [Category("SELDAZO Activity Log")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Description("Activity log items")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        /// <summary>
        /// Returns true with a value for each listed property name. Any other name throws, so a new
        /// property given a default-value resolver needs a matching case here. The InternalName and
        /// Type cases read the passed bag. The settings, parent and grid cases read this node and
        /// its part.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "TransactionName":
                    // Reads EntityName from the bag, so the default follows whatever EntityName
                    // the bag holds at resolve time.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "Caption":
                    // The pattern matches only a lowercase letter followed by a capital, so
                    // "HTMLExport" stays unchanged and digits never split.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "Tooltip":
                    // Type is read from the bag rather than from this node, so the check uses the
                    // same values being resolved.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;
                case "AlternateText":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;

                case "ConfirmMessage":
                    // Each settings-based case fetches the settings afresh through the cast part,
                    // so the default reflects the current designer settings.
                    WebPanelDesignerSettings confirmSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = confirmSettings.ConfirmMessage;
                    return true;
                case "RowSelectionScope":
                    // The settings value must be OnlyVisibleRows or AllSelectedRows to fit the
                    // property's value list.
                    WebPanelDesignerSettings rowSelectionScopeSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = rowSelectionScopeSettings.RowSelectionScope;
                    return true;

                case "ErrorNoSelectLineMessage":
                    WebPanelDesignerSettings errorNoSelectLineMessageSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = errorNoSelectLineMessageSettings.ErrorNoSelectLineMessage;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    WebPanelDesignerSettings errorSelectMoreThanOneLineMessageSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = errorSelectMoreThanOneLineMessageSettings.ErrorSelectMoreThanOneLineMessage;
                    return true;

                case "DisableType":
                    // A button placed in grid columns is disabled by default; anywhere else it is
                    // hidden.
                    value = (this.Parent is GridColumnsNode) ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
                    return true;

                case "ActivityLogValue":
                    // EventType comes from this node, not from the bag; any non-Enter event defers
                    // to the KB object.
                    value = EventType == EventTypeEnum.Enter ? ActivityLogValue.None : this.Part.KBObject.GetActivityLogValue();
                    return true;
                case "ActivityLogDefaultItems":
                    // A null from GetContainerGrid means the node is outside any grid, giving
                    // FullChanges; inside a grid, form changes are excluded.
                    value = GetContainerGrid(this) == null ? ActivityLogDefaultItems.FullChanges : ActivityLogDefaultItems.ExcludeFormChanges;
                    return true;

                default:
                    // The exception carries the unknown property name and this node's
                    // InternalName.
                    throw new WebPanelDesignerException(MessageFactory.GetPropertyDefaultValueIsNotDefinedException(propertyName, this.InternalName));
            }
        }


        #endregion

    }
}
