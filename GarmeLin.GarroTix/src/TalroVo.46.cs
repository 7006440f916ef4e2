/*
 * Converts an old XML pattern instance file into the newer instance layout and updates the related
 * knowledge base objects to match. ConvertDocument drives the work. It renames objects listed in
 * the transformation list and makes sure a placeholder web panel exists. It then rewrites action
 * object references and moves each level's workWith and entityManager nodes under the transaction
 * node. Finally it merges in definitions from an existing instance to append. The methods share
 * inherited state: currentModel, instanceBasePath, patternInstanceToAppend and the main
 * transaction fields. Logging must be opened with CreateLog before any Log call and is closed by
 * ReleaseLog at the end.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Holds the conversion steps for one kind of instance. The shared steps, logging and model
	/// access come from PatternImportHelper.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The instance base path is cut back to end at the "Templates" folder when that folder
            // appears after the first character. For example, "Base/Templates/Web" has "Templates"
            // at index 5, so Substring(0, 5 + 9) gives "Base/Templates". The 9 is the length of
            // "Templates".
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.InstanceFileName);
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
            }

            XmlDocument xdoc = oldInstanceFile;
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.InstanceFileName);
            FindOldSettingsFile();
            // The transformation list holds pairs of old and new object names. It is used here for
            // renaming and again later for action references and post-conversion updates.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                KBObject kb = KBObject.Get(currentModel, objectTransformation.ObjectType, new QualifiedName(objectTransformation.OldName));
                // An object is renamed only when the old name exists and the new name is not
                // already taken, so running the conversion twice does not clash.
                if (kb != null && KBObject.Get(currentModel, objectTransformation.ObjectType, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    kb.Name = objectTransformation.NewName;
                    if (objectTransformation.ObjectType.Equals(ObjClass.SDT))
                    {
                        SDT sdtobject = kb as SDT;
                        // An SDT's root item is renamed to follow the object, so a new name
                        // "Customers" gives the item name "CustomersItem".
                        sdtobject.SDTStructure.Root.Name = objectTransformation.NewName + "Item";
                    }
                    Log($"Renaming object {objectTransformation.OldName} to {objectTransformation.NewName}");
                    kb.Save();
                }
            }

            // An existing dummy web panel is reused. Otherwise one is created with empty rules and
            // events, placed in a fixed folder and marked as a web component, then saved.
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

            GlobalPreInstanceValidation(xdoc);
            // Action object references are rewritten on the whole document before the global
            // replacement runs and before the levels are flattened.
            ObjectsInActionsUpdate(xdoc.DocumentElement, objectTransformationList);
            GlobalReplacement(xdoc);

            XmlNode documentElement = xdoc.DocumentElement.SelectSingleNode("//instance");

            // The transaction element receives the moved workWith and entityManager nodes. It must
            // exist, because the AppendChild calls below are made on it.
            XmlElement rootNode = documentElement.SelectSingleNode("transaction") as XmlElement;
            UpdateTransactionNodeProperties(documentElement, rootNode);

            string instanceFileName = Path.GetFileNameWithoutExtension(oldInstanceFile.InstanceFileName);

            foreach (XmlElement levelNode in documentElement.SelectNodes("level"))
            {
                ConvertLevelNode(documentElement, levelNode, instanceFileName);
                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");
                if (workWithNode != null)
                {
                    // AppendChild on a node already in this document moves it, so it leaves the
                    // level before the level is removed.
                    rootNode.AppendChild(workWithNode);
                }
                if (entityManagerNode != null)
                {
                    rootNode.AppendChild(entityManagerNode);
                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // A warning is logged only when both description attributes are present and
                    // their names differ. The node is kept either way.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(rootNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    rootNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }
                RemoveNodes(levelNode, "descriptionAttribute");
                // The level is dropped once its useful children have been moved or stripped.
                documentElement.RemoveChild(levelNode);
            }

            PostActionConversionFixReservedWords(documentElement);
            // view and prompt nodes are removed anywhere in the document. Empty attributes are
            // then cleared on every element.
            RemoveNodes(xdoc.DocumentElement, "//view");
            RemoveNodes(xdoc.DocumentElement, "//prompt");
            RemoveEmptyAttributes(xdoc.DocumentElement, "//*");
            PostConversionMain(xdoc, objectTransformationList);
            // This prunes the appended instance's transaction children that came from this file
            // before its definitions are copied in below.
            FixPatternInstanceToAppend(patternInstanceToAppend, instanceFileName);

            if (patternInstanceToAppend != null)
            {
                //The instance being appended keeps its own work with and entity manager definitions.
                XmlDocument designDocument = patternInstanceToAppend.PatternPart.Instance.Serialize().ToXmlDocument();

                XmlNode existingWorkWithNode = rootNode.SelectSingleNode("workWith");
                XmlNode existingEntityManagerNode = rootNode.SelectSingleNode("entityManager");

                // Each workWith in the appended instance replaces the existing one. If several are
                // found, the first replaces the original node and the rest are appended.
                foreach (XmlElement designWorkWithNode in designDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (existingWorkWithNode != null)
                    {
                        // ImportNode is required because the design nodes belong to a different
                        // XmlDocument. Passing true copies the full subtree.
                        rootNode.ReplaceChild(xdoc.ImportNode(designWorkWithNode, true), existingWorkWithNode);
                        existingWorkWithNode = null;
                    }
                    else
                    {
                        rootNode.AppendChild(xdoc.ImportNode(designWorkWithNode, true));
                    }
                }

                foreach (XmlElement designEntityManagerNode in designDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (existingEntityManagerNode != null)
                    {
                        rootNode.ReplaceChild(xdoc.ImportNode(designEntityManagerNode, true), existingEntityManagerNode);
                        existingEntityManagerNode = null;
                    }
                    else
                    {
                        rootNode.AppendChild(xdoc.ImportNode(designEntityManagerNode, true));
                    }
                }

                XmlNode designTransactionNode = designDocument.SelectSingleNode("//transaction");
                // The update style is only ever raised to "Apply ES Style" from the appended
                // instance and is never lowered.
                if (designTransactionNode != null && designTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    rootNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            // This closes the log opened by CreateLog at the start.
            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
            {
                return;
            }
            PatternInstanceElement patternInstanceElement = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
            if (patternInstanceElement != null)
            {
                // Removals are collected first and applied after the loop, because the Children
                // collection cannot change while it is being enumerated.
                BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
                foreach (PatternInstanceElement elementInDefaultInstance in patternInstanceElement.Children)
                {
                    // The error and warning marker elements are always kept.
                    if (elementInDefaultInstance.Name == "GeneXus90ErrorToFixInConversion" || elementInDefaultInstance.Name == "GeneXus90WaringInConversion")
                    {
                        continue;
                    }
                    string convertedFrom = elementInDefaultInstance.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                    // A child is kept when it records a different source instance, compared
                    // case-insensitively. Children with no recorded source, or with this file's
                    // name, are removed.
                    if (!string.IsNullOrEmpty(convertedFrom) && convertedFrom.ToLower() != instanceFileName.ToLower())
                    {
                        continue;
                    }
                    elementsToRemove.Add(elementInDefaultInstance);
                }
                foreach (PatternInstanceElement elementInDefaultInstance in elementsToRemove)
                {
                    patternInstanceElement.Children.Remove(elementInDefaultInstance);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Two passes cover both plain actions and actions nested inside a comboAction.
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
            // Only actions whose gxobject attribute resolves to a name are processed.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string actionObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                // Work starts only when the name is non-empty and matches no existing web panel,
                // transaction or procedure. A reference that already resolves is left unchanged.
                if (actionObject != string.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObject)) == null
                    && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(actionObject)) == null
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(actionObject)) == null
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(actionObject)) == null)
                {
                    bool changed = false;
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        // The comparison ignores case. Every matching entry is applied, so the
                        // last match sets the final value.
                        if (objectTransformation.OldName.ToLower() == actionObject.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            changed = true;
                        }

                    }
                    if (!changed)
                    {
                        //this is for the work with devices
                        actionObject = actionObject.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObject)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = actionObject;
                            return;
                        }
                        // The second try works on the already changed name. Every "WW" becomes
                        // "WWT", so "WWCustomer" gives "WWTCustomer", and "CustomerEntityManager"
                        // gives "CustomerEntityManagerT".
                        actionObject = actionObject.Replace("WW", "WWT");
                        actionObject = actionObject.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObject)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = actionObject;
                            return;
                        }
                        // When neither fallback exists, a warning goes to the log. An instance
                        // error is also attached to the action's grandparent, the element that
                        // holds the actions list.
                        string msg = $"Object {actionObject}referenced in property GXObject does not exists. Action {actionNode.Attributes["name"].Value}.";
                        LogWarning(msg);
                        LogInstanceError(actionNode.ParentNode.ParentNode, msg);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Every eventOrSub element anywhere in the document has its beginCode and endCode text
            // rewritten through UpdateUserCode using the transformation list. Attributes that are
            // missing are skipped.
            foreach (XmlElement userCodePart in documentElement.SelectNodes("//eventOrSub"))
            {
                if (userCodePart.Attributes["beginCode"] != null)
                {
                    // The element two levels up is passed along with the code text.
                    userCodePart.Attributes["beginCode"].Value = UpdateUserCode(userCodePart.Attributes["beginCode"].Value, objectTransformationList, userCodePart.ParentNode.ParentNode);
                }

                if (userCodePart.Attributes["endCode"] != null)
                {
                    userCodePart.Attributes["endCode"].Value = UpdateUserCode(userCodePart.Attributes["endCode"].Value, objectTransformationList, userCodePart.ParentNode.ParentNode);
                }
            }
        }
    }
}
