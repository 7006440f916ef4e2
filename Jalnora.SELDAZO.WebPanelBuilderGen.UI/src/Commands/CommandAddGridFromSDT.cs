/*
 * Configures the shared grid flow for SDTs, so the dialog lists SDT objects and fields default to
 * StructItem instead of the base Variable.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal class CommandAddGridFromSDT : AbstractCommandAddGrid
	{
		public override string Text
		{
			get
			{
				return "Add Grid from SDT";
			}
		}

		public override string Image
		{
			get
			{
				return "SDT";
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.SDT;
			}
		}

		protected override GridFieldsType GridFieldsType
		{
			get
			{
				return GridFieldsType.StructItem;
			}
		}
	}
}
