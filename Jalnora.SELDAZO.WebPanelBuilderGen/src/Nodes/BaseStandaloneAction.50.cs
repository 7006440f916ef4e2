/*
 * Defines the shared base for standalone action nodes in the web panel designer. The class
 * attributes declare the variables, control and GeneXus methods generated for each action, with
 * names built from the action's InternalName. Each designer property is read from and written to
 * the node's property bag through GetPropertyValue and SetPropertyValue, except ActivityLogClass,
 * which goes through its own property definition object. GetDefaultValue supplies defaults for the
 * properties named in its switch. It builds them from InternalName, Type, EntityName, the
 * containing grid, the node's EventType, form-level properties or the web panel designer settings,
 * and it throws for any other name.
 */
using Artech.Architecture.Common.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text.RegularExpressions;
using Properties = Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Code;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.Common.Cache;
using Jalnora.SELDAZO.WebPanelBuilderGen.Manager;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The {InternalName} placeholder in these Name templates takes the action's InternalName, so
    /// an action named Delete yields the variable Delete_Action, the click event
    /// &amp;Delete_Action.Click, the event 'E_Delete', the private subroutine 'U_Delete' and the
    /// subroutine 'E_SetRowPosition(Delete)'. The Activity variable sets no Name or visibility of
    /// its own.
    /// </summary>
    [VariableDef(InternalName = "Activity")]
    [VariableDef(InternalName = "Action", Visibility = VariableVisibilityType.Public, Name = "{InternalName}_Action", WriteToOutput = true)]
    [ControlDef(InternalName = "ActionControl", WriteToOutput = true, Visibility = ControlVisibilityType.Public, Type = ControlType.None, Name = "{InternalName}")]
    [MethodDef(InternalName = "UserSub", MethodType = MethodType.Subroutine, MethodVisibility = MethodVisibilityType.Private, Name = "'U_{InternalName}'")]
    [MethodDef(InternalName = "ClickEvent", MethodVisibility = MethodVisibilityType.Public, Name = "&{InternalName}_Action.Click", WriteToOutput = true)]
    [MethodDef(InternalName = "Event", MethodVisibility = MethodVisibilityType.Public, Name = "'E_{InternalName}'", WriteToOutput = true)]
    [MethodDef(InternalName = "SetRowPosition", MethodType = MethodType.Subroutine, MethodVisibility = MethodVisibilityType.Public, Name = "'E_SetRowPosition({InternalName})'", WriteToOutput = true)]
    public abstract class BaseStandaloneAction : NoSkipAction
    {
        /// <summary>
        /// Only forwards the parent node and form designer part to NoSkipAction; all state lives in
        /// the inherited property bag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
        {
        }

        #region Properties

        /// <summary>
        /// With no value set, the default comes from the Caption case of GetDefaultValue, which
        /// splits InternalName at lowercase-to-uppercase boundaries.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type"), BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<EventTypeEnum>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string Tooltip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        public string AlternateText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }
        
        /// <summary>
        /// The default is null, so an action has no condition until one is assigned, and the
        /// DisableType and DisableImage resolvers that depend on Condition see that null.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(null)]
        public ConditionType Condition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ConditionType>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }       

        /// <summary>
        /// The default is Disable when the action sits in a GridColumnsNode and Hide otherwise; see
        /// the DisableType case of GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeValidResolver("Type:Condition"), BaseDesignerNodeVisibleResolver("OnParentChange:Condition"), BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        public DisableTypeEnum DisableType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<DisableTypeEnum>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The Security category groups EntityName, TransactionName, StandardActivityType and
        /// ActivityName; TransactionName falls back to EntityName when it has no value of its own.
        /// </summary>
        [Category("Security"), NodePropertyDefinition, DefaultValue("")]
        public string EntityName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [Category("Security"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("EntityName")]
        public string TransactionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The designer offers only the six listed values, and the default is None.
        /// </summary>
        [Category("Security"), NodePropertyDefinition(Values="{List;Display;Insert;Update;Delete;None}"), DefaultValue("None")]
        public string StandardActivityType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [Category("Security"), NodePropertyDefinition, DefaultValue(""), Description("User Activity")]
        public string ActivityName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// KBObjectReferenceSettings limits the selectable reference to Image objects; visibility
        /// and validity both depend on the action's Type.
        /// </summary>
        [NodePropertyDefinition
        , BaseDesignerNodeVisibleResolver("Type")
        , BaseDesignerNodeValidResolver("Type")
        , KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// This image is tied to the disabled state, so its visibility and validity are resolved
        /// from Type, Condition and DisableType together.
        /// </summary>
        [NodePropertyDefinition
        , BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")
        , BaseDesignerNodeValidResolver("Type:Condition:DisableType")
        , KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DisableImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [Category("Confirm"), NodePropertyDefinition]
        public ConfirmTypeEnum Confirm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ConfirmTypeEnum>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [Category("Confirm"), NodePropertyDefinition, Description("Confirm Message Expression")]
        [BaseDesignerNodeVisibleResolverAttribute("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string ConfirmMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition
        , BaseDesignerNodeVisibleResolver("OnParentChange")
        , Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<RowSelectionEnum>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Returns the stored RowSelection only when the action is related to a grid or freestyle.
        /// For any other action it returns None, even if RowSelection holds a different value, so
        /// callers should use this rather than the raw property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RowSelectionEnum EffectiveRowSelection()
        {
            return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
        }

        /// <summary>
        /// The designer offers only OnlyVisibleRows and AllSelectedRows; the default comes from
        /// RowSelectionScopeOption in the designer settings.
        /// </summary>
        [Category("MultiRow"), NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}"),
            BaseDesignerNodeVisibleResolver("RowSelection"), BaseDesignerNodeDefaultValueResolver("")]
        public string RowSelectionScope
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Both selection error messages default to the text configured in
        /// WebPanelDesignerSettings, and they are visible depending on OnParentChange and
        /// RowSelection.
        /// </summary>
        [Category("MultiRow"), NodePropertyDefinition
        , BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection"), BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorNoSelectLineMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [Category("MultiRow")
        , NodePropertyDefinition
        , BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")
        , BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The default is Unchanged for Enter events and otherwise the form-level activity log
        /// value; see the ActivityLogValue case of GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition, Category("K2B Activity Log"), Description("Activity log")]
        public ActivityLogValue ActivityLogValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActivityLogValue>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only depending on ActivityLogValue. The default is LineInformation inside any
        /// container grid and RecordInformation otherwise.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition, Category("K2B Activity Log"), Description("Activity log default items")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActivityLogDefaultItems>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [NodePropertyDefinition, Category("K2B Activity Log"), Description("Activity log items")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActivityLogItemsCollection>(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Unlike the other properties, get and set delegate to
        /// ActionActivityLogClassProperty.Property instead of the generic property bag helpers, so
        /// the storage and any conversion are decided by that definition.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
        public string ActivityLogClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ActionActivityLogClassProperty.Property).GetValue(this);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ActionActivityLogClassProperty.Property.SetValue(this, value);
            }
        }

        #endregion Properties

        /// <summary>
        /// Every handled name assigns value and returns true; in this code the method never returns
        /// false. Derived classes can override it, and a name handled neither by an override nor by
        /// this switch reaches the exception at the end. The Type, InternalName and EntityName
        /// inputs are read from the supplied bag, while DisableType, ActivityLogValue and
        /// ActivityLogDefaultItems read this node's own state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // Inserts a space between a lowercase letter and the uppercase letter
                        // after it, so DeleteRecord becomes "Delete Record". Runs of capitals or
                        // digits are not split: "PDFExport" stays as it is, because no lowercase
                        // letter comes before an uppercase one.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }

                    // Actions whose Type is not Image get an empty tooltip rather than one derived
                    // from InternalName.
                    value = String.Empty;
                    return true;
                case "Caption":
                    // Unlike Tooltip and AlternateText, the caption default is derived from
                    // InternalName for every action type.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "DisableType":
                    // Only a GridColumnsNode container gives Disable. A null result or any other
                    // container type gives Hide.
                    if (GetContainerGrid(this) is GridColumnsNode)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;
                    return true;
                case "TransactionName":
                    // The value is copied from EntityName when the default is computed; nothing
                    // here links later edits of EntityName to TransactionName.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "AlternateText":
                    // Follows the same rule as Tooltip: the spaced InternalName for Image actions,
                    // and an empty string otherwise.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }

                    value = String.Empty;
                    return true;
                case "ErrorNoSelectLineMessage":
                    {
                        // The settings are fetched from the form designer part on each call rather
                        // than cached, so a default reflects the settings current at that moment.
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorNoSelectLineMessage;
                        return true;
                    }
                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorSelectMoreThanOneLineMessage;
                        return true;
                    }
                case "ActivityLogValue":
                    // EventType is read from this node, not from the supplied property bag. Enter
                    // events default to Unchanged, and any other event type takes the value of
                    // ActionActivityLogValueProperty held in the form designer part's properties,
                    // cast to ActivityLogValue.
                    value = (this.EventType == EventTypeEnum.Enter) ? ActivityLogValue.Unchanged : (ActivityLogValue)ActionActivityLogValueProperty.Property.GetValue(this.FormDesignerPart.Properties);
                    return true;
                case "ConfirmMessage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ConfirmMessage;
                        return true;
                    }
                case "ActivityLogDefaultItems":
                    // Any non-null container counts here, whereas the DisableType case checks for
                    // a GridColumnsNode specifically, so an action in some other kind of container
                    // gets LineInformation together with Hide.
                    if ((GetContainerGrid(this)) != null)
                    {
                        value = ActivityLogDefaultItems.LineInformation;
                    }
                    else
                    {
                        value = ActivityLogDefaultItems.RecordInformation;
                    }
                    return true;
                case "RowSelectionScope":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        // The default scope is taken from the designer-wide
                        // RowSelectionScopeOption setting.
                        value = settings.RowSelectionScopeOption;
                        return true;
                    }
                default:
                    // The message names the unhandled property and the node's assembly-qualified
                    // type, so a new property given a default-value resolver needs a matching case
                    // here or in an override.
                    throw new WebPanelDesignerException(HelperStrings.Format(WebPanelStrings.PropertyNotHandled, propertyName, GetType().AssemblyQualifiedName));
            }
        }
    }
}
