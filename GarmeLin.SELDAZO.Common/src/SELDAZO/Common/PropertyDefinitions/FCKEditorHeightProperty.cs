/*
 * Exposes the FCK editor height property as one shared field wired to the control info resolver
 * proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Height property of the FCK Editor.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class FCKEditorHeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorHeightProperty
	{
		protected FCKEditorHeightProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Hides the inherited Instance; access through the base type gets the base object.
		/// </summary>
		public new static readonly FCKEditorHeightProperty Instance = new FCKEditorHeightProperty();
	}
}
