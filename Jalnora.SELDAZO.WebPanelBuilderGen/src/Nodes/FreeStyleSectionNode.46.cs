/*
 * Builds the designer node for a free-style section, which offers a fixed set of add commands and
 * can fill itself from candidate attributes. InferGridContentFromAttributes creates one attributes
 * container as a child and passes each candidate to AddAttribute. AddAttribute picks the widget
 * from the parent grid node: an SDT field when the grid has an SDT, an attribute widget when
 * attributes are requested, and otherwise a variable.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// The commands are yielded lazily, and callers enumerate them in the order written here.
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
			// A null or empty list adds nothing, not even an empty attributes container.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(atts);

				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}

		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// The grid's SDT takes precedence over useAttributes, so every candidate becomes an
			// SDT variable bound to its field.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode variable = new SDTVariableNode(atts, atts.FormDesignerPart);
				variable.SDT = ((BaseGridNode)this.Parent).GridSDT;
				variable.CandidateInternalName = att.CandidateInternalName;
				variable.Field = att.Field;
				atts.AddNewChild(variable);
			}
			else if (useAttributes)
			{
				// In this mode, candidates not based on an attribute are skipped, so the container
				// can hold fewer children than there are candidates.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					// Attribute node
					AttributeNode attWidget = new AttributeNode(atts, atts.FormDesignerPart);
					attWidget.CandidateInternalName = att.CandidateInternalName;
					attWidget.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
					attWidget.Visible = att.VisibleDefault;
					atts.AddNewChild(attWidget);
				}
			}
			else
			{
				VariableNode varWidget = new VariableNode(atts, atts.FormDesignerPart);
				varWidget.CandidateInternalName = att.CandidateInternalName;
				varWidget.BasedOn = att.BasedOn;
				varWidget.Visible = att.VisibleDefault;
				// The two load flags are set independently, so a grid with both a transaction and
				// a data provider gets a variable marked with both.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					varWidget.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					varWidget.LoadFromDataProvider = true;
				}
				atts.AddNewChild(varWidget);

			}

		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
