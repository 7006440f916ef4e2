/*
 * Converts an older pattern instance XML document into the entity-services layout and merges it
 * with an existing pattern instance when there is one. ConvertDocument drives the work: it derives
 * the instance base path, renames knowledge-base objects listed in the old settings, makes sure a
 * placeholder web panel exists, and rewrites action object references. It then moves each level
 * node's workWith and entityManager children under the transaction node, removes the levels and
 * leftover nodes, and imports the kept parts of the existing instance. CreateLog runs first and
 * ReleaseLog last, so every logging call happens between them.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Converter;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
    // -----------------------
    // K2BES IMPORT HELPER
    // -----------------------
    internal class TalroVo : PatternImportHelper
    {
        #region Conversion 12.9 methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // Trims the directory back to the end of its "Templates" segment: for
            // "C:\kb\Templates\Sub", the match index plus 9 (the length of "Templates") keeps
            // "C:\kb\Templates". When there is no match (-1) or the match is at index 0, the full
            // directory is kept.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            int templatesPos = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesPos > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesPos + 9);
            }

            // Assumes the instance file's document is an XmlDocument; any other type throws here.
            XmlDocument instDocumentXML = (XmlDocument)oldInstanceFile.Document;

            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);

            //Getting old settings file
            FindOldSettingsFile();

            // Old/new name pairs with their object class. They drive the renames below and are
            // passed on to the action and post-conversion updates.
            BaseCollection<ObjectTransformation> objectTransformations = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformations)
            {
                // The lookup uses the old name; if no such object exists, that transformation is
                // skipped.
                KBObject objectToRename = KBObject.Get(currentModel, objectTransformation.ObjClass, new QualifiedName(objectTransformation.OldName));

                // Renames only when the target name is still free, so a repeated conversion
                // doesn't collide with an object that was already renamed.
                if (objectToRename != null && KBObject.Get(currentModel, objectTransformation.ObjClass, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    objectToRename.Name = objectTransformation.NewName;

                    if (objectTransformation.ObjClass == ObjClass.SDT)
                    {
                        SDT objSDT = objectToRename as SDT;
                        // Keeps the collection item name in step with the new type name, e.g.
                        // "Customers" becomes "CustomersItem".
                        objSDT.SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                    }

                    Log($"Renaming object {objectTransformation.OldName} to {objectTransformation.NewName}");
                    // Each renamed object is saved on its own, inside the loop.
                    objectToRename.Save();
                }
            }

            //Create dummy object
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

            // The placeholder panel is created only when missing, so later conversions reuse the
            // same object.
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

            //GlobalErrorChecks
            GlobalPreInstanceValidation(instDocumentXML);

            // Runs before the levels are restructured, while actions still sit at their original
            // positions.
            ObjectsInActionsUpdate(instDocumentXML.DocumentElement, objectTransformations);
            GlobalReplacement(instDocumentXML);

            // Takes the first instance element anywhere in the document; both this node and its
            // transaction child must exist, or the code below fails.
            XmlNode instanceNode = instDocumentXML.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                // The file name without extension identifies this instance while the level is
                // converted.
                ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild on a node already in this document moves it out of the level and
                    // into the transaction.
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // Warns only when both description attributes exist and their names differ;
                    // the comparison is case-sensitive.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttributeNode.Attributes["name"].Value,
                            _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    // A level that has no entityManager but carries the main transaction's name
                    // gets a generated one instead.
                    transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RemoveNodes(levelNode, "descriptionAttribute");
                // The level is dropped after its useful children have been moved out.
                instanceNode.RemoveChild(levelNode);
            }

            PostActionConversionFixReservedWords(instanceNode);

            // View and prompt nodes are removed from the whole document, at any depth.
            RemoveNodes(instDocumentXML.DocumentElement, "//view");
            RemoveNodes(instDocumentXML.DocumentElement, "//prompt");
            RemoveConversionAttributes(instDocumentXML.DocumentElement, "//*");

            PostConversionMain(instDocumentXML, objectTransformations);

            // Runs before the existing instance is serialized below, so the elements it removes
            // are not imported back. It returns at once when there is nothing to append.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            if (patternInstanceToAppend != null)
            {
                // The serialized instance belongs to a separate document, so its nodes must go
                // through ImportNode before they can be inserted here.
                XmlDocument existentPatternInstance = (XmlDocument)((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Serialize().OwnerDocument;

                XmlNode workWithTargetNode = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerTargetNode = transactionNode.SelectSingleNode("entityManager");

                // The target is read before the loop, so every existing workWith lands before the
                // first converted one and keeps its original relative order. With no target, each
                // one is appended at the end.
                foreach (XmlElement workWithNode in existentPatternInstance.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithTargetNode != null)
                        transactionNode.InsertBefore(instDocumentXML.ImportNode(workWithNode, true), workWithTargetNode);
                    else
                        transactionNode.AppendChild(instDocumentXML.ImportNode(workWithNode, true));
                }

                foreach (XmlElement entityManagerNode in existentPatternInstance.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerTargetNode != null)
                        transactionNode.InsertBefore(instDocumentXML.ImportNode(entityManagerNode, true), entityManagerTargetNode);
                    else
                        transactionNode.AppendChild(instDocumentXML.ImportNode(entityManagerNode, true));
                }

                XmlNode existentInstanceMainTransaction = existentPatternInstance.SelectSingleNode("//transaction");
                // Carries the "Apply ES Style" setting over from the existing instance. The
                // updateTransaction attribute must be present on both transaction nodes.
                if (existentInstanceMainTransaction != null && existentInstanceMainTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");

            if (transactionElement != null)
            {
                BaseCollection<PatternInstanceElement> posToFix = new BaseCollection<PatternInstanceElement>();

                foreach (PatternInstanceElement element in transactionElement.Children)
                {
                    // Error and warning marker elements are always kept.
                    if (element.Type == "GeneXus90ErrorToFixInConversion")
                        continue;

                    if (element.Type == "GeneXus90WaringInConversion")
                        continue;

                    string convertedFromInstanceName = element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                    // Elements that have no source instance name, or that came from this same
                    // instance file (compared case-insensitively), are collected for removal
                    // because this conversion regenerates them.
                    if (String.IsNullOrEmpty(convertedFromInstanceName) || convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
                    {
                        posToFix.Add(element);
                    }
                }

                //Removing elements in the pattern file
                foreach (PatternInstanceElement element in posToFix)
                {
                    // Removal happens in a second loop so the children collection is not changed
                    // while it is being enumerated.
                    transactionElement.Children.Remove(element);
                }
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Covers plain actions and, in the second loop, actions nested inside combo actions.
            foreach (XmlNode workWithAction in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(workWithAction, objectTransformationList);
            }

            foreach (XmlNode comboWithAction in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(comboWithAction, objectTransformationList);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null)
            {
                // A null or empty converted name leaves the action untouched.
                string configuredGXImageValue = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (configuredGXImageValue != null)
                {
                    string procedureOrPanelOrTransaction = configuredGXImageValue;
                    if (procedureOrPanelOrTransaction != string.Empty)
                    {
                        // Tries web panel, then transaction, then procedure. If any of these
                        // objects exists, the reference is already valid and nothing changes.
                        KBObject kbObject =
                        KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(procedureOrPanelOrTransaction)) ??
                        (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(procedureOrPanelOrTransaction)) ??
                        (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(procedureOrPanelOrTransaction)) ??
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(procedureOrPanelOrTransaction))));

                        if (kbObject == null)
                        {
                            bool multipleActionListed = false;

                            foreach (ObjectTransformation objectTransformation in objectTransformationList)
                            {
                                // The match ignores case, and every matching transformation is
                                // applied, so the last match in the list wins.
                                if (objectTransformation.OldName.ToLower() == procedureOrPanelOrTransaction.ToLowerInvariant())
                                {
                                    actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                                    multipleActionListed = true;
                                }
                            }

                            if (!multipleActionListed)
                            {
                                // Fallback guess: "CustomerView" becomes "CustomerEntityManager",
                                // and it is used if a web panel with that name exists.
                                procedureOrPanelOrTransaction = procedureOrPanelOrTransaction.Replace("View", "EntityManager");

                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(procedureOrPanelOrTransaction)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = procedureOrPanelOrTransaction;
                                    return;
                                }

                                // Second guess: every "WW" becomes "WWT" and every "EntityManager"
                                // becomes "EntityManagerT", so "CustomerView" ends up as
                                // "CustomerEntityManagerT".
                                procedureOrPanelOrTransaction = procedureOrPanelOrTransaction.Replace("WW", "WWT");
                                procedureOrPanelOrTransaction = procedureOrPanelOrTransaction.Replace("EntityManager", "EntityManagerT");

                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(procedureOrPanelOrTransaction)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = procedureOrPanelOrTransaction;
                                    return;
                                }

                                // The message names the last candidate tried, after both
                                // replacement steps.
                                string message = "Object " + procedureOrPanelOrTransaction + " referenced in property GXObject does not exists. " +
                                                    "Action " + actionNode.Attributes["name"].Value + ".";

                                LogWarning(message);

                                // The error is recorded on the action's grandparent, which for a
                                // plain action is the element that contains the actions list.
                                LogInstanceError(actionNode.ParentNode.ParentNode, message);
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // beginCode and endCode are rewritten independently, and a missing attribute is
            // skipped. The event's grandparent node is passed as the context for the update.
            foreach (XmlElement eventCode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventCode.Attributes["beginCode"] != null)
                {
                    eventCode.Attributes["beginCode"].Value = UpdateUserCode(eventCode.Attributes["beginCode"].Value, objectTransformationList, eventCode.ParentNode.ParentNode);
                }

                if (eventCode.Attributes["endCode"] != null)
                {
                    eventCode.Attributes["endCode"].Value = UpdateUserCode(eventCode.Attributes["endCode"].Value, objectTransformationList, eventCode.ParentNode.ParentNode);
                }
            }
        }
    }
}
