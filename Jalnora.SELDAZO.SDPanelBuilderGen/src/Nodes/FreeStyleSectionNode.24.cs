/*
 * Defines the designer node for the section inside a free-style grid. It hands layout rendering to
 * its AttributesNode child. When asked to infer content, it builds one such child from candidate
 * attributes. A candidate becomes an SDT collection field when the parent grid has a GridSDT, or a
 * variable when useAttributes is false. Otherwise it becomes an attribute node only if it is based
 * on a knowledge-base attribute; the rest are skipped.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null when there is no AttributesNode child.
        /// </summary>
        internal string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
			AttributesNode AttNode = base.GetChildByType<AttributesNode>();
			if (AttNode != null)
				return AttNode.GetLayout(s, layoutRoot);
			return null;
        }

		/// <summary>
		/// Does nothing for null or empty input. Otherwise the new AttributesNode is filled with
		/// all candidates first and attached with AddNewChild only afterwards.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributes = new AttributesNode(this, base.FormDesignerPart);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, attributes, useAttributes);
                }
				
				base.AddNewChild(attributes);
			}


		}

        /// <summary>
        /// Expects the parent to be a BaseGridNode, since GridSDT is read through that cast.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
			//the grid is based on a collection: every field is a collection field
			if ((base.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVar.SDT = (base.Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				atts.AddNewChild(sdtVar);
				return;
			}

			if (!useAttributes)
			{
				VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(var);
				return;
			}

			// With useAttributes true and no SDT, a candidate not based on an attribute adds no
			// node at all.
			if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode att1 = new AttributeNode(atts, atts.FormDesignerPart);
				// The attribute reference is built from the candidate's object key, cast to
				// EntityKey.
				att1.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
				att1.Visible = att.VisibleDefault;
				att1.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(att1);
			}
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
