// The prompt's auto-resize property, which its attribute and variable
// elements read, and the helper that tells the shared sizing properties (width, height, auto-resize) where the
// prompt's elements keep their attribute or based-on object; like 012's.
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.RaltaVio.PropertiesDefinition
{
	public class AutoResizeProperty : GarmeLin.SELDAZO.Common.PropertyDefinitions.AutoResizeProperty
	{
		public static AutoResizeProperty Instance { get; } = new AutoResizeProperty();

		public override int GetFirstColumnAutoresizeValue(IPropertyBag properties) => 0;

		public override IAttributeSizePropertyContextProxy GetSizeableHelper() => SizeableHelper.Instance;
	}

	public class SizeableHelper : GarmeLin.SELDAZO.Common.PropertyDefinitions.SizeableHelper
	{
		public static readonly SizeableHelper Instance = new SizeableHelper();

		public override string GetAttributeElementName() => "Attribute";
		public override string GetVariableElementName() => "Variable";
		public override string GetAttributePropertyName() => "attribute";
		public override string GetBasedOnPropertyName() => "basedOn";
	}
}
