/*
 * Rewrites a pattern-instance XmlDocument in place during import. Conditions that are bare or
 * qualified udp calls get an explicit "= SELDAZOBoolean.True" comparison, and a default entity
 * manager element is added when the document has none. Parameter nodes under selection, tab and
 * view go to an inherited fixer. Transaction settings from an instance node are copied onto a
 * transaction element, with some values translated on the way. The XML passed in is the only
 * state; UpdateTransactionNodeProperties relies on AppendAttributeWithValue and
 * AfterNavigationValue, and the other public methods are independent of one another.
 */
using System;
using System.Xml;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Packages.Patterns;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Packages.Patterns.ObjectWizard;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Architecture.UI.Framework.ObjectList;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Namespaces;
using Jalnora.Architecture.UI.Framework.Clients;
using Jalnora.Architecture.Common.Framework;
using GarmeLin.SELDAZO.Common;
using System.Collections.Generic;
using Jalnora.Packages.Patterns.UI.Attributes;

namespace GarmeLin.GarroTix
{
   /// <summary>
   /// Declares no fields, so every change lands in the XML handed to a method;
   /// FixVariableBasedOnProperty, SetAttributeValue, UpdateParameters, ImportProperty and
   /// LogInstanceWarning come from PatternImportHelper.
   /// </summary>
   class TalroVo : PatternImportHelper
   {

      /// <summary>
      /// Appends an explicit true comparison to conditions that are based on UDP calls.
      /// </summary>
      /// <param name="instanceFile"></param>
      public void ReplaceUDPCondition(XmlDocument instanceFile)
      {
         // Each pass over a node appends the suffix again if the value still matches. A value that
         // already ends in "= SELDAZOBoolean.True" no longer ends in ')', so a second run leaves
         // it alone.
         foreach (System.Xml.XmlNode currentNode in instanceFile.SelectNodes("//tab"))
         { 
            // Every tab must carry a condition attribute, because a missing one makes the indexer
            // return null and the Value read throws out of the whole method; this loop has no try,
            // unlike the modes loop.
            string xattvalLiteral = currentNode.Attributes["condition"].Value;
            xattvalLiteral = xattvalLiteral.Trim();
            // Matching runs on the trimmed copy, but the suffix goes onto the stored value, so
            // spaces stay: "udp(&A) " becomes "udp(&A)  = SELDAZOBoolean.True". The second pattern
            // takes a letter, any non-space run, then ".udp(...)": for "Prc.udp(&Id)", "Prc" fits
            // the prefix and "&Id" the arguments. "udp(&A) and &B" ends in "B", so neither pattern
            // matches.
            if (Regex.IsMatch(xattvalLiteral, "^udp\\(.*\\)\\s*$"))
               currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = SELDAZOBoolean.True";
            else if (Regex.IsMatch(xattvalLiteral, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
               currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = SELDAZOBoolean.True";
         }

         // Shared by the action, actionInCombo and modes loops; each loop reassigns it before use.
         string att;
         foreach (System.Xml.XmlNode currentNode in instanceFile.SelectNodes("//action"))
         {
            att = "";
            att = currentNode.Attributes["condition"].Value;
            att = att.Trim();
            // Both branches append the same suffix, so testing them in the reverse order of the
            // tab loop gives the same result.
            if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
               currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = SELDAZOBoolean.True";
            else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
               currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = SELDAZOBoolean.True";
         }

         // Same rule as the action loop, including the need for every node to carry a condition
         // attribute.
         foreach (System.Xml.XmlNode currentNode in instanceFile.SelectNodes("//actionInCombo"))
         {
            att = "";
            att = currentNode.Attributes["condition"].Value;
            att = att.Trim();
            if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
               currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = SELDAZOBoolean.True";
            else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
               currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = SELDAZOBoolean.True";
         }

         foreach (System.Xml.XmlNode currentNode in instanceFile.SelectNodes("//modes"))
         {
            // Each of the five attributes has its own try. A modes node missing, say,
            // UpdateCondition throws on the null indexer, which is swallowed, and the Delete,
            // Display and Report conditions are still processed.
            try
            {
               att = currentNode.Attributes["InsertCondition"].Value;
               att = att.Trim();
               if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                  currentNode.Attributes["InsertCondition"].Value = currentNode.Attributes["InsertCondition"].Value + " = SELDAZOBoolean.True";
               else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
                  currentNode.Attributes["InsertCondition"].Value = currentNode.Attributes["InsertCondition"].Value + " = SELDAZOBoolean.True";
            }
            catch (Exception) { }           
            try
            {
               att = currentNode.Attributes["UpdateCondition"].Value;
               att = att.Trim();
               if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                  currentNode.Attributes["UpdateCondition"].Value = currentNode.Attributes["UpdateCondition"].Value + " = SELDAZOBoolean.True";
               else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
                  currentNode.Attributes["UpdateCondition"].Value = currentNode.Attributes["UpdateCondition"].Value + " = SELDAZOBoolean.True";
            }
            catch (Exception) { }
            try
            {
               att = currentNode.Attributes["DeleteCondition"].Value;
               att = att.Trim();
               if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                  currentNode.Attributes["DeleteCondition"].Value = currentNode.Attributes["DeleteCondition"].Value + " = SELDAZOBoolean.True";
               else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
                  currentNode.Attributes["DeleteCondition"].Value = currentNode.Attributes["DeleteCondition"].Value + " = SELDAZOBoolean.True";
            }
            catch (Exception) { }
            try
            {
               att = currentNode.Attributes["DisplayCondition"].Value;
               att = att.Trim();
               if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                  currentNode.Attributes["DisplayCondition"].Value = currentNode.Attributes["DisplayCondition"].Value + " = SELDAZOBoolean.True";
               else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
                  currentNode.Attributes["DisplayCondition"].Value = currentNode.Attributes["DisplayCondition"].Value + " = SELDAZOBoolean.True";
            }
            catch (Exception) { }
            try
            {
               att = currentNode.Attributes["ReportCondition"].Value;
               att = att.Trim();
               if (Regex.IsMatch(att, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                  currentNode.Attributes["ReportCondition"].Value = currentNode.Attributes["ReportCondition"].Value + " = SELDAZOBoolean.True";
               else if (Regex.IsMatch(att, "^udp\\(.*\\)\\s*$"))
                  currentNode.Attributes["ReportCondition"].Value = currentNode.Attributes["ReportCondition"].Value + " = SELDAZOBoolean.True";
            }
            catch (Exception) { }
         }
      }

      /// <summary>
      /// Adds a default entity manager named after the transaction when the instance has none.
      /// </summary>
      /// <param name="instanceFile"></param>
      public void AddEntityManager(XmlDocument instanceFile)
      {
         string transaction = "";
         // Any entityManager anywhere in the document stops the method, so a second call adds
         // nothing.
         if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
            return;
         // Requires a transaction element that has a name attribute; without either, the chained
         // access throws.
         transaction = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
         // LastIndexOf gives -1 when there is no colon, so i becomes 0 and the whole name is kept.
         // For "T:Invoice]", i is 2, Substring gives "Invoice]", and the Remove below drops the
         // last character, leaving "Invoice".
         int i = transaction.LastIndexOf(':') + 1;
         transaction = transaction.Substring(i);
         // If nothing follows the last colon, Length - 1 is -1 and Remove throws
         // ArgumentOutOfRangeException.
         transaction = transaction.Remove(transaction.Length - 1);

         // Takes the first instance element; if there is none, the AppendChild at the end throws.
         System.Xml.XmlNode instance = instanceFile.SelectSingleNode("//instance");

         // Nodes are created through instanceFile so they belong to this document, because
         // appending a node owned by another document throws. The empty namespace URI leaves them
         // unqualified.
         System.Xml.XmlNode general = instanceFile.CreateNode(System.Xml.XmlNodeType.Element, "general", "");
         System.Xml.XmlAttribute name = instanceFile.CreateAttribute("name");
         // The value is the plain text; XmlDocument escapes '<' and '>' when saving, so the
         // stored attribute reads back as a bare <default>.
         name.Value = "<default>";
         System.Xml.XmlAttribute code = instanceFile.CreateAttribute("code");
         code.Value = "General";
         System.Xml.XmlAttribute description = instanceFile.CreateAttribute("description");
         description.Value = "General";
         general.Attributes.Append(name);
         general.Attributes.Append(code);
         general.Attributes.Append(description);

         // The finished shape is entityManager, then components, then general, with the entity
         // manager's caption and description both set to the trimmed transaction name.
         System.Xml.XmlNode entityManager = instanceFile.CreateNode(System.Xml.XmlNodeType.Element, "entityManager", "");
         System.Xml.XmlNode components = instanceFile.CreateNode(System.Xml.XmlNodeType.Element, "components", "");
         components.AppendChild(general);
         entityManager.AppendChild(components);
         System.Xml.XmlAttribute entityManagerName = instanceFile.CreateAttribute("name");
         entityManagerName.Value = "<default>";
         System.Xml.XmlAttribute entityManagerBackToWorkWith = instanceFile.CreateAttribute("backToWorkWith");
         entityManagerBackToWorkWith.Value = "True";
         System.Xml.XmlAttribute entityManagerMasterPage = instanceFile.CreateAttribute("masterPage");
         entityManagerMasterPage.Value = "<default>";
         System.Xml.XmlAttribute entityManagerCaption = instanceFile.CreateAttribute("caption");
         entityManagerCaption.Value = transaction;
         System.Xml.XmlAttribute entityManagerDescription = instanceFile.CreateAttribute("description");
         entityManagerDescription.Value = transaction;
         entityManager.Attributes.Append(entityManagerName);
         entityManager.Attributes.Append(entityManagerBackToWorkWith);
         entityManager.Attributes.Append(entityManagerMasterPage);
         entityManager.Attributes.Append(entityManagerCaption);
         entityManager.Attributes.Append(entityManagerDescription);

         // Added as the last child of the instance element.
         instance.AppendChild(entityManager);
      }

      public void ConverParameters(XmlDocument instanceFile)
      {
         // All three parameter locations use the same "name" and "basedOn" attribute names; the
         // work itself is done by the inherited FixVariableBasedOnProperty.
         FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
         FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
         FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
      }

      public void AppendAttributeWithValue(System.Xml.XmlNode currentNode, string attributeName, string attributeValue)
      {
         // Created through OwnerDocument so the attribute can join this node's document. If the
         // node already has an attribute with that name, Append replaces it and moves the new one
         // to the end, so the name is never duplicated.
         System.Xml.XmlAttribute xatt = currentNode.OwnerDocument.CreateAttribute(attributeName);
         xatt.Value = attributeValue;
         currentNode.Attributes.Append(xatt);
      }

      public string AfterNavigationValue(XmlNode instanceNode, string property)
      {
         string variable;
         // The comparison trims and lowercases, so " Go To View " maps to "EntityManager". Any
         // other value is returned as stored, untrimmed and in its original case. A missing
         // attribute throws.
         if (instanceNode.Attributes[property].Value.Trim().ToLower().Equals("go to view"))
            variable = "EntityManager";
         else if (instanceNode.Attributes[property].Value.Trim().ToLower().Equals("continue in transaction"))
            variable = "Return to Caller";
         else
            variable = instanceNode.Attributes[property].Value;

         return variable;
      }

      public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
      {
         // These tests are exact and case-sensitive, unlike AfterNavigationValue. The value is
         // rewritten on instanceNode itself, so the instance keeps the new style too.
         if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
         {
            instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
         }
         // Runs after the first rewrite, which already sets "Apply ES Style", so the two cases
         // never both fire. Only the "Do not update" case logs a warning.
         if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
         {
            instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
         }
         this.SetAttributeValue(transactionNode, "name", "transaction");
         this.UpdateParameters(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
         // Must come after the rewrites above, so the transaction element receives the translated
         // style rather than the original one.
         AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
         // Copied verbatim; the instance node must carry this attribute or the read throws.
         AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
         // Each navigation value goes through AfterNavigationValue, so "continue in transaction"
         // is stored as "Return to Caller".
         AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
         AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
         AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
         this.ImportProperty(transactionNode, "parameters");
      }
   }
}
