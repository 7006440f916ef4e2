/*
 * Defines SortDescriptions, a flag that is on by default, and the rule for when it shows. The
 * resolver reads the control type from the bag and the suggest value through a virtual getter. It
 * reads the data source through the proxy when one is given, and from the bag otherwise.
 */
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Properties = Artech.Genexus.Common.Properties;
using System.Linq;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SortDescriptionsProperty : Property<bool>
	{
		public static readonly string PropertyName = "SortDescriptions";
		
		/// <summary>
		/// Holds the same six types as DatasourceFromProperty.ControlTypesWherePropertyApplies, in
		/// another order. IsVisible tests membership here, not in that array.
		/// </summary>
		public static readonly LanviRaControlType_Enum[] ControlsWherePropertyApplies = { LanviRaControlType_Enum.DynamicComboBox,
		                                                                                              LanviRaControlType_Enum.DynamicListBox,
		                                                                                              LanviRaControlType_Enum.DynamicComboBoxLanviRa,
		                                                                                              LanviRaControlType_Enum.ToggleLanviRa,
		                                                                                              LanviRaControlType_Enum.SuggestLanviRa,
		                                                                                              LanviRaControlType_Enum.DynamicListBoxLanviRa };

		protected SortDescriptionsProperty(IControlInfoResolverProxy proxy) : base(PropertyName, PropertyName)
		{
			Category = "item\\Datasource";
			VisibleResolver = new SortDescriptionsVisibleResolver(proxy);
			DefaultValue = true;
        }
	}

	public class SortDescriptionsVisibleResolver : IVisibleResolver
	{
		private readonly IControlInfoResolverProxy m_proxy;

		/// <summary>
		/// The proxy supplies both the suggest value and the data source.
		/// </summary>
		public SortDescriptionsVisibleResolver(IControlInfoResolverProxy proxy)
		{
			m_proxy = proxy;
		}

		/// <summary>
		/// Without a proxy, for a subclass that overrides GetSuggestValue; the data source is then
		/// read from the bag under DatasourceFromProperty.PropertyName. Used by part 008
		/// (GarmeLin.SELDAZO.Common).
		/// </summary>
		protected SortDescriptionsVisibleResolver()
		{
		}

		public string[] GetDependencies()
		{
			// The three inputs IsVisible reads.
			return new string[] { "ControlType", "Suggest", DatasourceFromProperty.PropertyName };
		}

		private LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}

		protected virtual Properties.ATT.Suggest_Enum GetSuggestValue(IPropertyBag properties)
		{
			return m_proxy.GetSuggestValue(properties);
		}

        private ControlDataSourceFrom_Enum GetDatasourceFrom(IPropertyBag properties)
        {
            if (m_proxy == null)
                return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(DatasourceFromProperty.PropertyName);
            return m_proxy.GetDataSourceFrom(properties);
        }

        public bool IsVisible(IPropertyBag properties)
		{
			// The property shows in three cases. The first is a listed type whose source is
			// Attributes. The second is an Edit whose suggest value is not None. The third is
			// SuggestLanviRa, whatever its source. Because && binds before ||, each pair of checks
			// stands on its own: a DynamicComboBox with DataProvider is hidden, while
			// SuggestLanviRa with DataProvider still shows. The suggest value is fetched only for
			// Edit controls.
			if (SortDescriptionsProperty.ControlsWherePropertyApplies.Contains(GetControlType(properties)) && GetDatasourceFrom(properties) == ControlDataSourceFrom_Enum.Attributes ||
				(GetControlType(properties) == LanviRaControlType_Enum.Edit && GetSuggestValue(properties) != Properties.ATT.Suggest_Enum.None) ||
				GetControlType(properties) == LanviRaControlType_Enum.SuggestLanviRa)
			{
				return true;
			}

			return false;
		}
	}
}
