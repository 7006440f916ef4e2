/*
 * For settings stored by versions below 1.0, copies the GenerateInitializationProcedrue attribute
 * of a Config element into GenerateInitializationProcedure. Settings from 0.9 are converted;
 * settings from 1.0 or later return the base result unchanged.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
namespace SELDAZO.Patterns.FendaVio
{
    sealed class FendaVioSettingsVersionAdapter : PatternSettingsVersionAdapter
    {               
        protected override bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion)
        {
            bool read = base.ConvertBeforeRead(settings, document, fromVersion, toVersion);
            if (fromVersion < new Version(1, 0))
            {               
                ConvertGenerateInitializationProcedure(document);              
                // read is forced to true for every pre-1.0 version, even when no Config element
                // carried the old attribute.
                read = true;
            }
            return read;
        }
        void ConvertGenerateInitializationProcedure(XmlDocument document)
        {
            // Only the first Config element carrying the old attribute is converted.
            XmlNode node = document.SelectSingleNode("//Config[@GenerateInitializationProcedrue]");
            if (node != null)
            {
                XmlHelpers.SetXmlProperty(node, "GenerateInitializationProcedure", node.Attributes["GenerateInitializationProcedrue"]?.Value);
            }
        }
    }
}
