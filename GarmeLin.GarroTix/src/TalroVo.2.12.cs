/*
 * Converts an old pattern instance XML document to the newer layout and renames the knowledge base
 * objects it refers to. ConvertDocument finds the old settings, renames objects from the resulting
 * transformation list and makes sure a dummy web panel exists. It then rewrites action targets,
 * moves each level's workWith and entityManager nodes under the transaction node, and finally
 * merges in the same nodes from patternInstanceToAppend. The methods share fields such as
 * currentModel, instanceBasePath, mainTransactionName and patternInstanceToAppend, and log through
 * a log opened by CreateLog and closed by ReleaseLog at the end of ConvertDocument.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        #region Virtual methods
        /// <summary>
        /// Edits the XmlDocument returned by GetDocument in place; the order of passes matters
        /// because later XPath lookups depend on nodes moved or removed by earlier ones.
        /// </summary>
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            // Cuts the base path just after "Templates" (9 characters), e.g. "C:\kb\Templates\Sub"
            // has index 6 and becomes "C:\kb\Templates"; a match at index 0 is ignored because the
            // test is greater than zero.
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
            }
			XmlDocument documentElement = oldInstanceFile.GetDocument();	
            // The log must exist before the first Log call below; ReleaseLog closes it at the end
            // of the method.
            CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();
			// Depends on FindOldSettingsFile having just set oldSettingsFile.
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                KBObject oldObject = KBObject.Get((KBModel)currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                // Renames only when the old object exists and no object of the same type already
                // has the new name, so a rerun or a name clash leaves objects untouched.
                if (oldObject != null && KBObject.Get((KBModel)currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    oldObject.Name = objectTransformation.NewName;
                    // An SDT's collection item name is kept in step with its new name, e.g.
                    // "Customer" gives "CustomerItem".
                    if (objectTransformation.Type == ObjClass.SDT)
                    {
                        ((SDT)oldObject).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    oldObject.Save();
                }
            }

            // Create Dummy objects for fix in conversion mechanism.
            _dummyWebPanelObject = WebPanel.Get((KBModel)currentModel, new QualifiedName("K2BConversionDummyObject"));
            // The dummy is created and saved only when absent, so repeated conversions reuse one
            // object.
            if (_dummyWebPanelObject == null)
            {
                WebPanel dummyWebPanelObject = new WebPanel((KBModel)this.currentModel);
                _dummyWebPanelObject = dummyWebPanelObject;
                dummyWebPanelObject.Name = "K2BConversionDummyObject";
                dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                dummyWebPanelObject.Events.Source = string.Empty;
                dummyWebPanelObject.Rules.Source = string.Empty;
                dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
                // The dummy is saved as a web component with empty events and rules, placed in the
                // LanviRa folder.
                dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
                dummyWebPanelObject.Save();
            }

			GlobalPreInstanceValidation(documentElement);
            // Action targets are remapped before GlobalReplacement runs over the document.
            ObjectsInActionsUpdate(documentElement.DocumentElement, objectTransformationList);
			GlobalReplacement(documentElement);
			// Both lookups return null when the instance or transaction node is missing, and
			// transactionNode is dereferenced further down without a check.
			XmlNode documentElementSpecific = documentElement.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)documentElementSpecific.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(documentElementSpecific, transactionNode);

            //Update attribute description.
            foreach (XmlElement levelElement in documentElementSpecific.SelectNodes("level"))
            {
				ConvertLevelNode(documentElementSpecific, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
				XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					// AppendChild moves a node that already belongs to the document, so the
					// workWith node survives when its level is removed below.
					transactionNode.AppendChild(workWithNode);
				}
                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);
                    XmlNode descriptionAttribute = levelElement.SelectSingleNode("descriptionAttribute");
                    if (descriptionAttribute != null)
                    {
                        // Warns only when the transaction itself has a description attribute and
                        // the names differ under a case-sensitive comparison.
                        if ((_mainTransactionObject.Structure.Root.DescriptionAttribute != null) &&
                            (descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name))
                        {
                            LogInstanceWarning(
                                transactionNode,
                                String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                                descriptionAttribute.Attributes["name"].Value,
                                _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                        }
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
					transactionNode.AppendChild(GenerateSingleEntityManager(levelElement));
                }
                UpdateNodeEntityName(levelElement, "descriptionAttribute");
                // Each level is removed after its child nodes have been moved out.
                documentElementSpecific.RemoveChild(levelElement);
            }

			PostActionConversionFixReservedWords(documentElementSpecific);
            UpdateNodeEntityName(documentElement.DocumentElement, "//view");
            UpdateNodeEntityName(documentElement.DocumentElement, "//prompt");
            // Renames object references in every element of the document, after all level nodes
            // have been moved under the transaction node.
            UpdateObjectNamesInNodes(documentElement.DocumentElement, "//*");

            this.PostConversionMain(documentElement, objectTransformationList);

            // Drops entries converted from this same instance file before merging, so they are not
            // copied in a second time.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
            if (patternInstanceToAppend != null)
            {
                // Serialize returns an element; its OwnerDocument is searched, and ImportNode is
                // needed because the nodes belong to that other document.
                XmlDocument appendDocument = patternInstanceToAppend.PatternPart.Instance.Serialize().OwnerDocument;
                XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");
                foreach (XmlElement workWithElement in appendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                    {
                        // Each import goes directly after the original node, so several appended
                        // elements end up reversed: original W, then A and B, gives W B A.
                        transactionNode.InsertAfter(documentElement.ImportNode(workWithElement, true), workWithNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(documentElement.ImportNode(workWithElement, true));
                    }
                }
                foreach (XmlElement entityManagerElement in appendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode != null)
                    {
                        transactionNode.InsertAfter(documentElement.ImportNode(entityManagerElement, true), entityManagerNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(documentElement.ImportNode(entityManagerElement, true));
                    }
                }
                XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
                // The transaction adopts only the "Apply ES Style" value; any other value in the
                // appended instance leaves the transaction's attribute unchanged.
                if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }
			ReleaseLog();
        }
        #endregion

        /// <summary>
        /// Removes every child of the appended instance's transaction element whose
        /// ConvertedFrom90InstanceName is empty or matches the file name case-insensitively, e.g.
        /// "CUSTOMER" matches file "Customer". Children of the two conversion error and warning
        /// types are always kept. Does nothing when there is no instance or no transaction element.
        /// </summary>
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
            {
                return;
            }
            PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
            if (transactionElement == null)
            {
                return;
            }
            // Matches are collected first and removed afterwards, because removing from Children
            // while enumerating it would break the foreach.
            BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement element in transactionElement.Children)
            {
                if (element.Type == "GeneXus90ErrorToFixInConversion" || element.Type == "GeneXus90WaringInConversion")
                {
                    continue;
                }
                if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) ||
                    element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    elementsToRemove.Add(element);
                }
            }
            foreach (PatternInstanceElement element in elementsToRemove)
            {
                transactionElement.Children.Remove(element);
            }
        }

        /// <summary>
        /// Runs two passes over the whole document: one for plain actions and one for actions
        /// nested in a comboAction.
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
        /// Leaves gxobject as it is when it names an existing WebPanel, Transaction or Procedure.
        /// Otherwise it tries the transformation list, then the name with "View" replaced by
        /// "EntityManager", then with "WW" changed to "WWT" and "EntityManager" changed to
        /// "EntityManagerT". For example, "CustomerView" tries "CustomerEntityManager" and then
        /// "CustomerEntityManagerT".
        /// </summary>
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // A reference that converts to null or to an empty name is skipped.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (objectName != string.Empty &&
                    KBObject.Get((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null &&
                    KBObject.Get((KBModel)currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null &&
                    KBObject.Get((KBModel)currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null &&
                    KBObject.Get((KBModel)currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                {
                    bool found = false;
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        // The loop does not stop at the first match, so when several old names
                        // match, the last one's new name is kept.
                        if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        objectName = objectName.Replace("View", "EntityManager");
                        if (KBObject.Get((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }
                        // The fallbacks are checked only as WebPanels, and each replacement
                        // changes every occurrence in the name.
                        objectName = objectName.Replace("WW", "WWT");
                        objectName = objectName.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }
                        // The message shows the last candidate name tried. It is logged on the
                        // action's grandparent, which is the actions list's owner for plain
                        // actions and the actions node for combo actions.
                        string message = "Object " + objectName + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(message);
                        LogInstanceError(actionNode.ParentNode.ParentNode, message);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the beginCode and endCode attributes of each eventOrSub element through
        /// UpdateUserCode, passing the element's grandparent along. Elements that lack an attribute
        /// are skipped for that attribute.
        /// </summary>
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement eventOrSubElement in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSubElement.Attributes["beginCode"] != null)
                {
                    eventOrSubElement.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubElement.Attributes["beginCode"].Value, objectTransformationList, eventOrSubElement.ParentNode.ParentNode);
                }
                if (eventOrSubElement.Attributes["endCode"] != null)
                {
                    eventOrSubElement.Attributes["endCode"].Value = UpdateUserCode(eventOrSubElement.Attributes["endCode"].Value, objectTransformationList, eventOrSubElement.ParentNode.ParentNode);
                }
            }
        }
	}
}
