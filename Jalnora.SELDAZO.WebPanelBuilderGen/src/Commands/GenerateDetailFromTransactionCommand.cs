/*
 * Detail web panel command for transactions. It is the only subclass whose Transaction datasource
 * makes the shared flow also ask whether to generate attributes or other controls.
 */
using System;

using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	class GenerateDetailFromTransactionCommand : AbstractGenerateDetailFromObjectCommand
	{
		public GenerateDetailFromTransactionCommand()
		{ }

		public override string Name
		{
			get { return "Create Detail WebPanel"; }
		}

		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.UI.Icons.WebPanel.ToBitmap(); }
		}

		public override Guid ObjectFromType
		{
			get { return ObjClass.Transaction; }
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get { return Datasource_Enum.Transaction; }
		}
	}
}
