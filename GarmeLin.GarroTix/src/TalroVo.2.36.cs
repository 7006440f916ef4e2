/*
 * Converts one older pattern instance XML document, in place, into the current instance layout.
 * Before the XML is touched it renames knowledge-base objects listed in the transformation list
 * and makes sure a shared dummy web panel exists. It then rewrites action and code references,
 * moves each level's workWith and entityManager nodes under the transaction node, and drops the
 * level, view and prompt nodes. Last, elements from an existing pattern instance are merged in.
 * The base class supplies the shared state: the base path, settings file, current model, main
 * transaction and the instance to append.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            int templatesIndex;
            XmlDocument instanceDocument, templatesDocument;
            XmlNode instanceNode, templateToCreateNode = null;
            XmlElement transactionNode;
            BaseCollection<ObjectTransformation> objectTransformationList;

            // The base path is the folder that holds the instance file.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            // If that folder is under a "Templates" folder, cut the path back to it. 9 is the
            // length of "Templates": "C:\KB\Templates\Foo" becomes "C:\KB\Templates". A match at
            // index 0 is not trimmed, because the test is > 0.
            templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);

            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
            }

            instanceDocument = oldInstanceFile.BaseDocument;

            // Opens the log that ReleaseLog closes at the end of the method. Log output must come
            // between the two calls.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);

            FindOldSettingsFile();

            objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformationData in objectTransformationList)
            {
                // An object is renamed only when its old name exists and the new name is still
                // free. A rerun or a name clash therefore leaves the model unchanged.
                KBObject obj = KBObject.Get(currentModel, objectTransformationData.NewObjectClassName, new QualifiedName(objectTransformationData.OldName));
                if (obj != null && KBObject.Get(currentModel, objectTransformationData.NewObjectClassName, new QualifiedName(objectTransformationData.NewName)) == null)
                {
                    obj.Name = objectTransformationData.NewName;

                    // A renamed SDT also gets its collection item name from the new name, so
                    // "Order" gives "OrderItem".
                    if (objectTransformationData.NewObjectClassName == ObjClass.SDT)
                    {
                        (obj as SDT).SDTStructure.Root.CollectionItemName = objectTransformationData.NewName + "Item";
                    }

                    Log($"Renaming object {objectTransformationData.OldName} to {objectTransformationData.NewName}");
                    obj.Save();
                }
            }

            // The dummy web panel is looked up by name and created only once. Later conversions
            // reuse the saved object.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                _dummyWebPanelObject.Rules.Source = string.Empty;
                _dummyWebPanelObject.Events.Source = string.Empty;
                _dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
                _dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // This order matters: validation first, then action gxobject references are resolved
            // against the renamed objects, then the instance-wide text replacements run.
            GlobalPreInstanceValidation(instanceDocument);
            ObjectsInActionsUpdate(instanceDocument.DocumentElement, objectTransformationList);
            GlobalReplacement(instanceDocument); //Searches old refences and replacements in entire instance

            // Uses the first instance element found anywhere in the document. The transaction
            // child is cast to an element and used without a null check.
            instanceNode = instanceDocument.DocumentElement.SelectSingleNode("//instance");
            transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // Each level is converted, its workWith and entityManager children are moved up, and
            // then the level itself is removed.
            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild moves the node rather than copying it, so it is detached from
                    // the level before the level is removed.
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // When the level's description attribute name differs from the main
                    // transaction's description attribute, only a warning is logged. The instance
                    // value is then discarded with the level.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RemoveNodes(levelNode, "descriptionAttribute");
                instanceNode.RemoveChild(levelNode);
            }

            // Runs after every level has been merged, so it sees the final transaction subtree.
            PostActionConversionFixReservedWords(instanceNode);

            // The view and prompt nodes are removed at any depth.
            RemoveNodes(instanceDocument.DocumentElement, "//view");
            RemoveNodes(instanceDocument.DocumentElement, "//prompt");
            RemoveObsoleteAttributes(instanceDocument.DocumentElement, "//*");

            // These replacements run after the restructuring because they need the whole converted
            // instance.
            PostConversionMain(instanceDocument, objectTransformationList);//Those replacements that need the entire instance to work

            // Drops this file's earlier conversion output from the pattern instance before it is
            // serialized. This way only elements that came from other instances are merged back
            // in.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            if (patternInstanceToAppend != null)
            {
                templatesDocument = patternInstanceToAppend.PatternPart.Instance.Serialize().OwnerDocument;

                XmlNode workWithNodeInTransaction = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerNodeInTransaction = transactionNode.SelectSingleNode("entityManager");

                // Each imported workWith is inserted before the one moved in from this instance,
                // so template nodes come first. If the transaction has no workWith, the node is
                // appended. ImportNode makes a deep copy owned by the instance document.
                foreach (XmlElement node in templatesDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNodeInTransaction != null)
                        transactionNode.InsertBefore(instanceDocument.ImportNode(node, true), workWithNodeInTransaction);
                    else
                        transactionNode.AppendChild(instanceDocument.ImportNode(node, true));
                }

                foreach (XmlElement node in templatesDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNodeInTransaction != null)
                        transactionNode.InsertBefore(instanceDocument.ImportNode(node, true), entityManagerNodeInTransaction);
                    else
                        transactionNode.AppendChild(instanceDocument.ImportNode(node, true));
                }

                // The only transaction setting carried over is an updateTransaction value of
                // "Apply ES Style". Any other value leaves the instance's own setting unchanged.
                templateToCreateNode = templatesDocument.SelectSingleNode("//transaction");
                if (templateToCreateNode != null)
                {
                    if (templateToCreateNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                        transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // With nothing to append, or no transaction element in it, there is nothing to prune.
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement transactionNodeInPattern = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");

            if (transactionNodeInPattern == null)
                return;

            BaseCollection<PatternInstanceElement> eventsToRemove = new BaseCollection<PatternInstanceElement>();

            foreach (PatternInstanceElement patternInstanceEvent in transactionNodeInPattern.Children)
            {
                // The two marker children are always kept. Any other child is removed if its
                // ConvertedFrom90InstanceName is empty or matches this file's name in any letter
                // case. Children from other instance files stay.
                if (string.Equals(patternInstanceEvent.Name, "GeneXus90ErrorToFixInConversion"))
                {
                    continue;
                }
                else if (string.Equals(patternInstanceEvent.Name, "GeneXus90WaringInConversion"))
                {
                    continue;
                }
                else if (string.IsNullOrEmpty(patternInstanceEvent.Properties["ConvertedFrom90InstanceName"].ToString()))
                {
                    eventsToRemove.Add(patternInstanceEvent);
                }
                else if (string.Equals(patternInstanceEvent.Properties["ConvertedFrom90InstanceName"].ToString().ToLower(), instanceFileName.ToLower()))
                {
                    eventsToRemove.Add(patternInstanceEvent);
                }
            }

            // Removal happens after the loop, so Children is not changed while it is being
            // enumerated.
            foreach (PatternInstanceElement element in eventsToRemove)
            {
                transactionNodeInPattern.Children.Remove(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Covers actions directly under an actions node and actions nested inside a
            // comboAction.
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Acts only when gxobject is present and resolves to a non-empty name that is not an
            // existing web panel, transaction or procedure. Valid references are left as they are.
            if ((actionNode.Attributes["gxobject"] != null) && (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
            {
                string referenceValue = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if ((referenceValue != string.Empty)
                    && (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceValue)) == null)
                    && (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(referenceValue)) == null)
                    && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(referenceValue)) == null)
                    && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(referenceValue)) == null)
                    )
                {
                    bool objectTransformationFound = false;
                    // The name comparison ignores case. Every matching entry is applied, so the
                    // last match in the list decides the new name.
                    foreach (var objectTransformation in objectTransformationList)
                    {
                        if (objectTransformation.OldName.ToLower() == referenceValue.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            objectTransformationFound = true;
                        }
                    }
                    if (!objectTransformationFound)
                    {
                        // Fallback for names with no transformation entry. "CustomerView" is first
                        // tried as "CustomerEntityManager". Replace changes every occurrence in
                        // the name.
                        referenceValue = referenceValue.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceValue)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = referenceValue;
                            return;
                        }

                        // Second try with the T-suffixed names: "CustomerEntityManager" becomes
                        // "CustomerEntityManagerT", and "WWCustomer" becomes "WWTCustomer".
                        referenceValue = referenceValue.Replace("WW", "WWT");
                        referenceValue = referenceValue.Replace("EntityManager", "EntityManagerT");

                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceValue)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = referenceValue;
                            return;
                        }

                        // If no candidate exists, the message is logged and also attached as an
                        // instance error. It is placed two levels above the action, which is the
                        // node that holds the actions list, or the actions node for a comboAction.
                        string message = "Object " + referenceValue + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(message);
                        LogInstanceError(actionNode.ParentNode.ParentNode, message);
                    }
                }
            }
        }

        /// <summary>
        /// Search all properties BeginCode and EndCode event and sub in the instance, replace the content according with the dependency
        /// defined in objectTransformationList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Each eventOrSub element's beginCode and endCode attributes are rewritten separately,
            // and a missing attribute is skipped. The grandparent node is passed to
            // UpdateUserCode, presumably as the place where problems are reported.
            foreach (XmlElement child in documentElement.SelectNodes("//eventOrSub"))
            {
                if (child.Attributes["beginCode"] != null)
                {
                    child.Attributes["beginCode"].Value = UpdateUserCode(child.Attributes["beginCode"].Value, objectTransformationList, child.ParentNode.ParentNode);
                }
                if (child.Attributes["endCode"] != null)
                {
                    child.Attributes["endCode"].Value = UpdateUserCode(child.Attributes["endCode"].Value, objectTransformationList, child.ParentNode.ParentNode);
                }
            }
        }
    }
}
