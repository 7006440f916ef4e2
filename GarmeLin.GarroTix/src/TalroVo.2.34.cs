/*
 * Converts an older pattern instance file into the current instance XML and merges it with any
 * instance already in the model. ConvertDocument drives the work. It renames objects listed in the
 * transformation list and ensures a helper web panel exists. It then rewrites action object
 * references, moves each level's workWith and entityManager nodes under the single transaction
 * node, strips old nodes and attributes, and finally overlays nodes from patternInstanceToAppend.
 * The log opened by CreateLog stays open for the whole conversion until ReleaseLog at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Collections;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            XmlDocument defXmlDocument;

            // instanceBasePath keeps the directory up to and including "Templates" (9 characters),
            // e.g. "C:\KB\Templates\Sub" becomes "C:\KB\Templates". Because the test is pos > 0, a
            // path that starts with "Templates" is left whole.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.InstancePath);
            int pos = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (pos > 0)
                instanceBasePath = instanceBasePath.Substring(0, pos + 9);

            XmlDocument docXmlDocument = (XmlDocument)oldInstanceFile.GetPatternDataDocument();
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.InstancePath);
            // Must run before the next call, which reads oldSettingsFile.
            FindOldSettingsFile();

            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile,
                                                                                   K2BPattern.EntityServices.Instance.Settings,
                                                                                   oldInstanceFile);

            //rename objects with name change
            foreach (ObjectTransformation objTransformation in objectTransformationList)
            {
                // A rename is skipped when the old name is not found or the new name is already
                // taken, so running the conversion twice does not rename again or collide.
                KBObject objToRename = KBObject.Get(currentModel, objTransformation.ObjectClass, new QualifiedName(objTransformation.OldName));
                if (objToRename == null)
                    continue;
                if (KBObject.Get(currentModel, objTransformation.ObjectClass, new QualifiedName(objTransformation.NewName)) != null)
                    continue;
                objToRename.Name = objTransformation.NewName;
                // An SDT's collection item name follows the new object name, e.g. "Customer" gives
                // "CustomerItem".
                if (objTransformation.ObjectClass == ObjClass.SDT)
                {
                    (objToRename as SDT).SDTStructure.Root.CollectionItemName = objTransformation.NewName + "Item";
                }
                Log("Renaming object " + objTransformation.OldName + " to " + objTransformation.NewName);
                objToRename.Save();
            }

            // The web panel is created and saved only when it is not already in the model, so
            // repeated conversions reuse one object.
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

            GlobalPreInstanceValidation(docXmlDocument);
            // Action references are updated after the renames above, so lookups by name see the
            // objects' new names.
            ObjectsInActionsUpdate(docXmlDocument.DocumentElement, objectTransformationList);
            GlobalReplacement(docXmlDocument);

            XmlNode instanceNode = docXmlDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // Each level is converted and then detached from the instance, so after the loop only
            // the transaction node holds its workWith and entityManager children.
            foreach (XmlElement transaction in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, transaction, Path.GetFileNameWithoutExtension(oldInstanceFile.InstancePath));
                XmlNode workWithNode = transaction.SelectSingleNode("workWith");
                XmlNode entityManagerNode = transaction.SelectSingleNode("entityManager");

                // AppendChild moves the node out of the level into the transaction node, so
                // removing the level afterwards does not discard it.
                if (workWithNode != null)
                    transactionNode.AppendChild(workWithNode);

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = transaction.SelectSingleNode("descriptionAttribute");
                    // Warns only when both sides have a description attribute and their names
                    // differ.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == transaction.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(transaction));
                }

                RemoveNodes(transaction, "descriptionAttribute");
                instanceNode.RemoveChild(transaction);
            }

            PostActionConversionFixReservedWords(instanceNode);
            RemoveNodes(docXmlDocument.DocumentElement, "//view");
            RemoveNodes(docXmlDocument.DocumentElement, "//prompt");
            RemoveObsoleteAttributes(docXmlDocument.DocumentElement, "//*");
            PostConversionMain(docXmlDocument, objectTransformationList);
            // Runs before patternInstanceToAppend is serialized below, so children it removes do
            // not come back through defXmlDocument.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.InstancePath));

            if (patternInstanceToAppend != null)
            {
                // The clone is a separate document, so each node is passed through ImportNode
                // before it is inserted into docXmlDocument.
                defXmlDocument = (XmlDocument)patternInstanceToAppend.PatternPart.RootElement.ToXml().Clone();
                XmlNode existingWorkWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode existingEntityManagerNode = transactionNode.SelectSingleNode("entityManager");

                // The first imported workWith replaces the converted one. Any further ones are
                // appended, because existingWorkWithNode is cleared after the first replacement.
                foreach (XmlElement workWith in defXmlDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (existingWorkWithNode != null)
                    {
                        transactionNode.ReplaceChild(docXmlDocument.ImportNode(workWith, true), existingWorkWithNode);
                        existingWorkWithNode = null;
                    }
                    else
                        transactionNode.AppendChild(docXmlDocument.ImportNode(workWith, true));
                }

                // Same replace-first-then-append rule as for workWith.
                foreach (XmlElement entityManager in defXmlDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (existingEntityManagerNode != null)
                    {
                        transactionNode.ReplaceChild(docXmlDocument.ImportNode(entityManager, true), existingEntityManagerNode);
                        existingEntityManagerNode = null;
                    }
                    else
                        transactionNode.AppendChild(docXmlDocument.ImportNode(entityManager, true));
                }

                XmlNode defTransactionNode = defXmlDocument.SelectSingleNode("//transaction");
                // Only the "Apply ES Style" value is carried over. Any other value in the existing
                // instance leaves the converted one unchanged.
                if (defTransactionNode != null && defTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            // Closes the log opened by CreateLog at the start of the conversion.
            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // Nothing to trim when there is no existing instance or it has no transaction element.
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.RootElement.GetChild("transaction");

            if (transactionElement == null)
                return;

            // Matching children are collected first and removed in a second loop, so
            // transactionElement.Children is not modified while the foreach enumerates it.
            BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement child in transactionElement.Children)
            {
                // The conversion error and warning marker children are always kept.
                if (child.Name == "GeneXus90ErrorToFixInConversion" || child.Name == "GeneXus90WaringInConversion")
                    continue;
                string convertedFrom = child.Properties["ConvertedFrom90InstanceName"].ToString();
                // A child is dropped when its origin is empty or matches this instance file name
                // case-insensitively. Children converted from other files stay.
                if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLower() == instanceFileName.ToLower())
                {
                    elementsToRemove.Add(child);
                }
            }

            foreach (PatternInstanceElement element in elementsToRemove)
            {
                transactionElement.Children.Remove(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Two queries cover actions placed directly under actions and those nested inside a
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
            // Only actions with a gxobject reference that resolves to a name are examined. A name
            // that already exists as a web panel, transaction or procedure is left as is.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objectRef = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (objectRef != string.Empty &&
                    KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectRef)) == null
                    && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectRef)) == null
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectRef)) == null
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectRef)) == null)
                {
                    bool objectToChange = false;
                    // The loop does not stop at the first match, so when several transformations
                    // share the old name the last one wins.
                    foreach (ObjectTransformation transformation in objectTransformationList)
                    {
                        if (transformation.OldName.ToLower() == objectRef.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = transformation.NewName;
                            objectToChange = true;
                        }
                    }
                    if (!objectToChange)
                    {
                        // Fallback renames by naming pattern, e.g. "ClientView" becomes
                        // "ClientEntityManager". Replace is case-sensitive and replaces every
                        // occurrence.
                        objectRef = objectRef.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectRef)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectRef;
                            return;
                        }
                        // Second guess, e.g. "WWClient" becomes "WWTClient", and
                        // "ClientEntityManager" from the previous step becomes
                        // "ClientEntityManagerT".
                        objectRef = objectRef.Replace("WW", "WWT");
                        objectRef = objectRef.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectRef)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectRef;
                            return;
                        }
                        // When neither guess matches a web panel, the reference is left unchanged.
                        // The problem is logged both to the log and against the action node's
                        // grandparent.
                        String message = "Object " + objectRef + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(message);
                        LogInstanceError(actionNode.ParentNode.ParentNode, message);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Each eventOrSub's beginCode and endCode attributes are rewritten through
            // UpdateUserCode. Their grandparent node is passed along with the transformation list,
            // and missing attributes are skipped.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    eventOrSubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
                }
                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
                }
            }
        }

    }
}
