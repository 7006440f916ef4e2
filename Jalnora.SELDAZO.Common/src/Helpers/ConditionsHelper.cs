/*
 * Builds, rewrites and validates the condition clauses that pattern grids, filters and actions
 * use. Most conditions take the form "attribute operator &variable when guard". Default conditions
 * are filled in from templates with <attName>, <comp> and <varName> placeholders. The operator
 * depends on the attribute type, on adjacent sibling filters based on the same attribute, and on
 * the StringSearch settings of SELDAZOGeneralSettings. The XML conversion path moves each grid
 * condition onto the filter whose variable it references, and leaves the rest in the grid's
 * conditions attribute. Validation runs conditions through ExpressionValidation with a
 * ToolsCodeDocument whose VariablesProvider types unknown variables by their names, then hands the
 * messages to the caller positioned at the element property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using VariableDefinition = LanviRa.Utils.VariableDefinition;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using System.ComponentModel;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Entities;
using System.Text;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Location;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Architecture.Language;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.Helpers
{
  public static class ConditionsHelper
  {
    /// <summary>
    /// Names the lower-bound variable of a range filter by suffix: filter Date gives Date_From,
    /// which the range defaults below reference as &amp;Date_From.
    /// </summary>
    public static string GetFromVariable(string filterName)
    {
      return filterName + "_From";
    }

    /// <summary>
    /// Upper-bound counterpart of GetFromVariable: filter Date gives Date_To.
    /// </summary>
    public static string GetToVariable(string filterName)
    {
      return filterName + "_To";
    }

    /// <summary>
    /// Returns the condition list if qualidtyFilter contains valid elements
    /// If not valid, on exception or with the string empty it will returns an empty List
    /// A condition is by default :
    ///                [index].condition = AttributeName Operator Variable
    /// </summary>
    public static IEnumerable<string> GetConditionList(string conditions)
    {
      if (!String.IsNullOrWhiteSpace(conditions))
      {
        // Splits on ';', trims spaces, line breaks and stray semicolons from each piece, and drops
        // empty pieces. For example, "A = &A;\r\n B > 1;;" yields "A = &A" and "B > 1". The result
        // is a lazy query that is evaluated again on each enumeration.
        return conditions.Split(';')
          .Select(s => s.Trim(' ', '\r', '\n', ';'))
          .Where(s => !String.IsNullOrEmpty(s));
      }

      return Enumerable.Empty<string>();
    }

    public static string DefineConditionsForWebFormProperty(IEnumerable<string> conditions)
    {
      // Appends ';' to every condition with no other separator, so ["A", "B"] becomes "A;B;" and
      // an empty sequence becomes "". GetConditionList splits such a string back into its parts.
      return String.Join("", conditions.Select(c => c + ";"));
    }

    public static void AppendConditionsInForEach(this StringBuilder sb, IEnumerable<string> conditions)
    {
      // Emits one "Where <condition>" line per condition in input order; the conditions are
      // neither trimmed nor checked here.
      foreach (string condition in conditions)
        sb.AppendLine("Where " + condition);
    }

    /// <summary>
    /// Redistributes a grid's filter conditions in the XML. Each condition that references exactly
    /// one variable is attached to the filterAttribute node of that name. When that condition
    /// equals the filter's generated default, the filter's condition attribute is dropped instead.
    /// Everything left over is written to the grid's conditions attribute.
    /// </summary>
    public static void ConvertGridConditions(XmlNode gridNode, KBModel model)
    {
      XmlNode gridAttributes = gridNode.SelectSingleNode("attributes");
      XmlNode gridFilterInstance = gridNode.SelectSingleNode("filter");
      BaseCollection<string> allFiltersConditions = new BaseCollection<string>();
      BaseCollection<XmlNode> allFilters = new BaseCollection<XmlNode>();
      if (gridFilterInstance != null)
      {
        // Both searches use descendant paths (//), so nested filterAttribute and condition nodes
        // are collected too. Condition nodes without a value attribute are skipped.
        if (gridFilterInstance.SelectSingleNode("attributes") != null)
          foreach (XmlNode filter in gridFilterInstance.SelectNodes("attributes//filterAttribute"))
            allFilters.Add(filter);
        if (gridFilterInstance.SelectSingleNode("conditions") != null)
          foreach (XmlNode conditionNode in gridFilterInstance.SelectNodes("conditions//condition"))
          {
            if (conditionNode.Attributes["value"] != null)
            {
              allFiltersConditions.Add(conditionNode.Attributes["value"].Value);
            }
          }

        // Changes the filter nodes in place and returns only the conditions that no filter took.
        BaseCollection<string> nonconvertedConditions = ConvertGridConditions(allFilters, allFiltersConditions, model);
        if (nonconvertedConditions.Count > 0)
        {
          StringBuilder sbuilder = new StringBuilder();
          // Leftover conditions are each written with a trailing ';' and a line break, replacing
          // any earlier value of the conditions attribute. When nothing is left over, the
          // attribute is not touched.
          foreach (string condition in nonconvertedConditions)
          {
            sbuilder.AppendLine(String.Format("{0};", condition));
          }
          XmlAttribute att = gridAttributes.Attributes["conditions"];
          if (att == null)
          {
            att = gridNode.OwnerDocument.CreateAttribute("conditions");
            gridAttributes.Attributes.Append(att);
          }
          att.Value = sbuilder.ToString();
        }
      }
    }

    private static BaseCollection<string> ConvertGridConditions(BaseCollection<XmlNode> allFilters, BaseCollection<string> allFiltersConditions, KBModel model)
    {
      BaseCollection<string> nonconvertedConditions = new BaseCollection<string>();
      // Every filter first gets condition = " " as an unassigned marker. The matching loop only
      // fills filters that still hold the marker, so each filter receives at most one condition.
      // Filters that receive none keep the single space.
      foreach (XmlNode xmlNode in allFilters)
      {
        XmlAttribute xmlAttribute = xmlNode.Attributes["condition"];
        if (xmlAttribute == null)
        {
          xmlAttribute = xmlNode.OwnerDocument.CreateAttribute("condition");
          xmlNode.Attributes.Append(xmlAttribute);
        }
        xmlAttribute.Value = " ";
      }

      foreach (string condition in allFiltersConditions)
      {
        bool converted = false;
        // Only a condition that references one distinct variable can move, and that variable's
        // name must equal the filter's name attribute.
        string variableName = FindRelatedVariable(condition);
        if (!String.IsNullOrEmpty(variableName))
        {
          foreach (XmlNode filter in allFilters)
          {
            if (filter.Attributes["name"] != null && filter.Attributes["name"].Value == variableName
              && filter.Attributes["condition"] != null && filter.Attributes["condition"].Value == " ")
            {
              // The regenerated default has its trailing ';' and spaces removed, and the condition
              // its trailing spaces, before comparing. On a match the attribute is removed rather
              // than stored, so the filter keeps no explicit condition.
              if (GetDefaultCondition(filter, model).TrimEnd(new char[] { ';', ' ' }) == condition.TrimEnd(new char[] { ' ' }))
              {
                //Default, because default is handled by stringSearch.
                filter.Attributes.Remove(filter.Attributes["condition"]);
              }
              else
              {
                filter.Attributes["condition"].Value = condition + ";";
              }
              // The break stops at the first matching filter. A second condition on the same
              // variable finds no filter with the marker left and is returned as unconverted.
              converted = true;
              break;
            }
          }
        }
        if (!converted)
        {
          // Trailing line breaks are dropped here; the caller adds the ';' when writing the
          // leftovers out.
          nonconvertedConditions.Add(condition.TrimEnd(new char[] { '\r', '\n' }));
        }
      }
      return nonconvertedConditions;
    }

    private static string GetDefaultCondition(XmlNode filter, KBModel model)
    {
      // Gives an empty string when the filter has no basedOn or the reference does not resolve to
      // an Attribute.
      if (filter.Attributes["basedOn"] != null)
      {
        string basedOnValue = filter.Attributes["basedOn"].Value;
        Attribute att = ConvertReferenceToAttribute(model, basedOnValue);
        if (att != null)
          return GetDefaultConditionForVersionAdapter(filter.Attributes["name"].Value, att, filter, model);
        else
          return String.Empty;
      }
      return String.Empty;
    }

    private static string GetDefaultConditionForVersionAdapter(string filterName, Attribute att, XmlNode filterNode, KBModel model)
    {
      if (att != null)
      {
        // The template is filled by replacing <comp>, then <varName>, then <attName>; the variable
        // placeholder appears twice, once in the comparison and once in the IsEmpty guard.
        string cond = "like";
        string condString = "<attName> <comp> &<varName> when not &<varName>.IsEmpty();";
        // VARCHAR is not in this branch. It reaches the string-search test below, and keeps 'like'
        // if IsStringITypedObject rejects it.
        if (att.Type == eDBType.UNKNOWN || att.Type == eDBType.CHARACTER)
        {
          cond = "=";
        }
        else if (att.Type == eDBType.NUMERIC || att.Type == eDBType.DATE)
        {
          // Adjacent filter nodes on the same attribute (not DateRange) choose the operator. A
          // related previous sibling makes this filter the upper end with '<=', and a related next
          // sibling makes it the lower end with '>='; otherwise equality is used. The previous
          // sibling is checked first.
          if (RelatedFilters(filterNode.SelectSingleNode("preceding-sibling::*[1]"), att, model))
          {
            cond = "<=";
          }
          else if (RelatedFilters(filterNode.SelectSingleNode("following-sibling::*[1]"), att, model))
          {
            cond = ">=";
          }
          else
          {
            cond = "=";
          }
        }
        else if (Helpers.IsStringITypedObject(att))
        {
          // String-typed attributes take the whole comparison from the StringSearch setting, plus
          // the emptiness guard. Only the placeholders that setting contains get filled.
          condString = SELDAZOGeneralSettings.Get(model).GetPropertyValue<string>("StringSearch") + " when not &<varName>.IsEmpty();";
        }
        // Example: numeric attribute Total, filter Total_To with a previous sibling based on
        // Total, gives "Total <= &Total_To when not &Total_To.IsEmpty();".
        condString = condString.Replace("<comp>", cond);
        condString = condString.Replace("<varName>", filterName);
        condString = condString.Replace("<attName>", att.Name);
        return condString;
      }
      return string.Empty;
    }


    private static string FindRelatedVariable(string condition)
    {
      // Collects every &identifier in the condition; identifiers start with a letter and continue
      // with letters, digits or underscores.
      MatchCollection matchedVariables = Regex.Matches(condition, @"&([a-zA-Z][a-zA-Z_0-9]*)");
      if (matchedVariables.Count > 0)
      {
        string firstVariable = matchedVariables[0].Value;

        foreach (Match var in matchedVariables)
        {
          // The comparison is exact and case-sensitive on the matched text including '&', so &Var
          // and &var count as two variables and the result is empty.
          if (firstVariable != var.Value)
          {
            return string.Empty;
          }
        }
        // Strips the leading '&'. For example, "Total >= &Min when not &Min.IsEmpty()" gives
        // "Min", while a condition that also uses &Max gives an empty string.
        return firstVariable.Substring(1);
      }
      return String.Empty;
    }

    public static object GetDefaultConditionForDateRangeFilterType(PatternInstanceElement element, string filterName, KBObject basedOn)
    {
      // A basedOn that is not an Attribute, including null, yields null.
      if (basedOn is Attribute)
      {
        string fromVariableName = GetFromVariable(filterName);
        string toVariableName = GetToVariable(filterName);
        Attribute att = basedOn as Attribute;
        // The granularity string is compared with the enum member name. Example for attribute
        // OrderDate and filter Period: "OrderDate <= &Period_To when not
        // &Period_To.IsEmpty();OrderDate >= &Period_From when not &Period_From.IsEmpty();". Each
        // bound is skipped independently when its own variable is empty.
        if ((att.Type == eDBType.DATE) || (GetEffectiveDateTimeFilterGranularity(element) == DateTimeFilterGranularity_Enum.DateTime.ToString()))
        {
          //less than or equal (<=) to whole To date, but including the current date
          return string.Format("{0} <= &{2} when not &{2}.IsEmpty();" +
                               "{0} >= &{1} when not &{1}.IsEmpty();", att.Name, fromVariableName, toVariableName);
        }
        else
        {
          //less than (<) whole To date + 1, because To date can be a datetime (should exclud +1 to the date part)
          return string.Format("{0} < &{2} + 1 when not &{2}.IsEmpty();" +
                               "{0} >= &{1} when not &{1}.IsEmpty();", att.Name, fromVariableName, toVariableName);
        }

      }
      return null;
    }

    public static object GetDefaultConditionForNumericRangeFilterType(PatternInstanceElement element, string filterName, KBObject basedOn)
    {

      if (basedOn is Attribute)
      {
        // Same shape as the inclusive date form, with no "+ 1" branch. Attribute Price with filter
        // P gives "Price <= &P_To when not &P_To.IsEmpty();Price >= &P_From when not
        // &P_From.IsEmpty();".
        string fromVariableName = GetFromVariable(filterName);
        string toVariableName = GetToVariable(filterName);
        Attribute att = basedOn as Attribute;
        //Numeric has no granularity, so similar to numeric.
        return string.Format("{0} <= &{2} when not &{2}.IsEmpty();" +
                                     "{0} >= &{1} when not &{1}.IsEmpty();", att.Name, fromVariableName, toVariableName);
      }
      return null;
    }

    public static object GetDefaultConditionForCollectionFilter(PatternInstanceElement element, string filterName, KBObject basedOn)
    {
      if (basedOn is Attribute)
      {
        string varName = filterName;
        Attribute att = basedOn as Attribute;
        // The filter variable itself is the collection, and the condition applies only when it
        // holds at least one item. For example, "Status in &StatusFlt when &StatusFlt.Count > 0;".
        return string.Format("{0} in &{1} when &{1}.Count > 0;", att.Name, varName);
      }
      return null;
    }

    public static object GetDefaultConditionForMultipleFilterType(PatternInstanceElement element, string filterName, KBObject basedOn)
    {
      if (basedOn is Attribute)
      {
        // Unlike the collection filter, the values live in a separate variable, so filter Status
        // uses &Status_Collection.
        string varName = filterName + "_Collection";

        Attribute att = basedOn as Attribute;
        return string.Format("{0} in &{1} when &{1}.Count > 0;", att.Name, varName);
      }
      return null;
    }

    public static object GetDefaultMultipleComboSearchListCondition(PatternInstanceElement element, string baseFilterName, KBObject basedOn)
    {
      // Builds the variable name "MultipleComboList_<base>_Filter". The description attribute is
      // preferred and the item-values attribute is the fallback. If both are null,
      // DefaultSearchListCondition returns null.
      string filterName = "MultipleComboList_" + baseFilterName + "_Filter";
      Attribute att = GetItemDescription(element, basedOn);
      if (att == null)
        att = GetItemValues(element, basedOn);

      return DefaultSearchListCondition(att, filterName, SELDAZOGeneralSettings.Get(element.Instance.Model).GetPropertyValue<string>("StringSearch"));
    }

    public static string DefaultSearchListCondition(Attribute att, string filterName, string stringSearchConditionFormat)
    {
      string condString = null;

      if (att != null)
      {
        string cond = "like";
        // Numeric and date attributes always compare with '<=' here, with no sibling analysis.
        // Character types, VARCHAR included, use '='. String-typed ones use the supplied format,
        // and other types keep 'like'. A null attribute gives null, not an empty string.
        condString = "<attName> <comp> &<varName> when not &<varName>.IsEmpty();";
        if (att.Type == eDBType.UNKNOWN || att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR)
        {
          cond = "=";
        }
        else if (att.Type == eDBType.NUMERIC || att.Type == eDBType.DATE)
        {
          cond = "<=";
        }
        else if (Helpers.IsStringITypedObject(att))
        {
          condString = stringSearchConditionFormat + " when not &<varName>.IsEmpty();";
        }
        condString = condString.Replace("<comp>", cond);
        condString = condString.Replace("<varName>", filterName);
        condString = condString.Replace("<attName>", att.Name);
      }
      return condString;
    }

    /// <summary>
    /// att must not be null, since its Type and Name are read. The two flags come from
    /// RelatedFilters in GetDefaultCondition and mark this filter as the upper end (previous
    /// sibling) or the lower end (next sibling) of a pair. The previous-sibling flag wins when both
    /// are set.
    /// </summary>
    public static string DefaultSearchCondition(Attribute att, DateTimeFilterGranularity_Enum granularity, string varName, bool relatedToPreviousSibling, bool relatedToNextSibling, string stringSearchConditionFormat)
    {
      string cond = "like";
      string condString = "<attName> <comp> &<varName> when not &<varName>.IsEmpty();";
      if (att.Type == eDBType.UNKNOWN || att.Type == eDBType.CHARACTER || att.Type == eDBType.VARCHAR)
      {
        cond = "=";
      }
      else if (att.Type == eDBType.NUMERIC || att.Type == eDBType.DATE)
      {
        if (relatedToPreviousSibling)
        {
          // Example: a NUMERIC attribute Total with varName Total_To, granularity Date and a
          // related previous sibling takes the else branch. It gives "Total < &Total_To + 1 when
          // not &Total_To.IsEmpty();". With granularity DateTime the result uses '<=' without "+
          // 1".
          if ((att.Type == eDBType.DATE) || (granularity == DateTimeFilterGranularity_Enum.DateTime))
          {
            //less than or equal (<=) to whole To date, but including the current date
            cond = "<=";
          }
          else
          {
            //less than (<) whole To date + 1, because To date can be a datetime (should exclud +1 to the date part)
            cond = "<";
            // The " + 1" follows the variable in the comparison only; the IsEmpty() guard still
            // tests the variable alone.
            condString = "<attName> <comp> &<varName> + 1 when not &<varName>.IsEmpty();";
          }
        }
        else if (relatedToNextSibling)
        {
          cond = ">=";
        }
        else
        {
          cond = "=";
        }
      }
      else if (Helpers.IsStringITypedObject(att))
      {
        condString = stringSearchConditionFormat + " when not &<varName>.IsEmpty();";
      }
      // The string-search format passed in is used as given; only the placeholders it contains are
      // replaced.
      condString = condString.Replace("<comp>", cond);
      condString = condString.Replace("<varName>", varName);
      condString = condString.Replace("<attName>", att.Name);

      return condString;
    }

    private static Attribute GetItemValues(PatternInstanceElement element, KBObject basedOn)
    {
      // The controlInfo values are used only when that node also yields a description attribute.
      // Otherwise this falls through to basedOn.
      PatternInstanceElement controlInfo = element.SelectSingleElement("controlInfo");
      if (controlInfo != null && GetItemDescriptionFromControlInfoNode(controlInfo) != null)
        return GetItemValueFromControlInfoNode(controlInfo);

      if (basedOn != null && basedOn is Attribute)
      {
        // Prefers the attribute named in basedOn's ControlItemValues property when it references
        // an attribute. Otherwise basedOn itself supplies the values.
        AttributeVariableReference itemValue = (basedOn as Attribute).GetPropertyValue<AttributeVariableReference>("ControlItemValues");
        if (itemValue != null && itemValue.IsAttribute)
          return Attribute.Get(element.Instance.Model, itemValue.Name);
        return basedOn as Attribute;
      }

      return null;
    }

    private static Attribute GetItemValueFromControlInfoNode(PatternInstanceElement controlInfo)
    {
      // The as-cast turns any non-Attribute property value into null.
      if (controlInfo.Attributes[PropertyDefinitions.ControlInfo.ItemValuesProperty.PropertyName] != null)
        return controlInfo.Attributes[PropertyDefinitions.ControlInfo.ItemValuesProperty.PropertyName] as Attribute;

      return null;
    }

    private static Attribute GetItemDescriptionFromControlInfoNode(PatternInstanceElement controlInfo)
    {
      // Case one is an Edit control with runtime suggest (RuntimeOnly or RuntimeAndDesigntime) and
      // LookupCombo input. The description comes from ItemDescriptions, and is null when that
      // property is unset.
      if (controlInfo.Attributes.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit &&
        (controlInfo.Attributes.GetPropertyValue<Suggest_Enum>("Suggest") == Suggest_Enum.RuntimeOnly ||
        controlInfo.Attributes.GetPropertyValue<Suggest_Enum>("Suggest") == Suggest_Enum.RuntimeAndDesigntime)
        && (controlInfo.Attributes.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.LookupCombo))
      {
        if (controlInfo.Attributes["ItemDescriptions"] == null)
          return null;
        // A resolved object that is not an Attribute becomes null through the as-cast.
        return controlInfo.Attributes.GetPropertyValue<BasedOnReference>("ItemDescriptions").GetKBObject(controlInfo.Instance.Model) as Attribute;
      }

      // Case two covers dynamic controls that ControlInfoDynamicControlsHelper reports as carrying
      // a description, based on control type, data source and input type.
      if (ControlInfoDynamicControlsHelper.IsDynamicControlInfoWithDescription(controlInfo.Attributes.GetPropertyValue<LanviRaControlType_Enum>("ControlType"),
        controlInfo.Attributes.GetPropertyValue<ControlDataSourceFrom_Enum>(PropertyDefinitions.ControlInfo.DatasourceFromProperty.PropertyName),
        controlInfo.Attributes.GetPropertyValue<InputType_Enum>("InputType")))
      {
        if (controlInfo.Attributes["ItemDescriptions"] == null)
          return null;
        return controlInfo.Attributes.GetPropertyValue<BasedOnReference>("ItemDescriptions").GetKBObject(controlInfo.Instance.Model) as Attribute;
      }
      return null;
    }

    private static Attribute GetItemDescription(PatternInstanceElement element, KBObject basedOn)
    {
      // When a controlInfo child exists it alone decides, with no fallback to basedOn.
      // GetItemValues, by contrast, falls through to basedOn when controlInfo gives no
      // description.
      PatternInstanceElement controlInfo = element.SelectSingleElement("controlInfo");
      if (controlInfo != null)
        return GetItemDescriptionFromControlInfoNode(controlInfo);

      if (basedOn != null)
      {
        KBObject att = basedOn;
        AttributeVariableReference itemDescription = att.GetPropertyValue<AttributeVariableReference>("ControlItemDescription");
        // InputType and ControlType are read as ints and compared with the enum values cast to
        // int.
        int attInputType = att.GetPropertyValue<int>("InputType");
        int attControlType = att.GetPropertyValue<int>("ControlType");
        // Only an attribute reference counts, and only for lookup-combo input or dynamic combo and
        // list box controls.
        if (itemDescription != null && itemDescription.IsAttribute)
        {
          if (attInputType == (int)InputType_Enum.LookupCombo || attControlType == (int)LanviRaControlType_Enum.DynamicComboBox
            || attControlType == (int)LanviRaControlType_Enum.DynamicListBox)
          {
            return Attribute.Get(element.Instance.Model, itemDescription.Name);
          }
        }
      }
      return null;
    }

    public static bool ValidateCondition(KBModel model, PatternInstanceElement element, string conditionProperty, OutputMessages output)
    {
      // Reads the property as text and reports messages at that element property.
      return ValidateCondition(model, GetPropertyValue(element, conditionProperty), new PatternElementPropertyPosition(element, conditionProperty), output);
    }

    public static bool ValidateCondition(KBModel model, string condition, IPosition position, OutputMessages output)
    {
#pragma warning disable CA1062 // Validar parámetros de métodos públicos
      // Validates against a fresh Procedure of the model. The only variables known are those the
      // VariablesProvider can infer by name or from context variables.
      return ValidateCondition(new Procedure(model), condition, position, output);
#pragma warning restore CA1062 // Validar parámetros de métodos públicos
    }

    public static bool ValidateCondition(KBObject kbobject, string condition, IPosition position, OutputMessages output)
    {
      // Null or empty conditions are accepted without calling the validator.
      if (string.IsNullOrEmpty(condition))
      {
        return true;
      }

      // Messages are collected in a private list first, so ProcessValidationResults can
      // re-position errors before they reach the caller's output.
      OutputMessages validationOutput = new OutputMessages();
      return ProcessValidationResults(LanviRa.Utils.ExpressionValidation.ValidCondition(
        kbobject.Model,
        condition,
        new ToolsCodeDocument(kbobject), validationOutput),
        validationOutput, position, output);
    }

    
    /// <summary>
    /// Whitespace-only or null input gives null. Otherwise trailing whitespace is trimmed and one
    /// ';' is added if missing, so "A = &amp;B  " becomes "A = &amp;B;".
    /// </summary>
    public static string AddSemicolon(this string condition)
    {
      if (string.IsNullOrWhiteSpace(condition))
      {
        return null;
      }

      condition = condition.TrimEnd();

      if (!condition.EndsWith(";"))
      {
        condition += ";";
      }
      return condition;
    }

    /// <summary>
    /// Not an extension method. Removes at most one trailing ';' after trimming, so "A;;" becomes
    /// "A;"; whitespace-only or null input gives null.
    /// </summary>
    public static string RemoveSemicolon(string condition)
    {
      if (string.IsNullOrWhiteSpace(condition))
      {
        return null;
      }

      condition = condition.TrimEnd();

      if (condition.EndsWith(";"))
      {
        condition = condition.Substring(0, condition.Length - 1);
      }
      return condition;
    }


    public static bool ValidateGridElementConditions(PatternInstanceElement gridElement, Procedure dummyProcedure, string conditionsPropertyName, OutputMessages output)
    {
      // Adds the grid's generated variables to dummyProcedure. This must run before any condition
      // is validated against it, so that references to those variables resolve.
      new GeneratedObject(gridElement).AddVariablesToObject(dummyProcedure);

      // The grid's own conditions property is validated as a list of conditions.
      bool ok = ValidateConditions(dummyProcedure, gridElement, conditionsPropertyName, output); ;

      foreach (PatternInstanceElement filterElement in gridElement.SelectElements(".//filter"))
      {
        // The validation call sits left of &&, so every filter is validated and reports messages
        // even after an earlier failure. The generic filter condition uses the model overload,
        // which validates against a fresh Procedure rather than dummyProcedure.
        ok = ValidateCondition(gridElement.Instance.Model, filterElement, "genericFilterCondition", output) && ok;
        foreach (PatternInstanceElement filterAttrElement in filterElement.SelectElements(".//filterAttribute"))
        {
          // Filter attribute conditions get a trailing ';' and go through the multi-condition
          // validator. A whitespace-only condition becomes null and is accepted.
          ok = ValidateConditions(dummyProcedure, AddSemicolon(GetPropertyValue(filterAttrElement, "condition")), new PatternElementPropertyPosition(filterAttrElement, "condition"), output)
            && ok;
        }
      }

      return ok;
    }

    public static bool ValidateActionsConditions(PatternInstanceElement actionsElement, KBObject dummyProcedure, OutputMessages output)
    {
      bool ok = true;
      foreach (PatternInstanceElement actionElement in actionsElement.SelectElements(".//action"))
      {
        // &= evaluates every action's condition, so all messages are reported. Actions use the
        // single-condition validator against the supplied object.
        ok &= ValidateCondition(dummyProcedure, GetPropertyValue(actionElement, "condition"), new PatternElementPropertyPosition(actionElement, "condition"), output);
      }

      return ok;
    }

    public static bool ValidateConditions(KBObject kbobject, PatternInstanceElement element, string conditionProperty, OutputMessages output)
    {
      // List counterpart of ValidateCondition: the property text may hold several ';'-terminated
      // conditions.
      return ValidateConditions(kbobject, GetPropertyValue(element, conditionProperty), new PatternElementPropertyPosition(element, conditionProperty), output);
    }

    public static bool ValidateConditions(KBObject kbobject, string condition, IPosition position, OutputMessages output)
    {
      // Null or empty input is accepted without validation, as in ValidateCondition.
      if (string.IsNullOrEmpty(condition))
      {
        return true;
      }
      OutputMessages validationOutput = new OutputMessages();

      return ProcessValidationResults(LanviRa.Utils.ExpressionValidation.ValidConditions(
        kbobject.Model,
        condition,
        new ToolsCodeDocument(kbobject), validationOutput),
        validationOutput, position, output);

    }
    
    public static string GetPropertyValue(PatternInstanceElement element, string propertyName)
    {
      // Null when the property is absent; otherwise the value's ToString(), so non-string values
      // arrive as text.
      return element.Attributes[propertyName]?.ToString();
    }

    // return always true
    private static bool ProcessValidationResults(bool result, OutputMessages inOutput, IPosition position, OutputMessages outOutput)
    {
      // Errors are re-created with Error level at the given position, keeping their code and text,
      // so they point at the pattern element property. Other messages are copied unchanged.
      foreach (BaseMessage msg in inOutput)
      {
        if (msg is OutputError)
        {
          outOutput.Add(new OutputError(((OutputError)msg).ErrorCode, msg.Text, MessageLevel.Error, position));
        }
        else
        {
          outOutput.Add(msg);
        }
      }

      return true;
    }

    /// <summary>
    ///this method is used by Filters and Grid to convert the string conditions into Attribute
    /// </summary>
    public static Attribute ConvertReferenceToAttribute(KBModel currentModel, string objectReference)
    {
      // Null when the reference cannot be converted, resolves to nothing, or resolves to a
      // non-Attribute object.
      KBObject att = ConvertReferenceToKBObject(currentModel, objectReference);
      if (att != null && att is Attribute)
        return att as Attribute;
      return null;
    }

    public static KBObject ConvertReferenceToKBObject(KBModel currentModel, string objectReference)
    {
      // The converter reads the serialized reference from a StringStorage using invariant culture,
      // and the context carries the model. A result that is not a KBObjectReference gives null.
      KBObjectReferenceConverter c = new KBObjectReferenceConverter();
      ITypeDescriptorContext ctx = new Artech.Common.Properties.TypeDescriptorContext(null, currentModel);
      KBObjectReference objRef = c.ConvertFrom(ctx, CultureInfo.InvariantCulture, new StringStorage(objectReference)) as KBObjectReference;

      if (objRef == null)
      {
        return null;
      }
      return objRef.GetKBObject(currentModel);
    }

    private static bool RelatedFilters(PatternInstanceElement toRelatedInstance, Attribute sourceBasedOn)
    {
      // A sibling counts as the other end of a range pair only if its basedOn is an Attribute with
      // the same name and its filterType is not "DateRange". A missing filterType casts to null,
      // which passes the last test.
      return toRelatedInstance != null
        && toRelatedInstance.Attributes["basedOn"] != null
        && toRelatedInstance.Attributes["basedOn"] is Attribute
        && (toRelatedInstance.Attributes["basedOn"] as Attribute).Name == sourceBasedOn.Name
        && (string)toRelatedInstance.Attributes["filterType"] != "DateRange";
    }

    private static bool RelatedFilters(XmlNode toRelatedInstance, Attribute sourceBasedOn, KBModel model)
    {
      // XML variant: the sibling's basedOn is a serialized reference resolved through the model.
      if (toRelatedInstance != null
        && toRelatedInstance.Attributes["basedOn"] != null
        && toRelatedInstance.Attributes["basedOn"].Value != null)
      {
        Attribute att = ConvertReferenceToAttribute(model, toRelatedInstance.Attributes["basedOn"].Value);
        if (att != null)
        {
          // Unlike the element overload, a sibling without a filterType attribute is not related
          // here.
          if (att.Name == sourceBasedOn.Name && toRelatedInstance.Attributes["filterType"] != null
            && toRelatedInstance.Attributes["filterType"].Value != "DateRange")
          {
            return true;
          }
        }

      }
      return false;
    }

    public static string GetEffectiveDateTimeFilterGranularity(PatternInstanceElement instanceElement)
    {
      string filterType = instanceElement.Attributes.GetPropertyValue<string>("filterType");
      string dateRangeType = instanceElement.Attributes.GetPropertyValue<string>("dateRangeType");
      bool includeManualOption = instanceElement.Attributes.GetPropertyValue<bool>("includeManualOption");
      string dateRangeManualInputType = instanceElement.Attributes.GetPropertyValue<string>("dateRangeManualInputType");
      // A DateRange filter with manual entry, either by type Manual or by includeManualOption, and
      // a single input field is forced to Date granularity regardless of the stored property.
      if ((filterType == "DateRange") && ((dateRangeType == "Manual") || (includeManualOption)) && (dateRangeManualInputType == "OneField"))
      {
        //hardcoded to set the date as a default (granularity = datetime is still not supported in the UI)
        return DateTimeFilterGranularity_Enum.Date.ToString();
      }
      else
      {
        // May be null when the property is unset. GetDefaultCondition passes this string to
        // Enum.Parse, which throws on null or on a name that is not a
        // DateTimeFilterGranularity_Enum member.
        return instanceElement.Attributes.GetPropertyValue<string>("dateTimeFilterGranularity");
      }
    }

    public static string GetDefaultCondition(PatternInstanceElement instanceElement, string varName, KBObject basedOn)
    {
      if (basedOn != null && basedOn is Attribute)
      {
        Attribute att = basedOn as Attribute;
        // The XPath takes the immediately adjacent element siblings whatever their name, so only
        // direct neighbours decide whether this filter is a range end.
        PatternInstanceElement prev = instanceElement.SelectSingleElement("preceding-sibling::*[1]");
        PatternInstanceElement next = instanceElement.SelectSingleElement("following-sibling::*[1]");
        return ConditionsHelper.DefaultSearchCondition(att,
          (DateTimeFilterGranularity_Enum)Enum.Parse(typeof(DateTimeFilterGranularity_Enum), GetEffectiveDateTimeFilterGranularity(instanceElement)),
          varName,
          RelatedFilters(prev, att),
          RelatedFilters(next, att),
          SELDAZOGeneralSettings.Get(instanceElement.Instance.Model).GetPropertyValue<string>("StringSearch"));
      }
      return null;
    }


    public static string GetDefaultConditionForStringSearch(KBModel model, string filterName, AttributeReferenceList conditionAttributes)
    {
      // The template is expected to contain <attName> and <varName>; no <comp> substitution is
      // done here.
      string stringSearchWithDot = SELDAZOGeneralSettings.Get(model).GetPropertyValue<string>("GenericFilterStringSearchTemplate");

      if (conditionAttributes != null && conditionAttributes.ReferencedAttributes != null && conditionAttributes.ReferencedAttributes.Count > 0)
      {
        //if has ref, will generate code according to the string search configuration
        string varName = filterName;
        List<string> list = new List<string>();
              foreach (KBObjectReference conditionAttributeRef in conditionAttributes.ReferencedAttributes)
              {
                  // The cast throws if a reference resolves to a non-Attribute object; references
                  // that resolve to null are skipped.
                  Attribute condReferencedAttribute = (Attribute)conditionAttributeRef.GetKBObject(model);
                  if (condReferencedAttribute != null)
                  {
                      // The domain test runs before the string test, so an attribute based on an
                      // enumerated domain always gets the IN form.
                      if (EDBTypeHelper.IsBasedOnEnumeratedDomain((KBObject)condReferencedAttribute, out Domain condReferencedDomain))
                  {
                    //enumerated domains in strings searches use IN clauses
                    list.Add(condReferencedAttribute.Name + " in &" + GetEnumeratedDomainStringSearchCollectionName(filterName, condReferencedDomain));
                  }
                  else if (Helpers.IsStringITypedObject(condReferencedAttribute))
                  {
                    list.Add(stringSearchWithDot.Replace("<attName>", condReferencedAttribute.Name).Replace("<varName>", varName));
                  }
                  else
                  {
                    // Non-string attributes are searched through their text form by putting
                    // ".ToString()" into the template.
                    list.Add(stringSearchWithDot.Replace("<attName>", condReferencedAttribute.Name + ".ToString()").Replace("<varName>", varName));
                  }
                      }
          }
        // Joins the parts with " or " and adds one emptiness guard, with no trailing ';'. Example:
        // filter Flt over string attribute Name and attribute Status on domain Mod.Status gives
        // "<Name part> or Status in &Flt_Mod_Status_Collection when not &Flt.IsEmpty()".
        return String.Join(" or ", list.ToArray()) + " when not &" + varName + ".IsEmpty()";
      }
      return null;
    }

    private static string GetEnumeratedDomainStringSearchCollectionName(string filterName, Domain domain)
    {
      // Dots in the qualified domain name become underscores, so domain Mod.Status with filter Flt
      // gives Flt_Mod_Status_Collection.
      return filterName + "_" + domain.QualifiedNameString.Replace(".", "_") + "_Collection";
    }

    private static string GetEnumeratedDomainStringSearchCollectionItemName(string filterName, Domain domain)
    {
      // Loop variable for one domain value, e.g. Flt_Mod_Status_Item.
      return filterName + "_" + domain.QualifiedNameString.Replace(".", "_") + "_Item";
    }

    private static string GetEnumeratedDomainStringSearchDescriptionVariableName(string filterName, Domain domain)
    {
      // Holds the description text of the current item, e.g. Flt_Mod_Status_Description.
      return filterName + "_" + domain.QualifiedNameString.Replace(".", "_") + "_Description";
    }

    /// <summary>
    /// Keeps one ToolsCodeDocument per model through CacheInModelProperty under the key returned by
    /// CacheKey. Create builds it around a fresh Procedure, so only name-inferred and context
    /// variables are available.
    /// </summary>
    public class CachedToolsCodeDocument : CacheInModelProperty<ToolsCodeDocument>
    {
      public static readonly CachedToolsCodeDocument Instance = new CachedToolsCodeDocument();
      public override string CacheKey
      {
        get
        {
          return "LanviRaCodeDocument";
        }
      }

      public override ToolsCodeDocument Create(KBModel model)
      {
        return new ToolsCodeDocument(new Procedure(model));
      }
    }

    /// <summary>
    /// Code document for tools. Provides variables for styles and tags.
    /// Used also during Tags autocompletion
    /// </summary>
    public class ToolsCodeDocument : LanviRa.Utils.ExpressionValidation.BaseCodeDocument
    {
      /// <summary>
      /// Wires the variable lookup of the base code document to a VariablesProvider for the given
      /// object.
      /// </summary>
      public ToolsCodeDocument(KBObject kbobject) : base(new VariablesProvider(kbobject))
      {
      }

      /// <summary>
      /// Context Variables Provider for tools. 
      /// </summary>
      public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
      {
        /// <summary>
        /// New variables whose names start with these prefixes, in any case, are typed VARCHAR.
        /// </summary>
        private static readonly string[] GenericSearchFieldVariableNamePrefixes = { "LanviRaGenericSearchField", "GenericFilter" };

        /// <summary>
        /// Model whose context variables are searched for newly created variables.
        /// </summary>
        private readonly KBModel m_Model;

        public VariablesProvider(KBModel model) : base(model)
        {
          m_Model = model;
        }

        public VariablesProvider(KBObject kbobject) : base(kbobject)
        {
          m_Model = kbobject.Model;
        }

        public override Variable GetVariable(string name)
        {
          string fullName; //Name with & preappended

#pragma warning disable CA1062 // Validar parámetros de métodos públicos
          // name must be non-empty, since name[0] throws on an empty string. fullName keeps the
          // '&' for matching context variables, while the base lookup gets the bare name.
          if (name[0] == '&')
#pragma warning restore CA1062 // Validar parámetros de métodos públicos
          {
            fullName = name;
            name = name.Substring(1);
          }
          else
          {
            fullName = "&" + name;
          }

          bool created;
          // Inference only applies when the base provider reports the variable as newly created;
          // known variables are returned unchanged.
          Variable result = base.GetVariable(name, out created);
          if (created)
          {
            // The checks run in order and the first match returns. For example, a new variable
            // GenericFilter_X_Collection becomes VARCHAR and is not marked as a collection.
            foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
            {
              if (name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
              {
                result.Type = eDBType.VARCHAR; //string search fields defined as variables will always be strings?
                return result;
              }
            }
            foreach (IContextVariable variable in GlobalSettings.GetContextVariables(m_Model))
            {
              // Matches context variables case-insensitively on the name with '&' and copies their
              // definition into the new variable.
              if (LanviRa.Utils.Helpers.Strings.EqualsIgnoreCase(fullName, variable.VariableName))
              {
                VariableDefinitionHelper.ContextVariableDefinition(variable).ToVariable(result);
                return result;
              }
            }
            // A remaining new name ending in "_Collection" is marked as a collection, and its item
            // type is left as the base provider created it.
            if (name.EndsWith("_Collection"))
            {
              result.IsCollection = true;
              return result;
            }
          }

          return result;
        }
      }
    }

    public static IEnumerable<VariableDefinition> GetEnumeratedDomainStringSearchVariables(KBModel model, string filterName, AttributeReferenceList conditionAttributes)
    {
      // Gives three variable definitions for each distinct enumerated domain among the condition
      // attributes; evaluation is deferred until enumeration.
      return GetEnumeratedDomainsFromAttributeList(model, conditionAttributes)
        .SelectMany(dom => GetVariablesForEnumeratedFomainInFilter(filterName, dom));
    }

    private static IEnumerable<VariableDefinition> GetVariablesForEnumeratedFomainInFilter(string filterName, Domain dom)
    {
      VariableDefinition variableDefinition;
      // Yields the item variable typed by the domain, then the collection of that domain, then the
      // description text.
      variableDefinition = new VariableDefinition(GetEnumeratedDomainStringSearchCollectionItemName(filterName, dom), dom);
      yield return variableDefinition;
      variableDefinition = new VariableDefinition(GetEnumeratedDomainStringSearchCollectionName(filterName, dom), dom)
      {
        IsCollection = true
      };
      yield return variableDefinition;
      // The description variable is VARCHAR with length 1000, which is what the ToLower and
      // Contains test in the generated code compares.
      variableDefinition = new VariableDefinition(GetEnumeratedDomainStringSearchDescriptionVariableName(filterName, dom), eDBType.VARCHAR, 1000);
      yield return variableDefinition;
    }

    private static IEnumerable<Domain> GetEnumeratedDomainsFromAttributeList(KBModel model, AttributeReferenceList conditionAttributes)
    {
      // conditionAttributes and its ReferencedAttributes must not be null, unlike in
      // GetDefaultConditionForStringSearch. Distinct drops repeated domains by the Domain type's
      // default equality, so two attributes on one domain share one set of variables.
      return conditionAttributes.ReferencedAttributes
              .Select(r => r.GetKBObject(model))
              .Where(att => EDBTypeHelper.IsBasedOnEnumeratedDomain(att))
              .Select(att =>
              {
                // Called again only to obtain the domain through the out parameter; the Where
                // clause has already kept only enumerated ones.
                EDBTypeHelper.IsBasedOnEnumeratedDomain(att, out Domain condReferencedDomain);
                return condReferencedDomain;
              })
              .Distinct();
    }

    public static void AppendEnumeratedDomainStringSearchCollectionInitializationCode(StringBuilder sb, KBModel model, string filterName, AttributeReferenceList conditionAttributes)
    {
      foreach (Domain condReferencedDomain in GetEnumeratedDomainsFromAttributeList(model, conditionAttributes))
      {
        // Emits code that resets a non-empty collection, then walks all domain elements. It adds
        // each element whose description contains the filter text, ignoring case. The collection
        // then holds the values that the "in &..._Collection" part of the string-search condition
        // tests.
        sb.AppendLine("If &" + GetEnumeratedDomainStringSearchCollectionName(filterName, condReferencedDomain) + ".Count > 0");
        sb.AppendLine("&" + GetEnumeratedDomainStringSearchCollectionName(filterName, condReferencedDomain) + " = new()");
        sb.AppendLine("EndIf");
        sb.AppendLine("For &" + GetEnumeratedDomainStringSearchCollectionItemName(filterName, condReferencedDomain) + " in " + condReferencedDomain.QualifiedNameString + ".Elements()");
        sb.AppendLine("&" + GetEnumeratedDomainStringSearchDescriptionVariableName(filterName, condReferencedDomain) + " = &" + GetEnumeratedDomainStringSearchCollectionItemName(filterName, condReferencedDomain) + ".EnumerationDescription()");
        // Both sides are lowercased, so filter text "act" matches a description "Active".
        sb.AppendLine("If &" + GetEnumeratedDomainStringSearchDescriptionVariableName(filterName, condReferencedDomain) + ".ToLower().Contains(&" + filterName + ".ToLower())");
        sb.AppendLine("&" + GetEnumeratedDomainStringSearchCollectionName(filterName, condReferencedDomain) + ".Add(&" + GetEnumeratedDomainStringSearchCollectionItemName(filterName, condReferencedDomain) + ")");
        sb.AppendLine("EndIf");
        sb.AppendLine("EndFor");
      }
    }
  }
}
