/*
 * Converts an old-format pattern instance file into the current instance layout and, when a
 * pattern instance to append is set, merges that instance's views back in. ConvertDocument first
 * renames model objects listed as transformations and ensures a shared dummy web panel exists. It
 * then rewrites the configuration XML: it updates action object references, folds each level into
 * the transaction node and drops view and prompt nodes. Renames are saved before action references
 * are checked, so a lookup by an old name fails and falls through to the transformation list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;


namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Relies on state from PatternImportHelper such as currentModel, instanceBasePath,
    /// oldSettingsFile, patternInstanceToAppend, mainTransactionName and _mainTransactionObject,
    /// and on its helpers for logging and XML cleanup.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            int index;

            XmlDocument configurationDocument;

            BaseCollection<ObjectTransformation> transformationList;

            XmlNode instanceNode;
            XmlElement transactionNode;
            XmlNode workWithNode;
            XmlNode entityManagerNode;
            XmlNode descriptionAttributeNode;

            XmlDocument configurationAfterWWUpdateDocument;
            XmlNode transactionWorkWithNode;
            XmlNode transactionEntityManagerNode;
            XmlNode appendedTransactionNode;

            KBObject kbObject;

            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);

            // Cuts the directory path back to its Templates folder, e.g. "C:\KB\Templates\Sub"
            // becomes "C:\KB\Templates"; a match at position 0 or no match leaves the path
            // unchanged because the test is index > 0.
            index = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);

            if (index > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, index + "Templates".Length);
            }

            configurationDocument = oldInstanceFile.ConfigurationDocument;

            // Logging starts here and ReleaseLog at the end of the method closes it, so every Log
            // call in between lands in this instance's log.
            CreateLog();

            this.Log("Converting instance: " + oldInstanceFile.FileName);

            FindOldSettingsFile();

            // The settings file has to be located first, because this call reads
            // this.oldSettingsFile.
            transformationList = this.GetObjectsTransformationFromOldInstance(this.oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in transformationList)
            {
                // An object is renamed only when its old name exists and its new name is still
                // free, so running the conversion again on the same model leaves objects that are
                // already renamed untouched.
                kbObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));

                if (kbObject == null)
                {
                    continue;
                }

                if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) != null)
                {
                    continue;
                }

                kbObject.Name = objectTransformation.NewName;

                // SDT collection items are renamed to match, e.g. NewName "CustomerSDT" gives item
                // name "CustomerSDTItem".
                if (objectTransformation.Type == ObjClass.SDT)
                {
                    (kbObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                }

                this.Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                // Each rename is saved at once, so the later KBObject.Get lookups in
                // ObjectInActionUpdate already see the new names.
                kbObject.Save();
            }

            // The dummy web panel is created only once per model and reused by later conversions;
            // it is kept as a web component in the LanviRa folder.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                _dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
                _dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            GlobalPreInstanceValidation(configurationDocument);

            // This runs before GlobalReplacement, so gxobject values are matched against the names
            // they had before any global text replacement.
            this.ObjectsInActionsUpdate(configurationDocument.DocumentElement, transformationList);
            GlobalReplacement(configurationDocument);

            instanceNode = configurationDocument.DocumentElement.SelectSingleNode("//instance");
            // The cast assumes the instance node has a transaction child element; a missing one
            // leaves transactionNode null and the loop below fails on AppendChild.
            transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

            this.UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // Each old level is converted, and its workWith and entityManager children are moved
            // under the transaction node. The level itself is then removed from the instance.
            foreach (XmlElement level in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, level, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                workWithNode = level.SelectSingleNode("workWith");
                entityManagerNode = level.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    descriptionAttributeNode = level.SelectSingleNode("descriptionAttribute");

                    // _mainTransactionObject is dereferenced here without a null check, and the
                    // instance's descriptionAttribute must carry a name attribute. A mismatch only
                    // logs a warning and does not stop the conversion.
                    if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
                    {
                        if (descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                        {
                            LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                        }
                    }
                }
                else if (mainTransactionName == level.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(level));
                }

                RemoveNodes(level, "descriptionAttribute");
                instanceNode.RemoveChild(level);
            }

            this.PostActionConversionFixReservedWords(instanceNode);

            // View and prompt nodes are removed only after every level has been folded into the
            // transaction node.
            RemoveNodes(configurationDocument.DocumentElement, "//view");
            RemoveNodes(configurationDocument.DocumentElement, "//prompt");
            CleanNodes(configurationDocument.DocumentElement, "//*");

            PostConversionMain(configurationDocument, transformationList);

            // This prunes the existing instance before it is serialized below, so transaction
            // children tagged with this instance file name, or untagged, are not merged back.
            this.FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            if (patternInstanceToAppend != null)
            {
                // The existing instance is serialized into a separate document, so its nodes must
                // be brought in with ImportNode before they can be attached to
                // configurationDocument.
                configurationAfterWWUpdateDocument = CreateXmlDocument(patternInstanceToAppend.PatternPart.Instance.Serialize());

                transactionWorkWithNode = transactionNode.SelectSingleNode("workWith");
                transactionEntityManagerNode = transactionNode.SelectSingleNode("entityManager");

                // A workWith from the existing instance takes the place of the converted one if
                // there is one; otherwise it is appended.
                foreach (XmlElement appendedWorkWith in configurationAfterWWUpdateDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (transactionWorkWithNode != null)
                    {
                        transactionNode.ReplaceChild(configurationDocument.ImportNode(appendedWorkWith, true), transactionWorkWithNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(configurationDocument.ImportNode(appendedWorkWith, true));
                    }
                }

                foreach (XmlElement appendedEntityManager in configurationAfterWWUpdateDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (transactionEntityManagerNode != null)
                    {
                        transactionNode.ReplaceChild(configurationDocument.ImportNode(appendedEntityManager, true), transactionEntityManagerNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(configurationDocument.ImportNode(appendedEntityManager, true));
                    }
                }

                appendedTransactionNode = configurationAfterWWUpdateDocument.SelectSingleNode("//transaction");

                // Only the "Apply ES Style" value is carried over from the existing instance; any
                // other value keeps the converted updateTransaction setting.
                if (appendedTransactionNode != null && appendedTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            PatternInstanceElement transactionNode;

            BaseCollection<PatternInstanceElement> nodeToRemoveCollection;


            if (patternInstanceToAppend == null)
            {
                return;
            }

            transactionNode = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.SelectSingleNode("transaction");

            if (transactionNode == null)
            {
                return;
            }

            nodeToRemoveCollection = new BaseCollection<PatternInstanceElement>();

            // Matches are collected first and removed in a second loop, because removing from
            // Children while enumerating it would change the collection being walked.
            foreach (PatternInstanceElement element in transactionNode.Children)
            {
                // The conversion error and warning marker elements are always kept, whatever their
                // source attribute says.
                if (element.Name == "GeneXus90ErrorToFixInConversion")
                {
                    continue;
                }

                if (element.Name == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                // The comparison ignores case, e.g. a stored "CustomerWW" matches an instance file
                // named "customerww".
                if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) ||
                    element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    nodeToRemoveCollection.Add(element);
                }
            }

            foreach (PatternInstanceElement nodeToRemove in nodeToRemoveCollection)
            {
                transactionNode.Children.Remove(nodeToRemove);
            }
        }

        /// <summary>
        /// Plain actions and actions nested inside combo actions are handled alike. Each one is
        /// passed to ObjectInActionUpdate.
        /// </summary>
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            XmlNodeList actionNodeList;
            XmlNodeList comboActionNodeList;

            actionNodeList = documentElement.SelectNodes("//actions/action");

            foreach (XmlNode actionNode in actionNodeList)
            {
                this.ObjectInActionUpdate(actionNode, objectTransformationList);
            }

            comboActionNodeList = documentElement.SelectNodes("//actions/comboAction/action");

            foreach (XmlNode actionNode in comboActionNodeList)
            {
                this.ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        /// <summary>
        /// Rewrites an action's gxobject reference only when no object of that name exists. It
        /// first tries the transformation list, then falls back to derived EntityManager and
        /// T-suffixed web panel names. If nothing resolves, it logs an error on the action's
        /// grandparent node.
        /// </summary>
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null && base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string gxObjectValue;

                gxObjectValue = base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                // An empty converted name is left as is and produces no warning.
                if (gxObjectValue != string.Empty)
                {
                    if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectValue)) == null &&
                        KBObject.Get(this.currentModel, ObjClass.Transaction, new QualifiedName(gxObjectValue)) == null &&
                        KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(gxObjectValue)) == null &&
                        KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(gxObjectValue)) == null)
                    {
                        bool wasTransformationApplied = false;
                        // Every matching transformation is applied, so if several share an old
                        // name, the last one in the list sets the value.
                        foreach (ObjectTransformation objectTransformation in objectTransformationList)
                        {
                            if (objectTransformation.OldName.ToLower() == gxObjectValue.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                                wasTransformationApplied = true;
                            }
                        }

                        if (!wasTransformationApplied)
                        {
                            // Replace changes every occurrence of "View". For example,
                            // "CustomerView" becomes "CustomerEntityManager" and is kept if such a
                            // web panel exists.
                            gxObjectValue = gxObjectValue.Replace("View", "EntityManager");
                            if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectValue)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = gxObjectValue;
                            }
                            else
                            {
                                // Second fallback: "CustomerEntityManager" becomes
                                // "CustomerEntityManagerT" and "WWCustomer" becomes "WWTCustomer".
                                // The value is kept only if that web panel exists.
                                gxObjectValue = gxObjectValue.Replace("WW", "WWT");
                                gxObjectValue = gxObjectValue.Replace("EntityManager", "EntityManagerT");
                                if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectValue)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = gxObjectValue;
                                }
                                else
                                {
                                    string logMessage;

                                    // The logged name is the last candidate tried, not the
                                    // original gxobject value.
                                    logMessage = "Object " + gxObjectValue + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                                    this.LogWarning(logMessage);
                                    this.LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the beginCode and endCode text of every eventOrSub node through UpdateUserCode.
        /// Attributes that are absent are skipped.
        /// </summary>
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            XmlNodeList actionNodeList;

            actionNodeList = documentElement.SelectNodes("//eventOrSub");

            foreach (XmlElement actionNode in actionNodeList)
            {
                if (actionNode.Attributes["beginCode"] != null)
                {
                    // The grandparent node is passed along so that UpdateUserCode can attach any
                    // messages to the enclosing instance element.
                    actionNode.Attributes["beginCode"].Value = this.UpdateUserCode(actionNode.Attributes["beginCode"].Value, objectTransformationList, actionNode.ParentNode.ParentNode);
                }

                if (actionNode.Attributes["endCode"] != null)
                {
                    actionNode.Attributes["endCode"].Value = this.UpdateUserCode(actionNode.Attributes["endCode"].Value, objectTransformationList, actionNode.ParentNode.ParentNode);
                }
            }
        }
    }
}
