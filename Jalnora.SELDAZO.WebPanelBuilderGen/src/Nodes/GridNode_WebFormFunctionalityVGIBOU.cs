/*
 * Produces the web-form token that places the select-columns action image for this grid, or
 * nothing when runtime column selection is not generated.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode
	{
		/// <summary>
		/// The result pairs the K2BSelectColumn image's UUID with the SelectColumns method's
		/// generated name inside a K2BActionGridImage call, assigned to the control's token.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;

			Image image = (Image)webFormPart.GetImageReference("K2BSelectColumn");
			return SelectColumnsControl.WebFormToken + "={K2BActionGridImage(" + image.UUID.ToString() + ", '" + GetMethod("SelectColumns").Name + "');}";
		}

	}
}
