/*
 * Adds a line to the inherited preview variables that assigns the overflow menu position setting,
 * in quotes, to a script variable.
 */
namespace Jalnora.SELDAZO.Common.Preview
{
    using System.Text;
    using Jalnora.SELDAZO.Common.Entities;

    public partial class BasePreviewProvider : LanviRa.Utils.Preview.LanviRaPreviewProvider
	{
		public override string PreviewVariables()
		{
			StringBuilder previewVariables = new StringBuilder(base.PreviewVariables());
			previewVariables.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
			return previewVariables.ToString();
		}
	}
}
