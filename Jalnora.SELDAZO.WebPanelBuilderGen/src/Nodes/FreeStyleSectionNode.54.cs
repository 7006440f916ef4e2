/*
 * Defines the designer node for a free-style section: it offers commands that add grids,
 * attributes, SDTs and multiple selection, and it can turn a list of candidate attributes into
 * child nodes. InferGridContentFromAttributes creates one AttributesNode under this node and
 * passes each attribute to AddAttribute. AddAttribute picks the kind of child from the parent
 * grid: an SDT variable when the grid has an SDT, an attribute node when useAttributes is set, and
 * otherwise a variable node flagged by the grid's transaction or data provider.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		#region IGetCommands Members

		/// <summary>
		/// Commands are yielded lazily in the order listed, so each enumeration creates new command
		/// instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();

			yield return new CommandAddGridFromDataProvider();

			yield return new CommandAddGridFromSDT();

			//Add Transaction Attributes
			yield return new CommandAddAttributesFromTransaction();

			//Add Data Provider Attributes
			yield return new CommandAddAttributesFromDataProvider();

			//Add SDT Attributes
			yield return new CommandAddAttributesFromSDT();

			yield return new CommandAddSDT();

			yield return new CommandAddMultipleSelection();
		}

		#endregion

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even the AttributesNode container.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode xAttributesNode = new AttributesNode(this, FormDesignerPart);
				AddNewChild(xAttributesNode);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, xAttributesNode, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// The SDT check comes first, so a grid with an SDT yields SDT variable nodes even when
			// useAttributes is true.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				// Sets Node Name
				SDTVariableNode xNode = new SDTVariableNode(atts, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)atts.FormDesignerPart);
				xNode.SDT = (Parent as BaseGridNode).GridSDT;
				xNode.CandidateInternalName = att.CandidateInternalName;
				xNode.Field = att.Field;
				atts.AddNewChild(xNode);
			}
			else if (useAttributes)
			{
				// With useAttributes set, only attributes based on an Attribute produce a node;
				// any other BasedOn kind is skipped without a child.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					// Sets Node Name
					AttributeNode xNodeAttribute = new AttributeNode(atts, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)atts.FormDesignerPart);
					xNodeAttribute.CandidateInternalName = att.CandidateInternalName;
					xNodeAttribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					xNodeAttribute.Visible = att.VisibleDefault;
					atts.AddNewChild(xNodeAttribute);
				}
			}
			else
			{
				// Sets Node Name
				VariableNode xNode = new VariableNode(atts, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)atts.FormDesignerPart);
				xNode.CandidateInternalName = att.CandidateInternalName;
				xNode.BasedOn = att.BasedOn;
				xNode.Visible = att.VisibleDefault;
				// Both load flags are set when the grid has both a transaction and a data
				// provider.
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					xNode.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != null)
				{
					xNode.LoadFromDataProvider = true;
				}
				atts.AddNewChild(xNode);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
