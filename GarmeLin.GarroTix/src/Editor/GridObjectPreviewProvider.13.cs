/*
 * Supplies the GarroTix preview base with the template folder and with the variables and web form
 * DKT names for a grid object pattern element.
 */
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public GridObjectPreviewProvider(PatternInstanceElement e) : base(e) {}

		public override string GetTemplatesPath()
		{
			return @"Packages\Patterns\GarroTix\Templates";
		}

		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}
		public override string GetWebFormDKT()
		{
			return "BaseGridObjectWebForm";
		}
	}
}
