// K2BESCustomProperties adds AutoResizeProperty.Instance to the attribute and variable elements,
// and their Load reads it; it is the pattern's own kind of 001's and 008's abstract AutoResizeProperty.
// As its sibling, 012's AutoResizeProperty, it is over 008's, with this pattern's SizeableHelper.
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.GarroTix.PropertiesDefinition
{
	public class AutoResizeProperty : GarmeLin.SELDAZO.Common.PropertyDefinitions.AutoResizeProperty
	{
		public static AutoResizeProperty Instance { get; } = new AutoResizeProperty();

		public override int GetFirstColumnAutoresizeValue(IPropertyBag properties)
		{
			return 0;
		}

		public override IAttributeSizePropertyContextProxy GetSizeableHelper()
		{
			return SizeableHelper.Instance;
		}
	}
}
