/*
 * Validates the pattern settings in stages and stops at the first failing stage. Base validation
 * comes first. Then, only if the settings enable validation, the main prompt layout object and the
 * object of each layout rule must resolve. Finally, the main layout's form must still hold every
 * section listed in PromptObjectLayoutHelper.sections.
 */
using System;
using System.Xml;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

using Artech.Udm.Framework;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Helpers.ObjectLayout;

namespace GarmeLin.RaltaVio
{
    class RaltaVioSettingsValidator : PatternSettingsValidator
    {

        public override bool Validate(PatternSettings instance, OutputMessages output)
        {
            bool validated = base.Validate(instance, output);

            if (!validated)
                return validated; // No basic validation


            RaltaVioSettings promptInstance = new RaltaVioSettings(instance);
            // Settings with validation turned off pass without any layout check.
            if (!promptInstance.Validate)
                return true; // Do not validate

            WebPanel promptLayoutObj = promptInstance.Layout.PromptLayout;
            if (promptLayoutObj == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.PromptLayoutObjectNotFoundExceptionMessage));
                return false;
            }

            // The first rule whose layout object does not resolve ends validation with a single
            // error.
            foreach (SettingsPromptRulesLayoutElement rule in promptInstance.Layout.PromptLayouts)
            {
                if (rule.LayoutObject == null)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.PromptLayoutObjectNotFoundExceptionMessage));
                    return false;
                }
            }


            validated = ValidateFormLayoutPrompt(promptLayoutObj, output);

            return validated;
        }

        //Grid and HTML sections can not be removed form the layout, because is needed for create a new form grid
        private bool ValidateFormLayoutPrompt(WebPanel promptLayoutObj, OutputMessages output)
        {
            string outerContent = promptLayoutObj.WebForm.EditableContent;

            XmlDocument xmlDoc = new XmlDocument();
            // Malformed form content makes LoadXml throw XmlException rather than add an output
            // error.
            xmlDoc.LoadXml(outerContent);
            XmlNode section = null;
            bool layoutOk = true;

            foreach (var div in PromptObjectLayoutHelper.sections)
            {
                // Matches only uppercase DIV elements whose id equals the section name exactly,
                // anywhere in the form.
                section = xmlDoc.SelectSingleNode(String.Format("//DIV[@id=\"{0}\"]", div));
                if (section != null)
                {
                    // The XML is a local parse, so detaching the section does not change the web
                    // panel's form.
                    section.ParentNode.RemoveChild(section);
                }
                else
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DIVNotFoundInPromptLayoutObject, div)));
                    // The loop goes on, so each missing section gets its own error.
                    layoutOk = false;
                }
            }

            return layoutOk;
        }
    }
}
