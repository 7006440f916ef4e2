/*
 * Supplies the defaults, visibility rules and validity checks that a web panel designer uses for
 * the properties of a standalone action node, along with the variable and click-event code that
 * the node contributes to the generated panel. Each of the three property methods switches on the
 * property name and throws WebPanelDesignerException for any name it does not handle. Many answers
 * depend on the action's "Type" (image or text), on its event type, and on what kind of FormNode
 * holds it, such as an actions node, grid columns, an action group or layout content. GetVariables
 * can add a BIT variable named from Action.Current, and GenerateClickEventCode yields code only
 * for some layout-content actions, returning null in every other case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Parts.Structure;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using SELDAZO.Packages.Editors.UI;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Framework.Commands;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editors;
using Jalnora.Common;
using System.Drawing;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.SubTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action",true)]

    [ControlDef("ActionControl", ControlType_Enum.OutOfThemeControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]

    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
   
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]

    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns false at this level; because the property is virtual, a derived action type can
        /// override it to report itself as a combo action.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Every handled case returns true with a value, and unknown names throw, so a false result
        /// never comes from this implementation.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            
             switch (propertyName)
             {
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // The regex puts a space between a lowercase letter and the uppercase
                        // letter after it, so "SaveRecord" becomes "Save Record", while "HTMLView"
                        // has no such pair and stays unchanged.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }

                    // Non-image actions get an empty tooltip rather than the spaced name.
                    value = string.Empty;
                    return true;

                case "AlternateText":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }

                    value = string.Empty;
                    return true;

                case "DisableType":
                    // The Text check comes first, so a text action inside grid columns still
                    // hides; only non-text actions in a GridColumnsNode default to Disable.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                    {
                        value = DisableTypeEnum.Hide;
                        return true;
                    }
                    if (this.FormNode is GridColumnsNode)
                    {
                        value = DisableTypeEnum.Disable;
                        return true;
                    }
                    value = DisableTypeEnum.Hide;
                    return true;

                case "Caption":
                    // Unlike Tooltip and AlternateText, a missing InternalName is turned into an
                    // empty string first, which gives an empty caption.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty, "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "ActivityLogDefaultItems":
                    // Outside a container grid the log defaults to transaction items; inside a
                    // grid it defaults to the current row.
                    if (this.GetContainerGrid() == null)
                    {
                        value = ActivityLogDefaultItems.Trn;
                        return true;
                    }
                    value = ActivityLogDefaultItems.Current;
                    return true;

                case "ErrorNoSelectLineMessage":
                    // The two message defaults and the selection scope are read from the designer
                    // settings; the settings local is declared here and reassigned in the later
                    // cases because all switch sections share one scope.
                    WebPanelDesignerSettings settings = this.SettingsProperties;
                    value = settings.ErrorNoSelectLineMessage;
                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    settings = this.SettingsProperties;
                    value = settings.ErrorSelectMoreThanOneLineMessage;
                    return true;

                case "ActivityLogValue":
                    // Enter events get the enum's default value; other events take the value
                    // stored in the container grid's default properties.
                    value = this.EventType == EventTypeEnum.Enter ? default(ActivityLogValue) : (new Property<ActivityLogValue>()).GetValue(this.GetContainerGridDefaultProperties());
                    return true;

                case "RowSelectionScope":
                    settings = this.SettingsProperties;
                    value = settings.RowSelection;
                    return true;
            }
            // Reached only for property names that no case above handles.
            throw new WebPanelDesignerException(MessageResources.VariableIsntDefinedMessage, propertyName, this);
        }



        /// <summary>
        /// Yields one BIT variable unless the node sits in an ActionsNode, is tied to a grid or
        /// freestyle, and has no variable named Action.Current.Name in the part yet; in that one
        /// combination it yields nothing.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!(this.FormNode is ActionsNode) || !this.IsStandaloneActionRelatedToGridOrFreestyle || this.ExistsVariable(Action.Current.Name, varPart.Part))           
            {
                yield return new FormVariable(Variable.GetDataType(DataTypeName.BIT), Action.Current.Value, null, null, 0, 0);
            }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Taken from the node itself or from its parent, and left null when neither is an
            // ActionsNode, so the cases below check it for null before use.
            ActionsNode actionsNode;

            if (this.FormNode is ActionsNode)
                actionsNode = this.FormNode as ActionsNode;
            else
                actionsNode = this.FormNode.Parent as ActionsNode;

            switch (propertyName)
            {
                case "Tooltip":
                    if (actionsNode != null && actionsNode.IsTitleActions())
                        return true;
                    // Title actions always show a tooltip; elsewhere the tooltip is hidden only
                    // when the node is in an action group.
                    return !(this.FormNode is ActionGroupNode);

                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;

                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

                case "Image":
                    if (actionsNode != null && actionsNode.IsGridRowActions())
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

                case "DisableType":
                    // DisableType matters only when a condition exists; with one it is hidden in
                    // columns or action groups, shown in actions nodes, and otherwise shown for
                    // every type except Text.
                    if (string.IsNullOrEmpty(this.GetConditionText(propertyBag)))
                        return false;
                    if (this.FormNode is ColumnsNode || this.FormNode is ActionGroupNode)
                        return false;
                    if (this.FormNode is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;

                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // DisableImage appears only when all three hold: an image action, set to
                        // Disable, with a non-empty condition.
                        if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable)
                            return !this.GetConditionText(propertyBag).IsNullOrEmpty();
                    }
                    return false;

                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorNoSelectLineMessage":
                    // A RowSelection equal to the enum's default value hides the message; any
                    // other selection shows it only for grid- or freestyle-related actions.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == default(RowSelectionEnum))
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorSelectMoreThanOneLineMessage":
                    // The "more than one line" message applies only to single selection.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;

                case "RowSelectionScope":
                    // The scope applies only to multiple selection and also needs the root web
                    // form to support a scope.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                        return false;
                    return (this.Part.RootNode as WebFormNode).HasRowSelectionScope;

                case "ActivityLogValue":
                    // Activity logging is hidden for Enter events, which matches the default of
                    // GetDefaultValue.
                    return (this.EventType == EventTypeEnum.Enter ? false : true);
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Decided by the node's current ActivityLogValue, not by a value read from
                    // propertyBag.
                    return this.ActivityLogValue.IsComposedByItems();
            }
            throw new WebPanelDesignerException(MessageResources.VariableIsntDefinedMessage, propertyName, this);
        }

        /// <summary>
        /// Validates the specified property value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the value is valid for the property; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // The checks mirror the visibility rules, so a value is required only when its
            // property would be shown and needed.
            switch (propertyName)
            {
                case "Image":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // An image action must have an image; for other types any value, null
                        // included, is accepted.
                        return value != null;
                    }
                    return true;

                case "DisableType":
                    return true;

                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
                        propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && !this.GetConditionText(propertyBag).IsNullOrEmpty())
                    {
                        // DisableImage is required under the same three conditions that make it
                        // visible.
                        return value != null;
                    }
                    return true;
            }
            throw new WebPanelDesignerException(MessageResources.VariableIsntDefinedMessage, propertyName);
        }

        /// <summary>
        /// Linked by name to the "ClickEvent" method definition declared on the class, which
        /// targets the action variable's Click event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {            
            // Enter events produce no click code and fall through to null.
            if (this.EventType != BaseStandaloneAction.EventTypeEnum.Enter)
            {
                // Action groups and container-grid actions get no click event of their own here.
                if (this.FormNode is ActionGroupNode)
                    return null;
                ActionsNode actionsNode = this.FormNode as ActionsNode;
                if (actionsNode != null && actionsNode.IsContainerGridActions())
                    return null;
                // Only image or text actions placed in layout content produce code, built by
                // GenerateMainMethodContentForAction.
                if (this.FormNode is LayoutContentNode && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
                    return this.GenerateMainMethodContentForAction();
            }
            return null;
        }
    }
}
