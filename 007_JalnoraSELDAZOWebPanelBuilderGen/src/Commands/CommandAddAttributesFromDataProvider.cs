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
	/// Attributes command whose picker lists data providers. It keeps the base default field type.
	/// </summary>
	internal class CommandAddAttributesFromDataProvider : AbstractCommandAddAttributes
	{
		public override string Text
		{
			get
			{
				return "Add Attributes From DataProvider";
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
	}
}
