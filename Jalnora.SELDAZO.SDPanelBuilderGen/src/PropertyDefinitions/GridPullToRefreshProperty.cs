/*
 * Defines the boolean PullToRefresh property, false by default and exposed through one shared
 * Instance; unlike the properties beside it, it sets no category.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
	/// <summary>
	/// Gets or sets the PullToRefreshProperty
	/// </summary>
	class GridPullToRefreshProperty : Property<bool>
	{
		const string PropertyName = "PullToRefresh";

		protected GridPullToRefreshProperty() : base(PropertyName)
		{
			DefaultValue = false;
		}

		public static readonly GridPullToRefreshProperty Instance = new GridPullToRefreshProperty();
	}
}
