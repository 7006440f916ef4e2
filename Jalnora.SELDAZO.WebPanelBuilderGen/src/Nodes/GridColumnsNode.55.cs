/*
 * Models a grid's column list in a designer tree. It decides which child node kinds the list may
 * hold, fills the list from candidate attributes, and builds web form text by joining what each
 * child produces. The child kinds offered depend on whether the grandparent is a
 * multiple-selection node or the parent grid has a GridSDT. The node made for each attribute also
 * depends on the grid's BaseTrn and DataProvider. GetWebForm and GetAbstractWebForm only delegate,
 * so all markup comes from the children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection node only actions, combos and variables are offered, with
			// no attribute or SDT field columns.
			if (this.Parent.Parent != null && this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// An SDT grid offers SDT variable columns in place of attribute columns, and
				// variables, actions and combos are offered either way.
				if ((this.Parent as GridNode).GridSDT != null)
				{
					yield return typeof(SDTVariableNode);
				}
				else
				{
					yield return typeof(AttributeNode);
				}
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{

			// A null or empty list adds no children.
			if (null != candidateAttributes && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute attribute in candidateAttributes)
				{
					AddAttribute(attribute, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode sd;
			VariableNode vr;
			AttributeNode at;
			// The branches are checked in order. An SDT grid always gets SDT field nodes and
			// ignores useAttributes. Otherwise useAttributes adds a node only for attributes based
			// on an attribute and skips the rest. Otherwise a variable node is made.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				//Is a SDT variable.
				sd = new SDTVariableNode(this, this.FormDesignerPart);
				sd.SDT = (this.Parent as BaseGridNode).GridSDT;
				sd.CandidateInternalName = att.CandidateInternalName;
				sd.Field = att.Field;
				this.AddNewChild(sd);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					at = new AttributeNode(this, this.FormDesignerPart);
					at.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					at.Visible = att.VisibleDefault;
					this.AddNewChild(at);
				}
			}
			else
			{
				vr = new VariableNode(this, this.FormDesignerPart);
				vr.BasedOn = att.BasedOn;
				vr.Visible = att.VisibleDefault;
				vr.CandidateInternalName = att.Name;
				// Both load flags are set when the grid has a base transaction and a data
				// provider.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					vr.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					//Variable from data provider.
					vr.LoadFromDataProvider = true;
				}
				this.AddNewChild(vr);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Children are visited in their current order, so the markup follows that order, and
			// each child must implement the interface the loop casts to.
			foreach (IWebFormGenerator node in this.Children)
			{
				sb.Append(node.GetWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IAbstractWebFormGenerator node in this.Children)
			{
				sb.Append(node.GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}
	}
}
