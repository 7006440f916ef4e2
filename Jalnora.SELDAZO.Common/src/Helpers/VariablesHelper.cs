using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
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
				string value = t != null ? t.Module.IsRoot ? t.Name : string.Format("{0}, {1}", t.Name, t.Module.QualifiedName) : string.Empty;

				return Variables.BusinessComponent(name, value, properties);
			}

			/// <summary>
			/// Types the variable with the SDT named "Sdt" or with the level "Sdt.Level" of it. An SDT
			/// the model does not hold is written by its name alone.
			/// </summary>
			public static void SetSDTType(KBModel model, string sdtName, Variable variable)
			{
				int dot = sdtName.IndexOf('.');
				string name = dot < 0 ? sdtName : sdtName.Substring(0, dot);
				string level = dot < 0 ? null : sdtName.Substring(dot + 1);
				SDT sdt = SDT.Get(model, name);
				if (sdt != null)
				{
					SetSDTLevelType(variable, sdt, level);
				}
				else
				{
					variable.Type = eDBType.GX_SDT;
					variable.SetPropertyValue("ATTCUSTOMTYPE", new AttCustomType(sdtName));
				}
			}

			/// <summary>
			/// Types the variable with the whole SDT.
			/// </summary>
			public static void SetSDTType(Variable variable, SDT sdt)
			{
				SetSDTLevelType(variable, sdt, null);
			}

			/// <summary>
			/// Types the variable with a level of the SDT ("Sdt.Level, Module"); a null level means the
			/// whole SDT, and a null SDT leaves the variable as it is.
			/// </summary>
			public static void SetSDTLevelType(Variable variable, SDT sdt, string level)
			{
				if (sdt == null)
				{
					return;
				}
				string module = sdt.Module?.QualifiedName.ToString() ?? string.Empty;
				variable.Type = eDBType.GX_SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", new AttCustomType(TypeString(sdt.Name, level, module)));
			}

			/// <summary>
			/// Types the variable with a level of the object given by its qualified name
			/// ("Module.Name"), as for "GeneXus.Common.Messages" and its level "Message".
			/// </summary>
			public static void SetExternalObjectType(Variable variable, KBModel model, string qualifiedName, string level)
			{
				int dot = qualifiedName.LastIndexOf('.');
				string module = dot < 0 ? string.Empty : qualifiedName.Substring(0, dot);
				string name = dot < 0 ? qualifiedName : qualifiedName.Substring(dot + 1);
				variable.SetPropertyValue("ATTCUSTOMTYPE", new AttCustomType(TypeString(name, level, module)));
			}

			private static string TypeString(string name, string level, string module)
			{
				string type = string.IsNullOrEmpty(level) ? name : name + "." + level;
				return string.IsNullOrEmpty(module) ? type : type + ", " + module;
			}
		}
	}
}
