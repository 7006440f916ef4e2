/*
 * Converts an old pattern instance XML file into the current instance layout and merges it with
 * any instance it overwrites. ConvertDocument first renames knowledge base objects according to
 * the transformation list and makes sure a placeholder web panel exists. It then rewrites object
 * references in actions and restructures the XML so that each level's work with and entity manager
 * nodes sit under one transaction node. Before merging, the instance being overwritten is pruned
 * so that only conversion messages and elements converted from other files remain. The current
 * model, log, main transaction and instance to append are inherited fields read across these
 * methods, and the log is opened at the start of ConvertDocument and released at its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using System.Runtime.CompilerServices;
using Artech.Architecture.UI.Framework.Services;
using Consts = GarmeLin.K2B.Common.Consts;
using Artech.Common.Properties;
using Artech.Architecture.Language.Pattern.Structure;
using Artech.Distributed;
using Artech.Common.Helpers;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Drives the conversion through the import steps of its base class, adding the transaction,
    /// work with and entity manager handling shown here.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        #region ConvertDocument

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // Trims the base path to end right after the "Templates" folder, where 9 is the length
            // of "Templates"; for example "a\Templates\b" becomes "a\Templates". A match at index
            // 0 or no match leaves the directory unchanged.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            int num = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (num > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, num + 9);
            }

            XmlDocument oldInstanceXMLDocument = oldInstanceFile.XmlInstanceDocument;

            // The log must exist before the first Log call below and stays open until ReleaseLog
            // at the end of this method.
            CreateLog();

            Log("Converting instance: " + oldInstanceFile.FileName);

            // Runs before oldSettingsFile is cast and passed to the transformation lookup on the
            // next step.
            FindOldSettingsFile();

            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, (PatternSettings)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance, oldInstanceFile);

            // Renames the objects of the old instance when the new name is still free
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                // Both lookups use NewObjClass, so the old object is looked up under the class it
                // will keep after renaming.
                KBObject kbObject = KBObject.Get(currentModel, objectTransformation.NewObjClass, new QualifiedName(objectTransformation.OldName));

                if (kbObject == null)
                {
                    continue;
                }

                // Renaming is skipped when an object of that class already uses the new name, so
                // an existing object is never overwritten.
                if (KBObject.Get(currentModel, objectTransformation.NewObjClass, new QualifiedName(objectTransformation.NewName)) != null)
                {
                    continue;
                }

                kbObject.Name = objectTransformation.NewName;

                // SDT collection items are named after the SDT, so a new name of "Customers" gives
                // the item name "CustomersItem".
                if (objectTransformation.NewObjClass == Jalnora.Genexus.Common.ObjClass.SDT)
                {
                    (kbObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                }

                Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);

                kbObject.Save();
            }

            #region Dummy Object

            // The placeholder web panel is looked up first and only created when absent, so
            // repeated conversions reuse one object.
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
            #endregion Dummy Object

            GlobalPreInstanceValidation(oldInstanceXMLDocument);

            // Runs after the renames above, so action references are checked against objects that
            // already carry their new names.
            ObjectsInActionsUpdate(oldInstanceXMLDocument.DocumentElement, objectTransformationList);

            GlobalReplacement(oldInstanceXMLDocument);

            #region Pattern Instance conversion over GenXpad XML

            // Takes the first "instance" element anywhere in the document, and the transaction
            // element is its direct child.
            XmlNode workWidthNode = oldInstanceXMLDocument.DocumentElement.SelectSingleNode("//instance");

            XmlElement transactionElement = (XmlElement)workWidthNode.SelectSingleNode("transaction");

            UpdateTransactionNodeProperties(workWidthNode, transactionElement);

            // The work with and entity manager nodes of each level are moved under the transaction node
            foreach (XmlElement levelElement in workWidthNode.SelectNodes("level"))
            {
                // Each level is converted before its child nodes are read, because the workWith
                // and entityManager children are taken from the converted level.
                ConvertLevelNode(workWidthNode, levelElement, Path.GetFileName(oldInstanceFile.FileName));

                XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
                XmlNode prefixNode = levelElement.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild moves the node out of the level, so it survives when the level
                    // is removed below.
                    transactionElement.AppendChild(workWithNode);
                }

                if (prefixNode != null)
                {
                    transactionElement.AppendChild(prefixNode);

                    XmlNode transactionDescriptionAttribute = levelElement.SelectSingleNode("descriptionAttribute");

                    // Compares, case-sensitively, the description attribute named in the instance
                    // with the one on the main transaction structure and only logs a warning when
                    // they differ.
                    if (transactionDescriptionAttribute != null
                        && ((Transaction)_mainTransactionObject).Structure.Root.DescriptionAttribute != null)
                    {
                        string transactionDescriptionAttributeName = ((Transaction)_mainTransactionObject).Structure.Root.DescriptionAttribute.Attribute.Name;

                        if (transactionDescriptionAttribute.Attributes["name"].Value != transactionDescriptionAttributeName)
                        {
                            LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", transactionDescriptionAttribute.Attributes["name"].Value, transactionDescriptionAttributeName));
                        }
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
                    // Main Level - Generate an Entity Manager
                    transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
                }

                RemoveNodes(levelElement, "descriptionAttribute");

                // The level is dropped once its work with and entity manager nodes have been moved
                // to the transaction.
                workWidthNode.RemoveChild(levelElement);
            }

            // Runs only after every level has been folded into the transaction node.
            PostActionConversionFixReservedWords(workWidthNode);
            #endregion

            #region Transformations

            RemoveNodes(oldInstanceXMLDocument.DocumentElement, "//view");

            RemoveNodes(oldInstanceXMLDocument.DocumentElement, "//prompt");

            // Applies CleanNodes to every element of the document.
            CleanNodes(oldInstanceXMLDocument.DocumentElement, "//*");

            PostConversionMain(oldInstanceXMLDocument, objectTransformationList);

            // Must run before the instance to append is serialized below, so that only the
            // children it keeps are merged back.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

            if (patternInstanceToAppend != null)
            {
                // Keeps the work with and entity manager nodes of the instance being overwritten
                XmlDocument instanceToAppendXMLDocument = ((PatternInstance)patternInstanceToAppend).PatternPart.RootElement.Serialize().OwnerDocument;

                XmlNode workWithNode = transactionElement.SelectSingleNode("workWith");
                XmlNode prefixNode = transactionElement.SelectSingleNode("entityManager");

                // Nodes from the other document go through ImportNode, because the DOM refuses to
                // insert nodes owned by a different XmlDocument. The first imported workWith
                // replaces the converted one, and later ones are appended once workWithNode has
                // been cleared.
                foreach (XmlElement workWithElement in instanceToAppendXMLDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                    {
                        transactionElement.ReplaceChild(oldInstanceXMLDocument.ImportNode(workWithElement, true), workWithNode);
                        workWithNode = null;
                    }
                    else
                    {
                        transactionElement.AppendChild(oldInstanceXMLDocument.ImportNode(workWithElement, true));
                    }
                }

                // When the converted transaction already has an entityManager, the imported one
                // takes its place; otherwise it is appended.
                foreach (XmlElement entityManagerElement in instanceToAppendXMLDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (prefixNode != null)
                    {
                        transactionElement.ReplaceChild(oldInstanceXMLDocument.ImportNode(entityManagerElement, true), prefixNode);
                    }
                    else
                    {
                        transactionElement.AppendChild(oldInstanceXMLDocument.ImportNode(entityManagerElement, true));
                    }
                }

                XmlNode transactionNode = instanceToAppendXMLDocument.SelectSingleNode("//transaction");

                // An "Apply ES Style" setting on the overwritten instance's transaction is carried
                // over to the converted transaction.
                if (transactionNode != null && transactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }
            #endregion Transformations
            ReleaseLog();
        }

        #endregion ConvertDocument

        #region Convert colliding transaction objects engines

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // A null instance or one with no transaction child leaves nothing to prune.
            if (patternInstanceToAppend == null)
            {
                return;
            }

            PatternInstanceElement transactionPatternInstanceElement = (PatternInstanceElement)patternInstanceToAppend.PatternPart.RootElement.GetChild("transaction");
            if (transactionPatternInstanceElement == null)
            {
                return;
            }

            BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
            // keeps conversion messages and elements converted from other instances
            foreach (PatternInstanceElement childElement in transactionPatternInstanceElement.Children)
            {
                if (childElement.Name == "GeneXus90ErrorToFixInConversion" || childElement.Name == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                string convertedFromInstanceName = Convert.ToString(childElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName"));

                // Elements without an origin name, or converted from this same file (compared
                // case-insensitively), are marked for removal.
                if (string.IsNullOrEmpty(convertedFromInstanceName)
                    || convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
                {
                    elementsToRemove.Add(childElement);
                }
            }
            // Removal happens in a second loop so that the Children collection is not changed
            // while it is being enumerated.
            foreach (PatternInstanceElement elementToRemove in elementsToRemove)
            {
                transactionPatternInstanceElement.Children.Remove(elementToRemove);
            }
        }

        #endregion

        #region ObjectsInActionsUpdate

        /// <summary>
        /// Update transactions object name from previous entity manager version within actions
        /// </summary>
        /// <param name="documentElement"></param>
        /// <param name="objectTransformationList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement,
            BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Covers both plain actions and actions nested in combo actions under any actions
            // element.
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
            if (actionNode.Attributes["gxobject"] != null
                && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string oldObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                // Empty names and names that resolve to an existing object keep their reference
                // unchanged.
                if ((oldObject != string.Empty)
                    &&
                    (
                        KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel,
                            new QualifiedName(oldObject)) == null)
                    && (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Transaction,
                        new QualifiedName(oldObject)) == null)
                    && (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure,
                        new QualifiedName(oldObject)) == null)
                    && (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure,
                        new QualifiedName(oldObject)) == null))
                {
                    // The Object referenced in the Action Does not exist.
                    // Action Update required.
                    bool foundTransformation = false;
                    foreach (ObjectTransformation transformation in objectTransformationList)
                    {
                        // Matching ignores case and does not stop at the first hit, so when
                        // several transformations match, the last one sets the value.
                        if (transformation.OldName.ToLower() == oldObject.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value
                                = transformation.NewName;
                            foundTransformation = true;
                        }
                    }

                    // try View to Entity Manager update
                    if (!foundTransformation)
                    {
                        // Each Replace changes every occurrence, and only web panels are checked;
                        // for example "CustomerView" becomes "CustomerEntityManager".
                        oldObject = oldObject.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel,
                            new QualifiedName(oldObject)) !=
                            null)
                        {
                            actionNode.Attributes["gxobject"].Value = oldObject;
                            return;
                        }

                        // Works on the already replaced name, so "CustomerView" is next tried as
                        // "CustomerEntityManagerT" and "WWCustomer" as "WWTCustomer".
                        oldObject = oldObject.Replace("WW", "WWT");
                        oldObject = oldObject.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel,
                            new QualifiedName(oldObject)) !=
                            null)
                        {
                            actionNode.Attributes["gxobject"].Value = oldObject;
                            return;
                        }

                        // The logged name is the last candidate tried, not the name originally
                        // stored in the action.
                        string message = "Object " + oldObject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(message);
                        // The error is attached to the element that holds the actions node, which
                        // is two levels above the action.
                        LogInstanceError(actionNode.ParentNode.ParentNode, message);
                    }
                }
            }
        }

        #endregion

        #region PostConversionGlobalUserCodeUpdate

        /// <summary>
        /// Update user code referencing the collection objects in the old instance and renames it for the converted instance.
        /// </summary>
        /// <param name="documentElement"></param>
        /// <param name="objectTransformationList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement,
            BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Rewrites the beginCode and endCode attributes of each eventOrSub element through
            // UpdateUserCode, passing the element two levels up as context. Attributes that are
            // absent are left untouched.
            foreach (XmlElement eventSubElement in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventSubElement.Attributes["beginCode"] != null)
                {
                    eventSubElement.Attributes["beginCode"].Value =
                        UpdateUserCode(eventSubElement.Attributes["beginCode"].Value, objectTransformationList,
                            eventSubElement.ParentNode.ParentNode);
                }

                if (eventSubElement.Attributes["endCode"] != null)
                {
                    eventSubElement.Attributes["endCode"].Value =
                        UpdateUserCode(eventSubElement.Attributes["endCode"].Value, objectTransformationList,
                            eventSubElement.ParentNode.ParentNode);
                }
            }
        }

        #endregion
    }
}
