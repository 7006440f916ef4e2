/*
 * Models the column list of a grid in the form designer. It limits which kinds of child node can
 * be added, based on the enclosing grid. It fills the list from candidate attributes by creating
 * SDT-field, variable or attribute child nodes. It renders both web form outputs by joining its
 * children's outputs in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Services.InlineEditing;
using Jalnora.Core.UI.Framework.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]

	public class GridColumnsNode : BaseDesignerNode,
											 IWebFormGenerator,
											 IAbstractWebFormGenerator
	{
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection node, only action, combo and variable columns are
			// offered, with no attribute or SDT columns.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// An SDT-based grid takes SDT variable columns instead of attribute columns.
				if ((this.Parent as GridNode).GridSDT != null)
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
					this.AddAttribute(att, useAttributes);
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// The SDT check runs first, so in an SDT grid every candidate becomes an SDT field
			// column and useAttributes is ignored.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				// grid from sdt
				SDTVariableNode sdtVar = new SDTVariableNode(this, this.FormDesignerPart);
				sdtVar.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				this.AddNewChild(sdtVar);
				return;
			}

			{
				if (!useAttributes)
				{
					// Both load flags below can be set if the parent grid has a base transaction
					// and a data provider.
					VariableNode var = new VariableNode(this, this.FormDesignerPart);
					var.BasedOn = att.BasedOn;
					var.Visible = att.VisibleDefault;
					var.CandidateInternalName = att.Name;

					// grid from bc
					if ((this.Parent as BaseGridNode).BaseTrn != null)
						var.LoadFromAttribute = true;

					if ((this.Parent as BaseGridNode).DataProvider != null)
						var.LoadFromDataProvider = true;

					this.AddNewChild(var);
				}
				else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					// This runs only when useAttributes is true, and a candidate not based on an
					// attribute then adds no column.
					AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					this.AddNewChild(attNode);
				}
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			{
				// The foreach casts each child, so every child must implement IWebFormGenerator;
				// outputs are joined in child order with no separator.
				foreach (IWebFormGenerator node in this.Children)
				{
					{
						sb.Append(node.GetWebForm(webFormPart));
					}
				}
			}
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			{
				// As in GetWebForm, but every child must implement IAbstractWebFormGenerator.
				foreach (IAbstractWebFormGenerator node in this.Children)
				{
					{
						sb.Append(node.GetAbstractWebForm(webFormPart));
					}
				}
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}
	}
}
