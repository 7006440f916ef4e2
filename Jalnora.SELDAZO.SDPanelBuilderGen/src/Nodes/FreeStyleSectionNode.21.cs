/*
 * Holds the content of a free-style grid. Layout is delegated to a child AttributesNode.
 * InferGridContentFromAttributes builds that AttributesNode from candidate attributes, turning
 * each candidate into an SDT variable node, an attribute node or a variable node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	class FreeStyleSectionNode : BaseDesignerNode
	{
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var atts = GetChildByType<AttributesNode>();
			// Returns null when the section has no AttributesNode.
			return atts?.GetLayout(s, layoutRoot);
		}

		/// <summary>
		/// A null or empty candidate list leaves the section unchanged. Otherwise every child is
		/// added to the new AttributesNode before that node is attached to the section.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				var atts = new AttributesNode(this, this.FormDesignerPart);
				foreach (var att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
				this.AddNewChild(atts);
			}
		}

		/// <summary>
		/// The parent must be a BaseGridNode, or the cast yields null and the GridSDT access
		/// throws. A grid SDT takes precedence over useAttributes. When useAttributes is set,
		/// candidates not based on an attribute are dropped, with no node added for them.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode var = new SDTVariableNode(atts, atts.FormDesignerPart);
				var.SDT = (this.Parent as BaseGridNode).GridSDT;
				var.CandidateInternalName = att.CandidateInternalName;
				var.Field = att.Field;
				atts.AddNewChild(var);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attr = new AttributeNode(atts, atts.FormDesignerPart);
					attr.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attr.Visible = att.VisibleDefault;
					attr.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(attr);
				}
			}
			else
			{
				VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(var);
			}

		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
