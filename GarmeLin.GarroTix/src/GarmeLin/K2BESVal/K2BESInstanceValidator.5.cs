/*
 * Checks a pattern instance in several independent passes, each taking the instance and a message
 * sink and returning false when it reports a problem. Most passes select elements from the
 * instance's pattern part with path queries and write one message per offending element,
 * positioned at that element. The passes share no state beyond the messages they write, so they
 * can run in any order. The in-grid check also reads the standard action settings passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Location;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.K2BESVal
{
	partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		bool ValidateWorkWithNotApplied(PatternInstance instance, OutputMessages output)
		{
			// Only a parent that is a Transaction is checked; any other parent, or none, passes.
			Transaction tableOrView = instance.Parent as Transaction;

			// The check fails when a WorkWith pattern instance already exists for that
			// transaction; the message is a warning, but the method still returns false.
			if (tableOrView != null && PatternInstance.Get(tableOrView, LanviRaPatternsConstants.PatternsGuids.WorkWithGUID) != null)
			{
				output.Write(new OutputError("There exists a WorkWith instance referencing this transaction (" + tableOrView.Name, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20199", "How to convert instances")));
				return false;
			}
			else
			{
				return true;
			}
		}

		bool ValidateDynamicLayoutAttrbiutesSectionAttributeNames(PatternInstance instance, OutputMessages output)
		{
			PatternInstance currentInstance = instance;

			bool valid = true;

			foreach (PatternInstanceElement workWithInstance in ((PatternBasePart)currentInstance.PatternPart).SelectElements("//workWith | //subWorkWith"))
			{
				// The query is deferred, so it is evaluated again against the layout attributes on
				// each Contains call below.
				var keyAttributes = from attr in workWithInstance.SelectElements("./layoutContent/layoutAttributes/attribute") select attr.Attributes.GetPropertyValue<string>("name");
	
				foreach (PatternInstanceElement filterAttribute in workWithInstance.SelectElements("./filter/filterAttribute"))
				{
					string keyAttributeName = filterAttribute.Attributes.GetPropertyValue<string>("name");

					// A filter attribute is reported when its name also appears among the layout
					// attributes of the same workWith or subWorkWith; names are compared as exact
					// strings.
					if (keyAttributes.Contains(keyAttributeName))
					{
						output.Write(new OutputError(Titles.K2BYou + keyAttributeName, new PatternElementPosition(filterAttribute)));

						valid = false;
					}
				}
			}

			return valid;
		}

		bool ValidateQueryAdditionalConditions(PatternInstance instance, OutputMessages output)
		{
			bool valid = true;

			foreach (PatternInstanceElement queryObject in ((PatternBasePart)instance.PatternPart).SelectElements("//queryObject"))
			{
				Code code = SettingsProperties.AdditionalCondition.GetValue(queryObject.Attributes);

				// Stays null when the element has no additional condition, and that null is what
				// the macro validator receives.
				object macroEvaluatorDetachedObject = null;

				if (code != null)
				{
					macroEvaluatorDetachedObject = code.ToString();
				}

				// The non-short-circuit & makes every query object get verified and report its
				// messages, even after an earlier one has failed.
				valid = MacroValidator.Verify((string)macroEvaluatorDetachedObject, output,
													new PatternElementPosition(queryObject)) & valid;
			}

			return valid;
		}

		bool ValidateQueryObjectNotNull(PatternInstance instance, OutputMessages output)
		{
			bool valid = true;

			foreach (PatternInstanceElement queryObject in ((PatternBasePart)instance.PatternPart).SelectElements("//queryObject"))
			{
				// As above, & keeps checking the remaining query objects after a failure.
				valid = KBObjectReferenceValidator.VerifyNotNull(SettingsProperties.KBObjectReference.GetValue(queryObject.Attributes), output,
															new PatternElementPosition(queryObject)) & valid;
			}

			return valid;
		}

		bool ValidateLayoutVariables(PatternInstance instance, OutputMessages output)
		{
			bool valid = true;

			foreach (PatternInstanceElement layoutVariable in ((PatternBasePart)instance.PatternPart).SelectElements("//layoutVariable"))
			{
				// Variables not marked for inclusion are skipped entirely, whatever their
				// references.
				if (!layoutVariable.Attributes.GetPropertyValue<bool>("include"))
				{
					continue;
				}

				string source = layoutVariable.Attributes.GetPropertyValue<string>("source");

				// Each source needs its matching reference, and sources other than Variable and
				// Attribute get no check. A missing reference is reported as a warning but still
				// makes the result false.
				if (source == "Variable")
				{
					if (layoutVariable.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference") == null)
					{
						output.Write(new OutputError("The variable value is not defined.", MessageLevel.Warning, new PatternElementPosition(layoutVariable)));

						valid = false;
					}
				}
				else if(source == "Attribute")
				{
					if (layoutVariable.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == null)
					{
						output.Write(new OutputError("The attribute value is not defined.", MessageLevel.Warning, new PatternElementPosition(layoutVariable)));

						valid = false;
					}
				}
			}

			return valid;
		}

		bool ValidateInGridActions(PatternInstance instance, GarroTixSettings settings, OutputMessages output)
		{
			bool valid = true;

			foreach(PatternInstanceElement workWithInstance in ((PatternBasePart)instance.PatternPart).SelectElements("//workWith|//subWorkWith"))
			{
				PatternInstanceElement layoutContentSection = workWithInstance.Children.FirstOrDefault(c => c.Type == "LayoutContent");
				PatternInstanceElement attributesSection = workWithInstance.Children.FirstOrDefault(c => c.Type == "Attributes");

				// Only elements that have a LayoutContent child and no Attributes child are
				// checked.
				if (layoutContentSection == null || attributesSection != null)
				{
					continue;
				}

				// Skips the element when its layout content already holds a LayoutActions child,
				// so the check goes on only when there is none.
				if (!layoutContentSection.Children.All(e => e.Type != "LayoutActions"))
				{
					continue;
				}

				// Collects the names of displayed actions anywhere beneath the element, not just
				// its direct children.
				List<string> updateDeleteActions = new List<string>(workWithInstance.SelectElements(".//action")
										 .Where(a => a.Attributes.GetPropertyValue<bool>(SettingsProperties.Display))
										 .Select(a => a.Attributes.GetPropertyValue<string>(SettingsProperties.Name)));

				PatternInstanceElement modesSection = workWithInstance.Children.FirstOrDefault(e => e.Type == "Modes");

				// Update and Delete modes count only when they are enabled here and the matching
				// standard action setting uses the transaction InGrid.
				if (modesSection != null)
				{
					if(modesSection.Attributes.GetPropertyValue<bool>("Update") && settings.StandardActions.Update.TransactionUsage == "InGrid")
					{
						updateDeleteActions.Add("Update");
					}

					if(modesSection.Attributes.GetPropertyValue<bool>("Delete") && settings.StandardActions.Delete.TransactionUsage == "InGrid")
					{
						updateDeleteActions.Add("Delete");
					}
				}

				// Example: a displayed action named Export plus an enabled Update mode set to
				// InGrid gives the list "Export, Update", which follows the identifier and
				// description in one warning.
				if (updateDeleteActions.Count() > 0)
				{
					output.Write(new OutputError(Titles.InGridTransaction + workWithInstance.Identifier + workWithInstance.Attributes.GetPropertyValue<string>("description") + string.Join(", ", updateDeleteActions), MessageLevel.Warning, new PatternElementPosition(workWithInstance)));

					valid = false;
				}
			}

			return valid;
		}
	}
}
