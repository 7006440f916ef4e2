/*
 * Checks a K2BES pattern instance by running path queries over its pattern part's root element and
 * adding errors or warnings to a shared OutputMessages. Each check returns false when it added an
 * error. ValidateVariables first rejects variables and filter attributes whose name clashes with a
 * model attribute. Only when no clash is found does it go on to warn about visible elements that
 * have no description. Other checks cover SDT references, contextual help links, link web panels
 * and action layouts, and they share no state with one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Artech.Architecture.UI.Framework.Entities;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Text;
using Artech.Common.Properties;
using Artech.Common.Framework.Diagnostics;
using Artech.Genexus.Common;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.K2BESVal.PropertyProvidersForPattern;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.DynamicTemplate;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Patterns;
using Jalnora.SELDAZO.Common.Patterns.K2BES;
using Artech.Architecture.UI.Framework.Packages.Component;
using Jalnora.SELDAZO.ObjectDesigner.Transfer;
using Jalnora.SELDAZO.ObjectDesigner.ComponentTransfer;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.WorkWithDevices;

namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        public K2BESInstanceValidator()
        {
        }

        /// <summary>
        /// Looks at the action's grandparent element and returns its child named "Modes" for
        /// WorkWith and SubWorkWith types, or "TabularModes" for General and ParalelTransaction
        /// types. It returns null for any other type, or when no child has that name.
        /// </summary>
        private PatternInstanceElement GetRelatedModesElement(PatternInstanceElement action)
        {
            string parent = action.Parent.Parent.Type;

            if (parent == "WorkWith" || parent == "SubWorkWith")
            {
                return action.Parent.Parent.Children.FirstOrDefault(c => c.Name == "Modes");
            }
            if (parent == "General" || parent == "ParalelTransaction")
            {
                return action.Parent.Parent.Children.FirstOrDefault(c => c.Name == "TabularModes");
            }
            return null;
        }

        // Summary: Validates that there are no duplicated variable names.
        private bool ValidateVariables(PatternInstance instance, OutputMessages output)
        {
            bool ret = true;
            // This collection holds filterAttribute elements, which are checked together with the
            // variable elements below.
            IBaseCollection<PatternInstanceElement> actions = instance.PatternPart.RootElement.SelectElements("//filterAttribute");
            IBaseCollection<PatternInstanceElement> variables = instance.PatternPart.RootElement.SelectElements("//variable");
            IBaseCollection<PatternInstanceElement> allVariables = new BaseCollection<PatternInstanceElement>();
            allVariables.AddRange(variables);
            allVariables.AddRange(actions);
            foreach (PatternInstanceElement i in allVariables)
            {
                // Only elements with a basedOn object are checked, and their name is looked up as
                // a model attribute. A match is an error because the name would not be unique.
                if (i.Attributes.GetPropertyValue<KBObject>("basedOn") != null)
                {
                    string candidateName = i.Attributes.GetPropertyValue<string>("name");
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(instance.Model, candidateName) != null)
                    {
                        output.Add(new OutputError(
                            String.Format(Messages.NameNotUnique, candidateName),
                            new PatternElementPosition(i))
                            );
                        ret = false;
                    }
                }
            }

            // Description checks run only when no name clash was found. ValidateDescriptions only
            // adds warnings and returns true, so ret keeps its value.
            if (ret)
            {
                //descriptions
                ret = this.ValidateDescriptions(allVariables, "Variable", output);
            }
            // Attribute descriptions are checked under the same condition, so an element with a
            // name clash also hides attribute description warnings.
            IBaseCollection<PatternInstanceElement> attributes = instance.PatternPart.RootElement.SelectElements("//attribute");
            if (ret)
            {
                ret = this.ValidateDescriptions(attributes, "Attribute", output);
            }
            return ret;
        }


        /// <summary>
        /// The incoming result is returned unchanged unless some sdt element lacks an SDT property,
        /// in which case it becomes false. A false value passed in by the caller therefore carries
        /// through.
        /// </summary>
        private static bool ValidateSDT(PatternInstance instance, OutputMessages output, bool result)
        {
            foreach (PatternInstanceElement sdt in instance.PatternPart.RootElement.SelectElements("//sdt"))
            {
                if (sdt.Attributes.GetPropertyValue("SDT") == null)
                {
                    output.Add(new OutputError(
                        string.Format(Messages.SDTMustByInMemory, sdt.Attributes.GetPropertyValue("name").ToString()),
                        MessageLevel.Error,
                        new PatternElementPosition(sdt))
                        );
                    result = false;
                }
            }

            return result;
        }

        private static bool ValidateContextHelpValues(PatternInstance instance, OutputMessages output)
        {
            bool result = true;

            // The query selects elements that carry a contextualHelpValue attribute. An empty
            // value is allowed, a value that IsValidLink accepts for the model passes, and any
            // other value is an error.
            foreach (PatternInstanceElement contextHelpValue in instance.PatternPart.RootElement.SelectElements("//@contextualHelpValue"))
            {
                if (string.IsNullOrEmpty(contextHelpValue.Attributes.GetPropertyValue("contextualHelpValue").ToString()))
                {
                    continue;
                }
                if (IsValidLink(contextHelpValue.Attributes.GetPropertyValue("contextualHelpValue").ToString(), instance.Model))
                {
                    continue;
                }
                output.Add(new OutputError(Messages.ContextHelpValueMustBeALink, MessageLevel.Error, new PatternElementPosition(contextHelpValue)));
                result = false;
            }

            return result;
        }

        private static bool ValidateLinks(PatternInstance instance, OutputMessages output)
        {
            bool result = true;

            // Every link element must have a webpanel property set. A null value is an error for
            // that link.
            foreach (PatternInstanceElement link in instance.PatternPart.RootElement.SelectElements("//link"))
            {
                if (link.Attributes.GetPropertyValue("webpanel") != null)
                {
                    continue;
                }
                output.Add(new OutputError(Messages.LinkMustHaveWebPanel, MessageLevel.Error, new PatternElementPosition(link)));
                result = false;
            }

            return result;
        }

        private static bool ValidateActions(PatternInstance instance, OutputMessages output, bool isGeneratingResponsive)
        {
            bool result = true;

            foreach (PatternInstanceElement action in instance.PatternPart.RootElement.SelectElements("//actionGroup | //action"))
            {
                // When generating responsive output, every element is skipped, so the method
                // returns true without checking any layout.
                if (isGeneratingResponsive)
                {
                    continue;
                }
                // For example, an action or group with layout "Grid-Associated (Right)" gets an
                // error.
                if (action.Attributes.GetPropertyValue("layout").ToString() == "Grid-Associated (Left)" || action.Attributes.GetPropertyValue("layout").ToString() == "Grid-Associated (Right)")
                {
                    output.Add(new OutputError(Messages.GridAssociatedLayoutNotSupported, MessageLevel.Error, new PatternElementPosition(action)));
                    result = false;
                }
                // The "InGrid" layout is an error only on an element of type "ActionGroup". A
                // plain action with InGrid passes.
                if (action.Attributes.GetPropertyValue("layout").ToString() == "InGrid")
                {
                    if (action.Type == "ActionGroup")
                    {
                        output.Add(new OutputError(Messages.ActionIsNotSupported, MessageLevel.Error, new PatternElementPosition(action)));
                        result = false;
                    }
                }
            }

            return result;
        }

        private bool HasWhiteSpaces(string actionName)
        {
            // Only the space character counts, so a name containing a tab returns false.
            if (actionName.Contains(" "))
            {
                return true;
            }
            return false;
        }

        private bool ValidateDescriptions(IBaseCollection<PatternInstanceElement> collection, string type, OutputMessages output)
        {
            bool ret = true;

            foreach (PatternInstanceElement c in collection)
            {
                // Non-FilterAttribute elements are always checked. A FilterAttribute is skipped
                // when its relative position is BelowTheGrid, or AboveTheGrid when that property
                // is present.
                if (c.Type != "FilterAttribute" || ((c.Attributes.GetProperty(ElementRelativePositionProperty.Instance.Name) == null || ElementRelativePositionProperty.Instance.GetValue(c.Attributes) != ElementRelativePositionEnum.AboveTheGrid) && ElementRelativePositionProperty.Instance.GetValue(c.Attributes) != ElementRelativePositionEnum.BelowTheGrid))
                {
                    // An element with no visible property is treated as hidden and is not checked.
                    if (c.Attributes.GetPropertyValue("visible") != null && c.Attributes.GetPropertyValue<bool>("visible"))
                    {
                        // Both a null and an empty description trigger the warning, and the
                        // message names the kind given in type. A description of only spaces
                        // passes.
                        if (c.Attributes.GetPropertyValue<string>("description") == null || c.Attributes.GetPropertyValue<string>("description") == string.Empty)
                        {
                            output.Add(new OutputError(
                              string.Format(Messages.DescriptionNotSet, type),
                              MessageLevel.Warning,
                              new PatternElementPosition(c))
                            );
                        }
                    }
                }
            }
            // Always true, since a missing description is reported only as a warning.
            return ret;
        }

        private bool IsUnsupportedColumn(PatternInstanceElement col)
        {
            // The column decision is delegated to IsUnsupportedType with the same element.
            return IsUnsupportedType(col);
        }
    }
}
