/*
 * Gives a KBObjectReference property a visibility resolver. The CalendarNodeProxy reads the
 * DatasourceFrom value from the same bag, and the property is shown only when that value is
 * Attributes. GetDependencies names DatasourceFrom as the one input of that decision.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract partial class ItemDescriptionProperty : Property<KBObjectReference>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(CalendarNodeProxy proxy)
			{
				this.proxy = proxy;
			}
			public string[] GetDependencies()
			{
				return new string[] { "DatasourceFrom" };
			}
			public bool IsVisible(IPropertyBag properties)
			{
				DataSourceFromValues datasourceFrom = proxy.GetDataSourceFrom(properties);
				// Equality is tested, so every value other than Attributes hides the property.
				return (datasourceFrom == DataSourceFromValues.Attributes);
			}
		}
  }
}
