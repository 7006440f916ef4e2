/*
 * Supplies the design-time behaviour of a standalone action node. The class attributes declare the
 * control, subroutines, events and variables generated for the action, named from its
 * InternalName. GetDefaultValue, IsVisibleProperty and IsValid answer property-bag queries by
 * property name, drawing on the part's WebPanelDesignerSettings, the node's parent chain and
 * sibling property values. GetVariables turns the activity-log settings into form variables. Each
 * of the three property methods throws WebPanelDesignerException for a name it has no case for, so
 * a new property needs a case in every method that is queried for it.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Common.Properties;

using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using static Jalnora.Common.ValidateHelper;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Virtual methods

        /// <summary>
        /// Every handled property returns true with its default in value, so this method never
        /// returns false. A name with no case throws instead.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;
            switch (propertyName)
            {
                case "ErrorNoSelectLineMessage":
                    // The settings are read from the part inside each case that needs them, so
                    // properties derived from the node itself never load them.
                    settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.DisplayErrorIfNoLineSelectedMessage;
                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.DisplayErrorIfMoreThanOneLineSelectedMessage;
                    return true;

                case "ConfirmMessage":
                    settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.WebPanelDefault_ActionConfirmMessage;
                    return true;

                case "ActivityLogValue":
                    // Enter events never log activity. Other event types take the value stored in
                    // the part's designer property bag. The object cast lets both branches of the
                    // conditional share a type.
                    value = this.EventType == EventTypeEnum.Enter ? ActivityLogValue.None : (object)ActivityLogValueProperty.GetValue(WebPanelDesignerPropertyBag.GetPropertyBag(this.Part));
                    return true;

                case "ActivityLogDefaultItems":
                    // Actions inside a grid default to logging the grid's primary keys. Actions
                    // outside a grid default to logging other variables.
                    value = this.GetContainerGrid() != null ? ActivityLogDefaultItems.Primary_Keys : ActivityLogDefaultItems.Other_Variables;
                    return true;

                case "Caption":
                    // A space is inserted wherever a lowercase letter is followed by an uppercase
                    // one. For example, "ConfirmOrder" becomes "Confirm Order", while "PDFExport"
                    // stays unchanged because it has no lowercase-to-uppercase pair.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "Tooltip":
                    // Only image actions get a tooltip derived from the name. Other types default
                    // to an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;

                case "AlternateText":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else 
                        value = string.Empty;
                    return true;

                case "DisableType":
                    // Text actions default to Hide. Other types default to Disable only when the
                    // direct parent is a GridColumnsNode, and otherwise to Hide.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                        value = BaseStandaloneAction.DisableTypeEnum.Hide;
                    else if ((this.GetParent() as GridColumnsNode) != null)
                        value = BaseStandaloneAction.DisableTypeEnum.Disable;
                    else
                        value = BaseStandaloneAction.DisableTypeEnum.Hide;
                    return true;

                case "TransactionName":
                    // The transaction name defaults to the EntityName property of the same bag.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "RowSelectionScope":
                    settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.WebPanelDefault_BaseActionRowSelectionScope;
                    return true;

                default:
                    throw new WebPanelDesignerException(string.Format(ErrorMessages.GenerationItemUnknownPropertyIs, propertyName, this.GetType().Name));
            }
        }

        /// <summary>
        /// The nearest ActionsNode is searched for only as the parent or grandparent. The Image and
        /// Tooltip cases use it, and it stays null when neither ancestor is an ActionsNode.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ActionsNode actions;
            if (this.GetParent() is ActionsNode)
                actions = (ActionsNode)this.GetParent();
            else if (this.GetParent().GetParent() is ActionsNode)
                actions = (ActionsNode)this.GetParent().GetParent();
            else
                actions = null;

            switch (propertyName)
            {
                case "Image":
                    // Image is shown for every action under an ActionsNode that uses images,
                    // whatever the action's own type. Otherwise it is shown only for image
                    // actions.
                    if (actions != null && actions.UseImages)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

                case "AlternateText":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return true;
                    else
                        return false;

                case "Tooltip":
                    // Tooltips are always shown when the owning ActionsNode enables them.
                    // Otherwise they are hidden only for actions inside an action group.
                    if (actions != null && actions.ShowTooltips)
                        return true;
                    return !(this.GetParent() is ActionGroupNode);

                case "DisableType":
                    // The order of checks matters. With no condition text there is nothing to
                    // disable. Columns and action groups hide the option before the ActionsNode
                    // check can show it, and for any other parent it is shown for every type
                    // except Text.
                    if (string.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return false;
                    if (((this.GetParent() as ColumnsNode) != null))
                        return false;
                    if (this.GetParent() is ActionGroupNode)
                        return false;
                    if (this.GetParent() is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;

                case "DisableImage":
                    // These three checks match the DisableImage branch of IsValid, so the image is
                    // only shown where it is also required.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
                        return false;
                    return !GetConditionText(propertyBag).IsNullOrWhitespace();
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
                case "GenerateConfirmNoSubroutine":
                    // This reads the node's own Confirm value rather than the bag passed in,
                    // unlike the ConfirmMessage case above.
                    return this.Confirm == ConfirmTypeEnum.Conditional;
                case "ErrorNoSelectLineMessage":
                    // The message is shown for Single and Multiple selection, and only when the
                    // action is tied to a grid or freestyle.
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.None)
                        return false;
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    // The more-than-one-line message applies only to Single selection.
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Single)
                        return this.IsStandaloneActionRelatedToGridOrFreestyle;
                    return false;
                case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Scope is offered only for Multiple selection, and only when the part's
                    // current pattern, read as a WebFormNode, enables it.
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Multiple)
                        return (this.Part.CurrentPattern as WebFormNode).IsRowSelectionScopeEnabled();
                    return false;
                case "ActivityLogValue":
                    // Enter events are excluded from activity logging, which matches the None
                    // default in GetDefaultValue.
                    if (this.EventType == EventTypeEnum.Enter)
                        return false;
                    return ActivityLogHelper.IsEnabled(ActivityLogHelper.GetSettings(propertyBag));
                case "ActivityLogItems":
                    // Both item properties are visible only when logging is set to Include.
                    if (this.ActivityLogValue == ActivityLogValue.Include)
                        return true;
                    return false;
                case "ActivityLogDefaultItems":
                    if (this.ActivityLogValue == ActivityLogValue.Include)
                        return true;
                    return false;
                default:
                    throw new WebPanelDesignerException(string.Format(ErrorMessages.GenerationItemUnknownPropertyIs, propertyName, this.GetType().Name));
            }
        }

        /// <summary>
        /// A value fails validation only when a required image is null. Every other handled case
        /// passes.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            if (propertyName == "Image")
            {
                // An image is required only for image actions.
                if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    return value != null;
                return true;
            }
            if (propertyName == "DisableImage")
            {
                if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    return true;
                // DisableImage is required only for image actions that use Disable and have
                // non-blank condition text. In every other case it passes whatever its value.
                if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
                    return true;
                if (GetConditionText(propertyBag).IsNullOrWhitespace())
                    return true;
                return value != null;
            }
            // DisableType is accepted for any value.
            if (propertyName == "DisableType")
                return true;
            // Names not listed above throw instead of silently passing.
            throw new WebPanelDesignerException(string.Format(ErrorMessages.GenerationItemNotImplementedPropertyValidation, propertyName));
        }

        #endregion

        #region IMethodsGenerator
        /// <summary>
        /// Defaults to false. Derived actions can override it.
        /// </summary>
        public virtual bool IsComboAction => false;

        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // The list starts empty, so an action with no logging and no default value yields no
            // variables.
            List<FormVariable> variables = new List<FormVariable>();
            if (this.ActivityLogValue == ActivityLogValue.Include)
            {
                // ActivityLogItems holds one variable name per line, and the split drops empty
                // lines. For example, "CustomerId", a blank line and "OrderDate" yield two
                // variables.
                foreach (string var in this.ActivityLogItems.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                    variables.Add(variablesPart.CreateVariable(var));
            }

            // A non-blank DefaultValue creates the Activity variable declared in the class
            // attributes, initialised with that value.
            if (!this.DefaultValue.IsNullOrWhitespace())
            {
                variables.Add(variablesPart.CreateVariable("Activity", this.DefaultValue));
            }

            return variables;
        }
        #endregion

    }
}
