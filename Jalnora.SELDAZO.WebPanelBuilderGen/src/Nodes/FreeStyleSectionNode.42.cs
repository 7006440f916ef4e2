/*
 * A designer node for a free-style layout section that lists the commands it offers and fills a
 * grid section from candidate attributes. InferGridContentFromAttributes adds one AttributesNode
 * child and then one child per candidate, whose kind depends on the parent grid's state and the
 * useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.UI.Framework.Forms;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Gui;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;

using Artech.Common.Options;
using System.Collections;



using Jalnora.SELDAZO.Common.Forms.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls.WC.LayoutControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", typeof(Icons), "Layout", false, InternalNameVisible = false)]	
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{

		/// <summary>
		/// Lazy iterator that creates a fresh set of the eight command objects on every
		/// enumeration.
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

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{

			// A null or empty list adds nothing, not even the AttributesNode container.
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
		/// Requires Parent to be a BaseGridNode, or the cast yields null and the property access
		/// throws. A parent GridSDT takes precedence over useAttributes, so an SDT-backed grid
		/// always gets SDT variable nodes.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdt.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdt.CandidateInternalName = att.CandidateInternalName;
				sdt.Field = att.Field;
				atts.AddNewChild(sdt);
			}
			else if (useAttributes)
			{
				// Only attribute-based candidates are added here; others are silently dropped when
				// useAttributes is true.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attN = new AttributeNode(atts, atts.FormDesignerPart);
					attN.CandidateInternalName = att.CandidateInternalName;
					attN.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attN.Visible = att.VisibleDefault;

					atts.AddNewChild(attN);
				}
			}
			else
			{

				VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;

				// The transaction and data provider checks are independent, so both load flags can
				// end up set.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}

				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}

				atts.AddNewChild(var);

			}
		}

		#region BasicMethods

		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20120;
		}

		#endregion

	}
}
