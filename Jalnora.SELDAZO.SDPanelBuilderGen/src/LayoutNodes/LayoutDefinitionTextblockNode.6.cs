/*
 * Defines a "Textblock" layout-definition node that stands for one named text block slot in layout
 * XML. Its XPath property finds that text block by its resolved control name.
 * AppendUnusedControlsAbtractLayoutContent writes a table cell holding a new text block only when
 * the container lacks one. TextBlockNode uses the same XPath to rewrite the matching elements.
 */
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Architecture.UI.Framework.DesignSurface;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Forms;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition(
		nodeName: "Textblock",
		isFolder: false,
		imageName: "LanviRa.Resources.Icons, Textblock",
		resourcesType: typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName"
	)]
	[ControlDef(
		controlId: "Textblock",
		controlType: ControlType_Enum.Undefined,
		controlVisibility: ControlVisibilityType_Enum.Always,
		namingPattern: "Textblock_{InternalName}",
		generateController: true )
		]
	class LayoutDefinitionTextblockNode : BaseDesignerNode,IDynamicLayoutDefinitionNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
	{		
		 public override string InternalCaption		
			{			
				get
				{
					return InternalName;
				}
			} 


		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Matches descendant textblock elements whose controlName attribute equals the name
		/// resolved for the "Textblock" control id.
		/// </summary>
		public string TextblockXpathSearchExpression { get { return string.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId("Textblock")); } }
         	
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
	 		 // A null container or no matching textblock means the slot is unused, so a
	 		 // placeholder is emitted; otherwise nothing is added.
	 		 if ( contentContainer == null || contentContainer.SelectSingleNode(TextblockXpathSearchExpression) == null )
             {
                 sb.Append(SDLayoutHelper.BeginTableCell());
                 // The cell holds one text block built from the resolved control name and this
                 // node's InternalName.
                 sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), InternalName));
                 sb.Append(SDLayoutHelper.EndTableCell());
             }
		}
            public override int GetHelpPageId() { return 20795; }
	}
}
