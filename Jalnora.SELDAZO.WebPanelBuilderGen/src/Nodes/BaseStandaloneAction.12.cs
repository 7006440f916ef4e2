/*
 * Supplies designer behaviour for a standalone action node: default values, visibility and
 * validity of its properties, and the code for its click event. GetDefaultValue, IsVisibleProperty
 * and IsValid each switch on a property name and throw WebPanelDesignerException for any name they
 * lack, so a new property needs a case in every one of them that is asked about it. Results depend
 * on the node's Parent type, the bag's "Type" value and designer settings read from the owning
 * FormDesignerPart. The class attributes declare the control, variables and methods whose name
 * templates expand {InternalName}.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Panels;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Variables;
using Jalnora.Common.Framework.Workspace;
using Jalnora.Common.Helpers.Forms;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Actions;
using Jalnora.Core.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using LanviRa.Utils;
using LanviRa.Utils.GX;
using LanviRa.Utils.UI;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Base.BaseList;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.DesignControl, ControlVisibilityType_Enum.Code, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Code, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("SetRowPosition", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Code, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Instruction, MethodVisibilityType_Enum.UserOnly, "'U_ConfirmNo({InternalName})'")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Instruction, MethodVisibilityType_Enum.UserOnly, "'U_{InternalName}'")]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
    {
        #region Button_Methods

        /// <summary>
        /// Every handled name sets value and returns true; an unhandled name throws, so this method
        /// never returns false. Caption, AlternateText and Tooltip all come from InternalName, with
        /// a space inserted wherever a lowercase letter is followed by an uppercase one:
        /// "SaveOrder" becomes "Save Order", while "XMLExport" has no such pair and stays
        /// unchanged.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;
            switch (propertyName)
            {
                case "Caption":
                    // A missing InternalName is coalesced to an empty string, so the Caption
                    // default is then empty.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty, "([a-z])([A-Z])", "$1 $2");
                    break;
                case "DisableType":
                    // Text actions always default to Hide. Other types default to Disable only
                    // when the parent is a GridColumnsNode, and to Hide everywhere else.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                        value = DisableTypeEnum.Hide;
                    else if (Parent is GridColumnsNode)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;
                    break;
                case "ActivityLogValue":
                    // Enter events default to no logging; other actions take the value that
                    // ActionActivityLogHelper reads from the part's properties.
                    value = EventType == EventTypeEnum.Enter ? ActivityLogValue.None : ActionActivityLogHelper.Value.GetValue(Part.Properties);
                    break;
                case "ActivityLogDefaultItems":
                    // An action inside a grid defaults to EnterLogsTransaction; anywhere else it
                    // defaults to BaseExitLogsTransactions.
                    if (this.GetContainerGrid() != null)
                    {
                        value = ActivityLogDefaultItems.EnterLogsTransaction;
                    }
                    else
                    {
                        value = ActivityLogDefaultItems.BaseExitLogsTransactions;
                    }

                    break;
                case "AlternateText":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    break;
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    break;
                case "ErrorNoSelectLineMessage":
                    // Part is cast to FormDesignerPart, so a part of any other type throws
                    // InvalidCastException here and in the two cases below.
                    settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.NoSelectLineMessage;
                    break;
                case "ErrorSelectMoreThanOneLineMessage":
                    settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.SelectMoreThanOneLineMessage;
                    break;
                case nameof(TableListColumnNode.RowSelectionScope):
                    settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RowSelectionScope;
                    break;
                case "TransactionName":
                    // The transaction name defaults to the action's EntityName property.
                    value = properties.GetPropertyValue<string>("EntityName");
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Errors.DefaultValueforPropertyNotSupported, propertyName, this.PrettyPrint()));
            }
            return true;
        }

        /// <summary>
        /// Looks for the nearest ActionsNode, either the parent or the grandparent, because its
        /// ShowImages and ShowTooltips flags widen visibility for Image and Tooltip.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ActionsNode parentNode = null;
            if (Parent is ActionsNode parent)
            {
                parentNode = parent;
            }
            else if (Parent.Parent is ActionsNode grandParent)
            {
                parentNode = grandParent;
            }

            switch (propertyName)
            {
                case "ActivityLogValue":
                    // Enter events never log, so their log value is hidden. Otherwise it is shown
                    // only when the settings in the bag enable activity logging.
                    if (EventType == EventTypeEnum.Enter)
                        return false;
                    return ActionActivityLogHelper.IsActivityLogEnabled(ActionActivityLogHelper.GetSettings(propertyBag));
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    return ActionActivityLogHelper.IsLogged(ActivityLogValue);
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "DisableType":
                    // The order of the checks matters. Without condition text there is nothing to
                    // disable on, and column and group parents hide the property before the
                    // ActionsNode check can show it. Any other parent shows it for every type
                    // except Text.
                    if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
                        return false;
                    if (Parent is ColumnsNode)
                        return false;
                    if (Parent is ActionGroupNode)
                        return false;
                    if (Parent is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
                case "DisableImage":
                    // Uses the same three conditions as the DisableImage case in IsValid, so a
                    // visible disable image is always a required one.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable && !string.IsNullOrEmpty(GetConditionText(propertyBag));
                case "ErrorNoSelectLineMessage":
                    // Visible for Single or Multiple selection. The "more than one line" message
                    // below applies only to Single.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
                case "Image":
                    // A container that shows images exposes the Image property even for Text
                    // actions.
                    if (parentNode != null && parentNode.ShowImages)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case nameof(TableListColumnNode.RowSelectionScope):
                    // The scope only matters for Multiple selection, and only when the root
                    // WebFormNode holds more than one list.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                    {
                        return false;
                    }

                    return (Part.RootNode as WebFormNode).HasMultipleLists;
                case "Tooltip":
                    // A container that shows tooltips always exposes them. Otherwise the tooltip
                    // is hidden only inside an action group.
                    if (parentNode == null || !parentNode.ShowTooltips)
                        return !(Parent is ActionGroupNode);
                    else
                        return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Errors.IsVisibleForPropertyNotSupported, propertyName, this.PrettyPrint()));
            }
        }


        /// <summary>
        /// Validity is checked per property. Image is required only for Image-type actions,
        /// DisableImage is required only under its visibility conditions, and DisableType is always
        /// valid. Any other name throws.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                   return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? value != null : true;
                case nameof(BaseStandaloneAction.DisableImage):
                    if(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>(nameof(BaseStandaloneAction.DisableType)) == DisableTypeEnum.Disable &&
                        !string.IsNullOrEmpty(this.GetConditionText(propertyBag)))
                    {
                        return value != null;
                    }

                    return true;
                case nameof(BaseStandaloneAction.DisableType):
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Errors.IsValidForPropertyNotSupported, propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Defaults to false; subclasses may override it to mark themselves as combo actions.
        /// </summary>
        public virtual bool IsComboAction => false;

        #region Methods_Designer

        #region ClickEvent

        /// <summary>
        /// Produces the body for the "ClickEvent" method declared on the class. It returns null for
        /// Enter events, for actions inside a group or a combo ActionsNode, and for any parent
        /// other than LayoutContentNode. Under a layout, only Image and Text actions get generated
        /// content; any other type also yields null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (EventType == EventTypeEnum.Enter) return null;
            if (Parent is ActionGroupNode) return null;

            var parent = Parent as ActionsNode;
            if (parent != null && parent.IsCombo) return null;

            if (Parent is LayoutContentNode)
            {
                if (ActionType == ActionTypeEnum.Image) return GenerateMainMethodContentForAction();
                else if (ActionType == ActionTypeEnum.Text) return GenerateMainMethodContentForAction();
                else  return null;
            }
            return null;

        }
        #endregion

        #endregion
    }

    public abstract partial class BaseStandaloneAction
    {
        /// <summary>
        /// Because it uses yield break, the method returns an empty sequence rather than null, so
        /// this node contributes no variables of its own.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            yield break;
        }
    }
}
