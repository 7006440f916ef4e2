/*
 * Builds the content of a free-style section in a grid designer and lists the eight commands the
 * section offers. InferGridContentFromAttributes adds one AttributesNode child and passes every
 * candidate to AddAttribute. AddAttribute picks the node kind from the parent grid: an SDT
 * variable when the grid has an SDT, or else an attribute node or a variable node, depending on
 * useAttributes. Parent is read as a BaseGridNode in each case.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using Artech.Common.Controls;  using Artech.Common.Controls.Dialogs;  using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		#region IGetCommands Members

		#region FreeStyleSection Commands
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
		#endregion

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list returns before the AttributesNode is created, so no empty child
			// is added.
			if (candidateAttributes == null || candidateAttributes.Count <= 0)
				return;

			// All candidates share this one AttributesNode, which is attached to the section
			// before the loop fills it.
			AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
			base.AddNewChild(atts);

			foreach (AbstractAttribute candidateAttribute in candidateAttributes)
			{
				AddAttribute(candidateAttribute, atts, useAttributes);
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode svar;
			VariableNode var;
			AttributeNode attAtt;

			// An SDT grid takes precedence over useAttributes; only the name and Field are copied.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				svar = new SDTVariableNode(atts, atts.FormDesignerPart);
				svar.SDT = (this.Parent as BaseGridNode).GridSDT;
				svar.CandidateInternalName = att.CandidateInternalName;
				svar.Field = att.Field;
				atts.AddNewChild(svar);
				return;
			}

			if (useAttributes)
			{
				// Agrego nodo attributo al attributes node.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attAtt = new AttributeNode(atts, atts.FormDesignerPart);
					attAtt.CandidateInternalName = att.CandidateInternalName;
					attAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attAtt.Visible = att.VisibleDefault;

					atts.AddNewChild(attAtt);
				}
			}
			else
			{	// Creo una columna para el attributo.
				var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;

				// Both load flags end up true when the grid has both a transaction and a data
				// provider.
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
		#region implementation of Help

		public override int GetHelpPageId()
		{
			return 20120;
        }
        #endregion
    
   }
}
