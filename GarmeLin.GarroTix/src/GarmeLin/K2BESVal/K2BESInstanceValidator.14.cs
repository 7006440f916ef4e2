/*
 * Gives the validator a set of static pass-through helpers whose parameters, and most results, are
 * typed as object, so calling code can pass platform and pattern values around without naming
 * their types. Most methods cast each argument to the concrete type they need and then make one
 * member access or one call. The rest read a static value, such as a resource message or a
 * property definition's shared instance. None of them keeps fields of its own, but several are
 * meant to be chained: a getter's result is fed into the next helper, as with GetGrid,
 * GetWorkWithGrid and GetWorkWithGridSaveState. An argument of the wrong type fails at its cast
 * with InvalidCastException, before the forwarded call runs.
 */
using GarmeLin.GarroTix;

namespace GarmeLin.K2BESVal
{
	internal partial class K2BESInstanceValidator : Jalnora.Packages.Patterns.Custom.PatternInstanceValidator
	{
		/// <summary>
		/// Casts the validator to the base PatternInstanceValidator type, and the other two
		/// arguments to the types that Validate expects. It returns Validate's bool unchanged, so
		/// the caller gets the base validation result.
		/// </summary>
		internal static bool CallBaseValidate(object validator, object instance, object outputMessages)
		{
			return ((Jalnora.Packages.Patterns.Custom.PatternInstanceValidator)validator).Validate((Jalnora.Packages.Patterns.Objects.PatternInstance)instance, (Jalnora.Common.Diagnostics.OutputMessages)outputMessages);
		}

		internal static bool IsRunningInGeneXus()
		{
			// Reads a static context flag and does no work of its own, so the value reflects
			// whatever the context holds at the moment of the call.
			return LanviRa.Utils.Context.IsRunningInGeneXus;
		}

		internal static object GetStoreHandler()
		{
			// Returns the handler typed as object. IsAuthorizedWeb and SetSecurityHandlerWeb cast
			// it back, so pass this result to them rather than another value.
			return Jalnora.SELDAZO.Common.StoreHandler.GetInstance();
		}

		internal static bool IsAuthorizedWeb(object storeHandler)
		{
			return ((Jalnora.SELDAZO.Common.StoreHandler)storeHandler).IsAuthorizedWeb();
		}

		/// <summary>
		/// Runs the named static initialiser. Whatever it sets up lives outside this class, so
		/// callers that depend on it must call this first.
		/// </summary>
		internal static void InitializeHelperPol()
		{
			HelperPol.InicializeHelperPol();
		}

		/// <summary>
		/// Writes the byte straight into the handler's SecurityHandlerWeb property. The change
		/// lives on the handler object, not in this class, so it persists for later users of that
		/// same handler.
		/// </summary>
		internal static void SetSecurityHandlerWeb(object storeHandler, byte value)
		{
			((Jalnora.SELDAZO.Common.StoreHandler)storeHandler).SecurityHandlerWeb = value;
		}

		/// <summary>
		/// Loads the instance through GarroTixInstance.FastLoad. The result is returned as
		/// object, so callers cast it back themselves.
		/// </summary>
		internal static object FastLoadInstance(object instance)
		{
			// The argument must be a PatternInstance. Any other type throws at the cast before
			// FastLoad runs.
			return GarroTixInstance.FastLoad((Jalnora.Packages.Patterns.Objects.PatternInstance)instance);
		}

		internal static object GetExceptionMessage(object exception)
		{
			return ((System.Exception)exception).Message;
		}

		internal static object GetSettings(object model)
		{
			// The model must be a KBModel. The returned settings object is what
			// CallValidateContextHelpValues, CallValidateSDT, CallValidateBusinessComponents and
			// GetGrid cast back to GarroTixSettings.
			return GarroTixSettings.Get((Jalnora.Architecture.Common.Objects.KBModel)model);
		}

		internal static object GetPatternPart(object instance)
		{
			// Together with GetRootElement and GetElementAttributes, this forms a chain from an
			// instance to its part, then to the part's root element, then to that element's
			// attributes.
			return ((Jalnora.Packages.Patterns.Objects.PatternInstance)instance).PatternPart;
		}

		internal static object GetRootElement(object part)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternBasePart)part).RootElement;
		}

		internal static object GetElementAttributes(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Attributes;
		}

		internal static object GetPropertyValue(object properties, object name)
		{
			// Casts the name to string before indexing, so a non-string name throws
			// InvalidCastException. What the indexer returns for an unknown name depends on
			// PropertiesObject.
			return ((Jalnora.Common.Properties.PropertiesObject)properties)[(string)name];
		}

		internal static bool StringEquals(object left, object right)
		{
			// Uses string ==, which compares by value, ordinally. Two separate "Grid" strings give
			// true, null with null gives true, and null with "" gives false.
			return (string)left == (string)right;
		}

		internal static object GetGeneralSettings(object model)
		{
			return Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GetK2BGeneralSettings((Jalnora.Architecture.Common.Objects.KBModel)model);
		}

		internal static bool HasSmoothUX(object generalSettings)
		{
			// Expects the object returned by GetGeneralSettings. A different settings type throws
			// at the cast.
			return ((Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings)generalSettings).HasSmoothUX();
		}

		internal static bool CallValidateActions(object kiesi, object item, bool isGeneratingResponsive)
		{
			// Casts both objects and forwards isGeneratingResponsive unchanged, returning the
			// callee's verdict. CallValidateLinks, CallValidateContextHelpValues and
			// CallValidateBusinessComponents follow the same pattern with their own argument
			// types.
			return ValidateActions((GarroTixInstance)kiesi, (ActionElement)item, isGeneratingResponsive);
		}

		internal static bool CallValidateLinks(object kiesi, object item)
		{
			return ValidateLinks((GarroTixInstance)kiesi, (LinksElement)item);
		}

		internal static bool CallValidateContextHelpValues(object kiesi, object kess)
		{
			return ValidateContextHelpValues((GarroTixInstance)kiesi, (GarroTixSettings)kess);
		}

		internal static bool CallValidateSDT(object kiesi, object kess, bool result)
		{
			// The incoming bool is passed through untouched alongside the cast instance and
			// settings. The callee decides how to combine it, and its return value comes back as
			// is.
			return ValidateSDT((GarroTixInstance)kiesi, (GarroTixSettings)kess, result);
		}

		internal static bool CallValidateBusinessComponents(object kiesi, object kess)
		{
			return ValidateBusinessComponents((GarroTixInstance)kiesi, (GarroTixSettings)kess);
		}

		internal static void EndPerformance(object performance)
		{
			((LanviRa.Utils.Helpers.PerformanceHelper)performance).End();
		}

		internal static Jalnora.Genexus.Common.eDBType GetDBType(object typedObject)
		{
			// Returns the enum itself rather than boxing it, so the result can go straight into
			// ValidateFilterType's type parameter.
			return ((Jalnora.Genexus.Common.ITypedObject)typedObject).Type;
		}

		internal static bool ValidateFilterType(object attributeName, Jalnora.Genexus.Common.eDBType type, object model, object position, object outputMessages)
		{
			// Casts four of the five arguments and passes the eDBType through. The name must be a
			// string or null.
			return Jalnora.SELDAZO.Common.FilterHelper.ValidateFilterType((string)attributeName, type, (Jalnora.Architecture.Common.Objects.KBModel)model, (Jalnora.Common.Location.IPosition)position, (Jalnora.Common.Diagnostics.OutputMessages)outputMessages);
		}

		internal static bool MoveNext(object enumerator)
		{
			// Works on the non-generic IEnumerator. Once this returns false the enumerator is past
			// its last item and its Current should not be read.
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}

		/// <summary>
		/// Casting a null reference to IDisposable yields null, so the Dispose call then throws
		/// NullReferenceException. A non-disposable object throws InvalidCastException at the cast.
		/// </summary>
		internal static void DisposeObject(object disposable)
		{
			((System.IDisposable)disposable).Dispose();
		}

		internal static object GetElementRelativePositionProperty()
		{
			// Returns the property definition's shared Instance, so every call hands back the
			// object that static member holds.
			return GarmeLin.K2B.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance;
		}

		internal static object GetParent(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Parent;
		}

		internal static object GetChildren(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Children;
		}

		internal static object GetElementRelativePositionWarning()
		{
			return LanviRa.Resources.Messages.ElementRelativePositionUIHTmlWarning;
		}

		internal static object GetWikiLink(int pageId)
		{
			// The page id is passed through without any range check. Mapping ids to links is left
			// to GetLinkForPageId.
			return Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
		}

		internal static object GetMoreInformationMessage()
		{
			return LanviRa.Resources.Messages.MoreInformation;
		}

		internal static object SelectElement(object element, object path)
		{
			// The path must be a string. GetChildren and GetParent also cast to
			// PatternInstanceElement, so their results and this method's can be mixed freely.
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).SelectSingleElement((string)path);
		}

		internal static object GetImportFromCsvProperty()
		{
			return GarmeLin.GarroTix.ImportFromCsvProperty.Instance;
		}

		internal static object GetEntityKey(object reference)
		{
			// Behaves exactly like GetReferenceEntityKey further down: both read EntityKey from a
			// KBObjectReference.
			return ((Jalnora.Architecture.Common.Objects.KBObjectReference)reference).EntityKey;
		}

		internal static object GetLayoutObject(object key, object model)
		{
			// The key must be an EntityKey, which can come from GetEntityKey, and the model must
			// be a KBModel. The layout object is returned untyped for IsValidImportFromCsv,
			// SupportsEventSubscription and GetLayout.
			return Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject((Jalnora.Udm.Framework.EntityKey)key, (Jalnora.Architecture.Common.Objects.KBModel)model);
		}

		internal static bool IsValidImportFromCsv(object property, object layoutObject, object properties, bool showErrors, object outputMessages, object position)
		{
			// Casts six arguments in one call. The showErrors flag is passed through, and the
			// result of IsValid is returned unchanged.
			return ((Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty)property).IsValid((Jalnora.SELDAZO.Common.LayoutObject)layoutObject, (Jalnora.Common.Properties.PropertiesObject)properties, showErrors, (Jalnora.Common.Diagnostics.OutputMessages)outputMessages, (Jalnora.Common.Location.IPosition)position);
		}

		internal static object GetImageRegionSelectorOnlyRWDMessage()
		{
			return LanviRa.Resources.Messages.ImageRegionSelectorCanInlyBeUsedInRWD;
		}

		internal static object GetImageRegionsDefinitionProperty()
		{
			return GarmeLin.K2B.Common.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance;
		}

		internal static bool IsValidImageRegionsDefinition(object model, object reference, object outputMessages, object position)
		{
			return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue((Jalnora.Architecture.Common.Objects.KBModel)model, (Jalnora.Architecture.Common.Objects.KBObjectReference)reference, (Jalnora.Common.Diagnostics.OutputMessages)outputMessages, (Jalnora.Common.Location.IPosition)position);
		}

		internal static bool GetGenerateGridSettings(object gridElement)
		{
			// The grid element is cast to the IGridElement interface, so any type implementing it
			// is accepted.
			return ((IGridElement)gridElement).GenerateGridSettings;
		}

		internal static object GetGridGenerationHelper(object gridElement)
		{
			return ((IGridElement)gridElement).GetGridGenerationHelper();
		}

		internal static bool ValidateGridSettings(object helper)
		{
			// Expects the helper returned by GetGridGenerationHelper, which must be a
			// CommonGridGenerationHelper. GetEffectiveFreezeColumnTitles needs the same type.
			return ((GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper)helper).ValidateGridSettings();
		}

		internal static object GetGridSettingsCannotBeEmptyMessage()
		{
			return LanviRa.Resources.Messages.GridSettingsCannotBeEmpty;
		}

		internal static object GetComponentPartPath(object component)
		{
			return ((IK2BESComponent)component).InternalPatternInstancePartPath;
		}

		internal static Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles(object helper)
		{
			return ((GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper)helper).GetEffectiveFreezeColumnTitles();
		}

		internal static object GetFreezeColumnTitlesMessage()
		{
			return LanviRa.Resources.Messages.FreezeColumnTitlesRuntimeNeedsGridSettings;
		}

		internal static object GetDynamicComboOnlyRWDMessage()
		{
			return LanviRa.Resources.Messages.DynamicComboLanviRaOnlySupportedInRWD;
		}

		internal static object GetElementType(object element)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).Type;
		}

		internal static object GetDynamicComboInsideGridsMessage()
		{
			return LanviRa.Resources.Messages.DynamicComboLanviRaNotSupportedInsideGrids;
		}

		internal static object GetEnableAddItemProperty()
		{
			return GarmeLin.K2B.Common.PropertyDefinitions.EnableAddItemProperty.Instance;
		}

		internal static object GetNewItemComponentProperty()
		{
			return GarmeLin.K2B.Common.PropertyDefinitions.NewItemComponentProperty.Instance;
		}

		internal static bool AreSameReference(object left, object right)
		{
			// Compares through KBObjectReference's == operator if that type declares one.
			// Otherwise it is reference equality, so two separate instances with equal contents
			// would give false.
			return (Jalnora.Architecture.Common.Objects.KBObjectReference)left == (Jalnora.Architecture.Common.Objects.KBObjectReference)right;
		}

		internal static object GetNewItemComponentCannotBeEmptyMessage()
		{
			return LanviRa.Resources.Messages.NewItemComponentCannotBeEmpty;
		}

		internal static object GetSuggestOnlyRWDMessage()
		{
			return LanviRa.Resources.Messages.SuggestLanviRaOnlySupportedInRWD;
		}

		internal static object GetSuggestInsideGridsMessage()
		{
			return LanviRa.Resources.Messages.SuggestLanviRaNotSupportedInsideGrids;
		}

		internal static object GetGrid(object kess)
		{
			return ((GarroTixSettings)kess).Grid;
		}

		internal static object GetWorkWithGrid(object grid)
		{
			// Expects the object from GetGrid, which must be a SettingsGridElement. Its
			// WorkWithGrid then feeds GetWorkWithGridSaveState, and its SubWorkWithGrid feeds
			// GetSubWorkWithGridSaveState.
			return ((SettingsGridElement)grid).WorkWithGrid;
		}

		internal static bool GetWorkWithGridSaveState(object workWithGrid)
		{
			return ((SettingsWWGridElement)workWithGrid).SaveGridState;
		}

		internal static object GetGridPersistenceMessage()
		{
			return LanviRa.Resources.Messages.GridPersistenceDoesNotIncludeFilters;
		}

		internal static object GetSubWorkWithGrid(object grid)
		{
			return ((SettingsGridElement)grid).SubWorkWithGrid;
		}

		internal static bool GetSubWorkWithGridSaveState(object subWorkWithGrid)
		{
			return ((SettingsSubWWGridElement)subWorkWithGrid).SaveGridState;
		}

		internal static object GetWorkWithAttributes(object workWith)
		{
			// The attributes returned here are cast to CommonAttributes by GetPagingMode and
			// GridHasAggregation. GetAttributes must therefore yield that type, or those helpers
			// throw.
			return ((WorkWithElement)workWith).GetAttributes();
		}

		internal static object GetPagingMode(object attributes)
		{
			return ((GarmeLin.K2B.Common.CommonElements.CommonAttributes)attributes).GetPagingMode();
		}

		internal static bool GridHasAggregation(object attributes)
		{
			return ((GarmeLin.K2B.Common.CommonElements.CommonAttributes)attributes).GridHasAggregation();
		}

		internal static object GetAggregationsWithInfiniteScrollingMessage()
		{
			return LanviRa.Resources.Messages.AggregationsWithInfiniteScrollingnotSupported;
		}

		internal static object GetWorkWithPartPath(object workWith)
		{
			return ((WorkWithElement)workWith).InternalPatternInstancePartPath;
		}

		internal static object GetSubWorkWithAttributes(object subWorkWith)
		{
			return ((SubWorkWithElement)subWorkWith).GetAttributes();
		}

		internal static object GetSubWorkWithPartPath(object subWorkWith)
		{
			return ((SubWorkWithElement)subWorkWith).InternalPatternInstancePartPath;
		}

		internal static object GetStepperOnlyRWDMessage()
		{
			return LanviRa.Resources.Messages.StepperOnlyAvailableInRWD;
		}

		internal static object GetStepperReadonlyMessage()
		{
			return LanviRa.Resources.Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables;
		}

		internal static object GetUserControl(object model, object name)
		{
			// The name is cast to QualifiedName without further checks. The control that is found
			// is returned as object, ready for comparison through AreSameObject.
			return Jalnora.Genexus.Common.Objects.UserControl.Get((Jalnora.Architecture.Common.Objects.KBModel)model, (Jalnora.Architecture.Common.Objects.QualifiedName)name);
		}

		internal static bool AreSameObject(object left, object right)
		{
			// As with AreSameReference, this uses KBObject's == operator if one exists, and
			// reference identity otherwise. AreDifferentObjects is the negation under the same
			// rule.
			return (Jalnora.Architecture.Common.Objects.KBObject)left == (Jalnora.Architecture.Common.Objects.KBObject)right;
		}

		internal static object GetStepperUserControlNotFoundMessage()
		{
			return LanviRa.Resources.Messages.StepperUserControlNotFoundInKB;
		}

		internal static object GetStepProperty()
		{
			return GarmeLin.K2B.Common.PropertyDefinitions.NumericControlTypeStepProperty.Instance;
		}

		internal static bool IsNullOrEmpty(object value)
		{
			// Returns true for null and for "", but false for whitespace such as " ". A non-string
			// argument throws at the cast.
			return string.IsNullOrEmpty((string)value);
		}

		internal static object GetStepCannotBeEmptyMessage()
		{
			return LanviRa.Resources.Messages.StepPropertyCannotBeEmpty;
		}

		internal static object FormatWithArguments(object format, object arguments)
		{
			// The arguments must be an actual object[], which supplies the values for {0}, {1} and
			// so on. For example, "{0} of {1}" with { "a", "b" } gives "a of b", and a placeholder
			// beyond the array length throws FormatException.
			return string.Format((string)format, (object[])arguments);
		}

		internal static object GetMinProperty()
		{
			return GarmeLin.K2B.Common.PropertyDefinitions.NumericControlTypeMinProperty.Instance;
		}

		internal static object GetMinValueCannotBeEmptyMessage()
		{
			return LanviRa.Resources.Messages.MinValuePropertyCannotBeEmpty;
		}

		internal static object GetMaxProperty()
		{
			return GarmeLin.K2B.Common.PropertyDefinitions.NumericControlTypeMaxProperty.Instance;
		}

		internal static object GetMaxValueCannotBeEmptyMessage()
		{
			return LanviRa.Resources.Messages.MaxValuePropertyCannotBeEmpty;
		}

		internal static bool StringNotEquals(object left, object right)
		{
			// Value comparison, like StringEquals, with the opposite result. "x" and "x" give
			// false, and null with "" gives true.
			return (string)left != (string)right;
		}

		internal static object GetColumnFiltersInsideGroupsMessage()
		{
			return LanviRa.Resources.Messages.ColumnFiltersCannotBeInsideGroupsLineSeparatorsOrTabs;
		}

		internal static object FormatWithArgument(object format, object argument)
		{
			// The argument's static type is object, so this binds to the single-value overload.
			// Even an object[] is formatted as one value for {0}, and a {1} placeholder throws
			// FormatException.
			return string.Format((string)format, argument);
		}

		internal static object GetColumnFiltersMustSpecifyColumnMessage()
		{
			return LanviRa.Resources.Messages.ColumnFiltersMustSpecifyColumn;
		}

		internal static object GetColumnFiltersColumnNotFoundMessage()
		{
			return LanviRa.Resources.Messages.ColumnFiltersAssociatedColumnNotFound;
		}

		internal static object SelectPartElement(object part, object path)
		{
			return ((Jalnora.Packages.Patterns.Objects.PatternBasePart)part).SelectSingleElement((string)path);
		}

		internal static bool IsCollaborationModuleInstalled(object model)
		{
			// The model must be a KBModel. Whether the module counts as installed is decided
			// entirely by the helper being called.
			return Jalnora.SELDAZO.Common.CollaborationModuleHelper.IsModuleInstalled((Jalnora.Architecture.Common.Objects.KBModel)model);
		}

		internal static object GetCollaborationModuleNotInstalledMessage()
		{
			return LanviRa.Resources.Messages.CollaborationModuleIsNotInstalled;
		}

		internal static object GetReferenceEntityKey(object reference)
		{
			return ((Jalnora.Architecture.Common.Objects.KBObjectReference)reference).EntityKey;
		}

		internal static bool SupportsEventSubscription(object layoutObject)
		{
			return ((Jalnora.SELDAZO.Common.LayoutObject)layoutObject).SupportsEventSubscription;
		}

		internal static object GetEventSubscriptionNotSupportedMessage()
		{
			return LanviRa.Resources.Messages.LayoutDoesNotSupportEventSubscription;
		}

		internal static object GetLayout(object layoutObject)
		{
			// Returns Layout from the object given by GetLayoutObject. GetEntityName then needs
			// that value, or another Entity, cast to Entity.
			return ((Jalnora.SELDAZO.Common.LayoutObject)layoutObject).Layout;
		}

		internal static object GetEntityName(object entity)
		{
			return ((Jalnora.Udm.Framework.Entity)entity).Name;
		}

		internal static bool SupportsEntityComments(object layoutObject)
		{
			return ((Jalnora.SELDAZO.Common.LayoutObject)layoutObject).SupportsEntityComments;
		}

		internal static object GetUserCommentsNotSupportedMessage()
		{
			return LanviRa.Resources.Messages.LayoutDoesNotSupportUserComments;
		}

		internal static bool AreDifferentObjects(object left, object right)
		{
			return (Jalnora.Architecture.Common.Objects.KBObject)left != (Jalnora.Architecture.Common.Objects.KBObject)right;
		}

		internal static object GetSummaryPanelWrongParmMessage()
		{
			return LanviRa.Resources.Messages.SummaryPanelWrongParm;
		}

		internal static object GetQualifiedName(object kbObject)
		{
			return ((Jalnora.Architecture.Common.Objects.KBObject)kbObject).QualifiedName;
		}

		internal static object CreateSummaryPanelParmRule(object summaryPanel)
		{
			// The summary panel is passed on without a cast, so any type checking happens in the
			// called command.
			return GarmeLin.GarroTix.Editor.CommandCreateSummaryPanel.CreateSummaryPanelParmRule(summaryPanel);
		}

		internal static object FormatWithThreeArguments(object format, object first, object second, object third)
		{
			// Formats exactly three values. For example, "{0}:{1}:{2}" with 1, 2, 3 gives "1:2:3".
			return string.Format((string)format, first, second, third);
		}

		internal static int GetParametersCount(object signature)
		{
			// Returns the signature's ParametersCount as a plain int, so a caller can compare it
			// directly with another count.
			return ((Jalnora.Genexus.Common.Objects.Signature)signature).ParametersCount;
		}
	}
}
