/*
 * Converts an old XML pattern instance file into the newer instance layout, using the current
 * knowledge base model and logging as it goes. ConvertDocument loads the old file and renames
 * knowledge base objects from the transformation list. It makes sure a dummy web panel exists,
 * then runs global validation and replacements. Each level's workWith and entityManager nodes are
 * then moved under the instance's transaction element, and the level is dropped. After
 * post-conversion, matching elements from patternInstanceToAppend are merged in, once
 * FixPatternInstanceToAppend has pruned it. Action gxobject references are rewritten against
 * renamed or existing objects. The log is opened before the first Log call and released at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Every later step edits oldDocument in place, so the order of calls below matters:
        /// transformations and object renames come before the action and level rewrites that rely
        /// on them.
        /// </summary>
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);

            // Get template path
            int index = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            // A match at position 0 is left untouched. For "C:\K\Templates\Inst", the index is 5,
            // and Substring(0, 5 + 9) keeps "C:\K\Templates", cutting off the instance folder.
            if (index > 0)
            {
                // Quit "Templates" and instance name from root instance path
                instanceBasePath = instanceBasePath.Substring(0, index + 9);
            }

            // Loads the old document into a XMLDocument.
            XmlDocument oldDocument = OldInstanceFileToXmlDocument(oldInstanceFile);
            BaseCollection<ObjectTransformation> objectTransformationList;

            CreateLog();

            Log("Converting instance: " + oldInstanceFile.Name);

            // oldSettingsFile is read by the next call, so this lookup has to run first.
            FindOldSettingsFile();

            objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation transformation in objectTransformationList)
            {
                KBObject renamedObject = KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.OldName));
                // Renaming happens only when the old object exists and the new name is still free.
                // Running the conversion again therefore skips entries that were already renamed.
                if (renamedObject != null && KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.NewName)) == null)
                {
                    renamedObject.Name = transformation.NewName;
                    // An SDT's collection item name follows the new name, so "Customer" gets
                    // "CustomerItem".
                    if (transformation.Type == ObjClass.SDT)
                    {
                        (renamedObject as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
                    }

                    Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
                    renamedObject.Save();
                }
            }

            // The dummy panel is looked up by name and created only when absent, so repeated
            // conversions reuse one object.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel((KBModel)currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = String.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = String.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            GlobalPreInstanceValidation(oldDocument);

            ObjectsInActionsUpdate(oldDocument.DocumentElement, objectTransformationList);

            // Pass the normalized old document to the pattern conversion methods.
            GlobalReplacement(oldDocument);

            // The first "instance" element anywhere in the document holds the level nodes that are
            // converted below.
            System.Xml.XmlNode levelsNode = oldDocument.DocumentElement.SelectSingleNode("//instance");

            // All workWith and entityManager nodes from every level are gathered under this
            // transaction element.
            XmlElement updateLevelElement = (XmlElement)levelsNode.SelectSingleNode("transaction");

            UpdateTransactionNodeProperties(levelsNode, updateLevelElement);

            foreach (XmlElement level in levelsNode.SelectNodes("level"))
            {
                ConvertLevelNode(levelsNode, level, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

                XmlNode workWith = level.SelectSingleNode("workWith");
                XmlNode entityManagerNode = level.SelectSingleNode("entityManager");

                // AppendChild moves the node out of the level, because both belong to the same
                // document. The level loses it before the level itself is removed.
                if (workWith != null)
                {
                    // Copy WorkWith for calling old pattern conversion methods
                    updateLevelElement.AppendChild(workWith);
                }

                if (entityManagerNode != null)
                {
                    updateLevelElement.AppendChild(entityManagerNode);

                    XmlNode descAttNode = level.SelectSingleNode("descriptionAttribute");

                    // The check only warns, and the instance's own value is kept. It runs when
                    // both attributes exist and their names differ.
                    if (descAttNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
                        descAttNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(updateLevelElement, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descAttNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == level.Attributes["name"].Value)
                {
                    updateLevelElement.AppendChild(GenerateSingleEntityManager(level));
                }

                ReplaceAttributeName(level, "descriptionAttribute");
                // The level is removed after its useful children have been moved, so later queries
                // see only the transaction element.
                levelsNode.RemoveChild(level);
            }

            PostActionConversionFixReservedWords(levelsNode);

            // These replacements run over the whole document after the level nodes are gone.
            ReplaceAttributeName(oldDocument.DocumentElement, "//view");
            ReplaceAttributeName(oldDocument.DocumentElement, "//prompt");
            ReplaceEmptyNamespaceWithProperNamespace(oldDocument.DocumentElement, "//*");

            PostConversionMain(oldDocument, objectTransformationList);

            // Pruning runs before the merge below, so removed elements of patternInstanceToAppend
            // are never copied in.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

            if (patternInstanceToAppend != null)
            {
                XmlDocument appendDocument = patternInstanceToAppend.PatternPart.Instance.Element.OwnerDocument;

                XmlNode workWithReference = updateLevelElement.SelectSingleNode("workWith");
                XmlNode entityManagerReference = updateLevelElement.SelectSingleNode("entityManager");

                // ImportNode makes deep copies owned by oldDocument. Each copy is inserted before
                // the same existing workWith, so the copies keep their order and all come ahead of
                // it.
                foreach (XmlElement appendWorkWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithReference != null)
                        updateLevelElement.InsertBefore(oldDocument.ImportNode(appendWorkWith, true), workWithReference);
                    else
                        updateLevelElement.AppendChild(oldDocument.ImportNode(appendWorkWith, true));
                }

                foreach (XmlElement appendEntityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerReference != null)
                        updateLevelElement.InsertBefore(oldDocument.ImportNode(appendEntityManager, true), entityManagerReference);
                    else
                        updateLevelElement.AppendChild(oldDocument.ImportNode(appendEntityManager, true));
                }

                XmlNode appendTransaction = appendDocument.SelectSingleNode("//transaction");
                // Only the "Apply ES Style" value is carried over. The updateTransaction attribute
                // is read on both elements, so both need it.
                if (appendTransaction != null && appendTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    updateLevelElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            // Closes the log opened by CreateLog at the start of the conversion.
            ReleaseLog();
        }

        /// <summary>
        /// Matches are collected first and removed in a second loop, so the Children collection is
        /// not changed while it is being enumerated.
        /// </summary>
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, String instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement rootElement = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.GetFirstElement("transaction");

            if (rootElement == null)
                return;

            BaseCollection<PatternInstanceElement> elementReferences = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement myElement in rootElement.Children)
            {
                // Placeholders for conversion errors and warnings are always kept.
                if (myElement.Name == "GeneXus90ErrorToFixInConversion")
                    continue;

                //Verify if it is GeneXus90WaringInConversion placeholder
                if (myElement.Name == "GeneXus90WaringInConversion")
                    continue;

                // Elements with no source instance name are removed, and so are those converted
                // from this same file. With "Customer" stored and instanceFileName "customer", the
                // lowercase comparison matches and the element is removed.
                if (String.IsNullOrEmpty(myElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
                {
                    elementReferences.Add(myElement);
                    continue;
                }
                if (myElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    elementReferences.Add(myElement);
                }
            }

            foreach (PatternInstanceElement myElement in elementReferences)
            {
                rootElement.Children.Remove(myElement);
            }
        }

        /// <summary>
        /// Two passes cover actions listed directly under actions and actions nested inside a
        /// comboAction.
        /// </summary>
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
        /// Nothing changes unless the reference resolves to a non-empty name that matches no
        /// existing web panel, transaction or procedure. Only such dangling references are
        /// rewritten.
        /// </summary>
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null)
            {
                if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
                {
                    String objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                    if (objectName != String.Empty &&
                        KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null &&
                        KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null &&
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null &&
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                    {
                        
                        bool objectNameChangeFound = false;
                        // The lookup ignores case and does not stop at the first hit, so when
                        // several entries match, the last one wins.
                        foreach (ObjectTransformation transformation in objectTransformationList)
                        {
                            if (transformation.OldName.ToLower() == objectName.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = transformation.NewName;
                                objectNameChangeFound = true;
                            }
                        }

                        if (!objectNameChangeFound)
                        {
                            // This fallback is tried only when no transformation matched. For
                            // example, "CustomerView" becomes "CustomerEntityManager" and is used
                            // if that web panel exists.
                            objectName = objectName.Replace("View", "EntityManager");
    
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = objectName;
                            }
                            else
                            {
                                // On the second try "WWCustomer" becomes "WWTCustomer" and
                                // "CustomerEntityManager" becomes "CustomerEntityManagerT". The
                                // replacements are plain substring swaps, so any occurrence inside
                                // the name is changed.
                                objectName = objectName.Replace("WW", "WWT");
                                objectName = objectName.Replace("EntityManager", "EntityManagerT");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = objectName;
                                    return;
                                }
                                
                                // The logged name is the last variant tried, not the original
                                // reference. The instance error is attached to the action's
                                // grandparent node.
                                String logTxt = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                                LogWarning(logTxt);
                                LogInstanceError(actionNode.ParentNode.ParentNode, logTxt);
                            }
                        }                       
                    }
                }
            }
        }

        /// <summary>
        /// Each eventOrSub's beginCode and endCode are passed through UpdateUserCode with the
        /// transformation list, and the result is written back. Missing attributes are skipped. The
        /// grandparent node is passed along as context.
        /// </summary>
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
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
