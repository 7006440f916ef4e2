/*
 * Binds the shared list web panel command to SDT objects and the SDT datasource, so generation
 * keeps the attribute flag true without the field dialog.
 */
using System;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class GenerateListFromSDTCommand : AbstractGenerateListFromObjectCommand
	{
		public override string Name => "Create List WebPanel";
		public override System.Drawing.Image Image => LanviRa.Resources.UI.Icons.WebPanel.ToBitmap();
		public override Guid ObjectFromType => ObjClass.SDT;
		protected override Datasource_Enum SelectedDatasource => Datasource_Enum.SDT;
	}
}
