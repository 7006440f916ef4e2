/*
 * Provides the designer node for a free-style section: it offers the commands for adding grids,
 * attributes, SDTs and multiple selection, and builds grid content from a list of candidate
 * attributes. InferGridContentFromAttributes creates one attributes child node and hands each
 * candidate to AddAttribute. AddAttribute turns a candidate into an SDT variable, attribute or
 * variable node, depending on the parent grid's state and the useAttributes flag.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Ecommerce;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
   public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
   {
       /// <summary>
       /// Each enumeration yields eight new command instances, in this fixed order.
       /// </summary>
       public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
       {

           yield return new CommandAddGridFromTransaction();
           yield return new CommandAddGridFromDataProvider();
           yield return new CommandAddGridFromSDT();
           yield return new CommandAddAttributesFromTransaction();
           yield return new CommandAddAttributesFromDataProvider();
           yield return new CommandAddAttributesFromSDT();
		   yield return new CommandAddSDT();
		   yield return new CommandAddMultipleSelection();
       }

       /// <summary>
       /// A null or empty list adds nothing, not even an empty attributes node; otherwise one
       /// AttributesNode is attached first, then candidates are added to it in list order.
       /// </summary>
       internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
       {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
	            AttributesNode attributesNode = new AttributesNode(this, this.FormDesignerPart);
                AddNewChild(attributesNode);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, attributesNode, useAttributes);
                }
            }
       }
       /// <summary>
       /// The parent is taken to be a BaseGridNode, since the as-cast result is dereferenced
       /// without a null check.
       /// </summary>
       private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
       {
           SDTVariableNode sdtVariableNode=null;
           VariableNode varNode = null;
           AttributeNode attNode = null;
            //From grid's SDT
            if (((Parent as BaseGridNode).GridSDT != null))
            {
                sdtVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariableNode.SDT = ((Parent as BaseGridNode).GridSDT);
                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                sdtVariableNode.Field = att.Field;
                atts.AddNewChild(sdtVariableNode);
                return;
            }
            if (useAttributes == true)
            {
                // Candidates not based on an attribute are dropped here rather than falling back
                // to a variable node.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    attNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attNode.CandidateInternalName = att.CandidateInternalName;
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(attNode);
                }
                return;
            }

            varNode = new VariableNode(atts, atts.FormDesignerPart);
            varNode.CandidateInternalName = att.CandidateInternalName;
            varNode.BasedOn = att.BasedOn;
            varNode.Visible = att.VisibleDefault;
            // Both load flags are set when the grid has both a transaction and a data provider.
            if ((Parent as BaseGridNode).BaseTrn != null)
                varNode.LoadFromAttribute = true;
            if ((Parent as BaseGridNode).DataProvider != null)
                varNode.LoadFromDataProvider = true;
            atts.AddNewChild(varNode);
       }

       public override int GetHelpPageId()
       {
           return 20120;
       }


   }
}
