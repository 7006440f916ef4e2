/*
 * Defines the optional query-component Icon property as a reference restricted to Image objects;
 * callers reach its definition through the single static Instance, created once during type
 * initialization.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common
{
	public class QueryIconProperty : KBObjectReferenceProperty
	{
		/// <summary>
		/// Returns the Definition of the shared Instance, so every caller gets the same definition
		/// object.
		/// </summary>
		public static PropDefinition PropertyDefinition => Instance.Definition;

		/// <summary>
		/// Optional icon: only Image objects are accepted, and none is allowed.
		/// </summary>
		protected QueryIconProperty() : base("icon", "Icon")
		{
			Category = PropertyNames.ComponentDefinitionCategory;
			Description = "Icon used to identify this query in runtime";
			ObjectTypes = new[] { ObjClass.Image };
			ReferenceAttribute.AllowNone = true;
		}

		public static QueryIconProperty Instance { get; } = new QueryIconProperty();
	}
}
