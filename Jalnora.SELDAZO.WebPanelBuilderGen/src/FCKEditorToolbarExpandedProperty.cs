/*
 * Binds the common FCKEditor toolbar expanded ControlInfo property to this generator's resolver
 * proxy and exposes one shared instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Propiedad de ControlInfo que guarda el tipo de FCKEditorToolbarExpanded
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class FCKEditorToolbarExpandedProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarExpandedProperty
	{
		/// <summary>
		/// The base constructor receives the shared proxy that resolves ControlInfo values.
		/// </summary>
		protected FCKEditorToolbarExpandedProperty()
			: base(ControlInfoResolverProxy.Instance)
		{
		}

		public static readonly FCKEditorToolbarExpandedProperty Instance = new FCKEditorToolbarExpandedProperty();
	}
}
