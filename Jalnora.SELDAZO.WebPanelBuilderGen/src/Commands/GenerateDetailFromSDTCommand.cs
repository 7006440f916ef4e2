/*
 * Detail web panel command for structured data types. It feeds the SDT object type and the
 * Structure datasource into the shared flow, so the grid field dialog is skipped.
 */
using System;

using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	class GenerateDetailFromSDTCommand : AbstractGenerateDetailFromObjectCommand
	{
		public GenerateDetailFromSDTCommand()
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
			get { return ObjClass.SDT; }
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get { return Datasource_Enum.Structure; }
		}
	}
}
