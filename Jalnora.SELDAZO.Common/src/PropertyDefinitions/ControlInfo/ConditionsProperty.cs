/*
 * Defines the Conditions property of a control's datasource and the rule for when it shows. The
 * value is read through ConditionType.GetConditionTypePropertyValue, not by a plain bag lookup.
 * ControlInfoConditionsVisibleResolver reads each input through a virtual getter: control type,
 * input type, suggest and data source. A subclass can therefore take any of them from elsewhere,
 * while IsVisible keeps one combined rule over them.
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
	public abstract class ConditionsProperty : Property<ConditionType>
	{
		public static readonly string PropertyName = "Conditions";

		/// <summary>
		/// The resolver is passed in, not created here, so a subclass can supply a derived
		/// ControlInfoConditionsVisibleResolver with its own getters.
		/// </summary>
		protected ConditionsProperty(ControlInfoConditionsVisibleResolver resolver) : base(PropertyName, PropertyName)
		{
			Category = "item\\Datasource";
			VisibleResolver = resolver;
		}

		public override ConditionType GetValue(IPropertyBag kbobject)
		{
			return ConditionType.GetConditionTypePropertyValue(kbobject, PropertyName);
		}
	}

	public class ControlInfoConditionsVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			// Lists every property that IsVisible reads, so a change to any of them makes
			// visibility be evaluated again.
			return new string[] { DatasourceFromProperty.PropertyName, "ControlType", "InputType", "Suggest" };
		}

		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		}

		protected virtual Properties.ATT.Suggest_Enum GetSuggestValue(IPropertyBag properties)
		{
			return properties.GetPropertyValue<Artech.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest");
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
            if (datasourceFromProperty != null)
                return datasourceFromProperty.GetValue(properties);
            return properties.GetPropertyValue<ControlDataSourceFrom_Enum>(DatasourceFromProperty.PropertyName);
        }

        public bool IsVisible(IPropertyBag properties)
		{
			// The control type is read once and used by both branches of the test below.
			LanviRaControlType_Enum controlType = GetControlType(properties);
			// The property is visible in two cases. The first is an Edit control that shows
			// descriptions or has Suggest set to anything but None. The second is a control type
			// listed in ControlTypesWherePropertyApplies whose source is Attributes. For example,
			// a DynamicComboBox fed by a DataProvider stays hidden, while the same control fed by
			// Attributes shows. Input type and suggest are only read for Edit controls.
			if ((controlType == LanviRaControlType_Enum.Edit &&
				(GetInputType(properties) == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions || GetSuggestValue(properties) != Artech.Genexus.Common.Properties.ATT.Suggest_Enum.None)) ||
                (GetDatasourceFrom(properties) == ControlDataSourceFrom_Enum.Attributes && DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(controlType)))
			{
				return true;
			}

			return false;
		}
	}
}
