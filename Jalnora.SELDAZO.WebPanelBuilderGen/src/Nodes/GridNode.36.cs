/*
 * Exposes the grid's CSV-import generated object names as a single ImportFromCsvInfo value,
 * assembled from the grid's name properties each time it is read.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Policies;
using Artech.Common.Collections;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Customization;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HandlerBasics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ImplicitNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridEnum;
using Artech.Udm.Framework;
using Artech.Udm.Framework.LinkSupport;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode
	{
		/// <summary>
		/// Nothing is cached: every get builds a new value, so a caller sees the three name
		/// properties as they stand at the moment of the read.
		/// </summary>
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				// Starting from the default value means any member of ImportFromCsvInfo not
				// assigned below keeps its default.
				var info = default(ImportFromCsvInfo);
				info.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
				info.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
				info.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;
				return info;
			}
		}
	}
}
