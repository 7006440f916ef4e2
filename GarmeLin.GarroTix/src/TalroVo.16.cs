/*
 * Converts an older pattern instance file into the current instance XML format and merges it into
 * a pattern instance being appended to. ConvertDocument runs the steps in order. It renames
 * knowledge base objects listed in the transformation list and makes sure a dummy web panel
 * exists. It then repoints action object references and moves workWith and entityManager nodes
 * from each level element under the transaction element. Last, it prunes and merges the elements
 * of patternInstanceToAppend. The log is opened before the first Log call and released only at the
 * end of ConvertDocument.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Custom.TransformationHelpers;
using Artech.Packages.Patterns.Custom.TransformationData;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Supplies the conversion steps that PatternImportHelper calls on, using fields it inherits
    /// such as currentModel, mainTransactionName and patternInstanceToAppend.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        #region Overrides of PatternImportHelper
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // "Templates" is nine characters long, so the cut keeps the path up to and including
            // that word: "C:\KB\Templates\Sub" becomes "C:\KB\Templates". A match at index 0 is
            // left uncut.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.GetInstanceBasePath());
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);

            XmlDocument instanceAsXml = oldInstanceFile.GetAsXml();
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.GetInstanceBasePath());
            FindOldSettingsFile();
            // Relies on FindOldSettingsFile having just set oldSettingsFile.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation transformation in objectTransformationList)
            {
                // Old names missing from the model are skipped. An object is renamed only when no
                // object of the same type already holds the new name.
                KBObject objTransfomated = KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.OldName));
                if (objTransfomated == null)
                    continue;
                if (KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.NewName)) == null)
                {
                    objTransfomated.Name = transformation.NewName;
                    if (transformation.Type == ObjClass.SDT)
                        (objTransfomated as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
                    Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
                    objTransfomated.Save();
                }
            }

            // An existing web panel with this name is reused, so repeated conversions create it
            // only once.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // The renames above run first, so the lookups in ObjectsInActionsUpdate already find
            // objects under their new names.
            GlobalPreInstanceValidation(instanceAsXml);
            ObjectsInActionsUpdate(instanceAsXml.DocumentElement, objectTransformationList);
            GlobalReplacement(instanceAsXml);

            // Uses the first instance element anywhere in the document; the rest of the method
            // assumes it and its transaction child exist.
            XmlNode instanceNode = instanceAsXml.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionElement);

            foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.GetInstanceBasePath()));
                XmlNode levelWorkWithNode = levelElement.SelectSingleNode("workWith");
                XmlNode levelEntityManagerNode = levelElement.SelectSingleNode("entityManager");
                // Appending a node that is already in the document moves it, so the workWith node
                // leaves the level and ends up under the transaction.
                if (levelWorkWithNode != null)
                    transactionElement.AppendChild(levelWorkWithNode);
                if (levelEntityManagerNode != null)
                {
                    transactionElement.AppendChild(levelEntityManagerNode);
                    XmlNode descriptionAttributeNode = levelElement.SelectSingleNode("descriptionAttribute");
                    // Warns only when both description attributes exist and their names differ by
                    // an exact, case-sensitive comparison.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
                    transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
                }
                // The descriptionAttribute child is removed before the level itself is detached
                // from the instance.
                RemoveNodes(levelElement, "descriptionAttribute");
                instanceNode.RemoveChild(levelElement);
            }

            PostActionConversionFixReservedWords(instanceNode);
            RemoveNodes(instanceAsXml.DocumentElement, "//view");
            RemoveNodes(instanceAsXml.DocumentElement, "//prompt");
            CleanNodes(instanceAsXml.DocumentElement, "//*");
            PostConversionMain(instanceAsXml, objectTransformationList);
            // Prunes the appended instance before merging, so the merge below only brings in
            // elements still tagged with another source instance name.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.GetInstanceBasePath()));

            if (patternInstanceToAppend != null)
            {
                XmlDocument appendedInstanceXml = new XmlDocument();
                appendedInstanceXml.LoadXml(patternInstanceToAppend.PatternPart.RootElement.ToXml());
                XmlNode existingWorkWithNode = transactionElement.SelectSingleNode("workWith");
                XmlNode existingEntityManagerNode = transactionElement.SelectSingleNode("entityManager");

                foreach (XmlElement workWithElement in appendedInstanceXml.DocumentElement.SelectNodes("//workWith"))
                {
                    // Each imported node is inserted right after the same existing node. Imported
                    // A then B after existing X therefore ends up as X, B, A.
                    if (existingWorkWithNode != null)
                        transactionElement.InsertAfter(instanceAsXml.ImportNode(workWithElement, true), existingWorkWithNode);
                    else
                        transactionElement.AppendChild(instanceAsXml.ImportNode(workWithElement, true));
                }

                foreach (XmlElement entityManagerElement in appendedInstanceXml.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (existingEntityManagerNode != null)
                        transactionElement.InsertAfter(instanceAsXml.ImportNode(entityManagerElement, true), existingEntityManagerNode);
                    else
                        transactionElement.AppendChild(instanceAsXml.ImportNode(entityManagerElement, true));
                }

                XmlNode appendedTransactionNode = appendedInstanceXml.SelectSingleNode("//transaction");
                // Carries the "Apply ES Style" setting over from the appended instance. Both
                // transaction elements must have an updateTransaction attribute.
                if (appendedTransactionNode != null && appendedTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                    transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            // Closes the log opened by CreateLog at the start.
            ReleaseLog();
        }
        #endregion

        /// <summary>
        /// Removes children of the appended instance's transaction element whose
        /// ConvertedFrom90InstanceName is empty, or equals the instance file name ignoring case.
        /// The two conversion marker elements are always kept. It does nothing when there is no
        /// instance or no transaction element.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;
            PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.RootElement.GetChildPath("transaction");
            if (transactionElement == null)
                return;

            // Matches are collected first and removed afterwards, so Children is not changed while
            // it is being enumerated.
            BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement element in transactionElement.Children)
            {
                if (element.Name == "GeneXus90ErrorToFixInConversion")
                    continue;
                if (element.Name == "GeneXus90WaringInConversion")
                    continue;
                string convertedFromInstanceName = element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                if (string.IsNullOrEmpty(convertedFromInstanceName) || convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
                    elementsToRemove.Add(element);
            }

            foreach (PatternInstanceElement element in elementsToRemove)
                transactionElement.Children.Remove(element);
        }

        /// <summary>
        /// Handles plain actions and also actions nested inside comboAction, at any depth in the
        /// document.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            XmlNodeList colElementsActions;
            colElementsActions = documentElement.SelectNodes("//actions/action");
            foreach (XmlNode itemAction in colElementsActions)
            {
                ObjectInActionUpdate(itemAction, objectTransformationList);
            }
            colElementsActions = documentElement.SelectNodes("//actions/comboAction/action");
            foreach (XmlNode itemAction in colElementsActions)
            {
                ObjectInActionUpdate(itemAction, objectTransformationList);
            }
        }

        /// <summary>
        /// Rewrites an action's gxobject attribute when it names an object missing from the model.
        /// It tries the transformation list first, then "View" renamed to "EntityManager", then
        /// "WW"/"EntityManager" renamed to "WWT"/"EntityManagerT". If none of these resolves, it
        /// logs a warning and an instance error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            bool transformationFounded;
            if (actionNode.Attributes["gxobject"]!=null)
            {
                // Null or empty results of ConvertReferenceToName leave the attribute unchanged.
                if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
                {
                    string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                    if (objectName != string.Empty)
                    {
                        // Existing web panels, transactions or procedures with this name are left
                        // as they are.
                        if ((KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null) && (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null) && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null) && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null))
                        {
                            transformationFounded = false;
                            foreach (ObjectTransformation transformation in objectTransformationList)
                            {
                                // The loop keeps going after a match, so when several entries
                                // share an old name, the last one's new name is kept.
                                if (transformation.OldName.ToLower() == objectName.ToLowerInvariant())
                                {
                                    actionNode.Attributes["gxobject"].Value = transformation.NewName;
                                    transformationFounded = true;
                                    continue;
                                }
                            }
                            if (!transformationFounded)
                            {
                                // String.Replace is case-sensitive and replaces every occurrence,
                                // so "CustomerView" becomes "CustomerEntityManager". The attribute
                                // is updated only if a web panel by that name exists.
                                objectName = objectName.Replace("View", "EntityManager");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = objectName;
                                    return;
                                }
                                // Second attempt built from the first: "WWCustomer" becomes
                                // "WWTCustomer", and "CustomerEntityManager" becomes
                                // "CustomerEntityManagerT".
                                objectName = objectName.Replace("WW", "WWT");
                                objectName = objectName.Replace("EntityManager", "EntityManagerT");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = objectName;
                                    return;
                                }
                                var message = $"Object {objectName}referenced in property GXObject does not exists. Action {actionNode.Attributes["name"].Value}.";
                                 LogWarning(message);
                                // The error is attached to the action's grandparent node, so it
                                // shows at the level of the element that owns the actions list.
                                LogInstanceError(actionNode.ParentNode.ParentNode, message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the beginCode and endCode attributes of each eventOrSub element through
        /// UpdateUserCode. The element's grandparent is passed for error context, and missing
        /// attributes are skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            XmlNodeList routinesNodeList = documentElement.SelectNodes("//eventOrSub");
            foreach (XmlElement eventOrSubNode in routinesNodeList)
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
