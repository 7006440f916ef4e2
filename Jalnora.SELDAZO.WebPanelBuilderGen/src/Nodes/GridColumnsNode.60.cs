/*
 * Acts as the "Columns" node under a grid in the web panel designer tree. It limits which column
 * node kinds may be added, builds column children from candidate attributes, and writes web form
 * markup by joining its children's output. The allowed kinds depend on the grandparent and on
 * whether the parent grid has an SDT. Column creation reads GridSDT, BaseTrn and DataProvider from
 * the parent, so the node must already sit under a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		/// <summary>
		/// Under a MultipleSelectionNode grandparent only action, combo and variable columns are
		/// offered. Otherwise the parent is read as a GridNode, and the first offered kind is an
		/// SDT variable when the grid has an SDT, else an attribute.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
            }
            else
            {
                if ((Parent as GridNode).GridSDT != null)
                    yield return typeof(SDTVariableNode);
                else
                    yield return typeof(AttributeNode);
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
            }
            yield break;
        }

        /// <summary>
        /// A null or empty list adds nothing; otherwise each candidate becomes at most one column,
        /// in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (var candidateAttribute in candidateAttributes)
                {
                    AddAttribute(candidateAttribute, useAttributes);
                }
            }
        }

        /// <summary>
        /// An SDT on the parent grid wins over useAttributes: with GridSDT set and useAttributes
        /// true, an SDTVariableNode carrying the candidate's Field is still added.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVariable = new SDTVariableNode(this, FormDesignerPart);
                sdtVariable.SDT = (Parent as BaseGridNode).GridSDT;
                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                sdtVariable.Field = att.Field;
                AddNewChild(sdtVariable);
            }
            else if (useAttributes)
            {
                // Only candidates based on an attribute become attribute columns; any other candidate
                // is skipped and adds no column.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode node = new AttributeNode(this, FormDesignerPart);
                    node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    node.Visible = att.VisibleDefault; 
                    AddNewChild(node);
                }
            }
            else
            {
                // The variable takes its name from Name, while the SDT path uses
                // CandidateInternalName.
                VariableNode variable = new VariableNode(this, FormDesignerPart);
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                variable.CandidateInternalName = att.Name;
                // Both load flags are set when the grid has both a transaction and a data
                // provider.
                if ((Parent as BaseGridNode).BaseTrn != null)
                    variable.LoadFromAttribute = true;
                if ((Parent as BaseGridNode).DataProvider != null)
                    variable.LoadFromDataProvider = true;
                AddNewChild(variable);
            }
        }

        /// <summary>
        /// Each child is cast to IWebFormGenerator by the foreach; outputs are joined in child
        /// order with no separator, so no children gives an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IWebFormGenerator gridColumn in Children)
			{
				sb.Append(gridColumn.GetWebForm(webFormPart));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Same joining as GetWebForm, using each child's abstract form.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (var columnGenerator in Children)
			{
				sb.Append(((IAbstractWebFormGenerator)columnGenerator).GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}
	}
}
