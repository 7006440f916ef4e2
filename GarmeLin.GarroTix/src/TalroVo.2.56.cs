/*
 * Converts an older pattern instance file into the current instance format and merges it with an
 * instance that may already exist for the same transaction. ConvertDocument runs the steps in
 * order: it transforms the file, renames knowledge base objects from a list of old and new names,
 * makes sure a placeholder web panel exists, and rewrites action object references. It then moves
 * each level's workWith and entityManager nodes under the transaction element, strips obsolete
 * nodes, and inserts the existing instance's elements. Logging must be opened with CreateLog
 * before any Log call and is closed by ReleaseLog at the end.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Errors;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Layout;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System.Collections.Generic;
using GarmeLin.K2B.Common.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Structure;
using Artech.Architecture.UI.Framework.Progress;
using LanviRa.PopulatePromptTool;
using Artech.Common.Helpers.Environment;
using GarmeLin.K2B.Common.Custom;
using Artech.Packages.Patterns;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        #region Conversion
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.InstanceFilePath);
            // "Templates" is nine characters long, so the substring keeps the path up to and
            // including that folder. For example, "C:\KB\Templates\Sub" has index 6 and becomes
            // "C:\KB\Templates". A match at position 0 is ignored because the check is greater
            // than zero.
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
            }

            XmlDocument documentWithConvertedTransactions = oldInstanceFile.TransformFileFrom90ToNewerVersion();

            CreateLog();
            Log("Converting instance: " + oldInstanceFile.InstanceFilePath);
            FindOldSettingsFile();

            // The list pairs each object's old name and type with its new name. It drives the
            // renames below and is also passed to the action update and the post-conversion
            // passes.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                // An object is renamed only when the old object exists and its new name is still
                // free. This way a rerun, or an object already converted, leaves the model
                // unchanged instead of colliding with the existing name.
                if (oldObject != null && KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    oldObject.Name = objectTransformation.NewName;
                    // For SDTs the structure root is renamed to NewName plus "Item", so the item
                    // type follows the new SDT name.
                    if (objectTransformation.Type == ObjClass.SDT)
                    {
                        (oldObject as SDT).SDTStructure.Root.Name = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    oldObject.Save();
                }
            }

            // The placeholder web panel is reused when present and created only once per model. It
            // is saved as a web component in the LanviRa folder with empty rules and events.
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

            // These three passes run in this order: validation, then gxobject reference updates in
            // actions, then global replacement. All of them work on the transformed XML before the
            // level nodes are restructured.
            GlobalPreInstanceValidation(documentWithConvertedTransactions);
            ObjectsInActionsUpdate(documentWithConvertedTransactions.DocumentElement, objectTransformationList);
            GlobalReplacement(documentWithConvertedTransactions);

            // The first instance element is taken, and the transaction element must be its direct
            // child. Converted pieces are gathered under that transaction element.
            XmlNode instanceNode = documentWithConvertedTransactions.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionElement);

            string instanceFileName = Path.GetFileNameWithoutExtension(oldInstanceFile.InstanceFilePath);

            foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelElement, instanceFileName);

                XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild moves the node out of the level and into the transaction
                    // element, because an XML node can have only one parent. The level is
                    // therefore left without it before it is removed.
                    transactionElement.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionElement.AppendChild(entityManagerNode);

                    XmlNode descriptionAttribute = levelElement.SelectSingleNode("descriptionAttribute");
                    // The description attribute is only compared when both the instance and the
                    // main transaction define one. A difference produces an instance warning, not
                    // an error, and conversion continues.
                    if (descriptionAttribute != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
                    {
                        if (descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                        {
                            LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                        }
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
                    transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
                }

                RemoveNodes(levelElement, "descriptionAttribute");
                // The level element is removed only after its useful children have been moved and
                // its descriptionAttribute dropped.
                instanceNode.RemoveChild(levelElement);
            }
            PostActionConversionFixReservedWords(instanceNode);

            // View and prompt nodes anywhere in the document are removed. After that, unused
            // attributes are stripped from every element.
            RemoveNodes(documentWithConvertedTransactions.DocumentElement, "//view");
            RemoveNodes(documentWithConvertedTransactions.DocumentElement, "//prompt");
            RemoveUnusedAttributes(documentWithConvertedTransactions.DocumentElement, "//*");

            PostConversionMain(documentWithConvertedTransactions, objectTransformationList);
            // This is called before the null check below because the method returns on its own
            // when there is no instance to append or that instance has no transaction element.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, instanceFileName);

            if (patternInstanceToAppend != null)
            {
                XmlDocument documentToAppend = ((PatternInstance)patternInstanceToAppend).Structure.Root.ToXml().OwnerDocument;

                XmlNode workWithReferenceNode = transactionElement.SelectSingleNode("workWith");
                XmlNode entityManagerReferenceNode = transactionElement.SelectSingleNode("entityManager");

                // Nodes from the existing instance belong to another XmlDocument, so they are
                // deep-copied with ImportNode. They go before the first converted workWith, so
                // existing elements come first. If the converted document has none, they are
                // appended.
                foreach (XmlElement workWithElement in documentToAppend.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithReferenceNode != null)
                        transactionElement.InsertBefore(documentWithConvertedTransactions.ImportNode(workWithElement, true), workWithReferenceNode);
                    else
                        transactionElement.AppendChild(documentWithConvertedTransactions.ImportNode(workWithElement, true));
                }

                foreach (XmlElement entityManagerElement in documentToAppend.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerReferenceNode != null)
                        transactionElement.InsertBefore(documentWithConvertedTransactions.ImportNode(entityManagerElement, true), entityManagerReferenceNode);
                    else
                        transactionElement.AppendChild(documentWithConvertedTransactions.ImportNode(entityManagerElement, true));
                }

                XmlNode transactionNodeToAppend = documentToAppend.SelectSingleNode("//transaction");
                if (transactionNodeToAppend != null)
                {
                    // The existing instance's "Apply ES Style" setting is carried over. Any other
                    // value of updateTransaction leaves the converted value as it is.
                    if (transactionNodeToAppend.Attributes["updateTransaction"].Value == "Apply ES Style")
                    {
                        transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                    }
                }
            }

            ReleaseLog();
        }
        #endregion

        #region Objects conversion

        /// <summary>
        /// Removes from the existing instance's transaction element every child whose
        /// ConvertedFrom90InstanceName is empty or equals the current file name, compared
        /// case-insensitively. The two conversion error and warning elements are kept. This stops
        /// the append step in ConvertDocument from duplicating elements that this run reconverts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            PatternInstanceElement transactionPatternInstanceElement;
            if (patternInstanceToAppend != null)
            {
                transactionPatternInstanceElement = (PatternInstanceElement)patternInstanceToAppend.Structure.Root["transaction"];

                if (transactionPatternInstanceElement == null)
                    return;
            }
            else
                return;

            // Matching children are collected first and removed in a second loop, so the Children
            // collection is not changed while it is being enumerated.
            var patternInstanceTransactionsToRemove = new BaseCollection<PatternInstanceElement>();

            foreach (PatternInstanceElement element in transactionPatternInstanceElement.Children)
            {
                if (element.Name == "GeneXus90ErrorToFixInConversion")
                {
                    continue;
                }

                if (element.Name == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                if (String.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) ||
                    element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    patternInstanceTransactionsToRemove.Add(element);
                }
            }

            foreach (PatternInstanceElement element in patternInstanceTransactionsToRemove)
            {
                transactionPatternInstanceElement.Children.Remove(element);
            }
        }

        #region Objects in Action update

        /// <summary>
        /// Actions are visited in two groups: those directly under actions and those nested inside
        /// a comboAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
        /// Updates an action's gxobject reference only when the referenced name is non-empty and
        /// matches no existing web panel, transaction or procedure. Valid references are left
        /// untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null &&
                ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string actionObjectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                if (actionObjectName != string.Empty &&
                    KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObjectName)) == null &&
                    KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(actionObjectName)) == null &&
                    KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(actionObjectName)) == null &&
                    KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(actionObjectName)) == null)
                {
                    bool changedObject = false;
                    // Future converted transaction object need object updates 
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        // The name comparison ignores case. If several entries match, each
                        // assignment overwrites the previous one, so the last match in the list
                        // wins.
                        if (objectTransformation.OldName.ToLower() == actionObjectName.ToLowerInvariant()) // It's a converted transaction object
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            changedObject = true;
                        }
                    }

                    // This is the scenario when the transaction is already converted
                    if (!changedObject)
                    {
                        // This fallback assumes the transaction was already converted and guesses
                        // the new name. For example, "CustomerView" becomes
                        // "CustomerEntityManager" and is used if a web panel with that name
                        // exists.
                        actionObjectName = actionObjectName.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObjectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = actionObjectName;
                            return;
                        }
                        // This second guess replaces every "WW" with "WWT" and "EntityManager"
                        // with "EntityManagerT". For example, "WWCustomer" becomes "WWTCustomer"
                        // and "CustomerEntityManager" becomes "CustomerEntityManagerT".
                        actionObjectName = actionObjectName.Replace("WW", "WWT");
                        actionObjectName = actionObjectName.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObjectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = actionObjectName;
                            return;
                        }

                        // The message names the last candidate tried, not the original reference.
                        // The error is recorded on the action's grandparent, the element that
                        // holds the actions list.
                        string error = "Object " + actionObjectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(error);
                        LogInstanceError(actionNode.ParentNode.ParentNode, error);
                    }
                }
            }

        }
        #endregion

        #region Auxiliars
        /// <summary>
        /// Rewrites the beginCode and endCode of every eventOrSub through UpdateUserCode, applying
        /// the object renames to user code. An attribute that is absent is skipped, and the
        /// grandparent node is passed as the place to report problems.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
        #endregion

        #endregion

    }
}
