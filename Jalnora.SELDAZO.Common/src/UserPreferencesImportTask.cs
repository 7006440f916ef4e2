/*
 * Background task that opens an output section, updates the user preferences module for the model
 * passed as the first parameter, reports each error on failure, and returns the update's result.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public class UserPreferencesImportTask : Threading
	{
		public override bool Task(params object[] parameters)
		{
			SELDAZOOutput.StartSection(LanviRa.Resources.Messages.LanviRaInstallUserPreferencesModuleSectionName);

			bool ret = UserPreferencesModuleHelper.UpdateVersion(parameters[0] as KBModel, out List<string> errors);

			if (!ret)
			{
				foreach(string error in errors)
					SELDAZOOutput.Error(error);
			}
			return ret;
		}
	}
}
