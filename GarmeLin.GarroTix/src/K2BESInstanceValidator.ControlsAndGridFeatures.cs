/*
 * Validation checks on a pattern instance for special controls, grid features, column filters,
 * social actions and entity summaries. Each method selects elements from the instance's pattern
 * part by path, adds errors or warnings to the shared OutputMessages, and returns whether its
 * rules held. Some methods keep going after a failure so that every problem is reported. Others
 * return false at the first failure and skip the remaining elements. CheckSummaryPanelHasSamePK is
 * the helper that ValidateEntitySummaryPK uses to compare a panel's parameters with a
 * transaction's key.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Checks every controlInfo, at any depth, whose control type is DynamicCombo or
		/// K2BDynamicCombo_old. A failure only clears the valid flag, so all controls and all rules
		/// are still checked, and the method returns false if any one of them failed.
		/// </summary>
		private bool ValidateK2BDynamicCombo(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool valid = true;

			foreach (var controlElement in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ci.Attributes.GetControlType() == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DynamicCombo || ci.Attributes.GetControlType() == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.K2BDynamicCombo_old))
			{
				if (!isGeneratingResponsive)
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}
				// Walks up from the control to the root, where Parent is null. The flag is set
				// when the parent of the control or of any ancestor has type "Attributes" or
				// "LayoutContent". The control's own type is never tested.
				bool ancestorIsGridOrSdtAttribute = false;
				PatternInstanceElement parentElement = controlElement;
				while (!ancestorIsGridOrSdtAttribute && parentElement != null)
				{
					if (parentElement.Parent != null)
					{
						if (parentElement.Parent.Type == "Attributes" || parentElement.Parent.Type == "LayoutContent")
						{
							ancestorIsGridOrSdtAttribute = true;
						}
					}

					parentElement = parentElement.Parent;
				}

				if (ancestorIsGridOrSdtAttribute)
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}

				// Turning on add-item without choosing the component that creates the new item is
				// an error.
				if (controlElement.Attributes.GetEnableAddItem() && controlElement.Attributes.GetAddItemComponent() == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}
				// ctlCtx is null when the reference does not resolve to an Attribute. trnCtx is
				// null when no add-item component is set. Validate is called before "&& valid" so
				// that it still runs and reports its messages after an earlier failure; reversing
				// the operands would skip it.
				if (controlElement.Attributes.GetSetAsContextualDefaultForCtl() != null)
				{
					Attribute ctlCtx = controlElement.Attributes.GetSetAsContextualDefaultForCtl().GetKBObject(instance.Model) as Attribute;
					Transaction trnCtx = controlElement.Attributes.GetAddItemComponent()?.GetKBObject(instance.Model) as Transaction;
					valid = Jalnora.SELDAZO.Common.PropertyDefinitions.SetAsContextualDefaultForPropertyBase.Validate(ctlCtx, trnCtx, new PatternElementPropertyPosition(controlElement, "SetAsContextualDefaultFor"), output) && valid;
				}
			}
			return valid;
		}
		/// <summary>
		/// Applies the same rules as ValidateK2BDynamicCombo to controls of type SuggestLanviRa,
		/// with their own error messages: responsive generation only, not inside grids, an add-item
		/// component when add-item is enabled, and the contextual default check.
		/// </summary>
		private bool ValidateSuggestLanviRa(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool valid = true;

			foreach (var controlElement in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ci.Attributes.GetControlType() == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.SuggestLanviRa))
			{
				if (!isGeneratingResponsive)
				{
					output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}
				bool ancestorIsGridOrSdtAttribute = false;
				PatternInstanceElement parentElement = controlElement;
				while (!ancestorIsGridOrSdtAttribute && parentElement != null)
				{
					if (parentElement.Parent != null)
					{
						if (parentElement.Parent.Type == "Attributes" || parentElement.Parent.Type == "LayoutContent")
						{
							ancestorIsGridOrSdtAttribute = true;
						}
					}

					parentElement = parentElement.Parent;
				}

				if (ancestorIsGridOrSdtAttribute)
				{
					output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}

				if (controlElement.Attributes.GetEnableAddItem() && controlElement.Attributes.GetAddItemComponent() == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}
				if (controlElement.Attributes.GetSetAsContextualDefaultForCtl() != null)
				{
					Attribute ctlCtx = controlElement.Attributes.GetSetAsContextualDefaultForCtl().GetKBObject(instance.Model) as Attribute;
					Transaction trnCtx = controlElement.Attributes.GetAddItemComponent()?.GetKBObject(instance.Model) as Transaction;
					valid = Jalnora.SELDAZO.Common.PropertyDefinitions.SetAsContextualDefaultForPropertyBase.Validate(ctlCtx, trnCtx, new PatternElementPropertyPosition(controlElement, "SetAsContextualDefaultFor"), output) && valid;
				}
			}
			return valid;
		}

		/// <summary>
		/// Only adds warnings and returns nothing. Work-with and sub work-with grids are handled
		/// separately, each by its own SaveGridState setting. When that setting is off, each
		/// element whose allowGridViewPersistence attribute equals the string 'True' gets one
		/// warning.
		/// </summary>
		private void WarnIfGridViewsWithoutSaveGridState(PatternInstance instance, GarroTixSettings settings, OutputMessages output){
			if (!settings.Grid.WorkWithGrid.SaveGridState)
			{
				foreach (var element in instance.PatternPart.SelectElements("//workWith[@allowGridViewPersistence='True']"))
				{
					output.Add(new OutputError(Messages.GridPersistenceDoesNotIncludeFilters, MessageLevel.Warning, new PatternElementPosition(element)));
				}
			}
			if (!settings.Grid.SubWorkWithGrid.SaveGridState)
			{
				foreach (var element in instance.PatternPart.SelectElements("//subWorkWith[@allowGridViewPersistence='True']"))
				{
					output.Add(new OutputError(Messages.GridPersistenceDoesNotIncludeFilters, MessageLevel.Warning, new PatternElementPosition(element)));
				}
			}
		}
		/// <summary>
		/// Stops at the first work-with, or sub work-with, whose paging mode is "InfiniteScrolling"
		/// and whose grid has an aggregation, and returns false. Sub work-withs are only checked
		/// when no work-with failed. Elements with null attributes are skipped. The error position
		/// is found by selecting the element's InternalPatternInstancePartPath from the root.
		/// </summary>
		private bool ValidateAggregationAndScroll(PatternInstance instance, GarroTixInstance esInstance, OutputMessages output)
		{
			foreach (var wwElement in esInstance.AllWorkWiths())
			{
				if (wwElement.GetAttributes() != null && wwElement.GetAttributes().GetPagingMode() == "InfiniteScrolling" && wwElement.GetAttributes().GridHasAggregation())
				{
					output.Add(new OutputError(Messages.AggregationsWithInfiniteScrollingnotSupported, MessageLevel.Error, new PatternElementPosition(instance.PatternPart.RootElement.SelectSingleElement(wwElement.InternalPatternInstancePartPath))));
					return false;
				}
			}
			foreach (var wwElement in esInstance.AllSubWorkWiths())
			{
				if (wwElement.GetAttributes() != null && wwElement.GetAttributes().GetPagingMode() == "InfiniteScrolling" && wwElement.GetAttributes().GridHasAggregation())
				{
					output.Add(new OutputError(Messages.AggregationsWithInfiniteScrollingnotSupported, MessageLevel.Error, new PatternElementPosition(instance.PatternPart.RootElement.SelectSingleElement(wwElement.InternalPatternInstancePartPath))));
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// The responsive, read-only and user-control checks only clear the flag. An empty Step,
		/// Min or Max returns false at once. That ends the loop, so later controls are not checked,
		/// and when Step is empty, Min and Max are not checked either.
		/// </summary>
		private bool ValidateSteppers(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool valid = true;

			foreach (var controlElement in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ci.Attributes.GetControlType() == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.StepperLanviRa))
			{
				if (!isGeneratingResponsive)
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}
				// The read-only setting is read from the parent of the controlInfo, not from the
				// control itself.
				if (controlElement.Parent.Attributes.GetPropertyValue<bool>("readOnly"))
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}

				// The stepper needs a user control named K2BT_Stepper in the model. The lookup is
				// repeated for each stepper control.
				if (UserControl.Get(instance.Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new PatternElementPosition(controlElement)));
					valid = false;
				}

				if (string.IsNullOrEmpty(controlElement.Attributes.GetNumericControlTypeStep()))
				{
					output.Add(new OutputError(string.Format(Messages.StepPropertyCannotBeEmpty), MessageLevel.Error, new PatternElementPosition(controlElement)));
					return false;
				}

				if (string.IsNullOrEmpty(controlElement.Attributes.GetNumericControlTypeMin()))
				{
					output.Add(new OutputError(string.Format(Messages.MinValuePropertyCannotBeEmpty), MessageLevel.Error, new PatternElementPosition(controlElement)));
					return false;
				}

				if (string.IsNullOrEmpty(controlElement.Attributes.GetNumericControlTypeMax()))
				{
					output.Add(new OutputError(string.Format(Messages.MaxValuePropertyCannotBeEmpty), MessageLevel.Error, new PatternElementPosition(controlElement)));
					return false;
				}

			}

			return valid;
		}
		private bool ValidateColumnFilters(PatternInstance instance, OutputMessages output)
		{
			bool valid = true;
			// Only work-with and sub work-with elements with a direct child of type "Attributes"
			// are used. All filterAttribute descendants of those grids are then searched, and only
			// filters displayed in Columns are kept.
			foreach (var filterElement in instance.PatternPart.SelectElements("//workWith | //subWorkWith").Where(gridElement => gridElement.Children.Any(c => c.Type == "Attributes")) // Has attributes section
																							.SelectMany(g => g.SelectElements(".//filterAttribute"))
																							.Where(f => f.Attributes.GetDisplayIn() == FilterDisplayIn_Enum.Columns))
			{
				// A column filter must be a direct child of the "Filter" element. Being nested in
				// any other element, such as a group, is reported and the loop continues.
				if (filterElement.Parent.Type != "Filter")
				{
					output.Add(new OutputError(string.Format(Messages.ColumnFiltersCannotBeInsideGroupsLineSeparatorsOrTabs, filterElement.Attributes.GetPropertyValue<string>("name")), MessageLevel.Error, new PatternElementPosition(filterElement)));
					valid = false;
				}
				string associatedColumn = filterElement.Attributes.GetPropertyValue<string>("associatedColumn");
				if (string.IsNullOrEmpty(associatedColumn))
				{
					output.Add(new OutputError(string.Format(Messages.ColumnFiltersMustSpecifyColumn, filterElement.Attributes.GetPropertyValue<string>("name")), MessageLevel.Error, new PatternElementPosition(filterElement)));
					valid = false;
				}
				// This still runs when associatedColumn is empty. If the name is not among the
				// column names resolved for this filter, the method returns false at once and
				// later filters are not checked.
				if (!FilterAttributeAssociatedColumnProperty.LocalDefaultAndValuesResolver.GetColumnNames(filterElement).Contains(associatedColumn))
				{
					output.Add(new OutputError(string.Format(Messages.ColumnFiltersAssociatedColumnNotFound, associatedColumn), MessageLevel.Error, new PatternElementPosition(filterElement)));
					return false;
				}
			}
			return valid;
		}
		/// <summary>
		/// Always returns true, because every problem it finds is only a warning. Only the first
		/// transaction element is read. The checks run only when event subscription or user
		/// comments are enabled on it.
		/// </summary>
		private bool ValidateSocialActionsLayoutSupport(PatternInstance instance, OutputMessages output)
		{
			if (instance.PatternPart.SelectSingleElement("//transaction") != null)
			{
				bool allowEventSubscription = instance.PatternPart.SelectSingleElement("//transaction").Attributes.GetPropertyValue<bool>("allowEventSubscription");
				bool allowUserComments = instance.PatternPart.SelectSingleElement("//transaction").Attributes.GetPropertyValue<bool>("allowUserComments");

				if (allowEventSubscription || allowUserComments)
				{
					if (!CollaborationModuleHelper.IsModuleInstalled(instance.Model))
						output.Add(new OutputError(Messages.CollaborationModuleIsNotInstalled, MessageLevel.Warning, new UrlPosition("http://help.vendor.example/article?21610", Messages.MoreInformation)));


					// Each entity manager's layout comes from the cache, keyed by the EntityKey of
					// its ResponsiveLayoutObjectReference. A null layout is skipped. Otherwise one
					// warning is added for each enabled feature that the layout does not support.
					foreach (var entityManagerElement in instance.PatternPart.SelectElements("//entityManager"))
					{
						LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(entityManagerElement.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference").EntityKey, instance.Model);
						if (layoutObj != null)
						{
							if (allowEventSubscription && !layoutObj.SupportsEventSubscription)
								output.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportEventSubscription, layoutObj.Layout.Name), MessageLevel.Warning, new UrlPosition("http://help.vendor.example/article?21610", Messages.MoreInformation)));
							if (allowUserComments && !layoutObj.SupportsEntityComments)
								output.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportUserComments, layoutObj.Layout.Name), MessageLevel.Warning, new UrlPosition("http://help.vendor.example/article?21610", Messages.MoreInformation)));
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// For each entitySummary, the summary panel and the transaction on its parent element are
		/// read. The pair is skipped if either is null. The first panel whose parameters don't
		/// match the key returns false. The error message includes the expected parm rule built
		/// from the transaction.
		/// </summary>
		private bool ValidateEntitySummaryPK(PatternInstance instance, OutputMessages output)
		{
			foreach (var entityManagerElement in instance.PatternPart.SelectElements("//entitySummary"))
			{
				WebPanel summaryPanel = entityManagerElement.Attributes.GetPropertyValue<WebPanel>("summaryPanel");
				Transaction mainEntity = entityManagerElement.Parent.Attributes.GetPropertyValue<Transaction>("transaction");
				if (summaryPanel != null && mainEntity != null)
				{
					if (!CheckSummaryPanelHasSamePK(summaryPanel, mainEntity))
					{
						output.Add(new OutputError(string.Format(Messages.SummaryPanelWrongParm, summaryPanel.QualifiedName.ToString(), mainEntity.QualifiedName.ToString(), EntitySummaryElement.CreateSummaryPanelParmRule(mainEntity)), MessageLevel.Error, new PatternElementPosition(entityManagerElement)));
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true only if the panel has exactly one signature and its parameter count equals
		/// the number of key attributes at the transaction's root level. Parameters are matched to
		/// key attributes by position, and every parameter must be In. For example, a two-attribute
		/// key against a three-parameter signature returns false without checking names.
		/// </summary>
		private bool CheckSummaryPanelHasSamePK(WebPanel summaryPanel, Transaction trn)
		{
			if (summaryPanel.GetSignatures().Count() == 1)
			{
				Signature signature = summaryPanel.GetSignatures().First();
				if (signature.ParametersCount == trn.Structure.Root.PrimaryKey.Count)
				{
					for (int i = 0; i < signature.ParametersCount; i++)
					{
						Parameter param = signature.Parameters.ElementAt(i);
						if (param.Accessor != RuleDefinition.ParameterAccess.In)
						{
							return false;
						}
						// When the name differs from the key attribute at the same index, the
						// parameter is still accepted if it is not an attribute parameter but its
						// Object is that same key attribute. Any other case returns false.
						if (param.Name != trn.Structure.Root.PrimaryKey.ElementAt(i).Name)
						{
							if (param.IsAttribute)
							{
								return false;
							}
							if (!(param.Object is Attribute))
							{
								return false;
							}
							if (param.Object as Attribute != (Attribute)trn.Structure.Root.PrimaryKey.ElementAt(i))
							{
								return false;
							}
						}

					}
					return true;
				}
			}
			return false;
		}
	}
}
