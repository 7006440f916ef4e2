/*
 * Backs the web panel designer node for a standalone action, whose attributes declare the control,
 * subroutines and variables it contributes, with names built from {InternalName} patterns. The
 * designer asks the node property by property: GetDefaultValue supplies a starting value,
 * IsVisibleProperty decides whether the property is shown, and IsValid checks an entered value.
 * Each of these switches on the property name and throws WebPanelDesignerException for any name it
 * does not handle. At generation time GetVariables yields the form variables and
 * GenerateClickEventCode decides whether a click handler body is produced.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Objects.Procedure;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework.Nodes;
using LanviRa.Utils;

using Properties = Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Properties;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Every pattern string carries the {InternalName} placeholder, so each action instance gets
    /// its own control, subroutine and variable names.
    /// </summary>
    [ControlDef("ActionControl", ControlType_Enum.AnotherSection, ControlVisibilityType_Enum.ExistsInPartDesigner, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExistsInPartDesigner, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExistsInPartDesigner, "&{InternalName}_Action.Click", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.ExistsInGeneratedCode, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.ExistsInGeneratedCode, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.ExistsInPartDesigner, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.ExistsInPartDesigner_SameAsName, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Virtual so that derived actions can report themselves as combo actions; the base answer
        /// is false.
        /// </summary>
        public virtual bool IsComboAction
        {
            get { return false; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // The regex puts a space between a lowercase letter and the uppercase letter
                    // after it, so "DeleteCustomer" becomes "Delete Customer"; a run of capitals
                    // such as "newHTMLPage" splits only once, giving "new HTMLPage".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "AlternateText":
                    // Only image actions get a default alternate text, built the same way as the
                    // caption; every other type gets an empty string.
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;
                case "ErrorNoSelectLineMessage":
                    // The cast requires Part to be a FormDesignerPart and throws
                    // InvalidCastException otherwise; the variable declared here is reused by
                    // later cases, because a switch shares one scope.
                    var webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = GetActionErrorNoSelectLineMessage(webPanelDesignerSettings);
                    return true;
                case "RowSelectionScope":
                    webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = GetActionRowSelectionScope(webPanelDesignerSettings);
                    return true;
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "DisableType":
                    // Text actions always default to Hide; other types default to Disable only
                    // when the parent is a GridColumnsNode.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                    {
                        value = DisableTypeEnum.Hide;
                    }
                    else
                    {
                        value = this.GetParent() is GridColumnsNode ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
                    }
                    return true;
                case "Tooltip":
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                            ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2")
                            : string.Empty;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = GetActionMoreThanOneLineSelectedMessage(webPanelDesignerSettings);
                    return true;
                case "ConfirmMessage":
                    webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = GetActionConfirmMessage(webPanelDesignerSettings);
                    return true;
                case "ActivityLogValue":
                    // Enter-type actions log nothing; all others start from the activity log value
                    // set on the owning knowledge base object.
                    value = EventType == EventTypeEnum.Enter ?
                        ActivityLogValue.NothingToLog : ActivityLogPropertyDefinitions.ActivityLogValue.GetValue((IPropertyBag)Part.KBObject);
                    return true;
                case "ActivityLogDefaultItems":
                    // Actions inside a grid default to no log items, while free-standing actions
                    // default to FreeStyleActions.
                    value = GetContainerGrid(this) != null ? ActivityLogDefaultItems.None : ActivityLogDefaultItems.FreeStyleActions;
                    return true;
            }
            // Reached for any property name not listed above, so callers must only ask for these
            // defaults.
            throw new WebPanelDesignerException(string.Format(Properties.Messages.NoValueAssociatedToPropertyOfAControl, propertyName, Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The ActionsNode may be the direct parent or the grandparent; actionDesigner is null
            // when neither is, and the Image and Tooltip cases test for that.
            ActionsNode actionDesigner = this.GetParent() is ActionsNode
                                             ? this.GetParent() as ActionsNode
                                             : this.GetParent().GetParent() as ActionsNode;
            switch (propertyName)
            {
                case "ErrorNoSelectLineMessage":
                    // The no-selection message is relevant only when some row selection is
                    // required and the action is tied to a grid or freestyle grid.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorSelectMoreThanOneLineMessage":
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;

                case "RowSelectionScope":
                    // The scope choice only makes sense for multiple selection, and the root web
                    // form must also allow it.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple && AllowsRowSelectionScope(Part.RootNode as WebFormNode);

                case "RowSelection":
                    {
                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    }

                case "Image":
                    // The image field is shown for image actions, and also for any action whose
                    // container is set to use images.
                    return (actionDesigner != null && actionDesigner.UseImages) || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "AlternateText":
                    {
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                    }
                case "DisableType":
                    {
                        // The checks run in order, so a true condition hides the property before
                        // the parent type is looked at; under an ActionsNode it is shown whatever
                        // the action type, and elsewhere it is hidden only for text actions.
                        if (IsTrueCondition(GetConditionValue(propertyBag)))
                        {
                            return false;
                        }
                        if (this.GetParent() is ColumnsNode || this.GetParent() is ActionGroupNode)
                        {
                            return false;
                        }
                        if (this.GetParent() is ActionsNode)
                        {
                            return true;
                        }
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
                    }
                case "DisableImage":
                    // Shown only for image actions set to Disable whose condition does not decode
                    // to true, the same combination that IsValid checks for this property.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) && (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable) && !DecodeBoolean(GetConditionValue(propertyBag));
                case "GenerateConfirmNoSubroutine":
                    {
                        // Reads the node's own Confirm value rather than the property bag passed
                        // in.
                        return Confirm == ConfirmTypeEnum.Conditional;
                    }
                case "ConfirmMessage":
                    {
                        return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
                    }
                case "Caption":
                    {
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                    }
                case "Tooltip":
                    {
                        // The tooltip is hidden only inside an action group, unless the enclosing
                        // ActionsNode is related to a grid.
                        return (actionDesigner != null && actionDesigner.IsRelatedToGrid) || !(this.GetParent() is ActionGroupNode);
                    }

                case "ActivityLogValue":
                    // Enter-type actions never show the log value, matching their NothingToLog
                    // default.
                    return EventType != EventTypeEnum.Enter && EnableBaseValueForActivityLogValue(GetActivityLogValue(propertyBag));
                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Both log item properties follow the node's current ActivityLogValue rather
                    // than the bag.
                    return EnableSettingsForActivityLog(ActivityLogValue);
            }
            throw new WebPanelDesignerException(string.Format(Properties.Messages.PropertyNotFound, propertyName, Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "DisableImage":
                    {
                        // A null disable image is rejected only when the action is an image,
                        // DisableType is Disable and the condition does not decode to true; if any
                        // one of these fails, the value is accepted.
                        return ((value != null) || (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)) ||
                               (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable) ||
                               DecodeBoolean(GetConditionValue(propertyBag));
                    }
                case "Image":
                    {
                        // A non-image action accepts any value here, including null.
                        return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                           ? value != null
                           : true;
                    }
                case "DisableType":
                    {
                        return true;
                    }

            }
            // Only the three properties above are validated, and any other name throws.
            throw new WebPanelDesignerException(string.Format("Invalid property {0}", propertyName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // GetVariables is an iterator, so its variables are built only when the caller
            // enumerates the result, and the action variable always comes first.
            yield return new FormVariable(this.Name, GetContrExternalNameWithPrefix(), PropertyGeneratorNames.ACTION_PROPERTY, variablesPart);
            if (this.EventType != EventTypeEnum.Enter)
            {
                // The activity log variable exists only for non-Enter actions, matching the log
                // properties, which are also suppressed for Enter.
                yield return new FormVariable(NameGenerator.GetActivityLogVariableName(this.Name), WebPanelDesignerConstants.WWP_VARIABLE_CGUIDTYPE);
            }
        }

        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Each guard returning null means no click handler is generated; code is produced only
            // for a non-Enter action placed directly in layout content, outside any action group
            // or grid actions container.
            if (this.EventType == EventTypeEnum.Enter)
            {
                return null;
            }
            if (this.GetParent() is ActionGroupNode)
            {
                return null;
            }
            if (this.GetParent() is ActionsNode && IsInsideGridContent((ActionsNode)this.GetParent()))
            {
                return null;
            }
            if (!(this.GetParent() is LayoutContentNode))
            {
                return null;
            }
            // Only image and text actions reach the shared generator; any other type yields null
            // here.
            if (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text)
            {
                return GenerateMainMethodContentForAction();
            }
            return null;
        }
    }
}
