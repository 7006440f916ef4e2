/*
 * Converts an old pattern instance XML document in place to the current layout, using fields such
 * as currentModel, mainTransactionName, _mainTransactionObject and patternInstanceToAppend.
 * ConvertDocument first renames knowledge base objects listed in the transformation list and makes
 * sure a dummy web panel exists. It then rewrites action object references, moves each level's
 * workWith and entityManager nodes under the transaction node and deletes the levels. Finally it
 * prunes and merges elements from patternInstanceToAppend. All logging happens between CreateLog
 * and ReleaseLog.
 */
namespace GarmeLin.GarroTix
{
    using Artech.Common.Helpers.Patterns;
    using Artech.Packages.Patterns.Custom;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using Artech.Common.Collections;
    using System.Windows.Forms;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Packaging;
    using Artech.Common.Helpers.FileFolderStructure;
    using Artech.Common.Helpers.Language;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Artech.Packages.Patterns.Objects;
    using Properties;

    /// <summary>
    /// Converts old GarroTix instances to the current instance format.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // Holds only the file name, without its directory; FixPatternInstanceToAppend compares
            // it case-insensitively against ConvertedFrom90InstanceName values.
            string instanceFileName = Path.GetFileName(oldInstanceFile.FileName);

            // The directory is cut just after its first "Templates", e.g. "C:\KB\Templates\Old"
            // becomes "C:\KB\Templates"; a path with no "Templates", or one starting with it at
            // index 0, is left whole.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);

            XmlDocument xmlDoc = oldInstanceFile.Document;
            // Opens the log that every later Log and warning call writes to; it is closed by
            // ReleaseLog at the end of this method.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);
            // Runs before oldSettingsFile is passed to GetObjectsTransformationFromOldInstance on
            // the next call.
            FindOldSettingsFile();

            BaseCollection<ObjectTransformation> objTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objTransformation in objTransformationList)
            {
                // An old object that no longer exists, for example one renamed by an earlier run,
                // is skipped rather than renamed.
                KBObject kbObject = KBObject.Get(currentModel, objTransformation.Type, new QualifiedName(objTransformation.OldName));
                if (kbObject == null)
                    continue;

                // If an object with the new name already exists, the rename is skipped so the two
                // names never collide.
                if (KBObject.Get(currentModel, objTransformation.Type, new QualifiedName(objTransformation.NewName)) != null)
                    continue;

                kbObject.Name = objTransformation.NewName;
                // SDT collection items are renamed to match, e.g. renaming to "Customer" sets the
                // item name "CustomerItem".
                if (objTransformation.Type == ObjClass.SDT)
                    (kbObject as SDT).SDTStructure.Root.CollectionItemName = objTransformation.NewName + "Item";

                Log("Renaming object " + objTransformation.OldName + " to " + objTransformation.NewName);
                kbObject.Save();
            }

            // The web panel is created only once per model and reused after that. It is an empty
            // web component in the LanviRa folder.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            // The panel has empty rules and events, is marked as a web component and goes in the
            // "LanviRa" folder.
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = @"Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // Validation, reference updates and global replacement must run before the level nodes
            // are restructured; RevertReplacements at the end undoes the replacements.
            GlobalPreInstanceValidation(xmlDoc);
            // Renames are already saved at this point, so the knowledge base lookups inside this
            // call find objects under their new names.
            ObjectsInActionsUpdate(xmlDoc.DocumentElement, objTransformationList);
            GlobalReplacement(xmlDoc);

            XmlNode instanceNode = xmlDoc.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // Each level is converted and emptied of its workWith/entityManager nodes, then
            // removed from the instance, so no level element remains afterwards.
            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelNode, instanceFileName);

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                // AppendChild moves the node out of the level, so it survives the level's removal
                // below.
                if (workWithNode != null)
                    transactionNode.AppendChild(workWithNode);

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // A differing description attribute only produces a warning; the instance
                    // value is not changed and conversion goes on.
                    if (descriptionAttributeNode != null &&
                        _mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
                        descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttributeNode.Attributes["name"].Value,
                            _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RemoveNodes(levelNode, "descriptionAttribute");
                instanceNode.RemoveChild(levelNode);
            }

            PostActionConversionFixReservedWords(instanceNode);

            // View and prompt nodes are dropped everywhere in the document, at any depth.
            RemoveNodes(xmlDoc.DocumentElement, "//view");
            RemoveNodes(xmlDoc.DocumentElement, "//prompt");
            RevertReplacements(xmlDoc.DocumentElement, "//*");

            PostConversionMain(xmlDoc, objTransformationList);

            FixPatternInstanceToAppend(patternInstanceToAppend, instanceFileName);

            // Appended nodes are imported as deep copies into xmlDoc and placed before the
            // existing workWith/entityManager, or at the end if there is none.
            if (patternInstanceToAppend != null)
            {
                XmlDocument xmlDocumentToAppend = patternInstanceToAppend.PatternPart.RootElement.XmlElement.OwnerDocument;

                // Captured once before the loops, so every imported node is inserted before the
                // same original node and the imported nodes keep their source order.
                XmlNode currentWorkWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode currentEntityManagerNode = transactionNode.SelectSingleNode("entityManager");

                foreach (XmlElement workWithToAppend in xmlDocumentToAppend.DocumentElement.SelectNodes("//workWith"))
                {
                    if (currentWorkWithNode != null)
                        transactionNode.InsertBefore(xmlDoc.ImportNode(workWithToAppend, true), currentWorkWithNode);
                    else
                        transactionNode.AppendChild(xmlDoc.ImportNode(workWithToAppend, true));
                }

                foreach (XmlElement entityManagerToAppend in xmlDocumentToAppend.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (currentEntityManagerNode != null)
                        transactionNode.InsertBefore(xmlDoc.ImportNode(entityManagerToAppend, true), currentEntityManagerNode);
                    else
                        transactionNode.AppendChild(xmlDoc.ImportNode(entityManagerToAppend, true));
                }

                XmlNode transactionToAppend = xmlDocumentToAppend.SelectSingleNode("//transaction");
                // Only the "Apply ES Style" value is copied over; any other value in the appended
                // instance leaves this transaction's setting as it is.
                if (transactionToAppend != null && transactionToAppend.Attributes["updateTransaction"].Value == "Apply ES Style")
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }

            ReleaseLog();
        }

        /// <summary>
        /// Removes from the other instance's transaction element every child whose
        /// ConvertedFrom90InstanceName is empty or equals this file name, ignoring case. Children
        /// keyed as conversion error or warning markers are always kept. The method does nothing
        /// when there is no instance or no transaction element.
        /// </summary>
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.RootElement.GetChildElement("transaction");
            if (transactionElement == null)
                return;

            // Removals are collected first and applied after the loop, so Children is not changed
            // while it is being enumerated.
            BaseCollection<PatternInstanceElement> patternInstanceElementToDeleteCollection = new BaseCollection<PatternInstanceElement>();

            foreach (PatternInstanceElement element in transactionElement.Children)
            {
                if (element.Key == "GeneXus90ErrorToFixInConversion")
                    continue;

                if (element.Key == "GeneXus90WaringInConversion")
                    continue;

                string convertedFrom = element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                if (string.IsNullOrEmpty(convertedFrom) ||
                    convertedFrom.ToLowerInvariant() == instanceFileName.ToLowerInvariant())
                    patternInstanceElementToDeleteCollection.Add(element);
            }

            foreach (PatternInstanceElement element in patternInstanceElementToDeleteCollection)
                transactionElement.Children.Remove(element);
        }

        /// <summary>
        /// Updates the objects referenced by GXObject in the actions and combo actions.
        /// </summary>
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Plain actions and actions nested in a comboAction are handled the same way.
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
                ObjectInActionUpdate(actionNode, objectTransformationList);

            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
                ObjectInActionUpdate(actionNode, objectTransformationList);
        }

        /// <summary>
        /// Rewrites an action's gxobject attribute when it names an object that is not found as a
        /// web panel, transaction or procedure.
        /// </summary>
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] == null || ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) == null)
                return;

            var objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
            // An empty name, or a name that already resolves to an object, leaves the attribute
            // unchanged.
            if (objectName != string.Empty &&
                KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null &&
                KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null &&
                KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null &&
                KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
            {
                var otfound = false;
                // The loop does not stop at the first match, so when several old names match
                // ignoring case, the last one's new name is kept.
                foreach (var transformation in objectTransformationList)
                {
                    if (transformation.OldName.ToLower() == objectName.ToLowerInvariant())
                    {
                        actionNode.Attributes["gxobject"].Value = transformation.NewName;
                        otfound = true;
                    }
                }

                if (!otfound)
                {
                    // First fallback, e.g. "CustomerView" becomes "CustomerEntityManager" and is
                    // used if such a web panel exists.
                    objectName = objectName.Replace("View", "EntityManager");
                    if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                    {
                        actionNode.Attributes["gxobject"].Value = objectName;
                        return;
                    }

                    // Second fallback works on the already-changed name, e.g. "WWCustomer" becomes
                    // "WWTCustomer" and "CustomerEntityManager" becomes "CustomerEntityManagerT".
                    objectName = objectName.Replace("WW", "WWT");
                    objectName = objectName.Replace("EntityManager", "EntityManagerT");
                    if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                    {
                        actionNode.Attributes["gxobject"].Value = objectName;
                        return;
                    }

                    var message = "Object " + objectName +
                       "referenced in property GXObject does not exists." + " Action " +
                       actionNode.Attributes["name"].Value + ".";
                    LogWarning(message);
                    // The error is attached to the action's grandparent: the node holding actions
                    // for a plain action, or the actions node for a combo action.
                    LogInstanceError(actionNode.ParentNode.ParentNode, message);
                }
            }
        }
    }
}
