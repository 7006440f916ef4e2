/*
 * Lazily builds the default layout table for a question-viewer control. The first call creates a
 * table on the control's Node that spans 12 columns at the large, medium and extra-small screen
 * sizes, with HTML attributes built from "header-md-2". Later calls return that same instance.
 */
using System.ComponentModel;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutData.Control
{
	[AccessedThroughProperty("Leyout")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[InlineFields(true)]
	[ControlId(PanelLayoutControlType.HTMLQuestionViewer)]
	public partial class GxHTMLQuestionViewer : GxItemControl
	{
		#region Private methods
		private Table GetOrCreateDefaultStyleTable()
		{
			// Only a null Table leads to creation, so a table already assigned to the property is
			// returned unchanged and never overwritten.
			if (Table == null)
			{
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
