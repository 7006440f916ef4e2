/*
 * Configures the shared grid flow for transactions with Attribute as the default field type. The
 * attributes-or-variables dialog may still switch it to Variable once a transaction source is
 * detected.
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
	internal class CommandAddGridFromTransaction : AbstractCommandAddGrid
	{
		public override string Text
		{
			get
			{
				return "Add Grid From Transaction";
			}
		}

		public override string Image
		{
			get
			{
				return "Transaction";
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.Transaction;
			}
		}

		protected override GridFieldsType GridFieldsType
		{
			get
			{
				return GridFieldsType.Attribute;
			}
		}
	}
}
