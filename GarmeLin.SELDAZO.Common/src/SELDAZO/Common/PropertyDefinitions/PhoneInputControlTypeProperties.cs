using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Groups the phone input options so that a pattern element registers all three together.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class PhoneInputControlTypePropertiesHelper
	{
		public static void AddPropertyDefinitions(PatternElementCustomProperties properties)
		{
			// Adds the definitions of the shared singletons in order: national mode, placeholder
			// number type, then auto placeholder. Calling this twice on the same collection adds
			// each definition a second time.
			properties.Properties.Add(NationalModeProperty.Instance.Definition);
			properties.Properties.Add(PlaceholderNumberTypeProperty.Instance.Definition);
			properties.Properties.Add(AutoPlaceholderProperty.Instance.Definition);
		}
	}

	/// <summary>
	/// Represents a <see cref="bool"/> property for the NationalModeProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NationalModeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NationalModeProperty
	{
		/// <summary>
		/// National mode resolves through the shared control-info proxy, so its visibility and
		/// default follow the same rules as the other control-info properties.
		/// </summary>
		public NationalModeProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="NationalModeProperty"/> instance.
		/// </summary>
		public new static NationalModeProperty Instance { get; } = new NationalModeProperty();
	}

	/// <summary>
	/// Represents a <see cref="string"/> property for the PlaceholderNumberTypeProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class PlaceholderNumberTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PlaceholderNumberTypeProperty
	{
		/// <summary>
		/// The placeholder number type resolves through the control-info proxy like the other phone
		/// input options.
		/// </summary>
		public PlaceholderNumberTypeProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="PlaceholderNumberTypeProperty"/> instance.
		/// </summary>
		public new static PlaceholderNumberTypeProperty Instance { get; } = new PlaceholderNumberTypeProperty();
	}

	/// <summary>
	/// Represents a <see cref="string"/> property for the AutoPlaceholderProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class AutoPlaceholderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AutoPlaceholderProperty
	{
		/// <summary>
		/// The auto placeholder option resolves through the control-info proxy like the other phone
		/// input options, so the three stay consistent.
		/// </summary>
		public AutoPlaceholderProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="AutoPlaceholderProperty"/> instance.
		/// </summary>
		public new static AutoPlaceholderProperty Instance { get; } = new AutoPlaceholderProperty();
	}
}
