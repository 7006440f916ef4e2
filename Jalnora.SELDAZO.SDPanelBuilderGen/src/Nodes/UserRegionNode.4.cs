/*
 * Builds the layout markup for a user region: a table named after the region's control that either
 * reuses rows already saved for that table in the form's current layout or falls back to one
 * placeholder text block. The control ids declared on the class are the same ids looked up when
 * naming the table and the placeholder.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using System.Runtime.CompilerServices;
	
    /// <summary>
    /// Both ids declared here, UserRegion and PlaceHolderTextBlock, are the strings GetLayout
    /// passes to GetControlNameFromId.
    /// </summary>
    [ControlDef("PlaceHolderTextBlock", ControlType_Enum.DateControlsT, ControlVisibilityType_Enum.Hidden, "I_PlaceHolderTextBlock_{InternalName}", true)]
    [ControlDef("UserRegion", ControlType_Enum.DateControlsT, ControlVisibilityType_Enum.Hidden, "I_UserRegion_{InternalName}", true)]
    [NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = true)]

	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		#region Layout
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder content = new StringBuilder();

			string userRegionControlName = (string)this.GetControlNameFromId("UserRegion");

			SDForm currentForm = this.FormDesignerPart.RootElement as SDForm;
			XmlNode currentFormLayout = currentForm.GetCurrentLayoutFromXML(layoutRoot);
			// Stays null when the form has no current layout, which selects the placeholder branch
			// below.
			XmlNode table = null;
			if(currentFormLayout != null)
			{
				// Searches at any depth below the current layout and takes the first table whose
				// controlName attribute matches.
				table = currentFormLayout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", userRegionControlName));
			}

			content.Append(SDLayoutHelper.BeginTable(userRegionControlName)); 
			if(table == null)
			{
				content.Append(SDLayoutHelper.BeginTableRow());
				{
					content.Append(SDLayoutHelper.BeginTableCell());
					{
						content.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("PlaceHolderTextBlock"), @"User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false));
					}
					content.Append(SDLayoutHelper.EndTableCell());
				}
				content.Append(SDLayoutHelper.EndTableRow());
			}else 
			{
				// Only the inner XML is copied because the surrounding table tags are already
				// written by BeginTable and EndTable here.
				content.Append(table.InnerXml); 
			}
			content.Append(SDLayoutHelper.EndTable());

			return content.ToString();
		}
		#endregion

		#region BaseEditorNode
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId() { return 19931; }
		#endregion
	}
}
