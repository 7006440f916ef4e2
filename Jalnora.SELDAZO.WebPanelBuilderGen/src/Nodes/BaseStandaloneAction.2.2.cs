/*
 * Supplies the per-property defaults, visibility and validity answers for a standalone action
 * node, plus the form variables and Click event code it contributes. GetDefaultValue,
 * IsVisibleProperty and IsValid each switch on a property name and throw WebPanelDesignerException
 * for any name they lack, so every property routed to them needs a matching case. Most answers
 * depend on the node's parent kind (ActionsNode, ActionGroupNode, GridColumnsNode,
 * LayoutContentNode) and on the Type, RowSelection and DisableType values in the property bag.
 * GetVariables and GenerateClickEventCode use the same parent checks to decide whether the action
 * gets its own control variable and Click handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.DynamicEnums;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Node, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Virtual Methods
        /// <summary>
        /// Every handled case sets value and returns true. Values come from the property bag, from
        /// the node's place in the tree, or from the WebPanelDesignerSettings reached through
        /// GetFormDesigner.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings wpSettings;

            switch (propertyName)
            {
                case "ActivityLogDefaultItems":
                    // An action inside a container grid defaults to logging on Saving; any other
                    // action defaults to Manual.
                    value = (GetContainerGrid(this) != null)
                        ? ActivityLogDefaultItems.Saving
                        : ActivityLogDefaultItems.Manual;

                    return true;

                case "DisableType":
                    // Text actions default to Hide wherever they sit. Other types default to
                    // Disable when the parent is a GridColumnsNode, and to Hide otherwise.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                    {
                        value = DisableTypeEnum.Hide;
                    }
                    else if (this.Parent is GridColumnsNode)
                    {
                        value = DisableTypeEnum.Disable;
                    }
                    else
                    {
                        value = DisableTypeEnum.Hide;
                    }
                    return true;

                case "ErrorNoSelectLineMessage":
                    wpSettings = this.GetFormDesigner<WebPanelFormDesigner>().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = wpSettings.ActionsErrorNoSelectLine;
                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    wpSettings = this.GetFormDesigner<WebPanelFormDesigner>().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = wpSettings.ActionsErrorSelectMoreThanOneLine;
                    return true;

                case "Caption":
                    // Puts a space between each lowercase letter and the uppercase letter after
                    // it, so "DeleteCustomer" becomes "Delete Customer". A null InternalName
                    // yields an empty caption.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty, "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "Tooltip":
                    // Only image actions get a default tooltip, built with the same camel-case
                    // split of InternalName; every other type gets an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;

                case "RowSelectionScope":
                    wpSettings = this.GetFormDesigner<WebPanelFormDesigner>().GetSettingsProperties<WebPanelDesignerSettings>();
                    value = wpSettings.DefaultRowSelectionScopeOfActions;
                    return true;

                case "ActivityLogValue":
                    // Actions bound to the Enter event default to NoLog. Others inherit the
                    // activity-log setting of the KB object being designed.
                    value = (EventType == EventTypeEnum.Enter)
                        ? ActivityLogValue.NoLog
                        : LanviRaProperties.ActivityLog.GetValue(this.GetFormDesigner<WebPanelFormDesigner>().KBObject);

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
                // Unknown property names raise an error rather than returning false, so a caller
                // must only ask about the names listed above.
                default:
                    throw new WebPanelDesignerException(WebPanelBuilderGenLocString.Error_PropertyNotFound.ToString(propertyName, this));
            }
        }

        /// <summary>
        /// The owning ActionsNode is either the direct parent or the grandparent, as for an action
        /// placed inside a group. When neither applies it stays null, and Tooltip and Image fall
        /// back to their own type and parent checks.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ActionsNode actionsNode;

            if (this.Parent is ActionsNode)
            {
                actionsNode = (ActionsNode)this.Parent;
            }
            else if (this.Parent.Parent is ActionsNode)
            {
                actionsNode = (ActionsNode)this.Parent.Parent;
            }
            else
            {
                actionsNode = null;
            }

            switch (propertyName)
            {
                case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;

                case "RowSelectionScope":
                    // RowSelectionScope appears only for Multiple row selection, and only when the
                    // root web form has grid navigation.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                    {
                        return false;
                    }
                    return HasGridNavigation(this.GetFormDesigner<WebPanelFormDesigner>().RootNode as WebFormNode);

                case "Caption":
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image);

                case "Tooltip":
                    // The tooltip is shown whenever the owning ActionsNode allows tooltips.
                    // Otherwise it is hidden only for actions placed directly in an
                    // ActionGroupNode.
                    if (actionsNode != null && actionsNode.AllowsTooltip())
                    {
                        return true;
                    }
                    return !(this.Parent is ActionGroupNode);

                case "Image":
                    if (actionsNode != null && actionsNode.AllowsImage())
                    {
                        return true;
                    }
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

                case "ErrorNoSelectLineMessage":
                    // The "no line selected" message applies to both Single and Multiple
                    // selection, while the "more than one line" message below applies only to
                    // Single. Both also require the action to be related to a grid or freestyle.
                    return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None)
                        && this.IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorSelectMoreThanOneLineMessage":
                    return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
                        && this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "DisableType":
                    // DisableType matters only when a condition text exists, so a null or blank
                    // condition hides it first. After that, column and group children hide it,
                    // ActionsNode children show it, and the rest show it unless the action is
                    // Text.
                    if ((GetConditionText(propertyBag)).ThisOrDefaultIsWhiteSpace())
                    {
                        return false;
                    }
                    if (this.Parent is ColumnsNode || this.Parent is ActionGroupNode)
                    {
                        return false;
                    }
                    if (this.Parent is ActionsNode)
                    {
                        return true;
                    }
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text);
                case "AlternateText":
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

                case "DisableImage":
                    // All three must hold: an image action, DisableType set to Disable, and a
                    // non-blank condition. This matches the case in IsValid where a disabled image
                    // is required.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && !(GetConditionText(propertyBag)).ThisOrDefaultIsWhiteSpace();

                case "ActivityLogValue":
                    if (EventType == EventTypeEnum.Enter)
                    {
                        return false;
                    }
                    // Visibility depends on whether activity logging is available for the
                    // transaction taken from the bag.
                    return IsActivityLogAvailable(GetActivityLogTransaction(propertyBag));

                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Both item properties follow the node's own ActivityLogValue, not a value
                    // read from the property bag.
                    return IsActivityLogEnabled(ActivityLogValue);

                default:
                    throw new WebPanelDesignerException(WebPanelBuilderGenLocString.Error_PropertyNotFound.ToString(propertyName, this));
            }
        }

        /// <summary>
        /// Most cases accept anything. A null value is rejected only for Image on an image action,
        /// and for DisableImage on an image action that has a condition and DisableType Disable.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        //Only change image for image actions
                        return true;
                    }

                    return (value != null);

                case "DisableImage":
                    // A blank condition or a DisableType other than Disable means no disabled
                    // image is ever used, so any value passes.
                    if ((GetConditionText(propertyBag)).ThisOrDefaultIsWhiteSpace()
                        || propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                    {
                        return true;
                    }

                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        return true;
                    }

                    //For disable type = disable and for action image, the Disabled Image can't be empty
                    return (value != null);

                case "DisableType":
                    return true;

                default:
                    // Unlike the other two switches, this error message is built from the property
                    // name alone.
                    throw new WebPanelDesignerException(WebPanelBuilderGenLocString.Error_PropertyNotFound.ToString(propertyName));
            }
        }

        /// <summary>
        /// The base action is never a combo action; subclasses can override this to report
        /// otherwise.
        /// </summary>
        public virtual bool IsComboAction
        {
            get { return false; }
        }
        #endregion

        #region Interop Methods
        /// <summary>
        /// Lazily yields the Activity variable in every case. The ActionControl variable is added
        /// only when the parent is neither an ActionGroupNode nor a LayoutContentNode.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            yield return GetFormVariable<Activity>();

            if (this.Parent is ActionGroupNode
                || this.Parent is LayoutContentNode)
            {
                yield break;
            }

            yield return GetFormVariable<ActionControl>(this);
        }

        /// <summary>
        /// Returning null means no Click event is emitted for this action. The checks run in order
        /// and the first match wins.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Enter-event actions never get a Click handler.
            if (EventType == EventTypeEnum.Enter)
            {
                return null;
            }

            ActionsNode parentNode;
            if (this.Parent is ActionGroupNode)
            {
                return null;
            }

            // An ActionsNode parent that uses outer scroll gets no Click handler.
            if ((parentNode = this.Parent as ActionsNode) != null)
            {
                if (parentNode.OuterScroll())
                    return null;
            }

            // Past the earlier checks, only actions whose parent is a LayoutContentNode go on to
            // produce code.
            if (!(this.Parent is LayoutContentNode))
            {
                return null;
            }

            // Image and Text actions share the same main method body; any other action type
            // produces no Click code.
            if (this.Type == ActionTypeEnum.Image)
            {
                return this.GenerateMainMethodContentForAction();
            }

            if (this.Type == ActionTypeEnum.Text)
            {
                return this.GenerateMainMethodContentForAction();
            }

            return null;
        }
        #endregion
    }
}
