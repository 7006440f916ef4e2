/*
 * Builds the content of a free-style section in the designer and lists the eight commands the
 * section offers. InferGridContentFromAttributes creates one attributes node under this section.
 * It then passes each candidate to AddAttribute, which picks the kind of child from the parent
 * grid: an SDT variable, an attribute node or a variable. The parent is cast to BaseGridNode, so
 * it must be one whenever candidates are given.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
        /// <summary>
        /// Iterator method, so a new set of command instances is created, in this fixed order, each
        /// time the sequence is enumerated.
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

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even an empty attributes node.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attNode = new AttributesNode(this, base.FormDesignerPart);
				base.AddNewChild(attNode);
				foreach (AbstractAttribute item in candidateAttributes)
				{
					AddAttribute(item, attNode, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtvar = null;
			VariableNode var = null;
			AttributeNode attNode = null;
			// An SDT on the parent grid takes precedence over useAttributes, so every candidate
			// becomes an SDT variable bound to its field.
			if ((base.Parent as BaseGridNode).GridSDT != null)
			{
				sdtvar = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtvar.SDT = (base.Parent as BaseGridNode).GridSDT;
				sdtvar.CandidateInternalName = att.CandidateInternalName;
				sdtvar.Field = att.Field;
				atts.AddNewChild(sdtvar);
			}
			else if (useAttributes)
			{
				// In attribute mode, candidates not based on an attribute are skipped without
				// adding anything.
				if (att.BasedOn.BasedOn != BasedOnType.Attribute)
				{
					return;
				}
				attNode = new AttributeNode(atts, atts.FormDesignerPart);
				attNode.CandidateInternalName = att.CandidateInternalName;
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				atts.AddNewChild(attNode);
			}
			else
			{
				var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				// Both load flags are set independently, so a grid with both a transaction and a
				// data provider sets both.
				if ((base.Parent as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if ((base.Parent as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}
				atts.AddNewChild(var);
			}
		}

		public override int GetHelpPageId()
		{
			// A constant value that is the same for every instance of this node.
			return 20120;
		}
	}

}
