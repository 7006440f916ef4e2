/*
 * Represents a free-style section in the designer tree. It offers eight fixed add-commands and can
 * fill itself from a list of attributes. InferGridContentFromAttributes adds one AttributesNode
 * child. AddAttribute then adds one child to that node per attribute. The kind of child depends on
 * the parent grid's SDT, BaseTrn and DataProvider and on the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Exceptions;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Search;
using Jalnora.SELDAZO.ObjectDesigner.Supported;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Descriptor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Handlers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// A new set of command instances is yielded lazily on each enumeration, always in this
		/// order.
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
		/// A null or empty list adds nothing, so no empty AttributesNode appears. Otherwise exactly
		/// one AttributesNode is added, with at most one child per candidate, in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode node = new AttributesNode(this, base.FormDesignerPart);
				base.AddNewChild(node);
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, node, useAttributes);
				}
			}
		}

		/// <summary>
		/// Requires Parent to be a BaseGridNode, because every branch reads grid properties through
		/// that cast.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// A grid SDT takes precedence over useAttributes. Each candidate then becomes an
			// SDTVariableNode bound to that SDT and the candidate's field.
			if ((base.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode vn = new SDTVariableNode(atts, atts.FormDesignerPart);
				vn.SDT = (base.Parent as BaseGridNode).GridSDT;
				vn.CandidateInternalName = att.CandidateInternalName;
				vn.Field = att.Field;
				atts.AddNewChild(vn);
				return;
			}
			// With useAttributes set, candidates not based on an Attribute produce no node and are
			// dropped.
			if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode node = new AttributeNode(atts, atts.FormDesignerPart);
					node.CandidateInternalName = att.CandidateInternalName;
					node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					node.Visible = att.VisibleDefault;
					atts.AddNewChild(node);
				}
				return;
			}
			VariableNode node2 = new VariableNode(atts, atts.FormDesignerPart);
			node2.CandidateInternalName = att.CandidateInternalName;
			node2.BasedOn = att.BasedOn;
			node2.Visible = att.VisibleDefault;
			// The two load flags are set independently, so both are true when the grid has a
			// BaseTrn and a DataProvider.
			if ((base.Parent as BaseGridNode).BaseTrn != null)
			{
				node2.LoadFromAttribute = true;
			}
			if ((base.Parent as BaseGridNode).DataProvider != null)
			{
				node2.LoadFromDataProvider = true;
			}
			atts.AddNewChild(node2);
		}

		/// <summary>
		/// Constant per node type, so every instance returns the same help page.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20120;
		}

	}
}
