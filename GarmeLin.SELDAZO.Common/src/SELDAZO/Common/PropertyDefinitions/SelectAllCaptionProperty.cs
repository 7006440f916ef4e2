using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the SelectAllCaption entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class SelectAllCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SelectAllCaptionProperty
	{
		/// <summary>
		/// The constructor is protected, so only derived types can create more instances, and the
		/// control-info proxy drives this caption's resolution.
		/// </summary>
		protected SelectAllCaptionProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="SelectAllCaptionProperty"/> instance.
		/// </summary>
		public new static SelectAllCaptionProperty Instance { get; } = new SelectAllCaptionProperty();
	}
}
