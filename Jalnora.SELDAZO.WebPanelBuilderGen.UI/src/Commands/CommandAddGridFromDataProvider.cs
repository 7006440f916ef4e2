/*
 * Configures the shared grid flow for data providers, so the dialog lists data provider objects.
 * It overrides the field type with Variable, the same value the base class already returns.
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
	internal class CommandAddGridFromDataProvider : AbstractCommandAddGrid
	{
		public override string Text
		{
			get
			{
				return "Add Grid From Data Provider";
			}
		}

		public override string Image
		{
			get
			{
				return "DataProvider";
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.DataProvider;
			}
		}

		protected override GridFieldsType GridFieldsType
		{
			get
			{
				return GridFieldsType.Variable;
			}
		}
	}
}
