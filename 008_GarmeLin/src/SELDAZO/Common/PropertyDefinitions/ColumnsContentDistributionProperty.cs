using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Assigns the inherited Instance member, so the shared instance the base type exposes is this
	/// subclass once this type is initialized.
	/// </summary>
	public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
	{
		public static readonly ColumnsContentDistributionProperty Instance;

		static ColumnsContentDistributionProperty()
		{
			ColumnsContentDistributionProperty.Instance = new ColumnsContentDistributionProperty();
		}

		// Joined from the copy in src/K2B/Common/PropertyDefinitions/ColumnsPropertiesProxy.cs: the base needs the pattern's columns proxy.
		private ColumnsContentDistributionProperty() : base(GarmeLin.K2B.Common.PropertyDefinitions.ColumnsPropertiesProxy.Instance)
		{
		}
	}
}
