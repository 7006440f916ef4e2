/*
 * Detail web panel command for data providers. It plugs the data provider object type and the
 * WebDataProvider datasource into the shared Execute flow, so only the attribute and layout dialog
 * appears.
 */
using System;

using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	class GenerateDetailFromDataProviderCommand : AbstractGenerateDetailFromObjectCommand
	{
		public GenerateDetailFromDataProviderCommand()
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
			get { return ObjClass.DataProvider; }
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get { return Datasource_Enum.WebDataProvider; }
		}
	}
}
