/*
 * Converts an old pattern instance XML document in place and renames knowledge-base objects to
 * match. ConvertDocument renames the objects in the transformation list and creates a helper web
 * panel if it is missing. It then rewrites object references in actions and moves each level's
 * workWith and entityManager nodes under the main transaction element. Finally it strips level,
 * view and prompt nodes and merges in nodes from the instance in patternInstanceToAppend. Fields
 * such as currentModel, oldSettingsFile, _mainTransactionObject, mainTransactionName and
 * patternInstanceToAppend are not declared here, so they are inherited from PatternImportHelper
 * and shared with the helper calls. The log is opened at the start of ConvertDocument and released
 * at its end, so every helper call in between can write to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Custom;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            XmlNode instance;

            // The base path is cut to end right after "Templates", which is 9 characters long:
            // "kb\Templates\Inst" becomes "kb\Templates". A path with no "Templates" (-1) or one
            // that starts with it (0) is left whole.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);
            int idx = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (idx > 0)
                instanceBasePath = instanceBasePath.Substring(0, idx + 9);

            XmlDocument oldXmlDocument = oldInstanceFile.Document;

            CreateLog();    // Log is critical for conversion

            Log("Converting instance: " + oldInstanceFile.Name);

            // oldSettingsFile is read by the next call, so the settings lookup runs first.
            FindOldSettingsFile();

            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(
                    oldSettingsFile,
                    K2BPattern.EntityServices.Instance.Settings,
                    oldInstanceFile);

            // An object is renamed only when its old name exists and its new name is still free. A
            // second run over renamed objects therefore skips them instead of clashing with the
            // existing name.
            foreach (ObjectTransformation o in objectTransformationList)
            {
                KBObject k = KBObject.Get(currentModel, o.ObjectType, new QualifiedName(o.OldName));
                if (k == null)
                {
                    continue;
                }
                if (KBObject.Get(currentModel, o.ObjectType, new QualifiedName(o.NewName)) != null)
                {
                    continue;
                }
                k.Name = o.NewName;
                // An SDT's root item follows the new name, so renaming to "Customer" gives a root
                // named "CustomerItem".
                if (o.ObjectType == ObjClass.SDT)
                {
                    (k as SDT).SDTStructure.Root.Name = o.NewName + "Item";
                }
                Log("Renaming object " + o.OldName + " to " + o.NewName);
                k.Save();
            }

            // The helper web component is created only when missing, so repeated conversions reuse
            // one object. It is saved as a web component in the LanviRa folder with empty rules
            // and events.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";

                /// Gives the dummy object a Description
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                _dummyWebPanelObject.Rules.Source = string.Empty;
                _dummyWebPanelObject.Events.Source = string.Empty;
                _dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
                _dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // Action references are rewritten after the renames are saved, so the KBObject lookups
            // inside ObjectsInActionsUpdate already see the new names.
            GlobalPreInstanceValidation(oldXmlDocument);

            ObjectsInActionsUpdate(oldXmlDocument.DocumentElement, objectTransformationList);

            GlobalReplacement(oldXmlDocument);

            // SelectSingleNode returns the first instance element in document order, wherever it
            // is nested.
            instance = oldXmlDocument.DocumentElement.SelectSingleNode("//instance");

            XmlElement mainTransactionElement = instance.SelectSingleNode("transaction") as XmlElement;
            UpdateTransactionNodeProperties(instance, mainTransactionElement);

            foreach (XmlElement levelNode in instance.SelectNodes("level"))
            {
                ConvertLevelNode(instance, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild on a node that already has a parent moves it. The workWith node
                    // thus leaves the level before the level itself is removed below.
                    mainTransactionElement.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    mainTransactionElement.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // A differing description attribute only logs an instance warning; conversion
                    // continues, and the level's descriptionAttribute node is dropped afterwards
                    // either way.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(mainTransactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttributeNode.Attributes["name"].Value,
                            _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    mainTransactionElement.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RemoveNodes(levelNode, "descriptionAttribute");
                // The level is removed only after its workWith and entityManager children have
                // been moved out of it.
                instance.RemoveChild(levelNode);
            }

            PostActionConversionFixReservedWords(instance);

            // The "//" paths remove view and prompt elements at any depth.
            // PostConversionNodesUpdate is then given every element in the document.
            RemoveNodes(oldXmlDocument.DocumentElement, "//view");
            RemoveNodes(oldXmlDocument.DocumentElement, "//prompt");
            PostConversionNodesUpdate(oldXmlDocument.DocumentElement, "//*");

            PostConversionMain(oldXmlDocument, objectTransformationList);

            // The appended instance is trimmed before it is serialized below, so only its
            // remaining transaction children are merged.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

            if (patternInstanceToAppend != null)
            {
                // OwnerDocument is used so the XPath queries below search the whole serialized
                // instance, not just the returned node.
                XmlDocument appendedDocument = patternInstanceToAppend.PatternPart.Instance.SerializeToXml().OwnerDocument;

                // These anchors are taken after the level loop, so they point at the first
                // workWith and entityManager already moved under the main transaction.
                XmlNode workWithNode = mainTransactionElement.SelectSingleNode("workWith");
                XmlNode entityManagerNode = mainTransactionElement.SelectSingleNode("entityManager");

                foreach (XmlElement workWithElement in appendedDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                    {
                        // ImportNode is needed because the element belongs to another XmlDocument;
                        // nodes from a foreign document cannot be inserted directly. Appended
                        // elements go before the existing ones, or at the end when there are none.
                        mainTransactionElement.InsertBefore(oldXmlDocument.ImportNode(workWithElement, true), workWithNode);
                    }
                    else
                    {
                        mainTransactionElement.AppendChild(oldXmlDocument.ImportNode(workWithElement, true));
                    }
                }

                foreach (XmlElement entityManagerElement in appendedDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode != null)
                    {
                        mainTransactionElement.InsertBefore(oldXmlDocument.ImportNode(entityManagerElement, true), entityManagerNode);
                    }
                    else
                    {
                        mainTransactionElement.AppendChild(oldXmlDocument.ImportNode(entityManagerElement, true));
                    }
                }

                XmlNode updateAction = appendedDocument.SelectSingleNode("//transaction");
                // The "Apply ES Style" value is carried over to the main transaction only when the
                // appended transaction has it.
                if (updateAction != null && updateAction.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    mainTransactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            PatternInstanceElement workWithData = null;
            BaseCollection<PatternInstanceElement> transaction = null;

            if (patternInstanceToAppend != null)
            {
                // The children of the appended instance's "transaction" element are filtered here.
                workWithData = (PatternInstanceElement)patternInstanceToAppend.ReferencedElements["transaction"];

                if (workWithData != null)
                {
                    transaction = new BaseCollection<PatternInstanceElement>();
                    foreach (PatternInstanceElement element in workWithData.ChildElements)
                    {
                        // The two conversion message elements are always kept.
                        if (element.Name == "GeneXus90WaringInConversion")
                        {
                            continue;
                        }

                        if (element.Name == "GeneXus90ErrorToFixInConversion")
                        {
                            continue;
                        }

                        // Matching is case-insensitive. For file "Customer", a child marked
                        // "customer" and a child with an empty marker are removed, while one
                        // marked "Invoice" is kept.
                        if (element.Attributes["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
                        {
                            transaction.Add(element);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(element.Attributes["ConvertedFrom90InstanceName"].ToString()))
                            {
                                continue;
                            }
                            transaction.Add(element);
                        }
                    }

                    // Matches are collected first and removed afterwards, so ChildElements is not
                    // changed while it is being enumerated.
                    foreach (PatternInstanceElement element in transaction)
                    {
                        workWithData.ChildElements.Remove(element);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // "//actions/action" matches only direct children of actions, so actions nested inside
            // comboAction need the second pass.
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
        public  void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objToUpdate = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                // A reference is rewritten only when it is non-empty and no web panel, transaction
                // or procedure exists under that name.
                if (objToUpdate != String.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objToUpdate)) == null && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objToUpdate)) == null
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objToUpdate)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objToUpdate)) == null)
                {
                    bool replaced = false;
                    // Old names are compared case-insensitively. Every match is applied, so the
                    // last matching transformation wins.
                    foreach (ObjectTransformation transformation in objectTransformationList)
                    {
                        if (transformation.OldName.ToLower() == objToUpdate.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = transformation.NewName;
                            replaced = true;
                        }
                    }
                    if (!replaced)
                    {
                        //try replacing in case it is a WW view
                        objToUpdate = objToUpdate.Replace("View", "EntityManager");
                        // Replace changes every occurrence, so "CustomerView" becomes
                        // "CustomerEntityManager".
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objToUpdate)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objToUpdate;
                            return;
                        }
                        
                        // This step starts from the string already changed above. "WWCustomer"
                        // becomes "WWTCustomer", and "CustomerEntityManager" becomes
                        // "CustomerEntityManagerT".
                        objToUpdate = objToUpdate.Replace("WW", "WWT");
                        objToUpdate = objToUpdate.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objToUpdate)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objToUpdate;
                            return;
                        }
                        // The message names the last candidate tried, not the original reference.
                        // The instance error is attached to the action's grandparent element.
                        string warningMessage = "Object " + objToUpdate + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(warningMessage);
                        LogInstanceError(actionNode.ParentNode.ParentNode, warningMessage);

                    }
                }
            }
        }
         
        /// <summary>
        /// Post conversion replacement PostConversion logic to arbitrary cases.
        /// </summary>
        /// <param name="documentElement">XmlDocument of converted instance</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Each eventOrSub's beginCode and endCode are passed separately through
            // UpdateUserCode, with the grandparent element as context. A missing attribute is
            // skipped.
            foreach (XmlElement userCode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (userCode.Attributes["beginCode"] != null)
                {
                    userCode.Attributes["beginCode"].Value = UpdateUserCode(userCode.Attributes["beginCode"].Value, objectTransformationList, userCode.ParentNode.ParentNode);

                }

                if (userCode.Attributes["endCode"] != null)
                {
                    userCode.Attributes["endCode"].Value = UpdateUserCode(userCode.Attributes["endCode"].Value, objectTransformationList, userCode.ParentNode.ParentNode);
                }
            }
        }
    }
}
