/*
 * Generates procedural source text for three methods declared on the action node. Each generator
 * is tagged with BaseDesignerNodeMethodImplementer under a name that matches a MethodDef attribute
 * on the class. Each one first checks the node's settings and context, returns null when it has
 * nothing to emit, and otherwise returns the code as one string. The click event hands off to
 * GenerateMainMethodContentForAction. The row-position subroutine builds a loop over the parent
 * grid, and the confirm helper emits assignments to the form's confirmation variables.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class BaseStandaloneAction : IMethodsGenerator
    {
        #region Click Event
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Each guard returns null, which yields no click code; Enter-type events and actions
            // that are neither text nor image are dropped before any parent check.
            if( EventType == EventTypeEnum.Enter)
                return null;
            if (Type != ActionTypeEnum.Text && Type != ActionTypeEnum.Image)
                return null;
            // Click code is produced only for actions directly under a LayoutContentNode;
            // Enter-control actions of an ActionsNode and actions inside a combo are also left
            // out.
            if (!(Parent is LayoutContentNode))
                return null;
            if ((this.Parent is ActionsNode) && (this.Parent as ActionsNode).IsEnterControlAction)
                return null;
            if(this.Parent is ComboNode)
                return null;

            return GenerateMainMethodContentForAction();
        }
        #endregion


        #region Set Row Position
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            StringBuilder eventCode = null;
            if (!NeedSetRowPositionSubrutine)
                return null;

            // A BaseGridNode ancestor is required here, since gridParent is used without a null
            // check.
            BaseGridNode gridParent = this.GetParent<BaseGridNode>();
            if (gridParent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // Each editable grid attribute gives one key-equality condition, and they are
                // joined with "and", so editable attributes A and B yield "If <A cond> and <B
                // cond>"; DoUserEvent appends its code inside that If.
                IEnumerable<string> equalCodeConditions = gridParent.GridAttributes.Where(node => node.Editable == EditableTypeEnum.Editable).Select(node => GetKeyEqualsCondition(node));
                eventCode = new StringBuilder();
                eventCode.AppendLine(@"For Each line in " + Wrap(this.GetParent<BaseGridNode>(), "Grid"));
                eventCode.AppendLine(@"If " + string.Join(@" and ", equalCodeConditions.ToArray()));
                DoUserEvent(eventCode);
                // Leaves the loop after the first match, as do the SDT and variable branches
                // below.
                eventCode.AppendLine(@"Exit");
                eventCode.AppendLine(@"EndIf");
                eventCode.AppendLine(@"EndFor");
            }
            else if (gridParent.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Cast throws InvalidCastException if an editable entry of GridSDTVariables is not
                // an SDTVariableNode.
                IEnumerable<string> rowCodeConditions = gridParent.GridSDTVariables.Where(node => node.Editable == EditableTypeEnum.Editable).Cast<SDTVariableNode>().Select(node => GetComposedRowPositionCondition(node));
                eventCode = new StringBuilder();
                eventCode.AppendLine(@"For Each line in " + Wrap(this.GetParent<BaseGridNode>(), "Grid"));
                eventCode.AppendLine(@"If " + string.Join(@" and ", rowCodeConditions.ToArray()));
                DoUserEvent(eventCode);
                eventCode.AppendLine(@"Exit");
                eventCode.AppendLine(@"EndIf");
                eventCode.AppendLine(@"EndFor");
            }
            else
            {
                // Any grid type other than base-table or SDT comes here and matches rows on its
                // editable variables.
                IEnumerable<string> variableCodeConditions = gridParent.GridVariables.Where(node => node.Editable == EditableTypeEnum.Editable).Select(node => GetComposedRowPositionCondition(node));
                eventCode = new StringBuilder();
                eventCode.AppendLine(@"For Each line in " + Wrap(this.GetParent<BaseGridNode>(), "Grid"));
                eventCode.AppendLine(@"If " + string.Join(@" and ", variableCodeConditions.ToArray()));
                DoUserEvent(eventCode);
                eventCode.AppendLine(@"Exit");
                eventCode.AppendLine(@"EndIf");
                eventCode.AppendLine(@"EndFor");
            }
            // eventCode is not null here, because every branch above assigns it.
            return eventCode.ToString();
        }

        #endregion

        #region Confirm Helper Methods
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Only Conditional confirmation produces helper code: two commented sample lines that
            // set the required flag and a placeholder message, then a live line that sets the
            // required flag to True. The variable names come from the root WebFormNode, composed
            // with CompositionTypes.Patterns.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode parentWebForm = this.GetRootNodeParent() as WebFormNode;
                return String.Format(@"//&{0} = True
//&{1} = "".........""", (ConfirmationRequiredVariable(parentWebForm).Compose(CompositionTypes.Patterns)), (ConfirmMessageVariable(parentWebForm).Compose(CompositionTypes.Patterns)))
           + String.Format(@"
&{0} = True", (ConfirmationRequiredVariable(parentWebForm).Compose(CompositionTypes.Patterns)));
            }
            return null;
        }
        #endregion
    }
}
