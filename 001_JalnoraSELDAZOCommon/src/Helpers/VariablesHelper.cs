using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class Helpers
	{
		public static class VariablesHelper
		{
			public static string BusinessComponent(string name, Transaction t)
			{
				return BusinessComponent(name, t, null);
			}

			public static string BusinessComponent(string name, Transaction t, Dictionary<string, object> properties)
			{
				// Objects in the root module are named alone; others get ", " and the module's
				// qualified name, and a null transaction gives an empty value.
				string value = t != null ? t.Module.IsRoot ? t.Name : string.Format("{0}, {1}", t.Name, ((KBObject)t.Module).QualifiedName) : string.Empty;

				return Variables.BusinessComponent(name, value, properties);
			}
		}
	}
}
