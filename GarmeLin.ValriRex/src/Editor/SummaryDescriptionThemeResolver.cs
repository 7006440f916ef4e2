/*
 * Reuses the description-theme default but returns "TextBlock_BoxTitle" for the Modern
 * design-system family; Flat still gets "Label".
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.ValriRex.Editor
{
	public class SummaryDescriptionThemeResolver : GenericDescriptionThemeResolver
	{
		protected override string GetModernValue()
		{
			return "TextBlock_BoxTitle";
		}
	}
}
