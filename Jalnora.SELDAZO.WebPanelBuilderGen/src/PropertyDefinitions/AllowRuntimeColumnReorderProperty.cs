/*
 * Reuses the shared runtime column reorder property unchanged and publishes a single static
 * Instance for registration. The public constructor adds nothing, so all behaviour comes from the
 * base definition.
 */
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class AllowRuntimeColumnReorderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.AllowRuntimeColumnReorderProperty
	{
		public static AllowRuntimeColumnReorderProperty Instance { get; } = new AllowRuntimeColumnReorderProperty();
        public AllowRuntimeColumnReorderProperty()
		{ }
	}
}
