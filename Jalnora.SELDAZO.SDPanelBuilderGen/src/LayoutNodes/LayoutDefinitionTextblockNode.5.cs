/*
 * Describes a Textblock slot of a layout definition, captioned by its internal name.
 * TextblockXpathSearchExpression finds the slot's textblock element in layout XML, and
 * AppendUnusedControlsAbtractLayoutContent emits a textblock inside a table cell only when the
 * container is null or has no such element.
 */
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("Textblock", false,
							"LanviRa.Resources.Icons, Textblock",
							typeof(Icons),
								InternalNameVisible = true,
								InternalNameDescription = "Name",
								CaptionProperties = "InternalName"
								)]
	[ControlDef("Textblock", ControlType_Enum.Abstract, ControlVisibilityType_Enum.Design, "Textblock_{InternalName}", true)]
	internal class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
	{
		#region Properties
		public override string InternalCaption
		{
			get
			{
				return (this.InternalName);
			}
		}
		#endregion

		/// <summary>
		/// No property is hidden for this node.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public string TextblockXpathSearchExpression
		{
			// For a control name X this yields .//textblock[@controlName="X"], the same expression
			// TextBlockNode uses to find the elements it rewrites.
			get { return string.Format(".//textblock[@controlName=\"{0}\"]", this.GetControlNameFromId("Textblock")); }
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			if (contentContainer == null || contentContainer.SelectSingleNode(this.TextblockXpathSearchExpression) == null)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				// The slot's own internal name serves as the placeholder caption text.
				sb.Append(SDLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), this.InternalCaption));
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

        public override int GetHelpPageId()
        {
            return 20795;
        }
    }
}
