/*
 * Describes a free-style section node in the web panel builder's designer, which offers a fixed
 * set of add commands and can fill itself from a list of candidate attributes.
 * InferGridContentFromAttributes creates one child attributes node and passes each candidate to
 * AddAttribute. AddAttribute reads the parent grid's SDT, transaction and data provider to decide
 * which kind of child node to build for each candidate.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region FreeStyle Section Node

	#region Designer Node

	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// The commands are yielded lazily, one new instance per enumeration, and in the order
		/// written here.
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


		internal void InferGridContentFromAttributes(List<ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even an empty attributes node.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				// Each call with candidates adds a new attributes node, so calling twice leaves
				// two sibling nodes.
				this.AddNewChild(atts);

				foreach (ObjectDesigner.AbstractAttribute att in candidateAttributes)
				{
					this.AddAttribute(att, atts, useAttributes);
				}
			}
		}

		private void AddAttribute(ObjectDesigner.AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtVariable;
			VariableNode variable;
			AttributeNode attribute;

			// This expects the section's Parent to be a BaseGridNode. An SDT on the grid takes
			// precedence, so useAttributes is ignored for SDT grids.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.Field = att.Field;

				atts.AddNewChild(sdtVariable);
			}
			else
			{
				if (useAttributes)
				{
					// Candidates not based on an attribute are skipped and produce no child node
					// when useAttributes is true.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						attribute = new AttributeNode(atts, atts.FormDesignerPart);
						attribute.CandidateInternalName = att.CandidateInternalName;
						attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attribute.Visible = att.VisibleDefault;

						atts.AddNewChild(attribute);
					}
				}
				else
				{
					variable = new VariableNode(atts, atts.FormDesignerPart);
					variable.CandidateInternalName = att.CandidateInternalName;
					variable.BasedOn = att.BasedOn;
					variable.Visible = att.VisibleDefault;

					// Both load flags are set independently, so a grid with both a transaction and
					// a data provider sets both.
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
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}

	#endregion

	#endregion //FreeStyle Section Node
}
