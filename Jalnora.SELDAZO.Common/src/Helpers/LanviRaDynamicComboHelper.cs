/*
 * Generates GeneXus-style source text for a dynamic combo box control into a caller-supplied
 * StringBuilder, and lists the variable definitions that text relies on. The set-values generators
 * loop over attributes, optionally inside an outer loop grouped by a category attribute, or over a
 * data provider's output. Each row fills an item variable that is added to a values collection,
 * and the control's SetValues is called once at the end. The initialization method sets the
 * control's text properties and then runs the set-values subroutine by name. The modal helpers
 * emit Case branches keyed on a create-item origin value, so callers must place them inside a Do
 * Case block. The variable names passed to GetVariableDefinitions must match those given to the
 * generators.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class LanviRaDynamicComboHelper
    {
        /// <summary>
        /// Property and event names of the combo user control.
        /// </summary>
        public static class UserControlConstants
        {
            public const string K2BExtendedComboUCDescription = "Dynamic Combo Box LanviRa";

            public const string IncludeSearchProperty = "IncludeSearch";
            public const string EnableAddItemProperty = "EnableAddItem";
            public const string IncludeEmptyItemProperty = "IncludeEmptyItem";
            public const string EmptyItemTextProperty = "EmptyItemText";
            public const string NoResultsFoundTextProperty = "NoResultsFoundText";
            public const string SearchFieldPlaceHolder = "SearchFieldPlaceholder";
            public const string AddItemCaption = "AddItemCaption";

            public const string CreateItemEvent = "CreateItem";
            public const string ComboboxValueChangedEvent = "ComboboxValueChanged";
        }

        /// <summary>
        /// The values SDT name serves two purposes: it detects data providers that already return
        /// combo values, and it types the generated variables. Joined with the item name and a dot
        /// it gives the element type "K2BT_ExtendedControlValues.Item".
        /// </summary>
        public static class SDTNames
        {
            public const string ValuesSDTName = "K2BT_ExtendedControlValues";
            public const string ValuesSDTCollectionItemName = "Item";

            public const string DescriptionField = "description";
            public const string ValueField = "value";
        }

        public static class ProcedureNames
        {
            public const string GetDescriptionFromValueProcedureName = "K2BT_GetValueFromExtendedControlValuesSDT";
        }

        /// <summary>
        /// The generated branch closes the modal only when the program-name variable equals the
        /// new-item component's qualified name. A cancel raised by a different component with the
        /// same origin value therefore leaves the modal open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendModalCancelledCode(StringBuilder sb, string programNameVariableName, string createItemOriginVariableName, KBObject newItemComponent,
            string modalWindowControlName, string webComponentControlName, string createItemOriginValue)
        {
            sb.AppendLine("Case &" + createItemOriginVariableName + " = !\"" + createItemOriginValue + "\"");
            sb.AppendLine("If &" + programNameVariableName + " = !\"" + newItemComponent.QualifiedName + "\"");
            ModalWindowHelper.AppendCloseModalCode(sb, modalWindowControlName, webComponentControlName);
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Uses the same Case/If guard as the cancelled branch. The set-values subroutine runs
        /// before the new key is assigned, so the combo's list is reloaded to include the new
        /// record before it is selected, and the modal is closed last.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendModalConfirmedCode(StringBuilder sb, string programNameVariableName, string primaryKeyCollectionVariableName,
            string createItemOriginVariableName, KBObject newItemComponent, string setValuesSubroutine,
            string modalWindowControlName, string webComponentControlName, string attVarName, string createItemOriginValue)
        {
            sb.AppendLine("Case &" + createItemOriginVariableName + " = !\"" + createItemOriginValue + "\"");
            sb.AppendLine("If &" + programNameVariableName + " = !\"" + newItemComponent.QualifiedName + "\"");
            sb.AppendLine("Do " + setValuesSubroutine);
            // The guard leaves the combo's current value untouched when the component returned no
            // keys. Only Item(1), the first entry of the 1-based collection, is used, so a
            // composite key contributes just its first attribute's value.
            sb.AppendLine("If &" + primaryKeyCollectionVariableName + ".Count > 0");
            sb.AppendLine(attVarName + ".SetValue(&" + primaryKeyCollectionVariableName + ".Item(1).AttributeValue.ToString().Trim())");
            sb.AppendLine("EndIf");
            ModalWindowHelper.AppendCloseModalCode(sb, modalWindowControlName, webComponentControlName);
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Transactions that have an EntityServices pattern instance ignore webComponentParameters.
        /// Their parameters are rebuilt from the transaction's first signature and their context is
        /// switched to modal return. Any other component receives the caller's parameter string
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendCreateItemCode(StringBuilder sb, string createItemOriginVariableName, string createItemOriginValue,
            string modalWindowControlName, string modalWebComponentControlName, KBObject webComponent, string webComponentParameters)
        {
            string parameters = webComponentParameters;
            if (webComponent is Transaction && PatternInstance.Get(webComponent, K2BPattern.EntityServices.Guid) != null)
            {
                Transaction trn = webComponent as Transaction;
                // Each signature parameter is mapped in order: Mode becomes K2BTrnMode.Insert, an
                // attribute-based variable becomes nullvalue of that attribute, a numeric
                // parameter becomes 0, and anything else becomes an empty string literal. For
                // example, a signature (Mode, &CountryId based on CountryId) yields
                // "K2BTrnMode.Insert, nullvalue(CountryId)". First() throws when the transaction
                // has no signature.
                parameters = string.Join(", ", trn.GetSignatures().First().Parameters.Select(p =>
                {
                    if (p.Name == "Mode")
                    {
                        return "K2BTrnMode.Insert";
                    }
                    if ((p.Object as Variable)?.AttributeBasedOn != null)
                    {
                        return "nullvalue(" + (p.Object as Variable)?.AttributeBasedOn?.Name + ")";
                    }
                    if (p.Object.Type == eDBType.NUMERIC)
                    {
                        return "0";
                    }
                    return "!\"\"";
                }));

                // These three lines get the stored context, change its ReturnMode and store it
                // again, so they must keep this order. Without the Set call, the change stays on
                // the local &TrnContext.
                sb.AppendLine("K2BGetTrnContextByName.Call(!\"" + trn.QualifiedNameString + "\", &TrnContext)");
                sb.AppendLine("&TrnContext.ReturnMode = K2BTrnReturnMode.Modal");
                sb.AppendLine("K2BSetTrnContextByName.Call(!\"" + trn.QualifiedNameString + "\", &TrnContext)");
            }
            ModalWindowHelper.AppendOpenModalEventCode(sb, createItemOriginVariableName, createItemOriginValue, modalWindowControlName, modalWebComponentControlName, webComponent, parameters, string.Empty);
        }

        /// <summary>
        /// Returns false for a null data provider or a missing OutputSDT reference, because the
        /// null-conditional chain then compares null with the name. Otherwise it is true only when
        /// the referenced object's Name equals the values SDT name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool DataProviderOutputIsDynamicComboSDT(DataProvider dp)
        {
            return dp?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model).Name == SDTNames.ValuesSDTName;
        }

        /// <summary>
        /// Drops null attributes but keeps the order descriptions, values, images, details,
        /// trailing text. The result is evaluated lazily.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IEnumerable<Attribute> GetAttributesForDefinedByClause(
            Attribute itemDescriptions, Attribute itemValues, Attribute itemImages,
            Attribute itemDetails, Attribute itemTrailingText)
        {
            return new List<Attribute> { itemDescriptions, itemValues, itemImages, itemDetails, itemTrailingText }
                .Where(a => a != null);
        }

        /// <summary>
        /// Emits only the subroutine body, without Sub/EndSub lines. The values collection is reset
        /// first, so repeated runs replace the list instead of appending to it. With a category
        /// attribute, an outer loop builds one category item per category and fills its items
        /// collection in the inner loop. Without one, items go straight into the values collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GenerateSetValuesSubroutineForDatasourceAttributes(StringBuilder sb,
            Attribute itemCategory, Attribute itemDescriptions, Attribute itemValues, Attribute itemDetails, Attribute itemImages, Attribute itemTrailingText,
            IEnumerable<string> foreachConditions, bool sortDescriptions,
            string dynamicComboValues, string dynamicComboCategoryValue, string dynamicComboValue, string attVarControlName)
        {
            sb.AppendLine("&" + dynamicComboValues + " = new()");

            string itemsCollectionName;
            if (itemCategory != null)
            {
                // Makes the inner Add target the current category's children. The leading "&" is
                // added later, producing for instance &CategoryValue.items.Add(&Value).
                itemsCollectionName = dynamicComboCategoryValue + ".items";

                sb.AppendLine("For Each");
                sb.AppendLine("Order " + itemCategory.Name);
                // Gives the outer loop every non-null item attribute in its Defined by clause,
                // because Order names only the category attribute.
                sb.AppendLine("Defined by " + string.Join(" ", GetAttributesForDefinedByClause(itemDescriptions, itemValues, itemImages, itemDetails, itemTrailingText).Select(a => a.Name)));

                // A new category item is created on each outer iteration, so every category starts
                // with an empty items collection.
                sb.AppendLine("&" + dynamicComboCategoryValue + " = new()");
                sb.AppendLine("&" + dynamicComboCategoryValue + ".description = " + itemCategory.Name + ".ToString().Trim()");
            }
            else
            {
                itemsCollectionName = dynamicComboValues;
            }

            // Sorting by description happens only when it is requested and a description attribute
            // exists. Otherwise no order clause is written.
            sb.AppendLine("For Each");
            if (sortDescriptions && itemDescriptions != null)
            {
                sb.AppendLine("order " + itemDescriptions.Name);
            }

            // Each condition is written verbatim as its own where line. An empty sequence leaves
            // the loop unfiltered.
            foreach (string condition in foreachConditions)
            {
                sb.AppendLine("where " + condition);
            }

            // Each row starts from a fresh item, so fields left unset for a row do not inherit
            // values from the previous row.
            sb.AppendLine("&" + dynamicComboValue + " = new()");
            if (itemValues != null)
            {
                sb.AppendLine("&" + dynamicComboValue + ".value = " + itemValues.Name + ".ToString().Trim()");
            }
            // The description falls back to the value attribute, so a source that has only values
            // still shows text. With neither attribute set, the description is never assigned.
            if (itemDescriptions != null)
            {
                sb.AppendLine("&" + dynamicComboValue + ".description = " + itemDescriptions.Name + ".ToString().Trim()");
            }
            else if (itemValues != null)
            {
                sb.AppendLine("&" + dynamicComboValue + ".description = " + itemValues.Name + ".ToString().Trim()");
            }
            if (itemDetails != null)
            {
                sb.AppendLine("&" + dynamicComboValue + ".detail = " + itemDetails.Name + ".ToString().Trim()");
            }
            if (itemTrailingText != null)
            {
                sb.AppendLine("&" + dynamicComboValue + ".trailingText = " + itemTrailingText.Name + ".ToString().Trim()");
            }
            if (itemImages != null)
            {
                // if image is an Image, we need to assign it its URI
                if (EDBTypeHelper.IsImageDataType(itemImages.Type))
                {
                    sb.AppendLine("&" + dynamicComboValue + ".imageUrl = " + itemImages.Name + ".ImageURI");
                }
                else
                {
                    sb.AppendLine("&" + dynamicComboValue + ".imageUrl = " + itemImages.Name + ".ToString().Trim()");
                }
            }
            sb.AppendLine("&" + itemsCollectionName + ".Add(&" + dynamicComboValue + ")");
            sb.AppendLine("EndFor");

            // The outer EndFor follows the inner one, and each category is added only after its
            // items have been filled.
            if (itemCategory != null)
            {
                sb.AppendLine("&" + dynamicComboValues + ".Add(&" + dynamicComboCategoryValue + ")");
                sb.AppendLine("EndFor");
            }

            // SetValues is called once, after all loops, with the complete collection.
            sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
        }

        /// <summary>
        /// When the data provider already outputs the combo SDT, its result is assigned directly.
        /// Otherwise the output is iterated and each named field is mapped onto a combo item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GenerateSetValuesSubroutineForDatasourceDataProvider(StringBuilder sb,
            string dynamicComboValues, string dynamicComboValue, string attVarControlName, DataProvider dp, string parameters,
            string dataProviderOutputItemVariableName, string dataProviderItemValues, string dataProviderItemDescriptions,
            string dataProviderItemDetails, string dataProviderItemTrailingText, string dataProviderItemImages, KBModel model)
        {
            if (DataProviderOutputIsDynamicComboSDT(dp))
            {
                // A null parameters value produces an empty argument list, Udp().
                sb.AppendLine("&" + dynamicComboValues + " = " + dp.QualifiedNameString + ".Udp(" + parameters?.ToString()?.Trim() + ")");
                sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
            }
            else
            {
                // The output SDT is needed only further down, to look up the image field's type.
                SDT dataProviderOutputSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                sb.AppendLine("&" + dynamicComboValues + " = new()");
                sb.AppendLine("For &" + dataProviderOutputItemVariableName + " in " + dp.QualifiedName + ".Udp(" + parameters?.ToString()?.Trim() + ")");
                sb.AppendLine("&" + dynamicComboValue + " = new()");
                // Each mapping is emitted only when its field name is non-empty. Unlike the
                // attribute source, the description does not fall back to the value field.
                if (!string.IsNullOrEmpty(dataProviderItemValues))
                {
                    sb.AppendLine("&" + dynamicComboValue + ".value = &" + dataProviderOutputItemVariableName + "." + dataProviderItemValues + ".ToString().Trim()");
                }
                if (!string.IsNullOrEmpty(dataProviderItemDescriptions))
                {
                    sb.AppendLine("&" + dynamicComboValue + ".description = &" + dataProviderOutputItemVariableName + "." + dataProviderItemDescriptions + ".ToString().Trim()");
                }
                if (!string.IsNullOrEmpty(dataProviderItemDetails))
                {
                    sb.AppendLine("&" + dynamicComboValue + ".detail = &" + dataProviderOutputItemVariableName + "." + dataProviderItemDetails + ".ToString().Trim()");
                }
                if (!string.IsNullOrEmpty(dataProviderItemTrailingText))
                {
                    sb.AppendLine("&" + dynamicComboValue + ".trailingText = &" + dataProviderOutputItemVariableName + "." + dataProviderItemTrailingText + ".ToString().Trim()");
                }
                if (!string.IsNullOrEmpty(dataProviderItemImages))
                {
                    // if image is an Image, we need to assign its URI
                    if (EDBTypeHelper.IsImageDataType((dataProviderOutputSDT.SDTStructure.Root.GetItem(dataProviderItemImages) as SDTItem).Type))
                    {
                        sb.AppendLine("&" + dynamicComboValue + ".imageUrl = &" + dataProviderOutputItemVariableName + "." + dataProviderItemImages + ".ImageURI");
                    }
                    else
                    {
                        sb.AppendLine("&" + dynamicComboValue + ".imageUrl = &" + dataProviderOutputItemVariableName + "." + dataProviderItemImages + ".ToString().Trim()");
                    }
                }
                sb.AppendLine("&" + dynamicComboValues + ".Add(&" + dynamicComboValue + ")");
                sb.AppendLine("EndFor");
                sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
            }
        }

        /// <summary>
        /// Assigns the four text properties between double quotes exactly as given, then runs the
        /// set-values subroutine. setValuesSubName must name a subroutine whose body came from one
        /// of the set-values generators.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendLanviRaDynamicComboInitialization(StringBuilder sb, string setValuesSubName, string attVarControlName, string emptyItemText,
            string noResultsFoundText, string addItemCaption, string searchFieldPlaceholder)
        {
            sb.AppendLine(attVarControlName + ".EmptyItemText = \"" + emptyItemText + "\"");
            sb.AppendLine(attVarControlName + ".NoResultsFoundText = \"" + noResultsFoundText + "\"");
            sb.AppendLine(attVarControlName + ".AddItemCaption = \"" + addItemCaption + "\"");
            sb.AppendLine(attVarControlName + ".SearchFieldPlaceholder = \"" + searchFieldPlaceholder + "\"");
            // The items are loaded after the texts are set, within the same generated block.
            sb.AppendLine("Do " + setValuesSubName);
        }

        /// <summary>
        /// The values and single-value variables are always yielded. A category variable is added
        /// only for the "Attributes" source with a non-null category. A data-provider item variable
        /// is added only for the "DataProvider" source, and only when its output is not the combo
        /// SDT. Any other dataSourceFrom string yields just the first two definitions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IEnumerable<VariableDefinition> GetVariableDefinitions(KBModel model,
            string valueVariableName, string valuesVariableName, string categoryValueVariableName,
            string sourceDPItemVariablename,
            string dataSourceFrom, string controlInfoCategory, DataProvider dp)
        {
            yield return new VariableDefinition(valuesVariableName)
            {
                SdtType = SDTNames.ValuesSDTName
            };

            yield return new VariableDefinition(valueVariableName)
            {
                SdtType = SDTNames.ValuesSDTName + "." + SDTNames.ValuesSDTCollectionItemName
            };

            if (dataSourceFrom == "Attributes" && controlInfoCategory != null)
            {
                // The category variable uses the same item type, because a category is itself an
                // item carrying a description and an items collection.
                yield return new VariableDefinition(categoryValueVariableName)
                {
                    SdtType = SDTNames.ValuesSDTName + "." + SDTNames.ValuesSDTCollectionItemName
                };
            }

            if (dataSourceFrom == "DataProvider")
            {
                SDT comboValuesSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
                if (comboValuesSDT.QualifiedNameString == LanviRaDynamicComboHelper.SDTNames.ValuesSDTName)
                {
                    // The sequence ends here because the direct assignment generated for this case
                    // needs no loop variable.
                    yield break;
                }

                // When the root is a collection, the loop variable is typed from the root
                // structure level. Otherwise it is typed from the SDT object itself.
                if (comboValuesSDT.SDTStructure.Root.IsCollection)
                {
                    yield return new VariableDefinition(sourceDPItemVariablename, comboValuesSDT.SDTStructure.Root);
                }
                else
                {
                    yield return new VariableDefinition(sourceDPItemVariablename, comboValuesSDT);
                }
            }
        }
    }
}
