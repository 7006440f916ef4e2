/*
 * Represents the column list of a grid in the form designer. It restricts which column node kinds
 * may be added, builds column children from candidate attributes, and produces web form text by
 * joining the output of its children in order. What it allows and builds depends on the parent
 * grid: whether the grid is bound to an SDT, has a base transaction or a data provider, and
 * whether its own parent is a MultipleSelectionNode.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
    {
        protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
        {
            // A grid under a MultipleSelectionNode allows only actions, combos and variables, and
            // the yield break stops the later column kinds from being offered.
            if (Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
                yield break;
            }

            // An SDT-bound grid offers SDT variable columns in place of attribute columns;
            // variables, actions and combos are offered in both cases.
            if ((Parent as GridNode).GridSDT != null)
                yield return typeof(SDTVariableNode);
            else
                yield return typeof(AttributeNode);

            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
        }

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds no columns.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute cAtt in candidateAttributes)
                {
                    AddAttribute(cAtt, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            // The SDT check comes before useAttributes, so an SDT-bound grid always gets an
            // SDTVariableNode whatever the flag says.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVarNode = new SDTVariableNode(this, FormDesignerPart);
                sdtVarNode.SDT = (Parent as BaseGridNode).GridSDT;
                sdtVarNode.CandidateInternalName = att.CandidateInternalName;
                sdtVarNode.Field =att.Field;
                AddNewChild(sdtVarNode);
            }
            else if (useAttributes)
            {
                // With useAttributes set, a candidate not based on an attribute is skipped, and no
                // child is added for it.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attrNode = new AttributeNode(this, FormDesignerPart);
                    attrNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attrNode.Visible = att.VisibleDefault;
                    AddNewChild(attrNode);
                }
            }
            else
            {
                // Without useAttributes, each candidate becomes a variable column that copies the
                // attribute's BasedOn and default visibility.
                VariableNode varNode = new VariableNode(this, FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;

                // Both load flags can be set when the grid has a base transaction and a data
                // provider.
                if((Parent as BaseGridNode).BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if((Parent as BaseGridNode).DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }
               
                AddNewChild(varNode);
            }
        }


        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = null;
            {
                sb = new StringBuilder();
                // Each child is cast to IWebFormGenerator by the foreach, so a child without that
                // interface throws InvalidCastException; the output follows the Children order.
                foreach (IWebFormGenerator child in base.Children)
                {
                    sb.Append(child.GetWebForm(webFormPart));
                }
            }
            return sb.ToString();
        }
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = null;
            {
                sb = new StringBuilder();
                // Same joining as GetWebForm, but each child must implement
                // IAbstractWebFormGenerator.
                foreach (IAbstractWebFormGenerator child in base.Children)
                {
                    sb.Append(child.GetAbstractWebForm(webFormPart));
                }
            }
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19994;
        }


    }
}
