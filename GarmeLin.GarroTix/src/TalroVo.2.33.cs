/*
 * Converts one pattern instance file from an older XML layout into the transaction-centred layout,
 * renaming model objects along the way. ConvertDocument drives the run. It renames knowledge-base
 * objects from a transformation list and makes sure a helper web panel exists. It then rewrites
 * object references in actions and folds each level's workWith and entityManager nodes under the
 * single transaction node. After stripping obsolete nodes, it merges in elements from an already
 * existing instance. FixPatternInstanceToAppend first removes from that existing instance the
 * elements earlier converted from the same file, and ObjectInActionUpdate does the per-action
 * reference rewrite.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Common;
using Artech.Common.Helpers;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Framework;
using Artech.Udm.Framework;
using System.IO;
using Artech.Architecture.Common.Properties;
using LanviRaUtils;
using Artech.Common.Framework.Utility;
using Jalnora.SELDAZO.Common;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Adapts one old instance document in place; shared fields such as currentModel and
    /// patternInstanceToAppend are read here but never assigned in this class.
    /// </summary>
    class TalroVo : PatternImportHelper
    {

        #region Overriden methods

        /// <summary>
        /// Runs the whole conversion by mutating the loaded XmlDocument, so each pass sees what the
        /// previous one left: action references are remapped before GlobalReplacement, and levels
        /// are dissolved before view and prompt nodes are removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The base path is cut right after the "Templates" folder
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            // Example: for C:\KB\Templates\Customer the index is 6, so the path keeps the first 6
            // + 9 = 15 characters, C:\KB\Templates; a path without the folder, or one starting
            // with it at index 0, stays the full directory.
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);
            }

            XmlDocument oldXMLDocument = oldInstanceFile.GetDocument();

            // The log is opened before any conversion step so the renames and warnings below are
            // recorded, and it is closed by ReleaseLog as the last statement of this method.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);

            FindOldSettingsFile();
            // Each entry pairs an old and a new object name with an object type; the list drives
            // the renames below, the gxobject rewrites and the post-conversion pass.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            // Rename the objects of the old instance, unless an object with the new name already exists
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                // A rename happens only when the old object exists and no object of that type
                // already has the new name, so rerunning the conversion leaves earlier renames
                // untouched.
                KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                if (oldObject != null && KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    oldObject.Name = objectTransformation.NewName;
                    // For an SDT the root level is renamed as well, e.g. a new name Customer gives
                    // a root named CustomerItem.
                    if (objectTransformation.Type == ObjClass.SDT)
                    {
                        (oldObject as SDT).SDTStructure.Root.Name = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    oldObject.Save();
                }
            }

            // The helper web panel is looked up by name and created and saved only when absent, so
            // later runs reuse the same object.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel((KBModel)currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // Validation and the gxobject remapping both work on the raw document, before
            // GlobalReplacement changes its text.
            GlobalPreInstanceValidation(oldXMLDocument);
            ObjectsInActionsUpdate(oldXMLDocument.DocumentElement, objectTransformationList);

            //performs a global replacement
            GlobalReplacement(oldXMLDocument);

            // Only the first instance element found in the document is converted, and its
            // transaction child is expected to exist because every moved node is appended to it.
            XmlNode instanceNode = oldXMLDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // The workWith and entityManager nodes of every level are moved under the transaction node
            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                // ConvertLevelNode sees the level with its workWith and entityManager still
                // inside, and gets the instance file name without its extension.
                ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild on a node of the same document moves it, so the workWith
                    // survives the removal of its level a few lines below.
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    // A warning is logged only when the level names a description attribute and
                    // the main transaction also has one under a different name; equal names or a
                    // missing side log nothing.
                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    // A level without an entityManager gets a generated one only when its name
                    // attribute equals the main transaction name exactly, case included.
                    transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                // What remains of the level, including its description attribute, is discarded;
                // only the moved workWith and entityManager nodes are kept.
                RemoveNodes(levelNode, "descriptionAttribute");
                instanceNode.RemoveChild(levelNode);
            }

            PostActionConversionFixReservedWords(instanceNode);

            // View and prompt nodes are removed anywhere in the document, then ConvertNodes visits
            // every element left.
            RemoveNodes(oldXMLDocument.DocumentElement, "//view");
            RemoveNodes(oldXMLDocument.DocumentElement, "//prompt");
            ConvertNodes(oldXMLDocument.DocumentElement, "//*");

            PostConversionMain(oldXMLDocument, objectTransformationList);

            // Trimming happens before the existing instance is serialized below, so the merge
            // works on the reduced element set.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            // The nodes of the existing instance are added to the converted one
            if (patternInstanceToAppend != null)
            {
                // The existing instance lives in a separate XmlDocument, so each of its nodes must
                // be imported into the old document before it can be inserted.
                XmlDocument instanceDocument = XmlHelper.ToXmlDocument(patternInstanceToAppend.GetElements().Serialize());

                XmlNode transactionWorkWith = transactionNode.SelectSingleNode("workWith");
                XmlNode transactionEntityManager = transactionNode.SelectSingleNode("entityManager");

                // Every imported workWith goes before the first workWith captured above, so the
                // existing ones keep their order and precede the converted one; when there is none
                // they are appended.
                foreach (XmlElement instanceWorkWith in instanceDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (transactionWorkWith != null)
                    {
                        transactionNode.InsertBefore(oldXMLDocument.ImportNode(instanceWorkWith, true), transactionWorkWith);
                    }
                    else
                    {
                        transactionNode.AppendChild(oldXMLDocument.ImportNode(instanceWorkWith, true));
                    }
                }

                // Entity managers follow the same rule, placed before the first converted
                // entityManager or appended when none exists.
                foreach (XmlElement instanceEntityManager in instanceDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (transactionEntityManager != null)
                    {
                        transactionNode.InsertBefore(oldXMLDocument.ImportNode(instanceEntityManager, true), transactionEntityManager);
                    }
                    else
                    {
                        transactionNode.AppendChild(oldXMLDocument.ImportNode(instanceEntityManager, true));
                    }
                }

                XmlNode instanceTransactionNode = instanceDocument.SelectSingleNode("//transaction");
                // The Apply ES Style choice of the existing transaction is carried over; both
                // transaction nodes need an updateTransaction attribute for this read and write.
                if (instanceTransactionNode != null && instanceTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Removes from the existing instance's transaction element every child with an empty
        /// ConvertedFrom90InstanceName, or one equal to this file name ignoring case; conversion
        /// error and warning elements are always kept. Example: for file Customer, an untagged
        /// element or one tagged customer is removed, while one tagged Invoice stays.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement transactionElement = GetElementByPath(patternInstanceToAppend.GetElements(), "transaction");
            if (transactionElement != null)
            {
                // Matches are collected first and removed afterwards because the element
                // collection is still being enumerated.
                BaseCollection<PatternInstanceElement> elemntsToRemove = new BaseCollection<PatternInstanceElement>();

                foreach (PatternInstanceElement element in transactionElement.Elements)
                {
                    if (element.Type == "GeneXus90ErrorToFixInConversion")
                        continue;

                    if (element.Type == "GeneXus90WaringInConversion")
                        continue;

                    if (string.IsNullOrEmpty(element.Properties["ConvertedFrom90InstanceName"].ToString()))
                    {
                        elemntsToRemove.Add(element);
                    }
                    else if (element.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
                    {
                        elemntsToRemove.Add(element);
                    }
                }

                foreach (PatternInstanceElement element in elemntsToRemove)
                {
                    transactionElement.Elements.Remove(element);
                }
            }
        }

        // Cuando se actualizan las transacciones es necesario actualizar tambin todos los objetos que estn en los actions globales
        // tambin hay que hacerlo cuando hay un comboaction
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Two passes are needed because the first path matches only actions whose parent is
            // actions; actions nested in a comboAction are found by the second.
            foreach (XmlNode actionNode in documentElement.SelectNodes(@"//actions/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }

            foreach (XmlNode actionNode in documentElement.SelectNodes(@"//actions/comboAction/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        /// <summary>
        /// Rewrites an action's gxobject only when the reference converts to a non-empty name that
        /// resolves to no web panel, transaction or procedure in the model; names that already
        /// resolve are left alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                if (objectName != string.Empty)
                {
                    if ((Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null)
                        && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null)
                        && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                        && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null))
                    {

                        bool objectUpdated = false;
                        // Every mapping whose old name matches ignoring case writes its new name,
                        // and the loop does not stop early, so with duplicate old names the last
                        // match in the list wins.
                        foreach (ObjectTransformation objectMapping in objectTransformationList)
                        {

                            if (objectMapping.OldName.ToLower() == objectName.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = objectMapping.NewName;
                                objectUpdated = true;
                            }
                        }

                        // Without a mapping, two candidate names are tried in turn, and the first
                        // that resolves to an existing web panel is written. Example: CustomerView
                        // becomes CustomerEntityManager, and if that is missing,
                        // CustomerEntityManagerT; WWCustomer is tried unchanged and then as
                        // WWTCustomer. Replace changes every occurrence in the name.
                        if (!objectUpdated)
                        {
                            objectName = objectName.Replace("View", "EntityManager");

                            if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = objectName;
                                return;
                            }

                            objectName = objectName.Replace("WW", "WWT");
                            objectName = objectName.Replace("EntityManager", "EntityManagerT");
                            if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = objectName;
                                return;
                            }

                            // When neither candidate exists, gxobject keeps its old value, and the
                            // message names the last candidate tried rather than the original
                            // reference; the action must have a name attribute.
                            string msg =
                                         "Object " + objectName 
                                       + "referenced in property GXObject does not exists. Action " 
                                       + actionNode.Attributes["name"].Value 
                                       + ".";

                            LogWarning(msg);
                            // The error is attached to the action's grandparent: the owner of the
                            // actions element for a plain action, or the actions element itself
                            // for one inside a comboAction.
                            LogInstanceError(actionNode.ParentNode.ParentNode, msg);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Passes the beginCode and endCode text of every eventOrSub element through UpdateUserCode
        /// with the transformation list, rewriting each attribute only when present and giving the
        /// element's grandparent as context.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement eventOrSubEl in documentElement.SelectNodes(@"//eventOrSub"))
            {
                if (eventOrSubEl.Attributes["beginCode"] != null)
                {
                    eventOrSubEl.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubEl.Attributes["beginCode"].Value, objectTransformationList, eventOrSubEl.ParentNode.ParentNode);
                }
                if (eventOrSubEl.Attributes["endCode"] != null)
                {
                    eventOrSubEl.Attributes["endCode"].Value = UpdateUserCode(eventOrSubEl.Attributes["endCode"].Value, objectTransformationList, eventOrSubEl.ParentNode.ParentNode);
                }
            }


        }

        #endregion

    } // Class End

} // Namespace End
