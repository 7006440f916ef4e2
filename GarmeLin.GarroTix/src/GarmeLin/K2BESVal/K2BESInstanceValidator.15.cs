/*
 * Adapts members of KB objects, pattern settings, property definitions and resource messages into
 * small static calls for the instance validator. Most helpers take their inputs as object, cast
 * them to the one concrete type they need, and return a single member, a static Instance, a
 * message text or the result of one library call. They keep no state of their own, so they can be
 * called in any order. A cast that does not match the runtime type throws InvalidCastException,
 * and a null argument that reaches a member access throws NullReferenceException, so callers must
 * pass objects of the kind each helper expects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.CustomTypes.RuleDefinition;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;


namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        /// <summary>
        /// NoInlining keeps the JIT from merging this body into its callers, so every helper here
        /// stays a real call of its own. This one casts to Transaction and hands back its Structure
        /// as object, which GetStructureRoot can then take.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTransactionStructure(object a)
        {
            return ((Jalnora.Genexus.Common.Objects.Transaction)(a)).Structure;
        }

        /// <summary>
        /// Expects the structure part itself; passing the transaction instead of its Structure
        /// fails the StructurePart cast with InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStructureRoot(object a)
        {
            return ((Jalnora.Genexus.Common.Parts.StructurePart)(a)).Root;
        }

        /// <summary>
        /// ICollection&lt;T&gt; is invariant, so the argument must implement
        /// ICollection&lt;TransactionAttribute&gt; exactly; a collection typed with any other
        /// element type fails the cast even if its items are transaction attributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTransactionAttributeCount(object a)
        {
            return ((ICollection<TransactionAttribute>)(a)).Count;
        }

        /// <summary>
        /// The accessor comes back with its own ParameterAccess type rather than object, so callers
        /// can compare it without a further cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ParameterAccess GetParameterAccessor(object a)
        {
            return ((Parameter)(a)).Accessor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParameterName(object a)
        {
            return ((Parameter)(a)).Name;
        }

        /// <summary>
        /// The generic cast needs a LeafItem whose type argument is exactly this Attribute type; a
        /// leaf item over another type throws InvalidCastException before Name is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAttributeLeafName(object a)
        {
            return ((LeafItem<Jalnora.Genexus.Common.Objects.Attribute>)(a)).Name;
        }

        /// <summary>
        /// Returns the flag as a typed bool, so the caller gets no boxed value to unwrap.
        /// GetParameterName, this method and GetParameterObject all read from the same Parameter
        /// cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ParameterIsAttribute(object a)
        {
            return ((Parameter)(a)).IsAttribute;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParameterObject(object a)
        {
            return ((Parameter)(a)).Object;
        }

        /// <summary>
        /// The cast runs in two steps: the argument must first be a TransactionAttribute, and that
        /// value is then turned into an Attribute by whatever conversion the compiler picks for
        /// those two static types. A direct cast from object to Attribute would only succeed if the
        /// runtime object were already an Attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToAttribute(object a)
        {
            return (Jalnora.Genexus.Common.Objects.Attribute)(TransactionAttribute)(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPopOverReadonlyMessage()
        {
            // Message texts come from the shared LanviRa resources unless another resource class
            // is named. The text therefore follows the resource culture in effect when it is read.
            return LanviRa.Resources.Messages.PopOverReadonly;
        }

        /// <summary>
        /// Both arguments are typed object, so the string.Concat(object, object) overload is used:
        /// a null argument counts as an empty string and any other value contributes its ToString
        /// text. For example "Name" and null give "Name", and "Item" and 3 give "Item3".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object c)
        {
            return string.Concat(a, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSecondaryViewNotAvailableInTwoPaneMessage()
        {
            return LanviRa.Resources.Messages.SecondaryViewNotAvailableInTwoPane;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetContentViewCodesMustBeDifferentMessage()
        {
            return LanviRa.Resources.Messages.ContentViewCodesMustBeDifferent;
        }

        /// <summary>
        /// Property definition helpers such as this one read the static Instance member at call
        /// time and return it as object, so the caller can pass it on wherever a property
        /// definition is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemValuesProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.ItemValuesProperty.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemDescriptionsProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.ItemDescriptionsProperty.Instance;
        }

        /// <summary>
        /// Casts to BasedOnReference and returns its ObjKey; a null reference throws
        /// NullReferenceException rather than returning null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBasedOnObjKey(object a)
        {
            return ((Jalnora.SELDAZO.Common.Types.BasedOnReference)(a)).ObjKey;
        }

        /// <summary>
        /// Split on a char array breaks the string at any of the given characters and keeps empty
        /// entries, so "a,,b" with a comma gives "a", "" and "b". A null or empty separator array
        /// splits on white-space instead, and a null string throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitString(object a, object c)
        {
            return ((string)(a)).Split(((char[])(c)));
        }

        /// <summary>
        /// The argument must be a string or null; any other object throws InvalidCastException even
        /// if its ToString text would be a valid name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RuleNameIsValid(object a)
        {
            return GarmeLin.K2B.Common.Helper.RuleNameIsValid(((string)(a)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIgnoredRuleNameIsNotValidMessage()
        {
            return LanviRa.Resources.Messages.IgnoredRuleNameIsNotValid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIncludeInMenuOnlyForPublicObjectsMessage()
        {
            return LanviRa.Resources.Messages.IncludeInMenuOnlyForPublicObjects;
        }

        /// <summary>
        /// Returns the KBObject's Parent as object; the cast needs a KBObject or one of its
        /// subclasses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetObjectParent(object a)
        {
            return ((KBObject)(a)).Parent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSearchableOnlyForPublicObjectsMessage()
        {
            return LanviRa.Resources.Messages.SearchableOnlyForPublicObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntityManagerNavigationNotAvailableInPopupEditModeMessage()
        {
            return LanviRa.Resources.Messages.EntityManagerNavigationNotAvailableInPopupEditMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetObjectNameDuplicatedInInstanceMessage()
        {
            // This text comes from the entity services pattern's own resources, not from the
            // shared LanviRa set.
            return GarmeLin.GarroTix.Resources.Messages.ObjectNameDuplicatedInInstance;
        }

        /// <summary>
        /// Casts to the settings class and returns its Transaction member. IsUniversalSearchEnabled
        /// reads its flag from an object of type SettingsTransactionElement, and anything else it
        /// is given fails that cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSettingsTransaction(object a)
        {
            return ((GarmeLin.GarroTix.GarroTixSettings)(a)).Transaction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsUniversalSearchEnabled(object a)
        {
            return ((GarmeLin.GarroTix.SettingsTransactionElement)(a)).EnableUniversalSearch;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSearchableNotEnabledInSettingsMessage()
        {
            return LanviRa.Resources.Messages.SearchableNotEnabledInSettings;
        }

        /// <summary>
        /// The Guid is passed by value and handed unchanged with the KBObject to
        /// PatternInstance.Get, so the lookup uses exactly this object and identifier.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPatternInstance(object a, Guid c)
        {
            return PatternInstance.Get(((KBObject)(a)), c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntityServicesCannotBeAppliedWhenWWAppliedMessage()
        {
            return LanviRa.Resources.Messages.EntityServicesCannotBeAppliedWhenWWApplied;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAttributeCannotBeIncludedInAttributesBecauseAFilterExistsMessage()
        {
            return LanviRa.Resources.Messages.AttributeCannotBeIncludedInAttributesBecauseAFilterExists;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetQueryAdditionalConditionsProperty()
        {
            return Jalnora.SELDAZO.Common.QueryAdditionalConditionsProperty.Instance;
        }

        /// <summary>
        /// Returns the StrCode of a Code object, which ValidateAdditionalConditions can then take
        /// as its string argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStrCode(object a)
        {
            return ((Code)(a)).StrCode;
        }

        /// <summary>
        /// Casts the string, the message collection and the position and hands them to the business
        /// analysis validator, whose bool result is returned unchanged. The OutputMessages object
        /// is the caller's own instance, not a copy made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateAdditionalConditions(object a, object c, object d)
        {
            return Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.AdditionalConditions(((string)(a)), ((OutputMessages)(c)), ((IPosition)(d)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetQueryObjectProperty()
        {
            return Jalnora.SELDAZO.Common.QueryObjectProperty.Instance;
        }

        /// <summary>
        /// Same pattern as ValidateAdditionalConditions, but the first argument must be a
        /// KBObjectReference rather than a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateQueryObject(object a, object c, object d)
        {
            return Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.QueryObject(((KBObjectReference)(a)), ((OutputMessages)(c)), ((IPosition)(d)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAttributeCannotBeEmptyMessage()
        {
            return LanviRa.Resources.Messages.AttributeCannotBeEmpty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBasedOnCannotBeEmptyMessage()
        {
            return LanviRa.Resources.Messages.BasedOnCannotBeEmpty;
        }

        /// <summary>
        /// Reading a standard action's layout takes three calls: settings to StandardActions, that
        /// element to Update or Delete, and the action element to Layout. Each step casts to the
        /// type its own read needs, so skipping a step throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSettingsStandardActions(object a)
        {
            return ((GarmeLin.GarroTix.GarroTixSettings)(a)).StandardActions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUpdateAction(object a)
        {
            return ((GarmeLin.GarroTix.SettingsStandardActionsElement)(a)).Update;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetActionLayout(object a)
        {
            return ((GarmeLin.GarroTix.SettingsActionElement)(a)).Layout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDeleteAction(object a)
        {
            return ((GarmeLin.GarroTix.SettingsStandardActionsElement)(a)).Delete;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDynamicLayoutDoesNotContainInGridActionsRegionMessage()
        {
            return LanviRa.Resources.Messages.DynamicLayoutDoesNotContainInGridActionsRegion;
        }

        /// <summary>
        /// ControlTypeProperty, DatasourceFromProperty and DatasourceDataProviderProperty are each
        /// read from the static Instance member at call time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlTypeProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.ControlTypeProperty.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDatasourceFromProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DatasourceFromProperty.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDatasourceDataProviderProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DatasourceDataProviderProperty.Instance;
        }

        /// <summary>
        /// Resolves the reference in the given KBModel, so the same reference can resolve
        /// differently against another model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetKBObjectFromReference(object a, object c)
        {
            return ((KBObjectReference)(a)).GetKBObject(((KBModel)(c)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataProviderPropertyCannotBeEmptyMessage()
        {
            return LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty;
        }

        /// <summary>
        /// Has the same body as GetKBObjectFromReference: it resolves the reference in the KBModel
        /// it is given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReferencedKBObject(object a, object c)
        {
            return ((KBObjectReference)(a)).GetKBObject(((KBModel)(c)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataProviderOutputSDTNotFoundMessage()
        {
            return LanviRa.Resources.Messages.DataProviderOutputSDTNotFound;
        }

        /// <summary>
        /// An SDT's root is read in two calls: this one returns SDTStructure, and
        /// GetSDTStructureRoot casts that part and returns its Root. SDTLevelIsCollection then
        /// reads the IsCollection flag of an SDTLevel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSDTStructure(object a)
        {
            return ((SDT)(a)).SDTStructure;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSDTStructureRoot(object a)
        {
            return ((Jalnora.Genexus.Common.Parts.SDTStructurePart)(a)).Root;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SDTLevelIsCollection(object a)
        {
            // The flag comes back as a typed bool, so a false value reaches the caller directly
            // with no unboxing.
            return ((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)(a)).IsCollection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSDTReturnedByDataproviderMustBeCollectionMessage()
        {
            return LanviRa.Resources.Messages.TheSDTReturnedByDataproviderMustBeCollection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataProviderItemValuesProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DataProviderItemValuesProperty.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemValueCannotBeEmptyIfDataSourceIsDataProviderMessage()
        {
            return LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFieldNotFoundInDataProviderMessage()
        {
            return LanviRa.Resources.Messages.FieldNotFoundInDataProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataProviderItemDescriptionsProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DataProviderItemDescriptionsProperty.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemDescriptionCannotBeEmptyIfDataSourceIsDataProviderMessage()
        {
            return LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider;
        }

        /// <summary>
        /// Returns the item's type as the eDBType enum rather than object, so the caller can
        /// compare it against enum members without a cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Jalnora.Genexus.Common.eDBType GetSDTItemType(object a)
        {
            return ((Jalnora.Genexus.Common.Parts.SDT.SDTItem)(a)).Type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataProviderItemDescriptionMustBeStringMessage()
        {
            return LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataproviderItemImagesProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DataproviderItemImagesProperty.Instance;
        }

        /// <summary>
        /// Casts five arguments and forwards them in the same order to ValidateThatSDTFieldExists
        /// in this class: pattern instance, element, field name string, messages, position. Passing
        /// them in another order fails one of the casts with InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CallValidateThatSDTFieldExists(object a, object c, object d, object e, object f)
        {
            return ValidateThatSDTFieldExists(((PatternInstance)(a)), ((PatternInstanceElement)(c)), ((string)(d)), ((OutputMessages)(e)), ((IPosition)(f)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataproviderItemDetailsProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DataproviderItemDetailsProperty.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataproviderItemTrailingTextProperty()
        {
            return GarmeLin.K2B.Common.PropertyDefinitions.DataproviderItemTrailingTextProperty.Instance;
        }

        /// <summary>
        /// Casting both sides to KBObjectReference makes the compiler use any != operator that type
        /// declares; with only object types it would compare references. Two null arguments give
        /// false, and one null and one non-null give true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReferencesDiffer(object a, object c)
        {
            return (((KBObjectReference)(a)) != ((KBObjectReference)(c)));
        }

        /// <summary>
        /// Reads SupportsContentViews from a LayoutObject; the same object type is what
        /// ValidateLayoutSupported casts its first argument to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LayoutSupportsContentViews(object a)
        {
            return ((Jalnora.SELDAZO.Common.LayoutObject)(a)).SupportsContentViews;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLayoutDoesNotSupportContentViewsMessage()
        {
            return LanviRa.Resources.Messages.LayoutDoesNotSupportContentViews;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLayoutContentOnlySupportedInRWDMessage()
        {
            return LanviRa.Resources.Messages.LayoutContentOnlySupportedInRWD;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBusinessAnalysisViewOnlySupportedInRWDMessage()
        {
            return LanviRa.Resources.Messages.BusinessAnalysisViewOnlySupportedInRWD;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateLayoutSupported(object a, object c)
        {
            // Returns the business analysis validator's bool result as is, after casting the
            // layout and the caller's message collection.
            return Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.LayoutSupported(((LayoutObject)(a)), ((OutputMessages)(c)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetElementMustContainLayoutContentOrGridColumnsMessage()
        {
            return LanviRa.Resources.Messages.ElementMustContainLayoutContentOrGridColumns;
        }

        /// <summary>
        /// The property is looked up by its string name on a PropertiesObject, and the value comes
        /// back as object for the caller to cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPropertyValueOf(object a, object c)
        {
            return ((PropertiesObject)(a)).GetPropertyValue(((string)(c)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetContentInEditModesAttributesMustContainAttributesNodeMessage()
        {
            return LanviRa.Resources.Messages.ContentInEditModesAttributesMustContainAttributesNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetContentInDisplayModesAttributesMustContainAttributesNodeMessage()
        {
            return LanviRa.Resources.Messages.ContentInDisplayModesAttributesMustContainAttributesNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetContentInEditModesWCMustContainWCPropertyMessage()
        {
            return LanviRa.Resources.Messages.ContentInEditModesWCMustContainWCProperty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetContentInDisplayModesWCMustContainWCPropertyMessage()
        {
            return LanviRa.Resources.Messages.ContentInDisplayModesWCMustContainWCProperty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkListCannotContainGroupsMessage()
        {
            return LanviRa.Resources.Messages.LinkListCannotContainGroups;
        }

        /// <summary>
        /// Work-with and sub-work-with elements each expose Modes through their own getter;
        /// ModesDisplayDA and the two ModesHave and ModesDA checks then need that result cast to
        /// ModesElement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWorkWithModes(object a)
        {
            return ((GarmeLin.GarroTix.WorkWithElement)(a)).Modes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ModesDisplayDA(object a)
        {
            return ((GarmeLin.GarroTix.ModesElement)(a)).DisplayDA;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ModesHaveDisplayDARequirements(object a)
        {
            return ((GarmeLin.GarroTix.ModesElement)(a)).HasDisplayDARequirements();
        }

        /// <summary>
        /// Calls a method on the modes element rather than reading a property, so its result comes
        /// from ModesElement's own logic at call time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ModesDAHasNoEditControlInfo(object a)
        {
            return ((GarmeLin.GarroTix.ModesElement)(a)).DAHasNoEditControlInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWorkWithHasDisplayDAButDAIsComboMessage()
        {
            return LanviRa.Resources.Messages.WorkWithHasDisplayDAButDAIsCombo;
        }

        /// <summary>
        /// GetWorkWithName and GetSubWorkWithName cast to different element types, so a
        /// sub-work-with element passed here throws InvalidCastException unless it is also a
        /// WorkWithElement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWorkWithName(object a)
        {
            return ((GarmeLin.GarroTix.WorkWithElement)(a)).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWorkWithHasDisplayDAButDaIsNotInGridMessage()
        {
            return LanviRa.Resources.Messages.WorkWithHasDisplayDAButDaIsNotInGrid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubWorkWithModes(object a)
        {
            return ((GarmeLin.GarroTix.SubWorkWithElement)(a)).Modes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubWorkWithHasDisplayDAButDAIsComboMessage()
        {
            return LanviRa.Resources.Messages.SubWorkWithHasDisplayDAButDAIsCombo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubWorkWithName(object a)
        {
            return ((GarmeLin.GarroTix.SubWorkWithElement)(a)).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubWorkWithHasDisplayDAButDaIsNotInGridMessage()
        {
            return LanviRa.Resources.Messages.SubWorkWithHasDisplayDAButDaIsNotInGrid;
        }

        /// <summary>
        /// The name must be a string or null; the result comes from the shared K2B helper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VariableNameIsValid(object a)
        {
            return GarmeLin.K2B.Common.Helper.VariableNameIsValid(((string)(a)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIsNotAValidVariableNameMessage()
        {
            return LanviRa.Resources.Messages.IsNotAValidVariableName;
        }

        /// <summary>
        /// The bool argument is passed straight through without a cast, while the name, model,
        /// position and messages are cast. Note that the helper takes position before messages, the
        /// reverse of the validator wrappers above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateExtendedControlVariableName(object a, bool c, object d, object e, object f)
        {
            return LanviRaExtendedControlsHelper.ValidateVariableName(((string)(a)), c, ((KBModel)(d)), ((IPosition)(e)), ((OutputMessages)(f)));
        }

        /// <summary>
        /// StartsWith(string) compares with the current culture's rules, so results can vary by
        /// culture. A null prefix throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringStartsWith(object a, object c)
        {
            return ((string)(a)).StartsWith(((string)(c)));
        }

        /// <summary>
        /// Substring returns everything from the index on; an index equal to the length gives an
        /// empty string, and one past it throws ArgumentOutOfRangeException. For "abcd", index 2
        /// gives "cd", which strips a two-character prefix that StringStartsWith has confirmed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubstring(object a, int c)
        {
            return ((string)(a)).Substring(c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIsNotValidParameterNameMessage()
        {
            return LanviRa.Resources.Messages.IsNotValidParameterName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIsNotAValidComponentNameMessage()
        {
            return LanviRa.Resources.Messages.IsNotAValidComponentName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetComponentGroupsMustHaveChildrenMessage()
        {
            return LanviRa.Resources.Messages.ComponentGroupsMustHaveChildren;
        }

        /// <summary>
        /// As with GetTransactionAttributeCount, the argument must implement
        /// ICollection&lt;PatternInstanceElement&gt; exactly because the generic interface is
        /// invariant; the count of zero comes back for an empty collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetElementCount(object a)
        {
            return ((ICollection<PatternInstanceElement>)(a)).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntityManagerOnlyOneURLTabMessage()
        {
            return LanviRa.Resources.Messages.EntityManagerOnlyOneURLTab;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetComponentGroupCodesMustBeUniqueMessage()
        {
            return LanviRa.Resources.Messages.ComponentGroupCodesMustBeUnique;
        }

        /// <summary>
        /// Casts to the pattern's instance class and returns WebFormDefaults; a PatternInstance of
        /// another class throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWebFormDefaults(object a)
        {
            return ((GarmeLin.GarroTix.GarroTixInstance)(a)).WebFormDefaults;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNestedComponentsIgnoredBecauseTabsMessage()
        {
            return LanviRa.Resources.Messages.EntityManagerContainsNestedComponentsThatWillBeIgnoredBecauseComponentUIGenerationIsTabs;
        }

        /// <summary>
        /// GetEntityManagerObjectName and GetEntityManagerPartPath both cast to
        /// EntityManagerElement and read one member each, so they accept the same kind of element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntityManagerObjectName(object a)
        {
            return ((GarmeLin.GarroTix.EntityManagerElement)(a)).ObjectName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntityManagerPartPath(object a)
        {
            return ((GarmeLin.GarroTix.EntityManagerElement)(a)).InternalPatternInstancePartPath;
        }

        /// <summary>
        /// Like the other message getters, this one reads the resource text each time it is called
        /// rather than caching it, so the text follows the resource culture in effect at that
        /// moment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNestedComponentsIgnoredBecauseNotRWDMessage()
        {
            return LanviRa.Resources.Messages.EntityManagerContainsNestedComponentsThatWillBeIgnoredBecauseNotRWD;
        }

    }
}
