/*
 * Defines an action node for a web panel designer; the class attributes declare the Activity
 * variable, the action control and the events and subroutines it can generate, named from
 * InternalName. IsVisibleProperty and IsValid serve the property editor: they decide which
 * properties appear and whether a value is accepted, based on other values in the same property
 * bag and on where the node sits in the tree. GetVariables and the Generate methods supply the
 * variable and code text for the declared slots. They return nothing, or null, when the node's
 * settings make that slot unnecessary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Advantage;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.Assemblies;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Each case reads sibling values from the bag, so visibility changes as the user edits.
        /// For example, with TYPE set to Image, TEXT is hidden while DISABLE_IMAGE and
        /// ALTERNATE_TEXT show. Any property name without a case throws WebPanelDesignerException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case NodePropertyDefinitions.TYPE:
                    return true;
                case NodePropertyDefinitions.TEXT:
                    return propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) == ActionTypeEnum.Text;
                case NodePropertyDefinitions.IMAGE:
                    return propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) == ActionTypeEnum.Image &&
                           //Only if has parent for avoid the Wizard Designer
                           ParentNode != null;
                case NodePropertyDefinitions.DISABLE_IMAGE:
                    return propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) == ActionTypeEnum.Image;
                case NodePropertyDefinitions.ALTERNATE_TEXT:
                    return propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) == ActionTypeEnum.Image;
                case NodePropertyDefinitions.EVENT:
                case NodePropertyDefinitions.ROW_SELECTION:
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case NodePropertyDefinitions.ROW_SELECTION_SCOPE:
                    return propertyBag.GetPropertyValue<RowSelectionEnum>(NodePropertyDefinitions.ROW_SELECTION) == RowSelectionEnum.Multiple;
                // A grid reference shows when the action sits directly under a grid or under an
                // ActionsNode whose parent is a grid. Any deeper nesting returns false.
                case NodePropertyDefinitions.GRID_REF:
                    BaseGridNode grid = ParentNode as BaseGridNode;
                    if (ParentNode is ActionsNode)
                        grid = ((ActionsNode)ParentNode).ParentNode as BaseGridNode;
                    return grid != null;
                case NodePropertyDefinitions.ERROR_NO_SELECT_MESSAGE:
                    return propertyBag.GetPropertyValue<RowSelectionEnum>(NodePropertyDefinitions.ROW_SELECTION) != RowSelectionEnum.None;
                case NodePropertyDefinitions.ERROR_SELECT_MORE_THAN_ONE_LINE_MESSAGE:
                    return propertyBag.GetPropertyValue<RowSelectionEnum>(NodePropertyDefinitions.ROW_SELECTION) == RowSelectionEnum.Single;   
                // The disable type is offered only for actions placed in layout content, either
                // directly or through an ActionsNode.
                case NodePropertyDefinitions.DISABLE_TYPE:
                    return ParentNode is LayoutContentNode || 
                        (ParentNode is ActionsNode && ((ActionsNode)ParentNode).ParentNode is LayoutContentNode);

                case NodePropertyDefinitions.CONDITION:
                    return propertyBag.GetPropertyValue<DisableTypeEnum>(NodePropertyDefinitions.DISABLE_TYPE) == DisableTypeEnum.Disable;
                case NodePropertyDefinitions.USER_PREFERENCE_ORDER:
                    // The user preference order appears only once a condition has been set,
                    // meaning the condition value is not null.
                    return propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>(NodePropertyDefinitions.CONDITION) != null;

                case NodePropertyDefinitions.TOOLTIP:
                case NodePropertyDefinitions.CAPTION:
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case NodePropertyDefinitions.ACTIVITY_LOG_ITEMS:
                    return ParentNode is ComboNode;
                case NodePropertyDefinitions.ACTIVITY_LOG_DEFAULT_ITEMS:
                    // The comparison is made on the lower-cased value, so "Obtained" and
                    // "OBTAINED" also match.
                    return ActivityLogValue.ToLower().Equals("obtained");
                case NodePropertyDefinitions.ACTIVITY_LOG_VALUE:
                    return EventType == EventTypeEnum.Click;
                case NodePropertyDefinitions.CONFIRM:
                    return true;
                    // The confirmation message is shown for every confirm type except None.
                    case NodePropertyDefinitions.CONFIRM_MESSAGE:
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>(NodePropertyDefinitions.CONFIRM) != ConfirmTypeEnum.None;
                default:
                    throw new WebPanelDesignerException("Incorrect property '" + propertyName + "' in method IsVisibleProperty in " + this.GetType().FullName + ".");
            }
        }

        /// <summary>
        /// Returns true unless the value conflicts with the other settings in the bag. Property
        /// names without a case throw, just as in IsVisibleProperty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case NodePropertyDefinitions.TEXT:
                    // Text must be given only when the action type is Text; other types accept an
                    // empty value.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) != ActionTypeEnum.Text || (value != null && !String.IsNullOrEmpty(value.ToString()));
                // An Image action needs a non-null image. Other action types accept null here.
                case NodePropertyDefinitions.IMAGE:
                    return (ActionTypeEnum)propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) != ActionTypeEnum.Image || value != null;
                case NodePropertyDefinitions.DISABLE_IMAGE:
                    return (ActionTypeEnum)propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) != ActionTypeEnum.Image || value != null;
                // For Image and other non-Text actions, choosing Disable without a condition is
                // rejected. For example, TYPE Image with DISABLE_TYPE Disable and CONDITION null
                // returns false. Text actions accept any disable type.
                case NodePropertyDefinitions.DISABLE_TYPE:
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>(NodePropertyDefinitions.TYPE) != ActionTypeEnum.Text)
                    {
                        if ((DisableTypeEnum)value == DisableTypeEnum.Disable &&
                           propertyBag.GetPropertyValue<ConditionType>(NodePropertyDefinitions.CONDITION) == null)
                            return false;
                        else
                            return true;
                    }
                    else
                        return true;                    
                // The condition passes if IstrueCondition accepts it or if the disable type is
                // anything other than Disable. This means the condition is only checked when it
                // actually controls disabling.
                case NodePropertyDefinitions.CONDITION:
                    return IstrueCondition(propertyBag.GetPropertyValue<ConditionType>(NodePropertyDefinitions.CONDITION)) ||
                        propertyBag.GetPropertyValue<DisableTypeEnum>(NodePropertyDefinitions.DISABLE_TYPE) != DisableTypeEnum.Disable;
                default:
                    throw new WebPanelDesignerException("Incorrect property '" + propertyName + "' in method IsValid in " + this.GetType().FullName + ".");
            }
        }

        /// <summary>
        /// The default is false. Derived types can override this to mark themselves as combo
        /// actions.
        /// </summary>
        public virtual bool IsComboAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// The iterator yields at most one variable: Activity, typed as Char. It is added only when
        /// the action belongs to a grid or freestyle and uses row selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle && RowSelection != RowSelectionEnum.None)
                yield return new FormVariable("Activity", variablesPart.Object, typeof(System.Char), FormVariable.INOUT_PARM, 1, 0, "A");
        }

        /// <summary>
        /// Produces the click event body only for actions under an ActionsNode, ComboNode or
        /// LayoutContentNode. Every other parent yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (ParentNode is ActionsNode || ParentNode is ComboNode || ParentNode is LayoutContentNode)
            {
                // In layout content, an action triggered by Enter gets no click event code.
                if (ParentNode is LayoutContentNode && EventType == EventTypeEnum.Enter)
                    return null;

                if (ParentNode is ComboNode)
                    return null;
                // Text actions always get code. Image actions get code only in layout content or
                // under a grid-only ActionsNode. The ActionsNode cast is reached only after
                // ComboNode has returned and LayoutContentNode has short-circuited, so the parent
                // is an ActionsNode at that point.
                if (GetActionType(this) == ActionTypeEnum.Text || (GetActionType(this) == ActionTypeEnum.Image && (ParentNode is LayoutContentNode || ((ActionsNode)ParentNode).IsGridActionOnly())))
                {
                    return GenerateMainMethodContentForAction();
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a loop over the enclosing grid that finds the row matching the saved key values
        /// and runs the user event there. It returns null when NeedSetRowPositionSubrutine is
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (NeedSetRowPositionSubrutine)
            {
                StringBuilder sb = new StringBuilder();
                var grid = GetParent<BaseGridNode>();

                // Each where-variable becomes an equality against its x-prefixed copy. For
                // example, where-attributes CustomerId and OrderId give "CustomerId=xCustomerId
                // and OrderId=xOrderId". The three queries are lazy, so only the one matching the
                // grid type is enumerated.
                IEnumerable<string> condWhereVariables = (from IGridAttributeNode row in grid.GridAttributes
                                                          where row.IsWhereVariable
                                                          select row.Name + "=x" + row.Name);


                // SDT grid columns are filtered through IGridSDTVariableNode and then cast to
                // SDTVariableNode to read their Variable name.
                IEnumerable<string> condWhereSDTVariables = from SDTVariableNode row in (from IGridSDTVariableNode row in grid.GridSDTVariables
                                                                                         where row.IsWhereVariable
                                                                                         select row).Cast<SDTVariableNode>()
                                                            select row.Variable + "=x" + row.Variable;

                // Freestyle grids match on AreaVariableName rather than on the column name.
                IEnumerable<string> condWhereVariable = from IGridVariableNode row in grid.GridVariables
                                  where row.IsWhereVariable
                                  select row.AreaVariableName + "=x" + row.AreaVariableName;


                // GetGridType picks the loop shape. Base-table grids and SDT grids use the first
                // two branches, and everything else is treated as freestyle.
                if (GetGridType(grid) == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    //With base table
                    sb = new StringBuilder();
                    sb.AppendLine("For Each line in " + grid.GetValue<string>("Grid"));
                    sb.AppendLine("If " + String.Join(" and ", condWhereVariables.ToArray()));
                    // DoUserEvent writes into the same builder, so its text lands inside the If
                    // block before the closing lines.
                    DoUserEvent(sb);
                    // Only the base-table variant exits after the first matching line. The SDT and
                    // freestyle loops keep scanning the remaining lines.
                    sb.AppendLine("Exit");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                else if (GetGridType(grid) == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    //SDT
                    sb = new StringBuilder();
                    sb.AppendLine("For Each line in " + grid.GetValue<string>("Grid"));
                    sb.AppendLine("If " + String.Join(" and ", condWhereSDTVariables.ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                else //Freestyle
                {
                    sb = new StringBuilder();
                    sb.AppendLine("For Each line in " + grid.GetValue<string>("Grid"));
                    sb.AppendLine("If " + String.Join(" and ", condWhereVariable.ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }

                // The result is the generated text joined with the line breaks that AppendLine
                // inserts.
                return sb.ToString();
            }
            return null;
        }



        /// <summary>
        /// Applies only to Conditional confirmation. The root WebFormNode is used to resolve the
        /// generated names for the ConfirmationRequired and ConfirmMessage properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode rootParent = FindParentNode(typeof(WebFormNode)) as WebFormNode;

                // The output has three lines separated by CRLF. The first two are commented-out
                // templates, the ConfirmationRequired assignment and a placeholder message. The
                // third is an active assignment of True to ConfirmationRequired.
                return String.Format("//&{0} = True\r\n//&{1} = \".........\"", GetNamePropertyCode(rootParent, "ConfirmationRequired"),
                    GetNamePropertyCode(rootParent, "ConfirmMessage")) + String.Format("\r\n&{0} = True", GetNamePropertyCode(rootParent, "ConfirmationRequired"));
            }
            else
                return null;
        }
    }

}
