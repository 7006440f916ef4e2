/*
 * Converts one old pattern instance XML file into the newer instance layout and merges it with an
 * instance being appended to. ConvertDocument is the driver: it renames knowledge base objects
 * from the settings-derived transformation list, ensures a shared dummy web panel exists, and
 * rewrites action object references. It then moves each level's workWith and entityManager nodes
 * under the transaction node and finally imports nodes kept from the append target.
 * ObjectInActionUpdate and UpdateUserCode both take the same transformation list, so renamed
 * objects are followed consistently in action references and in event code. Logging is opened at
 * the start of ConvertDocument and released at its end, so helper warnings land in one log per
 * instance.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Factories;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Packages.Patterns;
using System.Xml.Linq;
using Jalnora.SELDAZO.Common.WebPanelBuilder;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Entities;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Artech.Common.Helpers.XML;
using GarmeLin.WorkWithDevices.WV1BusinessComponents;

using Artech.Common.Helpers.Structure;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.Patterns;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The base path is the folder of the instance file, trimmed below so that it ends at
            // the Templates folder when one appears in the path.
            this.instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);

            // An index of 0 is not trimmed, because only a match after the first character passes
            // the check.
            int templatesIndex = this.instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                // Adding 9, the length of "Templates", keeps the word itself; for example,
                // "X\Templates\Inst" becomes "X\Templates".
                this.instanceBasePath = this.instanceBasePath.Substring(0, templatesIndex + 9);
            }

            XmlDocument instance = (XmlDocument)oldInstanceFile.Document;

            // The log must exist before the first Log call.
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.FileName);
            FindOldSettingsFile();

            // The transformation list is read from oldSettingsFile, which is why
            // FindOldSettingsFile runs first; the same list is reused later for action references
            // and post conversion.
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, (PatternSettings)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

            foreach (ObjectTransformation transformation in objectTransformationList)
            {
                // Transformations whose old object is not in the model are skipped.
                KBObject oldObject = KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.OldName));
                if (oldObject == null)
                {
                    continue;
                }

                // If an object already carries the new name, the rename is skipped so two objects
                // of one type never share a name.
                if (KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.NewName)) != null)
                {
                    continue;
                }

                oldObject.Name = transformation.NewName;
                // An SDT's collection item name follows the new name; for example, renaming to
                // "Orders" sets the item name to "OrdersItem".
                if (transformation.Type == ObjClass.SDT)
                {
                    (oldObject as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
                }

                Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
                oldObject.Save();
            }

            // The dummy web panel is looked up by name and only created and saved when missing, so
            // repeated conversions reuse one object.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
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

            this.GlobalPreInstanceValidation(instance);
            // Action references are updated against the transformation list before the global
            // replacement pass runs over the document.
            this.ObjectsInActionsUpdate(instance.DocumentElement, objectTransformationList);
            this.GlobalReplacement(instance);

            // The first instance element found anywhere in the document is the parent of the
            // transaction and level nodes.
            XmlNode instanceLevelNodeXmlNode = instance.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceLevelNodeXmlNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceLevelNodeXmlNode, transactionNode);

            foreach (XmlElement levelNode in instanceLevelNodeXmlNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceLevelNodeXmlNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    // AppendChild moves the node out of the level, so it survives when the level
                    // is removed below.
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    // A differing description attribute only produces a warning; the instance
                    // value is not changed.
                    if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
                    {
                        if (descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                        {
                            LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                        }
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                RenameProperty(levelNode, "descriptionAttribute");
                // The level is removed last, after the nodes to keep have been moved under the
                // transaction.
                instanceLevelNodeXmlNode.RemoveChild(levelNode);
            }
            PostActionConversionFixReservedWords(instanceLevelNodeXmlNode);

            RenameProperty(instance.DocumentElement, "//view");
            RenameProperty(instance.DocumentElement, "//prompt");
            RemoveUnusedAttributes(instance.DocumentElement, "//*");

            this.PostConversionMain(instance, objectTransformationList);

            // The null case is handled inside FixPatternInstanceToAppend, so it may be called
            // before the check below.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

            if (patternInstanceToAppend != null)
            {
                // The appended root element is serialized and reloaded into its own document so
                // XPath queries can be used on it.
                PatternInstanceElement rootElementToAppend = ((PatternInstance)patternInstanceToAppend).PatternPart.RootElement;
                XmlDocument documentInstanceToAppend = new XmlDocument();
                documentInstanceToAppend.LoadXml(rootElementToAppend.Serialize());

                // The existing nodes are captured before any import. Imported nodes are then
                // inserted ahead of the first existing workWith or entityManager, or appended when
                // there is none.
                XmlNode existingWorkWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode existingEntityManagerNode = transactionNode.SelectSingleNode("entityManager");

                foreach (XmlElement workWithElement in documentInstanceToAppend.DocumentElement.SelectNodes("//workWith"))
                {
                    // ImportNode is required because the node belongs to a different XmlDocument.
                    if (existingWorkWithNode != null)
                        transactionNode.InsertBefore(instance.ImportNode(workWithElement, true), existingWorkWithNode);
                    else
                        transactionNode.AppendChild(instance.ImportNode(workWithElement, true));
                }

                foreach (XmlElement entityManagerElement in documentInstanceToAppend.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (existingEntityManagerNode != null)
                        transactionNode.InsertBefore(instance.ImportNode(entityManagerElement, true), existingEntityManagerNode);
                    else
                        transactionNode.AppendChild(instance.ImportNode(entityManagerElement, true));
                }

                XmlNode transactionElementDoc = documentInstanceToAppend.SelectSingleNode("//transaction");
                // The transaction setting is only ever raised to "Apply ES Style" from the
                // appended instance, never set back.
                if (transactionElementDoc != null && transactionElementDoc.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            // With nothing to append, there is nothing to clean.
            if (patternInstanceToAppend == null)
            {
                return;
            }

            PatternInstanceElement dataReferences = patternInstanceToAppend.PatternPart.RootElement.Children["transaction"];

            if (dataReferences == null)
            {
                return;
            }

            BaseCollection<PatternInstanceElement> elementsToBeRemoved = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement element in (BaseCollection<PatternInstanceElement>)dataReferences.Children)
            {
                // The two conversion message elements are always kept.
                if (element.Name == "GeneXus90ErrorToFixInConversion" || element.Name == "GeneXus90WaringInConversion")
                {
                    continue;
                }

                // Children with an empty origin name, or one matching this file's name in any
                // letter case, are removed. Only nodes from other instance files remain to be
                // copied in by ConvertDocument.
                if (string.IsNullOrEmpty(element.Attributes["ConvertedFrom90InstanceName"].ToString())
                    || element.Attributes["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
                {
                    elementsToBeRemoved.Add(element);
                }
            }

            // Removal happens in a second loop so the collection is not changed while it is being
            // enumerated.
            foreach (PatternInstanceElement element in elementsToBeRemoved)
            {
                ((BaseCollection<PatternInstanceElement>)dataReferences.Children).Remove(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {

            // Actions are visited both directly under an actions element and inside a comboAction,
            // so both forms get the same reference update.
            foreach (XmlNode action in documentElement.SelectNodes("//actions/action"))
            {
                this.ObjectInActionUpdate(action, objectTransformationList);
            }

            foreach (XmlNode action in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                this.ObjectInActionUpdate(action, objectTransformationList);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // A reference is only reworked when it resolves to a name that matches no existing web
            // panel, transaction or procedure.
            if ((actionNode.Attributes["gxobject"] != null) && (base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
            {
                string objectName = base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (objectName != string.Empty && KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null &&
                    KBObject.Get(this.currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null &&
                    KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null &&
                    KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
                {
                    // Every matching transformation rewrites the attribute without breaking out of
                    // the loop, so when several match, the last one in the list wins.
                    bool objectFound = false;
                    foreach (ObjectTransformation objTransformation in objectTransformationList)
                    {
                        if (objTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objTransformation.NewName;
                            objectFound = true;
                        }
                    }
                    if (!objectFound)
                    {
                        // The fallback tries replacing View with EntityManager as a web panel
                        // name; for example, "CustomerView" becomes "CustomerEntityManager".
                        objectName = objectName.Replace("View", "EntityManager");
                        if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }
                        else
                        {
                            // The second try adds a T to both markers. For example,
                            // "CustomerEntityManager" becomes "CustomerEntityManagerT" and
                            // "WWCustomer" becomes "WWTCustomer"; Replace changes every occurrence
                            // in the name.
                            objectName = objectName.Replace("WW", "WWT");
                            objectName = objectName.Replace("EntityManager", "EntityManagerT");

                            if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = objectName;
                                return;
                            }

                            // When neither try names an existing web panel, the attribute is left
                            // as it was and the error is attached to the action's grandparent
                            // node.
                            string mess = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                            LogWarning(mess);
                            LogInstanceError(actionNode.ParentNode.ParentNode, mess);
                        }
                    }
                }
            }
        }

        // Convert code from v9 to tilo
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Both beginCode and endCode of every eventOrSub are rewritten, and each is passed the
            // grandparent node so workWith specific replacements can apply.
            foreach (XmlElement eventNode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventNode.Attributes["beginCode"] != null)
                {
                    eventNode.Attributes["beginCode"].Value = this.UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
                }
                if (eventNode.Attributes["endCode"] != null)
                {
                    eventNode.Attributes["endCode"].Value = this.UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Order matters because these are plain substring replacements. "RptControlExcel" must
            // go before "RptControl"; otherwise it would turn into "ReportExcel" instead of
            // "Export".
            string ret = code.Replace("RptControlExcel", "Export");
            ret = ret.Replace("RptControl", "Report");
            ret = ret.Replace("K2BRefresh", "Refresh");
            ret = ret.Replace("NewControl", "Insert");
            ret = ret.Replace("Grid1", "Grid");

            ret = ret.Replace("PK2BLoadGridState", "K2BLoadGridState");
            ret = ret.Replace("K2BTransaccionContext", "K2BTrnContext");
            ret = ret.Replace("TopCompoment", "WebComponentTop");
            ret = ret.Replace("BottomCompoment", "WebComponentBottom");
            // The program descriptor rename applies only to code whose grandparent node is a
            // workWith.
            if (parentNode.LocalName == "workWith")
            {
                ret = ret.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }
            foreach (string domain in sdtConvertedToDomain)
            {
                // A call written as the domain name followed by "()" is reduced to "()"; for a
                // domain "Status", "Status()" becomes "()".
                ret = ret.Replace(string.Format("{0}()", domain), "()");
            }
            foreach (ObjectTransformation tranformation in objectTransformationList)
            {
                // Object renames run after the fixed replacements, so names coming out of those
                // steps can also be renamed.
                ret = ret.Replace(tranformation.OldName, tranformation.NewName);
            }
            // The source converter runs last, on code that already carries every renamed name.
            ret = GarmeLin.K2B.Common.ToEvo3OrderConverter.ConvertCardalSourceToTilo(ret, Jalnora.Architecture.Language.Parser.ParserType.Main);
            return ret;
        }
    }
}
