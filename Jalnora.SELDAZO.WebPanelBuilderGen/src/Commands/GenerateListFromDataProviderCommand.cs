/*
 * Binds the shared list web panel command to data providers and the DataProvider datasource, so no
 * field dialog appears and the attribute flag stays true.
 */
using System;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class GenerateListFromDataProviderCommand : AbstractGenerateListFromObjectCommand
	{
		public override string Name => "Create List WebPanel";
		public override System.Drawing.Image Image => LanviRa.Resources.UI.Icons.WebPanel.ToBitmap();
		public override Guid ObjectFromType => ObjClass.DataProvider;
		protected override Datasource_Enum SelectedDatasource => Datasource_Enum.DataProvider;
	}
}
