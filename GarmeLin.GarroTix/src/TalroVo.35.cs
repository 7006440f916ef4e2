/*
 * Converts an old pattern instance settings document into the new instance layout, working on XML
 * and on objects in the current model. ConvertDocument drives the whole pass. It renames model
 * objects by the transformation list, makes sure a shared dummy web panel exists, and rewrites
 * action object references. It then moves each level's workWith and entityManager nodes under the
 * transaction node and drops the level nodes. Finally it merges nodes from an instance being
 * appended into. FixPatternInstanceToAppend runs before that merge and prunes the appended
 * instance. Logging is opened at the start of ConvertDocument and released at its end.
 */
using System.Collections.Generic;
using System.Xml;


using System.Windows.Forms;


using Artech.Architecture.UI.Framework.Services;


using Artech.Architecture.Common.Services;





using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;



using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;

using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Pattern import helper that inherits its log, model and settings-file state and its
    /// conversion steps from PatternImportHelper.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Runs the full conversion for one old instance file. The settings document must contain
        /// an instance element with a transaction child, or the lookups below fail. Steps run in
        /// order: renames, global XML passes, level folding, node removal and conversion, post
        /// conversion, then the append merge.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = oldInstanceFile.Path;
            if (instanceBasePath.IndexOf("Templates", System.StringComparison.InvariantCulture) > 0)
            {
                // "Templates" is 9 characters long, so everything up to and including it is cut.
                // For example, "C:\KB\Templates\Foo" becomes "\Foo". A path that begins with
                // "Templates" at index 0 is left unchanged because the test is > 0.
                instanceBasePath = instanceBasePath.Remove(0, instanceBasePath.IndexOf("Templates", System.StringComparison.InvariantCulture) + 9);
            }

            XmlDocument oldSettingsDocument = (XmlDocument)oldInstanceFile.OldSettingsDocument;
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.Name);
            FindOldSettingsFile();
            // The transformation list is built from oldSettingsFile rather than from
            // oldSettingsDocument, and the same list is reused for action and user-code rewrites
            // later.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, K2BPattern.EntityServices.Instance, oldInstanceFile);

            foreach (var trn in objectTransformationList)
            {
                KBObject currentObject = currentModel.GetObject(trn.NewType, new QualifiedName(trn.OldName));
                if (currentObject != null)
                {
                    // An object is renamed only when one exists under the old name and nothing
                    // already holds the new name, so an existing target is never overwritten.
                    if (currentModel.GetObject(trn.NewType, new QualifiedName(trn.NewName)) == null)
                    {
                        currentObject.Name = trn.NewName;
                        // The SDT's collection item name follows the new name. For example,
                        // "Customer" gets "CustomerItem".
                        if (trn.NewType == Jalnora.Genexus.Common.ObjClass.SDT)
                        {
                            (currentObject as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.CollectionItemName = trn.NewName + "Item";
                        }
                        Log("Renaming object " + trn.OldName + " to " + trn.NewName);
                        currentObject.Save();
                    }
                }
            }

            // The dummy web panel is looked up by name first, so it is created and saved only once
            // per model and reused by later conversions.
            _dummyWebPanelObject = currentModel.GetObject(new QualifiedName("K2BConversionDummyObject"));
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

            // These three passes run on the whole old document before the level nodes are moved
            // below.
            GlobalPreInstanceValidation(oldSettingsDocument);
            ObjectsInActionsUpdate(oldSettingsDocument.DocumentElement, objectTransformationList);
            GlobalReplacement(oldSettingsDocument);

            // Selects the first instance element anywhere in the document; despite its name,
            // documentElement holds that instance element.
            XmlElement documentElement = (XmlElement)oldSettingsDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)documentElement.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(documentElement, transactionNode);

            foreach (XmlElement level in documentElement.SelectNodes("level"))
            {
                ConvertLevelNode(documentElement, level, oldInstanceFile.Name);
                XmlNode workWithNode = level.SelectSingleNode("workWith");
                XmlNode entityManagerNode = level.SelectSingleNode("entityManager");
                // AppendChild on a node from the same document moves it out of the level into the
                // transaction node.
                if (workWithNode != null)
                    transactionNode.AppendChild(workWithNode);
                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);
                    XmlNode descriptionAttributeNode = level.SelectSingleNode("descriptionAttribute");
                    // The mismatch warning is checked only for levels that carry an entityManager.
                    // It requires the descriptionAttribute node to have a name attribute.
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == level.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(level));
                }
                RemoveNodes(level, "descriptionAttribute");
                // The level is removed once its useful children have been moved out, so no level
                // nodes remain under the instance.
                documentElement.RemoveChild(level);
            }

            PostActionConversionFixReservedWords(documentElement);
            // Removes every view and prompt element at any depth, then runs ConvertNodes over all
            // remaining elements.
            RemoveNodes(oldSettingsDocument.DocumentElement, "//view");
            RemoveNodes(oldSettingsDocument.DocumentElement, "//prompt");
            ConvertNodes(oldSettingsDocument.DocumentElement, "//*");

            PostConversionMain(oldSettingsDocument, objectTransformationList);

            // Prunes the appended instance first, so its elements that belong to this same file
            // are not duplicated by the merge below.
            FixPatternInstanceToAppend(patternInstanceToAppend, oldInstanceFile.Name);
            if (patternInstanceToAppend != null)
            {
                XmlDocument instanceToAppendDocument = (XmlDocument)patternInstanceToAppend.Document.Transaction.Element.OwnerDocument;
                // The first existing workWith and entityManager under the new transaction serve as
                // insertion points. Imported nodes go before them, keeping their own order, or are
                // appended when none exists.
                XmlNode workWithReference = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerReference = transactionNode.SelectSingleNode("entityManager");

                foreach (XmlElement workWith in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithReference != null)
                        transactionNode.InsertBefore(oldSettingsDocument.ImportNode(workWith, true), workWithReference);
                    else
                        transactionNode.AppendChild(oldSettingsDocument.ImportNode(workWith, true));
                }

                foreach (XmlElement entityManager in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerReference != null)
                        transactionNode.InsertBefore(oldSettingsDocument.ImportNode(entityManager, true), entityManagerReference);
                    else
                        transactionNode.AppendChild(oldSettingsDocument.ImportNode(entityManager, true));
                }

                XmlNode appendedTransactionNode = instanceToAppendDocument.SelectSingleNode("//transaction");
                // Both transaction nodes must carry an updateTransaction attribute. Only the
                // "Apply ES Style" value is carried over.
                if (appendedTransactionNode != null && appendedTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        /// <summary>
        /// Removes from the appended instance's transaction node every child that this conversion
        /// will regenerate. Error and warning marker elements are always kept. Any other child is
        /// removed when its ConvertedFrom90InstanceName is empty or matches the current file name
        /// case-insensitively.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;
            PatternInstanceElement transactionNode = patternInstanceToAppend.Document.Transaction.Node("transaction");
            if (transactionNode == null)
                return;
            // Matches are collected first and removed in a second pass, so the Children collection
            // is not changed while it is enumerated.
            System.Collections.Generic.List<PatternInstanceElement> patternInstanceElementList = new System.Collections.Generic.List<PatternInstanceElement>();
            foreach (PatternInstanceElement element in transactionNode.Children)
            {
                if (element.Type == "GeneXus90ErrorToFixInConversion" || element.Type == "GeneXus90WaringInConversion")
                    continue;
                if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString())
                    || element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    patternInstanceElementList.Add(element);
                }
            }
            foreach (PatternInstanceElement element in patternInstanceElementList)
            {
                transactionNode.Children.Remove(element);
            }
        }

        /// <summary>
        /// Rewrites gxobject references for plain actions and for actions nested in a comboAction.
        /// The first XPath does not reach the nested ones because their parent is comboAction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlNode action in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(action, objectTransformationList);
            }

            foreach (XmlNode action in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(action, objectTransformationList);
            }
        }

        /// <summary>
        /// Resolves one action's gxobject when the name it refers to is not found as a web panel,
        /// transaction or procedure. It first tries the transformation list, then naming fallbacks,
        /// and otherwise logs an error. An empty resolved name is left alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string referencedGXObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (referencedGXObject != string.Empty &&
                    KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(referencedGXObject)) == null
                    && KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(referencedGXObject)) == null
                    && KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(referencedGXObject)) == null
                    && KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(referencedGXObject)) == null)
                {
                    bool transactionFound = false;
                    // The comparison is case-insensitive and does not stop at the first match, so
                    // the last matching transformation wins.
                    foreach (var objectTransformation in objectTransformationList)
                    {
                        if (objectTransformation.OldName.ToLower() == referencedGXObject.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            transactionFound = true;
                        }
                    }

                    if (!transactionFound)
                    {
                        // Replace changes every occurrence. For example, "CustomerView" becomes
                        // "CustomerEntityManager", and it is accepted only if such a web panel
                        // exists.
                        referencedGXObject = referencedGXObject.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(referencedGXObject)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = referencedGXObject;
                            return;
                        }
                        else
                        {
                            // Second fallback: "WWCustomer" becomes "WWTCustomer", and
                            // "CustomerView" becomes "CustomerEntityManagerT".
                            referencedGXObject = referencedGXObject.Replace("WW", "WWT");
                            referencedGXObject = referencedGXObject.Replace("EntityManager", "EntityManagerT");
                            if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(referencedGXObject)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = referencedGXObject;
                                return;
                            }

                        }

                        // By this point referencedGXObject holds the last tried variant, so the
                        // message shows that name. The error is attached to the node two levels
                        // above the action.
                        string error = "Object " + referencedGXObject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(error);
                        LogInstanceError(actionNode.ParentNode.ParentNode, error);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the beginCode and endCode attributes of every eventOrSub element through
        /// UpdateUserCode. It passes the element's grandparent node as context, and missing
        /// attributes are skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (System.Xml.XmlElement eventOrSub in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSub.Attributes["beginCode"] != null)
                    eventOrSub.Attributes["beginCode"].Value = UpdateUserCode(eventOrSub.Attributes["beginCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
                if (eventOrSub.Attributes["endCode"] != null)
                    eventOrSub.Attributes["endCode"].Value = UpdateUserCode(eventOrSub.Attributes["endCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
            }
        }
    }

}
