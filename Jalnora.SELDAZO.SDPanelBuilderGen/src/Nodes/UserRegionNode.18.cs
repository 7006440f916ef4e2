/*
 * Builds the layout markup for a user region as a table named after its "UserRegion" control. If
 * the current layout already holds a table with that name, its inner content is kept; otherwise a
 * one-cell table with a placeholder text block is emitted. The table wrapper is always regenerated
 * around either content.
 */
using System;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These control ids are the ones GetLayout resolves through GetControlNameFromId to name the
	/// wrapper table and the placeholder text block.
	/// </summary>
	[ControlDef("PlaceHolderTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ExecutionAndDesign, "I_PlaceHolderTextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false , "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ExecutionAndDesign, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		#region ISDLayoutGenerator
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// This layout may be null, in which case the placeholder path below is used.
			XmlNode layoutFrom = (this.FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
			StringBuilder builder = new StringBuilder();
			string controlName = (string)this.GetControlNameFromId("UserRegion");

			builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(controlName, null, null));

			XmlNode srcNode = null;
			if (layoutFrom != null)
			{
				// SelectSingleNode returns the first matching descendant, so if two tables share
				// this name only the first one's content is reused.
				srcNode = layoutFrom.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName)); // must be unique.
			}
			if (srcNode!=null)
			{
				// Only InnerXml is copied, because BeginTable and EndTable already write the outer
				// table element.
				builder.Append(srcNode.InnerXml);
			}
			else
			{
				// Reached when there is no current layout or no matching table.
				builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
				builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());
				builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.TextBlock(GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, Helpers.InvisibleModeEnum.CollapseSpace, false, null));
				builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
				builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
			}

			builder.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
			return builder.ToString();
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19931;
		}
		#endregion
	}
}
