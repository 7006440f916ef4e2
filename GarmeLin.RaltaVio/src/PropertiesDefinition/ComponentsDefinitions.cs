/*
 * Provides one shared width definition and one shared height definition, each built on
 * SizeableHelper.Instance and reachable only through its static Instance, because the constructors
 * are private.
 */
namespace GarmeLin.RaltaVio.PropertiesDefinition
{
	public class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
	{
		private static readonly WidthProperty instance = new WidthProperty();

		private WidthProperty() : base(SizeableHelper.Instance) { }

		new public static WidthProperty Instance
		{
			get { return instance; }
		}
	}

	public class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
	{
		private static readonly HeightProperty instance = new HeightProperty();

		private HeightProperty() : base(SizeableHelper.Instance) { }

		new public static HeightProperty Instance
		{
			get { return instance; }
		}
	}
}
