using System.ComponentModel;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Webform;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeSnippets;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonResources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Design.FileUpload;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Attributes;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutData.Control
{
	[AccessedThroughProperty("Leyout")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[InlineFields(true)]
	[ControlId(PanelLayoutControlType.HTMLQuestionViewer)]
	public partial class GxHTMLQuestionViewer : GxItemControl
	{
		#region Private methods
		/// <summary>
		/// Lazily creates the table on first use and reuses it afterwards, so later calls return
		/// the same instance and keep any changes made to it.
		/// </summary>
		private Table GetOrCreateDefaultStyleTable()
		{
			if (Table == null)
			{
				// Default layout spans all 12 columns on large, medium and extra-small screens, so
				// the viewer fills the full width at every size, and the table gets the
				// header-md-2 class.
				Table = new Table(Node)
				{
					ResponsiveSizes = new ResponsiveSizesNullableScreenSizes()
					{
						DesktopResponsiveSizes = new ResponsiveSizeDefinitionNullableScreenSizes(ResponsiveScreenSize.Large, 12),
						TabletResponsiveSizes = new ResponsiveSizeDefinitionNullableScreenSizes(ResponsiveScreenSize.Medium, 12),
						PhoneResponsiveSizes = new ResponsiveSizeDefinitionNullableScreenSizes(ResponsiveScreenSize.ExtraSmall, 12)
					},
					HTMLAttributes = new Jalnora.SELDAZO.Common.HTMLAttributes("header-md-2")
				};
			}
			return Table;
		}
		#endregion
	}
}
