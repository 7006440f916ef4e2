/*
 * Builds the design-time content of a free-style section and lists the commands it offers.
 * InferGridContentFromAttributes adds a single AttributesNode container under this node and passes
 * each candidate to AddAttribute. AddAttribute picks the kind of child node from the state of the
 * parent grid and from the useAttributes flag. This node's Parent must be a BaseGridNode, or the
 * casts in AddAttribute throw.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region FreeStyleSectionNode
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {

		#region IGetCommands Members

		/// <summary>
		/// The commands are yielded lazily in this order, and each enumeration creates new command
		/// instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();

			yield return new CommandAddGridFromDataProvider();

			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();

			yield return new CommandAddAttributesFromDataProvider();

			yield return new CommandAddAttributesFromSDT();

			// remaining commands
			yield return new CommandAddSDT();

			yield return new CommandAddMultipleSelection();
		}
		#endregion

		#region Infer gridContent Node
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even the container, so no empty
			// AttributesNode is created.
			if (candidateAttributes != null)
			{
				if (candidateAttributes.Count > 0)
				{
					// creates AttributesNode node container. 

					AttributesNode root = new AttributesNode(this, this.FormDesignerPart);
					base.AddNewChild(root);

					//create a SDTVariableNode/AttributeNode/VariableNode nodes
					foreach (AbstractAttribute attribute in candidateAttributes)
					{
						this.AddAttribute(attribute, root, useAttributes);
					}
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			//grid based on SDT: SDTVariableNode
			if (((BaseGridNode)this.Parent).GridSDT != null)
			{
				SDTVariableNode sdtVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
				sdtVariableNode.SDT = ((BaseGridNode)this.Parent).GridSDT;

				//add nodes.
				sdtVariableNode.Field = att.Field;

				atts.AddNewChild(sdtVariableNode);
			}
			else
			{
				if (useAttributes)
				{
					// Candidates not based directly on an attribute are skipped here, so the
					// container can hold fewer children than there were candidates.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
						attNode.CandidateInternalName = att.CandidateInternalName;
						attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;

						atts.AddNewChild(attNode);
					}
				}
				else
				{
					//VariableNode -BasedOn TransactionAttribute/DataProviderAttribute VariableNode
					VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
					variableNode.CandidateInternalName = att.CandidateInternalName;
					variableNode.BasedOn = att.BasedOn;
					variableNode.Visible = att.VisibleDefault;

					// The two load flags are independent: a grid with both a base transaction and
					// a data provider sets both, and a grid with neither sets neither.
					if (((BaseGridNode)this.Parent).BaseTrn != null)
					{
						variableNode.LoadFromAttribute = true;
					}

					if (((BaseGridNode)this.Parent).DataProvider != null)
					{
						variableNode.LoadFromDataProvider = true;
					}

					atts.AddNewChild(variableNode); //add nodes.
				}
			}
		}

		#endregion

		#region IBaseDesignerNode Members

		public override int GetHelpPageId()
		{
			return 20120;
		}

		#endregion
	}
	#endregion
}
