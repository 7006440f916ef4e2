/*
 * Implements the designer-side behavior of a standalone action node in a web panel builder: which
 * of its properties are shown, whether a proposed value is accepted, and which generated code
 * fragments it emits. The class attributes declare a control, two variables and several methods
 * whose generated names are built from the node's InternalName, and methods tagged with
 * BaseDesignerNodeMethodImplementer supply the code for the method named in the tag. Visibility
 * and validity read sibling values such as Type, RowSelection, Confirm, DisableType and Condition
 * from the supplied property bag, so answers change as the user edits them. Code generation
 * branches on the parent node and, for row positioning, on the kind of the enclosing grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.UDM.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]

    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : Nodes.NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Each case combines values in the bag with the node's position in the tree; a property
        /// name not listed here throws WebPanelDesignerException instead of returning false.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            ActionsNode parentActions;

            // The nearest ActionsNode is looked for only at the parent and grandparent levels, and
            // supplies ShowTooltips and ShowImages; if neither level is one, those settings are
            // ignored.
            if (Parent is ActionsNode)
                parentActions = (ActionsNode)Parent;
            else if (Parent.Parent is ActionsNode)
                parentActions = (ActionsNode)Parent.Parent;
            else
                parentActions = null;

            switch (propertyName)
            {
                case "ActivityLogValue":
                    // Hidden for actions bound to the Enter event and whenever activity logging is
                    // disabled in the settings.
                    return EventType != EventTypeEnum.Enter && propertyBag.GetSettings().ActivityLogEnabled;
                // Default and explicit log items are offered only while no ActivityLogValue has
                // been entered.
                case "ActivityLogDefaultItems":
                    return string.IsNullOrEmpty(ActivityLogValue);
                case "ActivityLogItems":
                    return string.IsNullOrEmpty(ActivityLogValue);
                case "ErrorNoSelectLineMessage":
                    // The missing-selection message needs some row selection, while the message
                    // for selecting too many lines appears only for Single selection.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "RowSelectionScope":
                    // Scope only matters for Multiple selection on a form that has more than one
                    // grid.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple && (Instance.RootNode as WebFormNode).HasMultipleGrids;
                case "Caption":
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                case "Tooltip":
                    // Shown when the enclosing action set shows tooltips; otherwise shown unless
                    // the action sits inside a combo.
                    if (parentActions != null && parentActions.ShowTooltips)
                    {
                        return true;
                    }
                    else
                    {
                        return !(Parent is ComboNode);
                    }
                case "Image":
                    // Shown when the enclosing action set shows images; otherwise only for
                    // image-type actions.
                    if (parentActions != null && parentActions.ShowImages)
                    {
                        return true;
                    }
                    else
                    {
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                    }
                case "DisableImage":
                    // Requires an image action disabled through a condition whose text is not
                    // empty.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null
                        && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition").ToString());
                case "DisableType":
                    // Hidden for actions placed in columns or combos and whenever no condition is
                    // set.
                    return !(Parent is ColumnsNode) && !(Parent is ComboNode) && propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null;
            }

            throw new WebPanelDesignerException(string.Format(ResourceAccessor.GetString("NotValidPropertyNameMessageError"), propertyName, Name));
        }


        /// <summary>
        /// Like IsVisibleProperty, unknown property names throw; an Image value must be non-null
        /// only when the action's Type is Image.
        /// </summary>
        public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) || value != null;
                case "DisableImage":
                    // Uses the same condition that makes DisableImage visible; when it holds, a
                    // value is required.
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null
                        && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition").ToString())) || value != null;
                case "DisableType":
                    // The value is cast to DisableTypeEnum, so it must be one; for example Type
                    // Text, value Disable and a set Condition yields false, while any other
                    // combination yields true.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text || ((DisableTypeEnum)value) != DisableTypeEnum.Disable || propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") == null;
            }

            throw new WebPanelDesignerException(string.Format(ResourceAccessor.GetString("TheValueIsNotValidForMessageError"), propertyName));
        }

        /// <summary>
        /// Base answer is false; being virtual, derived nodes can report themselves as combo
        /// actions.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A click handler body is produced only for image or text actions placed directly in a
        /// LayoutContentNode and not bound to Enter; combo actions and action sets inside a grid
        /// get null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;

            if (Parent is ComboNode)
                return null;

            if (Parent is ActionsNode && ((ActionsNode)Parent).IsInGrid)
                return null;

            if (Parent is LayoutContentNode)
            {
                if (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text)
                    return GenerateMainMethodContentForAction();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            // Nothing is emitted unless the node reports that the row-position subroutine is
            // needed.
            if (!NeedSetRowPositionSubrutine)
                return null;

            StringBuilder generatedCode;

            // The grid's type selects one of three ways to build the key comparison joined with "
            // and ".
            BaseGridNode grid = GetParent<BaseGridNode>();

            if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // One test per key attribute compares the data provider item at Line with the
                // attribute of the same name; key Id on provider DP gives "&DP(Line)[itemId=Id]".
                var gridAttributes = grid.GridAttributes.Where(a => a.IsKeyAttribute).Select(a => string.Format("&{0}(Line)[item{1}={2}]", grid.DataProviderName, a.Name, a.Name));

                generatedCode = new StringBuilder();

                generatedCode.AppendLine(string.Format("For Each line in {0}", GetParent<BaseGridNode>().GetControlName("Grid")));

                generatedCode.AppendLine(string.Format("If {0}", string.Join(" and ", gridAttributes.ToArray())));

                // The user's code is inserted inside the If so it runs for the matching line; only
                // this branch then emits Exit, stopping the loop after the first match.
                DoUserEvent(generatedCode);

                generatedCode.AppendLine("Exit");

                generatedCode.AppendLine("EndIf");

                generatedCode.AppendLine("EndFor");
            }
            else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Each test compares the collection member named after the key variable with
                // the variable of the same name.
                var gridSDTVariables = grid.GridSDTVariables.Where(v => v.IsKeyAttribute).Cast<SDTVariableNode>().Select(v =>
                    string.Format("&{4}.{1}=&{1}", base.GetParent<BaseGridNode>().Name,
                                         v.Name, v.GetParent<ISDTNode>().Name.ToCamelCase(), v.Index,
                                         GetGridVariablesCollectionName()));

                generatedCode = new StringBuilder();

                generatedCode.AppendLine(string.Format("For Each line in {0}", GetParent<BaseGridNode>().GetControlName("Grid")));

                generatedCode.AppendLine(string.Format("If {0}", string.Join(" and ", gridSDTVariables.ToArray())));

                DoUserEvent(generatedCode);

                generatedCode.AppendLine("EndIf");

                generatedCode.AppendLine("EndFor");
            }
            else
            {
                // Each key variable yields a test of the variable against its own name, so key Id
                // gives "&Id=&Id".
                var gridVariables = grid.GridVariables.Where(v => v.IsKeyAttribute).Select(v => string.Format("&{0}=&{0}", v.Name));

                generatedCode = new StringBuilder();

                generatedCode.AppendLine(string.Format("For Each line in {0}", GetParent<BaseGridNode>().GetControlName("Grid")));

                generatedCode.AppendLine(string.Format("If {0}", string.Join(" and ", gridVariables.ToArray())));

                DoUserEvent(generatedCode);

                generatedCode.AppendLine("EndIf");

                generatedCode.AppendLine("EndFor");
            }

            // Every branch above assigns generatedCode, so it is never unassigned here.
            return generatedCode.ToString();
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Only conditional confirmation emits code: two commented template lines showing how
            // to set the confirmation flag and message, then an active assignment of the flag to
            // True, joined with CRLF; variable names come from the root WebFormNode.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode webFormNode = Instance.RootNode as WebFormNode;

                return string.Format("//&{0} = True" + "\r\n" + "//&{1} = \".........\"", webFormNode.GetVariableName("ConfirmationRequired"), webFormNode.GetVariableName("ConfirmMessage"))
                        + string.Format("\r\n" + "&{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
            }

            return null;
        }

        /// <summary>
        /// Contributes exactly one form variable built from this node; as an iterator it is created
        /// only when the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            yield return new FormVariable(this);
        }
    }
}
