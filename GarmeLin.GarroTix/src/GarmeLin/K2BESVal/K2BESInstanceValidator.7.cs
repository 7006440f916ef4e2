/*
 * Runs consistency checks over a pattern instance. Most checks walk elements picked by path
 * queries from the instance's pattern part. When a rule is broken, they add an OutputError that
 * points at the offending element to the shared output collection. The bool checks stop and return
 * false at the first failure, so each reports at most one error of its own. The DA display check
 * instead returns nothing and adds one warning for every matching workWith and subWorkWith.
 */
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using System.Linq;

namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        /// <summary>
        /// Every workWith or subWorkWith that holds a BusinessAnalysisView must have a layout that
        /// supports it. The method returns false at the first grid whose layout check fails.
        /// </summary>
        private bool ValidateBusinessAnalysisLayoutSupport(PatternInstance instance, OutputMessages output)
        {
            foreach (PatternInstanceElement gridElement in instance.PatternPart
                .SelectElements("//workWith|//subWorkWith"))
            {
                // The && short-circuits, so the layout object is looked up and checked only for
                // grids that have a direct BusinessAnalysisView child. Any message comes from
                // ValidateLayoutSupportsBusinessAnalysis.
                if (gridElement.Children
                    .Any(e => e.Type == "BusinessAnalysisView")
                    && !ValidateLayoutSupportsBusinessAnalysis(GetLayoutObjectFromGridElement(instance.Model, gridElement), output))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Each workWith or subWorkWith needs a direct child of type LayoutContent or Attributes.
        /// Such elements nested deeper do not count. Only the first grid lacking both gets an
        /// error.
        /// </summary>
        private bool ValidateAtLeastOneGrid(PatternInstance instance, OutputMessages output)
        {
            foreach (PatternInstanceElement strWorkWithGrid in instance.PatternPart
                .SelectElements("//workWith|//subWorkWith"))
            {
                if (!strWorkWithGrid.Children
                    .Any(e => e.Type == "LayoutContent" || e.Type == "Attributes"))
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_AtLeastOneGridRequired"), strWorkWithGrid.Description), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(strWorkWithGrid)
                    }));
                    return false;
                }
            }
            return true;
        }
        private bool ValidateTabularDisplayContent(PatternInstance instance, OutputMessages output)
        {
            foreach (PatternInstanceElement strGrid in instance.PatternPart
                .SelectElements("//general|//paralelTransaction"))
            {
                // A web component counts as present whenever the contentWebComponentReference
                // property is not null, whatever object it names.
                bool strHasWebComponent = strGrid.Attributes.GetPropertyValue("contentWebComponentReference") != null;
                // Attributes count as present only if an AttributesInFormSection child exists and
                // the first such child has at least one child. For example, one empty section
                // gives false even if a later section has children.
                bool strHasAttributes = strGrid.Children
                    .Any(c => c.Type == "AttributesInFormSection")
                    && !strGrid.Children.First(c => c.Type == "AttributesInFormSection").Children.IsEmpty<PatternInstanceElement>();
                string strContentInEditModes = strGrid.Attributes.GetPropertyValue<string>("contentInEditModes");
                string strContentInDisplayMode = strGrid.Attributes.GetPropertyValue<string>("contentInDisplayMode");
                // The four checks run in a fixed order: edit-mode attributes, display-mode
                // attributes, edit-mode web component, then display-mode web component. Only the
                // first mismatch is reported. Any mode value other than "Attributes" or
                // "WebComponent", null included, passes.
                if (strContentInEditModes == "Attributes" && !strHasAttributes)
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_AttributesInEditModeButInconsistency"), strGrid.Description), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(strGrid)
                    }));
                    return false;
                }
                if (strContentInDisplayMode == "Attributes" && !strHasAttributes)
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_AttributesInDisplayModeButInconsistency"), strGrid.Description), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(strGrid)
                    }));
                    return false;
                }
                if (strContentInEditModes == "WebComponent" && !strHasWebComponent)
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_WebComponentInEditModeButInconsistency"), strGrid.Description), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(strGrid)
                    }));
                    return false;
                }
                if (strContentInDisplayMode == "WebComponent" && !strHasWebComponent)
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_WebComponentInDisplayModeButInconsistency"), strGrid.Description), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(strGrid)
                    }));
                    return false;
                }
            }
            return true;
        }
        private bool ValidateLinkListContent(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
        {
            // The check applies only when generating responsive output. Otherwise it returns true
            // without looking at the instance.
            if (isGeneratingResponsive)
            {
                foreach (PatternInstanceElement entityManager in instance.PatternPart
                    .SelectElements("//entityManager[@componentsUIGeneration='DefinedInComponents']"))
                {
                    // Because of the ".//" query, LinkList components nested at any depth under a
                    // DefinedInComponents entityManager are visited, not only direct children.
                    foreach (PatternInstanceElement component in entityManager.SelectElements(".//components[@componentDistribution='LinkList']"))
                    {
                        // A LinkList component fails as soon as any components element lies
                        // anywhere beneath it. The error message takes no format arguments.
                        if (!component.SelectElements(".//components").IsEmpty<PatternInstanceElement>())
                        {
                            output.Add(new OutputError(TextResources.GetResource("PATTERNINST_Validate_TitleIsEmptyInContentGroup"), MessageLevel.Error, new IPosition[]
                            {
                                new PatternElementPosition(component)
                            }));
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        private void WarnIfDisplayDAAndNotDA(PatternInstance patternInstance, GarroTixInstance esInstance, OutputMessages output)
        {
            // Warnings do not stop the loop, so every workWith whose SDT is display DA but not DA
            // gets one warning. The resource key depends on UseDataProvider.
            foreach (WorkWithElement workWith in esInstance.AllWorkWiths())
            {
                var strSDT = workWith.SDT;
                if (strSDT.IsDisplayDA && !strSDT.IsDA)
                {
                    if (!strSDT.UseDataProvider)
                    {
                        output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_DADisplayWithoutTableDPBox"), workWith.Name), MessageLevel.Warning, new IPosition[]
                        {
                            new PatternElementPosition(patternInstance.PatternPart.Elements[workWith.GUIDForGridElement])
                        }));
                    }
                    else
                    {
                        output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_DADisplayWithoutQuery"), workWith.Name), MessageLevel.Warning, new IPosition[]
                        {
                            new PatternElementPosition(patternInstance.PatternPart.Elements[workWith.GUIDForGridElement])
                        }));
                    }
                }
            }
            // Mirrors the workWith loop for subWorkWiths, with the InSub resource keys. Both loops
            // always run, so one call can add warnings from both.
            foreach (SubWorkWithElement subWorkWith in esInstance.AllSubWorkWiths())
            {
                var strSDT = subWorkWith.SDT;
                if (strSDT.IsDisplayDA && !strSDT.IsDA)
                {
                    if (!strSDT.UseDataProvider)
                    {
                        output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_DADisplayWithoutTableDPBoxInSub"), subWorkWith.Name), MessageLevel.Warning, new IPosition[]
                        {
                            new PatternElementPosition(patternInstance.PatternPart.Elements[subWorkWith.GUIDForGridElement])
                        }));
                    }
                    else
                    {
                        output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_DADisplayWithoutQueryInSub"), subWorkWith.Name), MessageLevel.Warning, new IPosition[]
                        {
                            new PatternElementPosition(patternInstance.PatternPart.Elements[subWorkWith.GUIDForGridElement])
                        }));
                    }
                }
            }
        }
        /// <summary>
        /// Covers the name property of filterAttribute, sdtItem, businessComponent, sdt and
        /// variable elements.
        /// </summary>
        private bool ValidateVariableNames(PatternInstance instance, OutputMessages output)
        {
            foreach (PatternInstanceElement kxPartElement in instance.PatternPart
                .SelectElements("//filterAttribute|//sdtItem|//businessComponent|//sdt|//variable"))
            {
                string strParameter = (string) kxPartElement.Attributes.GetPropertyValue("name");
                // IsValidName runs first and reports its own VariableDoesNotComply error.
                // ValidateParameterName runs only for names that pass it.
                if (!IsValidName(strParameter))
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_VariableDoesNotComply"), strParameter), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(kxPartElement)
                    }));
                    return false;
                }
                // The element's IsCollection flag, the model and the element position are passed
                // on. Any message is left to ValidateParameterName, and its false ends the whole
                // check.
                if (!ValidateParameterName(strParameter, kxPartElement.Attributes.GetPropertyValue<bool>("IsCollection"), instance.Model, new PatternElementPosition(kxPartElement), output))
                    return false;
            }
            return true;
        }
        private bool ValidateParameterNames(PatternInstance instance, OutputMessages output)
        {
            foreach (PatternInstanceElement parameterElement in instance.PatternPart
                .SelectElements("//parameter"))
            {
                string strParameter = (string) parameterElement.Attributes.GetPropertyValue("name");
                // A name containing "&" has its first character removed before the check, so
                // "&Mode" is tested and reported as "Mode".
                if (strParameter.Contains("&"))
                    strParameter = strParameter.Substring(1);
                // Only the first parameter whose name fails IsValidName is reported. Later
                // parameters are not examined.
                if (!IsValidName(strParameter))
                {
                    output.Add(new OutputError(string.Format(TextResources.GetResource("PATTERNINST_Validate_ParameterDoesNotComply"), strParameter), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(parameterElement)
                    }));
                    return false;
                }
            }
            return true;
        }
    }
}
