/*
 * Builds the JavaScript variable block for previews. It takes the inherited variables and appends
 * one global assignment that carries the overflow menu position from the general settings
 * singleton.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.Utils.AppInfo;
using Artech.Common.Properties;
using Artech.Architecture.BL.Framework.Properties;
using Artech.Genexus.Common.Properties;
namespace Jalnora.SELDAZO.Common.Preview
{
	public partial class BasePreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Provides the variables used by the preview content.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> containing a JS variable definition.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string PreviewVariables()
		{
			// Seeding the builder with the base output keeps every inherited variable and places
			// the new line after them.
			StringBuilder stringBuilder = new StringBuilder(base.PreviewVariables());
			// The setting's text is placed inside double quotes. A setting whose text is Right
			// yields K2BT_OverflowMenuPosition = "Right"; followed by a line break.
			stringBuilder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
			return stringBuilder.ToString();
		}
	}
}
