/*
 * Defines a property holding an input type, whose nested visibility resolver shows it only for
 * Edit controls.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	#region Property

	public class InputTypeProperty : Property<InputType_Enum>
	{
		#region Resolvers

		#region Visible Resolver

		class InputTypeVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region Implementation of IResolver

			/// <summary>
			/// Lists only ControlType, the single value IsVisible reads.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "ControlType" };
			}

			#endregion

			#region Implementation of IVisibleResolver

			/// <summary>
			/// Every control type other than Edit hides the property, SuggestLanviRa included,
			/// unlike the suggest-related properties.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				return (properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit);
			}

			#endregion
		}
		#endregion
		#endregion
	}
	#endregion
}
