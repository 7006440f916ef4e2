/*
 * Converts an old pattern instance XML file into a single-transaction instance layout, renaming
 * knowledge base objects in the current model along the way. ConvertDocument drives the work: it
 * resolves the template base path, loads the document, opens the log and reads the rename list
 * from the old settings. It then saves the renames, rewrites action object references, folds each
 * level node into the transaction node and merges in an existing instance to append. State is
 * shared through inherited fields such as currentModel, patternInstanceToAppend and the log, so
 * CreateLog must run before any logging and ReleaseLog last.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using System.IO;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WBP;
using Artech.GXplorer.Common.XPZBuilder;
using Artech.GXplorer.Common;
using System.Reflection.Emit;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.BL.Framework.Transactions;
using Artech.Packages.Patterns.Objects.InstanceBase;
using Artech.Common.CommonResources;


namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // When the instance folder lies under a Templates folder, the base path is cut to end
            // just after that word; for example "C:\kb\Templates\Sub" gives index 6 and
            // Substring(0, 15) = "C:\kb\Templates". A match at index 0 leaves the path unchanged.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            {
                int i = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
                if (i > 0)
                    instanceBasePath = instanceBasePath.Substring(0, i + 9);
            }

            XmlDocument document = GetOldInstance(oldInstanceFile);

            CreateLog();

            Log($"Converting instance: { oldInstanceFile.FileName}");

            FindOldSettingsFile();

            // Each transformation pairs an object type with an old and a new name, and this list
            // is reused below for the KB renames, the action references and PostConversionMain.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance, oldInstanceFile);

            #region update existing objects

            // Renames are saved to the model before actions are processed, so the later KB lookups
            // in ObjectInActionUpdate already find objects under their new names.
            foreach (ObjectTransformation t in objectTransformationList)
            {
                KBObject objectToRename = KBObject.Get(currentModel, t.Type, new QualifiedName(t.OldName));
                // Renaming is skipped when the old object is missing or the new name is already
                // taken, so running the conversion again neither fails nor creates a duplicate
                // name.
                if (objectToRename == null)
                    continue;

                if (KBObject.Get(currentModel, t.Type, new QualifiedName(t.NewName)) != null)
                    continue;

                objectToRename.Name = t.NewName;

                if (t.Type == Jalnora.Genexus.Common.ObjClass.SDT)
                {
                    // An SDT's collection item name follows its new name, e.g. "Customers" gives
                    // "CustomersItem".
                    string itemCollectionName = t.NewName + "Item";
                    (objectToRename as SDT).SDTStructure.Root.CollectionItemName = itemCollectionName;
                }

                Log($@"Renaming object { t.OldName } to { t.NewName}");
                objectToRename.Save();
            }

            #endregion

            // The dummy web panel is looked up by name and only created when absent, so repeated
            // conversions reuse a single object.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = @"Dummy Object using in 9.0 instance convertion process";
                _dummyWebPanelObject.Rules.Source = String.Empty;
                _dummyWebPanelObject.Events.Source = String.Empty;
                _dummyWebPanelObject.SetPropertyValue("Folder", @"LanviRa");
                _dummyWebPanelObject.SetPropertyValue("WEB_COMP", @"Yes");
                _dummyWebPanelObject.Save();
            }

            #region instance updates that should run before patter update takes place

            // Pre-validation runs on the raw document before any action or global rewriting takes
            // place.
            GlobalPreInstanceValidation(document);

            #endregion

            #region update objects in actions
            ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);
            #endregion

            #region Global Replacements
            GlobalReplacement(document);
            #endregion

            // The first instance element holds the level nodes and the transaction node; every
            // level is merged into that one transaction node.
            XmlNode levels = document.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)levels.SelectSingleNode("transaction");

            UpdateTransactionNodeProperties(levels, transactionNode);

            //Levels
            foreach (XmlElement oldLevel in levels.SelectNodes("level"))
            {
                // Each level is converted first, then its workWith and entityManager children are
                // moved, since AppendChild on a node of the same document moves it rather than
                // copying it.
                ConvertLevelNode(levels, oldLevel, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWithNode = oldLevel.SelectSingleNode("workWith");
                XmlNode entityManagerNode = oldLevel.SelectSingleNode("entityManager");

                if (workWithNode != null)
                    transactionNode.AppendChild(workWithNode);

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttrNode = oldLevel.SelectSingleNode("descriptionAttribute");

                    // A differing description attribute only produces an instance warning; the
                    // compare is case-sensitive and the conversion continues.
                    if (descriptionAttrNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
                    {
                        if (descriptionAttrNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                        {
                            LogInstanceWarning(transactionNode, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}"
                                , descriptionAttrNode.Attributes["name"].Value,
                                _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                        }
                    }
                }
                else if (mainTransactionName == oldLevel.Attributes["name"].Value)
                {
                    // A level with no entityManager that names the main transaction gets a
                    // generated one, so the main transaction always ends up with an entity manager
                    // node.
                    transactionNode.AppendChild(GenerateSingleEntityManager(oldLevel));
                }

                RemoveNodes(oldLevel, "descriptionAttribute");
                // The processed level is removed so that no level nodes remain in the converted
                // instance.
                levels.RemoveChild(oldLevel);
            }

            PostActionConversionFixReservedWords(levels);

            RemoveNodes(document.DocumentElement, "//view");
            RemoveNodes(document.DocumentElement, "//prompt");
            UpdateNodes(document.DocumentElement, "//*");

            // Post-conversion steps run only after every level has been folded into the
            // transaction node.
            PostConversionMain(document, objectTransformationList);

            // Run before the append block so that the instance serialized there already lacks the
            // elements this call removes.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            #region append existing instance

            if (patternInstanceToAppend != null)
            {
                XmlDocument instanceToAppendDocument = ((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Serialize().OwnerDocument;

                // Imported nodes are inserted before the first converted workWith or
                // entityManager, so appended elements precede converted ones; with no converted
                // node they go to the end.
                XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

                foreach (XmlElement workWith in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                        transactionNode.InsertBefore(document.ImportNode(workWith, true), workWithNode);
                    else
                        transactionNode.AppendChild(document.ImportNode(workWith, true));
                }

                foreach (XmlElement entityManager in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode != null)
                        transactionNode.InsertBefore(document.ImportNode(entityManager, true), entityManagerNode);
                    else
                        transactionNode.AppendChild(document.ImportNode(entityManager, true));
                }

                XmlNode transactionToAppend = instanceToAppendDocument.SelectSingleNode("//transaction");

                // The "Apply ES Style" setting of the appended transaction overrides the converted
                // one; both transaction nodes are expected to carry the updateTransaction
                // attribute.
                if (transactionToAppend != null && transactionToAppend.Attributes["updateTransaction"].Value == "Apply ES Style")
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }

            #endregion

            ReleaseLog();
        }
        #region post-conversion fix

        /// <summary>
        /// Filters the transaction children of the instance to append: the two conversion
        /// diagnostic nodes and elements converted from another instance file stay, while elements
        /// with an empty ConvertedFrom90InstanceName or one matching this file are removed.
        /// Matching ignores case, so "CUSTOMER" matches file "Customer". Removal runs in a second
        /// loop so Children is not changed while being enumerated. A null instance or a missing
        /// transaction element leaves everything as is.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
                return;

            PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.Instance.Get("transaction");

            if (transactionElement == null)
                return;

            BaseCollection<PatternInstanceElement> patternInstanceElements = new BaseCollection<PatternInstanceElement>();

            foreach (PatternInstanceElement element in transactionElement.Children)
            {
                if (element.Name == "GeneXus90ErrorToFixInConversion")
                    continue;

                if (element.Name == "GeneXus90WaringInConversion")
                    continue;

                if (String.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
                {
                    patternInstanceElements.Add(element);
                    continue;
                }

                if (element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
                {
                    patternInstanceElements.Add(element);
                    continue;
                }

            }

            foreach (PatternInstanceElement patternInstanceNode in patternInstanceElements)
            {
                transactionElement.Children.Remove(patternInstanceNode);
            }


        }
        #endregion

        /// <summary>
        /// Actions sit either directly under an actions node or inside a comboAction, so both paths
        /// are visited and each action node is handled once.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlNode node in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(node, objectTransformationList);
            }

            foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(node, objectTransformationList);
            }

        }

        /// <summary>
        /// Rewrites the gxobject attribute only when it names an object that is not found in the
        /// model as a web panel, transaction or procedure. It first looks for a matching old name
        /// in the rename list, compared without case; with several matches the last one wins, and
        /// the new name is not checked for existence. Failing that, it tries "View" replaced by
        /// "EntityManager", e.g. "CustomerView" gives "CustomerEntityManager", then "WW" to "WWT"
        /// and "EntityManager" to "EntityManagerT", e.g. "CustomerEntityManagerT"; the first
        /// candidate found as a web panel is stored. An empty converted name is left alone.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (actionNode.Attributes["gxobject"] != null
                && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null
                )
            {
                string gxobjectValue = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                if (gxobjectValue != String.Empty &&
                    Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(gxobjectValue)) == null
                    && Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(gxobjectValue)) == null
                    && Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(gxobjectValue)) == null
                    && Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(gxobjectValue)) == null
                    )
                {
                    //attemps to convert the object of the action

                    bool found = false;

                    foreach (ObjectTransformation transformation in objectTransformationList)
                    {
                        if (transformation.OldName.ToLower() == gxobjectValue.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = transformation.NewName;
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        gxobjectValue = gxobjectValue.Replace("View", "EntityManager");

                        if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(gxobjectValue)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = gxobjectValue;
                            return;
                        }

                        // Replace affects every occurrence, and this step builds on the already
                        // changed name rather than the original value.
                        gxobjectValue = gxobjectValue.Replace("WW", "WWT");
                        gxobjectValue = gxobjectValue.Replace("EntityManager", "EntityManagerT");

                        if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(gxobjectValue)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = gxobjectValue;
                            return;
                        }

                        // The message carries the last candidate name tried, not the original
                        // value, and the error goes to the action's grandparent node: the parent
                        // of actions, or the actions node for an action inside a comboAction.
                        string logMessage = "Object " + gxobjectValue + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(logMessage);
                        XmlNode instanceElement = actionNode.ParentNode.ParentNode;
                        LogInstanceError(instanceElement,  logMessage);
                    }

                }
            }

        }

        /// <summary>
        /// Rewrites the beginCode and endCode attributes of each eventOrSub through UpdateUserCode,
        /// using the rename list and the grandparent node as context; a missing attribute is
        /// skipped.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub"))
            {
                if (node.Attributes["beginCode"] != null)
                    node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
                if (node.Attributes["endCode"] != null)
                    node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
            } 
        }
    }
}
