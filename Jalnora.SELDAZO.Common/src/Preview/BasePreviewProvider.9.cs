/*
 * Extends the base preview variable script with one extra line that assigns the overflow menu
 * position from general settings as a quoted string.
 */
using System.Text;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Preview
{
	public partial class BasePreviewProvider : LanviRaPreviewProvider
	{
		public override string PreviewVariables()
		{
			StringBuilder builder = new StringBuilder(base.PreviewVariables());
			builder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
			return builder.ToString();
		}
	}
}
