/*
 * Loads an external assembly by reflection once per process and forwards UpdateAllResources calls
 * to a static method found in it. The static constructor triggers the load, and the flags keep
 * later calls from retrying it.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using System;
using System.IO;
using System.Reflection;

namespace LanviRa.Utils
{
	public class Integration
	{
		private static bool m_referencesLoaded;
		private static bool m_loadSuccess;

		private static MethodInfo m_updateAllResourcesMethod;
		private static Type m_generatorType;

		static Integration()
		{
			LoadReferences();
		}
		private static bool LoadReferences()
		{
			if (m_referencesLoaded)
			{
				return m_loadSuccess;
			}
			// Set before the attempt, so a failed load is never retried and later calls return the
			// first result.
			m_referencesLoaded = true;

			string assemblyFilePath = Path.Combine(PathHelper.PackagesPath, "LanviRa.KBUtilities.dll");

			try
			{
				Assembly a = Assembly.LoadFrom(assemblyFilePath);
				if (a != null)
				{
					string typeName = "LanviRa.KBUtilities.AuditIntegration";
					m_generatorType = a.GetType(typeName);
					if (m_generatorType != null)
					{
						m_updateAllResourcesMethod = m_generatorType.GetMethod("UpdateAllResources");
						m_loadSuccess = true;
					}
					else
					{
						SELDAZOOutput.Error("Assembly '" + assemblyFilePath + "' does not contain type '" + typeName + "'.");
					}
				}
				else
				{
					SELDAZOOutput.Error("Could not load assembly '" + assemblyFilePath + "'.");
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged to the event viewer and leave m_loadSuccess false.
				ErrorHandler.ErrorToEventViewer(ex, Context.Model, @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa.Utils\Integration.cs", 48);
			}
			return m_loadSuccess;
		}
		static public bool UpdateAllResources(KBModel model)
		{
			return ExecuteUpdateResources(m_updateAllResourcesMethod, model);
		}

		/// <summary>
		/// Returns false when the method was not found; otherwise it invokes the static method with
		/// the model and casts its result to bool.
		/// </summary>
		private static bool ExecuteUpdateResources(MethodInfo method, KBModel model)
		{
			return method != null && (bool)method.Invoke(null, new object[] { model });
		}
	}
}
