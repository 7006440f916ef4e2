// Its callers are FilterNode's properties, resolvers and default values.
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public partial class FilterNode
	{
		/// <summary>
		/// Names of the filter's node properties, as stored in its property bag.
		/// </summary>
		internal static class PropertiesNames
		{
			public const string Description = "Description";
			public const string BasedOn = "BasedOn";
			public const string FilterType = "FilterType";
			public const string ConditionAttributes = "ConditionAttributes";
			public const string Condition = "Condition";
			public const string InternalName = "InternalName";
			public const string NoSkip = "NoSkip";
		}
	}
}
