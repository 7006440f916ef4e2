/*
 * Checks a pattern instance's settings before generation and reports each problem found to the
 * shared OutputMessages. The checks cover primary key columns, edit modes, advanced filters,
 * conditions, control and action names, business component references, variables, SDT references
 * and contextual help values. Each method walks the instance's element tree with XPath-style
 * selections and casts element attributes to PropertiesObject to read values by key. Most methods
 * return a bool that the caller can combine. The class also depends on members of the partial
 * class declared elsewhere, such as HasRowSelectionActions, HasWhiteSpaces, ValidateDescriptions
 * and the unsupportedTypes collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        private void WarnIfPKIsNotInGrid(GarroTixInstance instance, GarroTixSettings settings, OutputMessages output)
        {
            // True when the Update layout or the Delete layout is anything other than "InGrid".
            // When true, every work-with is checked; when false, only those with row selection
            // actions are checked.
            bool isUpdateOrDeleteInGrid = settings.StandardActions.Update.Layout != "InGrid" ||
                                         settings.StandardActions.Delete.Layout != "InGrid";
            // The primary key checked for top-level work-withs always comes from the instance's
            // parent transaction.
            Transaction trn = instance.ParentObject;
            foreach (WorkWithElement workWith in instance.AllWorkWiths())
            {
                if (isUpdateOrDeleteInGrid || HasRowSelectionActions(workWith))
                {
                    // Reset for each work-with, so the multiple-delete message depends only on
                    // this work-with's own gaps.
                    bool missingPKAtts = false;
                    foreach (TransactionAttribute trnAtt in trn.Structure.Root.PrimaryKey)
                    {
                        // A grid defined by an Attributes element is checked by attribute name and
                        // UseInWorkWith. A grid defined by layout content is checked only for
                        // presence among its layout variables. A work-with with neither is not
                        // checked at all.
                        if (workWith.Attributes != null)
                        {
                            AttributeElement attributeElement = workWith.Attributes.Attributes.FirstOrDefault(att => att.AttributeName == trnAtt.Attribute.Name);
                            if (attributeElement == null)
                            {
                                // Each missing key attribute gets its own message. For a key (A,
                                // B) with only A listed, one error names B.
                                output.Add(new OutputError(string.Format(Messages.PKAttributeMustBeInWW, trnAtt.Name, workWith.Description, trn.Name), MessageLevel.Error));
                                missingPKAtts = true;
                            }
                            else if (!attributeElement.UseInWorkWith)
                            {
                                output.Add(new OutputError(string.Format(Messages.PKAttributeMustHaveUseInWorkWith, trnAtt.Name, workWith.Description, trn.Name), MessageLevel.Error));
                                missingPKAtts = true;
                            }
                        }
                        else if (workWith.LayoutContentElement != null)
                        {
                            LayoutVariableElement variableElement = workWith.LayoutContentElement.LayoutVariables.FirstOrDefault(att => att.AttributeName == trnAtt.Attribute.Name);
                            if (variableElement == null)
                            {
                                output.Add(new OutputError(string.Format(Messages.PKAttributeMustBeInWW, trnAtt.Name, workWith.Description, trn.Name), MessageLevel.Error));
                                missingPKAtts = true;
                            }
                        }
                    }
                    // Reported once per work-with after all key attributes are checked, no matter
                    // how many were missing.
                    if (missingPKAtts && workWith.Modes.MultipleDelete)
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleDeleteWillNotBeGeneratedMissingPK, trn.Name), MessageLevel.Error));
                    }
                }
            }
        
            // Same checks as above, but the key comes from each sub-work-with's related
            // transaction.
            foreach (SubWorkWithElement subWorkWith in instance.AllSubWorkWiths())
            {
                if (isUpdateOrDeleteInGrid || HasRowSelectionActions(subWorkWith))
                {
                    Transaction relTrn = subWorkWith.RelatedTransaction;
                    // Sub-work-withs with no related transaction are skipped silently.
                    if (relTrn != null)
                    {
                        bool missingPKAtts = false;
                        foreach (TransactionAttribute trnAtt in relTrn.Structure.Root.PrimaryKey)
                        {
                            if (subWorkWith.Attributes != null)
                            {
                                AttributeElement attributeElement = subWorkWith.Attributes.Attributes.FirstOrDefault(att => att.AttributeName == trnAtt.Attribute.Name);
                                if (attributeElement == null)
                                {
                                    output.Add(new OutputError(string.Format(Messages.PKAttributeMustBeInWW, trnAtt.Name, subWorkWith.Description, trn.Name), MessageLevel.Error));
                                    missingPKAtts = true;
                                }
                                else if (!attributeElement.UseInWorkWith)
                                {
                                    output.Add(new OutputError(string.Format(Messages.PKAttributeMustHaveUseInWorkWith, trnAtt.Name, subWorkWith.Description, trn.Name), MessageLevel.Error));
                                    missingPKAtts = true;
                                }
                            }
                            else if (subWorkWith.LayoutContentElement != null)
                            {
                                LayoutVariableElement variableElement = subWorkWith.LayoutContentElement.LayoutVariables.FirstOrDefault(att => att.AttributeName == trnAtt.Attribute.Name);
                                if (variableElement == null)
                                {
                                    output.Add(new OutputError(string.Format(Messages.PKAttributeMustBeInWW, trnAtt.Name, subWorkWith.Description, trn.Name), MessageLevel.Error));
                                    missingPKAtts = true;
                                }
                            }
                        }
                        if (missingPKAtts && subWorkWith.Modes.MultipleDelete)
                        {
                            output.Add(new OutputError(string.Format(Messages.MultipleDeleteWillNotBeGeneratedMissingPK, trn.Name), MessageLevel.Error));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first problem found, so later elements are not checked in that run.
        /// Only the unsupported-column step reports several messages before returning.
        /// </summary>
        private bool ValidateEditMode(PatternInstance instance, GarroTixSettings settings, bool hasSmoothUX, OutputMessages output)
        {
            // Without smooth UX, a single element using PopUp, Master Detail or Inline stops
            // validation here, before any Inline-specific rules are applied.
            if (!hasSmoothUX)
            {
                //make sure Popup and Master-Detail aren't being used
                foreach (PatternInstanceElement ww in ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//workWith | //subWorkWith"))
                {
                    string editMode = ((PropertiesObject)ww.Attributes)["EditMode"].ToString();
                    if (editMode == "PopUp" ||
                        editMode == "Master Detail" ||
                        editMode == "Inline")
                    {
                        output.Add(new OutputError(Messages.PopupTwoPaneOnlyIfSmooth, MessageLevel.Warning, new PatternElementPosition(ww)));
                        return false;
                    }
                }
            }

            // The Inline rules below are applied only to elements whose EditMode is exactly
            // "Inline". All other elements pass through this loop unchanged.
            foreach (PatternInstanceElement ww in ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//workWith | //subWorkWith"))
            {
                if (((PropertiesObject)ww.Attributes)["EditMode"].ToString() == "Inline")
                {
                    Transaction trn = null;
                    // A work-with edits the instance's parent transaction. A sub-work-with edits
                    // the transaction in its relatedTransaction property. For any other element
                    // type, trn stays null and the business component check fails.
                    if (ww.Type == "WorkWith")
                    {
                        trn = instance.Parent as Transaction;
                    }
                    else if (ww.Type == "SubWorkWith")
                    {
                        trn = ((PropertiesObject)ww.Attributes).GetPropertyValue<Transaction>("relatedTransaction");
                    }

                    if (trn == null || !((PropertiesObject)trn).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        output.Add(new OutputError(Messages.EditModeInlineOnlyForBusinessComponents, MessageLevel.Warning, new PatternElementPosition(ww)));
                        return false;
                    }

                    // Inline editing needs a plain column list: an Attributes child must exist and
                    // no LayoutContent child may be present.
                    var gridColumns = ww.Children.FirstOrDefault(c => c.Type == "Attributes");
                    var layoutContent = ww.Children.FirstOrDefault(c => c.Type == "LayoutContent");

                    //Inline editMode support currently limited to standard grids
                    if (gridColumns == null || layoutContent != null)
                    {
                        output.Add(new OutputError(Messages.EditModeInlineOnlyInStandardGrids, MessageLevel.Warning, new PatternElementPosition(ww)));
                        return false;
                    }

                    // Collects the key attributes that have no matching "Attribute" column.
                    // Children of other types are ignored by the name test. If the grid has no
                    // children, All is true for every key attribute, so the whole key is reported.
                    // For key (A, B) with columns A and a variable, the message lists "B".
                    var pkAtriblist = trn.Structure.Root.PrimaryKey.Where(tAtt => gridColumns.Children.All(ga => ga.Type != "Attribute" || ((PropertiesObject)ga.Attributes).GetPropertyValue<Attribute>("attribute").Name != tAtt.Attribute.Name));
                    if (pkAtriblist.Any())
                    {
                        output.Add(new OutputError(string.Format(Messages.PKAttributeMustBeInWWForInlineEditMode,  string.Join(", ", pkAtriblist.Select(a => a.Attribute.Name))), MessageLevel.Warning, new PatternElementPosition(ww)));
                        return false;
                    }

                    // All unsupported columns are reported, each at its own column's position,
                    // before returning.
                    var unsupportedColumns = gridColumns.Children.Where(col => IsUnsupportedType(col));
                    if (!unsupportedColumns.IsEmpty())
                    {
                        foreach (var col in unsupportedColumns)
                        {
                            output.Add(new OutputError(string.Format(Messages.EditModeInlineUnsupportedColumn, ((PropertiesObject)col.Attributes).GetPropertyValue<Attribute>("attribute").Name), MessageLevel.Warning, new PatternElementPosition(col)));
                        }
                        return false;
                    }

                    // First throws if the element has no "Modes" child. The Update and Delete
                    // flags are read from that child and compared with the layout of the matching
                    // standard action.
                    if (((PropertiesObject)ww.Children.First(c => c.Type == "Modes").Attributes).GetPropertyValue<bool>("Update") && settings.StandardActions.Update.Layout != "InGrid")
                    {
                        output.Add(new OutputError(Messages.InlineUpdateActionNotSupportedOutsideGrid, MessageLevel.Warning, new PatternElementPosition(ww)));
                        return false;
                    }
                    if (((PropertiesObject)ww.Children.First(c => c.Type == "Modes").Attributes).GetPropertyValue<bool>("Delete") && settings.StandardActions.Delete.Layout != "InGrid")
                    {
                        output.Add(new OutputError(Messages.InlineDeleteActionNotSupportedOutsideGrid, MessageLevel.Warning, new PatternElementPosition(ww)));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only "Attribute" columns can be unsupported. The attribute's type is looked up in the
        /// unsupportedTypes collection, so variable or other column kinds always pass.
        /// </summary>
        private bool IsUnsupportedType(PatternInstanceElement col)
        {
            return col.Type == "Attribute" &&
                unsupportedTypes.Contains(
                    ((PropertiesObject)col.Attributes).GetPropertyValue<Attribute>("attribute").Type);
        }

        private bool ValidateAdvancedFilters(PatternInstance instance, bool hasSmoothUX, OutputMessages output)
        {
            // Any AdvancedFilters element anywhere in the instance is enough to fail when smooth
            // UX is off.
            if (!hasSmoothUX && !((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//AdvancedFilters").IsEmpty())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth));
                return false;
            }

            return true;
        }

        private bool ValidateConditions(PatternInstance instance, OutputMessages output)
        {
            // When this build-process check returns true, condition validation is skipped entirely
            // and the method reports success.
            if (K2BESBuildProcess.ShouldUpdateEntityServicesResourcesOrRelatedResources(instance.Model))
            {
                return true;
            }

            // One Procedure built from the model is shared by every helper call below, so it is
            // not recreated for each element.
            var procedure = new Procedure(instance.Model);
            bool valid = true;
            foreach (PatternInstanceElement ww in ((PatternInstancePart)instance.PatternPart).RootElement
                .SelectElements("//workWith | //subWorkWith"))
            {
                // The non-short-circuit &= runs every helper even after a failure, so all
                // condition errors are reported in one pass.
                valid &= ConditionsHelper.ValidateGridElementConditions(ww, procedure, "conditions", output);
                valid &= ConditionsHelper.ValidateActionsConditions(ww, procedure, output);
            }

            // General and parallel-transaction elements have no grid conditions, so only their
            // action conditions are checked.
            foreach (PatternInstanceElement ww in ((PatternInstancePart)instance.PatternPart).RootElement
                .SelectElements("//general | //paralelTransaction"))
            {
                valid &= ConditionsHelper.ValidateActionsConditions(ww, procedure, output);
            }

            return valid;
        }

        private bool ValidateControlNames(PatternInstance instance, OutputMessages output, bool isGeneratingResponsive)
        {
            bool valid = true;
            // Line separator ids are checked only when generating responsive output. Otherwise the
            // method returns true without looking.
            if (isGeneratingResponsive)
            {
                foreach (PatternInstanceElement ww in ((PatternInstancePart)instance.PatternPart).RootElement
                    .SelectElements("//lineSeparator | //lineSeparatorFilters"))
                {
                    string controlName = ((PropertiesObject)ww.Attributes).GetPropertyValue<string>("id");
                    if (HasWhiteSpaces(controlName))
                    {
                        output.Add(new OutputError(Messages.LineSeparatorIdCannotContainSpaces, new PatternElementPosition(ww)));
                        valid = false;
                    }
                }
            }
            return valid;
        }
        private static bool ValidateBusinessComponents(PatternInstance instance, OutputMessages output)
        {
            bool valid = true;
            // The selection runs on the pattern part itself rather than on its root element. Every
            // businessComponent element is checked, and each failing one is reported.
            var selectElements = ((PatternInstancePart)instance.PatternPart).SelectElements(string.Format("//{0}", "businessComponent"));

            foreach (var ww in selectElements)
            {
                Transaction trn = ((PropertiesObject)ww.Attributes).GetPropertyValue<Transaction>("transaction");
                // A missing transaction and a transaction whose business component property is
                // false get the same message.
                if (trn == null || !((PropertiesObject)trn).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))

                {
                    output.Add(new OutputError(Messages.BCVariableNotBasedOnBCTransaction, new PatternElementPosition(ww)));
                    valid = false;
                }
            }
            return valid;
        }

        private bool ValidateActionNames(PatternInstance instance, OutputMessages output)
        {
            bool valid = true;
            foreach (PatternInstanceElement action in ((PatternInstancePart)instance.PatternPart).RootElement
                .SelectElements("//action"))
            {
                string actionName = ((PropertiesObject)action.Attributes).GetPropertyValue<string>("name");
                // A custom action is rejected when its name matches a standard action and that
                // action's mode is enabled for the same owner. Short-circuiting means the modes
                // element is looked up only for standard names.
                if (LanviRa.Utils.StandardAction.IsStandard(actionName) &&
                    ((PropertiesObject)GetRelatedModesElement(action).Attributes).GetPropertyValue<bool>(actionName))
                {
                    output.Add(new OutputError(string.Format(Messages.ActionIsBeingGeneratedByLanviRa, actionName), new PatternElementPosition(action)));
                    valid = false;
                }

                // Checked on its own, so one action can produce both messages.
                if (HasWhiteSpaces(actionName))
                {
                    output.Add(new OutputError(Messages.WhitespaceInActionName, new PatternElementPosition(action)));
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Finds the modes element that belongs to the action's grandparent element. Work-with and
        /// sub-work-with owners use a "Modes" child; general and parallel-transaction owners use a
        /// "TabularModes" child. Any other owner type, or an owner without that child, yields null.
        /// </summary>
        private PatternInstanceElement GetRelatedModesElement(PatternInstanceElement action)
        {
            switch (action.Parent.Parent.Type)
            {
                case "WorkWith":
                case "SubWorkWith":
                    return action.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Modes");

                case "General":
                case "ParalelTransaction":
                    return action.Parent.Parent.Children.FirstOrDefault(c => c.Type == "TabularModes");
            }

            return null;
        }

        private bool ValidateVariables(PatternInstance instance, OutputMessages output)
        {
            bool valid = true;
            IBaseCollection<PatternInstanceElement> filterAttributeElements = ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//filterAttribute");
            IBaseCollection<PatternInstanceElement> variableElements = ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//variable");

            // Variables and filter attributes are merged so that both go through the same name and
            // description checks.
            IBaseCollection<PatternInstanceElement> allVariables = new BaseCollection<PatternInstanceElement>();
            allVariables.AddRange(variableElements);
            allVariables.AddRange(filterAttributeElements);

            foreach (PatternInstanceElement variable in allVariables)
            {
                //If BasedOn element is defined no need to validate the attribute
                if (((PropertiesObject)variable.Attributes).GetPropertyValue<KBObject>("basedOn") == null)
                {
                    //Search the attribute
                    string attName = ((PropertiesObject)variable.Attributes).GetPropertyValue<string>("name");
                    // Only elements without a basedOn object must name an attribute that exists in
                    // the model. Each missing name is reported.
                    if (Attribute.Get(instance.Model, attName) == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.AttributeNotFoundInModel, attName), new PatternElementPosition(variable)));
                        valid = false;
                    }
                }
            }
            // The && short-circuits: if any name failed above, descriptions are not validated and
            // no description messages appear. Attribute descriptions are likewise skipped when
            // variable descriptions fail.
            valid = valid && ValidateDescriptions(allVariables, "Variable", output);
            IBaseCollection<PatternInstanceElement> attributes = ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//attribute");
            valid = valid && ValidateDescriptions(attributes, "Attribute", output);
            return valid;
        }
        /// <summary>
        /// The incoming result is returned unless a problem is found, so a false value passed in
        /// stays false. The method can only lower it.
        /// </summary>
        private static bool ValidateSDT(PatternInstance instance, OutputMessages output, bool result)
        {
            //Validate SDT existance in kb 
            var sdt = ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//sdt");
            foreach (PatternInstanceElement sdtElement in sdt)
            {
                // A null "SDT" value means no SDT object is linked. The warning then names the
                // element by its "name" value.
                if (((PropertiesObject)sdtElement.Attributes)["SDT"] == null)
                {
                    output.Add(new OutputError(string.Format(Messages.SDTDefinitionNoFoundInKB, ((PropertiesObject)sdtElement.Attributes)["name"].ToString()), MessageLevel.Warning, new PatternElementPosition(sdtElement)));
                    result = false;
                }
            }
            return result;
        }

        private static bool ValidateContextHelpValues(PatternInstance instance, OutputMessages output)
        {
            bool valid = true;
            var selectElements = ((PatternInstancePart)instance.PatternPart).RootElement.SelectElements("//@contextualHelpValue");

            foreach (var ww in selectElements)
            {
                // Empty or null-string values are allowed. Only non-empty values must pass the
                // model-aware string validation, and each failing element gets a warning.
                if (!string.IsNullOrEmpty(((PropertiesObject)ww.Attributes)["contextualHelpValue"].ToString()) && !Jalnora.SELDAZO.Common.Helpers.Helpers.ValidateStringValue(((PropertiesObject)ww.Attributes)["contextualHelpValue"].ToString(), instance.Model))
                {
                    output.Add(new OutputError(Messages.ContextHelpMustBeInQuotes, MessageLevel.Warning, new PatternElementPosition(ww)));
                    valid = false;
                }
            }
            return valid;
        }
    }
}
