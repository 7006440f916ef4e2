/*
 * Validates a pattern instance before generation: it checks licensing first, then loads the
 * instance and runs a long chain of structural checks, and finally adds non-blocking warnings.
 * Validate drives everything. Licensing runs only inside the GeneXus host and tries the web
 * licence, then the full protection batch, then the free tier through CheckAuth and
 * CheckFreeVersionLicence. Every check receives the shared OutputMessages. The calendar, filter,
 * CSV, control-info and grid-settings validators below each select their elements by XPath and
 * report per element. Each returns false to stop the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Messages = LanviRa.Resources.Messages;
using LanviRa.Utils.PropertiesDefinition;
using Context = LanviRa.Utils.Context;
using OutputError = Artech.Common.Diagnostics.OutputError;
using PerformanceHelper = LanviRa.Utils.Helpers.PerformanceHelper;

namespace GarmeLin.GarroTix
{
  internal partial class K2BESInstanceValidator : PatternInstanceValidator
  {
    private const int MAX_FREE_INSTANCES = 20;
    private const int FREE_VERSION_CODE = 228;
    private static readonly eDBType[] unsupportedTypes;

    /// <summary>
    /// Writes two messages. A general licence problem goes to the global CommonServices.Output, and
    /// a specific cause goes to the caller's output. For the cause, more than 20 instances with the
    /// free tier available gives the "too many instances" error, formatted with 20 and the actual
    /// count. Any count up to 20 gives "not authorized". Above 20 without the free tier, errorCode
    /// picks the message: 31 and 0 each have their own text, and any other code is shown with
    /// errorMessage. For example, 25 instances with the free tier available reports the limit 20
    /// against 25.
    /// </summary>
    public void ShowNotAuthorizedToUseLanviRa(
      int instanceQuantity,
      int errorCode,
      string errorMessage,
      OutputMessages output)
    {
      string fullPath = Path.GetFullPath(PathHelper.PackagesPath + "\\LanviRa\\GxLMgr.exe");
      // A licence for the earlier product code turns the general message into an update notice.
      // Otherwise it links the local licence manager executable under the packages path.
      if (VersionUpdateHelper.HasLicenseOfPreviosVersion((byte) 222))
        CommonServices.Output.Add(VersionUpdateHelper.LanviRaWebNeedsToBeUpdatedError());
      else
        CommonServices.Output.Add((BaseMessage) new OutputError(Messages.ProblemFoundInLicenseValidation, (IPosition) new UrlPosition(fullPath, Messages.OpenLicenseManager), (IPosition) new UrlPosition("http://wiki.docs.example/help/servlet/hwikibypageid?20361", Messages.LanviRaLicenseDocumentationLink)));
      // CheckFreeVersionLicence is called again here and opens its own protection batch. The
      // result is not passed in from CheckAuth.
      if (instanceQuantity > 20 && this.CheckFreeVersionLicence())
        output.Add((BaseMessage) new OutputError(string.Format(Messages.LicenseErrorTooManyEntityServicesInstances, (object) 20, (object) instanceQuantity)));
      else if (instanceQuantity <= 20)
        output.Add((BaseMessage) new OutputError(Messages.LicenseErrorNotAuthorizedToUseLanviRa));
      else if (errorCode == 31)
        output.Add((BaseMessage) new OutputError(Messages.LicenseErrorNotEnoughCopiesLanviRa));
      else if (errorCode == 0)
        output.Add((BaseMessage) new OutputError(Messages.LicenseErrorDoNotHaveLicenses));
      else
        output.Add((BaseMessage) new OutputError(string.Format(Messages.LicenseErrorDoNotHaveLicensesWithCode, (object) errorCode, (object) errorMessage)));
    }

    /// <summary>
    /// This is the fallback when the full licence is not held. It passes only if this model has at
    /// most 20 EntityServices instances and the free tier is available. On failure it reports
    /// through ShowNotAuthorizedToUseLanviRa with errorCode 0, so the free-tier messages are
    /// chosen.
    /// </summary>
    public bool CheckAuth(PatternInstance instance, OutputMessages output)
    {
      bool flag = false;
      // Counts EntityServices instances in this instance's model. The count decides both the
      // free-tier result and which message is shown.
      int patternInstanceQuantity = Jalnora.SELDAZO.Common.Helpers.Helpers.GetPatternInstanceQuantity(K2BPattern.EntityServices.Guid, instance.Model, instance);
      if (patternInstanceQuantity <= 20 && this.CheckFreeVersionLicence())
        flag = true;
      if (!flag)
        this.ShowNotAuthorizedToUseLanviRa(patternInstanceQuantity, 0, string.Empty, output);
      return flag;
    }

    public bool CheckFreeVersionLicence()
    {
      byte handle;
      // A non-zero return from StartProtBatch means the free-tier batch was granted. The handle is
      // closed right after, whatever the result, so no protection session stays open from this
      // check.
      int num = HelperPol.StartProtBatch((byte) 228, (byte) 10, (byte) 1, out handle);
      bool flag = false;
      if (num != 0)
        flag = true;
      HelperPol.CloseProtBatch(handle);
      return flag;
    }

    public override bool Validate(PatternInstance instance, OutputMessages output)
    {
      // The timer is ended only on the path that reaches the end of the method. The early returns
      // below do not call End.
      PerformanceHelper performanceHelper = new PerformanceHelper(instance, "Validator");
      // Base pattern validation runs first. If it fails, neither the licensing checks nor any
      // later check runs.
      bool flag1 = base.Validate(instance, output);
      if (!flag1)
        return false;
      // Licensing is checked only when running inside GeneXus. Outside it, validation goes
      // straight to loading the instance.
      if (Context.IsRunningInGeneXus)
      {
        // If the shared StoreHandler already reports web authorization, no new protection batch is
        // started.
        if (StoreHandler.GetInstance().IsAuthorizedWeb())
        {
          flag1 = true;
        }
        else
        {
          // The helper is initialised before the full-licence batch is requested. If that batch is
          // granted, its handle is stored on the StoreHandler singleton rather than closed. Only
          // when it is refused does the free-tier fallback in CheckAuth run.
          HelperPol.InicializeHelperPol();
          byte handle;
          if (HelperPol.StartProtBatch((byte) 222, (byte) 24, (byte) 1, out handle) != 0)
          {
            StoreHandler.GetInstance().SecurityHandlerWeb = handle;
            flag1 = true;
          }
          else
            flag1 = this.CheckAuth(instance, output);
        }
        if (!flag1)
          return false;
      }
      GarroTixInstance es = (GarroTixInstance) null;
      try
      {
        // FastLoad failures of type PatternApplicationException become a single error with no
        // position, and validation stops. The loaded instance is needed by several checks and
        // warnings below.
        es = GarroTixInstance.FastLoad(instance);
      }
      catch (PatternApplicationException ex)
      {
        output.Add((BaseMessage) new OutputError(ex.Message, new IPosition[0]));
        return false;
      }
      GarroTixSettings entityServicesSettings = GarroTixSettings.Get(instance.Model);
      // Responsive mode is decided by an exact string match on the root element's webFormDefaults
      // attribute. Any other value, including a different spelling, is treated as non-responsive.
      bool isGeneratingResponsive = ((PropertiesObject) instance.PatternPart.RootElement.Attributes)["webFormDefaults"].ToString() == "Responsive Web Design";
      bool flag2 = SELDAZOGeneralSettings.Get(instance.Model).HasSmoothUX();
      if (flag1)
        flag1 = PagingBarUserControlProperty.ValidateSelectedUserControl(SELDAZOGeneralSettings.Get(instance.Model).PagingBarUserControl, instance.Model, output, (IPosition) null);
      // The && chain short-circuits. The first validator that returns false skips all the later
      // ones, so only the first failing area reports its errors. Reordering these lines changes
      // which errors a user sees first.
      flag1 = flag1 && ValidateActions(instance, output, isGeneratingResponsive);
      flag1 = flag1 && ValidateLinks(instance, output);
      flag1 = flag1 && ValidateContextHelpValues(instance, output);
      flag1 = flag1 && ValidateSDT(instance, output, flag1);
      flag1 = flag1 && this.ValidateVariables(instance, output);
      flag1 = flag1 && this.ValidateActionNames(instance, output);
      flag1 = flag1 && ValidateBusinessComponents(instance, output);
      flag1 = flag1 && this.ValidateControlNames(instance, output, isGeneratingResponsive);
      flag1 = flag1 && this.ValidateAtLeastOneGrid(instance, output);
      flag1 = flag1 && this.ValidateConditions(instance, output);
      flag1 = flag1 && this.ValidateAdvancedFilters(instance, flag2, output);
      flag1 = flag1 && this.ValidateEditMode(instance, entityServicesSettings, flag2, output);
      flag1 = flag1 && this.ValidateLineSeparator(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateStringFilters(instance, output);
      flag1 = flag1 && this.ValidateMultipleFilters(instance, flag2, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateConfirmActionsInGridWithSelectedKey(instance, output);
      flag1 = flag1 && this.ValidateDateRangeFilters(instance, flag2, output);
      flag1 = flag1 && this.ValidateNumericRangeFilters(instance, flag2, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateControlInfo(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateUniqueComponentGroupCode(instance, output);
      flag1 = flag1 && this.ValidateUniqueUrlTabs(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateNonEmptyComponents(instance, output);
      flag1 = flag1 && this.ValidateVariableNames(instance, output);
      flag1 = flag1 && this.ValidateParameterNames(instance, output);
      flag1 = flag1 && this.ValidateLinkListContent(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateTabularDisplayContent(instance, output);
      flag1 = flag1 && this.ValidateComponentCodes(instance, output);
      flag1 = flag1 && this.ValidateGridViewsLayoutSupport(instance, output);
      flag1 = flag1 && this.ValidateBusinessAnalysisLayoutSupport(instance, output);
      flag1 = flag1 && this.ValidateGridContentUniqueNames(instance, output);
      flag1 = flag1 && this.ValidateSecondaryView(instance, output);
      flag1 = flag1 && this.ValidateDataProviderControlInfo(instance, output);
      flag1 = flag1 && this.ValidateInGridActions(instance, entityServicesSettings, output);
      flag1 = flag1 && this.ValidateLayoutVariables(instance, output);
      flag1 = flag1 && this.ValidateQueryObjectNotNull(instance, output);
      flag1 = flag1 && this.ValidateQueryAdditionalConditions(instance, output);
      flag1 = flag1 && this.ValidateDynamicLayoutAttrbiutesSectionAttributeNames(instance, output);
      flag1 = flag1 && this.ValidateWorkWithNotApplied(instance, output);
      flag1 = flag1 && this.ValidateUniqueGeneratedObjectNames(instance, output);
      flag1 = flag1 && this.ValidateAfterTrnActionForPopup(instance, output);
      flag1 = flag1 && this.ValidateInvalidConfigurationForPrivateObjects(instance, output);
      flag1 = flag1 && this.ValidateIgnoredRuleTemplates(instance, output);
      flag1 = flag1 && this.ValidateAttributesReferencedByTables(instance, output);
      flag1 = flag1 && this.ValidatePopOverReadonly(instance, output);
      flag1 = flag1 && this.ValidateEntitySummaryPK(instance, output);
      flag1 = flag1 && this.ValidateSocialActionsLayoutSupport(instance, output);
      flag1 = flag1 && this.ValidateColumnFilters(instance, output);
      flag1 = flag1 && this.ValidateSteppers(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateAggregationAndScroll(instance, es, output);
      flag1 = flag1 && this.ValidateK2BDynamicCombo(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateSuggestLanviRa(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateImageRegionSelectorLanviRa(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateSplitDatepicker(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateGenerateGridSettings(instance, es, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateCSVImports(instance, isGeneratingResponsive, output);
      flag1 = flag1 && this.ValidateFilterTypes(instance, output);
      flag1 = flag1 && this.ValidateCalendarViews(instance, isGeneratingResponsive, output);
      // The warnings run whether or not the validators passed, and they never change the result.
      // They are reached only when licensing and FastLoad succeeded.
      this.WarnIfSearchableSetAndNotAvailable(instance, entityServicesSettings, output);
      this.WarnIfMultipleDeleteForNonBCTrn(instance, output);
      this.WarnIfPKIsNotInGrid(es, entityServicesSettings, output);
      this.WarnIfLayoutIsIncorrect(instance.Model, instance, isGeneratingResponsive, output);
      this.WarnIfConfirmWithoutGXOBjectAndEventsCode(instance, output);
      this.WarnIfNotSelectedKey(instance, es, output);
      this.WarnIfNestedComponentsInTabbedView(instance, es, output);
      this.WarnIfDisplayDAAndNotDA(instance, es, output);
      this.WarnIfGridViewsWithoutSaveGridState(instance, entityServicesSettings, output);
      // The relative-position warning applies only to non-responsive generation.
      if (!isGeneratingResponsive)
        this.WarnIfElementRelativePositionSameCell(instance, output);
      performanceHelper.End();
      return flag1;
    }

    /// <summary>
    /// Validates every calendarView, and each calendar inside it, through the shared validation
    /// helpers. It also looks for date attributes that could be inferred from context. A failed
    /// property check sets the result to false but does not stop the loop.
    /// </summary>
    private bool ValidateCalendarViews(
      PatternInstance instance,
      bool isGeneratingResponsive,
      OutputMessages output)
    {
      bool flag = true;
      IEnumerable<PatternInstanceElement> patternInstanceElements = ((PatternInstancePart) instance.PatternPart).SelectElements("//calendarView");
      foreach (PatternInstanceElement element in patternInstanceElements)
      {
        // The parent is cast as a transaction. The contextual-default lookups below are made
        // against it.
        Artech.Genexus.Common.Objects.Transaction trn = instance.Parent as Artech.Genexus.Common.Objects.Transaction;
        if (!Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.CalendarViewValidations.Validate((IPropertyBag) element.Attributes, (IPosition) new PatternElementPosition(element), output))
          flag = false;
        bool needsContextualDefaultsFromBaseTrn = false;
        List<Artech.Genexus.Common.Objects.Attribute> inferableAttributes = new List<Artech.Genexus.Common.Objects.Attribute>();
        foreach (PatternInstanceElement calendar in element.SelectElements(".//calendar"))
        {
          if (!Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.CalendarValidations.Validate((IPropertyBag) calendar.Attributes, isGeneratingResponsive, (IPosition) new PatternElementPosition(calendar), output))
            flag = false;
          // The readonly flag is read from the calendar view, while the data source is read from
          // each calendar. Attribute inference is considered only for editable views whose
          // calendar takes its data from attributes.
          if (!Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ReadonlyProperty.Instance.GetValue((IPropertyBag) element.Attributes) && GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.DataSourceFromProperty.Instance.GetValue((IPropertyBag) calendar.Attributes) == Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DataSourceFromValues.Attributes)
          {
            Artech.Genexus.Common.Objects.Attribute dateFromAttribute = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateFromProperty.Instance.GetValue((IPropertyBag) calendar.Attributes)?.GetKBObject(instance.Model) as Artech.Genexus.Common.Objects.Attribute;
            Artech.Genexus.Common.Objects.Attribute dateToAttribute = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateToProperty.Instance.GetValue((IPropertyBag) calendar.Attributes)?.GetKBObject(instance.Model) as Artech.Genexus.Common.Objects.Attribute;
            if (dateFromAttribute != null && dateToAttribute != null)
            {
              // If one calendar has contextual defaults for both dates, the flag covers the whole
              // view. After the loop, this suppresses every inference message for that view.
              if (ContextualDefault.HasContextualDefault(dateFromAttribute, trn) && ContextualDefault.HasContextualDefault(dateToAttribute, trn))
              {
                needsContextualDefaultsFromBaseTrn = true;
              }
              else
              {
                // An attribute is collected only if it lacks a contextual default and appears
                // among the root-level attributes of the transaction structure. For example, if
                // DateFrom has a default and DateTo does not but is a root attribute, only DateTo
                // is collected.
                if (!ContextualDefault.HasContextualDefault(dateFromAttribute, trn) && trn.Structure.Root.Attributes.Any<TransactionAttribute>((Func<TransactionAttribute, bool>) (tAtt => (KBObject) tAtt.Attribute == (KBObject) dateFromAttribute)))
                  inferableAttributes.Add(dateFromAttribute);
                if (!ContextualDefault.HasContextualDefault(dateToAttribute, trn) && trn.Structure.Root.Attributes.Any<TransactionAttribute>((Func<TransactionAttribute, bool>) (tAtt => (KBObject) tAtt.Attribute == (KBObject) dateToAttribute)))
                  inferableAttributes.Add(dateToAttribute);
              }
            }
          }
        }
        // The messages here use MessageLevel.Message. They are informational and do not set the
        // result to false.
        if (!needsContextualDefaultsFromBaseTrn)
        {
          foreach (Artech.Genexus.Common.Objects.Attribute attribute in inferableAttributes)
            output.Add((BaseMessage) new OutputError(string.Format(Messages.CalendarAttributeCouldBeInferredFromContext, (object) attribute.Name), MessageLevel.Message, (IPosition) new PatternElementPosition(element), (IPosition) new UrlPosition("http://wiki.docs.example/help/servlet/hwikibypageid?22564", Messages.MoreInformation)));
        }
      }
      return flag;
    }

    /// <summary>
    /// Checks every filterAttribute: first that its type is valid given its name and basedOn type,
    /// then any "set as contextual default for" reference. A type error is recorded and the loop
    /// continues. A failed contextual-default check returns false at once and skips the remaining
    /// filters.
    /// </summary>
    private bool ValidateFilterTypes(PatternInstance instance, OutputMessages output)
    {
      bool flag = true;
      IEnumerable<PatternInstanceElement> patternInstanceElements = ((PatternInstancePart) instance.PatternPart).SelectElements("//filterAttribute");
      foreach (PatternInstanceElement element in patternInstanceElements)
      {
        if (!Jalnora.SELDAZO.Common.FilterHelper.ValidateFilterType(element.Attributes.GetPropertyValue<string>("name"), element.Attributes.GetPropertyValue<ITypedObject>("basedOn")?.Type, instance.Model, (IPosition) new PatternElementPosition(element), output))
          flag = false;
        KBObjectReference valueOrDefault = GarmeLin.SELDAZO.Common.PropertyDefinitions.SetAsContextualDefaultForProperty.Instance.GetValue((IPropertyBag) element.Attributes);
        if (valueOrDefault != (KBObjectReference) null)
        {
          // The owning transaction is taken from the nearest SubWorkWith ancestor's
          // relatedTransactionReference. Only when there is no such ancestor is the Transaction
          // ancestor's transactionReference used. If neither resolves, related is null when passed
          // to the validator.
          string key = "relatedTransactionReference";
          PatternInstanceElement ancestor = Jalnora.SELDAZO.Common.PatternHelpers.GetAncestor(element, "SubWorkWith");
          if (ancestor == null)
          {
            key = "transactionReference";
            ancestor = Jalnora.SELDAZO.Common.PatternHelpers.GetAncestor(element, "Transaction");
          }
          Artech.Genexus.Common.Objects.Transaction related = ancestor?.Attributes.GetPropertyValue<KBObjectReference>(key)?.GetKBObject(instance.Model) as Artech.Genexus.Common.Objects.Transaction;
          if (!Jalnora.SELDAZO.Common.PropertyDefinitions.SetAsContextualDefaultForPropertyBase.Validate(valueOrDefault.GetKBObject(instance.Model) as Artech.Genexus.Common.Objects.Attribute, related, (IPosition) new PatternElementPropertyPosition(element, GarmeLin.SELDAZO.Common.PropertyDefinitions.SetAsContextualDefaultForProperty.Name), output))
            return false;
        }
      }
      return flag;
    }

    private void WarnIfElementRelativePositionSameCell(
      PatternInstance instance,
      OutputMessages output)
    {
      // Builds the union XPath "//filterAttribute | //attribute | //variable" and runs it from the
      // root element.
      IEnumerable<string> source = ((IEnumerable<string>) new string[3]
      {
        "filterAttribute",
        "attribute",
        "variable"
      }).Select<string, string>((Func<string, string>) (s => "//" + s));
      string path = string.Join(" | ", source);
      IEnumerable<PatternInstanceElement> patternInstanceElements = ((PatternInstancePart) instance.PatternPart).RootElement.SelectElements(path);
      foreach (PatternInstanceElement element in patternInstanceElements)
      {
        // The warning is raised only when the element asks to be in another cell and is not the
        // first child of its parent. It is a Message-level notice, not an error.
        if (element.Attributes.GetPropertyValue<ElementRelativePositionEnum>(GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.Name) == ElementRelativePositionEnum.AnotherCell && (object) element.Parent.Children[0] != (object) element)
          output.Add((BaseMessage) new OutputError(Messages.ElementRelativePositionUIHTmlWarning, MessageLevel.Message, (IPosition) new PatternElementPosition(element), (IPosition) new UrlPosition(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(22347), Messages.MoreInformation)));
      }
    }

    /// <summary>
    /// For each workWith and subWorkWith, checks the CSV import setting held on its first modes
    /// descendant. The check uses the layout object resolved from ResponsiveLayoutObjectReference,
    /// whose entity key is null when no reference is set. Every element is checked and the failures
    /// add up.
    /// </summary>
    private bool ValidateCSVImports(
      PatternInstance instance,
      bool isGeneratingResponsive,
      OutputMessages output)
    {
      bool flag = true;
      IEnumerable<PatternInstanceElement> patternInstanceElements = ((PatternInstancePart) instance.PatternPart).SelectElements("//workWith | //subWorkWith");
      foreach (PatternInstanceElement element in patternInstanceElements)
      {
        PatternInstanceElement instanceElement = element.SelectSingleElement(".//modes");
        if (!ImportFromCsvProperty.Instance.IsValid(LayoutObjectCache.GetLayoutObject(element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference")?.EntityKey, instance.Model), (PropertiesObject) instanceElement.Attributes, isGeneratingResponsive, output, (IPosition) new PatternElementPosition(element)))
          flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Selects every controlInfo whose control type is the split datepicker. Outside responsive
    /// mode each one gets a critical error. The control's own property validation still runs, so
    /// both kinds of error can appear for the same element.
    /// </summary>
    private bool ValidateSplitDatepicker(
      PatternInstance instance,
      bool isGeneratingResponsive,
      OutputMessages output)
    {
      bool flag = true;
      IEnumerable<PatternInstanceElement> controlInfos = ((PatternInstancePart) instance.PatternPart).SelectElements("//controlInfo");
      Func<PatternInstanceElement, bool> predicate = (Func<PatternInstanceElement, bool>) (ci => GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty.Instance.GetValue((IPropertyBag) ci.Attributes) == LanviRaControlType_Enum.SplitDatepickerLanviRa);
      foreach (PatternInstanceElement element in controlInfos.Where<PatternInstanceElement>(predicate))
      {
        if (!isGeneratingResponsive)
        {
          flag = false;
          output.Add((BaseMessage) new OutputError(Messages.SplitDatepickerCanInlyBeUsedInRWD, MessageLevel.Critical, (IPosition) new PatternElementPosition(element)));
        }
        if (!SplitDatepickerValidationHelper.ValidateSplitDatepickerControlInfo((IPropertyBag) element.Attributes, output, (IPosition) new PatternElementPosition(element)))
          flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Uses the same pattern for the image region selector: a critical error outside responsive
    /// mode, plus validation of the control's regions-definition data provider against the model.
    /// </summary>
    private bool ValidateImageRegionSelectorLanviRa(
      PatternInstance instance,
      bool isGeneratingResponsive,
      OutputMessages output)
    {
      bool flag = true;
      IEnumerable<PatternInstanceElement> controlInfos = ((PatternInstancePart) instance.PatternPart).SelectElements("//controlInfo");
      Func<PatternInstanceElement, bool> predicate = (Func<PatternInstanceElement, bool>) (ci => GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty.Instance.GetValue((IPropertyBag) ci.Attributes) == LanviRaControlType_Enum.ImageRegionSelectorLanviRa);
      foreach (PatternInstanceElement element in controlInfos.Where<PatternInstanceElement>(predicate))
      {
        if (!isGeneratingResponsive)
        {
          flag = false;
          output.Add((BaseMessage) new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Critical, (IPosition) new PatternElementPosition(element)));
        }
        if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(instance.Model, GarmeLin.SELDAZO.Common.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue((IPropertyBag) element.Attributes), output, (IPosition) new PatternElementPosition(element)))
          flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Grid settings are checked only in responsive mode; otherwise this returns true without
    /// inspecting anything. WorkWith and SubWorkWith grids are merged with Union, which also drops
    /// duplicates by equality. The first failing grid stops the check.
    /// </summary>
    private bool ValidateGenerateGridSettings(
      PatternInstance instance,
      GarroTixInstance esInstance,
      bool isGeneratingResponsive,
      OutputMessages output)
    {
      if (isGeneratingResponsive)
      {
        IEnumerable<IGridElement> source = ((IEnumerable) esInstance.AllWorkWiths()).Cast<IGridElement>().Union<IGridElement>(((IEnumerable) esInstance.AllSubWorkWiths()).Cast<IGridElement>());
        foreach (IGridElement gridElement in source)
        {
          // A grid that generates settings must pass ValidateGridSettings. A grid that does not
          // generate them must not have its effective freeze-column-titles set to Runtime, because
          // that value is rejected without grid settings.
          if (gridElement.GenerateGridSettings)
          {
            if (!gridElement.GetGridGenerationHelper().ValidateGridSettings())
            {
              // The error position is found by casting the grid element to IK2BESComponent and
              // selecting its InternalPatternInstancePartPath from the root element.
              output.Add((BaseMessage) new OutputError(Messages.GridSettingsCannotBeEmpty, MessageLevel.Critical, (IPosition) new PatternElementPosition(instance.PatternPart.RootElement.SelectSingleElement(((IK2BESComponent) gridElement).InternalPatternInstancePartPath)), (IPosition) new UrlPosition(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(22010), Messages.MoreInformation)));
              return false;
            }
          }
          else if (gridElement.GetGridGenerationHelper().GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
          {
            output.Add((BaseMessage) new OutputError(Messages.FreezeColumnTitlesRuntimeNeedsGridSettings, MessageLevel.Critical, (IPosition) new PatternElementPosition(instance.PatternPart.RootElement.SelectSingleElement(((IK2BESComponent) gridElement).InternalPatternInstancePartPath))));
            return false;
          }
        }
      }
      return true;
    }
  }
}
