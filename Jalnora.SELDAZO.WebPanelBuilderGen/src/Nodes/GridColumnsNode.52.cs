/*
 * Models the columns container of a grid in a designer tree. It restricts which child node kinds
 * may be added, fills itself with column nodes built from candidate attributes, and renders web
 * form text by joining its children's output. Both the allowed kinds and the node built for each
 * attribute depend on the parent grid: a multiple-selection grandparent, a grid SDT, a base
 * transaction or a data provider. Each generation loop casts every child to the matching generator
 * interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Jalnora.Core.UI;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
    {
        #region Override methods

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // When the grandparent is a multiple-selection node, only actions, combos and
            // variables are allowed, and the grid's SDT is not read.
            if (Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
                yield break;
            }

            // Otherwise the first allowed kind is SDT variables when the parent grid has an SDT,
            // else attributes; variables, actions and combos follow in both cases.
            GridNode gridNode = Parent as GridNode;
            if (gridNode.GridSDT != null)
                yield return typeof(SDTVariableNode);
            else
                yield return typeof(AttributeNode);

            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
        }

        #region Infer Grid Content

        /// <summary>
        /// Adds one column per candidate attribute, in list order; a null or empty list adds
        /// nothing.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute attribute in candidateAttributes)
                {
                    this.AddAttribute(attribute, useAttributes);
                }
            }
        }

        /// <summary>
        /// Picks the column kind by precedence: an SDT on the parent grid wins over the
        /// useAttributes flag. With no SDT and useAttributes false, every attribute becomes a
        /// variable based on it. With useAttributes true, only attributes whose BasedOn type is
        /// Attribute produce a node, and the others are skipped.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode newVariable = new SDTVariableNode(this, FormDesignerPart);
                newVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
                newVariable.CandidateInternalName = att.CandidateInternalName;
                newVariable.Field = att.Field;
                AddNewChild(newVariable);
            }
            else if (!useAttributes)
            {
                VariableNode newVariable = new VariableNode(this, FormDesignerPart);
                newVariable.BasedOn = att.BasedOn;
                newVariable.Visible = att.VisibleDefault;
                newVariable.CandidateInternalName = att.Name;

                // The two flags are independent: a grid with both a base transaction and a data
                // provider sets both.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                    newVariable.LoadFromAttribute = true;
                if ((this.Parent as BaseGridNode).DataProvider != null)
                    newVariable.LoadFromDataProvider = true;

                AddNewChild(newVariable);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                AttributeNode newAtt = new AttributeNode(this, FormDesignerPart);
                newAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                newAtt.Visible = att.VisibleDefault;

                AddNewChild(newAtt);
            }
        }
        #endregion

        #endregion

        #region IWebFormGenerator Members
        /// <summary>
        /// Children's markup is joined in Children order with no separator; a node with no children
        /// yields an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder resultContent = new StringBuilder();

            foreach (IWebFormGenerator generator in Children)
            {
                resultContent.Append(generator.GetWebForm(webFormPart));
            }
            return resultContent.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder resultContent = new StringBuilder();

            foreach (IAbstractWebFormGenerator generator in Children)
            {
                resultContent.Append(generator.GetAbstractWebForm(webFormPart));
            }
            return resultContent.ToString();
        }
        #endregion

        #region IKBDocumentationHolder Members
        /// <summary>
        /// Fixed help page id returned for this node kind.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19994;
        }
        #endregion
    }
}
