/*
 * Partial abstract action node for a web panel designer. It decides which properties are visible
 * and which values are valid, based on the action's type, its parent node and other values in the
 * property bag. It also supplies procedure variables for combo actions and emits generated source
 * text for the click event, the row-positioning subroutine and a conditional confirmation helper.
 * The class attributes declare the generated methods, control and variables, whose names come from
 * templates built on {InternalName}. Each generator returns null when nothing should be emitted
 * for the current configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Framework.Storage;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FreeStyle;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    public abstract partial class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty 
    {
        #region INodeValidProperty implementation

        /// <summary>
        /// Answers visibility for each property name the designer asks about, using the parent tree
        /// and the current bag values; any name not listed throws instead of defaulting.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Takes the parent when it is an ActionsNode, otherwise tries the grandparent; actions
            // is null when neither is one, so later checks guard against null.
            ActionsNode actions = this.Parent is ActionsNode ? (ActionsNode)this.Parent : this.Parent.Parent as ActionsNode;
            switch (propertyName)
            {
                case "Tooltip":
                    // Tooltip is always shown under an ActionsNode in combo mode; otherwise it is
                    // hidden only when the direct parent is a ComboNode.
                    if (actions != null && actions.IsComboNode)
                    {
                        return true;
                    }
                    else
                    {
                        return Parent is ComboNode ? false : true;
                    }
                case "Image":                    
                    // A load-grid action always exposes Image; any other action exposes it only
                    // when its Type is Image.
                    if (actions != null && actions.IsLoadGridAction())
                    {
                        return true;
                    }
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "DisableImage":
                    // DisableImage needs all three: Image type, DisableType set to Disable, and a
                    // Condition whose string form is non-empty.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null)
                    { 
                        return !String.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition")));
                    }
                    else
                    {
                        return false;
                    }
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Scope applies only to multiple selection, and even then the enclosing
                    // WebFormNode's flag decides.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
                    { 
                        WebFormNode webFormNode = this.GetParent<WebFormNode>() as WebFormNode;
                        return webFormNode.IsRowSelectionScopeEnabled;
                    }
                    else
                    {
                        return false;
                    }
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "ActivityLogValue":
                    // Actions whose event type is Enter never show the activity log value.
                    if (this.EventType == EventTypeEnum.Enter)
                    {
                        return false;
                    }
                    return true;
                case "ActivityLogItems":
                    // The item lists are shown only when the current ActivityLogValue is one of
                    // the values held in cbActivityLogValue; the default items follow the same
                    // rule.
                    return cbActivityLogValue.Contains(this.ActivityLogValue);
                case "ActivityLogDefaultItems":
                    return cbActivityLogValue.Contains(this.ActivityLogValue);
                case "ErrorNoSelectLineMessage":
                    // Without row selection there is no "no line selected" error to configure;
                    // otherwise it depends on the action being tied to a grid or freestyle.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
                    {
                        return false;
                    }
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    // The "more than one line" message only makes sense for Single selection on a
                    // grid or freestyle action.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
                    {
                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    }
                    return false;
                case "DisableType":
                    // DisableType is hidden under columns and combo parents; elsewhere it appears
                    // only once a Condition exists.
                    if (this.Parent is ColumnsNode)
                        return false;
                    return (this.Parent is ComboNode) ? false : propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null;
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                default:
                    // The message carries both the property name and the concrete node type, so
                    // unsupported names can be traced to the subclass.
                    throw new WebPanelDesignerException(String.Format(Resources.PropertyNotSupportedError, propertyName,this.GetType().Name));
            }
        }

        /// <summary>
        /// Validates a candidate value for a property against the current bag; like
        /// IsVisibleProperty, unknown names throw.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    // An image becomes mandatory (non-null) only when the action type is Image;
                    // for other types any value passes.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? value != null : true;
                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null
                        && !String.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition"))))
                     {
                        // DisableImage is required under exactly the conditions that make it
                        // visible.
                        return value != null;
                    }
                    else
                    {
                        return true;
                    }
                case "DisableType":
                    // Only the pair Text type plus Disable is restricted; every other type or
                    // disable value passes at once.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text 
                        || (DisableTypeEnum)value != DisableTypeEnum.Disable)
                    {
                        return true;
                    }
                    // Text with Disable is rejected whenever a Condition is present.
                    if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null)
                    { 
                        return false;
                    }
                    // Reached only with a null Condition; Convert.ToString of a null object gives
                    // an empty string, so this returns true.
                    return String.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition")));
                default:
                    // Unlike the visibility check, this message includes only the property name.
                    throw new WebPanelDesignerException(String.Format(Resources.PropertyNotSupportedError, propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Returns false here; being virtual, it gates GetVariables and so decides whether
        /// procedure variables are contributed.
        /// </summary>
        public virtual bool IsComboAction { 
            get { return false; }
        }

        #region IVariablesGenerator implementation

        /// <summary>
        /// An iterator: nothing is read from variablesPart until the result is enumerated, and
        /// non-combo actions yield an empty sequence.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            if (IsComboAction)
            {
                foreach (var v in variablesPart.GetProcedureVariables(this))
                {
                    yield return v;
                }
            }
        }

        #endregion
        #region Methods generation
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            //The ClickEvent must not be generated in selt action, it only must be generate in image action (from toolbar) 
            //and in text action from grid header in freestyl
            if (this.EventType == EventTypeEnum.Enter)
            {
                return null;
            }
            // Combo children get their code elsewhere, so no click event is produced for them.
            if (this.Parent is ComboNode)
            {
                return null;
            }
            // Actions placed in a freestyle ActionsNode are also skipped here.
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).IsFreeStyleActionNode)
            {
                return null;
            }
            // Only actions sitting in a LayoutContentNode with an Image or Text designer type get
            // a click handler; every other case falls through to null.
            if (this.Parent is LayoutContentNode
                && (DesignerType == ActionTypeEnum.Image || DesignerType == ActionTypeEnum.Text))
            {
                return GenerateMainMethodContentForAction();
            }

            return null;
        }

        /// <summary>
        /// Emits a loop over the grid's lines whose If tests every key column against its saved
        /// value and runs the user event inside. The key source depends on the grid provider:
        /// base-table attributes, SDT variables, or plain grid variables. For two keys the header
        /// reads "If &lt;cond1&gt; and &lt;cond2&gt;"; with no keys the If line is left with no
        /// condition.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            // NeedSetRowPositionSubrutine decides whether the subroutine exists at all, so callers
            // get null rather than an empty body.
            if (!NeedSetRowPositionSubrutine)
            {
                return null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            var baseGrid = this.GetParent<BaseGridNode>();
            if (baseGrid.GridProvider == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // Each key attribute's base attribute is compared with its X variable, whose name
                // comes from the XVarName property formatted through Constants.XVariable.
                var conditions = baseGrid.GridAttributes.Where(a => a.IsKey).Select(g => String.Format(Constants.DoubleEqual, g.GetPropertyValue<string>(PropertiesNames.BASE_ATTRIBUTE_PROPERTY), String.Format(Constants.XVariable, g.GetPropertyValue<string>("XVarName"))));

                stringBuilder.AppendLine("For Each line in " + baseGrid.GetPropertyValue<string>("Grid"));
                stringBuilder.AppendLine("If " + String.Join(" and ", conditions.ToArray()));

                DoUserEvent(stringBuilder);

                // Only the base-table branch emits Exit, leaving the loop after the first matching
                // line; the SDT and variable branches keep scanning all lines.
                stringBuilder.AppendLine("Exit");
                stringBuilder.AppendLine("EndIf");
                stringBuilder.AppendLine("EndFor");
                return stringBuilder.ToString();
            }
            if (baseGrid.GridProvider == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Key SDT variables are cast to SDTVariableNode so that the base attribute can be
                // compared with the screen-related SDT expression.
                var sdtKeys = baseGrid.GridSDTVariables.Where(a => a.IsKey).Cast<SDTVariableNode>().Select(g => String.Format(Constants.DoubleEqual, g.BaseAttribute, g.BuildSDTVariableRelatedToScreenForForCombo ));

                stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("For Each line in " + baseGrid.GetPropertyValue<string>("Grid"));
                stringBuilder.AppendLine("If " + String.Join(" and ", sdtKeys.ToArray()));

                DoUserEvent(stringBuilder);

                stringBuilder.AppendLine("EndIf");
                stringBuilder.AppendLine("EndFor");
                return stringBuilder.ToString();
            }
            // Fallback for any other provider: key grid variables are compared by name with their
            // generated X variable expression.
            var variableConditions = baseGrid.GridVariables.Where(g => g.IsKey).Select(g => String.Format(Constants.DoubleEqual, g.GetPropertyValue<string>(PropertiesNames.NAME_PROPERTY), g.GenerateXVariableInEvent));

            stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("For Each line in " + baseGrid.GetPropertyValue<string>("Grid"));
            stringBuilder.AppendLine("If " + String.Join(" and ", variableConditions.ToArray()));
            DoUserEvent(stringBuilder);
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("EndFor");
            return stringBuilder.ToString();
        }
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Only conditional confirmation needs helper code. The output is two commented sample
            // lines plus a live line setting the form's ConfirmationRequired variable to True.
            // With variable names A and B it reads "//&A = True", "//&B = \".........\"", "&A =
            // True".
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode webFormNode = this.GetParent<WebFormNode>() as WebFormNode;
                return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetPropertyValue<string>("ConfirmationRequired"), webFormNode.GetPropertyValue<string>("ConfirmMessage"))
                    + String.Format("\r\n&{0} = True", webFormNode.GetPropertyValue<string>("ConfirmationRequired"));
            }
            else
            {
                // For None or unconditional confirmation, no helper is generated.
                return null;
            }
        }
        #endregion
    }
}
