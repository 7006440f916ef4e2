/*
 * Checks pattern settings in two stages: the inherited validation runs first, and only if it
 * passes are all AutomaticRuleTemplate elements checked for a valid name and a usable optional
 * name-matching regular expression. Each failure is added to the output as an error positioned at
 * the offending element.
 */
using System;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Common.Location;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Artech.Packages.Patterns;
using Messages = LanviRa.Resources.Messages;
using OutputError = LanviRa.Utils.OutputError;
//regex

namespace GarmeLin.GarroTix
{
	internal class K2BESSettingsValidator : PatternSettingsValidator
	{
		public override bool Validate(PatternSettings instance, OutputMessages output)
		{
			PerformanceHelper ph = new PerformanceHelper(instance, "Settings Validator");
			// The && short-circuits, so template checks run only after base validation succeeds;
			// otherwise only the base errors are reported.
			return base.Validate(instance, output) &&
				ValidateAutomaticRuleTemplates(instance, output);
		}

		bool ValidateAutomaticRuleTemplates(PatternSettings instance, OutputMessages output)
		{
			// Stays true until any check fails, and the loop keeps going so every invalid template
			// is reported in one pass.
			bool isValid = true;

			PatternInstancePart rootPart = instance.PatternPart;
			foreach (PatternInstanceElement current in rootPart.SelectElements("//AutomaticRuleTemplate"))
			{
				#region Name
				string ruleTemplateName = current.Attributes.GetPropertyValue<string>("name");
				if (!GarmeLin.SELDAZO.Common.Helper.RuleNameIsValid(ruleTemplateName))
				{
					output.Add(new OutputError(new Message(Messages.AutomaticRuleTemplateNameIsNotValid, ruleTemplateName), new PatternElementPosition(current)));
					isValid = false;
				}
				#endregion

				#region NameRegex
				string nameRegex = current.Attributes.GetPropertyValue<string>("nameMatchRegex");
				// A missing or blank pattern means no name filter, so "   " trims to empty and is
				// skipped rather than reported as an invalid expression.
				if (nameRegex != null && !String.IsNullOrEmpty(nameRegex.Trim()))
				{
					if (!LanviRa.Utils.RegexHelper.IsValidRegex(nameRegex))
					{
						output.Add(new OutputError(new Message(Messages.AutomaticRuleTemplateRegularExpressionIsNotValid, nameRegex), new PatternElementPosition(current)));
						isValid = false;
					}
				}
				#endregion
			}
			return isValid;
		}
	}
}
