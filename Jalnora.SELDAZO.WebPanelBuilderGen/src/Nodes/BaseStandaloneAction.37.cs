/*
 * Supplies the designer behaviour and form variables for an abstract standalone action node in a
 * web panel designer. The attributes declare the methods, control and variables generated for the
 * node, named from templates that use its InternalName. The three overrides answer, for each
 * property name, a default value, whether the property is shown, and whether a candidate value is
 * accepted. They read the property bag, the node's parent in the tree and the designer settings of
 * the owning part. Each of the three throws a WebPanelDesignerException for any property name its
 * switch does not handle.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.Common.Generator;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The Action variable's template, {InternalName}_Action, matches the name GetVariables builds
    /// from InternalName plus "_Action", so the two must be changed together.
    /// </summary>
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        #region Override

        /// <summary>
        /// Every handled case writes value and returns true; an unknown name throws rather than
        /// returning false.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AlternateText":
                    // Only image actions get a default alternate text. The regex puts a space
                    // between a lowercase letter and the uppercase letter after it, so
                    // "SaveAndClose" becomes "Save And Close" and "NewURL" becomes "New URL",
                    // because "RL" has no lowercase letter before the capital.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace((properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;

                case "Caption":
                    // Unlike AlternateText and Tooltip, the caption default is the spaced name
                    // whatever the action type is.
                    value = Regex.Replace((properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "DisableType":
                    // Only the direct parent is checked. An action directly under a
                    // GridColumnsNode defaults to Disable, and any other action defaults to Hide.
                    if ((this.Parent as GridColumnsNode) != null)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;
                    return true;

                case "ConfirmMessage":
                    // This variable is declared inside this case but is in scope for the whole
                    // switch, so the later cases assign it without declaring it again.
                    WebPanelDesignerSettings generatorSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = generatorSettings.DefaultConfirmationMessage;
                    return true;

                case "ActivityLogDefaultItems":
                    // An action with no containing grid gets DefaultWithVars; one inside a grid
                    // gets Default.
                    if (GetContainerGrid(this) == null)
                        value = ActivityLogDefaultItems.DefaultWithVars;
                    else
                        value = ActivityLogDefaultItems.Default;
                    return true;

                case "ActivityLogValue":
                    // Enter events get the type's default value, and other events inherit the
                    // ActivityLogValue property of the part's KB object.
                    value = (EventType == EventTypeEnum.Enter) ? default(ActivityLogValue) : WebPanelDesignerProperties.ActivityLogValue.GetValue(Part.KBObject);
                    return true;

                case "Tooltip":
                    // Same rule as AlternateText: the spaced name for image actions and an empty
                    // string for the rest.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace((properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;

                case "TransactionName":
                    // Defaults to the EntityName value held in the same property bag.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "RowSelectionScope":
                    // Reuses the variable declared in the ConfirmMessage case.
                    generatorSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = generatorSettings.DefaultScanScopeRowSelection;
                    return true;

                case "ErrorNoSelectLineMessage":
                    generatorSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = generatorSettings.DefaultErrorNoSelectLineMessage;
                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    generatorSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = generatorSettings.DefaultErrorSelectMoreThanOneLineMessage;
                    return true;
            }

            throw new WebPanelDesignerException(String.Format("Invalid property: {0} for object type: {1}", propertyName, this.GetType().Name));
        }

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Takes the parent if it is an ActionsNode, otherwise the grandparent; null when
            // neither one is an ActionsNode.
            ActionsNode webActionNode = (Parent as ActionsNode) ?? (Parent.Parent as ActionsNode);
            switch (propertyName)
            {
                case "AlternateText":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return true;
                    else
                        return false;

                case "Image":
                    // Shown whenever the enclosing actions node shows images; otherwise shown only
                    // for image actions.
                    if ((webActionNode != null) && webActionNode.ShowImages)
                        return true;
                    else
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "Caption":
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? false : true;

                case "DisableType":

                    // Always hidden under a ColumnsNode or ComboNode parent; elsewhere shown only
                    // once a Condition is set.
                    if (((Parent as ColumnsNode) != null) || ((Parent as ComboNode) != null))
                        return false;
                    else
                        return propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null;

                case "DisableImage":
                    // All four tests must pass: image type, DisableType of Disable, and a
                    // Condition that is non-null and has non-empty text. IsValid applies the same
                    // rule to DisableImage.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;
                    if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        return false;
                    if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") == null)
                        return false;
                    return !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition")));

                case "ConfirmMessage":
                    // Shown for any Confirm value other than the enum's default.
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != default(ConfirmTypeEnum);

                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Reads the node's own ActivityLogValue member rather than the value in the
                    // property bag.
                    return ActivityLogValue.IsActivated();

                case "ActivityLogValue":
                    // Never shown for Enter events; for other events the bag's log value decides.
                    return (EventType == EventTypeEnum.Enter) ? false : GetActivityLogValue(propertyBag).IsEnabled();

                case "Tooltip":
                    // Shown when the actions node shows tooltips; failing that, hidden only when
                    // the parent is a ComboNode.
                    if ((webActionNode != null) && webActionNode.ShowTooltips)
                        return true;
                    else
                        return !(Parent is ComboNode);
                case "GenerateConfirmNoSubroutine":

                    // Uses the node's Confirm property, not the bag, and is shown only for
                    // conditional confirmation.
                    return Confirm == ConfirmTypeEnum.Conditional;

                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;

                case "RowSelectionScope":
                    // Requires Multiple selection and a root WebFormNode that allows the scope to
                    // be shown.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
                        return (Part.RootNode as WebFormNode).ShowRowSelectionScope;
                    else
                        return false;

                case "ErrorNoSelectLineMessage":
                    // Hidden while RowSelection has its default value; otherwise it follows the
                    // same grid or freestyle test as RowSelection.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == default(RowSelectionEnum))
                        return false;
                    else
                        return IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorSelectMoreThanOneLineMessage":
                    // Only single selection can fail by having more than one row selected, so this
                    // message is shown only for Single.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    else
                        return false;
            }

            throw new WebPanelDesignerException(String.Format("Invalid property: {0} for object type: {1}", propertyName, this.GetType().Name));
        }

        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {

                case "DisableType":
                    // The only rejected combination is a text action set to Disable while a
                    // Condition exists. For example, a text action with a condition may be set to
                    // Hide, but it may not be set to Disable.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
                        return true;

                    DisableTypeEnum eventValue = (DisableTypeEnum)value;

                    if (eventValue != DisableTypeEnum.Disable)
                        return true;

                    if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null)
                        return false;

                    return true;

                case "Image":
                    // An image action must have an image; other action types accept null.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return !(value == null);
                    else
                        return true;

                case "DisableImage":
                    // A disable image is required only when an image action is disabled under a
                    // non-empty condition, which matches the visibility rule for DisableImage.
                    if ((propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable) && (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image))
                    {
                        if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") == null)
                            return true;
                        if (string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition"))))
                            return true;
                        return !(value == null);
                    }
                    else
                        return true;
            }

            throw new WebPanelDesignerException(String.Format("Invalid property: {0}", propertyName));
        }

        /// <summary>
        /// Virtual so that derived actions can report themselves as combo actions; this base always
        /// answers false.
        /// </summary>
        public virtual bool IsComboAction
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// An iterator, so the variables are built only when the caller enumerates them.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Provides the variable declared by the Activity VariableDef, typed
            // SDTMessages_Message.
            yield return new FormVariable("Activity", "SDTMessages_Message", false);
            // The name must stay in step with the Action VariableDef template on the class.
            yield return new FormVariable(FormVariableKind.Form, InternalName + "_Action", "drag core control");

        }
        #endregion
    }
}
