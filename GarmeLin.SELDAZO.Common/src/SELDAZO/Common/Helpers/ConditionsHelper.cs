/*
 * Builds GeneXus-style filter condition text for pattern grid filters and reconciles a grid's
 * stored conditions with its filter definitions. The public builders each produce an "attribute
 * operator &variable when guard" string. They choose the operator from the attribute's type and
 * take the variable name from the filter name, adding suffixes such as _From, _To or _Collection;
 * string types use the model's StringSearch setting instead. ConvertGridConditions walks a grid
 * XML node and gives each single-variable condition to the filter it belongs to. It drops a
 * condition that equals the filter's generated default and writes the unclaimed ones to the grid's
 * conditions attribute. Reference strings are resolved to attributes through the KB model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Packages.Patterns.Objects;
using SELDAZOHelpers = Jalnora.SELDAZO.Common.Helpers.Helpers;


namespace GarmeLin.SELDAZO.Common.Helpers
{
	/// <summary>
	/// Holds no mutable state; every method works only from its arguments and the KB model, so the
	/// helpers can be called in any order.
	/// </summary>
	public static class ConditionsHelper
	{
		/// <summary>
		/// The four type constants are compared against Attribute.Type to pick the operator:
		/// numeric and boolean give "=", date and date-time give range or equality comparisons, and
		/// other types fall to "like" or the string-search template.
		/// </summary>
		private const Artech.Genexus.Common.eDBType NumericDbType = (Artech.Genexus.Common.eDBType)4;
		private const Artech.Genexus.Common.eDBType DateDbType = (Artech.Genexus.Common.eDBType)6;
		private const Artech.Genexus.Common.eDBType DateTimeDbType = (Artech.Genexus.Common.eDBType)12;
		private const Artech.Genexus.Common.eDBType BooleanDbType = (Artech.Genexus.Common.eDBType)15;

		/// <summary>
		/// Naming convention shared by the range builders: filter Price gets variables Price_From
		/// and Price_To, which conditions reference as &amp;Price_From and &amp;Price_To.
		/// </summary>
		public static string GetFromVariable(string filterName)
		{
			return filterName + "_From";
		}

		public static string GetToVariable(string filterName)
		{
			return filterName + "_To";
		}

		public static void ConvertGridConditions(XmlNode gridNode, KBModel model)
		{
			XmlNode attributesNode = gridNode.SelectSingleNode("attributes");
			XmlNode filterNode = gridNode.SelectSingleNode("filter");
			BaseCollection<string> allFiltersConditions = new BaseCollection<string>();
			BaseCollection<XmlNode> allFilters = new BaseCollection<XmlNode>();
			// Without a filter node there is nothing to reconcile, so the grid's conditions
			// attribute is left untouched.
			if (filterNode == null)
			{
				return;
			}
			if (filterNode.SelectSingleNode("attributes") != null)
			{
				// The descendant path gathers filterAttribute nodes at any depth in document
				// order, and that order decides which filter takes a condition when names repeat.
				foreach (XmlNode filterAttribute in filterNode.SelectNodes("attributes//filterAttribute"))
				{
					allFilters.Add(filterAttribute);
				}
			}
			if (filterNode.SelectSingleNode("conditions") != null)
			{
				foreach (XmlNode conditionNode in filterNode.SelectNodes("conditions//condition"))
				{
					// Condition nodes without a value attribute are skipped.
					if (conditionNode.Attributes["value"] != null)
					{
						allFiltersConditions.Add(conditionNode.Attributes["value"].Value);
					}
				}
			}
			// This call also rewrites each filter's condition attribute in place; only the
			// conditions that no filter claimed come back.
			BaseCollection<string> conditionsNotInFilters = ConvertGridConditions(allFilters, allFiltersConditions, model);
			if (conditionsNotInFilters.Count > 0)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// Each leftover goes on its own line with a semicolon appended. Its trailing line
				// breaks were already trimmed, so "A = &A" followed by a line break ends up as "A
				// = &A;" plus a newline.
				foreach (string iter in conditionsNotInFilters)
				{
					stringBuilder.AppendLine($@"{iter};");
				}
				// An existing conditions attribute is overwritten, not appended to.
				XmlAttribute conditionsAttribute = attributesNode.Attributes["conditions"];
				if (conditionsAttribute == null)
				{
					conditionsAttribute = gridNode.OwnerDocument.CreateAttribute("conditions");
					attributesNode.Attributes.Append(conditionsAttribute);
				}
				conditionsAttribute.Value = stringBuilder.ToString();
			}
		}

		/// <summary>
		/// For a date attribute, or a date-time filtered at DateTime granularity, both bounds are
		/// inclusive. For a date-time filtered by date only, the upper bound becomes exclusive at
		/// the start of the day after &amp;To, so every time on the To day still matches. Each
		/// bound applies only when its variable is filled, and a basedOn that is not an attribute
		/// yields null.
		/// </summary>
		public static object GetDefaultConditionForDateRangeFilterType(PatternInstanceElement element, string filterName, KBObject basedOn)
		{
			if (basedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				string fromVar = GetFromVariable(filterName);
				string toVar = GetToVariable(filterName);
				Artech.Genexus.Common.Objects.Attribute att = basedOn as Artech.Genexus.Common.Objects.Attribute;
				if (att.Type == DateDbType || GetEffectiveDateTimeFilterGranularity(element) == "DateTime")
				{
					return $"{att.Name} <= &{toVar} when not &{toVar}.IsEmpty();{att.Name} >= &{fromVar} when not &{fromVar}.IsEmpty();";
				}
				return $"{att.Name} < &{toVar}.AddDays(1) when not &{toVar}.IsEmpty();{att.Name} >= &{fromVar} when not &{fromVar}.IsEmpty();";
			}
			return null;
		}
		/// <summary>
		/// Both bounds are inclusive whatever the attribute type. For example, filter Price gives
		/// "Price &lt;= &amp;Price_To when not &amp;Price_To.IsEmpty();Price &gt;= &amp;Price_From
		/// when not &amp;Price_From.IsEmpty();". The result is null unless basedOn is an attribute.
		/// </summary>
		public static object GetDefaultConditionForNumericRangeFilterType(PatternInstanceElement element, string filterName, KBObject basedOn)
		{
			string fromVar = GetFromVariable(filterName);
			string toVar = GetToVariable(filterName);
			if (basedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				Artech.Genexus.Common.Objects.Attribute att = basedOn as Artech.Genexus.Common.Objects.Attribute;
				return $"{att.Name} <= &{toVar} when not &{toVar}.IsEmpty();{att.Name} >= &{fromVar} when not &{fromVar}.IsEmpty();";
			}
			return null;
		}

		/// <summary>
		/// Matches the attribute against a collection variable: filter Status gives "Status in
		/// &amp;Status_Collection when &amp;Status_Collection.Count &gt; 0". Unlike the other
		/// builders, this text has no trailing semicolon.
		/// </summary>
		public static object GetDefaultConditionForMultipleFilterType(PatternInstanceElement element, string filterName, KBObject basedOn)
		{
			string varName = $"{filterName}_Collection";
			if (basedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				Artech.Genexus.Common.Objects.Attribute att = basedOn as Artech.Genexus.Common.Objects.Attribute;
				return $"{att.Name} in &{varName} when &{varName}.Count > 0";
			}
			return null;
		}

		/// <summary>
		/// The attribute searched is the item description when one is found, otherwise the
		/// item-values attribute; dates use "&lt;=" with no neighbour detection. For example,
		/// numeric CountryId with base filter Country gives "CountryId =
		/// &amp;MultipleComboList_Country_Filter when not
		/// &amp;MultipleComboList_Country_Filter.IsEmpty();". The result is null when neither
		/// attribute is found.
		/// </summary>
		public static object GetDefaultMultipleComboSearchListCondition(PatternInstanceElement element, string baseFilterName, KBObject basedOn)
		{
			object condition = null;

			string varName = $"MultipleComboList_{baseFilterName}_Filter";
			string comp = null;

			Artech.Genexus.Common.Objects.Attribute att = GetItemDescription(element, basedOn);
			if (att == null)
			{
				att = GetItemValues(element, basedOn);
			}
			if (att != null)
			{
				comp = "like";
				string result = "<attName> <comp> &<varName> when not &<varName>.IsEmpty();";
				if (att.Type == NumericDbType || att.Type == BooleanDbType)
				{
					comp = "=";
				}
				else if (att.Type == DateDbType || att.Type == DateTimeDbType)
				{
					comp = "<=";
				}
				else if (SELDAZOHelpers.IsStringITypedObject(att))
				{
					// For string types the model's StringSearch setting replaces the template and
					// comp goes unused. Any <attName> or <varName> placeholders in that setting
					// are filled by the Replace calls below.
					result = SELDAZOGeneralSettings.Get(element.Instance.Model).GetPropertyValue<string>("StringSearch") + " when not &<varName>.IsEmpty();";
				}

				result = result.Replace("<comp>", comp);
				result = result.Replace("<varName>", varName);
				result = result.Replace("<attName>", att.Name);

				condition = result;
			}
			return condition;
		}

		/// <summary>
		/// Gets the item values attribute from the control info when it defines an item description; otherwise from the attribute's control item values, or the attribute itself.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="basedOn">The based on.</param>
		/// <returns></returns>
		static Artech.Genexus.Common.Objects.Attribute GetItemValues(object element, object basedOn)
		{
			// The control info's item value is used only when the same control info also yields an
			// item description, so value and description come from one source.
			PatternInstanceElement controlInfo = ((PatternInstanceElement)element).SelectSingleElement("controlInfo");
			if (controlInfo != null && GetItemDescriptionFromControlInfoNode(controlInfo) != null)
			{
				return GetItemValueFromControlInfoNode(controlInfo);
			}
			if (basedOn != null && basedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				// Otherwise the attribute's ControlItemValues property is used when it refers to
				// an attribute, looked up by name in the instance's model. A variable reference,
				// or no reference at all, falls back to basedOn itself.
				AttributeVariableReference itemValue = (basedOn as Artech.Genexus.Common.Objects.Attribute).GetPropertyValue<Artech.Genexus.Common.CustomTypes.AttributeVariableReference>("ControlItemValues");
				if (itemValue != null && itemValue.IsAttribute)
				{
					return Artech.Genexus.Common.Objects.Attribute.Get(((PatternInstanceElement)element).Instance.Model, itemValue.Name);
				}
				return basedOn as Artech.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		/// <summary>
		/// Returns null when itemValue is unset or holds something other than an attribute.
		/// </summary>
		static Artech.Genexus.Common.Objects.Attribute GetItemValueFromControlInfoNode(object controlInfo)
		{
			PropertiesObject attributes = ((PatternInstanceElement)controlInfo).Attributes;
			if (attributes["itemValue"] != null)
			{

				return attributes["itemValue"] as Artech.Genexus.Common.Objects.Attribute;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Two control setups carry a description: an Edit control with Incremental or On Request
		/// suggest and Descriptions input type, and a dynamic combo or list box. Every other
		/// combination returns null, and so does an itemDescription that is not an attribute.
		/// </summary>
		static Artech.Genexus.Common.Objects.Attribute GetItemDescriptionFromControlInfoNode(object controlInfo)
		{
			PropertiesObject attributes = ((PatternInstanceElement)controlInfo).Attributes;
			string controlType = attributes["controlType"] != null ? attributes["controlType"].ToString() : null;

			// A missing controlType is handled the same as "Edit".
			if (controlType == null || controlType == "Edit")
			{
				object suggest = attributes["suggest"];
				string suggestValue = suggest != null ? suggest.ToString() : null;
				if (suggestValue == "Incremental" || suggestValue == "On Request")
				{
					object inputType = attributes["inputType"];
					if (inputType != null && inputType.ToString() == "Descriptions")
					{
						return attributes["itemDescription"] as Artech.Genexus.Common.Objects.Attribute;
					}
				}
			}

			if (controlType == "Dynamic Combo Box" || controlType == "Dynamic List Box")
			{
				if (attributes["itemDescription"] != null)
				{
					return attributes["itemDescription"] as Artech.Genexus.Common.Objects.Attribute;
				}
				else
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// When controlInfo exists it alone decides the result, even a null one, and basedOn is not
		/// consulted.
		/// </summary>
		static Artech.Genexus.Common.Objects.Attribute GetItemDescription(object element, object basedOn)
		{
			PatternInstanceElement controlInfo = null;
			AttributeVariableReference itemDescription = null;
			int inputType = 0, controlType = 0;
			controlInfo = ((PatternInstanceElement)element).SelectSingleElement("controlInfo");
			if (controlInfo != null)
			{
				return GetItemDescriptionFromControlInfoNode(controlInfo);
			}
			if (basedOn != null)
			{
				// basedOn is read as a property bag. The description is taken only when
				// ControlItemDescription refers to an attribute and InputType or ControlType has
				// one of the listed values; it is then resolved by name in the model.
				itemDescription = ((PropertiesObject)basedOn).GetPropertyValue<Artech.Genexus.Common.CustomTypes.AttributeVariableReference>("ControlItemDescription");
				inputType = ((PropertiesObject)basedOn).GetPropertyValue<int>("InputType");
				controlType = ((PropertiesObject)basedOn).GetPropertyValue<int>("ControlType");

				if (itemDescription != null && itemDescription.IsAttribute &&
					(inputType == 1 || controlType == 4 || controlType == 7))
				{

					return Artech.Genexus.Common.Objects.Attribute.Get(((PatternInstanceElement)element).Instance.Model, itemDescription.Name);
				}
			}
			return null;
		}

		/// <summary>
		/// First, every filter's condition attribute is created if missing and set to "". An empty
		/// value marks a filter still free to take a condition, while removing or filling the
		/// attribute marks it taken, so each filter claims at most one condition.
		/// </summary>
		static BaseCollection<string> ConvertGridConditions(BaseCollection<XmlNode> allFilters, BaseCollection<string> allFiltersConditions, object model)
		{
			BaseCollection<string> conditionsNotInFilters = new BaseCollection<string>();

			foreach (XmlNode iter in allFilters)
			{
				XmlAttribute conditionNode = iter.Attributes["condition"];
				if (conditionNode == null)
				{
					conditionNode = iter.OwnerDocument.CreateAttribute("condition");
					iter.Attributes.Append(conditionNode);
				}
				conditionNode.Value = "";
			}

			foreach (string iter in allFiltersConditions)
			{
				bool isAdded = false;
				// Only conditions that reference exactly one distinct variable can belong to a
				// filter; anything else goes straight to the leftovers.
				string varName = FindRelatedVariable(iter);
				if (!string.IsNullOrEmpty(varName))
				{
					foreach (XmlNode filter in allFilters)
					{
						// The first free filter whose name equals the variable wins; for example,
						// "Name like &Name when not &Name.IsEmpty()" goes to the filter named
						// Name.
						if (filter.Attributes["name"] != null && filter.Attributes["name"].Value == varName &&
							filter.Attributes["condition"] != null && filter.Attributes["condition"].Value == string.Empty)
						{
							// Semicolons and spaces are trimmed from the generated default but
							// only spaces from the incoming text. A condition equal to the default
							// apart from its final semicolon therefore counts as the default: the
							// attribute is dropped and the filter keeps its generated condition.
							if (GetDefaultCondition(filter, model).TrimEnd(';', ' ') == iter.TrimEnd(' '))
							{
								filter.Attributes.Remove(filter.Attributes["condition"]);
								isAdded = true;
								break;
							}
							else
							{
								// A differing condition is stored on the filter with a semicolon
								// appended.
								filter.Attributes["condition"].Value = iter + ";";
								isAdded = true;
								break;
							}
						}
					}
				}
				if (!isAdded)
				{
					// Trailing line breaks are stripped here because the caller adds its own
					// separator and newline.
					conditionsNotInFilters.Add(iter.TrimEnd('\r', '\n'));
				}
			}
			return conditionsNotInFilters;
		}

		/// <summary>
		/// Returns "" when the filter has no basedOn or it does not resolve to an attribute. Since
		/// "" never equals a non-empty condition, such filters store any claimed condition
		/// explicitly. The filter's name attribute serves as the variable name.
		/// </summary>
		static string GetDefaultCondition(object filter, object model)
		{
			string basedOnReference = null;
			Artech.Genexus.Common.Objects.Attribute att = null;
			XmlNode filterNode = (XmlNode)filter;
			if (filterNode.Attributes["basedOn"] != null)
			{
				basedOnReference = filterNode.Attributes["basedOn"].Value;
				att = ConvertReferenceToAttribute((KBModel)model, basedOnReference);
				if (att != null)
				{
					return GetDefaultCondition(filterNode.Attributes["name"].Value, att, filter, model);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Each match's Value keeps its leading ampersand, so matches are compared as "&amp;Name"
		/// and the ampersand is cut only on return. For example, "A &gt;= &amp;X when not
		/// &amp;X.IsEmpty()" gives "X", while "A &gt;= &amp;X and B &lt;= &amp;Y" gives "".
		/// </summary>
		static string FindRelatedVariable(object condition)
		{
			MatchCollection vars = Regex.Matches((string)condition, @"&([a-zA-Z][a-zA-Z_0-9]*)");
			if (vars.Count > 0)
			{
				string varName = vars[0].Value;
				foreach (Capture var in vars)
				{
					if (varName != var.Value)
					{
						return string.Empty;
					}
				}
				return varName.Substring(1);
			}
			return string.Empty;
		}

		public static bool ValidateConditions(PatternInstanceElement attributesElement)
		{
			return ValidateConditions(attributesElement, "conditions");
		}

		/// <summary>
		/// Missing or empty text counts as valid. Otherwise trailing whitespace is trimmed and the
		/// text must end with a semicolon, so "A = &amp;A" fails and "A = &amp;A;  " passes.
		/// </summary>
		public static bool ValidateConditions(PatternInstanceElement attributesElement, string conditionAttribute)
		{
			PropertiesObject attributes = attributesElement.Attributes;
			if (attributes[conditionAttribute] != null)
			{
				if (!string.IsNullOrEmpty(attributes[conditionAttribute].ToString()))
				{
					return attributes[conditionAttribute].ToString().TrimEnd().EndsWith(";");
				}
			}
			return true;
		}

		/// <summary>
		/// Returns null both when the reference cannot be resolved and when it resolves to an
		/// object that is not an attribute.
		/// </summary>
		public static Artech.Genexus.Common.Objects.Attribute ConvertReferenceToAttribute(KBModel currentModel, string objectReference)
		{
			KBObject attributeInstance = ConvertReferenceToKBObject(currentModel, objectReference);
			if (attributeInstance is Artech.Genexus.Common.Objects.Attribute)
			{
				return attributeInstance as Artech.Genexus.Common.Objects.Attribute;
			}
			return null;
		}
		public static KBObject ConvertReferenceToKBObject(KBModel currentModel, string objectReference)
		{
			// The converter parses the reference through a StringStorage wrapper, using the
			// invariant culture and a context that carries the model. A result that is not a
			// KBObjectReference gives null.
			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			ITypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);
			KBObjectReference reference = converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(objectReference)) as KBObjectReference;
			if (reference == null)
			{
				return null;
			}
			else
			{
				return reference.GetKBObject(currentModel);
			}
		}

		/// <summary>
		/// Tells whether an adjacent pattern element filters on the same attribute, compared by
		/// name, with a filter type other than DateRange; such a neighbour makes the current date
		/// filter one end of a range. A null neighbour gives false, and a missing filterType counts
		/// as related.
		/// </summary>
		static bool RelatedFilters(object toRelatedInstance, object sourceBasedOn)
		{
			if (toRelatedInstance != null)
			{
				PropertiesObject attributes = ((PatternInstanceElement)toRelatedInstance).Attributes;
				Artech.Genexus.Common.Objects.Attribute att = attributes["basedOn"] as Artech.Genexus.Common.Objects.Attribute;
				if (att != null && att.Name == ((Artech.Udm.Framework.Entity)sourceBasedOn).Name)
				{
					return (string)attributes["filterType"] != "DateRange";
				}
			}
			return false;
		}

		/// <summary>
		/// XML counterpart: basedOn is a reference string resolved through the model, and here a
		/// missing filterType attribute gives false.
		/// </summary>
		static bool RelatedFilters(object toRelatedInstance, object sourceBasedOn, object model)
		{
			if (toRelatedInstance != null)
			{
				XmlNode relatedNode = (XmlNode)toRelatedInstance;
				if (relatedNode.Attributes["basedOn"] != null && relatedNode.Attributes["basedOn"].Value != null)
				{
					Artech.Genexus.Common.Objects.Attribute att = ConvertReferenceToAttribute((KBModel)model, relatedNode.Attributes["basedOn"].Value);
					if (att != null && att.Name == ((Artech.Udm.Framework.Entity)sourceBasedOn).Name && relatedNode.Attributes["filterType"] != null)
					{
						return relatedNode.Attributes["filterType"].Value != "DateRange";
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Forces "Date" for a DateRange filter whose manual entry uses OneField input, when manual
		/// entry is on through Manual type or includeManualOption. In every other case the stored
		/// dateTimeFilterGranularity property is returned.
		/// </summary>
		public static string GetEffectiveDateTimeFilterGranularity(PatternInstanceElement instanceElement)
		{
			PropertiesObject attributes = instanceElement.Attributes;
			string filterType = attributes.GetPropertyValue<string>("filterType");
			string dateRangeType = attributes.GetPropertyValue<string>("dateRangeType");
			bool includeManualOption = attributes.GetPropertyValue<bool>("includeManualOption");
			string manualInputType = attributes.GetPropertyValue<string>("dateRangeManualInputType");
			if (!(filterType == "DateRange" && (dateRangeType == "Manual" || includeManualOption) && manualInputType == "OneField"))
				return attributes.GetPropertyValue<string>("dateTimeFilterGranularity");
			return "Date";
		}
		/// <summary>
		/// Chooses operators like the public overload, but for XML filters and without the
		/// granularity case. A date filter whose previous element sibling is related is the upper
		/// bound "&lt;=", one whose next sibling is related is the lower bound "&gt;=", and a lone
		/// one uses "=". For example, numeric Price gives "Price = &amp;Price when not
		/// &amp;Price.IsEmpty();".
		/// </summary>
		static string GetDefaultCondition(object filterName, object att, object filterNode, object model)
		{
			if (att == null)
			{
				return string.Empty;
			}
			Artech.Genexus.Common.Objects.Attribute attribute = (Artech.Genexus.Common.Objects.Attribute)att;
			string comp = "like";
			string condition = "<attName> <comp> &<varName> when not &<varName>.IsEmpty();";

			if (attribute.Type == NumericDbType || attribute.Type == BooleanDbType)
			{
				comp = "=";
			}
			else if (attribute.Type == DateDbType || attribute.Type == DateTimeDbType)
			{
				// The previous sibling is checked first, so a filter between two related
				// neighbours is treated as an upper bound.
				if (RelatedFilters(((XmlNode)filterNode).SelectSingleNode("preceding-sibling::*[1]"), att, model))
				{
					comp = "<=";
				}
				else if (RelatedFilters(((XmlNode)filterNode).SelectSingleNode("following-sibling::*[1]"), att, model))
				{
					comp = ">=";
				}
				else
				{
					comp = "=";
				}
			}
			else if (SELDAZOHelpers.IsStringITypedObject(attribute))
			{
				condition = SELDAZOGeneralSettings.Get((KBModel)model).GetPropertyValue<string>("StringSearch") + " when not &<varName>.IsEmpty();";
			}

			condition = condition.Replace("<comp>", comp);
			condition = condition.Replace("<varName>", (string)filterName);
			condition = condition.Replace("<attName>", attribute.Name);
			return condition;

		}

		/// <summary>
		/// Works on pattern instance elements and returns null when basedOn is not an attribute.
		/// Types outside the numeric, boolean, date and string checks keep "like".
		/// </summary>
		public static string GetDefaultCondition(PatternInstanceElement instanceElement, string varName, KBObject basedOn)
		{
			if (basedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				Artech.Genexus.Common.Objects.Attribute att = basedOn as Artech.Genexus.Common.Objects.Attribute;
				string comp = "like";
				string result = "<attName> <comp> &<varName> when not &<varName>.IsEmpty();";
				if (att.Type == NumericDbType || att.Type == BooleanDbType)
				{
					comp = "=";
				}
				else if (att.Type == DateDbType || att.Type == DateTimeDbType)
				{
					// For a date-time filtered at Date granularity the operator and the template
					// change together, so the Replace calls below fill the "+ 1" template.
					if (RelatedFilters(instanceElement.SelectSingleElement("preceding-sibling::*[1]"), att))
					{
						if (att.Type == DateDbType || GetEffectiveDateTimeFilterGranularity(instanceElement) == "DateTime")
						{
							comp = "<=";
						}
						else
						{
							comp = "<";
							// Adding " + 1" after the variable in the comparison makes the upper
							// bound exclusive on the following day when a date-time is filtered by
							// date only. The IsEmpty() guard still tests the variable alone.
							result = "<attName> <comp> &<varName> + 1 when not &<varName>.IsEmpty();";
						}
					}
					else if (RelatedFilters(instanceElement.SelectSingleElement("following-sibling::*[1]"), att))
					{
						comp = ">=";
					}
					else
					{
						comp = "=";
					}
				}
				else if (SELDAZOHelpers.IsStringITypedObject(att))
				{
					result = SELDAZOGeneralSettings.Get(instanceElement.Instance.Model).GetPropertyValue<string>("StringSearch") + " when not &<varName>.IsEmpty();";
				}
				result = result.Replace("<comp>", comp);
				result = result.Replace("<varName>", varName);
				result = result.Replace("<attName>", att.Name);
				return result;
			}
			return null;
		}

		/// <summary>
		/// Builds one OR-joined search over several attributes against a single text variable named
		/// after the filter. The whole search is guarded by that variable being non-empty and has
		/// no trailing semicolon, and the result is null when no attributes are listed.
		/// </summary>
		public static object GetDefaultConditionForStringSearch(KBModel model, string filterName, Jalnora.SELDAZO.ObjectDesigner.Types.AttributeReferenceList conditionAttributes)
		{
			string varName = filterName;
			if (conditionAttributes.ReferencedAttributes.Count > 0)
			{
				List<string> allConditions = new List<string>();
				using (System.Collections.Generic.IEnumerator<Artech.Architecture.Common.Objects.KBObjectReference> enumerator = conditionAttributes.ReferencedAttributes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						// Each reference is resolved in the model and cast directly to Attribute.
						Artech.Genexus.Common.Objects.Attribute att = (Artech.Genexus.Common.Objects.Attribute)enumerator.Current.GetKBObject(model);
						if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
						{
							// An enumerated domain yields one term per value; a term holds when
							// the attribute has that value and the value's lowercased description
							// contains the lowercased search text.
							foreach (EnumValue value in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
							{
								allConditions.Add($"({att.Name} = {att.DomainBasedOn.Name}.{value.Name} and strsearch(\"{value.Description.ToLowerInvariant()}\", &{filterName}.ToLower()) <> 0)");
							}
						}
						else
						{
							// String attributes use a contains-style like, and other types go
							// through ToString() first. For example, Name (string) and Id with
							// filter Search give "Name like "%" + &Search + "%" or Id.ToString()
							// like "%" + &Search + "%" when not &Search.IsEmpty()".
							if (SELDAZOHelpers.IsStringITypedObject(att))
							{
								allConditions.Add($"{att.Name} like \"%\" + &{varName} + \"%\"");
							}
							else
							{
								allConditions.Add($"{att.Name}.ToString() like \"%\" + &{varName} + \"%\"");
							}
						}
					}
				}
				return string.Join(" or ", allConditions.ToArray()) + " when not &" + varName + ".IsEmpty()";
			}
			return null;
		}
	}
}
