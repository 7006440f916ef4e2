/*
 * Converts an older pattern instance XML document into the current layout and applies matching
 * renames to objects in the current model. ConvertDocument drives the run: it opens a log, renames
 * model objects from a transformation list, and ensures a placeholder web panel exists. It then
 * rewrites action object references and moves each level's workWith and entityManager nodes under
 * the transaction element. Finally it merges workWith and entityManager elements from an existing
 * instance held in patternInstanceToAppend, after pruning that instance. ObjectsInActionsUpdate,
 * PostConversionGlobalUserCodeUpdate and UpdateUserCode apply the same transformation list to
 * action attributes and event code text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Source;
using Artech.Architecture.Language.Services.LanguageGrammarDefinition;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Scope;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Wizards;
using Artech.Packages.Patterns.AutoPopulate;
using Artech.Packages.Patterns.Custom;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.SettingsUsage;
using GarmeLin.K2B.Common;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Overrides;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework.Resources;
using Artech.Common.Resources;
using Artech.Genexus.Common.PropertiesValueProviders;
using Artech.Common.Helpers.Reflection;
using Artech.Udm.Framework.References;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The base path is cut so it ends with the "Templates" folder: for
            // "root\Templates\Sub", IndexOf finds "Templates" and index + 9 keeps exactly its nine
            // characters, giving "root\Templates".
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
            int index = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            // The test is index > 0, so a path that begins with "Templates", or one that does not
            // contain it, is left untouched.
            if (index > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, index + 9);
            }

            XmlDocument oldInstanceDoc = oldInstanceFile.Document;
            // The log is opened before the first Log call and released only at the end of this
            // method.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);
            FindOldSettingsFile();

            // Built after FindOldSettingsFile, since the call reads oldSettingsFile; the same list
            // later drives action, user code and post-conversion updates.
            BaseCollection<ObjectTransformation> objectTransformations = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation objectTrans in objectTransformations)
            {
                // Each rename is a lookup by old name, so a transformation whose old object is
                // missing, or whose new name is already used by an object of that type, changes
                // nothing.
                KBObject renamedObject = KBObject.Get(currentModel, objectTrans.ObjectType, new QualifiedName(objectTrans.OldName));

                // Skip objects that do not exist in the model
                if (renamedObject == null) { continue; }

                // Skip objects whose new name is already taken
                if (KBObject.Get(currentModel, objectTrans.ObjectType, new QualifiedName(objectTrans.NewName)) != null) { continue; }

                renamedObject.Name = objectTrans.NewName;

                // For an SDT the root collection item name follows the new name, so "Orders" gives
                // "OrdersItem".
                if (objectTrans.ObjectType == ObjClass.SDT)
                {
                    (renamedObject as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.CollectionItemName = objectTrans.NewName + "Item";
                }

                Log("Renaming object " + objectTrans.OldName + " to " + objectTrans.NewName);
                // Each renamed object is saved on its own inside the loop.
                renamedObject.Save();
            }

            // The placeholder web panel is reused when it already exists, so it is created and
            // saved at most once per model.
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

            // Action references are rewritten after the renames above, so the existence checks in
            // ObjectInActionUpdate already see the new object names.
            GlobalPreInstanceValidation(oldInstanceDoc);
            ObjectsInActionsUpdate(oldInstanceDoc.DocumentElement, objectTransformations);
            GlobalReplacement(oldInstanceDoc);

            // The instance node is searched anywhere in the document, and its transaction child
            // receives the nodes moved from every level.
            XmlNode instanceNode = oldInstanceDoc.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionElement);

            // Move workWith and entityManager nodes of each level to the transaction node
            foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
            {
                // ConvertLevelNode runs before the workWith and entityManager children are read,
                // so the transaction receives the converted versions.
                ConvertLevelNode(instanceNode, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

                XmlNode workWith = levelElement.SelectSingleNode("workWith");
                XmlNode entityManager = levelElement.SelectSingleNode("entityManager");

                if (workWith != null)
                {
                    // AppendChild with a node from the same document moves it, taking it out of
                    // the level before the level is removed.
                    transactionElement.AppendChild(workWith);
                }
                if (entityManager != null)
                {
                    transactionElement.AppendChild(entityManager);

                    XmlNode descrAttr = levelElement.SelectSingleNode("descriptionAttribute");
                    // A mismatch in the description attribute only adds a warning to the instance;
                    // both values stay as they are.
                    if (descrAttr != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
                    {
                        string transactionDescription = _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name;
                        if (descrAttr.Attributes["name"].Value != transactionDescription)
                        {
                            LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descrAttr.Attributes["name"].Value, transactionDescription));
                        }
                    }
                }
                else if (mainTransactionName == levelElement.Attributes["name"].Value)
                {
                    // A level without an entityManager gets a generated one, but only when it is
                    // the level named after the main transaction.
                    transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
                }

                RemoveNodes(levelElement, "descriptionAttribute");
                // The level itself is dropped once its useful children have moved to the
                // transaction.
                instanceNode.RemoveChild(levelElement);
            }

            PostActionConversionFixReservedWords(instanceNode);
            // Every view and prompt element anywhere in the document is deleted, not only those
            // under the instance node.
            RemoveNodes(oldInstanceDoc.DocumentElement, "//view");
            RemoveNodes(oldInstanceDoc.DocumentElement, "//prompt");
            RemoveObsoleteAttributes(oldInstanceDoc.DocumentElement, "//*");
            PostConversionMain(oldInstanceDoc, objectTransformations);

            // Pruning runs before the existing instance is turned into XML below, so the removed
            // children are not imported.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            if (patternInstanceToAppend != null)
            {
                // The existing instance lives in another XmlDocument, so each node is copied with
                // ImportNode before insertion.
                XmlDocument appendDocument = patternInstanceToAppend.PatternPart.Instance.ToXml().OwnerDocument;
                XmlNode workWithNode = transactionElement.SelectSingleNode("workWith");
                XmlNode entityManagerNode = transactionElement.SelectSingleNode("entityManager");

                // Append workwith and entity manager info of the existing instance
                foreach (XmlElement appendWorkWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode != null)
                    {
                        // Existing workWith elements go before the converted one, so they come
                        // first; without a converted one they are appended.
                        transactionElement.InsertBefore(oldInstanceDoc.ImportNode(appendWorkWith, true), workWithNode);
                    }
                    else
                    {
                        transactionElement.AppendChild(oldInstanceDoc.ImportNode(appendWorkWith, true));
                    }
                }

                foreach (XmlElement appendEntityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode != null)
                    {
                        transactionElement.InsertBefore(oldInstanceDoc.ImportNode(appendEntityManager, true), entityManagerNode);
                    }
                    else
                    {
                        transactionElement.AppendChild(oldInstanceDoc.ImportNode(appendEntityManager, true));
                    }
                }

                XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
                // The "Apply ES Style" value of the existing instance overrides the converted one;
                // any other value leaves the converted attribute as it is.
                if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // Removes from the existing instance's transaction every child that would clash with
            // this conversion, leaving conversion error and warning children in place. A child is
            // removed when its ConvertedFrom90InstanceName is empty, or when it equals the
            // instance file name ignoring case. Children are gathered first and removed
            // afterwards, so the Children collection is not changed while it is enumerated.
            if (patternInstanceToAppend == null) { return; }

            PatternInstanceElement transactionNode = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");

            if (transactionNode == null) { return; }

            BaseCollection<PatternInstanceElement> errorsInPattern = new BaseCollection<PatternInstanceElement>();

            foreach (PatternInstanceElement child in transactionNode.Children)
            {
                if (child.Type == "GeneXus90ErrorToFixInConversion") { continue; }
                if (child.Type == "GeneXus90WaringInConversion") { continue; }

                string convertedFrom = child.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                if (string.IsNullOrEmpty(convertedFrom))
                {
                    errorsInPattern.Add(child);
                    continue;
                }
                if (convertedFrom.ToLower() != instanceFileName.ToLower()) { continue; }
                errorsInPattern.Add(child);
            }

            foreach (PatternInstanceElement error in errorsInPattern)
            {
                transactionNode.Children.Remove(error);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Both plain actions and actions nested in a combo action get the same per-action
            // rewrite.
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
            // Rewrites an action's gxobject reference when the named object is not found as a web
            // panel, transaction or procedure. It first tries the transformation list, then
            // derived names; when no candidate exists, it logs a warning and an instance error.
            // Actions without gxobject, or whose reference converts to null or empty, are skipped.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string gxobject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                if (gxobject != String.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) == null && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxobject)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null)
                {
                    bool found = false;
                    // The loop does not stop at the first match, so when several transformations
                    // share an old name, ignoring case, the last one wins.
                    foreach (ObjectTransformation objectTrans in objectTransformationList)
                    {
                        if (objectTrans.OldName.ToLower() == gxobject.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTrans.NewName;
                            found = true;
                        }
                    }

                    //If not found in transformation list
                    if (!found)
                    {
                        // Fallback guess: "CustomerView" becomes "CustomerEntityManager" and is
                        // used if such a web panel exists.
                        gxobject = gxobject.Replace("View", "EntityManager");

                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = gxobject;
                        }
                        else
                        {
                            // Second guess appends T: "CustomerEntityManager" becomes
                            // "CustomerEntityManagerT" and "WWCustomer" becomes "WWTCustomer";
                            // every occurrence of "WW" is replaced.
                            gxobject = gxobject.Replace("WW", "WWT");
                            gxobject = gxobject.Replace("EntityManager", "EntityManagerT");
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = gxobject;
                            }
                            else
                            {
                                // The message names the last candidate tried, not the original
                                // reference.
                                string message = "Object " + gxobject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                                LogWarning(message);
                                // The error is attached to the action's grandparent: for a plain
                                // action, the element holding the actions list; for a combo
                                // action, the actions element itself.
                                LogInstanceError(actionNode.ParentNode.ParentNode, message);
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The eventOrSub's grandparent is passed so UpdateUserCode can apply workWith-only
            // replacements.
            foreach (XmlElement userCodeEvent in documentElement.SelectNodes("//eventOrSub"))
            {
                if (userCodeEvent.Attributes["beginCode"] != null)
                {
                    userCodeEvent.Attributes["beginCode"].Value = UpdateUserCode(userCodeEvent.Attributes["beginCode"].Value, objectTransformationList, userCodeEvent.ParentNode.ParentNode);
                }
                if (userCodeEvent.Attributes["endCode"] != null)
                {
                    userCodeEvent.Attributes["endCode"].Value = UpdateUserCode(userCodeEvent.Attributes["endCode"].Value, objectTransformationList, userCodeEvent.ParentNode.ParentNode);
                }
            }
        }

        /// <summary>
        /// Applies plain substring replacements to user event code in a fixed order, then runs the
        /// result through the event-source converter. Order matters: "RptControlExcel" is handled
        /// before "RptControl", so it becomes "Export" and not "ReportExcel". Replacements match
        /// anywhere in the text, including inside longer identifiers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // First Replaces for the old objects RptControl and RptControlExcel control select
            string newCode = code.Replace("RptControlExcel", "Export");
            newCode = newCode.Replace("RptControl", "Report");

            newCode = newCode.Replace("K2BRefresh", "Refresh");

            //Custom Name Replaces in UCs
            newCode = newCode.Replace("NewControl", "Insert");
            newCode = newCode.Replace("Grid1", "Grid");
            // A "PK2BLoadGridState" call loses its leading P, so it matches the "K2BLoadGridState"
            // name.
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

            if (parentNode.LocalName == "workWith")
            {
                // Applied only when the code belongs to a workWith node.
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }
            foreach (string sddtConvertedToDomainName in sdtConvertedToDomain)
            {
                // A call such as "Name()" for an SDT converted to a domain is reduced to "()".
                newCode = newCode.Replace(string.Format("{0}()", sddtConvertedToDomainName), "()");
            }

            foreach (ObjectTransformation objectTrans in objectTransformationList)
            {
                // Renames are applied in list order as plain text, after the fixed replacements
                // above.
                newCode = newCode.Replace(objectTrans.OldName, objectTrans.NewName);
            }

            // The conversion runs last, on text that already has all renames applied, and is
            // parsed as event source.
            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, Jalnora.Architecture.Language.Parser.ParserType.Events);

            return newCode;
        }
    }
}
