using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	/// <summary>
	/// Attributes command whose picker lists transactions. It keeps the base default of attributes.
	/// </summary>
	internal class CommandAddAttributesFromTransaction : AbstractCommandAddAttributes
	{
		public override string Text
		{
			get
			{
				return "Add Attributes From Transaction";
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
	}
}
