/*
 * Converts an old pattern instance XML file into the new instance layout and brings the knowledge
 * base in line with it. ConvertDocument drives the flow: it trims the base path, renames model
 * objects from the transformation list and ensures a helper web panel exists. It then rewrites the
 * XML: action object references, global replacements, and moving each level's workWith and
 * entityManager nodes under the transaction element before dropping the levels. Last, it merges
 * nodes from an instance to append, after FixPatternInstanceToAppend has pruned that instance's
 * transaction children. The log opened at the start of ConvertDocument is released at its end.
 */
using System;
using System.IO;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Pattern import helper whose conversion reads and writes the inherited state (currentModel,
    /// oldSettingsFile, patternInstanceToAppend, mainTransactionName, _mainTransactionObject)
    /// filled in by the base class and the steps below.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        #region Methods
        /// <summary>
        /// The steps are ordered: objects are renamed before action references are resolved, so
        /// lookups by new name succeed, and levels are folded into the transaction before the
        /// post-conversion and append steps read the transaction element.
        /// </summary>
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            int start = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (start > 0) // Para evitar problemas en caso de que no se encuentre esta palabra en la ruta
            {
                // Cuts the path right after the word, 9 being its length: for
                // "D:\Kb\Templates\Inst" the match is at index 6, so Substring(0, 15) gives
                // "D:\Kb\Templates". A match at index 0 is also left untouched by the check above.
                instanceBasePath = instanceBasePath.Substring(0, start + 9);
            }

            XmlDocument documentET = oldInstanceFile.GetDocument();
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);

            FindOldSettingsFile();
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objTransformation in objectTransformationList)
            {
                // Skips an entry when the old object is not in the model or the new name is
                // already taken, so running the conversion twice renames nothing again.
                KBObject oldObject = KBObject.Get(currentModel, objTransformation.ObjectType, new QualifiedName(objTransformation.OldName));
                if (oldObject == null) continue;
                if (KBObject.Get(currentModel, objTransformation.ObjectType, new QualifiedName(objTransformation.NewName)) != null) continue;

                oldObject.Name = objTransformation.NewName;
                // An SDT's collection item name follows the new object name, e.g. renaming to
                // "Customers" sets "CustomersItem".
                if (objTransformation.ObjectType == ObjClass.SDT)
                {
                    (oldObject as SDT).SDTStructure.Root.CollectionItemName = objTransformation.NewName + "Item";
                }
                Log("Renaming object " + objTransformation.OldName + " to " + objTransformation.NewName);
                oldObject.Save();
            }

            // Reuses the helper web panel if a previous run created it; otherwise it is created
            // once with empty rules and events and saved as a web component.
            _dummyWebPanelObject=currentModel.Objects.Get<WebPanel>(new QualifiedName("K2BConversionDummyObject"));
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

            #region PreConversion
            GlobalPreInstanceValidation(documentET);
            #endregion

            #region Conversion
            #region Actions
            ObjectsInActionsUpdate(documentET.DocumentElement, objectTransformationList);
            #endregion
            #region Global
            GlobalReplacement(documentET);
            #endregion Global
            #region Instance
            // Takes the first instance element anywhere in the document; the transaction child
            // found under it receives all moved nodes below.
            XmlNode nodeInstance = documentET.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionElement = (XmlElement)nodeInstance.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(nodeInstance, transactionElement);

            // Each level is converted, its workWith and entityManager nodes are moved to the
            // transaction, and the level itself is then removed from the instance.
            foreach (XmlElement levelElement in nodeInstance.SelectNodes("level"))
            {
                ConvertLevelNode(nodeInstance, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
                XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");
                if (workWithNode != null)
                {
                    // AppendChild on a node already in the tree moves it, so the node leaves the
                    // level before the level is deleted.
                    transactionElement.AppendChild(workWithNode);
                }
                if (entityManagerNode != null)
                {
                    transactionElement.AppendChild(entityManagerNode);
                    XmlNode descriptionAttributeNode = levelElement.SelectSingleNode("descriptionAttribute");
                    // Only warns, and only when both sides define a description attribute and
                    // their names differ; the instance value is not changed.
                    if (descriptionAttributeNode != null &&
                        _mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
                        descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
                    transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
                }
                RemoveNodes(levelElement, "descriptionAttribute");
                nodeInstance.RemoveChild(levelElement);
            }

            PostActionConversionFixReservedWords(nodeInstance);
            #endregion Instance
            // View and prompt nodes are dropped wherever they occur, after the levels have been
            // folded in.
            RemoveNodes(documentET.DocumentElement, "//view");
            RemoveNodes(documentET.DocumentElement, "//prompt");
            CleanNodes(documentET.DocumentElement, "//*");
            #region Main Objects
            PostConversionMain(documentET, objectTransformationList);
            #endregion

            #endregion

            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
            if (patternInstanceToAppend != null)
            {
                // Works on a deep copy so the appended instance's own XML is not altered by the
                // moves below.
                XmlDocument appendDocument = (XmlDocument)patternInstanceToAppend.PatternPart.Instance.ToXml().Clone();
                XmlNode transactionWorkWith = transactionElement.SelectSingleNode("workWith");
                XmlNode transactionEntityManager = transactionElement.SelectSingleNode("entityManager");

                // If the appended instance has several workWith nodes, the first replaces the
                // original node and the rest are appended. After the first replacement that node
                // is detached, so a later ReplaceChild on it would throw.
                foreach (XmlElement workWithElement in appendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (transactionWorkWith != null)
                    {
                        // ImportNode is needed because the nodes belong to another XmlDocument; a
                        // node from a foreign document cannot be inserted directly.
                        transactionElement.ReplaceChild(documentET.ImportNode(workWithElement, true), transactionWorkWith);
                        transactionWorkWith = null;
                    }
                    else
                    {
                        transactionElement.AppendChild(documentET.ImportNode(workWithElement, true));
                    }
                }
                // Each entityManager from the appended instance replaces the transaction's
                // existing one when there is one, otherwise it is appended.
                foreach (XmlElement entityManagerElement in appendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (transactionEntityManager != null)
                    {
                        transactionElement.ReplaceChild(documentET.ImportNode(entityManagerElement, true), transactionEntityManager);
                    }
                    else
                    {
                        transactionElement.AppendChild(documentET.ImportNode(entityManagerElement, true));
                    }
                }

                XmlNode appendTransaction = appendDocument.SelectSingleNode("//transaction");
                // The style setting is copied only when the appended transaction carries exactly
                // "Apply ES Style"; any other value leaves the attribute as it is.
                if (appendTransaction != null &&
                    appendTransaction.Attributes["updateTransaction"] != null &&
                    appendTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionElement.SetAttribute("updateTransaction", "Apply ES Style");
                }
            }
            // Pairs with CreateLog at the start of the method.
            ReleaseLog();
        }

        // This method exists only because there were problemas fixing the instance to append to the new instance
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {

            // Accepts null because the caller passes the instance before checking it.
            if (patternInstanceToAppend == null) return;

            PatternInstanceElement transactionsRoot = patternInstanceToAppend.PatternPart.Instance.SelectSingleNode("transaction") as PatternInstanceElement;
            if (transactionsRoot == null) return;

            BaseCollection<PatternInstanceElement> violationConvertionErrorElementsRoot = new BaseCollection<PatternInstanceElement>();
            // Marks for removal each transaction child whose ConvertedFrom90InstanceName is blank
            // or matches this file name regardless of case (file "Customer" matches "CUSTOMER",
            // "Invoice" does not). Children of the two conversion error and warning types are
            // always kept.
            foreach (PatternInstanceElement violationConvertionErrorElement in transactionsRoot.Children)
            {
                if (violationConvertionErrorElement.Type == "GeneXus90ErrorToFixInConversion") continue;
                if (violationConvertionErrorElement.Type == "GeneXus90WaringInConversion") continue;
                if (Hack.String.IsNullOrWhiteSpace(violationConvertionErrorElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) ||
                    violationConvertionErrorElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    violationConvertionErrorElementsRoot.Add(violationConvertionErrorElement);
                }
            }

            // Removal runs in a second loop so Children is not changed while it is being
            // enumerated.
            foreach (PatternInstanceElement violationConvertionErrorElementRoot in violationConvertionErrorElementsRoot)
            {
                transactionsRoot.Children.Remove(violationConvertionErrorElementRoot);
            }
        }

        /// <summary>
        /// Visits actions placed directly in an actions list and those nested inside a comboAction.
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
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Updates gxobject only when the referenced name resolves to no existing web panel,
            // transaction or procedure, i.e. when it is a stale reference.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (objectName != string.Empty)
                {
                    if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null &&
                        KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null &&
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null &&
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                    {
                        bool encontro = false;
                        // Compares names case-insensitively and does not stop at the first match,
                        // so if several entries share an old name the last one's new name is
                        // written.
                        foreach (ObjectTransformation objTransformation in objectTransformationList)
                        {
                            if (objTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = objTransformation.NewName;
                                encontro = true;
                            }
                        }
                        if (!encontro)
                        {
                            // Without a rename entry, tries the view-to-entity-manager naming,
                            // e.g. "CustomerView" becomes "CustomerEntityManager", and accepts it
                            // only if such a web panel exists.
                            string viewReplaced = objectName.Replace(@"View", "EntityManager");
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(viewReplaced)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = viewReplaced;
                                return;
                            }
                            else
                            {
                                // Second guess adds the T forms: "CustomerEntityManager" becomes
                                // "CustomerEntityManagerT" and a "WW" prefix becomes "WWT", again
                                // accepted only if the web panel exists.
                                viewReplaced = viewReplaced.Replace(@"WW", "WWT");
                                viewReplaced = viewReplaced.Replace(@"EntityManager", "EntityManagerT");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(viewReplaced)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = viewReplaced;
                                    return;
                                }
                            }
                            // Reached when every guess failed; the message names the last
                            // candidate tried, and the instance error is attached to the action
                            // list's parent element.
                            string warning = "Object " + viewReplaced + @"referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                            LogWarning(warning);
                            LogInstanceError(actionNode.ParentNode.ParentNode, warning);
                        }
                    }
                }
            }
        }
        #region Change Cases

        #region GlobalCodeChanges
        /// <summary>
        /// Rewrites the beginCode and endCode of every eventOrSub through UpdateUserCode with the
        /// same transformation list, passing the element two levels up as the context for any
        /// messages; absent attributes are skipped.
        /// </summary>
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement item in documentElement.SelectNodes("//eventOrSub"))
            {
                if (item.Attributes["beginCode"] != null)
                {
                    item.Attributes["beginCode"].Value = UpdateUserCode(item.Attributes["beginCode"].Value, objectTransformationList, item.ParentNode.ParentNode);
                }
                if (item.Attributes["endCode"] != null)
                {
                    item.Attributes["endCode"].Value = UpdateUserCode(item.Attributes["endCode"].Value, objectTransformationList, item.ParentNode.ParentNode);
                }
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
