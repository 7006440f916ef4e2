/*
 * Copies the base preview variables and appends a line that sets K2BT_OverflowMenuPosition to the
 * configured overflow menu position as a quoted string.
 */
using System.Text;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Common.Preview
{
	public partial class BasePreviewProvider : LanviRaPreviewProvider
	{
		public override string PreviewVariables()
		{
			StringBuilder stringBuilder = new StringBuilder(base.PreviewVariables());
			stringBuilder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
			return stringBuilder.ToString();
		}

	}
}
