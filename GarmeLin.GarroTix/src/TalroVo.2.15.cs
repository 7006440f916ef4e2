/*
 * Converts one old pattern instance XML file into the newer instance layout. It first renames
 * model objects from a transformation list and makes sure a placeholder web panel exists. It then
 * rewrites action object references and moves each level's workWith and entityManager nodes under
 * the transaction element. Last, it merges nodes from an existing pattern instance. The steps
 * share inherited state (currentModel, instanceBasePath, patternInstanceToAppend,
 * _mainTransactionObject, mainTransactionName and the log), so the order matters: the log is
 * created before any Log call and released at the end, and renames are saved before action
 * references are looked up in the model.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Importer that overrides ConvertDocument from PatternImportHelper and adds helpers for
    /// merging an existing instance and updating action object references and user code.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            // Trims the base path just after the last "Templates" segment; 9 is the length of
            // "Templates". For example, "a\Templates\b" becomes "a\Templates". When the token is
            // absent (-1) or at index 0, the path stays as it is.
            int lastIndexOfFolderToken = instanceBasePath.LastIndexOf("Templates", StringComparison.InvariantCulture);
            if (lastIndexOfFolderToken > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, lastIndexOfFolderToken + 9);
            }

            XmlDocument oldInstanceXml = oldInstanceFile.XmlDocument;
            // The log must exist before the Log call below.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);
            FindOldSettingsFile();
            // The same transformation list drives the object renames here, the action reference
            // updates and PostConversionMain.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                // An object is renamed only when its old name exists and nothing of the same kind
                // already has the new name, so renames never collide. A repeated entry is skipped
                // because the old name is gone after the first rename.
                KBObject objectToRename = currentModel.Objects.Get(objectTransformation.Classifier, new Jalnora.Architecture.Common.Objects.QualifiedName(objectTransformation.OldName));
                if (objectToRename != null
                    && currentModel.Objects.Get(objectTransformation.Classifier, new Jalnora.Architecture.Common.Objects.QualifiedName(objectTransformation.NewName)) == null)
                {
                    objectToRename.Name = objectTransformation.NewName;
                    // Renamed SDTs also get their collection item name derived from the new name,
                    // e.g. "Customer" gives "CustomerItem".
                    if (objectTransformation.Classifier == Jalnora.Genexus.Common.ObjClass.SDT)
                    {
                        (objectToRename as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    objectToRename.Save();
                }
            }

            // Dummy webpanel to avoid object deletion
            _dummyWebPanelObject = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOConversionDummyObject"));
            // The placeholder is created only when missing, so repeated conversions reuse the same
            // object.
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                // Places the placeholder in a fixed folder and marks it as a web component.
                _dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
                _dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // Validation runs before the action references and the global replacement rewrite the
            // XML.
            GlobalPreInstanceValidation(oldInstanceXml);
            ObjectsInActionsUpdate(oldInstanceXml.DocumentElement, objectTransformationList);
            GlobalReplacement(oldInstanceXml);

            // Takes the first instance element anywhere in the document; the code below expects it
            // and its transaction child to exist.
            XmlNode instance = oldInstanceXml.DocumentElement.SelectSingleNode("//instance");
            XmlElement transaction = (XmlElement)instance.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instance, transaction);

            foreach (XmlElement level in instance.SelectNodes("level"))
            {
                ConvertLevelNode(instance, level, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWith = level.SelectSingleNode("workWith");
                XmlNode singleEntity = level.SelectSingleNode("entityManager");

                if (workWith != null)
                {
                    // AppendChild moves the node out of the level, because an XML node can have
                    // only one parent.
                    transaction.AppendChild(workWith);
                }

                if (singleEntity != null)
                {
                    transaction.AppendChild(singleEntity);

                    XmlNode descriptionAttribute = level.SelectSingleNode("descriptionAttribute");
                    // A differing description attribute only produces a warning; conversion
                    // continues with the instance's value.
                    if (descriptionAttribute != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transaction, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttribute.Attributes["name"].Value,
                            _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == level.Attributes["name"].Value)
                {
                    // A level with no entityManager that is named as the main transaction gets a
                    // generated one, so the main entity still ends up with a manager.
                    transaction.AppendChild(GenerateSingleEntityManager(level));
                }

                // The level is dropped once its useful children have been moved to the
                // transaction.
                RemoveNodes(level, "descriptionAttribute");
                instance.RemoveChild(level);
            }
            PostActionConversionFixReservedWords(instance);
            // Removes every view and prompt element anywhere in the document.
            RemoveNodes(oldInstanceXml.DocumentElement, "//view");
            RemoveNodes(oldInstanceXml.DocumentElement, "//prompt");
            FixNodeAttributes(oldInstanceXml.DocumentElement, "//*");
            PostConversionMain(oldInstanceXml, objectTransformationList);

            // Strips the elements this conversion will re-supply from the existing instance before
            // its nodes are copied in.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
            if (patternInstanceToAppend != null)
            {
                // The existing instance is serialized to XML so its nodes can be imported into
                // this document.
                XmlDocument oldEntityDefinitionXml = patternInstanceToAppend.PatternPart.Instance.Serialize().OwnerDocument;
                XmlNode transactionWorkWith = transaction.SelectSingleNode("workWith");
                XmlNode transactionEntityManager = transaction.SelectSingleNode("entityManager");

                foreach (XmlElement workWithToAppend in oldEntityDefinitionXml.DocumentElement.SelectNodes("//workWith"))
                {
                    if (transactionWorkWith != null)
                    {
                        // ImportNode is needed because the nodes belong to another document. Each
                        // copy goes directly after the same original workWith, so copies land in
                        // reverse order: sources A and B give W, B, A.
                        transaction.InsertAfter(oldInstanceXml.ImportNode(workWithToAppend, true), transactionWorkWith);
                    }
                    else
                    {
                        // With no existing workWith, the copies are appended in source order.
                        transaction.AppendChild(oldInstanceXml.ImportNode(workWithToAppend, true));
                    }
                }

                foreach (XmlElement entityManagerToAppend in oldEntityDefinitionXml.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (transactionEntityManager != null)
                    {
                        transaction.InsertAfter(oldInstanceXml.ImportNode(entityManagerToAppend, true), transactionEntityManager);
                    }
                    else
                    {
                        transaction.AppendChild(oldInstanceXml.ImportNode(entityManagerToAppend, true));
                    }
                }

                XmlNode transactionToAppend = oldEntityDefinitionXml.SelectSingleNode("//transaction");
                // Only the value "Apply ES Style" is carried over; any other value leaves the
                // converted transaction's setting unchanged.
                if (transactionToAppend != null && transactionToAppend.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transaction.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }
            // Closes the log opened at the start of the conversion.
            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // Does nothing when there is no instance to merge or when that instance has no
            // transaction element.
            if (patternInstanceToAppend == null)
            {
                return;
            }

            PatternInstanceElement transaction = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.Get("transaction");
            if (transaction == null)
            {
                return;
            }

            BaseCollection<PatternInstanceElement> toDelete = new BaseCollection<PatternInstanceElement>();
            // Error and warning elements are always kept. Other children are deleted when their
            // source instance name is empty or matches this file case-insensitively: for file
            // "Customer", an element from "CUSTOMER" is removed and one from "Invoice" is kept.
            foreach (PatternInstanceElement element in transaction.Children)
            {
                if (element.Type == "GeneXus90ErrorToFixInConversion" || element.Type == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                string convertedFrom = element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLower() == instanceFileName.ToLower())
                {
                    toDelete.Add(element);
                }
            }

            // Removal happens in a second pass so the Children collection is not modified while it
            // is being enumerated.
            foreach (PatternInstanceElement delete in toDelete)
            {
                transaction.Children.Remove(delete);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Rewrites the begin and end user code of every eventOrSub element through
            // UpdateUserCode, passing the element's grandparent as context; missing attributes are
            // skipped.
            foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub"))
            {
                if (node.Attributes["beginCode"] != null)
                {
                    node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
                }

                if (node.Attributes["endCode"] != null)
                {
                    node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
                }
            }
        }

        /// <summary>
        /// Updates the objects referenced by the actions in the instance.
        /// </summary>
        /// <param name="documentElement">The document element.</param>
        /// <param name="objectTransformationList">The object transformation list.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlNode node in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(node, objectTransformationList);
            }
            // A second pass covers actions nested in a comboAction, which the first path does not
            // match.
            foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(node, objectTransformationList);
            }
        }

        /// <summary>
        /// Updates the object referenced by the action.
        /// </summary>
        /// <param name="actionNode">The action node.</param>
        /// <param name="objectTransformationList">The object transformation list.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The reference is converted to a name, and the method continues only when that name
            // is not null.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string lastconvert = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                // The method acts only when the name is non-empty and no web panel, transaction or
                // procedure with that name exists, i.e. the reference points at nothing in the
                // model.
                if (lastconvert != string.Empty && currentModel.Objects.Get(ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(lastconvert)) == null
                    && currentModel.Objects.Get(ObjClass.Transaction, new Jalnora.Architecture.Common.Objects.QualifiedName(lastconvert)) == null
                    && currentModel.Objects.Get(ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(lastconvert)) == null
                    && currentModel.Objects.Get(ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(lastconvert)) == null)
                {
                    bool transactionNameChange = false;
                    // search in name changes
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        // Names are compared case-insensitively, and the loop does not stop at a
                        // match, so the last matching transformation wins.
                        if (objectTransformation.OldName.ToLower() == lastconvert.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            transactionNameChange = true;
                        }
                    }

                    if (!transactionNameChange)
                    {
                        // search searc for EntityManager
                        lastconvert = lastconvert.Replace("View", "EntityManager");
                        // First fallback, e.g. "CustomerView" becomes "CustomerEntityManager";
                        // Replace changes every occurrence in the name.
                        if (currentModel.Objects.Get(ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(lastconvert)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = lastconvert;
                            return;
                        }
                        else
                        {
                            // search converrsion to WWT and EntityManagerT
                            lastconvert = lastconvert.Replace("WW", "WWT");
                            // Second fallback on top of the first, e.g. "WWCustomer" becomes
                            // "WWTCustomer" and "CustomerEntityManager" becomes
                            // "CustomerEntityManagerT".
                            lastconvert = lastconvert.Replace("EntityManager", "EntityManagerT");
                            if (currentModel.Objects.Get(ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(lastconvert)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = lastconvert;
                                return;
                            }
                            else
                            {
                                // The message shows the name after both replacements, not the name
                                // the action originally referenced.
                                string message = "Object " + lastconvert + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                                LogWarning(message);
                                // The error is attached to the action's grandparent node, and the
                                // general log also gets a warning.
                                LogInstanceError(actionNode.ParentNode.ParentNode, message);
                            }
                        }
                    }
                }
            }
        }
    }
}
