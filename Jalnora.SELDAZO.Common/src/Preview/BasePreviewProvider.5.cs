/*
 * Adds one line after the base preview variables, assigning the overflow menu position from the
 * general settings singleton to K2BT_OverflowMenuPosition as a quoted string.
 */
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;
using System.Text;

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
