/*
 * Checks a pattern instance for configuration problems and reports each one as an OutputError
 * added to the shared OutputMessages. Most checks query the instance's pattern part with
 * XPath-style selectors; the rest walk the typed GarroTixInstance, such as its work-withs,
 * sub-work-withs and transactions. Methods named Validate return false once a check fails and true
 * otherwise, and most stop at the first offending element. Methods named Warn return nothing and
 * report every match. The methods share no state beyond the output collection, and none of them
 * depends on another having run first.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Resources;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix
{
	partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Reports a must-be-resolved error for each work-with, and then each sub-work-with, whose
		/// modes have DisplayDA set while HasDisplayDARequirements is false. The error is placed on
		/// the pattern element found from the root at the grid's InternalPatternInstancePartPath.
		/// </summary>
		private void WarnIfDisplayDAAndNotDA(PatternInstance patternInstance, GarroTixInstance esInstance, OutputMessages output)
		{
			foreach (WorkWithElement baseGrid in esInstance.AllWorkWiths())
			{
				if (baseGrid.Modes.DisplayDA && !baseGrid.Modes.HasDisplayDARequirements())
				{
					// The message depends on DAHasNoEditControlInfo: the "is combo" text when it
					// is true, otherwise the "not in grid" text.
					if (baseGrid.Modes.DAHasNoEditControlInfo())
						output.Add(new OutputError(
							string.Format(Messages.WorkWithHasDisplayDAButDAIsCombo, baseGrid.Name),
							MessageLevel.MustBeResolved,
							new IPosition[]
							{
								new PatternElementPosition(patternInstance.PatternPart.RootElement.SelectSingleElement(baseGrid.InternalPatternInstancePartPath))
							}));
					else 
						output.Add(new OutputError(
							string.Format(Messages.WorkWithHasDisplayDAButDaIsNotInGrid, baseGrid.Name),
							MessageLevel.MustBeResolved,
							new IPosition[]
							{
								new PatternElementPosition(patternInstance.PatternPart.RootElement.SelectSingleElement(baseGrid.InternalPatternInstancePartPath))
							}));
				}
			}
			// Same check as the work-with loop, but with the sub-work-with message keys, so the
			// user can tell which kind of grid is affected.
			foreach (SubWorkWithElement baseGrid in esInstance.AllSubWorkWiths())
			{
				if (baseGrid.Modes.DisplayDA && !baseGrid.Modes.HasDisplayDARequirements())
				{
					if (baseGrid.Modes.DAHasNoEditControlInfo())
						output.Add(new OutputError(
							string.Format(Messages.SubWorkWithHasDisplayDAButDAIsCombo, baseGrid.Name),
							MessageLevel.MustBeResolved,
							new IPosition[]
							{
								new PatternElementPosition(patternInstance.PatternPart.RootElement.SelectSingleElement(baseGrid.InternalPatternInstancePartPath))
							}));
					else 
						output.Add(new OutputError(
							string.Format(Messages.SubWorkWithHasDisplayDAButDaIsNotInGrid, baseGrid.Name),
							MessageLevel.MustBeResolved,
							new IPosition[]
							{
								new PatternElementPosition(patternInstance.PatternPart.RootElement.SelectSingleElement(baseGrid.InternalPatternInstancePartPath))
							}));
				}
			}
		}

		/// <summary>
		/// Checks the name attribute of every filterAttribute, sdtItem, businessComponent, sdt and
		/// variable element at any depth. Only the first invalid name is reported, because the
		/// method returns at once.
		/// </summary>
		private bool ValidateVariableNames(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement ks2DSVar in	((PatternInstancePart) instance.PatternPart).SelectElements("//filterAttribute|//sdtItem|//businessComponent|//sdt|//variable"))
			{
				string varName = (string) ks2DSVar.Attributes["name"];

				// A name that fails the basic check gets a should-be-resolved error. The
				// collection-aware check below runs only for names that pass.
				if (!Helper.VariableNameIsValid(varName))
				{
					output.Add(
						new OutputError(
							string.Format(LanviRa.Resources.Messages.IsNotAValidVariableName, varName),
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(ks2DSVar) }
							));

					return false;
				}
				else
				{
					// IsCollection is read from the element's own properties. The helper gets the
					// model, a position and the output, so any message about this name comes from
					// the helper.
					Boolean isCollection = ks2DSVar.Attributes.GetPropertyValue<Boolean>("IsCollection");
					if (!LanviRaExtendedControlsHelper.ValidateVariableName(varName, isCollection, instance.Model, new PatternElementPosition(ks2DSVar), output))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Validates the name of each parameter element with the same basic rule used for
		/// variables. Parameters get no collection-aware check, and the method stops at the first
		/// invalid name.
		/// </summary>
		private bool ValidateParameterNames(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement ks2DSParameter in ((PatternInstancePart)instance.PatternPart).SelectElements("//parameter"))
			{
				string varName = (string)ks2DSParameter.Attributes["name"];
				// Parameter names may start with the variable prefix, which is removed once before
				// validation. For example, "&CustomerId" is checked as "CustomerId", while "&&x"
				// becomes "&x" and goes on to the validity check.
				if (varName.StartsWith("&"))
					varName = varName.Substring(1);

				if (!Helper.VariableNameIsValid(varName))
				{
					output.Add(
						new OutputError(
							string.Format(LanviRa.Resources.Messages.IsNotValidParameterName, varName),
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(ks2DSParameter) }
							));

					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Component codes are read from the code attribute of general, paralelTransaction,
		/// subWorkWith, userDefined, historyComponent and components elements. They must meet the
		/// same rule as variable names, and only the first bad code is reported.
		/// </summary>
		private bool ValidateComponentCodes(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement ks2DSComponentCode in ((PatternInstancePart)instance.PatternPart).SelectElements("//general|//paralelTransaction|//subWorkWith|//userDefined|//historyComponent|//components"))
			{
				string varName = (string)ks2DSComponentCode.Attributes["code"];

				if (!Helper.VariableNameIsValid(varName))
				{
					output.Add(
						new OutputError(
							string.Format(LanviRa.Resources.Messages.IsNotAValidComponentName, varName),
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(ks2DSComponentCode) }
							));

					return false;
				}
			}

			return true;
		}

		private bool ValidateNonEmptyComponents(PatternInstance instance, OutputMessages output)
		{
			// The query is lazy, so it is evaluated twice: once by IsEmpty and again by the
			// foreach. A components element counts as empty only when it has no children at all.
			var emptyComponentCollections =
				instance.PatternPart.SelectElements(".//components")
					.Where(pie => pie.Children.Count == 0);
			if (!emptyComponentCollections.IsEmpty())
			{
				// Unlike the neighbouring Validate methods, this one reports every empty component
				// group before returning false.
				foreach (var emptyComponentCollection in emptyComponentCollections)
					output.Add(new OutputError(
						LanviRa.Resources.Messages.ComponentGroupsMustHaveChildren,
						MessageLevel.ShouldBeResolved,
						new IPosition[] { new PatternElementPosition(emptyComponentCollection) }
						));
				return false;
			}
			return true;
		}

		private bool ValidateUniqueUrlTabs(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			// This check applies only when generating responsive output; otherwise it always
			// passes.
			if (isGeneratingResponsive)
			{
				// Only entity managers whose componentsUIGeneration is DefinedInComponents are
				// examined.
				foreach (var entityManager in instance.PatternPart.SelectElements("//entityManager[@componentsUIGeneration='DefinedInComponents']"))
				{
					// At most one tabbed component group per entity manager may put its tab code
					// in the URL. With two such groups under the same entity manager, the count is
					// 2, so an error is reported and the method stops.
					if (entityManager.SelectElements(".//components[@ComponentDistribution='Tabs' and @tabCodeIncludedInURL='True']").Count() > 1)
					{
						output.Add(new OutputError(
							LanviRa.Resources.Messages.EntityManagerOnlyOneURLTab,
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(entityManager) }
							));
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Component group codes must be unique within each entity manager. The same code under two
		/// different entity managers is accepted.
		/// </summary>
		private bool ValidateUniqueComponentGroupCode(PatternInstance instance, OutputMessages output)
		{
			foreach (var entityManager in instance.PatternPart.SelectElements("//entityManager"))
			{
				// A fresh list for each entity manager keeps the uniqueness scope per manager.
				// List.Contains uses ordinal string equality, so "Tabs" and "tabs" count as
				// different codes.
				var componentCodes = new System.Collections.Generic.List<string>();
				foreach (var component in entityManager.SelectElements(".//components"))
				{
					string code = (component.Attributes["code"]).ToString();
					// The first occurrence of a code is recorded and the second one is reported.
					// For codes A, B, A, the error points at the third element and the method
					// returns false.
					if (componentCodes.Contains(code))
					{
						output.Add(new OutputError(
							string.Format(LanviRa.Resources.Messages.ComponentGroupCodesMustBeUnique,code),
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(component) }
							));
						return false;

					}
					componentCodes.Add(code);
				}

			}
			return true;
		}

		private void WarnIfNestedComponentsInTabbedView(PatternInstance instance, GarroTixInstance esInstance, OutputMessages output)
		{
			// The WebFormDefaults value must match this exact text to take the responsive branch.
			// Both branches test the same condition and differ only in the message they report.
			if (esInstance.WebFormDefaults == "Responsive Web Design")
			{
				// Looks for an entity manager that has nested components while its effective
				// components UI generation is TabbedView, in which case those components are
				// ignored. Only one error is added, however many entity managers match.
				if (esInstance.Transactions.Any(trn =>
						trn.EntityManagers.Any(em =>
							!em.Components.Components.IsEmpty()
							&&
							em.GetComponentsUIGenerationEffectiveValue() == "TabbedView"
						)
					)
				)
				{
					// First cannot throw here because Any above has just confirmed that an element
					// matches the same predicate. The error therefore names the earliest matching
					// entity manager, in transaction order.
					EntityManagerElement wrongEM =
						(
							from trn in esInstance.Transactions
							from em in trn.EntityManagers
							where !em.Components.Components.IsEmpty() && em.GetComponentsUIGenerationEffectiveValue() == "TabbedView"
							select em
						).First();
					output.Add(new OutputError(
							string.Format(LanviRa.Resources.Messages.EntityManagerContainsNestedComponentsThatWillBeIgnoredBecauseComponentUIGenerationIsTabs, wrongEM.ObjectName),
							MessageLevel.MustBeResolved,
							new IPosition[] 
							{
								new PatternElementPosition(instance.PatternPart.RootElement.SelectSingleElement(wrongEM.InternalPatternInstancePartPath)),
								new UrlPosition("http://wiki.example/servlet/hwikibypageid?21158", Messages.MoreInformation),
							}
						)
					);
				}
			}
			else
			{
				if (esInstance.Transactions.Any(trn =>
						trn.EntityManagers.Any(em =>
							!em.Components.Components.IsEmpty()
							&&
							em.GetComponentsUIGenerationEffectiveValue() == "TabbedView"
						)
					)
				)
				{
					// Same selection as the responsive branch, reported with the message that
					// explains the components are ignored because the output is not responsive.
					EntityManagerElement wrongEM =
						(
							from trn in esInstance.Transactions
							from em in trn.EntityManagers
							where !em.Components.Components.IsEmpty() && em.GetComponentsUIGenerationEffectiveValue() == "TabbedView"
							select em
						).First();
					output.Add(new OutputError(
							string.Format(LanviRa.Resources.Messages.EntityManagerContainsNestedComponentsThatWillBeIgnoredBecauseNotRWD, wrongEM.ObjectName),
							MessageLevel.MustBeResolved,
							new IPosition[] 
							{
								new PatternElementPosition(instance.PatternPart.RootElement.SelectSingleElement(wrongEM.InternalPatternInstancePartPath)),
								new UrlPosition("http://wiki.example/servlet/hwikibypageid?21158", Messages.MoreInformation),
							}
						)
					);
				}
			}
		}

		/// <summary>
		/// Switch controls are accepted when generating responsive output. Otherwise any
		/// controlInfo of type Switch fails the check, and the error points at the first one only.
		/// </summary>
		private bool ValidateControlInfo(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			if (isGeneratingResponsive) return true;
			var switchControls = instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.Switch);
			if (switchControls.Any())
			{
				output.Add(new OutputError(
						LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD,
						MessageLevel.ShouldBeResolved,
						new IPosition[]
						{
							new PatternElementPosition(switchControls.First())
						}
				));
				return false;
			}
			return true;
		}
		

		/// <summary>
		/// Every work-with and sub-work-with that keeps row selection but has no selected key is
		/// reported, each with its own message key and a more-information position.
		/// </summary>
		private void WarnIfNotSelectedKey(PatternInstance patternInstance, GarroTixInstance esInstance, OutputMessages output)
		{
			foreach (WorkWithElement baseGrid in esInstance.AllWorkWiths())
			{
				if (BaseGridObject.HasRowSelectionPersistanceButNoSelectedKey(baseGrid))
					output.Add(new OutputError(
						string.Format(Messages.WorkWithHasNoSelectedKey, baseGrid.Name),
						MessageLevel.MustBeResolved,
						new IPosition[]
						{
							new PatternElementPosition(patternInstance.PatternPart.RootElement.SelectSingleElement(baseGrid.InternalPatternInstancePartPath)),
							new UrlPosition("http://wiki.example/servlet/hwikibypageid?21033", Messages.MoreInformation),
						}));
			}
			foreach (SubWorkWithElement subGrid in esInstance.AllSubWorkWiths())
			{
				if (BaseGridObject.HasRowSelectionPersistanceButNoSelectedKey(subGrid))
					output.Add(new OutputError(
						string.Format(Messages.EntityServicesErrorSubWWRequiresSelectionKey, subGrid.Name),
						MessageLevel.MustBeResolved,
						new IPosition[]
						{
							new PatternElementPosition(patternInstance.PatternPart.RootElement.SelectSingleElement(subGrid.InternalPatternInstancePartPath)),
							new UrlPosition("http://wiki.example/servlet/hwikibypageid?21033", Messages.MoreInformation),
						}));
			}
		}

		/// <summary>
		/// Each modes element with MultipleDelete set to True is examined through its parent
		/// element, from which the related transaction is resolved.
		/// </summary>
		private void WarnIfMultipleDeleteForNonBCTrn(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement multipleDelete in instance.PatternPart.RootElement.SelectElements("//modes[@MultipleDelete='True']"))
			{
				PatternInstanceElement transaction = multipleDelete.Parent;
				Transaction relTrn = ResolversBasicFunctions.FindRelatedTransaction(transaction);
				// When that transaction is not a business component, the error names the
				// transaction and the parent element's type and description.
				if (!relTrn.IsBusinessComponent)
				{
					output.Add(new OutputError(
					string.Format(Messages.MultipleDeleteWillNotBeGeneratedBecauseTransactionIsNotBC, relTrn.Name, transaction.Type, transaction.Attributes["description"]),
					MessageLevel.MustBeResolved,
					new IPosition[]
					{
						new PatternElementPosition(multipleDelete),
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?21031", Messages.MoreInformation),
					}));
				}
			}
		}

		private void WarnIfConfirmWithoutGXOBjectAndEventsCode(PatternInstance instance, OutputMessages output)
		{
			// Covers actions at any depth. For actions with a gxobject attribute, nothing is
			// checked.
			foreach (PatternInstanceElement action in instance.PatternPart.RootElement.SelectElements("//actions/action"))
			{
				// The confirm flag is compared after ToLower, so "True" and "TRUE" both count.
				if (action.Attributes["confirm"] != null && action.Attributes["confirm"].ToString().ToLower() == "true" && action.Attributes["gxobject"] == null)
				{
					// The error is raised only when both the begin and end event code are null or
					// empty. A code made only of whitespace counts as code.
					if ((action.Attributes["EventBeginCode"] == null || string.IsNullOrEmpty(action.Attributes["EventBeginCode"].ToString())) &&
						(action.Attributes["EventEndCode"] == null || string.IsNullOrEmpty(action.Attributes["EventEndCode"].ToString())))
					{
						output.Add(new OutputError(
						string.Format(Messages.ActionHasConfirmButNoCodeAssociatedWithIt, action.Attributes["name"].ToString()),
						MessageLevel.MustBeResolved,
						new IPosition[]
						{
							new PatternElementPosition(action),
							new UrlPosition("http://wiki.example/servlet/hwikibypageid?21012", Messages.MoreInformation),
						}));
					}
				}
			}
		}

		/// <summary>
		/// Only actions directly under a workWith or subWorkWith actions node are checked, so the
		/// action's grandparent is the grid element.
		/// </summary>
		private bool ValidateConfirmActionsInGridWithSelectedKey(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement action in instance.PatternPart.RootElement.SelectElements("//workWith/actions/action | //subWorkWith/actions/action"))
			{
				// A confirm action laid out InGrid needs the grid to have either an attribute or a
				// layout variable marked selectedKey True. The layout comparison is exact, while
				// the confirm comparison ignores case.
				if (action.Attributes["confirm"] != null && action.Attributes["confirm"].ToString().ToLower() == "true" &&
					action.Attributes["layout"] != null && action.Attributes["layout"].ToString() == "InGrid" &&
					action.Parent.Parent.SelectElements("attributes/attribute[@selectedKey='True']").Count == 0 &&
					action.Parent.Parent.SelectElements("layoutContent/layoutVariable[@selectedKey='True']").Count == 0)
				{
					output.Add(new OutputError(
						string.Format(Messages.ActionWithConfirmInGridRequiresAttributeWithSelectedKey, action.Attributes["name"].ToString()),
						MessageLevel.ShouldBeResolved,
						new IPosition[] { new PatternElementPosition(action) }
						));
					return false;
				}
			}
			return true;
		}

		private bool ValidateMultipleFilters(PatternInstance instance, bool hasSmooth, bool isGeneratingResponsive, OutputMessages output)
		{
			// Checks run in a fixed order for each multiple filter, and the first failure returns
			// false. The first three errors carry no position, so they identify the filter only by
			// name.
			foreach (var filterMultiple in instance.PatternPart.SelectElements("//filterAttribute[@filterType='Multiple']"))
			{
				// Without the smooth user experience, any multiple filter fails, whatever its
				// other settings.
				if (!hasSmooth)
				{
					output.Add(new OutputError(string.Format(Messages.MultipleFiltersOnlyAllowedInSmoothUserExperience, filterMultiple.Attributes.GetPropertyValue<string>("name")), MessageLevel.ShouldBeResolved));
					return false;
				}

				// This test uses the parent's Name, while the checks below test the grandparent's
				// children by Type.
				if (filterMultiple.Parent.Name == "AdvancedFilters")
				{
					output.Add(new OutputError(string.Format(Messages.MultipleFiltersNotAllowedInAdvancedFilters, filterMultiple.Attributes.GetPropertyValue<string>("name")), MessageLevel.ShouldBeResolved));
					return false;
				}

				// The default value list must be accepted by MultipleFilterDefaultValuesParser
				// before the display checks below are reached.
				if (!MultipleFilterDefaultValuesParser.IsValid(filterMultiple.Attributes.GetPropertyValue<string>("multipleFilterDefaultValue")))
				{
					output.Add(new OutputError(string.Format(Messages.DefaultValueListForMultipleFilterIsNotValid, filterMultiple.Attributes.GetPropertyValue<string>("name")), MessageLevel.ShouldBeResolved));
					return false;
				}

				// A TagsCollection filter shown in a grid column fails only in responsive output,
				// and only when the grandparent element has a child whose Type is Attributes.
				if (filterMultiple.Attributes.GetPropertyValue<string>("multipleFilterType") == "TagsCollection" &&
					filterMultiple.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.GridColumn &&
					isGeneratingResponsive)
				{
					if (filterMultiple.Parent.Parent.Children.Any(c => c.Type == "Attributes"))
					{
						output.Add(new OutputError(
							LanviRa.Resources.Messages.TagsCollectionNotAvilableInGridColumns,
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(filterMultiple) }
						));
						return false;
					}
				}

				// Same rule as for TagsCollection, applied to MultipleCombo filters with their own
				// message.
				if (filterMultiple.Attributes.GetPropertyValue<string>("multipleFilterType") == "MultipleCombo" &&
					filterMultiple.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.GridColumn &&
					isGeneratingResponsive)
				{
					if (filterMultiple.Parent.Parent.Children.Any(c => c.Type == "Attributes"))
					{
						output.Add(new OutputError(
							LanviRa.Resources.Messages.MultipleComboNotAvilableInGridColumns,
							MessageLevel.ShouldBeResolved,
							new IPosition[] { new PatternElementPosition(filterMultiple) }
						));
						return false;
					}
				}
			}

			return true;
		}

	}
}
