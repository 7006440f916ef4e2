/*
 * Extends the preview variables script with the overflow menu position from the shared general
 * settings, appended as one more line after the variables the base provider produces.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;

using System;
using System.Text;
using LanviRa.Utils.Infrastructure;

namespace Jalnora.SELDAZO.Common.Preview
{
	public class BasePreviewProvider : LanviRaPreviewProvider
	{
		public BasePreviewProvider(KBModel model) : base(model)
		{ }

		public override string PreviewVariables()
		{ 
			StringBuilder b = new StringBuilder(base.PreviewVariables());
			// Example: a setting of Right adds the line K2BT_OverflowMenuPosition = "Right"; with
			// the value wrapped in double quotes.
			b.AppendLine(String.Format("K2BT_OverflowMenuPosition = \"{0}\";", SELDAZOGeneralSettings.Instance.OverflowMenuPosition));
			return b.ToString();
		}
	}
}
