/*
 * Binds the common FCKEditor toolbar ControlInfo property to this generator's resolver proxy and
 * exposes it as one shared instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Propiedad de ControlInfo que guarda el tipo de FCKEditorToolbar
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class FCKEditorToolbarProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarProperty
	{
		/// <summary>
		/// The protected constructor makes the static Instance the normal way in.
		/// </summary>
		protected FCKEditorToolbarProperty()
			: base(ControlInfoResolverProxy.Instance)
		{
		}

		public static readonly FCKEditorToolbarProperty Instance = new FCKEditorToolbarProperty();
	}
}
