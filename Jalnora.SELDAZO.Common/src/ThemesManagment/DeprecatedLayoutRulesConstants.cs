/*
 * Holds two fixed XML documents of page layout rules as static string fields, and has no methods
 * that read, parse or change them. Each document wraps its sections in an xml root element. Each
 * section carries a LayoutObject attribute and lists LayoutRule elements. Each rule pairs a
 * ConditionOp, built from PatternCondition names with an optional Operator of not or and, with one
 * or more WebFormTransformation entries that give an HTML tag and a TagId. The first field holds
 * six sections for the work-with, sub work-with, general, entity manager and two two-pane
 * variants, and the second holds a single prompt section.
 */
namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    /// <summary>
    /// Being static, the class cannot be instantiated and only exposes its fields. Because both
    /// fields are static readonly with initializers, each is assigned once when the type is
    /// initialized and cannot be reassigned afterwards. Strings are immutable, so every reader sees
    /// the same text for the life of the process. Callers reach the rules only through these two
    /// field names, so renaming either field means changing every place that reads it.
    /// </summary>
    public static class DeprecatedLayoutRulesConstants
    {
        /// <summary>
        /// Holds six sections. WorkWithRulesLayout and WorkWithTwoPaneRulesLayout have twelve rules
        /// each. SubWorkWithRulesLayout and SubWorkWithTwoPaneRulesLayout have ten each, because
        /// they drop the FirstRowFixedData and BottomFixedData rules. GeneralRulesLayout keeps six
        /// rules, and EntityManagerRulesLayout has seven, adding BackToWorkWith. In every section,
        /// BottomFixedData sits under Operator not, while Section_ActionsTop and
        /// Section_PagingAndOrderBy hang on Operator and over nested ConditionOp elements. Inside
        /// this verbatim string each attribute quote is written doubled. Writing a single quote
        /// mark would end the C# string early and break compilation.
        /// </summary>
        public static readonly string SELDAZOModernLayoutRules = @"<xml>
<WorkWithRulesLayout LayoutObject=""WWLayoutModern"">
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FirstRowFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFirstRowFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""not"">
          <PatternCondition Condition=""BottomFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionBottomFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BottomActions"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionActionsBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""TopLeftActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopRightActions"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_ActionsTop"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""Filters"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersHeader"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""OrderByComboBox"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionOrderedByContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""UserPagingLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingLeftContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingPageCountContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingRightContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""OrderByComboBox"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""UserPagingLeft"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_PagingAndOrderBy"" />
        </Transformations>
      </LayoutRule>
    </WorkWithRulesLayout>
    <SubWorkWithRulesLayout LayoutObject=""SubWWLayoutModern"">
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BottomActions"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionActionsBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""TopLeftActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopRightActions"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_ActionsTop"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""Filters"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersHeader"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""OrderByComboBox"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionOrderedByContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""UserPagingLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingLeftContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingPageCountContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingRightContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""OrderByComboBox"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""UserPagingLeft"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_PagingAndOrderBy"" />
        </Transformations>
      </LayoutRule>
    </SubWorkWithRulesLayout>
    <GeneralRulesLayout LayoutObject=""GeneralLayoutModern"">
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BottomActions"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionActionsBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""TopLeftActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopRightActions"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_ActionsTop"" />
        </Transformations>
      </LayoutRule>
    </GeneralRulesLayout>
    <EntityManagerRulesLayout LayoutObject=""EntityManagerLayoutModern"">
      <LayoutRule>
        <ConditionOp Operator=""not"">
          <PatternCondition Condition=""BottomFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionBottomFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FirstRowFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFirstRowFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BackToWorkWith"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_BackToWorkWith"" />
        </Transformations>
      </LayoutRule>
    </EntityManagerRulesLayout>
    <WorkWithTwoPaneRulesLayout LayoutObject=""WWTwoPaneLayoutModern"">
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FirstRowFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFirstRowFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""not"">
          <PatternCondition Condition=""BottomFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionBottomFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BottomActions"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionActionsBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""TopLeftActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopRightActions"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_ActionsTop"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""Filters"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersHeader"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""OrderByComboBox"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionOrderedByContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""UserPagingLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingLeftContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingPageCountContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingRightContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""OrderByComboBox"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""UserPagingLeft"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_PagingAndOrderBy"" />
        </Transformations>
      </LayoutRule>
    </WorkWithTwoPaneRulesLayout>
    <SubWorkWithTwoPaneRulesLayout LayoutObject =""SubWWTwoPaneLayoutModern"">
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BottomActions"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionActionsBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""TopLeftActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopRightActions"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_ActionsTop"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""Filters"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersHeader"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""OrderByComboBox"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionOrderedByContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""UserPagingLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingLeftContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingPageCountContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingRightContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""OrderByComboBox"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""UserPagingLeft"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_PagingAndOrderBy"" />
        </Transformations>
      </LayoutRule>
    </SubWorkWithTwoPaneRulesLayout>
</xml>";


        /// <summary>
        /// Holds a single PromptLayout section with LayoutObject PromptLayoutModern and twelve
        /// rules. Unlike every section of the first string, its Filters rule sits under Operator
        /// not, the same wrapping used for BottomFixedData. The rest, including the td targets for
        /// the left and right form cells and the nested and conditions, match the work-with rules,
        /// though in a different order. A change to a shared TagId in the first string is not
        /// picked up here, because the two texts are independent literals and each must be edited
        /// separately. The same doubled-quote rule applies when editing.
        /// </summary>
        public static readonly string SELDAZOModernLayoutRulesPrompt = @"<xml>
    <PromptLayout LayoutObject=""PromptLayoutModern"">
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionLeft"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionRight"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""td"" TagId=""Cell_FormSectionRight"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FirstRowFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFirstRowFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""not"">
          <PatternCondition Condition=""BottomFixedData"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionBottomFixedDataContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionTop"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionTopContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""FormSectionBottom"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFormSectionBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""BottomActions"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionActionsBottomContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""not"">
          <PatternCondition Condition=""Filters"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionFiltersHeader"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""TopLeftActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopActions"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""TopRightActions"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_ActionsTop"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""OrderByComboBox"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionOrderedByContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp>
          <PatternCondition Condition=""UserPagingLeft"" />
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingLeftContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingPageCountContainer"" />
          <WebFormTransformation Tag=""div"" TagId=""SELDAZOSectionPagingRightContainer"" />
        </Transformations>
      </LayoutRule>
      <LayoutRule>
        <ConditionOp Operator=""and"">
          <ConditionOp>
            <PatternCondition Condition=""OrderByComboBox"" />
          </ConditionOp>
          <ConditionOp>
            <PatternCondition Condition=""UserPagingLeft"" />
          </ConditionOp>
        </ConditionOp>
        <Transformations>
          <WebFormTransformation Tag=""div"" TagId=""Section_PagingAndOrderBy"" />
        </Transformations>
      </LayoutRule>
    </PromptLayout>
  </xml>";
    }
}
