/*
 * Converts an old pattern instance XML document into the new structure, editing in place the
 * document held by the instance file. ConvertDocument drives the work: it renames KB objects named
 * in a transformation list and makes sure a placeholder web panel exists. It then rewrites object
 * references in actions through ObjectsInActionsUpdate and ObjectInActionUpdate, and moves every
 * level element's workWith and entityManager nodes into the single transaction element. Last, it
 * merges in workWith and entityManager nodes from an existing pattern instance, after
 * FixPatternInstanceToAppend has pruned that instance. The log is opened first and released last,
 * and the fields currentModel, mainTransactionName, _mainTransactionObject and
 * patternInstanceToAppend are read throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Diagnostics;
using Artech.Packages.Patterns;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Conversion helper built on PatternImportHelper; its methods work on one instance XmlDocument
    /// at a time and on KB objects of currentModel.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Main function for the conversion of the old pattern instance to the new instance structure
        /// </summary>
        /// <param name="oldInstanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            int templatePathIndex;
            XmlDocument newdoc;
            BaseCollection<ObjectTransformation> objectTransformationList;
            XmlNode instanceNode;
            XmlElement transactionContainer;
            XmlNode workWithNode;
            XmlNode entityManagerNode;
            XmlDocument appendDoc;
            XmlNode updateTransactionActionNode;

            instanceBasePath = oldInstanceFile.BasePath;
            // Trims the base path so it ends right after the word Templates (9 characters), e.g.
            // "D:\KB\Templates\WorkWith" becomes "D:\KB\Templates"; no match (-1) or a match at
            // index 0 leaves the path unchanged.
            templatePathIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatePathIndex > 0)
                instanceBasePath = instanceBasePath.Substring(0, templatePathIndex + 9);

            newdoc = oldInstanceFile.Document;

            CreateLog();
            Log("Converting instance: " + oldInstanceFile.Name);

            FindOldSettingsFile();
            // The transformation list built here drives three later steps: the object renames
            // below, the gxobject rewrites in actions and PostConversionMain.
            objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            // A rename is skipped when the old object is missing or an object of the same class
            // already has the new name, so no rename targets a name already taken in that class.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                KBObject objectToRename = KBObject.Get(currentModel, objectTransformation.ObjClass, new QualifiedName(objectTransformation.OldName));
                if (objectToRename == null)
                    continue;
                if (KBObject.Get(currentModel, objectTransformation.ObjClass, new QualifiedName(objectTransformation.NewName)) != null)
                    continue;

                objectToRename.Name = objectTransformation.NewName;
                // For an SDT the root level is renamed to follow the object with an "Item" suffix,
                // e.g. renaming to "OrderList" gives a root named "OrderListItem".
                if (objectTransformation.ObjClass == ObjClass.SDT)
                {
                    SDT tempSDT = objectToRename as SDT;
                    tempSDT.SDTStructure.Root.Name = objectTransformation.NewName + "Item";
                }

                Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                objectToRename.Save();
            }

            // Adding dummy Web Panel Object
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            // The placeholder web panel is looked up by name and only created when absent, so
            // repeated conversions reuse one object; a new one gets empty rules and events, the
            // folder LanviRa and WEB_COMP set to Yes.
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

            // These three passes run on the whole document before any level is moved, so action
            // references are already rewritten when the levels are merged into the transaction
            // element.
            GlobalPreInstanceValidation(newdoc);
            ObjectsInActionsUpdate(newdoc.DocumentElement, objectTransformationList);
            GlobalReplacement(newdoc);

            // Takes the first instance element anywhere in the document; if there is none, the
            // next line throws, and transactionContainer is dereferenced later in the level loop.
            instanceNode = newdoc.DocumentElement.SelectSingleNode("//instance");
            transactionContainer = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionContainer);

            // Each level is converted, then its workWith and entityManager children are moved into
            // the transaction element (AppendChild on a node of the same document detaches it from
            // the level), and the level itself is removed, so afterwards the instance holds no
            // level children.
            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                XmlNode levelWorkWithNode;
                XmlNode levelEntityManagerNode;
                XmlNode levelDescriptionAttributeNode;

                ConvertLevelNode(instanceNode, levelNode, oldInstanceFile.Name);

                levelWorkWithNode = levelNode.SelectSingleNode("workWith");
                levelEntityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (levelWorkWithNode != null)
                    transactionContainer.AppendChild(levelWorkWithNode);

                if (levelEntityManagerNode != null)
                {
                    transactionContainer.AppendChild(levelEntityManagerNode);

                    levelDescriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // Only logs a warning, changing nothing, when the level's descriptionAttribute
                    // name differs from the main transaction's description attribute; the check is
                    // skipped when either side is missing, and the level node must carry a name
                    // attribute.
                    if (levelDescriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && levelDescriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionContainer, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
                            levelDescriptionAttributeNode.Attributes["name"].Value,
                            _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    // A level without an entityManager gets a generated one only when its name
                    // equals mainTransactionName by case-sensitive comparison; other such levels
                    // contribute only their workWith, if any.
                    transactionContainer.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RemoveNodes(levelNode, "descriptionAttribute");
                instanceNode.RemoveChild(levelNode);
            }

            // Postconversion of transactions actions
            PostActionConversionFixReservedWords(instanceNode);

            RemoveNodes(newdoc.DocumentElement, "//view");
            RemoveNodes(newdoc.DocumentElement, "//prompt");
            FixElementsAttributes(newdoc.DocumentElement, "//*");

            PostConversionMain(newdoc, objectTransformationList);
            // Runs before the null check below; the method itself returns at once when there is no
            // instance to append.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, oldInstanceFile.Name);

            if (patternInstanceToAppend != null)
            {
                // Serializes the existing instance and takes its owner document, whose nodes must
                // go through ImportNode before they can be inserted into newdoc.
                appendDoc = (XmlDocument)((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Serialize().OwnerDocument;

                // The first existing workWith and entityManager are captured once, so every copied
                // node is inserted before that same anchor and the copies keep their source order
                // ahead of the converted nodes; with no anchor they are appended at the end.
                workWithNode = transactionContainer.SelectSingleNode("workWith");
                entityManagerNode = transactionContainer.SelectSingleNode("entityManager");

                foreach (XmlElement workWithNodeToCopy in appendDoc.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                        transactionContainer.InsertBefore(newdoc.ImportNode(workWithNodeToCopy, true), workWithNode);
                    else
                        transactionContainer.AppendChild(newdoc.ImportNode(workWithNodeToCopy, true));
                }

                foreach (XmlElement entityManagerToCopyNode in appendDoc.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode != null)
                        transactionContainer.InsertBefore(newdoc.ImportNode(entityManagerToCopyNode, true), entityManagerNode);
                    else
                        transactionContainer.AppendChild(newdoc.ImportNode(entityManagerToCopyNode, true));
                }

                // Only the value "Apply ES Style" is carried over; any other value leaves the
                // converted transaction's updateTransaction attribute as it is, and that attribute
                // must exist on both transaction nodes.
                updateTransactionActionNode = appendDoc.SelectSingleNode("//transaction");
                if (updateTransactionActionNode != null
                    && updateTransactionActionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionContainer.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        /// <summary>
        /// Eliminate the multiple instance of a WorkWith or WorkWithPlus in 
        /// case that there exists other instances of this patterns in the same instance
        /// </summary>
        /// <param name="patternInstanceToAppend"></param>
        /// <param name="instanceFileName"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            PatternInstanceElement gridRef = null;
            BaseCollection<PatternInstanceElement> elementCollection;
            if (patternInstanceToAppend == null)
                return;

            // Only child elements of the instance's "transaction" element are considered; without
            // that element nothing is removed.
            gridRef = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
            if (gridRef == null)
                return;

            elementCollection = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement patternInstanceElement in gridRef.ChildElements)
            {
                // The two conversion error and warning elements are always kept.
                if ((patternInstanceElement.Name == "GeneXus90ErrorToFixInConversion")
                    || (patternInstanceElement.Name == "GeneXus90WaringInConversion"))
                {
                    continue;
                }

                // A child is marked for removal when its ConvertedFrom90InstanceName is empty or
                // equals the instance file name ignoring case, e.g. "Customer" matches "CUSTOMER";
                // elements converted from other instances stay.
                if (string.IsNullOrEmpty(patternInstanceElement.Attributes["ConvertedFrom90InstanceName"].ToString())
                    || patternInstanceElement.Attributes["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
                {
                    elementCollection.Add(patternInstanceElement);
                }
            }

            // Removal is a separate pass so that ChildElements does not change while the first
            // loop enumerates it.
            foreach (PatternInstanceElement patternInstanceElement in elementCollection)
            {
                gridRef.ChildElements.Remove(patternInstanceElement);
            }
        }

        /// <summary>
        /// Apply changes in the actions that referenced KB objects
        /// with the new qualifed names
        /// </summary>
        /// <param name="documentElement"></param>
        /// <param name="objectTransformationList"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Covers both plain actions and actions nested in comboAction elements under any
            // actions element, handing each one to ObjectInActionUpdate.
            XmlNodeList actionList = documentElement.SelectNodes("//actions/action");
            foreach (XmlNode actionNode in actionList)
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }

            XmlNodeList comboActionNode =
                documentElement.SelectNodes("//actions/comboAction/action");
            foreach (XmlNode actionNode in comboActionNode)
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        /// <summary>
        /// Check if the actions referenced GXObject with reference to 
        /// objects without the new qualifed names.
        /// </summary>
        /// <param name="actionNode"></param>
        /// <param name="objectTransformationList"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The gxobject value is turned into a name; a null or empty name, or one that already
            // resolves to a WebPanel, Transaction or Procedure in currentModel, leaves the
            // attribute unchanged.
            if (actionNode.Attributes["gxobject"] != null)
            {
                if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
                {
                    string gxObjectString = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                    if (gxObjectString != String.Empty)
                    {
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectString)) == null
                            && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObjectString)) == null &&
                            KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectString)) == null)
                        {
                            if (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectString)) == null)
                            {
                                bool objectNotInProcedureFound = false;
                                // Old names are matched ignoring case, and every matching entry
                                // writes the attribute, so with duplicate old names the last entry
                                // in the list wins.
                                foreach (ObjectTransformation objectTransf in objectTransformationList)
                                {
                                    if (objectTransf.OldName.ToLower() == gxObjectString.ToLowerInvariant())
                                    {
                                        actionNode.Attributes["gxobject"].Value = objectTransf.NewName;
                                        objectNotInProcedureFound = true;
                                    }
                                }

                                if (objectNotInProcedureFound == false)
                                {
                                    // Fallback: every "View" becomes "EntityManager" and the
                                    // result is tried as a web panel; then every "WW" becomes
                                    // "WWT" and every "EntityManager" becomes "EntityManagerT".
                                    // E.g. "CustomerView" tries "CustomerEntityManager", then
                                    // "CustomerEntityManagerT"; "WWCustomer" goes on to
                                    // "WWTCustomer".
                                    gxObjectString = gxObjectString.Replace("View", "EntityManager");

                                    if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectString)) != null)
                                    {
                                        actionNode.Attributes["gxobject"].Value = gxObjectString;
                                        return;
                                    }

                                    gxObjectString = gxObjectString.Replace("WW", "WWT");
                                    gxObjectString = gxObjectString.Replace("EntityManager", "EntityManagerT");

                                    if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectString)) != null)
                                    {
                                        actionNode.Attributes["gxobject"].Value = gxObjectString;
                                        return;
                                    }
                                    {
                                        // When neither candidate exists, the message names the
                                        // last candidate tried rather than the original value; it
                                        // is logged globally and on the action's grandparent,
                                        // which is the element holding the actions list or, for
                                        // combo actions, the actions element.
                                        string warningError = "Object " + gxObjectString + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";

                                        LogWarning(warningError);
                                        LogInstanceError(actionNode.ParentNode.ParentNode, warningError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Update the global sub and events with the new qualified name references
        /// </summary>
        /// <param name="documentElement"></param>
        /// <param name="objectTransformationList"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Each eventOrSub's beginCode and endCode attributes, when present, are rewritten
            // through UpdateUserCode with the element's grandparent as context; attributes that
            // are absent stay absent.
            XmlNodeList nodes = documentElement.SelectNodes("//eventOrSub");
            foreach (XmlElement eventElement in nodes)
            {
                if (eventElement.Attributes["beginCode"] != null)
                {
                    eventElement.Attributes["beginCode"].Value =
                        UpdateUserCode(eventElement.Attributes["beginCode"].Value, objectTransformationList, eventElement.ParentNode.ParentNode);
                }
                if (eventElement.Attributes["endCode"] != null)
                {
                    eventElement.Attributes["endCode"].Value =
                        UpdateUserCode(eventElement.Attributes["endCode"].Value, objectTransformationList, eventElement.ParentNode.ParentNode);
                }
            }

        }
    }
}
