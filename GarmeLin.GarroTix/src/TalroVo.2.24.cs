/*
 * Converts an older pattern instance XML file into the newer layout by editing the loaded
 * XmlDocument in place and renaming objects in the model. ConvertDocument drives the work: it
 * fixes the base path, opens the log, and renames objects from a transformation list built from
 * the old settings. It then makes sure a placeholder web panel exists, rewrites action object
 * references, and moves each level's workWith and entityManager nodes under the transaction node.
 * Finally it merges the same kinds of nodes from an existing pattern instance. The methods share
 * inherited state such as currentModel, _mainTransactionObject, mainTransactionName and
 * patternInstanceToAppend.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;


namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Extends PatternImportHelper, whose fields and helpers (logging, node removal, lookups) all
    /// of these methods use.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        #region 8.0 - 9.0 Instnace Convertion Methods
        /// <summary>
        /// Must run as one sequence: renames come before ObjectsInActionsUpdate, so references to
        /// the new names resolve, and the log is released only at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            // The comparison is case-sensitive, so a folder spelled "templates" is not trimmed.
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            // Trims the path to end at the Templates folder, e.g. "C:\Kb\Templates\Sub" becomes
            // "C:\Kb\Templates"; a match at index 0 is left unchanged.
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);
            }

            XmlDocument oldInstanceDocument = oldInstanceFile.GetXmlDocumentInstance();

            /*********CReating Log********/
            CreateLog();
            // CreateLog must come first, or there is no log for this and later messages.
            Log("Converting instance: " + oldInstanceFile.FileName);

            FindOldSettingsFile();
            // This list feeds both the renames below and the action and post-conversion reference
            // updates.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                KBObject transformedObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                if (transformedObject == null)
                {
                    // An old name with no object in the model is skipped silently.
                    continue;
                }
                // Renames only when the new name is still free, so an existing object is never
                // overwritten and a second run changes nothing.
                if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    transformedObject.Name = objectTransformation.NewName;
                    // An SDT also gets its collection item name updated, e.g. new name "Order"
                    // gives item name "OrderItem".
                    if (objectTransformation.Type == ObjClass.SDT)
                    {
                        (transformedObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    // Save persists the rename in the model before the instance XML is processed.
                    transformedObject.Save();
                }
            }

            // The placeholder web panel is looked up first, so it is created only once and reused
            // by later conversions.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // Validation, action reference updates and global replacement run on the whole
            // document before the level nodes are restructured.
            GlobalPreInstanceValidation(oldInstanceDocument);
            ObjectsInActionsUpdate(oldInstanceDocument.DocumentElement, objectTransformationList);
            GlobalReplacement(oldInstanceDocument);

            // Uses the first instance element found anywhere in the document and its direct
            // transaction child.
            XmlNode instance = oldInstanceDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transaction = (XmlElement)instance.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instance, transaction);

            foreach (XmlElement level in instance.SelectNodes("level"))
            {
                // The instance file name without extension is passed on to the level conversion.
                ConvertLevelNode(instance, level, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWithNode = level.SelectSingleNode("workWith");
                XmlNode entityManagerNode = level.SelectSingleNode("entityManager");
                if (workWithNode != null)
                {
                    // AppendChild moves the node out of the level into the transaction, since both
                    // belong to the same document.
                    transaction.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transaction.AppendChild(entityManagerNode);

                    // Only levels with an entityManager are checked against the main transaction's
                    // description attribute; a mismatch is logged as a warning, not corrected.
                    XmlNode descriptionAttributeNode = level.SelectSingleNode("descriptionAttribute");
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transaction, string.Format
                            ("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else
                {
                    // A level with no entityManager gets a generated one only if it is the main
                    // transaction's level.
                    if (mainTransactionName == level.Attributes["name"].Value)
                    {
                        transaction.AppendChild(GenerateSingleEntityManager(level));
                    }
                }

                // The level is removed once its useful children have been moved to the
                // transaction.
                RemoveNodes(level, "descriptionAttribute");
                instance.RemoveChild(level);
            }

            PostActionConversionFixReservedWords(instance);

            /********post process temporary document************/
            RemoveNodes(oldInstanceDocument.DocumentElement, "//view");
            // View and prompt nodes are dropped everywhere, then grid attributes are updated on
            // every element.
            RemoveNodes(oldInstanceDocument.DocumentElement, "//prompt");
            UpdateGridAttributes(oldInstanceDocument.DocumentElement, "//*");

            PostConversionMain(oldInstanceDocument, objectTransformationList);

            // Trims the existing instance's transaction children before they are merged.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            /********AppendingPatternInstanceToAppend************/
            if (patternInstanceToAppend != null)
            {
                // The existing instance lives in another XmlDocument, so its nodes must be
                // imported with ImportNode before insertion.
                XmlDocument temporaryDocumentElement = patternInstanceToAppend.InstanceData.Root.Element.OwnerDocument;

                XmlNode transactionWorkWithNode = transaction.SelectSingleNode("workWith");
                XmlNode transactionEntityManagerNode = transaction.SelectSingleNode("entityManager");

                foreach (XmlElement workWithModuleNode in temporaryDocumentElement.DocumentElement.SelectNodes("//workWith"))
                {
                    if (transactionWorkWithNode != null)
                    {
                        // Every module goes after the same reference node, so they end up in
                        // reverse order: modules A then B after W give W, B, A.
                        transaction.InsertAfter(oldInstanceDocument.ImportNode(workWithModuleNode, true), transactionWorkWithNode);
                    }
                    else
                    {
                        // With no converted workWith node, modules are appended at the end in
                        // document order.
                        transaction.AppendChild(oldInstanceDocument.ImportNode(workWithModuleNode, true));
                    }
                }

                foreach (XmlElement entityManagerModuleNode in temporaryDocumentElement.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (transactionEntityManagerNode != null)
                    {
                        transaction.InsertAfter(oldInstanceDocument.ImportNode(entityManagerModuleNode, true), transactionEntityManagerNode);
                    }
                    else
                    {
                        transaction.AppendChild(oldInstanceDocument.ImportNode(entityManagerModuleNode, true));
                    }
                }

                /****************************************************************************************************/

                XmlNode transactionPatternNode = temporaryDocumentElement.SelectSingleNode("//transaction");
                // Carries the "Apply ES Style" setting from the existing instance onto the
                // converted transaction; other values leave it unchanged.
                if (transactionPatternNode != null && transactionPatternNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transaction.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
                /****************************************************************************************************/
            }
            /********END:AppendingPatternInstanceToAppend************/

            ReleaseLog();
        }

        /// <summary>
        /// Removes from the existing instance's transaction every child whose
        /// ConvertedFrom90InstanceName is empty or equals this file name, ignoring case; error and
        /// warning elements are always kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
            {
                return;
            }

            // An instance without a transaction child needs no trimming.
            PatternInstanceElement transactionPatternInstanceToAppend = patternInstanceToAppend.InstanceData.Root.GetChild("transaction");
            if (transactionPatternInstanceToAppend == null)
            {
                return;
            }

            // Matches are collected first and removed afterwards, so the children are not changed
            // while being enumerated.
            BaseCollection<PatternInstanceElement> baseCollection = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement element in (BaseCollection<PatternInstanceElement>)transactionPatternInstanceToAppend.GetChildren())
            {
                if (element.Type == "GeneXus90ErrorToFixInConversion")
                {
                    continue;
                }
                if (element.Type == "GeneXus90WaringInConversion")
                {
                    continue;
                }
                // E.g. file name "Customer" matches a stored name "customer".
                if (string.IsNullOrEmpty(element.Properties["ConvertedFrom90InstanceName"].ToString())
                    || element.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
                {
                    baseCollection.Add(element);
                }
            }

            foreach (PatternInstanceElement node in baseCollection)
            {
                ((BaseCollection<PatternInstanceElement>)transactionPatternInstanceToAppend.GetChildren()).Remove(node);
            }
        }


        /// <summary>
        /// Handles both top-level actions and actions nested inside a comboAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {


            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        /// <summary>
        /// Rewrites an action's gxobject only when the referenced name does not resolve to an
        /// existing web panel, transaction or procedure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // A null or empty converted name leaves the action unchanged.
            if ((actionNode.Attributes["gxobject"] != null) && (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
            {
                string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (objectName != string.Empty)
                {
                    if ((KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null) 
                        && (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null) 
                        && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null) 
                        && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                        )
                    {

                        bool success = false;
                        // The loop does not stop at the first match, so a later matching
                        // transformation overwrites an earlier one.
                        foreach (ObjectTransformation objectTransformation in objectTransformationList)
                        {
                            if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                                success = true;
                            }
                        }
                        if (!success)
                        {
                            // Fallback guesses. "CustomerView" becomes "CustomerEntityManager"; if
                            // no such web panel exists, it becomes "CustomerEntityManagerT", and
                            // "WWCustomer" would become "WWTCustomer". Replace is case-sensitive
                            // and changes every occurrence.
                            objectName = objectName.Replace("View", "EntityManager");
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = objectName;
                            }
                            else
                            {
                                objectName = objectName.Replace("WW", "WWT");
                                objectName = objectName.Replace("EntityManager", "EntityManagerT");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = objectName;
                                }
                                else
                                {
                                    // The message names the last name tried, not the original
                                    // reference.
                                    string message = "Object " + objectName + " referenced in property GXObject does not exists. " + "Action " + actionNode.Attributes["name"].Value + ".";
                                    LogWarning(message);
                                    // The error is attached to the action's grandparent: the
                                    // actions owner for plain actions, or the actions node for
                                    // combo actions.
                                    LogInstanceError(actionNode.ParentNode.ParentNode, message);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Runs UpdateUserCode over the beginCode and endCode of every eventOrSub element, passing
        /// the element's grandparent as the context for any logging; missing attributes are
        /// skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement eventNode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventNode.Attributes["beginCode"] != null)
                {
                    eventNode.Attributes["beginCode"].Value = UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
                }
                if (eventNode.Attributes["endCode"] != null)
                {
                    eventNode.Attributes["endCode"].Value = UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
                }
            }
        }
        #endregion
    }
}
