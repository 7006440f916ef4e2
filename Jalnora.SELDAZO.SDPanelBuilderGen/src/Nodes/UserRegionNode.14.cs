/*
 * Builds the markup for a user region as a table named after the node's UserRegion control. If the
 * current layout XML already holds a table with that control name, its existing content is reused.
 * Otherwise one row with one cell is written, holding a placeholder text block. Either way the
 * table is opened and closed here.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Text;
	using System.Xml;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using GarmeLin.WorkWithDevices.Patterns.Webpanels.Layout.Panel;
	using LanviRa.Resources;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// The two ControlDef ids, UserRegion and PlaceHolderTextBlock, are the same ids passed to
	/// GetControlNameFromId in GetLayout.
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.Element, ControlVisibilityType_Enum.Table, "I_UserRegion_{InternalName}", true)]
	[ControlDefAttribute("PlaceHolderTextBlock", ControlType_Enum.Element, ControlVisibilityType_Enum.Table, "I_PlaceHolderTextBlock_{InternalName}", true)]

	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode sectionDataNode = (XmlNode)(FormDesignerPart.RootElement as SDForm).GetCurrentLayoutFromXML(layoutRoot);
            StringBuilder builder = new StringBuilder();
            var ctrlName = this.GetControlNameFromId("UserRegion");

            builder.Append(SDLayoutHelper.BeginTable((string)ctrlName, null, null));

            XmlNode existingTable = null;
            if (sectionDataNode != null)
                existingTable = sectionDataNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", ctrlName));

            if (existingTable != null)
            {
                // Only the inner XML is copied, so the outer table element always comes from the
                // BeginTable call above, not from the stored table.
                builder.Append(existingTable.InnerXml);
            }
            else
            {
                builder.Append(SDLayoutHelper.BeginTableRow());

                builder.Append(SDLayoutHelper.BeginTableCell());
                builder.Append(SDLayoutHelper.TextBlock((string)this.GetControlNameFromId("PlaceHolderTextBlock"), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
                builder.Append(SDLayoutHelper.EndTableCell());

                builder.Append(SDLayoutHelper.EndTableRow());
            }
            // Both branches need this, since the table was opened before the branch.
            builder.Append(SDLayoutHelper.EndTable());
            return builder.ToString();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
        {
            return 19931;
        }
    }
}
