/*
 * Supplies default values, visibility rules and validation rules for the properties of a
 * standalone action node in a web panel designer, and uses attributes to declare the events,
 * subroutines, variables and control generated for it. GetDefaultValue, IsVisibleProperty and
 * IsValid each switch on the property name, and each throws WebPanelDesignerException for a name
 * it does not handle. Many answers depend on where the node sits, such as its parent or
 * grandparent node, or on the part's WebPanelDesignerSettings. The visibility and validity of
 * DisableImage use the same Image, Disable and non-empty-condition test, so the image is required
 * exactly when it is shown.
 */
using System;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using LanviRa.Utils;
    using System;
    using System.Collections.Generic;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Properties;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Common.Extensions;
    using Jalnora.Common.Helpers.Structures;
    using Jalnora.Common.Properties;
    using Jalnora.Common.Properties.Helpers;
    using Jalnora.Genexus.Common.Entities;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Parts.WebForm;
    using Jalnora.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Services.Properties.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.WebForm;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using SELDAZO.Packages.Configuration;

    /// <summary>
    /// Each template contains an {InternalName} placeholder, so every generated member name is tied
    /// to the node's InternalName property.
    /// </summary>
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]

    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]

    [ControlDef("ActionControl", ControlType_Enum.NoFixed, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Every handled name sets value and returns true, so this method never returns false.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // The pattern matches a lowercase letter followed by an uppercase one, and the
                    // replacement puts a space between them. Read as a regular-expression
                    // substitution, "NewOrder" becomes "New Order".
                    value = StructureAttributeHelper.InsertChar(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "AlternateText":
                    // Starts as empty and gets the spaced-out internal name only for image
                    // actions, because only those show alternate text.
                    value = string.Empty;

                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = StructureAttributeHelper.InsertChar(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }

                    return true;
                case "TransactionName":
                    // Defaults to the EntityName property, so the action targets the node's own
                    // entity unless this is overridden.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "DisableType":
                    {
                        // Hide is the default, but an action inside grid columns is disabled
                        // instead.
                        value = DisableTypeEnum.Hide;

                        if (this.Node.Parent is GridColumnsNode)
                        {
                            value = DisableTypeEnum.Disable;
                        }

                        return true;
                    }
                case "Tooltip":
                    value = string.Empty;

                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = StructureAttributeHelper.InsertChar(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }

                    return true;
                case "ConfirmMessage":
                    {
                        // The confirm message, row selection scope and both row-selection error
                        // messages come from the part's designer settings, so changing those
                        // settings changes every action that keeps its default.
                        WebPanelDesignerSettings st = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();
                        value = st.ActionConfirmMessage;
                        return true;
                    }
                case "RowSelectionScope":
                    {
                        WebPanelDesignerSettings st = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();
                        value = st.ActionRowSelectionScope;
                        return true;
                    }
                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        WebPanelDesignerSettings st = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();
                        value = st.ActionErrorSelectMoreThanOneLineMessage;
                        return true;
                    }
                case "ErrorNoSelectLineMessage":
                    {
                        WebPanelDesignerSettings st = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();

                        value = st.ActionErrorNoSelectLineMessage;
                        return true;
                    }
                case "ActivityLogDefaultItems":
                    // When the action has no containing grid, only parameters are logged by
                    // default.
                    value = ActivityLogDefaultItems.All;

                    if (this.GetContainerGrid() == null)
                    {
                        value = ActivityLogDefaultItems.Parameters;
                    }

                    return true;
                case "ActivityLogValue":
                    // An Enter event always logs all values. Any other event type takes the
                    // display-mode default from the object that owns the part.
                    value = EventType == EventTypeEnum.Enter ? ActivityLog.Values.All : ActivityLog.Values.DisplayModePropertyDefaultValue.GetValue(((IGxDocument)this.GetPart()).Object);
                    return true;
                default:
                    break;
            }

            // Reached only for property names that no case above handles.
            throw new WebPanelDesignerException(string.Format(Messages.ErrorGetDefaultValue, propertyName, this.Name));
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The actions container is either the direct parent or the grandparent. This is null
            // when neither is an ActionsNode, and the Image and Tooltip cases check for that.
            ActionsNode columns = this.Node.Parent is ActionsNode ? (ActionsNode)this.Node.Parent : this.Node.Parent.Parent as ActionsNode;
            switch (propertyName)
            {
                case "Caption":
                    // Caption and AlternateText are mutually exclusive: a text action shows a
                    // caption and an image action shows alternate text.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Scope only matters for multiple selection, and only when the required
                    // relation node is a data-provider web form.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Multiple && WebFormUtil.IsDataProviderType(this.GetPart().RelationRequiredNode() as WebFormNode);

                case "ErrorSelectMoreThanOneLineMessage":
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorNoSelectLineMessage":
                    // Shown for both Single and Multiple selection, because either mode can be run
                    // with no line selected.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.None && this.IsStandaloneActionRelatedToGridOrFreestyle;

                case "Image":
                    // A container with ShowImage set shows the image for every action in it.
                    // Otherwise only image actions show it.
                    if (columns != null && columns.ShowImage)
                    {
                        return true;
                    }

                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

                case "DisableImage":
                    // Visible only for an image action that is disabled and not hidden, and whose
                    // condition still has text after NormalizeRule. An empty normalized rule
                    // counts as no condition.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<ConditionType>("Condition") != null
                        && !string.IsNullOrEmpty(EvaluationExpression.NormalizeRule(propertyBag.GetPropertyValue<ConditionType>("Condition")));

                case "DisableType":
                    // Hidden under ColumnsNode and ComboNode parents and whenever no condition is
                    // set, because disabling has no trigger without a condition.
                    return !(this.Node.Parent is ColumnsNode) && !(this.Node.Parent is ComboNode) && propertyBag.GetPropertyValue<ConditionType>("Condition") != null;

                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;

                case "Tooltip":
                    // Same container override as Image. Without it, the tooltip is hidden only
                    // inside a combo.
                    if (columns != null && columns.ShowTooltip)
                    {
                        return true;
                    }

                    return !(this.Node.Parent is ComboNode);

                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Both activity-log item properties are shown only when the current
                    // ActivityLogValue holds something to log.
                    return ActivityLog.HasValue(this.ActivityLogValue);

                case "ActivityLogValue":
                    // Enter events never show this property, which matches their fixed default of
                    // logging all values.
                    return this.EventType != EventTypeEnum.Enter && ActivityLog.IsEnabled(ActivityLog.GetSettings(propertyBag));
                default:
                    break;
            }

            throw new WebPanelDesignerException(string.Format(Messages.ErrorIsVisible, propertyName, this.Name));

        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "DisableType":
                    // Image actions and any disable type other than Disable pass straight away.
                    // The check below applies only to a text action set to Disable.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
                    {
                        return true;
                    }

                    if ((DisableTypeEnum)value != DisableTypeEnum.Disable)
                    {
                        return true;
                    }

                    // A text action set to Disable is rejected when a condition is present.
                    if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
                    {
                        return false;
                    }

                    return string.IsNullOrEmpty(EvaluationExpression.NormalizeRule(propertyBag.GetPropertyValue<ConditionType>("Condition")));

                case "Image":
                    // An image action must have an image. Other action types accept any value,
                    // including null.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || value != null;

                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<ConditionType>("Condition") != null
                        && !string.IsNullOrEmpty(EvaluationExpression.NormalizeRule(propertyBag.GetPropertyValue<ConditionType>("Condition"))))
                    {
                        // Uses the same test as IsVisibleProperty for DisableImage, so the
                        // disabled image is required exactly when it is shown.
                        return value != null;
                    }

                    return true;

                default:
                    break;
            }

            // Unlike the other two methods, this message is formatted with the property name only.
            throw new WebPanelDesignerException(string.Format(Messages.ErrorIsValid, propertyName));
        }

        /// <summary>
        /// Returns false here. A derived class can override it to mark itself as a combo action.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Delegates to GetVariablesByIndex with index 0 and returns the same set of variables
            // that call produces.
            return this.GetVariablesByIndex(variablesPart, 0);
        }
    }
}
