/*
 * Defines the designer node that sits between a grid node and an AttributesNode. It produces
 * layout text by delegating to its AttributesNode child. It can also build that child from a list
 * of candidate attributes. For each candidate it chooses whether to create an SDT variable node,
 * an attribute node or a variable node, depending on the parent grid's SDT and a caller flag.
 */
using System;
using System.Collections.Generic;

// SDK Headers
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Architecture.UI.Framework.ObjectDesigner;
using Artech.Architecture.UI.Framework.PropertyGrid;
using Artech.Architecture.UI.Framework.Export;
using Artech.Architecture.UI.Framework.Tabs;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Editable;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Panel;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Editable;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Layouts;
using Jalnora.SELDAZO.Common.Service;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Artech.Common.Framework.Selection;
using System.Xml;
using LanviRa.Resources;
using System.Windows.Forms;
using LanviRa.ErrorMessages;



namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Returns null, not an empty string, when no AttributesNode child exists.
		/// </summary>
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			AttributesNode attributes = GetChildByType<AttributesNode>();
			if (attributes != null)
				return attributes.GetLayout(s, layoutRoot);
			return null;
		}

		/// <summary>
		/// Does nothing for a null or empty list. Otherwise it fills a new AttributesNode
		/// completely before attaching it, so each call with candidates adds another AttributesNode
		/// child.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode newAttributes = new AttributesNode(this, FormDesignerPart);

				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, newAttributes, useAttributes);
				}
				this.AddNewChild(newAttributes);
			}
		}

		/// <summary>
		/// The order of checks matters. A non-null GridSDT on the parent wins regardless of
		/// useAttributes. Otherwise useAttributes picks attribute nodes, and when it is false a
		/// variable node copies the candidate's BasedOn.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// Requires the parent to be a BaseGridNode. For any other parent the as-cast gives
			// null and reading GridSDT throws.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode newVar = new SDTVariableNode(atts, atts.FormDesignerPart);
				newVar.SDT = (Parent as BaseGridNode).GridSDT;
				newVar.CandidateInternalName = att.CandidateInternalName;
				newVar.Field = att.Field;
				atts.AddNewChild(newVar);
			}
			else if (useAttributes)
			{
				// With useAttributes true, a candidate not based on an attribute is skipped
				// silently. For example, two candidates where only one is attribute-based yield a
				// single AttributeNode.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode newAtt = new AttributeNode(atts, atts.FormDesignerPart);
					newAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					newAtt.Visible = att.VisibleDefault;
					newAtt.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(newAtt);
				}
			}
			else
			{
				VariableNode xVar = new VariableNode(atts, atts.FormDesignerPart);
				xVar.BasedOn = att.BasedOn;
				xVar.Visible = att.VisibleDefault;
				xVar.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(xVar);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}


	}
}
