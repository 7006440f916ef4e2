/*
 * Looks up a web panel by name in the model and wraps its key in a reference, or returns null when
 * no such panel exists. The HTML and responsive lookups run the same query.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Packages.Patterns.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Architecture.Common.Objects;

	public static class DefaultInteractionHelper
	{
		public static KBObjectReference GetHtmlLayout(KBModel model, string objectName)
		{
			KBObject results = KBObject.Get(model, ObjClass.WebPanel, new QualifiedName(objectName));
			return (results != null) ? new KBObjectReference(results.Key) : null;
		}
		public static KBObjectReference GetResponsiveLayout(KBModel model, string objectName)
		{
			KBObject results = KBObject.Get(model, ObjClass.WebPanel, new QualifiedName(objectName));
			return (results != null) ? new KBObjectReference(results.Key) : null;
		}
	}
}
