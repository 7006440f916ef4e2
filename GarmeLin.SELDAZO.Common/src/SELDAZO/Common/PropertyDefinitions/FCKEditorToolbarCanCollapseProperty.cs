/*
 * Exposes the FCK editor toolbar can-collapse property as one shared field that resolves through
 * the control info resolver proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Toolbar Can Collapse property of the FCK Editor.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class FCKEditorToolbarCanCollapseProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarCanCollapseProperty
	{
		/// <summary>
		/// Protected, so only subclasses can build further instances.
		/// </summary>
		protected FCKEditorToolbarCanCollapseProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Hides the inherited Instance field.
		/// </summary>
		public new static readonly FCKEditorToolbarCanCollapseProperty Instance = new FCKEditorToolbarCanCollapseProperty();
	}
}
