/*
 * Points the shared attribute flow at SDT sources, so the object dialog lists SDTs. It keeps the
 * base filter that accepts any object and the default Attribute field type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal class CommandAddAttributesFromSDT : AbstractCommandAddAttributes
	{
		public override string Text
		{
			get
			{
				return "Add Attributes From SDT";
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
	}
}
