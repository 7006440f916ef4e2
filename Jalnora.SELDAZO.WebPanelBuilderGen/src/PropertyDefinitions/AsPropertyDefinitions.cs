/*
 * Re-declares control-info property definitions from the common library as subclasses in this
 * namespace, each with its own singleton. No subclass adds behavior. Each one only hides the
 * inherited static Instance with a `new` one typed to the subclass, so code in this namespace gets
 * an instance of the local type.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	/// <summary>
	/// The `new` keyword hides the base member instead of overriding it.
	/// Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty.Instance still returns
	/// the base singleton, which is a separate object from this one.
	/// </summary>
	public class DatasourceDataProviderProperty : Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty
	{
		/// <summary>
		/// The initializer runs once when the type is first used, and the property has no setter,
		/// so every read returns the same object.
		/// </summary>
		public new static DatasourceDataProviderProperty Instance { get; } = new DatasourceDataProviderProperty();
	}

	public class DatasourceDataproviderParametersProperty : Common.PropertyDefinitions.ControlInfo.DatasourceDataproviderParametersProperty
	{
		public new static DatasourceDataproviderParametersProperty Instance { get; } = new DatasourceDataproviderParametersProperty();
	}

	public class ItemValuesProperty : Common.PropertyDefinitions.ControlInfo.ItemValuesProperty
	{
		public new static ItemValuesProperty Instance { get; } = new ItemValuesProperty();
	}

	public class ItemDescriptionsProperty : Common.PropertyDefinitions.ControlInfo.ItemDescriptionsProperty
	{
		public new static ItemDescriptionsProperty Instance { get; } = new ItemDescriptionsProperty();
	}

	/// <summary>
	/// The same pattern holds for every class below: the base type name is kept, and only the
	/// static Instance changes.
	/// </summary>
	public class DataProviderItemValuesProperty : Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty
	{
		public new static DataProviderItemValuesProperty Instance { get; } = new DataProviderItemValuesProperty();
	}

	public class DataProviderItemDescriptionsProperty : Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsProperty
	{
		public new static DataProviderItemDescriptionsProperty Instance { get; } = new DataProviderItemDescriptionsProperty();
	}

	/// <summary>
	/// Which singleton a caller receives depends on the type name it writes. A caller that names
	/// the common class receives the common instance, not this one.
	/// </summary>
	public class SortDescriptionsProperty : Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty
	{
		public new static SortDescriptionsProperty Instance { get; } = new SortDescriptionsProperty();
	}

	public class DatasourceFromProperty : Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty
	{
		public new static DatasourceFromProperty Instance { get; } = new DatasourceFromProperty();
	}

	public class ConditionsProperty : Common.PropertyDefinitions.ControlInfo.ConditionsProperty
	{
		public new static ConditionsProperty Instance { get; } = new ConditionsProperty();
	}

	public class InstantiatedAttributesProperty : Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesProperty
	{
		public new static InstantiatedAttributesProperty Instance { get; } = new InstantiatedAttributesProperty();
	}

	public class ImageRegionsDefinitionDataproviderProperty : Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty
	{
		public new static ImageRegionsDefinitionDataproviderProperty Instance { get; } = new ImageRegionsDefinitionDataproviderProperty();
	}

	/// <summary>
	/// The last pair of classes here follows the same hiding pattern as all the others.
	/// </summary>
	public class ImageRegionsDefinitionDataproviderParametersProperty : Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderParametersProperty
	{
		public new static ImageRegionsDefinitionDataproviderParametersProperty Instance { get; } = new ImageRegionsDefinitionDataproviderParametersProperty();
	}
}
