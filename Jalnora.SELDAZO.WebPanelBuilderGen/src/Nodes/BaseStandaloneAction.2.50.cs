/*
 * Builds the designer logic for a standalone action node that generates web panel code.
 * IsVisibleProperty and IsValid decide, per property name, whether the property editor shows a
 * property and accepts a value, based on the action's Type, DisableType, RowSelection and Confirm
 * and on the kind of parent node. The class attributes declare named methods, a control and
 * variables with {InternalName} templates. The generator methods supply code text for the
 * ClickEvent, SetRowPosition and RequiredConfirm names, and GetVariables supplies the Activity
 * variable. Every generator returns null when it has no code to emit for the current settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Grid;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors.CustomDesigner.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.MethodLevel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Nodes.Form;
using Artech.Genexus.Common.Nodes.FreeStyle;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormElements;
using Artech.Common.Framework.DataTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormElements.GridColumns;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormBuilder.Engine;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormBuilder.Builder;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormBuilder.Builder.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormVariables;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Output;
using Artech.Architecture.UI.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProcessing;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ClickEvent and SetRowPosition names declared here match the
    /// BaseDesignerNodeMethodImplementer attributes on the generator methods below, and Activity
    /// matches the variable built in GetVariables.
    /// </summary>
    [MethodDef("ClickEvent", MethodType_Enum.EventInput, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.EventInput, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region IProperty implementation
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case reads the node's current settings, so the answer changes as soon as a
            // controlling property such as Type or RowSelection changes.
            switch (propertyName)
            {
                case "Caption":
                    return Type == ActionTypeEnum.Text;
                case "Tooltip":
                    return true;
                case "Image":
                    return Type == ActionTypeEnum.Image;
                case "DisableType":
                    return Type == ActionTypeEnum.Text;
                case "DisableImage":
                    // The disabled-state image applies only to image actions whose DisableType is
                    // Disable.
                    return (Type == ActionTypeEnum.Image && DisableType == DisableTypeEnum.Disable);
                case "AlternateText":
                    return Type == ActionTypeEnum.Image;
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    return RowSelection == RowSelectionEnum.Single;
                case "Confirm":
                    return true;
                case "AskMessage":
                    // A message confirmation still hides its texts when the parent is a
                    // FreeStyleNode or a ComboNode.
                    return (Confirm == ConfirmTypeEnum.Message && !(Parent is FreeStyleNode) && !(Parent is ComboNode));
                case "ConfirmMessage":
                    return (Confirm == ConfirmTypeEnum.Message && !(Parent is FreeStyleNode) && !(Parent is ComboNode));
                case "ErrorSelectMoreThanOneLineMessage":
                case "ErrorNoSelectLineMessage":
                    // With Single selection both error messages show, with Multiple only once a
                    // Condition is set, and with None or any other value they stay hidden.
                    switch (RowSelection)
                    {
                        case RowSelectionEnum.Single:
                            return true;
                        case RowSelectionEnum.Multiple:
                            return Condition != null;
                        case RowSelectionEnum.None:
                            return false;
                    }
                    return false;
                case "Condition":
                    return (Parent is ColumnsNode || Parent is ComboNode);
                case "ActivityLogItems":
                    // Under an ActionsNode parent the items always show; under any other parent
                    // they show unless it is a ComboNode.
                    if ((Parent as ActionsNode) == null)
                        return !(Parent is ComboNode);
                    return true;
                case "ActivityLogValue":
                    // Actions fired by the Enter event never offer an activity log value.
                    return (EventType != EventTypeEnum.Enter);
                case "ActivityLogDefaultItems":
                    return this.ActivityLogValue == ActivityLogValueEnum.Specify;
            }
            // Any property name without a case lands here, so each new property needs its own
            // entry in this switch.
            throw new WebPanelDesignerException(InternalMessages.NoValidPropertyVisibilityInformationFound(propertyName, FullyQualifiedName));
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // Each rule passes at once when the current Type makes the property irrelevant, so
            // only the values that matter for that Type are checked.
            switch (propertyName)
            {
                case "Caption":
                    return (Type != ActionTypeEnum.Text || !string.IsNullOrEmpty((string)value));
                case "Image":
                    return Type != ActionTypeEnum.Image || (value != null);
                case "DisableType":
                case "DisableImage":
                    // The value is compared as a DisableTypeEnum only when it is one, and read as
                    // text otherwise; any non-Text action passes before either check runs.
                    return (Type != ActionTypeEnum.Text || !(value is DisableTypeEnum) || DisableType != (DisableTypeEnum)value || !string.IsNullOrEmpty(Convert.ToString(value)));
                case "AlternateText":
                    return (Type != ActionTypeEnum.Image || !string.IsNullOrEmpty((string) value));
                case "Condition":
                    // The stored Condition in the bag decides whether a check runs; when one is
                    // set, the incoming value must produce non-empty data through
                    // GetDataFromCondition.
                    return (propertyBag.GetPropertyValue<ConditionType>("Condition") == null || !string.IsNullOrEmpty(KBObjectTools.GetDataFromCondition((ConditionType)value)));
            }
            // As in IsVisibleProperty, an unlisted property name throws instead of passing.
            throw new WebPanelDesignerException(InternalMessages.NoValidPropertyValidationFound(propertyName));
        }
        #endregion

        
        /// <summary>
        /// Derived actions can override this; the base action reports that it is not a combo
        /// action.
        /// </summary>
        public virtual bool IsComboAction { get { return false; } }

        #region IVariablesGenerator implementation
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Exactly one variable is produced, an ActivityVariable bound to this node and the
            // given part.
            return new List<FormVariable>
                {
                    new ActivityVariable(this, variablesPart)
                };
        }
        #endregion

        #region IMethodsGenerator implementation
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Click code is considered only under a non-dummy ActionsNode, a ComboNode or a
            // LayoutContentNode; any other parent yields null.
            if (((Parent is ActionsNode && !(((ActionsNode)Parent).IsDummyNode()))) ||
                ((Parent is ComboNode)) ||
                (Parent is LayoutContentNode))
            {
                if (EventType == EventTypeEnum.Enter)
                    return null; //Code is in the Event

                // Under an ActionsNode or ComboNode, only image actions get click code here, so a
                // text action there returns null.
                if ((Parent is LayoutContentNode) || (Type == ActionTypeEnum.Image))
                    return GenerateMainMethodContentForAction();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            StringBuilder sb;
            // Single selection builds a search loop, while other modes emit the subroutine only
            // when NeedSetRowPositionSubrutine is set.
            if (RowSelection == RowSelectionEnum.Single)
            {
                // SDT grids get no row positioning code in the single-selection case.
                if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    return null;

                // For example, an IsSelected grid variable named &Sel gives "&Sel = false" and an
                // SDT one named &Item.Sel gives "&Item.Sel <> true", joined as "&Sel = false and
                // &Item.Sel <> true".
                var gridVariable = GetParent<BaseGridNode>().GridVariables.Where(p => p.GridVarType == GridVarTypeEnum.IsSelected).Select(p => p.QualifiedName + " = false");
                var gridSDTVariable = GetParent<BaseGridNode>().GridSDTVariables.Where(p => p.GridSDTVarType == GridVarTypeEnum.IsSelected).Cast<SDTVariableNode>().Select(p => p.QualifiedName + " <> true");


                // Emits a loop that loads the grid at the first line where every IsSelected grid
                // variable is false and every IsSelected SDT variable is not true, then exits.
                // Both kinds of conditions are joined into a single list, so a missing kind adds
                // no operand.
                return string.Format("For Each line in {0}\n" +
                                        "If {1}\n" +
                                        "&{0}.Load(RecordsCount)\n" +
                                        "Exit\n" +
                                        "EndIf\n" +
                                        "EndFor",
                                        GetParent<BaseGridNode>().Grid,
                                        String.Join(" and ", gridVariable.Concat(gridSDTVariable).ToArray()));
            }
            else if (NeedSetRowPositionSubrutine)
            {
                sb = new StringBuilder();
                sb.AppendLine(string.Format("For Each line in {0}", GetParent<BaseGridNode>().Grid));
                // Key attributes such as CustId and OrderId join to "CustId,OrderId", followed by
                // this node's GUID and "only" or "all" from RowSelectionScope. Aggregate without a
                // seed throws on an empty sequence, so the grid needs at least one key attribute.
                sb.AppendLine(string.Format("line.SelectionState.SetRowPosition ({0},\"{1}\",\"{2}\")",
                    GetParent<BaseGridNode>().GridAttributes.Where(p => p.IsKey).Select((p) => p.QualifiedName).
                    Aggregate((current, next) => current + "," + next), GUID.ToString(), RowSelectionScope == RowSelectionScopeEnum.OnlyOneLine ? "only" : "all"));
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            else
                return null;
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Helper code is produced only for conditional confirmation; every other Confirm value
            // returns null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // The form is found through the ActionsNode ancestor's BaseTransactionNode
                // ancestor and cast to WebFormNode, so this needs an ActionsNode parent chain.
                WebFormNode form = (WebFormNode)GetParent<ActionsNode>().GetParent<BaseTransactionNode>();
                // With AskConfirmation named Ask and AskMessage named Msg the result is "//&Ask =
                // True", "//&Msg = \".........\"" and then an active "&Ask = True", so only the
                // confirmation flag is set.
                return string.Format("//&{0} = True\n" +
                                     "//&{1} = \".........\"",
                                     form.AskConfirmation,
                                     form.AskMessage
                    )
                    + string.Format("\n&{0} = True", form.AskConfirmation);
            }
            return null;
        }
        #endregion
    }
}
