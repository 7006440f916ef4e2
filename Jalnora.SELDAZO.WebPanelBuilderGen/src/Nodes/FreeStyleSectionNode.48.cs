/*
 * Builds a free-style section node for a grid designer: it lists the commands the section offers
 * and turns a list of candidate attributes into child nodes. InferGridContentFromAttributes adds
 * one AttributesNode under this section, and AddAttribute adds one child to it for each candidate.
 * The kind of child depends on the parent, which AddAttribute expects to be a BaseGridNode: an SDT
 * field node, an attribute node or a variable node.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Language.Common;
using Artech.Architecture.Language.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.BuildingBlocks.Common;
using Artech.GXplorer.Common.Controls;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderUI.Util;
using Jalnora.SELDAZO.WebPanelBuilder.Util;
using Artech.Common.Framework.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using SELDAZO.Packages.Editors.UI.Util;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{
		public override int GetHelpPageId() { return 20120; }

		/// <summary>
		/// Being an iterator, each enumeration creates new command instances rather than reusing
		/// earlier ones.
		/// </summary>
		public IEnumerable<K2B.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Commands.CommandAddGridFromTransaction();
			yield return new Commands.CommandAddGridFromDataProvider();
			yield return new Commands.CommandAddGridFromSDT();
			yield return new Commands.CommandAddAttributesFromTransaction();
			yield return new Commands.CommandAddAttributesFromDataProvider();
			yield return new Commands.CommandAddAttributesFromSDT();
			yield return new Commands.CommandAddSDT();
			yield return new Commands.CommandAddMultipleSelection();
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null)
			{
				// A null or empty list adds no AttributesNode at all, so the section gets no empty
				// attributes container.
				if (candidateAttributes.Count > 0)
				{
					AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
					this.AddNewChild(atts);

					foreach (AbstractAttribute att in candidateAttributes)
					{
						AddAttribute(att, atts, useAttributes);
					}
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdt = null;
			VariableNode var = null;
			AttributeNode attr = null;

			// An SDT grid takes precedence over useAttributes, so every candidate becomes an SDT
			// field node even when attributes were requested.
			if ((this.Parent as BaseGridNode).GridSDT != null) //the grid is of SDT
			{
				sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdt.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdt.CandidateInternalName = att.CandidateInternalName;
				sdt.Field = att.Field;
				atts.AddNewChild(sdt);
			}
			else
			{
				if (useAttributes)
				{
					// When attributes are requested, candidates based on anything other than an
					// attribute are skipped and add no child.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						attr = new AttributeNode(atts, atts.FormDesignerPart);
						attr.CandidateInternalName = att.CandidateInternalName;
						attr.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attr.Visible = att.VisibleDefault;
						atts.AddNewChild(attr);
					}
					// Returning here keeps attribute mode from also falling through to create a
					// variable node.
					return;
				}

				var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				// These two checks are independent, so a grid with both a transaction and a data
				// provider sets both load flags on the variable.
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
	}
}
