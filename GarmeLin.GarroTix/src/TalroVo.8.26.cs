/*
 * Converts pattern instance XML from an older layout into a newer one, as part of a partial helper
 * class built on PatternImportHelper. UpdateTransactionNodeProperties copies settings from the
 * instance node onto the transaction node. ConvertLevelNode names a level's selection and view
 * child nodes, then hands them to ConvertSelectionNode and ConvertEntityManagerNode.
 * LevelNodeIsSuborLevel and GetTransactionObject look the main transaction up in currentModel by
 * its name, then by the name prefixed with "T". The methods share the inherited state
 * currentModel, mainTransactionName, oldSettingsFile and obsoleteObjects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;

using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
   internal partial class TalroVo : PatternImportHelper
   {
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
      {
         // The instance node must carry an updateTransaction attribute, since the indexer's result
         // is dereferenced directly; the K2BWW value is mapped silently.
         if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
         {
            instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
         }

         // "Do not update" is also mapped to "Apply ES Style", but with a logged warning, so after
         // these two checks the value is neither of those strings.
         if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
         {
            instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
         }

         // The rename has to come first, because ConvertObjectReference then reads the attribute
         // under its new name "transaction".
         RenameAttribute(transactionNode, "name", "transaction");
         ConvertObjectReference(transactionNode, "transaction", ObjClass.Transaction);
         // The value is read after the rewrites above, so the transaction node gets the mapped
         // setting rather than the original.
         AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
         AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
         AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
         AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
         AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
         ConvertChildNode(transactionNode, "parameters");
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool LevelNodeIsSuborLevel(string levelName)
      {
         Transaction mainTranObject;

         mainTranObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
         if (mainTranObject == null)
            mainTranObject = (Transaction)currentModel.Objects.Get(new QualifiedName(string.Format("T{0}", mainTransactionName)));

         // A level counts as subordinated when a level under the root is named levelName and
         // is not named after the main transaction. If neither lookup finds the
         // transaction, mainTranObject is null here and this line throws.
         foreach (TransactionLevel transactionLevel in mainTranObject.Structure.Root.Levels)
         {
            if (levelName.Equals(transactionLevel.Name))
            {
               // For example, with mainTransactionName "Customer", a root level named "Customer"
               // returns false, while a level named "Address" matching levelName returns true.
               if (mainTransactionName != transactionLevel.Name)
               {
                  return true;
               }
            }
         }
         return false;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public Transaction GetTransactionObject(string mainTransactionName)
      {
         Transaction mainTranObject;

         // The parameter hides the mainTransactionName field, so the lookup uses the caller's
         // argument; null is returned when neither name finds an object.
         mainTranObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
         if (mainTranObject == null)
            mainTranObject = (Transaction)currentModel.Objects.Get(new QualifiedName(string.Format("T{0}", mainTransactionName)));

         return mainTranObject;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
      {
         // Either child node may be absent, so every step below checks each one for null
         // separately.
         XmlElement newLevelNode = (XmlElement)levelNode.SelectSingleNode("selection");
         XmlElement oldEntityViewNode = (XmlElement)levelNode.SelectSingleNode("view");
         string name = levelNode.Attributes["name"].Value;
         bool isSubordinatedLevel = false;

         // The flag is passed on to ConvertEntityManagerNode, and the warning is attached to
         // whichever of the two nodes exist.
         if (LevelNodeIsSuborLevel(name))
         {
            isSubordinatedLevel = true;
            string message = string.Format("Subordinated level found:{0}. In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node", name);

            if (newLevelNode != null)
            {
               LogInstanceWarning(newLevelNode, message);
            }

            if (oldEntityViewNode != null)
            {
               LogInstanceWarning(oldEntityViewNode, message);
            }
         }

         if (oldEntityViewNode != null)
         {
            // An empty name attribute is created here so that the assignments below always find
            // one to set.
            oldEntityViewNode.Attributes.Append(oldEntityViewNode.OwnerDocument.CreateAttribute("name"));
         }

         if (newLevelNode != null)
         {
            newLevelNode.Attributes.Append(newLevelNode.OwnerDocument.CreateAttribute("name"));
         }

         // The main level gets "<default>" for both names, and its old view web panel is recorded
         // in obsoleteObjects; other levels get "H" plus the name from oldSettingsFile, e.g. a
         // view name "LevelView" becomes "HLevelView".
         if (mainTransactionName == name)
         {
            if (oldEntityViewNode != null)
            {
               oldEntityViewNode.Attributes["name"].Value = "<default>";
               obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(name))));
            }

            if (newLevelNode != null)
            {
               newLevelNode.Attributes["name"].Value = "<default>";
            }
         }
         else
         {
            if (oldEntityViewNode != null)
            {
               oldEntityViewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(name);
            }

            if (newLevelNode != null)
            {
               newLevelNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(name);
            }
         }

         // Conversion runs only after the names are set, so the converters see the final name
         // attribute.
         if (newLevelNode != null)
         {
            ConvertSelectionNode(instanceNode, levelNode, newLevelNode, instanceName);
         }

         /*Entity layout conversion*/
         if (oldEntityViewNode != null)
         {
            ConvertEntityManagerNode(instanceNode, levelNode, oldEntityViewNode, isSubordinatedLevel, instanceName);
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
      {
         ConvertMasterPageProperty(selectionNode);

         // The old instance name is kept on the selection node under ConvertedFrom90InstanceName.
         XmlAttribute oldInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
         oldInstanceName.Value = instanceName;
         selectionNode.Attributes.Append(oldInstanceName);

         // The comparison ignores case, so "False" and "FALSE" are also replaced by "<default>".
         if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
         {
            selectionNode.Attributes["isMain"].Value = "<default>";
         }

         // This runs before the caption step, so an empty caption can pick up the level's
         // description.
         if (selectionNode.Attributes["description"].Value == "<default>")
         {
            selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
         }

         // Quotes are stripped, e.g. Say "Hi" becomes Say Hi; a caption made only of quotes ends
         // up empty and, because of the else, is not replaced by the description.
         if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
         {
            selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
            selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
         }
         else if (selectionNode.Attributes["caption"].Value == string.Empty)
         {
            selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
         }

         // The workWith child is converted last, after the selection node's own attributes are
         // settled.
         ConvertChildNode(selectionNode, "workWith");
      }
   }
}
