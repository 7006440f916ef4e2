/*
 * Declares an abstract attribute-list property and the resolver that decides when it is shown.
 * Visibility is computed from three values in the property bag: control type, input type and data
 * source. These are the names listed as dependencies. The data source is normally read straight
 * from the bag, but a subclass can supply its own DatasourceFromProperty to read it instead.
 */
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Properties = Artech.Genexus.Common.Properties;
using System.Linq;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Attributes whose values are instantiated when items come from attributes.
	/// </summary>
	public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
	{
        public static readonly string PropertyName = "InstantiatedAttributes";

		protected InstantiatedAttributesProperty() : base(PropertyName, PropertyName)
		{
			Category = "item\\Datasource";
			VisibleResolver = new InstantiatedAttributesVisibleResolver();
		}
	}

	public class InstantiatedAttributesVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			// These are the three values IsVisible reads; adding an input there means adding its
			// name here.
			return new string[] { DatasourceFromProperty.PropertyName, "ControlType", "InputType"};
		}

		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}

		protected virtual Artech.Genexus.Common.Properties.ATT.InputType_Enum GetInputType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<Artech.Genexus.Common.Properties.ATT.InputType_Enum>("InputType");
		}

        /// <summary>
        /// The datasource property a subclass reads the data source from; null (the default) reads the
        /// value stored under DatasourceFromProperty.PropertyName. Used by part 008 (GarmeLin.SELDAZO.Common).
        /// </summary>
        protected virtual DatasourceFromProperty GetDatasourceFromProperty()
        {
            return null;
        }

        protected ControlDataSourceFrom_Enum GetDatasourceFrom(IPropertyBag properties)
        {
            DatasourceFromProperty datasourceFromProperty = GetDatasourceFromProperty();
            // A supplied property takes precedence, and the bag value is read only when the
            // override gives null.
            if (datasourceFromProperty != null)
                return datasourceFromProperty.GetValue(properties);
            return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(DatasourceFromProperty.PropertyName);
        }

        public bool IsVisible(IPropertyBag properties)
		{
			// Example: control type Edit with input type Descriptions shows the property whatever
			// the data source; any other case needs data source Attributes and a control type in
			// ControlTypesWherePropertyApplies.
			LanviRaControlType_Enum controlType = GetControlType(properties);
			// Precedence gives (Edit && Descriptions) || (Attributes source && applicable control
			// type).
			if (controlType == LanviRaControlType_Enum.Edit &&
				GetInputType(properties) == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions ||
                (GetDatasourceFrom(properties) == ControlDataSourceFrom_Enum.Attributes && DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(controlType)))
            {
				return true;
			}

			// Every other combination hides it, such as Edit with a different input type and a
			// source other than Attributes.
			return false;
		}
	}
}
