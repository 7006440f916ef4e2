/*
 * Models the columns container of a grid in a designer tree. It decides which child node kinds may
 * be added, based on the grandparent and on whether the parent grid is bound to an SDT. It fills
 * itself with one child per candidate attribute, and it builds web form markup by joining its
 * children's output. Both markup methods cast every child to the matching generator interface, so
 * a child that does not implement it throws an InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof (Icons), ChildrenOrdered = false, InternalNameVisible = true)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		#region BaseDesignerNode

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grandparent is a multiple-selection node, only action, combo and variable
			// children are offered, with no attribute or SDT columns.
			BaseDesignerNode grandParent = this.Parent.Parent;
			if (grandParent != null && grandParent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// A grid bound to an SDT takes SDT field columns instead of attribute columns;
			// variables, actions and combos are offered in both cases.
			if ((this.Parent as GridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
			else
			{
				yield return typeof(AttributeNode);
			}
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no children.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute current in candidateAttributes)
				{
                    AddAttribute(current, useAttributes);
				}
			}
		}

        /// <summary>
        /// Adds at most one child per attribute, checked in priority order: an SDT field when the
        /// grid has an SDT, otherwise a variable when useAttributes is false, otherwise an
        /// attribute node.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode nodeSDT = null;
            VariableNode nodeVariable = null;
            AttributeNode nodeAttribute = null;

            BaseGridNode gridNode = this.Parent as BaseGridNode;

            if (gridNode.GridSDT != null)
            {
                nodeSDT = new SDTVariableNode(this, this.FormDesignerPart);
                nodeSDT.SDT = gridNode.GridSDT;
                nodeSDT.CandidateInternalName = att.CandidateInternalName;
                nodeSDT.Field = att.Field;

                this.AddNewChild(nodeSDT);
                return;
            }

            if (!useAttributes)
            {
                nodeVariable = new VariableNode(this, this.FormDesignerPart);
                nodeVariable.BasedOn = att.BasedOn;
                nodeVariable.Visible = att.VisibleDefault;
                nodeVariable.CandidateInternalName = att.Name;

                // The two load flags are independent, so a grid with both a base transaction and a
                // data provider sets both.
                if (gridNode.BaseTrn != null)
                {
                    nodeVariable.LoadFromAttribute = true;
                }
                if (gridNode.DataProvider != null)
                {
                    nodeVariable.LoadFromDataProvider = true;
                }

                this.AddNewChild(nodeVariable);
                return;
            }

            // With useAttributes true, an attribute whose BasedOn kind is not Attribute adds
            // nothing.
            if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                nodeAttribute = new AttributeNode(this, this.FormDesignerPart);
                nodeAttribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                nodeAttribute.Visible = att.VisibleDefault;

                this.AddNewChild(nodeAttribute);
            }
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Output follows the order of Children with no separator, so a node with no children
        /// yields an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (object current in this.Children)
			{
				IWebFormGenerator webFormGenerator = (IWebFormGenerator)current;
				stringBuilder.Append(webFormGenerator.GetWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Joins the children's abstract form output in the same way as GetWebForm.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (object current in this.Children)
			{
				IAbstractWebFormGenerator webFormGenerator = (IAbstractWebFormGenerator)current;
				stringBuilder.Append(webFormGenerator.GetAbstractWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

        #endregion

        #region HelpTopic

        /// <summary>
        /// The page id is a constant and does not depend on the node's state.
        /// </summary>
        public override int GetHelpPageId()
		{
			return 19994;
		}
        #endregion
    }
}
