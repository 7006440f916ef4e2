/*
 * Specializes the common responsive sizes property for this generator by placing it in the "Table"
 * category and naming a custom editor type.
 */
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class ResponsiveSizesProperty : Jalnora.SELDAZO.Common.ResponsiveSizesProperty
	{
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
		private ResponsiveSizesProperty()
		{
			Category = "Table";
			// The editor is named by its full type name as a string, so a rename of that class
			// must be matched here.
			EditorTypeName = "Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editor.ResponsiveSizesEditor";
		}
		/// <summary>
		/// The private constructor makes this the only instance.
		/// </summary>
		public static ResponsiveSizesProperty Instance { get; } = new ResponsiveSizesProperty();
	}
}
