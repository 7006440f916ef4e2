/*
 * Runs validation checks on a pattern instance. Each method selects elements with XPath-like
 * queries, adds an OutputError to the shared output for each problem it finds, and returns false
 * if any check failed. ValidateEditMode stops at its first failing check. The other validators
 * keep scanning so that every offending element is reported. ValidateConditions builds one
 * Procedure per call and passes it to each per-level helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resources.Properties;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix;

namespace GarmeLin.K2BESVal
{
	partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Without smooth UX, any level whose EditMode is PopUp, TwoPane or Inline fails. Each
		/// Inline level is then checked in this order: business-component transaction, grid shape,
		/// autonumbered keys, column types, then update and delete against an InGrid layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateEditMode(PatternInstance instance, GarroTixSettings settings, bool hasSmoothUX, OutputMessages output)
		{
			if (!hasSmoothUX)
			{
				foreach (PatternInstanceElement level in instance.SelectElements("//workWith | //subWorkWith"))
				{
					string mode = level.Properties["EditMode"].ToString();
					if (mode == "PopUp" || mode == "TwoPane" || mode == "Inline")
					{
						output.Add(
							new OutputError(K2BESPatterns.messagePopUpNotSupported,
								MessageLevel.Error,
								new PatternElementPosition(level)));
						return false;
					}
				}
			}

			foreach (PatternInstanceElement level in instance.SelectElements("//workWith | //subWorkWith"))
			{
				string mode = level.Properties["EditMode"].ToString();

				if (mode == "Inline")
				{
					// For a WorkWith level the transaction is the instance's rule part, and for a
					// SubWorkWith it is the relatedTransaction property. Any other value leaves it
					// null, which the next check reports as not a business component.
					Transaction transaction = null;
					if (level["WorkWith"] == "WorkWith")
						transaction = instance.Rule.Part as Transaction;
					else if (level["WorkWith"] == "SubWorkWith")
						transaction = level.Properties.GetPropertyValue<Transaction>("relatedTransaction");

					// A null transaction returns here, so the later Structure and layout lookups
					// never dereference null.
					if (transaction == null || !transaction.Properties.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						output.Add(
							new OutputError(K2BESPatterns.messageTransactionIsNotBusinessComponentError, MessageLevel.Error,
								new PatternElementPosition(level)));
						return false;
					}

					var gridColumns = level.SelectElements(null).FirstOrDefault(c => c["LayoutPart"] == "Attributes");
					var gridLayout = level.SelectElements(null).FirstOrDefault(c => c["LayoutPart"] == "LayoutContent");
					
					// The grid must have an Attributes part and must not have a LayoutContent
					// part. Missing columns or a free-form layout are both reported as breaching
					// smart-device limits.
					if (gridColumns == null || gridLayout != null)
					{
						output.Add(
							new OutputError(K2BESPatterns.messageGridBreachesSmartDevicesLimitationsError, MessageLevel.Error,
								new PatternElementPosition(level)));
						return false;
					}

					// Selects primary-key attributes whose base attribute is autonumbered. Their
					// names are joined with ", " into a single message, so keys A and B give "A,
					// B".
					var primaryKeys = transaction.Structure.Root.PrimaryKey.Where(attribute => attribute.Attribute.IdBasedOn.GetObject<Jalnora.Genexus.Common.Objects.Attribute>().IsAutoNumber);

					if (primaryKeys.Any())
					{
						output.Add(
							new OutputError(String.Format(K2BESPatterns.messageNonEditableAttributes, String.Join(", ", primaryKeys.Select(attribute => attribute.Attribute.IdBasedOn.Name))), MessageLevel.Error, new PatternElementPosition(level)));
						return false;
					}

					// This is a lazy query that is enumerated by both IsEmpty and the loop. Each
					// unsupported column gets its own error before the method returns false.
					var columns = gridColumns.SelectElements(null).Where(col => IsUnsupportedType(col));

					if (!columns.IsEmpty())
					{
						foreach (var column in columns)
						{
							output.Add(
								new OutputError((String.Format(K2BESPatterns.messageUnsupportedAttribute, column.Properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute").Name)), MessageLevel.Error,
									new PatternElementPosition(column)));
						}
						return false;
					}

					// First throws if the level has no Modes part. Update enabled together with an
					// InGrid custom layout for this transaction is rejected, and Delete is checked
					// the same way next.
					if (level.SelectElements(null).First(c => c["LayoutPart"] == "Modes")
							.Properties.GetPropertyValue<bool>("Update") &&
						settings.Layout.CustomLayout.GetLayouts(transaction).Contains("InGrid"))
					{
						output.Add(new OutputError(K2BESPatterns.messageCantUpdateInGrid, MessageLevel.Error,
							new PatternElementPosition(level)));
						return false;
					}

					if (level.SelectElements(null).First(c => c["LayoutPart"] == "Modes")
							.Properties.GetPropertyValue<bool>("Delete") &&
						settings.Layout.CustomLayout.GetLayouts(transaction).Contains("InGrid"))
					{
						output.Add(new OutputError(K2BESPatterns.messageCantDeleteInGrid, MessageLevel.Error,
							new PatternElementPosition(level)));
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true only for Attribute columns whose attribute type is in unsupportedTypes, so
		/// other layout parts are never treated as unsupported.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsUnsupportedType(PatternInstanceElement col)
		{
			return (col["LayoutPart"] == "Attribute") &&
				   ((IEnumerable<eDBType>)unsupportedTypes).Contains(col.Properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute").Type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateAdvancedFilters(PatternInstance instance, bool hasSmoothUX, OutputMessages output)
		{
			// Fails only when smooth UX is off and at least one AdvancedFilters element exists.
			// The error carries no element position.
			if (!hasSmoothUX && !instance.SelectElements($"//AdvancedFilters").IsEmpty())
			{
				output.Add(new OutputError(K2BESPatterns.messageMainPanelHasNoFilter));
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateConditions(PatternInstance instance, OutputMessages output)
		{
			Procedure root;
			bool pass;
			// If the model has no inherited business components there is nothing to check, so no
			// Procedure is created.
			if (!instance.KBVersion.Model.GetInheritedBusinessComponents().Any())
				return true;

			root = new Procedure(instance.KBVersion.Model);
			pass = true;

			foreach (PatternInstanceElement level in instance.SelectElements("//workWith | //subWorkWith"))
			{
				// The non-short-circuit & runs both helpers on every level even after a failure,
				// so all errors are collected. Once any call returns false, pass stays false.
				pass = ValidateGridConditions(level, root, output) & pass;
				pass = ValidateConditionParts(level, root, output) & pass;
			}

			// General and parallel transaction elements get only the condition-part check, not the
			// grid check.
			foreach (PatternInstanceElement transaction in instance.SelectElements("//general | //paralelTransaction"))
				pass = ValidateConditionParts(transaction, root, output) & pass;

			return pass;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateControlNames(PatternInstance instance, OutputMessages output, bool isGeneratingResponsive)
		{
			bool result = true;

			// Line separator ids are checked for whitespace only when generating responsive
			// output. Otherwise the method always passes.
			if (!isGeneratingResponsive)
			{
				return result;
			}

			foreach (PatternInstanceElement line in instance.SelectElements("//lineSeparator | //lineSeparatorFilters"))
			{
				string controlName = line.Properties.GetPropertyValue<string>("id");
				if (HasWhiteSpaces(controlName))
				{
					output.Add(new OutputError(K2BESPatterns.messageLineSeperatorWithInvalidName,
						new PatternElementPosition(line)));
					result = false;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool ValidateBusinessComponents(object instance, object output)
		{
			bool result = true;
			// Both parameters are typed as object and cast to PatternBasePart and OutputMessages,
			// so any other argument types throw InvalidCastException. A missing transaction, or
			// one that is not a business component, is an error.
			foreach (PatternInstanceElement namingMethod in ((PatternBasePart) instance).SelectElements(string.Format("//{0}", "businessComponent")))
			{
				Transaction transaction = namingMethod.Properties.GetPropertyValue<Transaction>("transaction");
				if (transaction == null || !transaction.Properties.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
				{
					((OutputMessages)output).Add(new OutputError(K2BESPatterns.messageInvalidTransactionType, new PatternElementPosition(namingMethod)));
					result = false;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateActionNames(PatternInstance instance, OutputMessages output)
		{
			bool result = true;
			foreach (PatternInstanceElement action in instance.SelectElements("//action"))
			{
				string actionName = action.Properties.GetPropertyValue<string>("name");
				// A reserved action name is an error only when the related Modes element has a
				// true boolean property with the same name as the action.
				if (IsActionReserved(actionName) && GetRelatedModesElement(action).Properties.GetPropertyValue<bool>(actionName))
				{
					output.Add(new OutputError(String.Format(K2BESPatterns.messageActionReservedName, actionName), new PatternElementPosition(action)));
					result = false;
				}
				// Both checks run for every action, so a single action can produce two errors.
				if (HasWhiteSpaces(actionName))
				{
					output.Add(new OutputError(K2BESPatterns.messageActionWithInvalidName, new PatternElementPosition(action)));
					result = false;
				}
			}
			return result;
		}
	}
}
