using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="bool"/> property for the showSelectionAsTags entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ShowSelectionAsTagsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowSelectionAsTagsProperty
	{
		/// <summary>
		/// The constructor is protected, so only derived types can create more instances, and the
		/// control-info proxy drives this property's resolution.
		/// </summary>
		protected ShowSelectionAsTagsProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="ShowSelectionAsTagsProperty"/> instance.
		/// </summary>
		public new static ShowSelectionAsTagsProperty Instance { get; } = new ShowSelectionAsTagsProperty();
	}
}
