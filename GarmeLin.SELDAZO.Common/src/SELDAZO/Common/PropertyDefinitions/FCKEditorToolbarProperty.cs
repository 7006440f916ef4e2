/*
 * Exposes the FCK editor toolbar set property as one shared field backed by the control info
 * resolver proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Toolbar Set property of the FCK Editor.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class FCKEditorToolbarProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarProperty
	{
		/// <summary>
		/// Protected, so only derived types can create more instances.
		/// </summary>
		protected FCKEditorToolbarProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		public new static readonly FCKEditorToolbarProperty Instance = new FCKEditorToolbarProperty();
	}
}
