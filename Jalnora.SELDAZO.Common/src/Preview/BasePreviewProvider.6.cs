using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Preview;
using Artech.Genexus.Common.Preview;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects.Preview;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Common.Preview
{
	/// <summary>
	/// This class add K2Bvariables to the Variables
	/// To be inherited.
	/// </summary>
	public partial class BasePreviewProvider : LanviRaPreviewProvider
	{
		public override string PreviewVariables()
		{
			// Get the standard variables
			StringBuilder result = new StringBuilder(base.PreviewVariables());

			//Overflow Menu Position
			result.AppendLine(String.Format("K2BT_OverflowMenuPosition = \"{0}\";", SELDAZOGeneralSettings.Instance.OverflowMenuPosition));
			return result.ToString();
		}
	}
}
