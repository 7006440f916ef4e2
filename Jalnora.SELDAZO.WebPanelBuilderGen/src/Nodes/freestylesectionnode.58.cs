/*
 * Defines a designer node for a free-style section that offers commands to add grids, attributes,
 * SDTs and multiple selection, and builds grid content from candidate attributes.
 * InferGridContentFromAttributes creates one attributes container under this node and passes each
 * candidate to AddAttribute. AddAttribute reads the parent grid node's SDT, transaction and data
 * provider to choose which kind of child node to create, so it expects the parent to be a
 * BaseGridNode.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Grid;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Web;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UISupport;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons),
		 InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// Each enumeration yields eight commands and creates new command instances every time.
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
			SDTVariableNode sdtVar = null;
			VariableNode variable = null;
			AttributeNode attNode = null;
			// An SDT on the parent grid takes precedence over useAttributes, so every candidate
			// becomes an SDT variable bound to the candidate's field.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtVar = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				sdtVar.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				atts.AddNewChild(sdtVar);
				return;
			}
			if (useAttributes)
			{
				// In attribute mode, candidates not based on an attribute are skipped, so the
				// container can end up with fewer children than there were candidates.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attNode = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
					attNode.CandidateInternalName = att.CandidateInternalName;
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attNode);
				}
				return;
			}
			// Otherwise each candidate becomes a variable with the same base, and both load flags
			// are set when the parent has a transaction and a data provider.
			variable = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
			variable.CandidateInternalName = att.CandidateInternalName;
			variable.BasedOn = att.BasedOn;
			variable.Visible = att.VisibleDefault;
			if ((this.Parent as BaseGridNode).BaseTrn != null)
			{
				variable.LoadFromAttribute = true;
			}
			if ((this.Parent as BaseGridNode).DataProvider != null)
			{
				variable.LoadFromDataProvider = true;
			}
			atts.AddNewChild(variable);
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}

	}
}
