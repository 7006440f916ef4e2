using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using SELDAZO.Packages.SELDAZOCommonProperties;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Visible only when the panel is a layout of type Entity Manager.
	/// </summary>
	internal class VisibleOnlyIfLayoutAndEntityManager : VisibleOnlyIfIsLayout
	{
		public override string[] GetDependencies()
		{
			return base.GetDependencies().Append("LanviRa_LayoutType").ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
		{
			return base.IsVisible(properties) && properties.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") == LanviRa.Utils.Constants.LayoutType_Enum.EntityManager;
		}
	}

	/// <summary>
	/// Visible only when the panel is a layout of the web panel designer (PELRETEC).
	/// </summary>
	internal class VisibleOnlyIfIsPELRETECLayout : VisibleOnlyIfIsLayout
	{
		public override string[] GetDependencies()
		{
			return base.GetDependencies().Append("LanviRa_LayoutType").ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
		{
			return base.IsVisible(properties) && properties.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") == LanviRa.Utils.Constants.LayoutType_Enum.WebPanelDesigner;
		}
	}

	/// <summary>
	/// Defaults the grid settings layout to the model's first web panel, by name, that is a layout
	/// of type Grid Settings; null when there is none. Either way true is returned.
	/// </summary>
	internal class GridSettingsDefaultValueResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			KBModel model = ResolverHelper.GetModel(properties);
			if (model != null)
			{
				WebPanel layout = WebPanel.GetAll(model)
					.Where(w => w.GetPropertyValue<bool>(PropertiesConstants.IsLayout) && w.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") == LanviRa.Utils.Constants.LayoutType_Enum.GridSettings)
					.OrderBy(w => w.Name)
					.FirstOrDefault();
				if (layout != null)
					value = new KBObjectReference(layout.Key);
			}
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { };
		}
	}
}
