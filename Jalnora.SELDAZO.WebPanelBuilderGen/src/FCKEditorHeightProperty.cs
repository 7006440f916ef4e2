/*
 * Binds the common FCKEditor height ControlInfo property to this generator's resolver proxy and
 * exposes it as a single shared instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Propiedad de ControlInfo que guarda el tipo de FCKEditorHeight
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class FCKEditorHeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorHeightProperty
	{
		/// <summary>
		/// The protected constructor keeps the shared Instance as the normal way in.
		/// </summary>
		protected FCKEditorHeightProperty()
			: base(ControlInfoResolverProxy.Instance)
		{
		}

		public static readonly FCKEditorHeightProperty Instance = new FCKEditorHeightProperty();
	}
}
