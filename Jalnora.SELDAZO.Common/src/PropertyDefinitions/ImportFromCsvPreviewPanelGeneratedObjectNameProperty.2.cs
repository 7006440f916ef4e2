/*
 * Builds the default name of the preview panel object generated for CSV import from the
 * GeneratedPreviewPanelObjectNameFormat of the model's Import-from-CSV standard action.
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Destinations;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using GxControls = Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Genexus.SD.Entities;
using Artech.Common.Collections;
using Artech.Common.Framework.Organization;
using Artech.Common.Services;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Property<String>
	{
		public static String GetDefaultValue(KBModel model, String objectName, String gridName)
		{
			// The "<ObjectName>" keyword becomes objectName plus gridName with nothing in between,
			// e.g. "Product" and "Grid" give "ProductGrid".
			return (model.GetImportFromCsvStandardAction()?.GeneratedPreviewPanelObjectNameFormat).ReplaceKeyword("<ObjectName>", objectName + gridName);
		}
	}
}
