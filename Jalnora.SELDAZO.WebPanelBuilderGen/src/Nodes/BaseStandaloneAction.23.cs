/*
 * Supplies the designer-side rules for an abstract standalone action node: the default value,
 * visibility and validity of each of its properties. The class attributes also declare the node's
 * variables, control and methods, with ids templated on InternalName. Each rule method tests the
 * property name against a fixed set of names in turn, and the first match decides the result.
 * GetDefaultValue and IsVisibleProperty throw WebPanelDesignerException for any unmatched name,
 * while IsValid accepts unmatched names. Answers draw on the property bag being edited, on the
 * node's own stored properties, on WebPanelDesignerSettings and on the container the action sits
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Every Id template embeds {InternalName}, so each action instance gets its own names; for an
    /// action whose InternalName is Save, the Action variable template reads Save_Action and the
    /// click event template reads &amp;Save_Action.Click.
    /// </summary>
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType = ControlType_Enum.EidOnly, Id = "{InternalName}")]
    [VariableDef("Action", Id = "{InternalName}_Action", VisibilityType = VariableVisibilityType_Enum.Public)]
    [MethodDef("UserSub", Id = "'U_{InternalName}'", Type = MethodType_Enum.Generated, VisibilityType = MethodVisibilityType_Enum.Protected)]
    [MethodDef("ConfirmNo", Id = "'U_ConfirmNo({InternalName})'", Type = MethodType_Enum.Generated, VisibilityType = MethodVisibilityType_Enum.Protected)]
    [MethodDef("ClickEvent", Id = "&{InternalName}_Action.Click", Type = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.Public)]
    [MethodDef("SetRowPosition", Id = "'E_SetRowPosition({InternalName})'", Type = MethodType_Enum.Generated, VisibilityType = MethodVisibilityType_Enum.Public)]
    [MethodDef("Event", Id = "'E_{InternalName}'", Type = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.Public)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region INodeValidProperty
        /// <summary>
        /// Every matched branch assigns value and returns true, so this never returns false; an
        /// unmatched name throws instead of falling back.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            #region Caption
            if (CommonUtil.StringEquals(propertyName, "Caption"))
            {
                // The regex pattern and replacement put a space between a lowercase letter and the
                // uppercase letter after it, so an InternalName of SaveOrder yields the caption
                // "Save Order".
                value = properties.GetPropertyValue<string>("InternalName")
                    .SeparateByCase("([a-z])([A-Z])", "$1 $2");
                return true;
            }
            #endregion

            #region Tooltip
            if (CommonUtil.StringEquals(propertyName, "Tooltip"))
            {
                // Image actions hide their Caption (see IsVisibleProperty), so the readable name
                // derived from InternalName goes into the tooltip instead; other types default to
                // an empty tooltip.
                if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                {
                    value = properties.GetPropertyValue<string>("InternalName")
                        .SeparateByCase("([a-z])([A-Z])", "$1 $2");
                    return true;
                }

                value = String.Empty;
                return true;
            }
            #endregion

            #region AlternateText
            if (CommonUtil.StringEquals(propertyName, "AlternateText"))
            {
                // Same rule as Tooltip: only image actions get a derived alternate text, others
                // get an empty string.
                if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                {
                    value = properties.GetPropertyValue<string>("InternalName")
                        .SeparateByCase("([a-z])([A-Z])", "$1 $2");
                    return true;
                }

                value = String.Empty;
                return true;
            }
            #endregion

            #region ActivityLogValue
            if (CommonUtil.StringEquals(propertyName, "ActivityLogValue"))
            {
                // An Enter event forces BeforeTransaction; otherwise the default comes from the
                // property definition evaluated against the node's stored properties, not the bag
                // passed in.
                value = (this.EventType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.EventTypeEnum.Enter)?ActivityLogValue.BeforeTransaction:
                        IActivityLogMemberExtensions.GetValue(PropertyDefinition_ActivityLogValue, this.Node.Properties);
                return true;
            }
            #endregion

            #region TransactionName
            if (CommonUtil.StringEquals(propertyName, "TransactionName"))
            {
                // Defaults to the EntityName value read from the same bag being edited.
                value = properties.GetPropertyValue<string>("EntityName");
                return true;
            }
            #endregion

            #region ConfirmMessage
            if (CommonUtil.StringEquals(propertyName, "ConfirmMessage"))
            {
                // This and the next three defaults are read from the current
                // WebPanelDesignerSettings rather than from the node.
                var settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.Parameters_Confirm;
                return true;
            }
            #endregion

            #region RowSelectionScope
            if (CommonUtil.StringEquals(propertyName, "RowSelectionScope")) 
            {
                var settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.DefaultActionRowSelectionScope;
                return true;
            }
            #endregion  

            #region ErrorSelectMoreThanOneLineMessage
            if (CommonUtil.StringEquals(propertyName, "ErrorSelectMoreThanOneLineMessage")) 
            {
                var settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.Parameters_ErrorSelectMoreThanOneLine;
                return true;
            }
            #endregion

            #region ErrorNoSelectLineMessage
            if (CommonUtil.StringEquals(propertyName, "ErrorNoSelectLineMessage")) 
            {
                var settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.Parameters_ErrorSelectAtLeastOneLine;
                return true;
            }
            #endregion

            #region ActivityLogDefaultItems
            if (CommonUtil.StringEquals(propertyName, "ActivityLogDefaultItems"))
            {
                // Actions inside a grid log the primary key by default; actions with no container
                // grid log no default items.
                if (GetContainerGrid(this) != null)
                {
                    value = ActivityLogDefaultItems.PrimaryKey;
                }
                else
                {
                    value = ActivityLogDefaultItems.None;
                }
                return true;
            }
            #endregion

            #region DisableType
            if (CommonUtil.StringEquals(propertyName, "DisableType"))
            {
                // The Text check comes first, so a text action placed in grid columns still
                // defaults to Hide; only non-text actions in GridColumnsNode default to Disable.
                if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                {
                    value = DisableTypeEnum.Hide;
                }
                else if (this.GetContainerItem() is GridColumnsNode)
                {
                    value = DisableTypeEnum.Disable;
                }
                else
                {
                    value = DisableTypeEnum.Hide;
                }
                return true;
            }
            #endregion

            // Reached only when no branch above matched; the message carries the property name and
            // the node Type.
            throw new WebPanelDesignerException(String.Format(Messages.IMsgWebPanelDesignerPropertyValidNotDefiend, propertyName, this.Type));            
        }

        /// <summary>
        /// Visibility mixes two sources: some rules read the bag being edited, while others
        /// (ActivityLogDefaultItems, ActivityLogValue, Confirm, EventType) read the node's stored
        /// values, so those only change once the node itself is updated.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            #region ActivityLogItems
            if (CommonUtil.StringEquals(propertyName, "ActivityLogItems") ||
                CommonUtil.StringEquals(propertyName, "ActivityLogDefaultItems"))
            {
                // Reads the node's current values, not the bag being edited, so visibility follows
                // the stored settings. Item choice is only offered when the primary key is logged
                // and logging is not BeforeTransaction; the default items only need the latter.
                var activityLogDefaultItems = ActivityLogDefaultItems;
                return (((CommonUtil.StringEquals(propertyName, "ActivityLogDefaultItems") || activityLogDefaultItems.HasFlag(ActivityLogDefaultItems.PrimaryKey)) &&
                    (ActivityLogValue != ActivityLogValue.BeforeTransaction)));
            }
            #endregion

            #region AlternateText
            if (CommonUtil.StringEquals(propertyName, "AlternateText"))
            {
                return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
            }
            #endregion

            #region Caption
            if (CommonUtil.StringEquals(propertyName, "Caption"))
            {
                return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
            }
            #endregion

            #region Image
            if (CommonUtil.StringEquals(propertyName, "Image"))
            {
                return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
            }
            #endregion

            #region DisableImage
            if (CommonUtil.StringEquals(propertyName, "DisableImage"))
            {
                // A disabled-state image is offered only when all three hold: the action is an
                // image, it disables rather than hides, and a condition text exists; IsValid
                // requires it under the same conditions.
                return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable &&
                       !String.IsNullOrEmpty(GetConditionText(propertyBag));
            }
            #endregion

            #region (GenerateConfirm...)
            if (CommonUtil.StringEquals(propertyName, "GenerateConfirmNoSubroutine"))
            {
                // Uses the node's stored Confirm value, unlike ConfirmMessage below, which reads
                // Confirm from the bag.
                return Confirm == ConfirmTypeEnum.Conditional;
            }

            if (CommonUtil.StringEquals(propertyName, "ConfirmMessage"))
                return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
            #endregion

            #region (GridRowSelection...)
            // Row selection properties appear only for actions tied to a grid or freestyle. Single
            // shows both error messages, Multiple shows the scope and the no-selection message,
            // and None hides all three.
            if (CommonUtil.StringEquals(propertyName, "RowSelection"))
            {
                return IsStandaloneActionRelatedToGridOrFreestyle;
            }
            if (CommonUtil.StringEquals(propertyName, "RowSelectionScope"))
            {
                return IsStandaloneActionRelatedToGridOrFreestyle && (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple);
            }
            if (CommonUtil.StringEquals(propertyName, "ErrorSelectMoreThanOneLineMessage"))
            {
                return IsStandaloneActionRelatedToGridOrFreestyle && (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single);
            }
            if (CommonUtil.StringEquals(propertyName, "ErrorNoSelectLineMessage"))
            {
                return IsStandaloneActionRelatedToGridOrFreestyle && (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None);
            }
            #endregion

            #region DisableType
            if (CommonUtil.StringEquals(propertyName, "DisableType"))
            {
                // The order of checks matters. Without a condition there is nothing to disable, so
                // the property is hidden. Column and action-group containers hide it, an
                // ActionsNode container shows it for any type, and elsewhere text actions hide it.
                if (String.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
                    return false;
                if ((this.GetContainerItem() is ColumnsNode) ||
                    (this.GetContainerItem() is ActionGroupNode))
                    return false;
                if (this.GetContainerItem() is ActionsNode)
                    return true;
                return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
            }
            #endregion

            #region ActivityLogValue
            if (CommonUtil.StringEquals(propertyName, "ActivityLogValue"))
            {
                // Hidden for Enter events, whose default is fixed to BeforeTransaction, and for
                // actions inside an action group.
                return!(this.EventType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.EventTypeEnum.Enter)&&
                      !(this.GetContainerItem() is ActionGroupNode);
            }
            #endregion

            #region Text
            // Despite the region name, this handles only Tooltip, which is hidden inside action
            // groups.
            if (CommonUtil.StringEquals(propertyName, "Tooltip"))
            {
                return !(this.GetContainerItem() is ActionGroupNode);
            }
            #endregion
            
            throw new WebPanelDesignerException(String.Format(Messages.IMsgWebPanelDesignerPropertyValidNotDefiend, propertyName, this.Type));
        }

        /// <summary>
        /// Only DisableImage and Image have real checks; every other property name, known or not,
        /// is reported valid.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            #region DisableImage
            if (CommonUtil.StringEquals(propertyName, "DisableImage"))
            {
                // A null DisableImage is rejected only when the property would be visible: image
                // type, Disable mode and a non-empty condition text.
                if ((propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable) &&
                    (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) &&
                    !String.IsNullOrEmpty(GetConditionText(propertyBag)) &&
                    (value == null))
                {
                    return false;
                }
                return true;
            }
            #endregion

            #region Image
            if (CommonUtil.StringEquals(propertyName, "Image"))
            {
                // Image is mandatory only for image actions; any value, including null, passes for
                // other types.
                return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (value != null);
            }
            #endregion

            return true;
        }

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Return true if the action is a comboAction
        /// </summary>
        public virtual bool IsComboAction
        {
            // Base actions are never combo actions; derived nodes can override this to report
            // true.
            get { return false; }
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// IVariablesGenerator implementation.
        /// Generate the variable for accessing to the action definition.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
        {
            // The iterator yields nothing, so callers always get an empty sequence from this node.
            yield break;
        }
        #endregion

    }
}
