/*
 * Defines an integer property for the suggest item limit, with a nested visibility resolver. The
 * resolver reads Suggest and ControlType from the property bag and shows the limit under the same
 * rule FilterOperatorProperty uses.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using GarmeLin.WorkWithDevices.UI;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	#region Property

	public class SuggestMaxItemsProperty : Property<int>
	{
		#region Resolvers

		#region Visible Resolver

		class SuggestMaxItemsVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region Implementation of IResolver

			/// <summary>
			/// Same two dependencies as FilterOperatorVisibleResolver, listed in the other order.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "Suggest", "ControlType"};
			}

			#endregion

			#region Implementation of IVisibleResolver

			public bool IsVisible(IPropertyBag properties)
			{
				// Both values are read before the test; for example, Edit with Suggest None gives
				// false, and SuggestLanviRa with Suggest None gives true.
				Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				// With SuggestLanviRa the limit always shows, whatever Suggest is. With Edit
				// it shows only when Suggest is not None.
				return ((suggest != Suggest_Enum.None) &&
						(controlType == LanviRaControlType_Enum.Edit)) ||
						(controlType == LanviRaControlType_Enum.SuggestLanviRa);
			}

			#endregion
		}
		#endregion
		#endregion
	}
	#endregion
}
