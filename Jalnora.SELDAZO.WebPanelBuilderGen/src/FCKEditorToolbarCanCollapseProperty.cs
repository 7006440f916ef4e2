/*
 * Binds the common FCKEditor toolbar can-collapse ControlInfo property to this generator's
 * resolver proxy and exposes one shared instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Propiedad de ControlInfo que guarda el tipo de FCKEditorToolbarCanCollapse
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class FCKEditorToolbarCanCollapseProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarCanCollapseProperty
	{
		/// <summary>
		/// Values are resolved through the shared ControlInfoResolverProxy handed to the base
		/// constructor.
		/// </summary>
		protected FCKEditorToolbarCanCollapseProperty()
			: base(ControlInfoResolverProxy.Instance)
		{
		}

		public static readonly FCKEditorToolbarCanCollapseProperty Instance = new FCKEditorToolbarCanCollapseProperty();
	}
}
