/*
 * Adds the overflow menu position setting to the preview variables. It is written as one script
 * assignment line after the text the base class produces.
 */
using System.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Xml;
using Artech.Common.IO;
using Artech.Common.Diagnostics;
using System.Text;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Preview
{
    public partial class BasePreviewProvider : LanviRa.Utils.Preview.LanviRaPreviewProvider
    {
		public override string PreviewVariables()
		{
			StringBuilder stringBuilder = new StringBuilder(base.PreviewVariables());
			// The setting is placed between double quotes exactly as it is, with no escaping.
			stringBuilder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
			return stringBuilder.ToString();
		}
	}
}
