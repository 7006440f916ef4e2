/*
 * Defines the AllowRuntimeColumnReorder property twice under the same name. One version belongs to
 * the general settings and has a fixed default of No. The other is an abstract base whose default
 * is read from those settings.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class AllowRuntimeColumnReorderSettingsProperty : Property<RuntimeColumnReorderValue>
	{
		private const string PropertyName = "AllowRuntimeColumnReorder"; 
		public AllowRuntimeColumnReorderSettingsProperty() : base(PropertyName) 
		{
			this.Category = "item\\Grid";
			DefaultValue = RuntimeColumnReorderValue.No;
		}

		public readonly static AllowRuntimeColumnReorderSettingsProperty Instance = new AllowRuntimeColumnReorderSettingsProperty();
	}

	/// <summary>
	/// Unlike the settings version, this one has no fixed default. Its value falls back to whatever
	/// the settings instance holds for the current model.
	/// </summary>
	public abstract class AllowRuntimeColumnReorderProperty : Property<RuntimeColumnReorderValue>
	{
		private const string PropertyName = "AllowRuntimeColumnReorder"; 
		public AllowRuntimeColumnReorderProperty() : base(PropertyName)
		{
			DefaultResolver = new AllowRuntimeColumnReorderDefaultResolver();
		}
	}
}
