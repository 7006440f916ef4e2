/*
 * Represents a free-style section node in the designer. It offers commands for adding grids,
 * attributes, SDTs and multiple selection, and it can fill itself from a list of candidate
 * attributes. InferGridContentFromAttributes creates one AttributesNode child and passes each
 * candidate to AddAttribute. AddAttribute chooses the child node type from the parent grid's
 * state. The parent must be a BaseGridNode, because AddAttribute reads its GridSDT, BaseTrn and
 * DataProvider.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// Yields a fresh command instance on each enumeration, always in this fixed order.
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
			// A null or empty list adds nothing, not even the AttributesNode container.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					this.AddAttribute(att, atts, useAttributes);
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sv = null;
			VariableNode attr = null;
			AttributeNode attVar = null;
			// A parent grid bound to an SDT takes precedence, so useAttributes only matters when
			// GridSDT is null.
			if ((this.Parent as BaseGridNode).GridSDT == null)
			{
				if (useAttributes)
				{
					// With useAttributes set, candidates not based on an attribute are skipped
					// without adding any node.
					if (att.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.ATTRIBUTE)
					{
						attVar = new AttributeNode(atts, atts.FormDesignerPart);
						attVar.CandidateInternalName = att.CandidateInternalName;
						attVar.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attVar.Visible = att.VisibleDefault;
						atts.AddNewChild(attVar);
					}
				}
				else
				{
					attr = new VariableNode(atts, atts.FormDesignerPart);
					attr.CandidateInternalName = att.CandidateInternalName;
					attr.BasedOn = att.BasedOn;
					attr.Visible = att.VisibleDefault;
					// Both load flags are set when the parent grid has both a base transaction and
					// a data provider.
					if ((this.Parent as BaseGridNode).BaseTrn != null)
					{
						attr.LoadFromAttribute = true;
					}
					if ((this.Parent as BaseGridNode).DataProvider != null)
					{
						attr.LoadFromDataProvider = true;
					}
					atts.AddNewChild(attr);
				}
			}
			else
			{
				sv = new SDTVariableNode(atts, atts.FormDesignerPart);
				sv.CandidateInternalName = att.CandidateInternalName;
				sv.Field = att.Field;
				sv.SDT = (this.Parent as BaseGridNode).GridSDT;
				atts.AddNewChild(sv);
			}
		}

	}
}
