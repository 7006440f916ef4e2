/*
 * Represents a grid's column list in the designer. It decides which child node kinds may be added,
 * builds column nodes from candidate attributes, and renders web form markup by joining its
 * children's output. Both the allowed children and the kind of node built for each attribute
 * depend on the parent grid: whether it sits under a MultipleSelectionNode, whether it has an SDT,
 * and the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using System.Text;
using Artech.Common.Collections;
using Artech.Architecture.Common.Entities;

#region GUI part
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection node, columns may only be actions, combos or variables,
			// never attribute or SDT field columns.
			if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// The parent is cast to GridNode with no null check. A grid with an SDT offers SDT
				// field columns in place of attribute columns.
				if ((Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}


		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no columns.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode sdtNode;
			VariableNode varNode;
			AttributeNode node;

			// The SDT check comes first, so a grid with an SDT gets an SDTVariableNode even when
			// useAttributes is false.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				sdtNode = new SDTVariableNode(this, this.FormDesignerPart);
				sdtNode.SDT = (Parent as BaseGridNode).GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				AddNewChild(sdtNode);
			}
			else if (!useAttributes)
			{
				// The variable is based on the attribute. The two load flags are set on their own,
				// so both can be true when the grid has both a base transaction and a data
				// provider.
				varNode = new VariableNode(this, this.FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;
				if ((Parent as BaseGridNode).BaseTrn != null)
					varNode.LoadFromAttribute = true;
				if ((Parent as BaseGridNode).DataProvider != null)
					varNode.LoadFromDataProvider = true;
				AddNewChild(varNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				// Only attribute-based candidates become columns here; when useAttributes is true,
				// any other candidate is skipped and nothing is added.
				node = new AttributeNode(this, this.FormDesignerPart);
				node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				node.Visible = att.VisibleDefault;
				AddNewChild(node);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Each child is cast to IWebFormGenerator, so a child that lacks it throws
			// InvalidCastException. Output is in child order, with no separator.
			foreach (IWebFormGenerator item in Children)
			{
				sb.Append(item.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The same cast rule applies to IAbstractWebFormGenerator.
			foreach (IAbstractWebFormGenerator item in Children)
			{
				sb.Append(item.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}
	}
}
#endregion
