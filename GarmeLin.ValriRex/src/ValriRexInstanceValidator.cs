/*
 * Checks a pattern instance attached to a transaction before generation, reporting errors and
 * warnings into the supplied OutputMessages. Validate runs the base check first, then a licence
 * gate, then a fixed chain of form rules joined with short-circuit &&, so the first failing rule
 * skips all later ones. GetIsGeneratingRWD must run early in that chain because it sets the
 * responsive flag that several later rules depend on. Licensing goes through HelperPol protection
 * batches, with a web authorization handle cached in the StoreHandler singleton, and falls back to
 * a free tier limited by instance count.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.GarroTix;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using ControlInfoPropertiesHelper = Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.ValriRex
{
	internal class ValriRexInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Always adds one general licence message to the shared CommonServices.Output first:
		/// either a notice that the licence manager needs updating, or a problem message with
		/// positions that open the manager executable and a documentation page. It then adds
		/// exactly one specific error to the caller's output. For example, 25 instances with a
		/// working free licence gives the too-many-instances error, and 12 instances gives the
		/// not-authorized error. Only above the free limit does errorCode pick the message.
		/// </summary>
		public void ShowNotAuthorizedToUseLanviRa(int instanceQuantity, int errorCode, string errorMessage, OutputMessages output)
		{
			// The path is built under the packages folder and only used as a clickable position in
			// the message below.
			string lanviRaWebExePath = System.IO.Path.GetFullPath(PathHelper.PackagesPath + @"\LanviRa\GxLMgr.exe");
			if (Jalnora.SELDAZO.Common.Helpers.VersionUpdateHelper.HasLicenseOfPreviosVersion((byte)222))
			{
				CommonServices.Output.Add(Jalnora.SELDAZO.Common.Helpers.VersionUpdateHelper.LanviRaWebNeedsToBeUpdatedError());
			}
			else
			{
				OutputError msg = new OutputError(Messages.ProblemFoundInLicenseValidation, new UrlPosition(lanviRaWebExePath, Messages.OpenLicenseManager), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20361", Messages.LanviRaLicenseDocumentationLink));
				CommonServices.Output.Add(msg);
			}

			// This calls CheckFreeVersionLicence again, which opens and closes its own protection
			// batch.
			if (instanceQuantity > MAX_FREE_INSTANCES && CheckFreeVersionLicence())
			{
				output.Add(new OutputError(string.Format(Messages.LicenseErrorTooManyTrnFormInstances, MAX_FREE_INSTANCES, instanceQuantity)));
				return;
			}

			if (instanceQuantity <= MAX_FREE_INSTANCES)
			{
				output.Add(new OutputError(Messages.LicenseErrorNotAuthorizedToUseLanviRa));
			}
			else if (errorCode == (int)GxLMgr.ASTATUS.AUTHORIZATION_NOT_ENOUGH_CREDITS)
			{
				output.Add(new OutputError(Messages.LicenseErrorNotEnoughCopiesLanviRa));
			}
			else if (errorCode == (int)GxLMgr.ASTATUS.AUTHORIZATION_DENIED)
			{
				output.Add(new OutputError(Messages.LicenseErrorDoNotHaveLicenses));
			}
			else
			{
				output.Add(new OutputError(string.Format(Messages.LicenseErrorDoNotHaveLicensesWithCode, errorCode, errorMessage)));
			}
		}

		/// <summary>
		/// Use is allowed only when this pattern has at most MAX_FREE_INSTANCES instances (20) in
		/// the model and the free-version licence check succeeds. Error code 0 is passed on a
		/// failure, so ShowNotAuthorizedToUseLanviRa falls through to its generic branches.
		/// </summary>
		public bool CheckAuth(PatternInstance instance, OutputMessages output)
		{
			bool allowedToUse = false;
			int instanceQuantity = Jalnora.SELDAZO.Common.Helpers.Helpers.GetPatternInstanceQuantity(ValriRexPattern.Id, instance.Model, instance);
			if (instanceQuantity <= MAX_FREE_INSTANCES && this.CheckFreeVersionLicence())
				allowedToUse = true;

			if (!allowedToUse)
				this.ShowNotAuthorizedToUseLanviRa(instanceQuantity, 0, string.Empty, output); //error is not relevant

			return allowedToUse;

		}

		/// <summary>
		/// A nonzero result from StartProtBatch counts as a valid free licence. The batch is closed
		/// before returning whether or not it succeeded, so callers hold no handle afterwards.
		/// </summary>
		public bool CheckFreeVersionLicence()
		{
			byte HelperPolModuleId;
			int result = HelperPol.StartProtBatch(FREE_VERSION_CODE, 10, 1, out HelperPolModuleId);
			bool ret = false;
			if (result != 0)
				ret = true;
			
			HelperPol.CloseProtBatch(HelperPolModuleId);		

			return ret;
		}

		/// <summary>
		/// Instance-count ceiling shared by CheckAuth and ShowNotAuthorizedToUseLanviRa; counts
		/// above it need a paid licence.
		/// </summary>
		private const int MAX_FREE_INSTANCES = 20;
		private const int FREE_VERSION_CODE = 228; //HelpPol code


		/// <summary>
		/// Returns false as soon as base validation or authentication fails, so none of the form
		/// rules report anything in those cases.
		/// </summary>
		public override bool Validate(PatternInstance instance, OutputMessages output)
		{
			bool isValid = base.Validate(instance, output);

			if (!isValid)
				return false;

			bool isAuthenticated = true;
			// The licence gate only runs when the host context flag reports running inside
			// GeneXus; otherwise isAuthenticated stays true.
			if (LanviRa.Utils.Context.IsRunningInGeneXus)
			{
				// A web authorization already recorded in the StoreHandler singleton is reused
				// without opening another protection batch.
				if (StoreHandler.GetInstance().IsAuthorizedWeb())
				{
					isAuthenticated = true;
				}
				else
				{
					HelperPol.InicializeHelperPol();
					byte securityHandlerWEB;
					// On success the batch handle is stored in the singleton instead of being
					// closed, which lets the IsAuthorizedWeb check above succeed on later calls.
					// On failure the free-tier check in CheckAuth decides.
					if (HelperPol.StartProtBatch(222, 24, 1, out securityHandlerWEB) != 0)
					{
						StoreHandler.GetInstance().SecurityHandlerWeb = securityHandlerWEB;
						isAuthenticated = true;
					}
					else
					{
						isAuthenticated = CheckAuth(instance, output);
					}
				}
			}
			
			if (!isAuthenticated)
				return false;

			if (isValid)
			{
				isValid = PagingBarUserControlProperty.ValidateSelectedUserControl(SELDAZOGeneralSettings.Get(instance.Model).PagingBarUserControl, instance.Model, output, (IPosition) null);
			}

			bool isGeneratingRWD = false;
			// This call must come before every rule that takes isGeneratingRWD. If an earlier rule
			// already failed it is skipped and the flag stays false.
			isValid = isValid && GetIsGeneratingRWD(instance, output, out isGeneratingRWD);

			isValid = isValid && ValidateContextHelpValue(instance, output);

            isValid = isValid && ValidateAttributeControlNames(instance, output);

            isValid = isValid && ValidateLineSeparator(instance, isGeneratingRWD, output);
			
			isValid = isValid && ValidateControlInfo(instance, isGeneratingRWD, output);

			isValid = isValid && ValidateVariableNames(instance, output);

			isValid = isValid && ValidateAttributesInTransaction(instance, output);
			
			isValid = isValid && ValidateSteppers(instance, isGeneratingRWD, output);

			isValid = isValid && ValidateK2BSuggest(instance, isGeneratingRWD, output);

			isValid = isValid && ValidateK2BToggle(instance, isGeneratingRWD, output);

			isValid = isValid && ValidateImageRegionSelectorLanviRa(instance, isGeneratingRWD, output);

			isValid = isValid && ValidateSplitDatepicker(instance, isGeneratingRWD, output);

			isValid = isValid && ValidateDataProviderControlInfo(instance, output);

			// Runs whatever the chain's result was and only adds warnings, so it never changes the
			// return value. When the chain stopped before GetIsGeneratingRWD, it sees the default
			// non-responsive flag.
			WarnIfElementRelativePositionSameCell(instance, isGeneratingRWD, output);

			return isValid;
		}

		private void WarnIfElementRelativePositionSameCell(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			// The warning only concerns non-responsive layouts, so responsive forms are skipped
			// entirely.
			if (isGeneratingResponsive)
				return;

			string[] allowedControlInfos = new string[]
				{
					"attribute",
					"variable",
					"bcVariable",
					"action",
					"textblock"
				};

			// Produces an XPath union such as "//attribute | //variable | //bcVariable | //action
			// | //textblock", which selects those element kinds at any depth.
			string filterText = string.Join(" | ", allowedControlInfos.Select(s => "//" + s));

			foreach (PatternInstanceElement e in instance.PatternPart.RootElement.SelectElements(filterText))
			{
				if (e.Attributes.GetPropertyValue<ElementRelativePositionEnum>(ElementRelativePositionProperty.Instance.Name) == ElementRelativePositionEnum.SameCell)
				{
					// A SameCell value that only comes from the property default is not warned
					// about; the warning applies only when the value was set explicitly.
					if (e.Attributes.GetProperty(ElementRelativePositionProperty.Instance.Name).IsDefault)
						continue;

					output.Add(new OutputError(Messages.ElementRelativePositionUIHTmlWarning, MessageLevel.Warning, new PatternElementPosition(e), new UrlPosition(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(LanviRaPatternsConstants.WikiLinks.ELEMENT_RELATIVE_POSITION_SAME_CELL_WARNING), Messages.MoreInformation)));
				}
			}
		}

		/// <summary>
		/// Only controls that take a list of items are checked: combo, radio, both toggle kinds and
		/// suggest always, and a link box only when its input type is a single-line edit. Errors
		/// accumulate across all controls instead of stopping at the first one.
		/// </summary>
		private bool ValidateDataProviderControlInfo(PatternInstance instance, OutputMessages output)
		{
			bool isValid = true;

			IEnumerable<PatternInstanceElement> controlInfos = instance.PatternPart.SelectElements("//controlInfo");

			foreach (PatternInstanceElement controlInfo in controlInfos)
			{
				LanviRaControlType_Enum controlType = ControlTypeProperty.Instance.GetValue(controlInfo.Attributes);

				ATT.InputType_Enum inputType = controlInfo.Attributes.GetPropertyValue<ATT.InputType_Enum>("InputType");

				switch (controlType)
				{
					case LanviRaControlType_Enum.ComboBox:
					case LanviRaControlType_Enum.RadioButton:
					case LanviRaControlType_Enum.K2BToggleCheckbox:
					case LanviRaControlType_Enum.K2BSuggestEdit:
					case LanviRaControlType_Enum.K2BToogleControlRadio:
						break;
					case LanviRaControlType_Enum.LinkBox:
						if (inputType != ATT.InputType_Enum.SingleLineEdit)
							continue;
						break;

					default:
						continue;
				}

				Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum dataSourceFrom = DatasourceFromProperty.Instance.GetValue(controlInfo.Attributes);

				if (dataSourceFrom == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
				{
					// A missing or unresolvable data provider reference, or a reference to a
					// different object kind, both give null here. Everything after this point
					// needs the provider, so the control is skipped.
					DataProvider dp = DatasourceDataProviderProperty.Instance.GetValue(controlInfo.Attributes)?.GetKBObject(instance.Model) as DataProvider;

					if (dp == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new PatternElementPosition(controlInfo)));
						isValid = false;
						continue;
					}

					// The output SDT is read from the provider's OutputSDT property. Without it no
					// item fields can be checked, so the control is skipped.
					SDT dataProviderSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model) as SDT;

					if (dataProviderSDT == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new PatternElementPosition(controlInfo)));
						isValid = false;
						continue;
					}

					// Either flag is enough: a provider marked as returning a collection, or an
					// SDT whose root is itself a collection.
					if (!dp.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
					{
						output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new PatternElementPosition(controlInfo)));
						isValid = false;
					}
					
					// Item value and description are both required here, and each must name a
					// top-level item of the SDT root, compared case-insensitively. For example,
					// "code" matches an item named Code.
					if (ControlInfoPropertiesHelper.ItemFieldSpecifierPropertiesShouldBeValidated(controlType, dataProviderSDT))
					{
						string dpItemValue = DataProviderItemValuesProperty.Instance.GetValue(controlInfo.Attributes);

						if (string.IsNullOrEmpty(dpItemValue))
						{
							output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new PatternElementPosition(controlInfo)));
							isValid = false;
						}
						
						SDTItem sdtItemValue = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

						if (sdtItemValue == null)
						{
							output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new PatternElementPosition(controlInfo)));
							isValid = false;
						}

						string dpItemDescription = DataProviderItemDescriptionsProperty.Instance.GetValue(controlInfo.Attributes);
						
						if (string.IsNullOrEmpty(dpItemDescription))
						{
							output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new PatternElementPosition(controlInfo)));
							isValid = false;
						}

						SDTItem sdtItemDescription = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

						if (sdtItemDescription == null)
						{
							output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new PatternElementPosition(controlInfo)));
							isValid = false;
						}

						// The description field must be a string type: Character, VarChar or
						// LongVarChar. Any other type of an existing field is reported.
						if (sdtItemDescription != null && !(sdtItemDescription.Type == eDBType.CHARACTER || sdtItemDescription.Type == eDBType.VARCHAR || sdtItemDescription.Type == eDBType.LONGVARCHAR))
						{
							output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new PatternElementPosition(controlInfo)));
							isValid = false;
						}

						// The call is placed before "&& isValid" so that the optional image,
						// details and trailing-text fields are each checked even after an earlier
						// failure.
						isValid = ValidateThatSDTFieldExists(output, controlInfo, dp, dataProviderSDT, DataproviderItemImagesProperty.Instance.GetValue(controlInfo.Attributes)) && isValid;

						isValid = ValidateThatSDTFieldExists(output, controlInfo, dp, dataProviderSDT, DataproviderItemDetailsProperty.Instance.GetValue(controlInfo.Attributes)) && isValid;

						isValid = ValidateThatSDTFieldExists(output, controlInfo, dp, dataProviderSDT, DataproviderItemTrailingTextProperty.Instance.GetValue(controlInfo.Attributes)) && isValid;
					}
				}
			}

			return isValid;
		}

		/// <summary>
		/// An empty or null field name counts as valid because these properties are optional. A
		/// non-empty name must match a top-level SDT root item, ignoring case.
		/// </summary>
		private static bool ValidateThatSDTFieldExists(OutputMessages output, PatternInstanceElement controlInfo, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if (!string.IsNullOrEmpty(fieldName) && !(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new PatternElementPosition(controlInfo)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each split datepicker control can add two separate errors: one for a non-responsive form
		/// and one from the shared control-info validation helper. Both are checked for every
		/// control.
		/// </summary>
		private bool ValidateSplitDatepicker(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			foreach (PatternInstanceElement controlInfo in instance.PatternPart.SelectElements("//controlInfo").Where(ci => ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.SplitDatepickerLanviRa))
			{
				if (!isGeneratingResponsive)
				{
					isValid = false;
					output.Add(new OutputError(Messages.SplitDatepickerCanInlyBeUsedInRWD, MessageLevel.Error, new PatternElementPosition(controlInfo)));
				}

				if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SplitDatepickerValidationHelper.ValidateSplitDatepickerControlInfo(controlInfo.Attributes, output, new PatternElementPosition(controlInfo)))
					isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// Works like the split datepicker check: a responsive-only error plus validation of the
		/// region-definition data provider property, with both run for every matching control.
		/// </summary>
		private bool ValidateImageRegionSelectorLanviRa(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			foreach (PatternInstanceElement controlInfo in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.ImageRegionSelectorLanviRa))
			{
				if (!isGeneratingResponsive)
				{
					isValid = false;
					output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new PatternElementPosition(controlInfo)));
				}

				if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(instance.Model, GarmeLin.SELDAZO.Common.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(controlInfo.Attributes), output, new PatternElementPosition(controlInfo)))
					isValid = false;
			}

			return isValid;
		}

		private bool ValidateK2BToggle(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;
			foreach (PatternInstanceElement controlInfo in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => (ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.K2BToggleCheckbox) ||
																																											 	(ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.K2BToogleControlRadio)))
			{
				// Within one control the checks stop at the first failure, so each toggle reports
				// at most one error. Because isValid comes last, every toggle is still visited.
				isValid =
					ValidateExtendedControlTypeResponsive(isGeneratingResponsive, output, controlInfo, Messages.ToggleLanviRaOnlySupportedInRWD) &&
					ValidateExtendedControlTypeDataSourceFrom(output, controlInfo, Messages.DatasourceAttributesNotSupportedForToggleLanviRaInTransactions) &&
					ValidateExtendedControlTypeIsInsideGrid(output, controlInfo, Messages.ToggleLanviRaNotSupportedInsideGrids) && isValid;
			}
			return isValid;
		}

		private bool ValidateK2BSuggest(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;
			foreach (PatternInstanceElement controlInfo in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.K2BSuggestEdit))
			{
				// Suggest controls add two checks after the toggle ones: an add-item component is
				// needed when adding is enabled, and the contextual default is validated. Each
				// control reports only its first failing check.
				isValid =
					ValidateExtendedControlTypeResponsive(isGeneratingResponsive, output, controlInfo, Messages.SuggestLanviRaOnlySupportedInRWD) &&
					ValidateExtendedControlTypeDataSourceFrom(output, controlInfo, Messages.DatasourceAttributesNotSupportedForSuggestLanviRaInTransactions) &&
					ValidateExtendedControlTypeIsInsideGrid(output, controlInfo, Messages.SuggestLanviRaNotSupportedInsideGrids) &&
					ValidateExtendedControlTypeEnableAddItem(output, controlInfo)&&
					ValidateExtendedControlTypeContextualDefault(instance, output, controlInfo) && isValid;
			}
			return isValid;
		}

		private static bool ValidateExtendedControlTypeContextualDefault(PatternInstance instance, OutputMessages output, PatternInstanceElement element)
		{
			// Runs only when a contextual-default attribute is set. The transaction comes from the
			// add-item component and is null when no component is configured.
			if (SetAsContextualDefaultForCtlProperty.Instance.GetValue(element.Attributes) != null)
			{
				Artech.Genexus.Common.Objects.Attribute attribute = SetAsContextualDefaultForCtlProperty.Instance.GetValue(element.Attributes).GetKBObject(instance.Model) as Artech.Genexus.Common.Objects.Attribute;
				Transaction transaction = AddItemComponentProperty.Instance.GetValue(element.Attributes)?.GetKBObject(instance.Model) as Transaction;

				return !SetAsContextualDefaultForPropertyBase.Validate(attribute, transaction , new PatternElementPropertyPosition(element, "SetAsContextualDefaultFor"), output);
			}
			return true;
		}

		private static bool ValidateExtendedControlTypeEnableAddItem(OutputMessages output, PatternInstanceElement element)
		{
			if (EnableAddItemProperty.Instance.GetValue(element.Attributes) && AddItemComponentProperty.Instance.GetValue(element.Attributes) == null)
			{
				output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new PatternElementPosition(element)));
				return false;
			}
		
			return true;
		}

		/// <summary>
		/// Walks up through the element's ancestors until one of type LevelGrid or LevelFreeStyle
		/// is found, or the root's null parent is reached. The element's own type is not tested.
		/// When a match is found the loop exits through its flag without moving further up.
		/// </summary>
		private static bool ValidateExtendedControlTypeIsInsideGrid(OutputMessages output, PatternInstanceElement element, string errorMessage)
		{
			bool isInsideGridOrFreeStile = false;
			PatternInstanceElement auxElement = element;
			while (!isInsideGridOrFreeStile && auxElement != null)
			{
				if (auxElement.Parent != null)
				{
					if (auxElement.Parent.Type == "LevelGrid" || auxElement.Parent.Type == "LevelFreeStyle")
					{
						isInsideGridOrFreeStile = true;
						continue;
					}
				}
				auxElement = auxElement.Parent;
			}
			if (isInsideGridOrFreeStile)
			{
				output.Add(new OutputError(errorMessage, MessageLevel.Error, new PatternElementPosition(element)));
				return false;
			}

			return true;
		}

        private static bool ValidateExtendedControlTypeDataSourceFrom(OutputMessages output, PatternInstanceElement element, string errorMessage)
		{
			// A data source of None means the control has nothing to list, so it fails here.
			if (DatasourceFromProperty.Instance.GetValue(element.Attributes) == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.None)
			{
				output.Add(new OutputError(errorMessage, MessageLevel.Error, new PatternElementPosition(element)));
				return false;
			}

			return true;
		}

		private static bool ValidateExtendedControlTypeResponsive(bool isGeneratingResponsive, OutputMessages output, PatternInstanceElement element, string errorMessage)
		{
			if (!isGeneratingResponsive)
			{
				output.Add(new OutputError(errorMessage, MessageLevel.Error, new PatternElementPosition(element)));
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The responsive, read-only and user-control errors accumulate for each stepper. The step,
		/// min and max checks instead return at once on their first problem, which ends the loop
		/// and leaves any later steppers unchecked.
		/// </summary>
		private bool ValidateSteppers(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;
			foreach (PatternInstanceElement stepper in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.StepperLanviRa))
			{
				if (!isGeneratingResponsive)
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new PatternElementPosition(stepper)));
					isValid = false;
				}

				// The read-only flag is read from the stepper's parent element, meaning the
				// attribute or variable the control is attached to.
				if (stepper.Parent.Attributes.GetPropertyValue<bool>("readOnly"))
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new PatternElementPosition(stepper)));
					isValid = false;
				}

				// Looks up a user control named K2BT_Stepper in the model; without it the stepper
				// cannot be rendered.
				if (UserControl.Get(instance.Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new PatternElementPosition(stepper)));
					isValid = false;
				}

				// Each numeric property must be present before its format is checked, in the order
				// step, then min, then max.
				if (string.IsNullOrEmpty(NumericControlTypeStepProperty.Instance.GetValue(stepper.Attributes)))
				{
					output.Add(new OutputError(String.Format(Messages.StepPropertyCannotBeEmpty), MessageLevel.Error, new PatternElementPosition(stepper)));
					return false;
				}
				if (!NumericHelper.IsNumericWithDecimals(NumericControlTypeStepProperty.Instance.GetValue(stepper.Attributes)))
				{
					output.Add(new OutputError(String.Format(Messages.StepPropertyIsNotAValidNumber, NumericControlTypeStepProperty.Instance.GetValue(stepper.Attributes)), MessageLevel.Error, new PatternElementPosition(stepper)));
					return false;
				}
				if (string.IsNullOrEmpty(NumericControlTypeMinProperty.Instance.GetValue(stepper.Attributes)))
				{
					output.Add(new OutputError(String.Format(Messages.MinValuePropertyCannotBeEmpty), MessageLevel.Error, new PatternElementPosition(stepper)));
					return false;
				}
				if (!NumericHelper.IsNumericWithDecimals(NumericControlTypeMinProperty.Instance.GetValue(stepper.Attributes)))
				{
					output.Add(new OutputError(String.Format(Messages.MinValuePropertyIsNotAValidNumber, NumericControlTypeMinProperty.Instance.GetValue(stepper.Attributes)), MessageLevel.Error, new PatternElementPosition(stepper)));
					return false;
				}
				if (string.IsNullOrEmpty(NumericControlTypeMaxProperty.Instance.GetValue(stepper.Attributes)))
				{
					output.Add(new OutputError(String.Format(Messages.MaxValuePropertyCannotBeEmpty), MessageLevel.Error, new PatternElementPosition(stepper)));
					return false;
				}
				if (!NumericHelper.IsNumericWithDecimals(NumericControlTypeMaxProperty.Instance.GetValue(stepper.Attributes)))
				{
					output.Add(new OutputError(String.Format(Messages.MaxValuePropertyIsNotAValidNumber, NumericControlTypeMaxProperty.Instance.GetValue(stepper.Attributes)), MessageLevel.Error, new PatternElementPosition(stepper)));
					return false;
				}
			}

			return isValid;
		}

		/// <summary>
		/// Applies only when the parent is a transaction. Each //attribute element's reference key
		/// must match an attribute of the transaction structure, and the first one not found ends
		/// the check with one error.
		/// </summary>
		private bool ValidateAttributesInTransaction(PatternInstance instance, OutputMessages output)
		{
			Transaction transaction = instance.Parent as Transaction;

			if (transaction != null)
			{
				foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//attribute"))
				{
					if (!transaction.Structure.GetAttributes().Any(a => element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").EntityKey == a.Key))
					{
						output.Add(new OutputError(String.Format(Messages.AttributeNotPresentInTransactionStructure, element.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute").Name, transaction.Name), MessageLevel.Error, new PatternElementPosition(element)));
						return false;
					}
				}
			}

			return true;
		}

		private bool ValidateVariableNames(PatternInstance instance, OutputMessages output)
		{
			// A name that fails the generic variable-name rule stops validation before the
			// LanviRa-specific check runs. The first invalid element ends the whole loop.
			foreach (PatternInstanceElement attElement in instance.PatternPart.SelectElements("//filterAttribute|//sdtItem|//businessComponent|//sdt|//variable"))
			{
				string name = (string)attElement.Attributes["name"];

				if (!Helper.VariableNameIsValid(name))
				{
					output.Add(new OutputError(string.Format(Messages.IsNotAValidVariableName, name), MessageLevel.Error, new PatternElementPosition(attElement)));
					return false;
				}

				bool isCollection = attElement.Attributes.GetPropertyValue<bool>("IsCollection");

				if (!LanviRaExtendedControlsHelper.ValidateVariableName(name, isCollection, instance.Model, new PatternElementPosition(attElement), output))
				{
					return false;
				}
			}

			return true;
		}

		private bool ValidateControlInfo(PatternInstance instance, bool isGeneratingRWD, OutputMessages output)
		{
			// Switch controls only matter for non-responsive forms. The first one found is
			// reported and ends the check.
			if (isGeneratingRWD)
				return true;

			foreach (PatternInstanceElement controlInfo in instance.PatternPart.RootElement.SelectElements("//controlInfo").Where(ci => ControlTypeProperty.Instance.GetValue(ci.Attributes) == LanviRaControlType_Enum.Switch))
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new PatternElementPosition(controlInfo)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Applies only to responsive forms. Every line separator without children is reported,
		/// identified by its Id and label.
		/// </summary>
		private bool ValidateLineSeparator(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			if (isGeneratingResponsive)
			{
				foreach (PatternInstanceElement lineSeparator in instance.PatternPart.SelectElements("//lineSeparator"))
				{
					if (lineSeparator.Children.Count == 0)
					{
						output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, lineSeparator.Attributes.GetPropertyValue<string>("Id"), lineSeparator.Attributes.GetPropertyValue<string>("label"), MessageLevel.Error)));
						isValid = false;
					}
				}
			}
			return isValid;
		}

        /// <summary>
        /// Elements with no Name are skipped. Every invalid name is reported rather than only the
        /// first.
        /// </summary>
        private static bool ValidateAttributeControlNames(PatternInstance wilInstance, OutputMessages output)
        {
            bool isValid = true;

            foreach (PatternInstanceElement atributes in wilInstance.PatternPart.RootElement.SelectElements("//attributes"))
            {
                if (atributes.Attributes["Name"] != null && !ControlNameValidResolver.IsValid(atributes.Attributes["Name"].ToString()))
                {
                    output.Add(new OutputError(string.Format(Messages.TrnFormInvalidValueForNameProperty, atributes.Attributes["Name"].ToString()), MessageLevel.Error, new PatternElementPosition(atributes)));
                    isValid = false;
                }
            }

            return isValid;
        }

		/// <summary>
		/// The XPath selects every element that carries a contextualHelpValue attribute. Empty
		/// values are allowed, and any non-empty value must pass the model's string-value
		/// validation.
		/// </summary>
		private static bool ValidateContextHelpValue(PatternInstance wilInstance, OutputMessages output)
		{
			bool isValid = true;

			foreach (PatternInstanceElement contextHelpValueElement in wilInstance.PatternPart.RootElement.SelectElements("//@contextualHelpValue"))
			{
				if (!string.IsNullOrEmpty(contextHelpValueElement.Attributes["contextualHelpValue"].ToString())
					&& !Jalnora.SELDAZO.Common.Helpers.Helpers.ValidateStringValue(contextHelpValueElement.Attributes["contextualHelpValue"].ToString(), wilInstance.Model))
				{
					output.Add(new OutputError(Messages.ContextHelpMustBeInQuotes, MessageLevel.Error, new PatternElementPosition(contextHelpValueElement)));
					isValid = false;
				}
			}

			return isValid;
		}

		/// <summary>
		/// The out flag is false on every failure path. The return value says whether the flag
		/// could be determined, not whether the form is responsive.
		/// </summary>
		private static bool GetIsGeneratingRWD(PatternInstance instance, OutputMessages output, out bool isGeneratingRWD)
		{
			isGeneratingRWD = false;

			Transaction transaction = instance.Parent as Transaction;

			if (transaction == null)
			{
				output.Add(new OutputError(Messages.ParentMustBeATransaction));
				return false;
			}

			// The flag comes from one of two sources. Without an EntityServices pattern instance
			// on the transaction, the form counts as responsive when its web form root is
			// abstract.
			PatternInstance k2besInstance = PatternInstance.Get(transaction, K2BPattern.EntityServices.Guid);

			if (k2besInstance == null)
			{
				isGeneratingRWD = WebLayoutHelper.WebPanelFormRootIsAbstract(transaction.Parts.Get<WebFormPart>());
				return true;
			}

			// With an EntityServices instance, that instance's own setting decides; a load failure
			// is reported and stops the validation chain.
			GarroTixInstance proc = GarroTixInstance.FastLoad(k2besInstance);

			if (proc == null)
			{
				output.Add(new OutputError(Messages.ErrorLoadingK2BESInstance));
				return false;
			}

			isGeneratingRWD = proc.IsGeneratingResponsive;
			
			return true;
		}
	}
}
