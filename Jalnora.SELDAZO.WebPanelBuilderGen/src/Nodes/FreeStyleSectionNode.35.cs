/*
 * Models a free-style section in a designer tree, offering commands to add grids, attributes, SDTs
 * and multiple selection. It can also fill itself from a list of candidate attributes. It adds one
 * AttributesNode and gives it one child per attribute. The kind of each child depends on the
 * parent grid's SDT, transaction and data provider, and on the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Essentials;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.TypeDefinitions;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Images;
using Jalnora.SELDAZO.ObjectDesigner.Navigator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Builder = Jalnora.SELDAZO.ObjectDesigner.DefinitionBuilder.Builder;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		#region Commands

		/// <summary>
		/// Commands are yielded lazily in this fixed order, and each enumeration builds fresh
		/// command instances.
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

		#endregion

		#region Methods

		/// <summary>
		/// A null or empty list adds nothing, not even the AttributesNode; otherwise one
		/// AttributesNode is attached before its children are created.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);
				AddNewChild(atts);

				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}
		}

		/// <summary>
		/// Cases are tried in order: a grid SDT wins over everything, then useAttributes false
		/// makes a variable, else only attribute-based entries become AttributeNodes. For example,
		/// useAttributes true with a non-attribute BasedOn adds no child.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode node = new SDTVariableNode(atts, atts.FormDesignerPart);
				node.SDT = (Parent as BaseGridNode).GridSDT;
				node.CandidateInternalName = att.CandidateInternalName;
				node.Field = att.Field;

				atts.AddNewChild(node);
			}
			else if (!useAttributes)
			{
				VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
                varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;

				// Both load flags can end up true when the parent grid has a transaction and a
				// data provider.
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}

				if ((Parent as BaseGridNode).DataProvider != null)
				{
					varNode.LoadFromDataProvider = true;
				}

				atts.AddNewChild(varNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode node = new AttributeNode(atts, atts.FormDesignerPart);
				node.CandidateInternalName = att.CandidateInternalName;
				// The attribute is referenced by the object key from BasedOn.
				node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);

				node.Visible = att.VisibleDefault;

				atts.AddNewChild(node);
			}
		}

		#endregion

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			// FreeStyleSection
			return 20120;
		}


	}
}
