/*
 * Creates the one shared AxesVariable property from three fixed strings and stores it in Instance.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class AxesVariableProperty : VariableNamePropertyBase
	{
		AxesVariableProperty()
			: base("AxesVariable", "Elements", "Axes")
		{
		}

		static AxesVariableProperty()
		{
			Instance = new AxesVariableProperty();
		}
	}
}
