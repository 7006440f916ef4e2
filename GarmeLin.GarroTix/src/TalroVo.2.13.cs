/*
 * Converts an old pattern instance file into the newer instance layout and hands the result to the
 * import helper machinery. ConvertDocument renames knowledge base objects listed as
 * transformations, makes sure a dummy web panel exists, runs the global passes and then moves each
 * level's workWith and entityManager nodes under the transaction element before dropping levels,
 * views and prompts. When an existing pattern instance is to be appended, its transaction children
 * are pruned and its workWith and entityManager elements are merged in. State such as
 * currentModel, mainTransactionName, _mainTransactionObject and patternInstanceToAppend is shared
 * through inherited members, not passed between methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Forms;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using static Jalnora.Genexus.Common.GenexusModelUtilities;
using LanviRa.ModelUtilities;
using K2B.Attributes;
using Artech.Architecture.UI.Framework.Selectors;
using K2B.Common.ObjectDesigner.WizardsExtensions;
using Artech.Architecture.UI.Framework.Services;
using K2B.Common.ConfigurationFiles;
using System.Linq;
using Artech.Architecture.Common.Services;
using System.Xml;

using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WWFromSdtCommon;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Import helper whose ConvertDocument override drives the whole conversion, with helpers that
    /// remap object references in actions and rewrite user code.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // instanceBasePath is cut back so it ends at the Templates folder, if the instance
            // sits below one.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);
            // A match at index 0 is left alone because the test is strictly greater than zero.
            int templatesFolderLength = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesFolderLength > 0)
            {
                // Nine is the length of "Templates", so the cut keeps the folder name. For
                // "C:\KB\Templates\Foo" the index is 6 and Substring(0, 15) gives
                // "C:\KB\Templates".
                instanceBasePath = instanceBasePath.Substring(0, templatesFolderLength + 9);
            }

            XmlDocument diskDocument = oldInstanceFile.GetXmlDocument();
            // The log must exist before the first Log call and is released by ReleaseLog at the
            // end of the method.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.Name);
            // Loads oldSettingsFile, which the next call reads, so this order is required.
            FindOldSettingsFile();

            BaseCollection<ObjectTransformation> createdObjects = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, (PatternSettings)K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);
            foreach (ObjectTransformation objectTransformation in createdObjects)
            {
                // Transformations whose old object is not in the model are skipped.
                KBObject renamedObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                if (renamedObject == null)
                {
                    continue;
                }

                // If an object already has the new name, the rename is skipped so two objects
                // never end up with the same name.
                if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) != null)
                {
                    continue;
                }

                renamedObject.Name = objectTransformation.NewName;
                // For an SDT the collection item name follows the new name, so "CustomerSDT" gets
                // the item name "CustomerSDTItem".
                if (objectTransformation.Type == ObjClass.SDT)
                {
                    ((SDT)renamedObject).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                }

                Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                renamedObject.Save();
            }

            // An existing dummy web panel is reused; one is created only when the lookup returns
            // null.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                // The new panel is saved with empty rules and events, placed in the LanviRa folder
                // and marked as a web component.
                _dummyWebPanelObject = new WebPanel((KBModel)currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // These passes work on the whole disk document before levels are restructured. The
            // action update runs after the renames above, so lookups of the new names can succeed.
            GlobalPreInstanceValidation(diskDocument);
            ObjectsInActionsUpdate(diskDocument.DocumentElement, createdObjects);
            GlobalReplacement(diskDocument);

            // The document is expected to contain an instance element with a transaction child;
            // the casts and calls below rely on both.
            XmlNode instanceNode = diskDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionElement);
            // Each level is converted and then taken apart: its workWith and entityManager nodes
            // move to the transaction and the level itself is removed.
            foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));
                XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");
                if (workWithNode != null)
                {
                    // AppendChild moves a node that is already in the document, so the node leaves
                    // the level as it joins the transaction.
                    transactionElement.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionElement.AppendChild(entityManagerNode);
                    XmlNode descriptionAttributeNode = levelElement.SelectSingleNode("descriptionAttribute");
                    // A warning is logged only when the instance names a description attribute
                    // that differs from the main transaction's, for example "CustomerName" against
                    // "CustomerDsc".
                    if (descriptionAttributeNode != null &&
                        _mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
                        descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
                    // A level with no entityManager gets a generated one, but only when it is the
                    // main transaction's level.
                    transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
                }

                // Description attributes are dropped from the level before the level itself is
                // removed.
                foreach (XmlNode descriptionNode in levelElement.SelectNodes("descriptionAttribute"))
                {
                    descriptionNode.ParentNode.RemoveChild(descriptionNode);
                }

                instanceNode.RemoveChild(levelElement);
            }
            PostActionConversionFixReservedWords(instanceNode);

            // Every view and prompt element anywhere in the document is removed.
            foreach (XmlNode viewNode in diskDocument.DocumentElement.SelectNodes("//view"))
            {
                viewNode.ParentNode.RemoveChild(viewNode);
            }

            foreach (XmlNode promptNode in diskDocument.DocumentElement.SelectNodes("//prompt"))
            {
                promptNode.ParentNode.RemoveChild(promptNode);
            }

            FixNodes(diskDocument.DocumentElement, "//*");
            PostConversionMain(diskDocument, createdObjects);
            // Prunes the instance to append before its elements are merged below; the method
            // returns at once when there is no such instance.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

            if (patternInstanceToAppend != null)
            {
                // The appended instance is serialized to its own XmlDocument, so its nodes must go
                // through ImportNode before they can join diskDocument.
                XmlDocument instanceToAppendDocument = (XmlDocument)((PatternInstance)patternInstanceToAppend).Root.Definition.Instance.ToXml();
                // The positions are taken before merging. Appended elements go before the
                // converted workWith or entityManager when one exists, and at the end otherwise.
                XmlNode workWithNode = transactionElement.SelectSingleNode("workWith");
                XmlNode entityManagerNode = transactionElement.SelectSingleNode("entityManager");
                foreach (XmlElement workWithElement in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                    {
                        transactionElement.InsertBefore(diskDocument.ImportNode(workWithElement, true), workWithNode);
                    }
                    else
                    {
                        transactionElement.AppendChild(diskDocument.ImportNode(workWithElement, true));
                    }
                }

                foreach (XmlElement entityManagerElement in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode != null)
                    {
                        transactionElement.InsertBefore(diskDocument.ImportNode(entityManagerElement, true), entityManagerNode);
                    }
                    else
                    {
                        transactionElement.AppendChild(diskDocument.ImportNode(entityManagerElement, true));
                    }
                }

                XmlNode appendTransactionNode = instanceToAppendDocument.SelectSingleNode("//transaction");
                // The "Apply ES Style" setting of the appended transaction carries over to the
                // converted one; any other value leaves the converted setting unchanged.
                if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        /// <summary>
        /// Removes from the appended instance's transaction the children that the converted
        /// document will supply. Error and warning marker elements are kept, as are elements
        /// converted from a different instance file. For file "Customer", an element marked
        /// "customer" is removed, one marked "Invoice" is kept, and one with an empty mark is
        /// removed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
            {
                return;
            }

            PatternInstanceElement transactionInstanceElement = ((PatternInstanceElement)(patternInstanceToAppend.Root.Definition.FindSubThread("transaction")));
            if (transactionInstanceElement == null)
            {
                return;
            }

            // Elements are first collected and then removed in a second loop, so the children
            // collection is not changed while it is being enumerated.
            BaseCollection<PatternInstanceElement> collectionForRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement patternInstanceElement in (BaseCollection<PatternInstanceElement>)transactionInstanceElement.Children)
            {
                if (patternInstanceElement.Type == "GeneXus90ErrorToFixInConversion")
                {
                    continue;
                }

                if (patternInstanceElement.Type == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                // The file name comparison ignores case.
                if (!string.IsNullOrEmpty(patternInstanceElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) &&
                    patternInstanceElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() != instanceFileName.ToLower())
                {
                    continue;
                }

                collectionForRemove.Add(patternInstanceElement);
            }

            foreach (PatternInstanceElement removePatternInstanceElement in collectionForRemove)
            {
                ((BaseCollection<PatternInstanceElement>)transactionInstanceElement.Children).Remove(removePatternInstanceElement);
            }
        }

        /// <summary>
        /// Both plain actions and actions nested in a comboAction are updated, through the same
        /// per-action routine.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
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
        /// Fixes an action's gxobject reference when it names no existing web panel, transaction or
        /// procedure. The transformation list is tried first, then name substitutions, and an error
        /// is logged if nothing matches.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null &&
                    ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                // Empty names and names that already resolve to an object are left unchanged.
                if (objectName != string.Empty &&
                    KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null &&
                    KBObject.Get(this.currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null &&
                    KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null &&
                    KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                {
                    bool updated = false;
                    // The loop does not stop at the first match, so if several old names match,
                    // the last one's new name wins.
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        // The old name and the reference are compared in lower case, so case
                        // differences do not block a match.
                        if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            updated = true;
                        }
                    }
                    // First fallback: "CustomerView" becomes "CustomerEntityManager" and is used
                    // if a web panel with that name exists.
                    if (!updated)
                    {
                        //Try to see if it was a View converted to EntityManager
                        objectName = objectName.Replace("View", "EntityManager");
                        if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                        }
                        else
                        {
                            // Second fallback applies both substitutions to the already altered
                            // name, so "WWCustomer" becomes "WWTCustomer" and
                            // "CustomerEntityManager" becomes "CustomerEntityManagerT".
                            objectName = objectName.Replace("WW", "WWT");
                            objectName = objectName.Replace("EntityManager", "EntityManagerT");
                            if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = objectName;
                            }
                            else
                            {
                                // The message reports the last name tried, not the original
                                // reference. The error is attached to the action's grandparent
                                // node.
                                string errorMessage = "Object " + objectName + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                                LogWarning(errorMessage);
                                LogInstanceError(actionNode.ParentNode.ParentNode, errorMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the user code in every eventOrSub element, using the transformation list to
        /// update object references. The beginCode and endCode attributes are each optional and are
        /// updated independently. The element's grandparent is passed to UpdateUserCode as context.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement eventOrSubElement in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSubElement.Attributes["beginCode"] != null)
                {
                    eventOrSubElement.Attributes["beginCode"].Value = this.UpdateUserCode(eventOrSubElement.Attributes["beginCode"].Value, objectTransformationList, eventOrSubElement.ParentNode.ParentNode);
                }

                if (eventOrSubElement.Attributes["endCode"] != null)
                {
                    eventOrSubElement.Attributes["endCode"].Value = this.UpdateUserCode(eventOrSubElement.Attributes["endCode"].Value, objectTransformationList, eventOrSubElement.ParentNode.ParentNode);
                }
            }
        }
    }


}
