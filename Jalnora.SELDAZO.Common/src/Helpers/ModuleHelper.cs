/*
 * Builds qualified names for objects placed in a module. An empty module name or the root module
 * gives the bare object name, otherwise the module is joined with a dot, as in "Sales" and
 * "Invoice" giving "Sales.Invoice". The SDT form puts the module after a comma instead, giving
 * "Invoice,Sales".
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class ModuleHelper
	{
		public static string GetQualifiedName(this KBObject parentObject, string objectName)
		{
			return string.IsNullOrEmpty(parentObject.QualifiedName.ModuleName) ? objectName : parentObject.QualifiedName.ModuleName + "." + objectName;
		}

		public static string GetQualifiedName(string moduleName, string objectName)
		{
			return string.IsNullOrEmpty(moduleName) ? objectName : moduleName + "." + objectName;
		}

		public static string GetQualifiedName(Module module, string objectName)
		{
			return module.IsRoot ? objectName : GetQualifiedName(module.QualifiedName.ToString(), objectName);
		}

		public static string GetSDTQualifiedName(KBObject parentObject, string objectName)
		{
			return string.IsNullOrEmpty(parentObject.QualifiedName.ModuleName) ? objectName : objectName + "," + parentObject.QualifiedName.ModuleName;
		}
	}
}
