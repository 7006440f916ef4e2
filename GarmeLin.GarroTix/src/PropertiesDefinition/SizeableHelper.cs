// 009's Width and Height properties hand the sizing context to their bases (001's WidthProperty and
// HeightProperty take an IAttributeSizePropertyContextProxy), and its AutoResizeProperty returns it. As its
// sibling, 012's SizeableHelper, it gives the names this pattern's instance gives its attribute and
// variable elements ("Attribute", "Variable") and the properties that hold their attribute and based-on object.
namespace GarmeLin.GarroTix.PropertiesDefinition
{
	public class SizeableHelper : GarmeLin.SELDAZO.Common.PropertyDefinitions.SizeableHelper
	{
		public static readonly SizeableHelper Instance = new SizeableHelper();

		private SizeableHelper()
		{
		}

		public override string GetAttributeElementName()
		{
			return "Attribute";
		}

		public override string GetVariableElementName()
		{
			return "Variable";
		}

		public override string GetAttributePropertyName()
		{
			return "attribute";
		}

		public override string GetBasedOnPropertyName()
		{
			return "basedOn";
		}
	}
}
