/*
 * Configures the shared grid flow for procedures, so the object dialog lists procedures and fields
 * default to Variable. It keeps the base filter, which accepts any object.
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
	internal class CommandAddGridFromProcedure : AbstractCommandAddGrid
	{
		public override string Text
		{
			get
			{
				return "Add Grid From Procedure";
			}
		}

		public override string Image
		{
			get
			{
				return "Procedure";
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.Procedure;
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
