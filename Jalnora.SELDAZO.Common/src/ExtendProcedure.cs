/*
 * Adds four layout-related property definitions to procedures, keyed to the Procedure type and
 * built from the shared Instance of each property.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common
{
	class ExtendProcedure : ExtendPropertiesBase
	{
		public ExtendProcedure()
		{
			// Ties the definitions below to Procedure objects.
			this.PropertyDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<Procedure>();
		}

		public override PropertiesDefinition ExtendProperties()
		{
			PropertiesDefinition propDef = new PropertiesDefinition(PropertyDefinitionKey);

			propDef.Add(IsLayoutProcedureProperty.Instance.Definition);
			propDef.Add(LayoutPreviewImageProperty.Instance.Definition);
			propDef.Add(SpaceBetweenColumnsProperty.Instance.Definition);
			propDef.Add(FilterColumnsByRowProperty.Instance.Definition);
			return propDef;
		}
	}
}
