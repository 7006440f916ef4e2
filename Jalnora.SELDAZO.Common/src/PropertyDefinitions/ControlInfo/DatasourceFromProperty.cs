/*
 * Defines DataSourceFrom, which selects where a control's items come from. A single resolver acts
 * as its visible, default and values resolver. Visibility follows the control type alone. The
 * default and the list of offered values also check whether the control is based on an enumerated
 * domain, so Domain is offered only where it applies. Subclasses can change the control type
 * property name and the source of the based-on type through virtual getters.
 */
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Properties = Artech.Genexus.Common.Properties;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Resolvers;
using System;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceFromProperty : Property<ControlDataSourceFrom_Enum>
	{
        /// <summary>
        /// The control types whose data source can be configured. Several resolvers here test
        /// membership in this array to decide whether datasource-related properties show.
        /// </summary>
        public static readonly LanviRaControlType_Enum[] ControlTypesWherePropertyApplies = { LanviRaControlType_Enum.DynamicComboBox, 
                                                                                                       LanviRaControlType_Enum.DynamicListBox,
                                                                                                       LanviRaControlType_Enum.DynamicComboBoxLanviRa,
                                                                                                       LanviRaControlType_Enum.ToggleLanviRa,
                                                                                                       LanviRaControlType_Enum.DynamicListBoxLanviRa,
                                                                                                       LanviRaControlType_Enum.SuggestLanviRa};
        public static readonly string PropertyName = "DataSourceFrom";
            
        protected DatasourceFromProperty(IControlInfoResolverProxy proxy)
            : base(PropertyName, PropertyName)
		{
			Category = "item\\Datasource";
			DatasourceFromPropertyResolver datasourceFromPropResolver = new DatasourceFromPropertyResolver(proxy);
			VisibleResolver = datasourceFromPropResolver;
			// One instance serves visibility, default and values, so all three use the same
			// control type and based-on lookups.
			DefaultResolver = datasourceFromPropResolver;
			ValuesResolver = datasourceFromPropResolver;
		}

        public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
        {
            // The parse is case-sensitive. "Domain" gives Domain, while "domain", null or an
            // unknown name falls back to Values.
            if (Enum.TryParse(dataSourceFrom, out ControlDataSourceFrom_Enum res))
            {
                return res;
            }
            return ControlDataSourceFrom_Enum.Values;
        }
    }

	public class DatasourceFromPropertyResolver : IDefaultResolver, IValuesResolver, IVisibleResolver
	{
        private readonly IControlInfoResolverProxy proxy;

        public DatasourceFromPropertyResolver(IControlInfoResolverProxy proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Without a proxy, for a subclass that overrides GetBasedOn. Used by part 008
        /// (GarmeLin.SELDAZO.Common), whose resolver reads the based-on type from the pattern element.
        /// </summary>
        protected DatasourceFromPropertyResolver()
        {
        }

        /// <summary>
        /// Virtual so a subclass can read the control type from another property. GetControlType
        /// and GetDependencies both call it, which keeps the two in step.
        /// </summary>
        protected virtual string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        /// <summary>
        /// The type the control is based on, through the proxy.
        /// </summary>
        protected virtual Artech.Genexus.Common.ITypedObject GetBasedOn(IPropertyBag properties)
        {
            return proxy.GetBasedOn(properties);
        }

		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
		}


        public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// For example, a DynamicComboBoxLanviRa based on an enumerated domain defaults to
			// Domain. A plain DynamicComboBox, or any control not based on an enumerated domain,
			// defaults to Attributes. The based-on lookup runs only for the three supporting
			// types, and a default is always reported.
			if (controlTypesSupportingDomainDatasource.Contains(GetControlType(properties)) && IsBasedOnEnumeratedDomain(properties))
				value = ControlDataSourceFrom_Enum.Domain;
			else
				value = ControlDataSourceFrom_Enum.Attributes;
			return true;
		}


		private bool IsBasedOnEnumeratedDomain(IPropertyBag properties)
        {
            return EDBTypeHelper.IsBasedOnEnumeratedDomain(GetBasedOn(properties));
        }

		/// <summary>
		/// Only the LanviRa combo, list and toggle accept a domain source; the plain dynamic
		/// controls and Suggest do not.
		/// </summary>
		private static readonly LanviRaControlType_Enum[] controlTypesSupportingDomainDatasource = 
		{ 
			LanviRaControlType_Enum.DynamicComboBoxLanviRa, 
            LanviRaControlType_Enum.ToggleLanviRa,
            LanviRaControlType_Enum.DynamicListBoxLanviRa
		};


        public string[] GetDependencies()
        {
            return new string[] { GetControlTypePropertyName() };
        }

        public string GetNameFromValue(object value)
        {
            // Enum.GetName returns null for a value the enum does not define.
            return Enum.GetName(typeof(ControlDataSourceFrom_Enum), value);
        }

        public bool GetNonExclusiveValuesSupported()
        {
            return false;
        }

        public object GetValueFromName(string name)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name.
            return Enum.Parse(typeof(ControlDataSourceFrom_Enum), name);
        }

        public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
        {
            // Attributes and DataProvider are always offered, in that order. Domain is added last
            // under the same test that makes it the default, so the default value is always one of
            // the offered values.
            yield return new ValuesItem(ControlDataSourceFrom_Enum.Attributes, "Attributes");
            yield return new ValuesItem(ControlDataSourceFrom_Enum.DataProvider, "DataProvider");
            if ((controlTypesSupportingDomainDatasource.Contains(GetControlType(properties)) && IsBasedOnEnumeratedDomain(properties)))
            {
                yield return new ValuesItem(ControlDataSourceFrom_Enum.Domain, "Domain");
            }
        }

        public bool IsVisible(IPropertyBag properties)
        {
            // Visibility depends only on the control type, not on the data source currently
            // chosen.
            return DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(GetControlType(properties));
        }
    }
}
