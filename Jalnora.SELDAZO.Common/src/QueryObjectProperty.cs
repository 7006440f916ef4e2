/*
 * Defines the shared Query reference property, keyed by PropertyNames.QueryObject. It accepts only
 * Query objects, disallows an empty choice and a missing object, and is checked by a non-empty
 * valid resolver with no dependencies.
 */
using Artech.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common
{
	public class QueryObjectProperty : KBObjectReferenceProperty
	{
		protected QueryObjectProperty() : base(PropertyNames.QueryObject, "Query")
		{
			ObjectTypes = new[] { ObjClass.Query };
			ReferenceAttribute.AllowNone = false;
			ReferenceAttribute.AllowMissingObject = false;
			ValidResolver = new NotEmptyKBObjectReferencePropertyValidResolver(EmptyStringArray);
		}

		public static QueryObjectProperty Instance { get; } = new QueryObjectProperty();
	}
}
