/*
 * Describes a "Textblock" slot in the layout definition, identified by its internal name.
 * TextblockXpathSearchExpression locates the slot's textblock element in layout content by control
 * name. AppendUnusedControlsAbtractLayoutContent adds a cell holding a text block only when the
 * container lacks that element.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Textblock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Textblock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Server, "Textblock_{InternalName}", true)]
	internal class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}
		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		/// <summary>
		/// The control name is inserted between double quotes to match textblock elements at any
		/// depth by their controlName attribute.
		/// </summary>
		public string TextblockXpathSearchExpression
		{
			get
			{
				return string.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId("Textblock"));
			}
		}

		/// <summary>
		/// A null container always appends; a container already holding the textblock appends
		/// nothing.
		/// </summary>
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			if (contentContainer != null && null != contentContainer.SelectSingleNode(TextblockXpathSearchExpression))
			{
				return;
			}

			sb.Append(SDLayoutHelper.BeginTableCell());
			// The internal name is passed as the text, so the placeholder shows the slot's own
			// name.
			sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), InternalName));
			sb.Append(SDLayoutHelper.EndTableCell());
		}

        public override int GetHelpPageId()
        {
            return 20795;
        }
	}
}
