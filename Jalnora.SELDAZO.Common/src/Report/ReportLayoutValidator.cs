/*
 * Checks a layout procedure against the report template rules. Each present block listed in
 * RequiredControls must contain its controls, each required block must exist, and a missing
 * optional block only produces a warning. Errors and warnings are added to the given message list,
 * and the result is false if any error was added. A fresh, uncached ReportLayoutDefinition is
 * built, so a stale cache entry from Get does not affect the checks.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Strings = LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.Common.Report
{
	#region Public Classes

	public static class ReportLayoutValidator
	{
		public static bool Validate(Procedure layoutProcedure, OutputMessages outputMessages)
		{
			bool ok = true;

			// List all print blocks and required controls, and controls in those print blocks.
			ReportLayoutDefinition layoutDef = new ReportLayoutDefinition(layoutProcedure);

			foreach (ReportLayoutDefinition.PrintBlockDefinition printBlockDef in layoutDef.PrintBlockDefinitions)
			{
				// Check required controls.
				if (ReportLayoutDefinition.ControlNames.RequiredControls.ContainsKey(printBlockDef.Name))
				{
					foreach (string controlName in ReportLayoutDefinition.ControlNames.RequiredControls[printBlockDef.Name])
					{
						if (printBlockDef.GetControl(controlName) == null)
						{
							// Each missing control adds its own error, so one block can produce
							// several.
							outputMessages.Add(SELDAZOOutput.GetError("Missing required control '" + controlName + "' in print block '" + printBlockDef.Name + "'.", new KBObjectPosition(layoutProcedure.Layout)));
							ok = false;
						}
					}
				}
			}

			// Check required and opional print blocks.
			foreach (string printBlockName in ReportLayoutDefinition.PrintBlockNames.RequiredPrintBlocks)
			{
				bool found = false;
				foreach (ReportLayoutDefinition.PrintBlockDefinition printBlockDef in layoutDef.PrintBlockDefinitions)
					if (Strings.EqualsIgnoreCase(printBlockDef.Name, printBlockName))
					{
						found = true;
						break;
					}
				// A missing required block makes the result false. The optional-block loop below
				// never changes the result.
				ok &= found;
				if (!found)
					outputMessages.Add(SELDAZOOutput.GetError("Missing required print block '" + printBlockName + "'.", new KBObjectPosition(layoutProcedure.Layout)));
			}

			foreach (string printBlockName in ReportLayoutDefinition.PrintBlockNames.OptionalPrintBlocks)
			{
				bool found = false;
				foreach (ReportLayoutDefinition.PrintBlockDefinition printBlockDef in layoutDef.PrintBlockDefinitions)
					if (Strings.EqualsIgnoreCase(printBlockDef.Name, printBlockName))
					{
						found = true;
						break;
					}
				// A missing optional block only adds a warning and leaves the result unchanged.
				if (!found)
					outputMessages.Add(SELDAZOOutput.GetWarning("Missing optional print block '" + printBlockName + "'.", new KBObjectPosition(layoutProcedure.Layout)));
			}
			return ok;
		}

	}

	#endregion
}
