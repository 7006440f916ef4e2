/*
 * Upgrades stored pattern settings XML before it is read. A step runs only when the stored version
 * is below that step's threshold and the target version reaches it. Each step edits the document
 * in place, and the method reports whether anything changed.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;


namespace GarmeLin.ValriRex
{
   class ValriRexSettingsVersionAdapter : PatternSettingsVersionAdapter
   {
      #region Convert methods

      protected override bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion)
      {
         bool modified = false;

         // Example: going from 10.5 to 11.1 runs both steps; going from 11.0 to 11.1 runs only the
         // message step.
         if (fromVersion < new Version(11, 0) && toVersion >= new Version(11, 0))                                         
            modified = UpdateGenerateAcceptRulesProperty(document);

         // The |= keeps a true result from the first step.
         if (fromVersion < new Version(11, 1) && toVersion >= new Version(11, 1))
            modified |= UpdateRequiredMessageProperty(document);
         
         return modified;
      }

      private bool UpdateRequiredMessageProperty(XmlDocument document)
      {
         XmlNode node = document.SelectSingleNode("//" + ValriRexSettings.ELEMENT_Labels);
         if (node == null)
            return false;

         XmlAttribute attr = node.Attributes[ValriRexSettings.ATT_RequiredMessage];
         
         if (attr != null && attr.Value != null)
         {
            // Rewrites the old placeholder, so "<Description> is required" becomes "%1 is
            // required".
            attr.Value = attr.Value.Replace("<Description>", "%1");
            return true;
         }

         return false;
      }
   
      private static bool UpdateGenerateAcceptRulesProperty(XmlDocument document)
      {
         XmlNode node = document.SelectSingleNode("//" + ValriRexSettings.ELEMENT_Template);
         if (node != null)
         {
            // Adds the attribute as false to the first template node found, so settings stored
            // before 11.0 keep accept rules off instead of taking the true value that a new
            // template element starts with.
            XmlAttribute attr = document.CreateAttribute(ValriRexSettings.ATT_GenerateAcceptRules);
            attr.Value = "false";
            node.Attributes.Append(attr);
         }
         return true;
     }

      public bool ConvertAfterRead(PatternBaseData patternObj, XmlDocument rawData, Version fromVersion, Version toVersion)
      {
         return true;
      }

      #endregion
   }
}
