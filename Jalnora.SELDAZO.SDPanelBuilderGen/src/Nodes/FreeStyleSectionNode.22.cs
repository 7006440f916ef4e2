/*
 * Represents the section inside a free-style grid that owns an AttributesNode holding the grid's
 * fields. InferGridContentFromAttributes fills a new AttributesNode from a list of candidate
 * attributes. For each candidate it picks an SDT variable, a KB attribute or a variable node,
 * depending on the parent grid and the useAttributes flag. GetLayout later hands layout generation
 * to the AttributesNode.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Udm.Framework;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	[NodeDefinition( "FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof( LanviRa.Resources.Icons ), InternalNameVisible = false )]
	internal class FreeStyleSectionNode : BaseDesignerNode
	{
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal String GetLayout( LayoutSize s, XmlNode layoutRoot )
		{
			// Returns null, not an empty string, when no AttributesNode exists; the grid node's
			// Append then adds nothing.
			AttributesNode atts = base.GetChildByType<AttributesNode>();
			if ( atts != null )
				return atts.GetLayout( s, layoutRoot );
			return null;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void InferGridContentFromAttributes( List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing. Otherwise one new AttributesNode gets a child per
			// candidate and is attached to this section only after the loop.
			if ( candidateAttributes != null && candidateAttributes.Count > 0 )
			{
				AttributesNode atts = new AttributesNode( this, this.FormDesignerPart );

				foreach ( AbstractAttribute candidateAttribute in candidateAttributes )
				{
					AddAttribute( candidateAttribute, atts, useAttributes );
				}

				this.AddNewChild( atts );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void AddAttribute( AbstractAttribute att, AttributesNode atts, bool useAttributes )
		{
			// The parent must be a BaseGridNode. The GridSDT check comes first, so a grid with an
			// SDT always gets SDTVariableNode children and useAttributes is ignored.
			if ( ( this.Parent as BaseGridNode ).GridSDT != null )
			{
				SDTVariableNode sdtVarNode = new SDTVariableNode( atts, atts.FormDesignerPart );
				sdtVarNode.SDT = ( this.Parent as BaseGridNode ).GridSDT;
				sdtVarNode.CandidateInternalName = att.CandidateInternalName;
				sdtVarNode.Field = att.Field;
				atts.AddNewChild( sdtVarNode );
			}
			else if ( useAttributes )
			{
				// With useAttributes set, only candidates based on a KB attribute produce a node,
				// and any other candidate is skipped. For example, three candidates of which one
				// is attribute-based give one child.
				if ( att.BasedOn.BasedOn == BasedOnType.Attribute )
				{
					AttributeNode attNode = new AttributeNode( atts, atts.FormDesignerPart );
					attNode.Attribute = new KBObjectReference( (EntityKey)att.BasedOn.ObjKey );
					attNode.Visible = att.VisibleDefault;
					attNode.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild( attNode );
				}
			}
			else
			{
				// Without useAttributes, every candidate becomes a VariableNode that keeps the
				// candidate's BasedOn, whatever it refers to.
				VariableNode varNode = new VariableNode( atts, atts.FormDesignerPart );
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild( varNode );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
