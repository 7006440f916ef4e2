/*
 * Binds the common FCKEditor width ControlInfo property to this generator's resolver proxy and
 * exposes it as one shared instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Propiedad de ControlInfo que guarda el tipo de FCKEditorWidth
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class FCKEditorWidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorWidthProperty
	{
		/// <summary>
		/// The base constructor receives the shared proxy that resolves ControlInfo values.
		/// </summary>
		protected FCKEditorWidthProperty()
			: base(ControlInfoResolverProxy.Instance)
		{
		}

		public static readonly FCKEditorWidthProperty Instance = new FCKEditorWidthProperty();
	}
}
