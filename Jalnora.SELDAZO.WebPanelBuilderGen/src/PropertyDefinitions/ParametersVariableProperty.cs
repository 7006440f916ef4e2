/*
 * Creates the one shared parameters variable property; its first string, "ParametersVariable",
 * differs from its last, "Parameters".
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ParametersVariableProperty : VariableNamePropertyBase
	{
		ParametersVariableProperty()
			: base("ParametersVariable", "Parameters", "Parameters")
		{
		}

		static ParametersVariableProperty()
		{
			Instance = new ParametersVariableProperty();
		}
	}
}
