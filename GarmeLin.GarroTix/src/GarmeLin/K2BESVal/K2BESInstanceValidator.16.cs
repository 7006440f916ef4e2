/*
 * Checks a pattern instance whose root is a K2BESInstance and adds errors, warnings and
 * information messages to the caller's OutputMessages. CustomValidation runs the checks in a fixed
 * order: variables, the related transaction, actions, filters, per-attribute range and value-set
 * settings, layouts, component actions, inline edit mode, user-experience combinations, and
 * finally a scan for attributes or variables of certain types. Almost every check only adds
 * messages. The one step that changes the instance turns off DataStructureDescriptor.Enabled when
 * the related transaction fails IsBusinessComponent. The static members after it wrap message
 * resources, lookups, culture and parsing in one-line calls; the numeric range checks call
 * IsNumericWithDecimals before ParseDouble compares values in the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Resolvers;
using Artech.Packages.Patterns.Common.ComponentModel;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Layouts;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using LanviRa.Resources;
using GarmeLin.GarroTix;
using GarmeLin.K2B.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System.Xml.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;

namespace GarmeLin.K2BESVal
{
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Every message is appended to outputMessages, and nothing is returned or thrown on
		/// purpose, so one run reports every problem it finds rather than stopping at the first.
		/// The order of the blocks below sets the order in which messages appear to the user.
		/// </summary>
		protected override void CustomValidation(PatternInstance patternInstance, OutputMessages outputMessages)
		{
			// This check runs before the root type is tested, so it applies to any pattern
			// instance passed in, including roots that are not K2BESInstance.
			if (new UserVariantModeHelper(patternInstance).CreateUniqueWithoutDefaultPatternForReport())
				outputMessages.AddErrorMessage(Messages.SwitchOnlyAvailableInRWD);
				
			// The `as` cast yields null for any other root type, and then only the check above has
			// run.
			K2BESInstance k2BESInstance = patternInstance.Root as K2BESInstance;

			if (k2BESInstance != null)
			{
				// The limit is read once, outside the loop. A variable name one character longer
				// than this value gets the VariableTooLongInObject error, and a name exactly at
				// the limit passes.
				int attributeMaxLength = (int)AppConstantsValuesProvider.DefaultVariableMaxLength;
				foreach (VariableElement variable in k2BESInstance.AllVariables)
				{
					// Reference equality limits the row-selection check to the one variable that
					// is the instance's SelectedKeysVariable. Every other variable skips it and
					// goes straight to name validation.
					if (variable==k2BESInstance.SelectedKeysVariable && HasRowSelectionPersistanceButNoSelectedKey(variable))
						outputMessages.AddErrorMessage(Messages.WorkWithHasNoSelectedKey);

					variable.ValidateName(k2BESInstance.Version, outputMessages);
					if (variable.Name.Length > attributeMaxLength)
						outputMessages.AddErrorMessage(string.Format(CultureInfo.CurrentCulture, Messages.VariableTooLongInObject, variable.Name, k2BESInstance.ModelContext.K2BProperties.EntityServicesObjectType.DisplayName, k2BESInstance.Name));
				}

				// A selected-keys variable needs a BusinessComponentTransaction name. Having the
				// variable set while the name is null or empty is an error; having neither set
				// passes.
				if (string.IsNullOrEmpty(k2BESInstance.BusinessComponentTransaction) &&
					k2BESInstance.SelectedKeysVariable != null)
						outputMessages.AddErrorMessage(Messages.EntityServicesErrorSubWWRequiresSelectionKey);

				// The related transaction must be non-null here, because IsBusinessComponent reads
				// a property on it directly.
				Transaction tr = ResolversBasicFunctions.FindRelatedTransaction(k2BESInstance);
				if (!IsBusinessComponent(tr))
				{
					// The information message is tested before the flag is cleared on the next
					// line. If the two lines were swapped, the message could never be shown,
					// because Enabled would already be false.
					if (k2BESInstance.DataStructureDescriptor.Enabled)
						outputMessages.AddInformationMessage(Messages.MultipleDeleteWillNotBeGeneratedBecauseTransactionIsNotBC);
					// This assignment runs whether or not the descriptor was enabled, so
					// validation leaves every instance with a failing transaction in the disabled
					// state.
					k2BESInstance.DataStructureDescriptor.Enabled = false;					
				}

				// The default is lowercased before comparing, so "Yes", "YES" and "yes" all count.
				// The chain of null checks stops before ToLower when there is no line-break
				// variable or no variable attribute. The warning names both the line-break
				// variable and the selected-keys variable.
				if (k2BESInstance.LineBreakVariable != null && k2BESInstance.LineBreakVariable.VariableAttribute != null && k2BESInstance.LineBreakVariable.VariableAttribute.Default.ToLower() == "yes" && k2BESInstance.SelectedKeysVariable != null)
					outputMessages.AddWarningMessage(new NamedError(k2BESInstance.LineBreakVariable.Name, string.Format(CultureInfo.CurrentCulture, Messages.LineBreakVariableCanNotBeDefinedWithMultiSelect, k2BESInstance.LineBreakVariable.Name, k2BESInstance.SelectedKeysVariable.Name)));

				// Top-level actions get name validation plus three inline/confirmation checks. All
				// three are reported as information here. The same checks for component actions
				// further down differ in severity.
				foreach (ActionElement action in k2BESInstance.Actions) {
					action.ValidateName(k2BESInstance.Version, outputMessages);
                    // An action that uses an inline edit form but has a null or empty ActionCode
                    // only gets an information message, so generation still proceeds.
                    if (action.UseInlineActionEditForm() && String.IsNullOrEmpty(action.ActionCode))
                    {
                        outputMessages.AddInformationMessage(new NamedError(action.Name, Messages.ActionHasConfirmButNoCodeAssociatedWithIt));
                    }
                    // An inline action on a new row needs ActionsGridAttribute to be set on the
                    // instance.
                    if (action.UsesInlineActionOnNewRow() && k2BESInstance.ActionsGridAttribute == null)
                        outputMessages.AddInformationMessage(new NamedError(action.Name, Messages.ActionWithConfirmInGridRequiresAttributeWithSelectedKey));
                    // The nullable result is computed twice: once for HasValue and once for Value.
                    // The message object takes that value together with the action name.
                    if (action.KeyedCodeBehindActionWithRequiredConfirmation().HasValue) {
                        outputMessages.AddInformationMessage(new KeyedCodeBehindActionsRequiresConfirmation(action.KeyedCodeBehindActionWithRequiredConfirmation().Value, action.Name));
                    }
					// The name is lowercased so the prefix test ignores case.
					string messageText = action.Name.ToLower();
					// The length test comes first because Substring(0, 7) throws on shorter
					// strings. "ConfirmDelete" becomes "confirmdelete" and gets the warning;
					// "Confirm" (length 7) also does; "Conf" (length 4) is skipped without calling
					// Substring.
					if (messageText.Length >= 7 && (messageText.Substring(0, 7) == "confirm"))
						outputMessages.AddWarningMessage(new NamedError(action.Name, string.Format(CultureInfo.CurrentCulture, Messages.ActionCannotBeNamedConfirm, action.Name)));
                }

                // Only the first entry of Filters decides this check. The count guard keeps the
                // index from throwing on an empty list.
                if (k2BESInstance.Filters.Count > 0 && 
					k2BESInstance.Filters[0].FilterType == FilterDescriptorType.MultipleFilters )
                {
                    // UIPattern is uppercased before comparing, so the stored value may use any
                    // case and still match UIPattern.DEFAULT.
                    if (k2BESInstance.UserExperience.UIPattern.ToUpper() != UIPattern.DEFAULT)
                        outputMessages.AddErrorMessage(Messages.MultipleFiltersOnlyAllowedInSmoothUserExperience);
				}

				// The list collects each filter's variable name in order. A name is added even
				// after it was reported, so every repeat after the first is reported. For names A,
				// B, A, A, the third and fourth filters get VariableAlreadyInUse.
				// List<string>.Contains compares ordinally, so "a" and "A" do not clash.
				List<string> attributeNames = new List<string>();
				foreach (FilterDescriptor filter in k2BESInstance.AllFilters)
				{
					if (attributeNames.Contains(filter.VariableName))
					{
						outputMessages.AddErrorMessage(new NamedError(filter.ElementName, string.Format(CultureInfo.CurrentCulture, Messages.VariableAlreadyInUse, filter.VariableName)));
					}
					attributeNames.Add(filter.VariableName);

					// A MultipleFilters filter is rejected only when all three conditions hold:
					// the filter type, SearchByUI equal to ADVANCEDFILTERS in any case, and the
					// helper condition that also drives the first check of this method.
					if (filter.FilterType == FilterDescriptorType.MultipleFilters && k2BESInstance.UserExperience.SearchByUI.ToUpper() == SearchByUI.ADVANCEDFILTERS && new UserVariantModeHelper(patternInstance as PatternInstance).CreateUniqueWithoutDefaultPatternForReport())
						outputMessages.AddErrorMessage(Messages.MultipleFiltersNotAllowedInAdvancedFilters);

					// An empty default is accepted. Only a non-empty default list is passed to the
					// parser.
					if (filter.FilterType == FilterDescriptorType.MultipleFilters && !string.IsNullOrEmpty(filter.DefaultValue) && !MultipleFilterDefaultValuesParser.IsValid(filter.DefaultValue))
						outputMessages.AddErrorMessage(Messages.DefaultValueListForMultipleFilterIsNotValid);
				}

				// Each attribute of the main work-with element is checked on its own. One
				// attribute can collect several messages in one pass.
				foreach (AttributeElement attribute in k2BESInstance.WorkWithMainElement.Attributes)
				{
					// The collection tag control is accepted on either TagControlType or
					// TagControlTypeImage, but only when the attribute is a grid column.
					if ((attribute.TagControlType == KnowledgeBaseHelper.collectionControlType || attribute.TagControlTypeImage == KnowledgeBaseHelper.collectionControlType) && !attribute.IsGridColumn)
					{
						outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.TagsCollectionNotAvilableInGridColumns));
					}
					if ((attribute.IsMultipleCombo) && !attribute.IsGridColumn)
					{
						outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.MultipleComboNotAvilableInGridColumns));
					}

					// Date-range and numeric-range handling are exclusive through the else-if
					// below. An attribute with both kinds of extension gets only the date-range
					// checks.
					if (attribute.HasRangeFilterExtensions())
					{
						// A non-date attribute gets one error, and its semantic-range and
						// manual-input checks are skipped. The UI-pattern and advanced-filter
						// checks after this if/else still run for it.
						if (!attribute.HasDateTypeFilters())
						{
							outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.DateRangeFilterOnlyForDateTypes));
						}
						else
						{
							// The two checks below are independent. An attribute with no semantic
							// ranges and no default set name gets
							// DateRangeFiltersMustDefineSemanticDateRanges from each of them.
							if (attribute.SupportsSemanticDateRange)
							{
								if (attribute.SemanticDateRanges.Count() == 0)
								{
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.DateRangeFiltersMustDefineSemanticDateRanges));
								}
								if (attribute.SemanticDateRanges.DefaultSetName == null)
								{
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.DateRangeFiltersMustDefineSemanticDateRanges));
								}
							}
							// Manual input is rejected in a grid column only when it is neither
							// calendar nor relative-dynamic input.
							if (attribute.SupportsManualInput && !attribute.SupportsCalendarManualInput && !attribute.SupportsRelativeDynamicManualInput && attribute.IsGridColumn)
							{
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.DateRangeManualInputOneFieldNotAvailableInList));
							}
						}

						// The date range needs UIPattern to equal DEFAULT in any case. This check
						// and the next apply whether or not the type check above passed.
						if (k2BESInstance.UserExperience.UIPattern.ToUpper() != UIPattern.DEFAULT)
							outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.DateRangeFilterOnlyAllowdInSmoothUserExperience));

						if (k2BESInstance.UserExperience.SearchByUI.ToUpper() == SearchByUI.ADVANCEDFILTERS && new UserVariantModeHelper(patternInstance as PatternInstance).CreateUniqueWithoutDefaultPatternForReport())
							outputMessages.AddErrorMessage(Messages.DateRangeFilterNotAllowedInAdvancedFilters);
					}
					else if (attribute.HasNumericRangeExtensions())
					{
						// Unlike the date branch, a failed type check here does not skip the
						// remaining numeric checks.
						if (!attribute.HasNumbericTypesFilters())
						{
							outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFilterOnlyForNumericTypes));
						}

						// FilterControlType must be NumbericRange or Slider. Any other control
						// gets this error, and the checks below still run.
						if (attribute.FilterControlType != TagControlType.NumbericRange && attribute.FilterControlType != TagControlType.Slider)
						{
							outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFilterOnlyAllowdInSmoothUserExperience));
						}

						if (k2BESInstance.UserExperience.SearchByUI.ToUpper() == SearchByUI.ADVANCEDFILTERS && new UserVariantModeHelper(patternInstance as PatternInstance).CreateUniqueWithoutDefaultPatternForReport())
							outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFilterNotAllowedInAdvancedFilters));

						// Either the range sets come from a named provider, or they come from the
						// DefaultFrom/DefaultTo and slider properties in the else branch. Only one
						// of the two groups is validated.
						if (attribute.SupportsNumericSetsProvider)
						{
							if (string.IsNullOrEmpty(attribute.NumericRangeSetsProvider))
							{
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFiltersMustSetNumericRangeSetProvider));
							}
							else
							{
								// The provider is looked up by name. A name that does not resolve
								// to a data provider reports the same message as a provider with
								// no rules.
								DataProvider numericRangeSetsProvider = LanviRa.DataProvider.DataProviderElement.Get(k2BESInstance.Root.ParentKB.Environment.TargetModel, attribute.NumericRangeSetsProvider);
								// A provider that exists but has no rules gets the same message as
								// a missing one, and its signatures are not examined.
								if (numericRangeSetsProvider == null || numericRangeSetsProvider.Rules.Count == 0)
								{
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFiltersMustSetNumericRangeSetProvider));
								}
								else
								{
									// Any signature with ParameterClass.In is enough for the
									// error. Out parameters are checked separately below.
									var parmSignatures = numericRangeSetsProvider.Rules.Signatures.Where(e => e.ParameterClass == ParameterClass.In);
									if (parmSignatures.Count() > 0)
									{
										outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFiltersProviderCannotHaveInParameters));
									}

									// The flag starts false and is set by any matching out
									// parameter. One match among several out parameters is enough,
									// and with no out parameters the error below is reported.
									bool wasFoundSDT = false;
									var outParms = numericRangeSetsProvider.Rules.Signatures.Where(e => e.ParameterClass == ParameterClass.Out);
									foreach (Signature outParm in outParms)
									{
										// GetReferenceName returns object, so the cast to KBObject
										// is needed before the type test on the next line.
										var parmType = ((KBObject)GetReferenceName(outParm.Type, k2BESInstance.Root.ParentKB.Environment.TargetModel));
										// The description is lowercased before Contains, so only a
										// lowercase RangeInfoStructDomain can match, and the match
										// is a substring test. Only StructExternalObject types
										// qualify.
										if (parmType is StructExternalObject &&
											(((StructExternalObject)parmType).Description.ToLower() +
											string.Empty).Contains(K2BESInstance.RangeInfoStructDomain))
											wasFoundSDT = true;
									}
									if (!wasFoundSDT)
										outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFiltersProviderOutputMustMatchSDTType));
								}
							}
						}
						else
						{
							// In the manual branch each non-empty value must pass
							// IsNumericWithDecimals. Empty values are not errors here and are
							// handled by the warnings below.
							if (!string.IsNullOrEmpty(attribute.DefaultFrom) && !IsNumericWithDecimals(attribute.DefaultFrom))
							{
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeDefaultFromIsNotAValidNumber));
							}
							if (!string.IsNullOrEmpty(attribute.DefaultTo) && !IsNumericWithDecimals(attribute.DefaultTo))
							{
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeDefaultToIsNotAValidNumber));
							}

							// NumbericRange as a control needs UIPattern to equal DEFAULT. The
							// Slider control has no such restriction in this branch.
							if (k2BESInstance.UserExperience.UIPattern.ToUpper() != UIPattern.DEFAULT && attribute.FilterControlType == TagControlType.NumbericRange)
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeFilterOnlyAvailableInRWD));

							// NumbericRange needs both default bounds, and any other control here
							// needs the three slider settings. Missing values are warnings, not
							// errors.
							if (attribute.FilterControlType == TagControlType.NumbericRange)
							{
								if (string.IsNullOrEmpty(attribute.DefaultFrom))
									outputMessages.AddWarningMessage(new NamedError(attribute.Name, Messages.NumericRangeDefaultFromCannotBeEmpty));
								if (string.IsNullOrEmpty(attribute.DefaultTo))
									outputMessages.AddWarningMessage(new NamedError(attribute.Name, Messages.NumericRangeDefaultToCannotBeEmpty));
							}
							else
							{
								if (string.IsNullOrEmpty(attribute.RangeSliderMinimum))
									outputMessages.AddWarningMessage(new NamedError(attribute.Name, Messages.NumericRangeSliderMinumumCannotBeEmpty));
								if (string.IsNullOrEmpty(attribute.RangeSliderMaximum))
									outputMessages.AddWarningMessage(new NamedError(attribute.Name, Messages.NumericRangeSliderMaximumCannotBeEmpty));
								if (string.IsNullOrEmpty(attribute.RangeSliderStep))
									outputMessages.AddWarningMessage(new NamedError(attribute.Name, Messages.NumericRangeSliderStepCannotBeEmpty));								
							}
							// Number checks run for slider values whatever the control type, so a
							// NumbericRange control with a bad RangeSliderMinimum is still
							// reported.
							if (!string.IsNullOrEmpty(attribute.RangeSliderMinimum) && !IsNumericWithDecimals(attribute.RangeSliderMinimum))
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, NumericRangeSliderMinumumIsNotAValidNumberMessage()));
							
							if (!string.IsNullOrEmpty(attribute.RangeSliderMaximum) && !IsNumericWithDecimals(attribute.RangeSliderMaximum))
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, NumericRangeSliderMaximumIsNotAValidNumberMessage()));

							if (!string.IsNullOrEmpty(attribute.RangeSliderStep) && !IsNumericWithDecimals(attribute.RangeSliderStep))
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.NumericRangeSliderStepIsNotAValidNumber));

							// The comparisons below parse only values that are non-empty and pass
							// IsNumericWithDecimals, so a value already reported as bad is not
							// parsed again.
							if (!String.IsNullOrEmpty(attribute.DefaultFrom) && IsNumericWithDecimals(attribute.DefaultFrom) && !String.IsNullOrEmpty(attribute.DefaultTo) && IsNumericWithDecimals(attribute.DefaultTo))
							{
								// The range must be strictly increasing: "5" and "10" pass, while
								// "10" and "10" or "12" and "10" give
								// PropertyMustBeLessThanProperty. Both sides use the invariant
								// culture, so "1.5" always means one and a half.
								if (ParseDouble(attribute.DefaultFrom, GetInvariantCulture()) >= ParseDouble(attribute.DefaultTo, GetInvariantCulture()))
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, string.Format(CultureInfo.CurrentCulture, Messages.PropertyMustBeLessThanProperty, Messages.DefaultFrom, Messages.DefaultTo)));
							}

							if (!String.IsNullOrEmpty(attribute.RangeSliderMinimum) &&
								IsNumericWithDecimals(attribute.RangeSliderMinimum) &&
								!String.IsNullOrEmpty(attribute.RangeSliderMaximum) &&
								IsNumericWithDecimals(attribute.RangeSliderMaximum))
							{
								// The same strict rule applies to the slider: a minimum equal to
								// the maximum is an error.
								if (ParseDouble(attribute.RangeSliderMinimum, GetInvariantCulture()) >= ParseDouble(attribute.RangeSliderMaximum, GetInvariantCulture()))
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, string.Format(CultureInfo.CurrentCulture, Messages.PropertyMustBeLessThanProperty, Messages.RangeSliderMinumum, Messages.RangeSliderMaximum)));
							}
							
							if (!String.IsNullOrEmpty(attribute.DefaultTo) && 
								IsNumericWithDecimals(attribute.DefaultTo) && 
								!String.IsNullOrEmpty(attribute.RangeSliderMaximum) && 
								IsNumericWithDecimals(attribute.RangeSliderMaximum))
							{
								// DefaultTo must be strictly below RangeSliderMaximum. With a
								// maximum of 100, a DefaultTo of 120 gives the less-than message,
								// 100 gives the PropertyMustBeInfEqualProperty message, and 80
								// passes. The values are parsed again for the equality test.
								if (ParseDouble(attribute.RangeSliderMaximum,GetInvariantCulture()) < ParseDouble(attribute.DefaultTo,GetInvariantCulture()))
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, string.Format(CultureInfo.CurrentCulture, Messages.PropertyMustBeLessThanProperty, Messages.DefaultTo, Messages.RangeSliderMaximum)));
								else if (ParseDouble(attribute.RangeSliderMaximum,GetInvariantCulture())== ParseDouble(attribute.DefaultTo,GetInvariantCulture()))
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, string.Format(CultureInfo.CurrentCulture, Messages.PropertyMustBeInfEqualProperty, Messages.RangeSliderMaximum, Messages.DefaultTo)));
							}

							if (!String.IsNullOrEmpty(attribute.DefaultFrom) && IsNumericWithDecimals(attribute.DefaultFrom) && !String.IsNullOrEmpty(attribute.RangeSliderMinimum) && IsNumericWithDecimals(attribute.RangeSliderMinimum))
							{
								// DefaultFrom must be strictly above RangeSliderMinimum. With a
								// minimum of 0, a DefaultFrom of -5 gives the less-than message, 0
								// gives the PropertyMustBeInfEqualProperty message, and 3 passes.
								if (ParseDouble(attribute.DefaultFrom,GetInvariantCulture()) < ParseDouble(attribute.RangeSliderMinimum,GetInvariantCulture()))
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, string.Format(CultureInfo.CurrentCulture, Messages.PropertyMustBeLessThanProperty, Messages.RangeSliderMinumum, Messages.DefaultFrom)));
								else if (ParseDouble(attribute.RangeSliderMinimum,GetInvariantCulture()) == ParseDouble(attribute.DefaultFrom,GetInvariantCulture()))
									outputMessages.AddErrorMessage(new NamedError(attribute.Name, string.Format(CultureInfo.CurrentCulture, Messages.PropertyMustBeInfEqualProperty, Messages.RangeSliderMinumum, Messages.DefaultFrom)));
							}
						}
					}

					// Value-set checks run for every attribute, whatever range branch was taken
					// above.
					if (attribute.HasValueSet)
					{
						// When the provider cannot be resolved to a data provider, the signature
						// checks are skipped.
						if (attribute.ValueSetProviderAsDataProvider == null)
						{
							outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.ValueSetProviderRequiresExistingProvider));
						}
						else
						{
							// The provider needs at least one signature, and its first signature
							// must be an Out parameter. The count guard keeps Signatures[0] from
							// being read on an empty list.
							if (attribute.ValueSetProviderAsDataProvider.Rules.Signatures.Count < 1)
							{
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.ValueSetProviderSDTRequiresAtLeastOneParameter));
							}
							else if (attribute.ValueSetProviderAsDataProvider.Rules.Signatures[0].ParameterClass != ParameterClass.Out)
							{
								outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.ValueSetProviderSDTFirstParameterMustBeOut));
							}
						}
					}

					// StartsWith is accepted only on string-typed attributes. Other operators are
					// not checked here.
					if (attribute.SearchOperator == EntityServicesSearchOperator.StartsWith && !attribute.IsStringType)
					{
						outputMessages.AddErrorMessage(new NamedError(attribute.Name, Messages.FilterValidationStringSearchMustBeString));
					}
				}

				   
				// The layout checks below read the instance's visual design descriptor. Flexible
				// containers return their own messages, which are merged with AddRange, and basic
				// containers write into outputMessages directly.
				VisualDesignDescriptor designDescriptor = k2BESInstance.VisualDesignDescriptor;
				// The filter layouts are checked only when the descriptor reports filters. The
				// main layout further down is checked in every case.
				if (designDescriptor.HasFilters)
				{
                    // valida filterLayout
					if (CountElements(designDescriptor.FilterLayout.Children) < 1)
					{
						// An empty filter layout is reported under the layout's own name. The
						// container is still validated afterwards.
						outputMessages.AddErrorMessage(new NamedError(designDescriptor.FilterLayout.Name, Messages.LineSeparatorMustContainChildren));
					}
                    // A container that is not a BaseFlexibleLayoutElement is cast to IBasicLayout,
                    // so any other container type must implement that interface or the cast
                    // throws.
                    if (designDescriptor.FilterLayout.Container is BaseFlexibleLayoutElement)
                    {
                        // validate flexible layout element: lines/line separator/etc,
                        outputMessages.AddRange(((BaseFlexibleLayoutElement)designDescriptor.FilterLayout.Container).ValidateFlexibleLayout());
                    }
                    else
                    {
                        // validate basic layout element
                        BasicLayoutManager.Validate((IBasicLayout)designDescriptor.FilterLayout.Container, outputMessages);
                    }

                    // valida pop-up layout
                    if (designDescriptor.FilterPopupLayout.Children.Count > 0)
                    {
                        // The popup layout is validated only when it has children. The branches
                        // are the mirror image of the filter layout test above, with the same
                        // outcome per container type.
                        if (!(designDescriptor.FilterPopupLayout.Container is BaseFlexibleLayoutElement))
                        {
                            // BasicLayoutManager.Validate takes the container as IBasicLayout and
                            // writes into outputMessages directly.
                            BasicLayoutManager.Validate((IBasicLayout)designDescriptor.FilterPopupLayout.Container, outputMessages);
                        }
                        else
                        {
                            // validate flexible layout element: lines/line separator/etc,
                            outputMessages.AddRange(((BaseFlexibleLayoutElement)designDescriptor.FilterPopupLayout.Container).ValidateFlexibleLayout());
                        }
                    }
                }
                

                // The main layout accepts two container kinds: flexible containers, and
                // WorkWithLayoutElement containers validated as basic layouts. Anything else is
                // reported as ObjectIsNotBasicLayout under the container's name.
                if (!(designDescriptor.MainLayout.Container is BaseFlexibleLayoutElement))
                {
                    // Unlike the filter layouts, the type is tested before the IBasicLayout cast,
                    // so an unexpected container produces a message rather than an exception.
                    if (designDescriptor.MainLayout.Container is WorkWithLayoutElement)
                    {
                        // Only a WorkWithLayoutElement container reaches this call.
                        BasicLayoutManager.Validate((IBasicLayout)designDescriptor.MainLayout.Container, outputMessages);
                    }
                    else
                    {
                        // The container's own name labels the error, so the user can find the
                        // wrong layout.
                        outputMessages.AddErrorMessage(new NamedError(designDescriptor.MainLayout.Container.Name, Messages.ObjectIsNotBasicLayout));
                    }
                }
                else
                {
                    // validate flexible layout element: lines/line separator/etc,
                    outputMessages.AddRange(((BaseFlexibleLayoutElement)designDescriptor.MainLayout.Container).ValidateFlexibleLayout());
                }

				// Component actions get the same name and inline checks as top-level actions, with
				// two differences: a new-row inline action without ActionsGridAttribute is an
				// error here, not information, and there is no "confirm" prefix check.
				foreach (IK2BESComponent component in k2BESInstance.Components) {
					
					// Each action of every component is visited, so two components can both report
					// on actions with the same name.
					foreach (ActionElement action2 in component.Actions) {
						// Name validation uses the instance's version, not a version of the
						// component.
						action2.ValidateName(k2BESInstance.Version, outputMessages);

                        // Same rule as for top-level actions: an inline edit form needs ActionCode
                        // to be set.
                        if (action2.UseInlineActionEditForm() && String.IsNullOrEmpty(action2.ActionCode))
                        {
                            outputMessages.AddInformationMessage(new NamedError(action2.Name, Messages.ActionHasConfirmButNoCodeAssociatedWithIt));
                        }
                        // This is the one check in the loop reported as an error.
                        if (action2.UsesInlineActionOnNewRow() && k2BESInstance.ActionsGridAttribute == null)
                            outputMessages.AddErrorMessage(new NamedError(action2.Name, Messages.ActionWithConfirmInGridRequiresAttributeWithSelectedKey));
                        // As above, the nullable result is computed once for HasValue and again
                        // for Value.
                        if (action2.KeyedCodeBehindActionWithRequiredConfirmation().HasValue)
                        {
                            // The message combines the confirmation value with the action's name.
                            outputMessages.AddInformationMessage(new KeyedCodeBehindActionsRequiresConfirmation(action2.KeyedCodeBehindActionWithRequiredConfirmation().Value, action2.Name));
                        }
					}
				}

                // One action in AllActionElements that uses always-visible popup mode is enough
                // for the warning whenever EditMode is not Inline.
                if (k2BESInstance.AllActionElements.Any(a => a.UseAlwaysVisiblePopupMode) && k2BESInstance.WorkWithMainElement.EditMode != EditMode.Inline)
                {
                    // This is a warning only; generation is not blocked.
                    outputMessages.AddWarningMessage(PopupTwoPaneOnlyIfSmoothMessage());
                }

                // Inline edit mode has six separate requirements. Each failed one adds its own
                // message, so all of them can appear together.
                if (k2BESInstance.WorkWithMainElement.EditMode == EditMode.Inline)
                {
                    // IsInstanceOfType returns false for null, so a missing related transaction
                    // object also gets this error.
                    if (!typeof(BusinessComponent).IsInstanceOfType(k2BESInstance.RelatedTransactionObject))
                    {
                        outputMessages.AddErrorMessage(EditModeInlineOnlyForBusinessComponentsMessage());
                    }

                    // Inline mode requires the main layout container to be a
                    // WorkWithInlineGridLayout. Flexible and other basic containers fail this
                    // test.
                    if (!(designDescriptor.MainLayout.Container is WorkWithInlineGridLayout))
                    {
                        outputMessages.AddErrorMessage(EditModeInlineOnlyInStandardGridsMessage());
                    }

                    // The primary key attribute must exist and be one of the main element's
                    // attributes. The || skips the Contains call when it is null.
                    var requiredAttribute = k2BESInstance.WorkWithMainElement.PrimaryKeyAttribute;
                    // Contains is used on the attributes collection, so the match is against that
                    // collection's elements.
                    if (requiredAttribute == null || !k2BESInstance.WorkWithMainElement.Attributes.Contains(requiredAttribute))
                    {
                        outputMessages.AddErrorMessage(PKAttributeMustBeInWWForInlineEditModeMessage());
                    }

                    // Image and Collection columns are counted across all attributes, but one
                    // error is reported no matter how many there are.
                    int unsupportedColumns = k2BESInstance.WorkWithMainElement.Attributes.Count(e => e.TagControlType == TagControlType.Image || e.TagControlType == TagControlType.Collection);
                    // A count of 1 or 3 produces the same single message.
                    if (unsupportedColumns > 0)
                    {
                        outputMessages.AddErrorMessage(EditModeInlineUnsupportedColumnMessage());
                    }

                    // The warning fires when no action is generated, top-level (ComponentName
                    // null) and of the inline update type. A matching action that belongs to a
                    // component does not count.
                    if (k2BESInstance.AllActionElements.Where(a => a.UserAction.IsGeneratedAction() == Activate.Activate_Yes_No && a.ComponentName == null && a.ActionType == ActionElement.InlineUpdateActionType).Count() == 0)
                    {
                        outputMessages.AddWarningMessage(InlineUpdateActionNotSupportedOutsideGridMessage());
                    }
                    // This is the same test for the inline delete type. Update and delete are
                    // warned about separately.
                    if (k2BESInstance.AllActionElements.Where(a => a.UserAction.IsGeneratedAction() == Activate.Activate_Yes_No && a.ComponentName == null && a.ActionType == ActionElement.InlineDeleteActionType).Count() == 0)
                    {
                        outputMessages.AddWarningMessage(InlineDeleteActionNotSupportedOutsideGridMessage());
                    }

                    // Any relationship with at least one entity-services relationship entry
                    // triggers the warning.
                    if (k2BESInstance.Relationships.Any(r => r.EntityServicesRelationship.Count > 0))
                    {
                        outputMessages.AddWarningMessage(Messages.InlineNotSupportedForSubElements);    
                    }
                }

                // All three conditions must hold. Advanced filters with the DEFAULT pattern, or
                // with the QBE location filter type, are accepted.
                if (k2BESInstance.UserExperience.SearchByUI.ToUpper() == SearchByUI.ADVANCEDFILTERS &&
                    k2BESInstance.UserExperience.UIPattern.ToUpper() != UIPattern.DEFAULT &&
                    k2BESInstance.UserExperience.LocationFilterType != K2B.Common.LocationFilters.LocationFilterDesigner.FilterTypeQBE)
                {
                    outputMessages.AddErrorMessage(Messages.AdvancedFiltersOnlyInSmooth);
                }

                // This scan runs only when the design model needs its resources updated. It looks
                // for at least one attribute or variable of the BOOLEAN, DATE_TIME, DATE, NUMERIC
                // or VARCHAR type.
                if (ShouldUpdateEntityServicesResources(k2BESInstance.Root.ParentKB.DesignModel))
                {
                    // The flag is shared by both loops. The variable loop runs only when the
                    // attribute loop found nothing.
                    bool found = false;
                    foreach (AttributeElement attribute in k2BESInstance.AllAttributes)
                    {
                        // Attributes that share a name with one of the instance's variables are
                        // skipped, so only attributes without a same-named variable count.
                        if (!k2BESInstance.Variables.Contains(attribute.Name))
                        {
                            if (attribute.Type == eDBType.BOOLEAN || attribute.Type == eDBType.DATE_TIME || attribute.Type == eDBType.DATE || attribute.Type == eDBType.NUMERIC || attribute.Type == eDBType.VARCHAR)
                            {
                                found = true;
                                // The first match ends the loop. The order of AllAttributes does
                                // not change the result.
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        // Hidden variables, variables with a parent element or a parent pattern
                        // element, and text variables are skipped before their type is tested.
                        foreach (VariableElement var in k2BESInstance.AllVariables)
                        {
                            if (var.IsHidden || var.KparentElement != null || var.ParentPattern.ParentElement != null || var.IsText)
                                continue;
                            // These are the same five types as the attribute test, read from the
                            // variable's type descriptor.
                            if (var.VariablePropertyReferenceDescriptor.VariableType.Type == eDBType.BOOLEAN ||
                                var.VariablePropertyReferenceDescriptor.VariableType.Type == eDBType.DATE_TIME ||
                                var.VariablePropertyReferenceDescriptor.VariableType.Type == eDBType.DATE ||
                                var.VariablePropertyReferenceDescriptor.VariableType.Type == eDBType.NUMERIC ||
                                var.VariablePropertyReferenceDescriptor.VariableType.Type == eDBType.VARCHAR)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    // With no match in either loop, one warning is added under the root object's
                    // name. It carries the description and design model name, plus a separate
                    // how-to-fix text.
                    if (!found)
                        outputMessages.AddWarningMessage(new Warning(new NamedError(k2BESInstance.Root.Name, K2BESValStrings.ObjectNotValidWithNoAdditionalInfo(k2BESInstance.Root.Description, k2BESInstance.Root.ParentKB.DesignModel.Name)), K2BESValStrings.ObjectNotValidHowToFixWithNoAdditionalInfo));
                }

			}
		}

		/// <summary>
		/// Message accessors like this one return the resource string unchanged. They give each
		/// text a single static call that can be used wherever that message is needed.
		/// </summary>
		internal static string SwitchOnlyAvailableInRWDMessage()
		{
			return Messages.SwitchOnlyAvailableInRWD;
		}

		/// <summary>
		/// Delegates to BaseGridObject, so the rule for row-selection persistence without a
		/// selected key lives in one place.
		/// </summary>
		internal static bool HasRowSelectionPersistanceButNoSelectedKey(IGridElement gridElement)
		{
			return BaseGridObject.HasRowSelectionPersistanceButNoSelectedKey(gridElement);
		}

		internal static string WorkWithHasNoSelectedKeyMessage()
		{
			return Messages.WorkWithHasNoSelectedKey;
		}

		internal static string EntityServicesErrorSubWWRequiresSelectionKeyMessage()
		{
			return Messages.EntityServicesErrorSubWWRequiresSelectionKey;
		}

		internal static Transaction FindRelatedTransaction(PatternInstanceElement element)
		{
			return ResolversBasicFunctions.FindRelatedTransaction(element);
		}

		/// <summary>
		/// The transaction must be non-null, because the property is read directly.
		/// </summary>
		internal static bool IsBusinessComponent(Transaction transaction)
		{
			return transaction.IsBusinessComponent;
		}

		internal static string MultipleDeleteWillNotBeGeneratedBecauseTransactionIsNotBCMessage()
		{
			return Messages.MultipleDeleteWillNotBeGeneratedBecauseTransactionIsNotBC;
		}

		/// <summary>
		/// ToLower without an argument uses the current culture, unlike the ordinal comparisons
		/// above.
		/// </summary>
		internal static string ToLower(string text)
		{
			return text.ToLower();
		}

		internal static string ActionHasConfirmButNoCodeAssociatedWithItMessage()
		{
			return Messages.ActionHasConfirmButNoCodeAssociatedWithIt;
		}

		internal static string ActionWithConfirmInGridRequiresAttributeWithSelectedKeyMessage()
		{
			return Messages.ActionWithConfirmInGridRequiresAttributeWithSelectedKey;
		}

		internal static string MultipleFiltersOnlyAllowedInSmoothUserExperienceMessage()
		{
			return Messages.MultipleFiltersOnlyAllowedInSmoothUserExperience;
		}

		/// <summary>
		/// Returns the element's Name as stored, without trimming or lowercasing.
		/// </summary>
		internal static string GetElementName(PatternInstanceElement element)
		{
			return element.Name;
		}

		internal static string MultipleFiltersNotAllowedInAdvancedFiltersMessage()
		{
			return Messages.MultipleFiltersNotAllowedInAdvancedFilters;
		}

		/// <summary>
		/// Callers should pass only non-empty values, matching how CustomValidation skips empty
		/// defaults before calling the parser.
		/// </summary>
		internal static bool IsValidMultipleFilterDefaultValue(string defaultValue)
		{
			return MultipleFilterDefaultValuesParser.IsValid(defaultValue);
		}

		internal static string DefaultValueListForMultipleFilterIsNotValidMessage()
		{
			return Messages.DefaultValueListForMultipleFilterIsNotValid;
		}

		internal static string TagsCollectionNotAvilableInGridColumnsMessage()
		{
			return Messages.TagsCollectionNotAvilableInGridColumns;
		}

		internal static string MultipleComboNotAvilableInGridColumnsMessage()
		{
			return Messages.MultipleComboNotAvilableInGridColumns;
		}

		internal static string DateRangeFilterOnlyForDateTypesMessage()
		{
			return Messages.DateRangeFilterOnlyForDateTypes;
		}

		/// <summary>
		/// Counts the list directly, without enumerating it through LINQ.
		/// </summary>
		internal static int CountSemanticDateRanges(List<SemanticDateRange> ranges)
		{
			return ranges.Count;
		}

		internal static string GetDefaultSetName(FilterSemanticDateSet dateSet)
		{
			return dateSet.DefaultSetName;
		}

		internal static string DateRangeFiltersMustDefineSemanticDateRangesMessage()
		{
			return Messages.DateRangeFiltersMustDefineSemanticDateRanges;
		}

		internal static string DateRangeManualInputOneFieldNotAvailableInListMessage()
		{
			return Messages.DateRangeManualInputOneFieldNotAvailableInList;
		}

		internal static string DateRangeFilterOnlyAllowdInSmoothUserExperienceMessage()
		{
			return Messages.DateRangeFilterOnlyAllowdInSmoothUserExperience;
		}

		internal static string DateRangeFilterNotAllowedInAdvancedFiltersMessage()
		{
			return Messages.DateRangeFilterNotAllowedInAdvancedFilters;
		}

		internal static string NumericRangeFilterOnlyForNumericTypesMessage()
		{
			return Messages.NumericRangeFilterOnlyForNumericTypes;
		}

		internal static string NumericRangeFilterOnlyAllowdInSmoothUserExperienceMessage()
		{
			return Messages.NumericRangeFilterOnlyAllowdInSmoothUserExperience;
		}

		internal static string NumericRangeFilterNotAllowedInAdvancedFiltersMessage()
		{
			return Messages.NumericRangeFilterNotAllowedInAdvancedFilters;
		}

		internal static string NumericRangeFiltersMustSetNumericRangeSetProviderMessage()
		{
			return Messages.NumericRangeFiltersMustSetNumericRangeSetProvider;
		}

		/// <summary>
		/// Returns the rules as object, so callers must cast before reading Signatures.
		/// </summary>
		internal static object GetRules(DataProvider dataProvider)
		{
			return dataProvider.Rules;
		}

		/// <summary>
		/// Any ICollection&lt;Signature&gt; works, because only Count is read.
		/// </summary>
		internal static int CountSignatures(ICollection<Signature> signatures)
		{
			return signatures.Count;
		}

		internal static string NumericRangeFiltersProviderCannotHaveInParametersMessage()
		{
			return Messages.NumericRangeFiltersProviderCannotHaveInParameters;
		}

		/// <summary>
		/// GetName's result is returned as object. CustomValidation casts it to KBObject before
		/// testing for StructExternalObject.
		/// </summary>
		internal static object GetReferenceName(KBObjectReference reference, KBModel model)
		{
			return reference.GetName(model);
		}

		internal static string NumericRangeFiltersProviderOutputMustMatchSDTTypeMessage()
		{
			return Messages.NumericRangeFiltersProviderOutputMustMatchSDTType;
		}

		/// <summary>
		/// Serves as the gate before ParseDouble in the range comparisons: a value is parsed only
		/// after this returns true.
		/// </summary>
		internal static bool IsNumericWithDecimals(string value)
		{
			return LanviRa.Utils.Helpers.NumericHelper.IsNumericWithDecimals(value);
		}

		internal static string NumericRangeDefaultFromIsNotAValidNumberMessage()
		{
			return Messages.NumericRangeDefaultFromIsNotAValidNumber;
		}

		internal static string NumericRangeDefaultToIsNotAValidNumberMessage()
		{
			return Messages.NumericRangeDefaultToIsNotAValidNumber;
		}

		internal static string NumericRangeFilterOnlyAvailableInRWDMessage()
		{
			return Messages.NumericRangeFilterOnlyAvailableInRWD;
		}

		internal static string NumericRangeDefaultFromCannotBeEmptyMessage()
		{
			return Messages.NumericRangeDefaultFromCannotBeEmpty;
		}

		internal static string NumericRangeDefaultToCannotBeEmptyMessage()
		{
			return Messages.NumericRangeDefaultToCannotBeEmpty;
		}

		internal static string NumericRangeSliderMinumumCannotBeEmptyMessage()
		{
			return Messages.NumericRangeSliderMinumumCannotBeEmpty;
		}

		internal static string NumericRangeSliderMinumumIsNotAValidNumberMessage()
		{
			return Messages.NumericRangeSliderMinumumIsNotAValidNumber;
		}

		internal static string NumericRangeSliderMaximumCannotBeEmptyMessage()
		{
			return Messages.NumericRangeSliderMaximumCannotBeEmpty;
		}

		internal static string NumericRangeSliderMaximumIsNotAValidNumberMessage()
		{
			return Messages.NumericRangeSliderMaximumIsNotAValidNumber;
		}

		internal static string NumericRangeSliderStepCannotBeEmptyMessage()
		{
			return Messages.NumericRangeSliderStepCannotBeEmpty;
		}

		internal static string NumericRangeSliderStepIsNotAValidNumberMessage()
		{
			return Messages.NumericRangeSliderStepIsNotAValidNumber;
		}

		/// <summary>
		/// The invariant culture always uses '.' as the decimal separator, so stored numbers
		/// compare the same under any user locale.
		/// </summary>
		internal static CultureInfo GetInvariantCulture()
		{
			return CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// double.Parse throws FormatException on text it cannot read. That is why CustomValidation
		/// checks IsNumericWithDecimals first.
		/// </summary>
		internal static double ParseDouble(string value, IFormatProvider provider)
		{
			return double.Parse(value, provider);
		}

		internal static string PropertyMustBeLessThanPropertyMessage()
		{
			return Messages.PropertyMustBeLessThanProperty;
		}

		internal static string PropertyMustBeBetweenPropertiesMessage()
		{
			return Messages.PropertyMustBeBetweenProperties;
		}

		internal static string FilterValidationStringSearchMustBeStringMessage()
		{
			return Messages.FilterValidationStringSearchMustBeString;
		}

		/// <summary>
		/// Counts the children collection, which lets CustomValidation detect an empty filter
		/// layout.
		/// </summary>
		internal static int CountElements(BaseCollection<PatternInstanceElement> elements)
		{
			return elements.Count;
		}

		internal static string LineSeparatorMustContainChildrenMessage()
		{
			return Messages.LineSeparatorMustContainChildren;
		}

		internal static string ObjectIsNotBasicLayoutMessage()
		{
			return Messages.ObjectIsNotBasicLayout;
		}

		internal static string BasicLayoutWrongTypeMessage()
		{
			return Messages.BasicLayoutWrongType;
		}

		internal static object GetComponentActions(IK2BESComponent component)
		{
			return component.Actions;
		}

		/// <summary>
		/// Passes the name straight to CommonActions.HasRowSelection and returns its answer.
		/// </summary>
		internal static bool HasRowSelection(CommonActions actions, string name)
		{
			return actions.HasRowSelection(name);
		}

		internal static object GetParentObject(GarroTixInstance instance)
		{
			return instance.ParentObject;
		}

		internal static object GetWorkWithAttributes(WorkWithElement workWith)
		{
			return workWith.Attributes;
		}

		internal static string PKAttributeMustBeInWWMessage()
		{
			return Messages.PKAttributeMustBeInWW;
		}

		internal static object GetWorkWithDescription(WorkWithElement workWith)
		{
			return workWith.Description;
		}

		internal static bool UsesInWorkWith(AttributeElement attribute)
		{
			return attribute.UseInWorkWith;
		}

		internal static string PKAttributeMustHaveUseInWorkWithMessage()
		{
			return Messages.PKAttributeMustHaveUseInWorkWith;
		}

		internal static object GetWorkWithLayoutContent(WorkWithElement workWith)
		{
			return workWith.LayoutContentElement;
		}

		internal static bool IsMultipleDelete(ModesElement modes)
		{
			return modes.MultipleDelete;
		}

		internal static string MultipleDeleteWillNotBeGeneratedMissingPKMessage()
		{
			return Messages.MultipleDeleteWillNotBeGeneratedMissingPK;
		}

		internal static object GetSubWorkWithRelatedTransaction(SubWorkWithElement subWorkWith)
		{
			return subWorkWith.RelatedTransaction;
		}

		internal static object GetSubWorkWithAttributes(SubWorkWithElement subWorkWith)
		{
			return subWorkWith.Attributes;
		}

		internal static object GetSubWorkWithDescription(SubWorkWithElement subWorkWith)
		{
			return subWorkWith.Description;
		}

		internal static object GetSubWorkWithLayoutContent(SubWorkWithElement subWorkWith)
		{
			return subWorkWith.LayoutContentElement;
		}

		internal static string PopupTwoPaneOnlyIfSmoothMessage()
		{
			return Messages.PopupTwoPaneOnlyIfSmooth;
		}

		internal static string EditModeInlineOnlyForBusinessComponentsMessage()
		{
			return Messages.EditModeInlineOnlyForBusinessComponents;
		}

		internal static string EditModeInlineOnlyInStandardGridsMessage()
		{
			return Messages.EditModeInlineOnlyInStandardGrids;
		}

		internal static string PKAttributeMustBeInWWForInlineEditModeMessage()
		{
			return Messages.PKAttributeMustBeInWWForInlineEditMode;
		}

		internal static string EditModeInlineUnsupportedColumnMessage()
		{
			return Messages.EditModeInlineUnsupportedColumn;
		}

		internal static string InlineUpdateActionNotSupportedOutsideGridMessage()
		{
			return Messages.InlineUpdateActionNotSupportedOutsideGrid;
		}

		internal static string InlineDeleteActionNotSupportedOutsideGridMessage()
		{
			return Messages.InlineDeleteActionNotSupportedOutsideGrid;
		}

		/// <summary>
		/// Reads the attribute's database type, the same eDBType values compared in the final scan.
		/// </summary>
		internal static eDBType GetAttributeType(Jalnora.Genexus.Common.Objects.Attribute attribute)
		{
			return attribute.Type;
		}

		internal static string AdvancedFiltersOnlyInSmoothMessage()
		{
			return Messages.AdvancedFiltersOnlyInSmooth;
		}

		/// <summary>
		/// Forwards to the build process, so validation and build use the same condition for the
		/// resource scan.
		/// </summary>
		internal static bool ShouldUpdateEntityServicesResources(KBModel model)
		{
			return K2BESBuildProcess.ShouldUpdateEntityServicesResourcesOrRelatedResources(model);
		}

		/// <summary>
		/// Returns whatever ConditionsHelper reports and lets it add messages to the same
		/// OutputMessages.
		/// </summary>
		internal static bool ValidateGridElementConditions(PatternInstanceElement element, Procedure procedure, OutputMessages outputMessages)
		{
			return ConditionsHelper.ValidateGridElementConditions(element, procedure, outputMessages);
		}

		/// <summary>
		/// Same pattern as above for actions, with a general KBObject instead of a Procedure.
		/// </summary>
		internal static bool ValidateActionsConditions(PatternInstanceElement element, KBObject kbObject, OutputMessages outputMessages)
		{
			return ConditionsHelper.ValidateActionsConditions(element, kbObject, outputMessages);
		}

		internal static string LineSeparatorIdCannotContainSpacesMessage()
		{
			return Messages.LineSeparatorIdCannotContainSpaces;
		}

		internal static string BCVariableNotBasedOnBCTransactionMessage()
		{
			return Messages.BCVariableNotBasedOnBCTransaction;
		}

		internal static bool IsStandardAction(string actionName)
		{
			return LanviRa.Utils.StandardAction.IsStandard(actionName);
		}

		internal static string ActionIsBeingGeneratedByLanviRaMessage()
		{
			return Messages.ActionIsBeingGeneratedByLanviRa;
		}

		internal static string WhitespaceInActionNameMessage()
		{
			return Messages.WhitespaceInActionName;
		}

		internal static Jalnora.Genexus.Common.Objects.Attribute GetAttribute(KBModel model, string name)
		{
			return Jalnora.Genexus.Common.Objects.Attribute.Get(model, name);
		}

		internal static string AttributeNotFoundInModelMessage()
		{
			return Messages.AttributeNotFoundInModel;
		}

		internal static string SDTDefinitionNoFoundInKBMessage()
		{
			return Messages.SDTDefinitionNoFoundInKB;
		}

		/// <summary>
		/// Returns the helper's result for the given model unchanged.
		/// </summary>
		internal static bool ValidateStringValue(string value, KBModel model)
		{
			return Jalnora.SELDAZO.Common.Helpers.Helpers.ValidateStringValue(value, model);
		}

		internal static string ContextHelpMustBeInQuotesMessage()
		{
			return Messages.ContextHelpMustBeInQuotes;
		}

		internal static string WebPanelPropertyCannotBeNullMessage()
		{
			return Messages.WebPanelPropertyCannotBeNull;
		}

		internal static string GridAssociatedOnlyInRWDMessage()
		{
			return Messages.GridAssociatedOnlyInRWD;
		}

		internal static string ActionGroupInGridOnlyInRWDMessage()
		{
			return Messages.ActionGroupInGridOnlyInRWD;
		}

		/// <summary>
		/// string.Contains(string) compares ordinally and is case-sensitive, so "Abc" does not
		/// contain "a".
		/// </summary>
		internal static bool ContainsText(string text, string value)
		{
			return text.Contains(value);
		}
	}
}
