/*
 * Produces the generated pieces of an action: form variables for transaction attributes, and the
 * source text of the click event, the SetRowPosition routine and the conditional-confirmation
 * helper. The generator finds each method through its BaseDesignerNodeMethodImplementer tag. A
 * null result means no code is produced for that template. The SetRowPosition text is built from
 * the parent grid's primary-key columns and calls DoUserEvent inside the matching branch.
 */
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.Text;
using Artech.Common.Objects;
using Artech.Common.Framework.ObjectTypes;
using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    //This file contains the 'generator logic' of the action

    public abstract partial class BaseStandaloneAction
    {
        #region VariablesGenerator

        /// <summary>
        /// A lazy iterator that yields one non-editable attribute variable per XPath attribute. It
        /// yields only for the local variables part of a transaction action; in every other case
        /// the sequence is empty.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            if (variablesPart is LocalVariables && this.IsTransaction)
            {
                foreach (var attributenode in this.XPathAttributes)
                {
                    AttributeFormVariable formvariable = new AttributeFormVariable(attributenode.InternalName, attributenode.Node, this, false, true);
                    yield return formvariable;
                }
            }
        }

        #endregion

        #region MethodImplementer

        /// <summary>
        /// The base class always answers false; subclasses may override it.
        /// </summary>
        public virtual bool IsComboAction { get { return false; } }

        /// <summary>
        /// Returns null whenever the click must not be generated. That happens for Enter-key
        /// actions, for actions in a combo, when the owning ActionsNode fires the event from its
        /// control, and when the parent is not a layout content node. Only Text and Image actions
        /// get the main method content.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
                return null;

            //si el event se dispara en el control "no genero el click"
            //pues se disparará en el control y llamara en 'caliente' al evento
            if (Parent is ComboNode)
                return null;

            if (Parent is ActionsNode && ((ActionsNode)Parent).FiresEventInControl)
                return null;

            if (!(Parent is LayoutContentNode))
                return null;

            switch (this.Type)
            {
                case ActionTypeEnum.Text:
                case ActionTypeEnum.Image:
                    return GenerateMainMethodContentForAction();
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Builds a loop over the parent grid that runs the user event for the line whose
        /// primary-key columns match the current ones. For example, keys CustomerId and OrderId
        /// give "If CustomerId = test.CustomerId and OrderId = test.OrderId".
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (!this.NeedSetRowPositionSubrutine)
                return null;

            StringBuilder group = new StringBuilder();

            BaseGridNode grid = base.GetParent<BaseGridNode>();
            // Where the key columns come from depends on the grid kind: grid attributes for
            // base-table grids, SDT variables for SDT grids, and grid variables otherwise.
            if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                IEnumerable<string> conditions = (from IGridAttributeNode attribute in grid.GridAttributes
                                                  where (attribute.IsPrimaryKey)
                                                  select attribute.ReferenceName + " = test." + attribute.ReferenceName);

                group.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
                group.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
                DoUserEvent(group);
                // Only the base-table branch emits Exit, leaving the loop after the first matching
                // line; the other two branches keep scanning every line.
                group.AppendLine("Exit");
                group.AppendLine("EndIf");
                group.AppendLine("EndFor");
            }
            else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                IEnumerable<string> conditions = (from SDTVariableNode variable in grid.GridSDTVariables.Where(sdtVariable => sdtVariable.IsPrimaryKey)
                                                  select variable.InternalName + " = test." + variable.InternalName);

                group.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
                group.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
                DoUserEvent(group);
                group.AppendLine("EndIf");
                group.AppendLine("EndFor");
            }
            else
            {
                IEnumerable<string> conditions = (from IGridVariableNode attribute in grid.GridVariables
                                                  where (attribute.IsPrimaryKey)
                                                  select attribute.VariableNode.InternalName + " = test." + attribute.VariableNode.InternalName);

                group.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
                group.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
                DoUserEvent(group);
                group.AppendLine("EndIf");
                group.AppendLine("EndFor");
            }

            return group.ToString();
        }

        /// <summary>
        /// Only Conditional confirmation produces code. The output is two lines commented out with
        /// "//" showing how to set the confirmation flag and message, followed by an active line
        /// that sets the ConfirmationRequired variable to True. The variable names come from the
        /// root web form.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
            {
                WebFormNode webForm = (Document.RootNode as WebFormNode);

                return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetVariableName("ConfirmationRequired"), webForm.GetVariableName("ConfirmMessage"))
                    + string.Format("\r\n&{0} = True", webForm.GetVariableName("ConfirmationRequired"));
            }

            return null;
        }

        #endregion
    }
}
