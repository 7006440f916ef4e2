/*
 * Extends the inherited preview variable script with one assignment that carries the overflow menu
 * position setting.
 */
using System.Text;
using Artech.Common.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Services;
using Artech.Packages.Patterns.Objects;
using System.CodeDom.Compiler;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Common.Preview
{
	public partial class BasePreviewProvider : LanviRaPreviewProvider
	{
		public override string PreviewVariables()
		{
			StringBuilder builder = new StringBuilder(base.PreviewVariables());
			// The value goes inside double quotes followed by a semicolon on its own line, so a
			// value V yields K2BT_OverflowMenuPosition = "V"; after the base script.
			builder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));

			return builder.ToString();
		}
	}
}
