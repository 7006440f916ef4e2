/*
 * Holds the content of a free-style grid. It delegates its layout to its AttributesNode child and
 * builds that child from candidate attributes. InferGridContentFromAttributes creates one
 * AttributesNode, fills it through AddAttribute and only then attaches it. AddAttribute decides
 * which kind of node to create from the parent grid's GridSDT and the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Main;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Common.Properties;
using Artech.Architecture.Common.Entities;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Returns null when there is no AttributesNode child; the calling grid appends that null
		/// as nothing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			AttributesNode atts = GetChildByType<AttributesNode>();
			if (atts != null)
				return atts.GetLayout(s, layoutRoot);

			return null;
		}

		/// <summary>
		/// A null or empty list adds no child at all, so no empty AttributesNode is created. The
		/// child nodes are added before the container is attached to this section.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode childAttributes = new AttributesNode(this, this.FormDesignerPart);
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, childAttributes, useAttributes);

				this.AddNewChild(childAttributes);
			}
		}

		/// <summary>
		/// The parent grid's GridSDT takes precedence: when it is set, an SDTVariableNode is
		/// created whatever useAttributes is. Otherwise, with useAttributes, only attributes whose
		/// BasedOn kind is Attribute produce a node, and any other kind is skipped. Without
		/// useAttributes, every entry becomes a VariableNode that copies BasedOn.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtvars;
			VariableNode vars;
			AttributeNode attnodes;

			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtvars = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtvars.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtvars.CandidateInternalName = att.CandidateInternalName;
				sdtvars.Field = att.Field;
				atts.AddNewChild(sdtvars);
			}
			else
			{
				if (useAttributes)
				{
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						attnodes = new AttributeNode(atts, atts.FormDesignerPart);
						attnodes.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attnodes.Visible = att.VisibleDefault;
						attnodes.CandidateInternalName = att.CandidateInternalName;
						atts.AddNewChild(attnodes);
					}
				}
				else
				{
					vars = new VariableNode(atts, atts.FormDesignerPart);
					vars.BasedOn = att.BasedOn;
					vars.Visible = att.VisibleDefault;
					vars.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(vars);
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
