/*
 * Describes a standalone action node for a web panel designer. The class attributes declare the
 * button control, subroutines, events and variables tied to the node's InternalName. Three methods
 * answer the designer's questions about each property: GetDefaultValue supplies a default,
 * IsVisibleProperty decides whether the property is shown, and IsValid checks the entered value.
 * Their answers depend on sibling values in the same property bag (Type, RowSelection,
 * DisableType, Confirm) and on the parent node, so changing one property can change how the others
 * behave. Each of the three methods throws WebPanelDesignerException for a property name it does
 * not handle.
 */
using Artech.Architecture.UI.Framework.ContextMenu;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers.VariableTypes;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Procedural;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Adapters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Infos;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Parsers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Filter;
using LanviRa.Utils.UI.Macros;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The values in these attributes are templates built on {InternalName}. Entries with Optional
    // = true are private controls, events, subs and variables. The UserSub and ConfirmNo subs are
    // declared public and have no Optional flag.
    [ControlDef(name: "ActionControl",
           controlType: ControlType_Enum.Button,
           visibility: ControlVisibilityType_Enum.Private,
           MemberName = "{InternalName}",
           Optional = true)]
    [MethodDef(name: "SetRowPosition",
                    methodType: MethodType_Enum.Sub,
                    visibility: MethodVisibilityType_Enum.Private,
                    Value = "'E_SetRowPosition({InternalName})'",
                    Optional = true)]
    [MethodDef(name: "ClickEvent",
                    methodType: MethodType_Enum.Event,
                    visibility: MethodVisibilityType_Enum.Private,
                    Value = "&{InternalName}_Action.Click",
                    Optional = true)]
    [VariableDef("Activity")]
    [MethodDef(name: "UserSub",
                    methodType: MethodType_Enum.Sub,
                    visibility: MethodVisibilityType_Enum.Public,
                    Value = "'U_{InternalName}'")]
    [MethodDef(name: "ConfirmNo",
                    methodType: MethodType_Enum.Sub,
                    visibility: MethodVisibilityType_Enum.Public,
                    Value = "'U_ConfirmNo({InternalName})'")]
    [MethodDef(name: "Event",
                   methodType: MethodType_Enum.Event,
                   visibility: MethodVisibilityType_Enum.Private,
                   Value = "'E_{InternalName}'",
                   Optional = true)]
    [VariableDef("Action",
                 visibility: VariableVisibilityType_Enum.Private,
                 variableName: "{InternalName}_Action",
                 Optional = true)]

    public abstract partial class BaseStandaloneAction : NoSkipAction, IVariablesGenerator, IMethodsGenerator, INodeValidProperty
    {
        #region Public Methods

        // Every handled case sets value and returns true. A name that is not handled throws below
        // instead of returning false, so callers never see a false result from this code.
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    switch (properties.GetPropertyValue<ActionTypeEnum>("Type"))
                    {
                        case ActionTypeEnum.Image:
                            // The pattern puts a space wherever a lowercase letter is followed by
                            // an uppercase one. For example, "DeleteSelected" becomes "Delete
                            // Selected". "URLLink" stays unchanged because no lowercase letter
                            // comes before a capital in it.
                            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                            return true;
                        default:
                            value = string.Empty;
                            return true;
                    }

                case "Caption":
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "DisableType":
                    // Text actions default to Hide. Other types default to Disable only when the
                    // parent is a GridColumnsNode, and to Hide everywhere else.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                    {
                        value = DisableTypeEnum.Hide;
                    }
                    else if (this.GetParent() is GridColumnsNode)
                    {
                        value = DisableTypeEnum.Disable;
                    }
                    else
                    {
                        value = DisableTypeEnum.Hide;
                    }
                    return true;
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ConfirmMessage":
                    // This case and the next three take their defaults from the parent's
                    // WebPanelDesignerSettings, so designer-wide settings decide them, not the
                    // action itself.
                    var webNodePropertiesConf = this.GetParent().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webNodePropertiesConf.DefaultConfirmMessage;
                    return true;
                case "ErrorNoSelectLineMessage":
                    var webNodePropertiesNoselect = this.GetParent().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webNodePropertiesNoselect.DefaultErrorSelectMessage;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    var webNodePropertiesMore = this.GetParent().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webNodePropertiesMore.DefaultErrorOnlyOneSelectMessage;
                    return true;
                case "RowSelectionScope":
                    var webNodePropertiesScope = this.GetParent().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webNodePropertiesScope.DefaultRowSelectionScope;
                    return true;
                case "ActivityLogDefaultItems":
                    // The default depends on the action's placement: Activity when no container
                    // grid is found, and Grid when the action sits inside one.
                    value = this.GetContainerGrid() == null ? ActivityLogDefaultItems.Activity : ActivityLogDefaultItems.Grid;
                    return true;
                case "ActivityLogValue":
                    // Enter events are fixed to ParentCode. Any other event takes the value
                    // currently held by the parent node's ActivityLogValue property.
                    value = this.EventType == EventTypeEnum.Enter ? ActivityLogValue.ParentCode : Static.ActivityLogValueProp.GetValue(this.GetParent());
                    return true;
                case "AlternateText":
                    switch (properties.GetPropertyValue<ActionTypeEnum>("Type"))
                    {
                        case ActionTypeEnum.Image:
                            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                            return true;
                        default:
                            value = string.Empty;
                            return true;
                    }
            }

            // Reached only for property names that none of the cases above handle.
            throw new WebPanelDesignerException(string.Format(Messages.ExceptionInvalidPropertyNameInNode, propertyName, this.GetFullyQualifiedName()));
        }

        /*
         * Visible properties are not declared in architecture.
         * Here define visibility by type of Action and context of parent node (GridColumns or not)
         */
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ActionsNode dSPANode = this.GetParent() as ActionsNode;
            if (dSPANode == null)
            {
                dSPANode = this.GetParent().GetParent() as ActionsNode;
            }

            switch (propertyName)
            {
                case "RowSelection":
                    // RowSelection is offered only when the action relates to a grid or freestyle
                    // context.
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "Caption":
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                case "Tooltip":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                    {
                        return false;
                    }

                    return true;
                case "DisableType":
                    // The checks run in order. With no condition text the property is always
                    // hidden, even under an ActionsNode. Under a ColumnsNode or ActionGroupNode it
                    // is hidden. Under an ActionsNode it is shown for every type. In any other
                    // parent it is shown for every type except Text.
                    if (string.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return false;

                    if (this.GetParent() is ColumnsNode || this.GetParent() is ActionGroupNode)
                        return false;

                    if (this.GetParent() is ActionsNode)
                        return true;

                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text);

                case "DisableImage":
                    // DisableImage is shown only when all three hold: the type is Image,
                    // DisableType is Disable, and condition text exists. IsValid uses the same
                    // three conditions to decide when a value is required.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;

                    if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        return false;

                    return !string.IsNullOrEmpty(GetConditionText(propertyBag));
                case "ConfirmMessage":
                    // Only Never hides the message. Any other Confirm value, including one not
                    // listed, falls through to true.
                    switch (propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm"))
                    {
                        case ConfirmTypeEnum.Never:
                            return false;
                        case ConfirmTypeEnum.Always:
                        case ConfirmTypeEnum.Conditional:
                        default:
                            return true;
                    }

                case "GenerateConfirmNoSubroutine":
                    // This case reads the node's own Confirm property, not the value in the passed
                    // property bag.
                    return this.Confirm == ConfirmTypeEnum.Conditional;
                case "ErrorNoSelectLineMessage":
                    // The no-selection message shows for any row selection except None. The
                    // more-than-one message below shows only for Single, since only single
                    // selection can be violated by too many rows.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
                        return false;

                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
                        return false;

                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Scope matters only when several rows can be selected.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple;
                case "Image":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Both activity log item properties appear only inside a container grid. This
                    // matches the default above, which picks Grid items in that case.
                    return this.GetContainerGrid() != null;
                case "ActivityLogValue":
                    // Enter events hide the value because its default is fixed to ParentCode.
                    // Otherwise it is editable only when set to Custom.
                    if (this.EventType == EventTypeEnum.Enter)
                        return false;

                    return this.ActivityLogValue == ActivityLogValue.Custom;
                default:
                    break;
            }

            // The same exception and message as GetDefaultValue, raised for unknown names.
            throw new WebPanelDesignerException(string.Format(Messages.ExceptionInvalidPropertyNameInNode, propertyName, this.GetFullyQualifiedName()));
        }

        // A value is only required (non-null) when the related property is actually in use. In
        // every other handled situation the method returns true whatever the value is.
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    switch (propertyBag.GetPropertyValue<ActionTypeEnum>("Type"))
                    {
                        case ActionTypeEnum.Image:
                            // An Image action must have an image. Text and other types accept
                            // anything, including null.
                            return value != null;
                        default:
                            return true;
                    }

                case "DisableType":
                    // Every DisableType value is accepted.
                    return true;

                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return true;

                    if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        return true;

                    // Returns true early when the type is not Image, DisableType is not Disable,
                    // or the condition is empty. Only when all three checks pass is a null
                    // DisableImage rejected.
                    if (string.IsNullOrEmpty(this.GetConditionText(propertyBag)))
                        return true;

                    return value != null;

                default:
                    break;
            }

            // Uses a different message from the other two methods, reporting that no validator
            // exists for the property.
            throw new WebPanelDesignerException(string.Format(Messages.ExceptionPropertyValidatorNotExistInClass, propertyName));
        }

        #endregion

        #region Public Properties

        // Returns false in this base class. Being virtual, it can be overridden to report a
        // different value.
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Interfaces Members

        // The part is cast directly to ActivityVariablesPart, so passing any other VariablesPart
        // type throws InvalidCastException. The actual variable list comes from
        // GetAllActionsVariables for this node.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return ((ActivityVariablesPart)varPart).GetAllActionsVariables(this);
        }
        #endregion

    }
}
