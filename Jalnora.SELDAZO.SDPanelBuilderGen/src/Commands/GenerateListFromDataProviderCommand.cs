/*
 * Supplies the list-generation command for Data Provider sources: a display name, the SD panel
 * icon, and Data Provider as both the source object type and the datasource kind.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
	class GenerateListFromDataProviderCommand : AbstractGenerateListFromObjectCommand
	{
		public override string Name
		{
			get
			{
				return "Create List SD Panel";
			}
		}
		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.UI.Icons.SDPanel.ToBitmap(); }
		}

		public override Guid ObjectFromType
		{
			get
			{
				return ObjClass.DataProvider;
			}
		}

		/// <summary>
		/// Not Transaction, so Execute skips the attribute choice dialog and generates with
		/// attributes enabled.
		/// </summary>
		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.DataProvider;
			}
		}
	}
}
