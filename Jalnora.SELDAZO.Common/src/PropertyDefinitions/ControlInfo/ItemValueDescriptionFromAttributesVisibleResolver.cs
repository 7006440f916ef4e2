/*
 * Decides whether the item value/description-from-attributes property is shown, and gives it a
 * null default. It is visible only when the datasource property equals Attributes. The control
 * type must also be one of ControlTypesWherePropertyApplies, or an Edit control whose inputType is
 * Descriptions. Subclasses supply the datasource property and the control type.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System;
using System.Linq;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract partial class ItemValueDescriptionFromAttributesVisibleResolver : IVisibleResolver, IDefaultResolver
	{
		public string[] GetDependencies() => new string[] { DatasourceFromProperty.PropertyName, "controlType" };
		protected abstract DatasourceFromProperty GetDatasourceFromProperty();
		public bool IsVisible(IPropertyBag properties)
		{
			LanviRaControlType_Enum controlType = GetControlType(properties);
			// The datasource check comes first, so no control type makes the property visible
			// unless attributes are the source.
			if (GetDatasourceFromProperty().GetValue(properties) != (int)ControlDataSourceFrom_Enum.Attributes)
			{
				return false;
			}
			if (DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(controlType))
			{
				return true;
			}
			if (controlType != LanviRaControlType_Enum.Edit)
			{
				return false;
			}
			return properties.GetPropertyValue<string>("inputType") == "Descriptions";
		}
		protected abstract LanviRaControlType_Enum GetControlType(IPropertyBag properties);

		#region IDefaultResolver Members

		public virtual bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			// Returning true with null reports null as the explicit default.
			return true;
		}

		#endregion
	}
}
