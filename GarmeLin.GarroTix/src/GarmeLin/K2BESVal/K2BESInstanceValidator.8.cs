/*
 * Validation checks run over a pattern instance, each reading the element tree through XPath-style
 * queries or the typed instance model. The bool checks add an error and return false; most stop at
 * the first problem found, while the empty-group check reports every offender before returning.
 * The Warn methods only append warnings, some with a help link, and never fail validation. Several
 * checks take a responsive-generation flag and only apply in one mode. Elements are located for
 * messages by resolving the pattern root from PatternId and then the descendant element.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Diagnostics;
using Artech.Common.IO;
using Artech.Common.Location;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Collections;
using GarmeLin.GarroTix;

namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        /// <summary>
        /// Fails at the first component-like element whose code is missing, so later missing codes
        /// go unreported until this one is fixed.
        /// </summary>
        private bool ValidateComponentCodes(PatternInstance instance, OutputMessages output)
        {
            string code;

            // The union path makes one pass over every general, parallel transaction, sub work
            // with, user defined, history and component group element at any depth.
            foreach (PatternInstanceElement component in instance.SelectElements("//general|//paralelTransaction|//subWorkWith|//userDefined|//historyComponent|//components"))
            {
                // A null property and an empty string are both treated as missing.
                if (string.IsNullOrEmpty(code = (string)component.Properties["code"]))
                {
                    output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_MISSING_COMPONENT_CODE, code), MessageLevel.Error, new PatternElementPosition(component)));
                    return false;
                }
            }

            return true;
        }

        private bool ValidateNonEmptyComponents(PatternInstance instance, OutputMessages output)
        {
            // The query is lazy, so it is evaluated once by IsEmpty and again by the loop. A group
            // counts as empty only when it has no descendant elements at all.
            IEnumerable<PatternInstanceElement> emptyComponents = instance.SelectElements(".//components").Where(pie => pie.SelectElements(".//*").Count() == 0);
            if (emptyComponents.IsEmpty())
                return true;

            // Every empty group gets its own error, rather than only the first.
            foreach (PatternInstanceElement emptyComponent in emptyComponents)
                output.Add(new OutputError(Constants.INSTANCE_VALIDATOR_INVALID_ENTITY_MANAGER_COMPONENT, MessageLevel.Error, new PatternElementPosition(emptyComponent)));

            return false;
        }

        private bool ValidateUniqueUrlTabs(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
        {
            // Outside responsive generation any number of URL-coded tabs is accepted.
            if (!isGeneratingResponsive)
                return true;
            foreach (PatternInstanceElement entityManager in instance.SelectElements("//entityManager[@componentsUIGeneration='DefinedInComponents']"))
            {
                // Only groups shown as tabs that also put their tab code in the URL are counted.
                // For example, three tab groups where two have tabCodeIncludedInURL True give a
                // count of 2, which fails; one such group passes.
                if (entityManager.SelectElements(".//components[@ComponentDistribution='Tabs' and @tabCodeIncludedInURL='True']").Count() > 1)
                {
                    output.Add(new OutputError(Constants.INSTANCE_VALIDATOR_MORE_TABS_WITHIN_COMPONENTGROUP, MessageLevel.Error, new PatternElementPosition(entityManager)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Codes only need to be unique within one entity manager; the same code under two entity
        /// managers is accepted.
        /// </summary>
        private bool ValidateUniqueComponentGroupCode(PatternInstance instance, OutputMessages output)
        {
            string code;

            foreach (PatternInstanceElement entityManager in instance.SelectElements("//entityManager"))
            {
                // Recreated per entity manager, which is what scopes uniqueness to it. Contains
                // uses default string equality, so "Main" and "main" are distinct codes.
                List<string> codes = new List<string>();
                foreach (PatternInstanceElement compGroup in entityManager.SelectElements(".//components"))
                {
                    if (!codes.Contains(code = ((string)(compGroup.Properties["code"])).ToString()))
                    {
                        codes.Add(code);
                    }
                    else
                    {
                        // The error points at the second group carrying the repeated code, not the
                        // first.
                        output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_DUPLICATE_COMPONENT_CODE, code), MessageLevel.Error, new PatternElementPosition(compGroup)));
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The warning depends on the design mode: responsive design warns about the single-panel
        /// generation mode, any other value warns about the one-panel-per-component mode. At most
        /// one warning is emitted, for the first matching entity manager in transaction order.
        /// </summary>
        private void WarnIfNestedComponentsInTabbedView(PatternInstance instance, GarroTixInstance esInstance, OutputMessages output)
        {
            // The comparison is against the exact display text of the property, so any other value
            // takes the non-responsive branch.
            if ((string)esInstance.Element.Properties["GenerateResponsiveDesign"] == "Responsive Web Design")
            {
                if (esInstance.Transactions.Any(trn => trn.EntityManagers.Any(em => em.UIGeneration == UIGeneration.OneUniquedWebPanel)))
                {
                    // The same predicate is applied again to fetch the first matching entity
                    // manager; the Any check above guarantees First finds one.
                    EntityManagerElement component = esInstance.Transactions.First(trn => trn.EntityManagers.Any(em => em.UIGeneration == UIGeneration.OneUniquedWebPanel)).EntityManagers.First(em => em.UIGeneration == UIGeneration.OneUniquedWebPanel);
                    output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_INVALID_RESPONSIVE_UI_GENERATION, (string)component.Element.Properties["Code"]), MessageLevel.Warning, new PatternElementPosition(instance.SelectPattern(Guid.Parse(PatternId)).SelectDescendant(component)), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21158", Constants.SIGNED_INCONSISTENCY_WIKI_PAGE_DESCR)));
                }
            }
            else if (esInstance.Transactions.Any(trn => trn.EntityManagers.Any(em => em.UIGeneration == UIGeneration.OneSeparateWebPanelPerComponent)))
            {
                EntityManagerElement component = esInstance.Transactions.First(trn => trn.EntityManagers.Any(em => em.UIGeneration == UIGeneration.OneSeparateWebPanelPerComponent)).EntityManagers.First(em => em.UIGeneration == UIGeneration.OneSeparateWebPanelPerComponent);
                output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_NESTED_COMPONENT_WITH_TABBED_VIEW, (string)component.Element.Properties["Code"]), MessageLevel.Warning, new PatternElementPosition(instance.SelectPattern(Guid.Parse(PatternId)).SelectDescendant(component)), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21158", Constants.SIGNED_INCONSISTENCY_WIKI_PAGE_DESCR)));
            }
        }

        private bool ValidateControlInfo(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
        {
            // Control info is only checked when not generating responsive design.
            if (isGeneratingResponsive) return true;

            // The query starts from the pattern root resolved through PatternId, and
            // CheckControlID decides validity for each element.
            foreach (PatternInstanceElement ctrlInfo in ((PatternInstanceElement)instance.SelectPattern(Guid.Parse(PatternId))).SelectElements("//controlInfo"))
            {
                if (!CheckControlID(ctrlInfo))
                {
                    output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_INVALID_CONTROL), MessageLevel.Error, new PatternElementPosition(ctrlInfo)));
                    // Only the first invalid control is reported.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every unselected work with and every unselected sub work with gets its own warning;
        /// selection is decided by WorkWithIsSelected for both kinds.
        /// </summary>
        private void WarnIfNotSelectedKey(PatternInstance patternInstance, GarroTixInstance esInstance, OutputMessages output)
        {
            foreach (WorkWithElement ww in esInstance.AllWorkWiths())
            {
                if (!WorkWithIsSelected(ww))
                {
                    output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_WW_NOT_SELECTED, ww.Name), MessageLevel.Warning, new PatternElementPosition(patternInstance.SelectPattern(Guid.Parse(PatternId)).SelectDescendant(ww)), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21033", Constants.SIGNED_INCONSISTENCY_WIKI_PAGE_DESCR)));
                }
            }

            foreach (SubWorkWithElement ww in esInstance.AllSubWorkWiths())
            {
                if (!WorkWithIsSelected(ww))
                {
                    // Sub work withs are identified in the message by their code property, while
                    // work withs above use their name.
                    output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.INSTANCE_VALIDATOR_SUBWW_NOT_SELECTED, ww.Element.Properties["code"]), MessageLevel.Warning, new PatternElementPosition(patternInstance.SelectPattern(Guid.Parse(PatternId)).SelectDescendant(ww)), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21033", Constants.SIGNED_INCONSISTENCY_WIKI_PAGE_DESCR)));
                }
            }
        }

        private void WarnIfMultipleDeleteForNonBCTrn(PatternInstance instance, OutputMessages output)
        {
            // Only modes elements flagged for multiple delete are visited; each one's parent
            // carries the transaction, type and description used in the message.
            foreach (var multipleMode in (((PatternInstanceElement)instance.SelectPattern(Guid.Parse(PatternId))).SelectElements("//modes[@MultipleDelete='True']")))
            {
                PatternInstanceElement mod = multipleMode.Parent;
                var trn = mod.Properties["trn"] as Transaction;
                // Business component transactions raise nothing; every other flagged transaction
                // gets a warning.
                if (!trn.IsBusinessComponent)
                {
                    output.Add(new OutputError(GarroTixPackage.PackagesMessagesProvider.GetMessageFormat(Constants.METHOD_WITH_MULTIPLE_DELETE_IN_NONBC_TRANSACTION, trn.Name, (mod.Properties["type"] as TypePropertyValue).Name, (string)mod.Properties["description"]), MessageLevel.Warning, new PatternElementPosition(multipleMode), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21031", Constants.SIGNED_INCONSISTENCY_WIKI_PAGE_DESCR)));
                }
            }
        }
    }
}
