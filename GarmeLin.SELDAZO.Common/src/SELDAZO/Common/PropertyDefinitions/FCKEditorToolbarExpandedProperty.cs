/*
 * Exposes the FCK editor toolbar start-expanded property as one shared field resolved through the
 * control info resolver proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Toolbar Start Expanded property of the FCK Editor.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class FCKEditorToolbarExpandedProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarExpandedProperty
	{
		protected FCKEditorToolbarExpandedProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Hides the inherited Instance; reaching Instance through the base type yields the base
		/// object.
		/// </summary>
		public new static readonly FCKEditorToolbarExpandedProperty Instance = new FCKEditorToolbarExpandedProperty();
	}
}
