/*
 * Sets the property name "UseInCSVImportExport" for a Boolean property that flags use in CSV
 * import and export.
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
	public abstract class UseInCSVImportExportProperty : Property<Boolean>
	{
		/// <summary>
		/// Runs once, before the type is first used, so PropertyName holds this text before any
		/// code can read it.
		/// </summary>
		static UseInCSVImportExportProperty()
		{
			PropertyName = "UseInCSVImportExport";
		}
	}
}
