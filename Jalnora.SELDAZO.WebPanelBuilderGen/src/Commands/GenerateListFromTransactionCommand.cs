/*
 * Binds the shared list web panel command to transactions; the Transaction datasource makes
 * Execute also show the grid field dialog, whose UseAttributes choice sets the attribute flag.
 */
using System;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class GenerateListFromTransactionCommand : AbstractGenerateListFromObjectCommand
	{
		public override string Name => "Create List WebPanel";
		public override System.Drawing.Image Image => LanviRa.Resources.UI.Icons.WebPanel.ToBitmap();
		public override Guid ObjectFromType => ObjClass.Transaction;

		protected override Datasource_Enum SelectedDatasource => Datasource_Enum.Transaction;
	}
}
