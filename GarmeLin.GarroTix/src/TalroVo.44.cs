/*
 * Converts an older pattern instance XML document in place into a layout centred on one
 * transaction node, and renames knowledge-base objects to match. ConvertDocument drives the run:
 * it derives the instance base path, renames objects from the transformation list, ensures a dummy
 * web panel exists, runs global validation and replacements, then moves each level's workWith and
 * entityManager nodes under the transaction node and drops the levels. Action gxobject references
 * and event code are rewritten with the same transformation list, which is why renaming comes
 * first. When an existing instance is to be appended, its workWith and entityManager nodes replace
 * or join the converted ones, after stale conversion markers for this file are removed from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils.PatternAppend;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Artech.Packages.Patterns.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using System.IO;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.Constants;
using Artech.Common.Helpers;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Logging, settings lookup, validation, replacement and the shared fields used here
    /// (currentModel, mainTransactionName, patternInstanceToAppend and others) come from the
    /// PatternImportHelper base class.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        //Document Processing
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The base path starts as the instance file's folder and is cut right after a
            // "Templates" segment, 9 being that word's length, e.g. C:\kb\Templates\Sub becomes
            // C:\kb\Templates; a match at index 0 leaves the path unchanged.
            instanceBasePath = oldInstanceFile.File.DirectoryName;
            int endIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (endIndex > 0)
            {
                // include the "Templates"
                instanceBasePath = instanceBasePath.Substring(0, endIndex + 9);
            }

            XmlDocument newDocument = oldInstanceFile.Document;
            // The log opened here is used by every step below and closed by ReleaseLog at the end
            // of the method.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.File);
            // The settings lookup runs before the transformation list is built, because that call
            // reads oldSettingsFile.
            FindOldSettingsFile();
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation transformation in objectTransformationList)
            {
                // An object is renamed only when it exists under its old name and no object of the
                // same type already has the new name, so a second run skips objects already
                // renamed.
                KBObject oldObject = KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.OldName));
                if (oldObject != null && KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.NewName)) == null)
                {
                    oldObject.Name = transformation.NewName;
                    // An SDT's collection item name follows the new name, e.g. renaming to
                    // CustomerList gives CustomerListItem.
                    if (transformation.Type == ObjClass.SDT)
                    {
                        (oldObject as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
                    }
                    Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
                    oldObject.Save();
                }
            }

            // The dummy web panel is looked up by name and created only when missing, so repeated
            // runs reuse one object; a new one gets empty rules and events and is marked as a web
            // component.
            _dummyWebPanelObject = Jalnora.Genexus.Common.Objects.WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new Jalnora.Genexus.Common.Objects.WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((Jalnora.Genexus.Common.Objects.WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((Jalnora.Genexus.Common.Objects.WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((Jalnora.Genexus.Common.Objects.WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((Jalnora.Genexus.Common.Objects.WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // pre validation on global objects
            GlobalPreInstanceValidation(newDocument);

            // Action references are rewritten after the renames above, because
            // ObjectInActionUpdate checks the model for each referenced name and falls back to the
            // transformation list when it is gone.
            ObjectsInActionsUpdate(newDocument.DocumentElement, objectTransformationList);

            // make again the native replacements
            GlobalReplacement(newDocument);

            // Precondition: the document holds an instance element with a transaction child,
            // otherwise the calls below throw.
            XmlNode instanceNode = newDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNodeNew = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionNodeNew);

            // AppendChild on a node already in the document moves it, so each level's workWith and
            // entityManager end up under the transaction before the level itself is removed.
            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelNode, oldInstanceFile.File.Name);

                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");
                if (workWithNode != null)
                {
                    transactionNodeNew.AppendChild(workWithNode);
                }
                if (entityManagerNode != null)
                {
                    transactionNodeNew.AppendChild(entityManagerNode);
                    // A differing description attribute only produces a warning on the transaction
                    // node; the level's value is discarded with the level, and the node must carry
                    // a name attribute.
                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNodeNew, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    // A level without an entityManager gets a generated one only when its name
                    // equals the main transaction's name.
                    transactionNodeNew.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RemoveNodes(levelNode, "descriptionAttribute");
                instanceNode.RemoveChild(levelNode);
            }

            PostActionConversionFixReservedWords(instanceNode);

            // View and prompt elements are dropped anywhere in the document before CleanUpNodes
            // runs over every element.
            RemoveNodes(newDocument.DocumentElement, "//view");
            RemoveNodes(newDocument.DocumentElement, "//prompt");
            CleanUpNodes(newDocument.DocumentElement, "//*");

            // Update User specific code
            PostConversionMain(newDocument, objectTransformationList);

            // Stale error and warning markers for this file are stripped from the instance to
            // append before its nodes are copied; a null instance is handled inside.
            FixPatternInstanceToAppend(patternInstanceToAppend, oldInstanceFile.File.Name);

            if (patternInstanceToAppend != null)
            {
                // Nodes come from a separate XmlDocument, so each one is imported into newDocument
                // before it is inserted.
                XmlDocument appendDocument = patternInstanceToAppend.Document.DocumentElement.Node.OwnerDocument;

                XmlNode currentWorkWith = transactionNodeNew.SelectSingleNode("workWith");
                XmlNode currentEntityManager = transactionNodeNew.SelectSingleNode("entityManager");

                // The first appended workWith replaces the converted one, then currentWorkWith
                // becomes null so any further ones are appended; e.g. one converted and two
                // appended gives two, both from the append document.
                foreach (XmlElement workWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (currentWorkWith != null)
                    {
                        transactionNodeNew.ReplaceChild(newDocument.ImportNode(workWith, true), currentWorkWith);
                        currentWorkWith = null;
                    }
                    else
                    {
                        transactionNodeNew.AppendChild(newDocument.ImportNode(workWith, true));
                    }
                }

                // Entity managers follow the same rule: the first replaces the converted node and
                // the rest are appended.
                foreach (XmlElement entityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (currentEntityManager != null)
                    {
                        transactionNodeNew.ReplaceChild(newDocument.ImportNode(entityManager, true), currentEntityManager);
                        currentEntityManager = null;
                    }
                    else
                    {
                        transactionNodeNew.AppendChild(newDocument.ImportNode(entityManager, true));
                    }
                }

                XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
                // Only the "Apply ES Style" value is carried over; both transaction nodes must
                // then have an updateTransaction attribute.
                if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNodeNew.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }
            else
            {
                Log("Old instance will be overwritten");
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // Removes marker children whose ConvertedFrom90InstanceName matches this file or is
            // blank, keeping markers recorded for other files.
            if (patternInstanceToAppend == null)
            {
                return;
            }
            PatternInstanceElement documentToAppend = patternInstanceToAppend.Document.DocumentElement["transaction"];
            if (documentToAppend == null)
            {
                return;
            }
            // Matches are gathered first and removed in a second loop, since removing inside the
            // foreach over ChildNodes would change the collection being enumerated.
            BaseCollection<PatternInstanceElement> nodesToRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement element in documentToAppend.ChildNodes)
            {
                if (element.Name == "GeneXus90ErrorToFixInConversion" || element.Name == "GeneXus90WaringInConversion")
                {
                    // Both sides go through RTrim and lower-casing before comparing, so the match
                    // ignores case, e.g. Orders.xml matches orders.xml.
                    if (element.Attributes["ConvertedFrom90InstanceName"].ToString().RTrim().ToLowerInvariant() == instanceFileName.RTrim().ToLowerInvariant())
                    {
                        nodesToRemove.Add(element);
                    }
                    else
                    {
                        if (element.Attributes["ConvertedFrom90InstanceName"].ToString().IsBlankString())
                        {
                            nodesToRemove.Add(element);
                        }
                    }
                }
            }
            foreach (PatternInstanceElement element in nodesToRemove)
            {
                documentToAppend.ChildNodes.Remove(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Plain actions and actions nested in a comboAction both go through
            // ObjectInActionUpdate.
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
            {
                this.ObjectInActionUpdate(actionNode, objectTransformationList);
            }
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                this.ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // A null or empty converted reference leaves the gxobject attribute untouched.
            if (actionNode.Attributes["gxobject"] != null && this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string actionObject = this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (actionObject != string.Empty)
                {
                    // Remapping is tried only when the name matches no web panel, transaction or
                    // procedure in the model.
                    if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObject)) == null
                       && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(actionObject)) == null
                       && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(actionObject)) == null
                       && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(actionObject)) == null)
                    {
                        bool foundObject = false;
                        // The name match ignores case, and every matching entry writes the
                        // attribute, so the last match in list order wins.
                        foreach (ObjectTransformation objectTransformation in objectTransformationList)
                        {
                            if (objectTransformation.OldName.ToLower() == actionObject.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                                foundObject = true;
                            }
                        }
                        if (!foundObject)
                        {
                            // Fallback renames by pattern: View becomes EntityManager, e.g.
                            // CustomerView gives CustomerEntityManager; Replace changes every
                            // occurrence of the text in the name.
                            actionObject = actionObject.Replace("View", "EntityManager");
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObject)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = actionObject;
                            }
                            else
                            {
                                // Second fallback adds a T: WWCustomer gives WWTCustomer and
                                // CustomerEntityManager gives CustomerEntityManagerT, accepted
                                // only if such a web panel exists.
                                actionObject = actionObject.Replace("WW", "WWT");
                                actionObject = actionObject.Replace("EntityManager", "EntityManagerT");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(actionObject)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = actionObject;
                                }
                                else
                                {
                                    // The message carries the name after both fallback rewrites,
                                    // not the value read from the attribute.
                                    string warningMessage =
                                        string.Format(
                                            "Object {0}referenced in property GXObject does not exists. Action {1}.",
                                            actionObject, actionNode.Attributes["name"].Value);
                                    this.LogWarning(warningMessage);
                                    // The error goes on the action's grandparent: the element
                                    // holding actions for a plain action, or the actions element
                                    // for one inside a comboAction.
                                    this.LogInstanceError(actionNode.ParentNode.ParentNode, warningMessage);
                                }
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The eventOrSub's grandparent is passed so UpdateUserCode can tell whether the code
            // sits under a workWith node.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    eventOrSubNode.Attributes["beginCode"].Value = this.UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
                }
                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = this.UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Order matters: RptControlExcel is replaced before RptControl, which would otherwise
            // turn it into ReportExcel; String.Replace is ordinal and case-sensitive and matches
            // anywhere in the code text.
            string code2 = code.Replace("RptControlExcel", "Export");
            code2 = code2.Replace("RptControl", "Report");
            code2 = code2.Replace("K2BRefresh", "Refresh");
            code2 = code2.Replace("NewControl", "Insert");
            code2 = code2.Replace("Grid1", "Grid");
            code2 = code2.Replace("PK2BLoadGridState", "K2BLoadGridState");

            code2 = code2.Replace("K2BTransaccionContext", "K2BTrnContext");

            code2 = code2.Replace("TopCompoment", "WebComponentTop");
            code2 = code2.Replace("BottomCompoment", "WebComponentBottom");

            // K2BPgmDesc is renamed only in code whose grandparent node is workWith.
            if (parentNode.LocalName == "workWith")
            {
                code2 = code2.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // A call on an SDT type converted to a domain loses its type name, e.g. CustomerSdt()
            // becomes ().
            foreach (string sdtType in this.sdtConvertedToDomain)
            {
                code2 = code2.Replace(string.Format("{0}()", sdtType), "()");
            }

            // Transformations apply in list order, each replacing every occurrence of OldName, so
            // an earlier NewName can be matched by a later OldName.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                code2 = code2.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }
            // After the text replacements, the code goes through ToEvo3OrderConverter with the
            // object-source parser, and that result is returned.
            code2 = ToEvo3OrderConverter.ConvertCardalSourceToTilo(code2, ParserType.ObjectSource);
            return code2;
        }
    }
}
