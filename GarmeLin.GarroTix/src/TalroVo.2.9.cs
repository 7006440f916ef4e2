/*
 * Converts an older pattern instance XML document to a newer layout and updates the model objects
 * it refers to. ConvertDocument drives the steps in order: it renames model objects from the
 * transformation list, makes sure a placeholder web panel exists, rewrites action object
 * references, moves each level's workWith and entityManager nodes under the transaction node,
 * removes the levels and all view and prompt nodes, and then merges work-with and entity-manager
 * elements from an existing pattern instance. FixPatternInstanceToAppend filters that instance
 * before it is serialized for the merge. The model, paths, main transaction and instance to append
 * are inherited fields shared by these methods. The log is created near the start of
 * ConvertDocument and released at its end.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Relies on inherited state (currentModel, instanceBasePath, oldSettingsFile,
    /// mainTransactionName, _mainTransactionObject, patternInstanceToAppend) that the base class
    /// and the calls below fill in.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.InstanceFileName);

            int index = instanceBasePath.LastIndexOf("Templates", StringComparison.InvariantCulture);
            if (index > 0)
            {
                // Cuts the path just after "Templates", whose length is 9; for example
                // "C:\KB\Templates\WW" becomes "C:\KB\Templates". A match at position 0 or no
                // match leaves the path unchanged.
                instanceBasePath = instanceBasePath.Substring(0, index + 9);
            }

            XmlDocument document = oldInstanceFile.Document;

            CreateLog();

            Log("Converting instance: " + oldInstanceFile.InstanceFileName);

            FindOldSettingsFile();

            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation item in objectTransformationList)
            {
                // The object is looked up under its old name; if it is gone there is nothing to
                // rename.
                KBObject objSpecific = KBObject.Get(currentModel, item.GetGUID(), new QualifiedName(item.OldName));
                if (objSpecific == null)
                {
                    continue;
                }

                // The rename is skipped when an object of the same kind already has the new name,
                // so two objects never end up with one name.
                if (KBObject.Get(currentModel, item.GetGUID(), new QualifiedName(item.NewName)) != null)
                {
                    continue;
                }

                objSpecific.Name = item.NewName;

                // For structured data types the collection item name follows the new name, for
                // example "Customers" gives "CustomersItem".
                if (item.GetGUID() == ObjClass.SDT)
                {
                    (objSpecific as SDT).SDTStructure.Root.CollectionItemName = item.NewName + "Item";
                }

                Log("Renaming object " + item.OldName + " to " + item.NewName);
                objSpecific.Save();
            }

            // The placeholder web panel is reused if it already exists, so it is created only once
            // per model.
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

            // Validation, action reference updates and global replacement all run on the XML
            // before any level node is moved, so they still see the original structure.
            GlobalPreInstanceValidation(document);

            ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);

            GlobalReplacement(document);

            XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.InstanceFileName));

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild moves the node, because a node already in the tree is first
                    // removed from its old parent; it leaves the level node before the level is
                    // deleted.
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // Only compares when both sides have a description attribute; a mismatch is
                    // logged as a warning and conversion goes on.
                    if (descriptionAttributeNode != null &&
                        _mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
                        descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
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

            RemoveNodes(document.DocumentElement, "//view");
            RemoveNodes(document.DocumentElement, "//prompt");
            // Runs after view and prompt nodes are gone, so only the remaining elements have their
            // empty attributes removed.
            RemoveEmptyAttributes(document.DocumentElement, "//*");

            PostConversionMain(document, objectTransformationList);

            // Removes from the instance to append the elements that came from this same file or
            // have no source file, so only elements converted from other files are merged below.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.InstanceFileName));

            if (patternInstanceToAppend != null)
            {
                // Nodes from this separate document must go through ImportNode before insertion,
                // since XmlNode insertion rejects nodes owned by another document.
                XmlDocument appendedDocument = (XmlDocument)patternInstanceToAppend.PatternPart.Instance.Serialize().Clone();

                XmlNode workWithReferenceNode = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerReferenceNode = transactionNode.SelectSingleNode("entityManager");

                foreach (XmlElement appendedWorkWithNode in appendedDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithReferenceNode != null)
                    {
                        // Every node is inserted right after the same reference node, so appended
                        // A then B end up as reference, B, A.
                        transactionNode.InsertAfter(document.ImportNode(appendedWorkWithNode, true), workWithReferenceNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(document.ImportNode(appendedWorkWithNode, true));
                    }
                }

                foreach (XmlElement appendedEntityManagerNode in appendedDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerReferenceNode != null)
                    {
                        transactionNode.InsertAfter(document.ImportNode(appendedEntityManagerNode, true), entityManagerReferenceNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(document.ImportNode(appendedEntityManagerNode, true));
                    }
                }

                XmlNode appendedTransactionNode = appendedDocument.SelectSingleNode("//transaction");
                // The stricter "Apply ES Style" setting of the appended transaction is carried
                // over; any other value leaves the current setting.
                if (appendedTransactionNode != null && appendedTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // Nothing to filter when there is no instance to append or it has no transaction
            // element.
            if (patternInstanceToAppend == null)
            {
                return;
            }

            PatternInstanceElement workWithTransactionNode = patternInstanceToAppend.PatternPart.Instance.GetOnlyChildByName("transaction");

            if (workWithTransactionNode == null)
            {
                return;
            }

            BaseCollection<PatternInstanceElement> childs = new BaseCollection<PatternInstanceElement>();

            foreach (PatternInstanceElement child in workWithTransactionNode.Children)
            {
                // Se saltean los nodos de error y advertencia de la conversion
                if (child.Type == "GeneXus90ErrorToFixInConversion" || child.Type == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                // The comparison with this file's name ignores case, for example "Customer"
                // matches "CUSTOMER".
                if (string.IsNullOrEmpty(child.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) ||
                    child.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    childs.Add(child);
                }
            }

            // Removal runs in a second pass so the Children collection is not changed while it is
            // still being enumerated.
            IEnumerator<PatternInstanceElement> enumerator = childs.GetEnumerator();

            while (enumerator.MoveNext())
            {
                PatternInstanceElement current = enumerator.Current;
                workWithTransactionNode.Children.Remove(current);
            }
        }

        /// <summary>
        /// Handles both plain actions and actions nested inside a comboAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Si no hubiera actions devuelve lista vacia, no falla
            foreach (XmlNode node in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(node, objectTransformationList);
            }

            foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(node, objectTransformationList);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objectReferencedName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                // Solo hago algo si la propiedad GXObject no esta vacia y no es de un objeto no controlado.
                if (objectReferencedName != string.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectReferencedName)) == null &&
                    KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectReferencedName)) == null &&
                    KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectReferencedName)) == null &&
                    KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectReferencedName)) == null)
                {
                    bool objRecognizedAndUpdated = false;

                    // All matching transformations are applied without stopping, so with several
                    // matches the last one decides the new name; the comparison ignores case.
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        if (objectTransformation.OldName.ToLower() == objectReferencedName.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            objRecognizedAndUpdated = true;
                        }
                    }

                    if (objRecognizedAndUpdated==false)
                    {
                        //Casos que hay que cambiar esto:
                        // Esta referenciado al "view"
                        // El ww cuando tenias otro objeto con mismo nombre Poner "WWT".
                        // El EM cuando hay otro objeto con el mismo nombre. Poner "EntityManagerT"

                        objectReferencedName = objectReferencedName.Replace("View", "EntityManager");
                        // The first fallback has already swapped every "View" for "EntityManager",
                        // for example "CustomerView" becomes "CustomerEntityManager", and it is
                        // kept if such a web panel exists.
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectReferencedName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectReferencedName;
                            return;
                        }

                        // The second fallback builds on the first, for example "WWCustomer"
                        // becomes "WWTCustomer" and "CustomerView" becomes
                        // "CustomerEntityManagerT"; every occurrence in the name is replaced.
                        objectReferencedName = objectReferencedName.Replace("WW", "WWT");
                        objectReferencedName = objectReferencedName.Replace("EntityManager", "EntityManagerT");

                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectReferencedName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectReferencedName;
                            return;
                        }

                        // Reportar en el log que hubo una referencia que no se pudo cambiar
                        string message = "Object " + objectReferencedName + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        // The message shows the name after both replacements, not the name first
                        // found in the attribute.
                        LogWarning(message);
                        // The error is attached to the action's grandparent: the owner of the
                        // actions element for plain actions, or the actions element itself for
                        // actions inside a comboAction.
                        LogInstanceError(actionNode.ParentNode.ParentNode, message);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Each eventOrSub has its beginCode and endCode rewritten independently; a missing
            // attribute is skipped, and the grandparent node is passed as the context for
            // messages.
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
    }
}
