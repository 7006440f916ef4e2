/*
 * Extends the inherited preview variable script with one line that sets K2BT_OverflowMenuPosition
 * from the general settings as a quoted string.
 */
using System.Text;

namespace Jalnora.SELDAZO.Common.Preview
{
	public partial class BasePreviewProvider : LanviRa.Utils.Preview.LanviRaPreviewProvider
	{
		public override string PreviewVariables()
		{
			StringBuilder variablesBuilder = new StringBuilder(base.PreviewVariables());
			variablesBuilder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", Entities.K2BGeneralSettings.Instance.OverflowMenuPosition));
			return variablesBuilder.ToString();
		}
	}
}
