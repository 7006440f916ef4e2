/*
 * Converts an old pattern instance XML file into the new layout for its main transaction.
 * ConvertDocument first renames knowledge-base objects listed in the old settings file and makes
 * sure a placeholder web panel exists. It then rewrites object references in actions and moves
 * each level's workWith and entityManager nodes under the instance's transaction element. Last, it
 * merges in the workWith and entityManager nodes of an instance to append, after
 * FixPatternInstanceToAppend strips that instance's elements that came from the same file. The log
 * opened at the start is released at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using System.Reflection;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects.XmlSchema;
using System.Xml.XPath;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects.HtmlSchema;
using Jalnora.SELDAZO.Common.Objects;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The instance base path is cut back to end at the "Templates" folder. For example,
            // with "C:\KB\Templates\Foo" the index is 6, and Substring(0, 15) gives
            // "C:\KB\Templates"; 9 is the length of "Templates". A match at index 0 is left
            // untrimmed.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
            }

            XmlDocument oldInstanceDocument = oldInstanceFile.Document;
            string instanceName = Path.GetFileNameWithoutExtension(oldInstanceFile.FileName);

            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);
            FindOldSettingsFile();

            // oldSettingsFile is read here, after FindOldSettingsFile has run.
            BaseCollection<ObjectTransformation> objectTransformationList = this.GetObjectsTransformationFromOldInstance(this.oldSettingsFile, K2BPattern.EntityServices.Instance, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                // A rename happens only when the old object exists and no object of the same type
                // already has the new name, so a second run does not collide with objects renamed
                // earlier.
                if ((oldObject != null) && (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null))
                {
                    oldObject.Name = objectTransformation.NewName;
                    if (objectTransformation.Type == ObjClass.SDT)
                    {
                        (oldObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    oldObject.Save();
                }
            }

            // The placeholder web panel is looked up first and created and saved only when
            // missing, so repeated conversions reuse one object.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                WebPanel dummyWebPanel = (WebPanel)_dummyWebPanelObject;
                dummyWebPanel.Rules.Source = string.Empty;
                dummyWebPanel.Events.Source = string.Empty;
                dummyWebPanel.SetPropertyValue("Folder", "LanviRa");
                dummyWebPanel.SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // Validation and the action reference update run on the raw document before
            // GlobalReplacement and before any level nodes are moved.
            GlobalPreInstanceValidation(oldInstanceDocument);
            ObjectsInActionsUpdate(oldInstanceDocument.DocumentElement, objectTransformationList);
            GlobalReplacement(oldInstanceDocument);

            XmlNode documentElement = oldInstanceDocument.DocumentElement.SelectSingleNode("//instance");

            // The transaction child of the first instance element becomes the root that receives
            // the workWith and entityManager nodes taken from every level.
            XmlElement newInstanceRootElement = (XmlElement)(documentElement.SelectSingleNode("transaction"));

            UpdateTransactionNodeProperties(documentElement, newInstanceRootElement);

            //Converts Level node
            foreach (XmlElement levelElement in documentElement.SelectNodes("level"))
            {
                ConvertLevelNode(documentElement, levelElement, instanceName);

                XmlNode workWithNode = levelElement.SelectSingleNode("workWith");

                XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild on a node that is already in the document moves it, so the node
                    // leaves the level before the level is removed below.
                    newInstanceRootElement.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    newInstanceRootElement.AppendChild(entityManagerNode);

                    XmlNode decriptionAttribute = levelElement.SelectSingleNode("descriptionAttribute");
                    // A warning is logged only when the instance and the main transaction both
                    // have a description attribute and their names differ.
                    if ((decriptionAttribute != null) && (_mainTransactionObject.Structure.Root.DescriptionAttribute != null)
                        && (decriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name))
                    {
                        LogInstanceWarning(newInstanceRootElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", decriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else
                {
                    // A level with no entityManager gets a generated one only if it is the main
                    // transaction's level; other such levels contribute only their workWith node.
                    if (this.mainTransactionName == levelElement.Attributes["name"].Value)
                    {
                        newInstanceRootElement.AppendChild(GenerateSingleEntityManager(levelElement));
                    }
                }

                // By this point the workWith and entityManager nodes have been moved out, so
                // removing the level discards only what is left in it.
                this.RemoveNodes(levelElement, "descriptionAttribute");
                documentElement.RemoveChild(levelElement);
            }

            PostActionConversionFixReservedWords(documentElement);
            // Every view and prompt node anywhere in the document is dropped, and then UpdateNodes
            // visits every element.
            this.RemoveNodes(oldInstanceDocument.DocumentElement, "//view");
            this.RemoveNodes(oldInstanceDocument.DocumentElement, "//prompt");
            this.UpdateNodes(oldInstanceDocument.DocumentElement, "//*");
            this.PostConversionMain(oldInstanceDocument, objectTransformationList);

            // The null check happens inside FixPatternInstanceToAppend, so it can be called before
            // the null test below.
            FixPatternInstanceToAppend(patternInstanceToAppend as PatternInstance, instanceName);

            if (patternInstanceToAppend != null)
            {
                // The appended instance is serialized to XML after the fix above, so the elements
                // it removed are not part of what is merged here.
                XmlDocument appendedInstanceDocument = (XmlDocument)((PatternInstance)patternInstanceToAppend).PatternPart.Instance.ToXml().OwnerDocument;

                XmlNode workWithNode = newInstanceRootElement.SelectSingleNode("workWith");

                XmlNode entityManagerNode = newInstanceRootElement.SelectSingleNode("entityManager");

                foreach (XmlElement workWithElement in appendedInstanceDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    // ImportNode makes a deep copy owned by the converted document, because nodes
                    // from another XmlDocument cannot be inserted directly.
                    XmlNode newWorkWithNode = oldInstanceDocument.ImportNode(workWithElement, true);
                    if (workWithNode != null)
                    {
                        // Each imported node goes before the first existing workWith node, so
                        // appended nodes come first and keep their document order. When there is
                        // no workWith node, they are added at the end.
                        newInstanceRootElement.InsertBefore(newWorkWithNode, workWithNode);
                    }
                    else
                    {
                        newInstanceRootElement.AppendChild(newWorkWithNode);
                    }
                }

                foreach (XmlElement entityManagerElement in appendedInstanceDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    XmlNode newEntityManagerNode = oldInstanceDocument.ImportNode(entityManagerElement, true);
                    if (entityManagerNode != null)
                    {
                        newInstanceRootElement.InsertBefore(newEntityManagerNode, entityManagerNode);
                    }
                    else
                    {
                        newInstanceRootElement.AppendChild(newEntityManagerNode);
                    }
                }

                XmlNode instanceTransactionNode = appendedInstanceDocument.SelectSingleNode("//transaction");
                // Only the "Apply ES Style" value is carried over. Both transaction nodes must
                // have an updateTransaction attribute for this to work.
                if ((instanceTransactionNode != null) && (instanceTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style"))
                {
                    newInstanceRootElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            // Closes the log opened by CreateLog at the start of the conversion.
            this.ReleaseLog();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
            {
                return;
            }

            // actionsElement holds the "transaction" property of the instance to append, and its
            // children are the candidates for removal.
            PatternInstanceElement actionsElement = (PatternInstanceElement)patternInstanceToAppend.GetPropertyValue("transaction");
          
            if (actionsElement != null)
            {
                // Matching children are gathered first and removed afterwards, so the
                // ChildElements collection is not changed while it is being enumerated.
                BaseCollection<PatternInstanceElement> elementListCopy = new BaseCollection<PatternInstanceElement>();
                foreach (PatternInstanceElement instanceToFixElement in actionsElement.ChildElements)
                {
                    if ((instanceToFixElement.Name != "GeneXus90ErrorToFixInConversion") && (instanceToFixElement.Name != "GeneXus90WaringInConversion"))
                    {
                        // The error and warning marker elements are always kept. Any other child
                        // is removed when its ConvertedFrom90InstanceName is empty or matches the
                        // file name, ignoring case. With file name "Customer", a child marked
                        // "CUSTOMER" is removed and one marked "Invoice" is kept.
                        if (string.IsNullOrEmpty(instanceToFixElement.GetProperty("ConvertedFrom90InstanceName").ToString())
                            || (instanceToFixElement.GetProperty("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower()))
                        {
                            elementListCopy.Add(instanceToFixElement);
                        }
                    }
                }
                foreach (PatternInstanceElement instanceToFixElement in elementListCopy)
                {
                    actionsElement.ChildElements.Remove(instanceToFixElement);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Covers actions placed directly under an actions node and actions nested one level
            // down inside a comboAction.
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
            // Nothing happens unless the gxobject attribute exists and ConvertReferenceToName
            // returns a non-null name for it.
            if (actionNode.Attributes["gxobject"] != null && (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
            {
                string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                // A reference is left alone when a web panel, transaction or procedure with that
                // name already exists. Only references that no longer resolve are rewritten.
                if ((objectName != string.Empty) && (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null)
                    && (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null)
                    && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                    && (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null))
                {
                    bool needsReplacement = false;

                    foreach (ObjectTransformation objectTransression in objectTransformationList)
                    {
                        // Names are compared without regard to case. Every matching entry
                        // overwrites the attribute, so the last match in the list wins.
                        if (objectTransression.OldName.ToLower() == objectName.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransression.NewName;
                            needsReplacement = true;
                        }
                    }

                    if (!needsReplacement)
                    {

                        // The first fallback turns, for example, "CustomerView" into
                        // "CustomerEntityManager". Replace changes every occurrence of the text,
                        // not just a suffix.
                        objectName = objectName.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }

                        // The second fallback adds a T, so "CustomerEntityManager" becomes
                        // "CustomerEntityManagerT" and "WWCustomer" becomes "WWTCustomer".
                        objectName = objectName.Replace("WW", "WWT");                        

                        objectName = objectName.Replace("EntityManager", "EntityManagerT");

                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }

                        // The message names the last variant tried, not the original reference.
                        string message = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";

                        LogWarning(message);
                        // The error is attached to the action's grandparent. For a comboAction
                        // entry that is the actions node, and for a direct action it is the node
                        // that holds the actions.
                        LogInstanceError(actionNode.ParentNode.ParentNode, message);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the beginCode and endCode attributes of every eventOrSub element through
        /// UpdateUserCode, passing the element's grandparent as context. Each attribute is skipped
        /// when it is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement eventElement in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventElement.Attributes["beginCode"] != null)
                {
                    eventElement.Attributes["beginCode"].Value = UpdateUserCode(eventElement.Attributes["beginCode"].Value, objectTransformationList, eventElement.ParentNode.ParentNode);
                }
                if (eventElement.Attributes["endCode"] != null)
                {
                    eventElement.Attributes["endCode"].Value = UpdateUserCode(eventElement.Attributes["endCode"].Value, objectTransformationList, eventElement.ParentNode.ParentNode);
                }
            }
        }
    }
}
