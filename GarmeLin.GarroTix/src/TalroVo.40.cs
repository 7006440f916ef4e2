/*
 * Builds a list of old-to-new object name mappings (ObjectTransformation entries) from an old
 * pattern instance XML, its old config document and the new pattern settings, covering work-with
 * panels, view panels, tab components and the export, report and SDT objects hanging off grids.
 * GetObjectsTransformationFromOldInstance walks each level of the instance and delegates per-grid
 * extras to AddGridObjectTransformation. GetParentObject reads the instance's main transaction and
 * stores it, with the model, in fields; it then calls GetPatternInstanceToAppend, which depends on
 * _mainTransactionObject already being set. FindOldSettingsFile loads oldSettingsFile, which
 * GetBaseImagePath reads afterwards. The remaining helpers write to the GarroTixLog log or append
 * messages to child elements of instance XML nodes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        public override Version InstanceVersion
        {
            get
            {
                // Fixed instance version reported for every instance this helper handles.
                return new Version(10, 80);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            // Entries are appended in document order: for each level, its selection entries first,
            // then its view and tab entries.
            BaseCollection<ObjectTransformation> baseCollection = new BaseCollection<ObjectTransformation>();
            // The cast and the GetAttribute call below assume the instance has a root transaction
            // element; a missing element makes xmlElement null and the next line throws, whereas
            // GetParentObject returns null in that case.
            XmlElement xmlElement = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            string nm = xmlElement.GetAttribute("name");
            // This local shadows the mainTransactionName field that GetParentObject sets; the
            // method works from its own lookup.
            string mainTransactionName = this.ConvertReferenceToName(nm);
            Transaction transactionObject = base.GetTransactionObject(mainTransactionName);
            // "//level" matches level elements at any depth, so nested levels are processed one by
            // one, each with its own name attribute.
            foreach (XmlElement xmlNode in oldInstanceFile.Document.SelectNodes("//level"))
            {

                string attribute = xmlNode.GetAttribute("name");
                foreach (XmlNode xmlNode2 in xmlNode.SelectNodes("selection"))
                {
                    string selectionNameFromNewSettings;
                    // Only the main transaction's level takes its new name from the new settings;
                    // any other level maps "H" plus its old config name to itself. For example, a
                    // non-main level whose config selection name is "WWLines" yields "HWWLines" on
                    // both sides.
                    if (mainTransactionName == attribute)
                    {
                        selectionNameFromNewSettings = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, transactionObject.Name);
                    }
                    else
                    {
                        selectionNameFromNewSettings = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, attribute);
                    }
                    string selectionNameFromConfig = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, attribute);
                    // The old object name is always "H" plus the config name, whichever branch
                    // picked the new name.
                    ObjectTransformation value = new ObjectTransformation("H" + selectionNameFromConfig, ObjClass.WebPanel, selectionNameFromNewSettings, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    baseCollection.Add(value);

                    // Passing true makes AddGridObjectTransformation look up export and report
                    // names by the main transaction name rather than by the grid name.
                    this.AddGridObjectTransformation(baseCollection, oldSettingsFile, newSettingsFile, xmlNode2, selectionNameFromConfig, selectionNameFromNewSettings, mainTransactionName, true);
                }

                XmlElement xmlElement2 = (XmlElement)xmlNode.SelectSingleNode("view");
                // The view element is optional; without it the level adds no entity manager, tab
                // component or tab-grid entries.
                if (xmlElement2 != null)
                {
                    string viewNameFromNewSettings;
                    if (mainTransactionName == attribute)
                    {
                        viewNameFromNewSettings = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, transactionObject.Name);
                    }
                    else
                    {
                        viewNameFromNewSettings = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, attribute);
                    }
                    string viewNameFromConfig = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, attribute);
                    ObjectTransformation value2 = new ObjectTransformation("H" + viewNameFromConfig, ObjClass.WebPanel, viewNameFromNewSettings, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    baseCollection.Add(value2);
                    // Only "Grid", "DefaultGrid" and "Tabular" tabs add entries; tabs of any other
                    // type are skipped.
                    foreach (XmlElement xmlNode3 in xmlElement2.SelectNodes("tabs/tab"))
                    {
                        string attribute3 = xmlNode3.GetAttribute("type");
                        if (attribute3 == "Grid" || attribute3 == "DefaultGrid")
                        {

                            XmlNode gridNode = xmlNode3.SelectSingleNode("transaction");
                            if (attribute3 == "DefaultGrid")
                            {
                                XmlDocument xmlDocument = new XmlDocument();
                                // A "DefaultGrid" tab names another instance file by its
                                // "baseinstance" attribute, resolved against instanceBasePath with
                                // the ".GarroTix" extension appended; the grid's
                                // transaction is then read from that file instead of from the tab
                                // itself.
                                string path = Path.Combine(this.instanceBasePath, xmlNode3.GetAttribute("baseinstance")) + ".GarroTix";
                                if (File.Exists(path))
                                {
                                    xmlDocument.Load(path);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + path + "not found");
                                }
                                // The base instance file is queried from its "Pattern" root, a
                                // different path from the "/instance/transaction" used on the old
                                // instance; if the node is missing, gridNode becomes null and the
                                // grid falls back to the main transaction below.
                                gridNode = xmlDocument.SelectSingleNode("Pattern/instance/transaction");
                            }
                            string nm2 = string.Empty;
                            Transaction transactionObject2 = null;
                            // A grid tab with no transaction node is treated as a grid over the
                            // main transaction itself.
                            if (gridNode != null)
                            {
                                XmlElement xmlElement3 = (XmlElement)gridNode;
                                nm2 = this.ConvertReferenceToName(xmlElement3.GetAttribute("name"));
                                transactionObject2 = base.GetTransactionObject(nm2);
                            }
                            else
                            {
                                nm2 = mainTransactionName;
                                transactionObject2 = transactionObject;
                            }
                            string subWorkWithNameFromNewSettings;
                            // The tab keeps its generated name when its wcname equals the name the
                            // old config derives for this main/grid transaction pair, and then
                            // receives the new settings' default; otherwise the custom wcname is
                            // carried over unchanged with the "H" prefix. For example, wcname
                            // "MyLines" that differs from the config name maps "HMyLines" to
                            // "HMyLines".
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, nm2) == xmlNode3.GetAttribute("wcname"))
                            {
                                subWorkWithNameFromNewSettings = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, transactionObject.Name, transactionObject2.Name);
                            }
                            else
                            {
                                subWorkWithNameFromNewSettings = "H" + xmlNode3.GetAttribute("wcname");
                            }
                            ObjectTransformation value3 = new ObjectTransformation("H" + xmlNode3.GetAttribute("wcname"), ObjClass.WebPanel, subWorkWithNameFromNewSettings, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            baseCollection.Add(value3);

                            // Passing false makes export and report lookups use the tab's wcname,
                            // and the SDT entry is built from that same wcname.
                            this.AddGridObjectTransformation(baseCollection, oldSettingsFile, newSettingsFile, (XmlElement)xmlNode3, xmlNode3.GetAttribute("wcname"), subWorkWithNameFromNewSettings, mainTransactionName, false);
                        }
                        else if (attribute3 == "Tabular")
                        {
                            XmlNode xmlNode4 = xmlNode3.SelectSingleNode("transaction");
                            if (xmlNode4 != null)
                            {
                                XmlElement xmlElement4 = (XmlElement)xmlNode4;
                                string nm3 = this.ConvertReferenceToName(xmlElement4.GetAttribute("name"));
                                Transaction transactionObject3 = base.GetTransactionObject(nm3);
                                // A tabular tab over a transaction other than the main one becomes
                                // a ParalelComponent mapping; one over the main transaction
                                // becomes a GeneralComponent mapping.
                                if (nm3 != mainTransactionName)
                                {
                                    string paralelNameFromNewSettings = string.Empty;
                                    string paralelNameFromConfig = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, nm3);
                                    // As with grid tabs, only a wcname matching the config-derived
                                    // default is renamed to the new settings' name; any other
                                    // wcname maps to itself with the "H" prefix.
                                    if (xmlNode3.GetAttribute("wcname") == paralelNameFromConfig)
                                    {
                                        paralelNameFromNewSettings = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, transactionObject.Name, transactionObject3.Name);
                                    }
                                    else
                                    {
                                        paralelNameFromNewSettings = "H" + xmlNode3.GetAttribute("wcname");
                                    }
                                    baseCollection.Add(new ObjectTransformation("H" + xmlNode3.GetAttribute("wcname"), ObjClass.WebPanel, paralelNameFromNewSettings, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string generalNameFromNewSettings = string.Empty;
                                    // In this branch the general component's default name is
                                    // looked up by the level's name attribute.
                                    string generalNameFromConfig = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, attribute);
                                    if (xmlNode3.GetAttribute("wcname") == generalNameFromConfig)
                                    {
                                        generalNameFromNewSettings = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transactionObject.Name);
                                    }
                                    else
                                    {
                                        generalNameFromNewSettings = "H" + xmlNode3.GetAttribute("wcname");
                                    }
                                    baseCollection.Add(new ObjectTransformation("H" + xmlNode3.GetAttribute("wcname"), ObjClass.WebPanel, generalNameFromNewSettings, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                // A tabular tab with no transaction node is handled as the main
                                // transaction's general component, with its default name looked up
                                // by the main transaction name.
                                string generalNameFromNewSettings2 = string.Empty;
                                string generalNameFromConfig2 = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName);
                                if (xmlNode3.GetAttribute("wcname") == generalNameFromConfig2)
                                {
                                    generalNameFromNewSettings2 = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transactionObject.Name);
                                }
                                else
                                {
                                    generalNameFromNewSettings2 = "H" + xmlNode3.GetAttribute("wcname");
                                }
                                baseCollection.Add(new ObjectTransformation("H" + xmlNode3.GetAttribute("wcname"), ObjClass.WebPanel, generalNameFromNewSettings2, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }
            return baseCollection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            // The Excel, Print and multirow-SDT checks are independent, so one grid adds between
            // zero and three entries to transformationList.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                {
                    // Export procedures map "P" plus the old config's Excel report name to the
                    // export name the new settings derive from newGridName.
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    // Report procedures follow the export scheme with an "R" prefix and the report
                    // name lookups, keyed the same way by isWorkWith.
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // The new SDT name strips the web panel prefix from newGridName before appending
                // "SDT"; oldGridName is passed without the "H" prefix, so it is used as given. For
                // example, oldGridName "WCLines" gives the old SDT "WCLinesSDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // The auto-link collection is reset and currentModel is set before any early return,
            // so both are updated even when no parent object is found.
            XmlElement element = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");

            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();

            currentModel = model;

            if (element == null)
            {
                return null;
            }

            string trnName = element.GetAttribute("name");
            // GetAttribute returns an empty string for a missing attribute, so a transaction
            // element without a name also yields null.
            if (string.IsNullOrEmpty(trnName))
            {
                return null;
            }

            trnName = this.ConvertReferenceToName(trnName);
            // Both fields must be set before GetPatternInstanceToAppend runs, because it reads
            // _mainTransactionObject rather than loading anything by name.
            mainTransactionName = trnName;
            _mainTransactionObject = base.GetTransactionObject(mainTransactionName);

            patternInstanceToAppend = this.GetPatternInstanceToAppend(trnName);

            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction mainTransaction = (Transaction)_mainTransactionObject;

            // The result is the parent instance that the entity services report for the main
            // transaction, cast to PatternInstance.
            return (PatternInstance)K2BPattern.EntityServices.Instance.GetParentInstance(mainTransaction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // The config is looked up under a fixed file name in instanceBasePath; when it is
            // absent, an exception is thrown and oldSettingsFile is left as it was.
            string path = Path.Combine(this.instanceBasePath, "garrotix.config");
            if (File.Exists(path))
            {
                this.oldSettingsFile = new XmlDocument();
                this.oldSettingsFile.Load(path);
            }
            else
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + this.instanceBasePath);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // Reads the "value" attribute of Config/ImagePath; oldSettingsFile must already be
            // loaded, and a missing node or attribute ends in a NullReferenceException.
            return this.oldSettingsFile.SelectSingleNode("Config/ImagePath").Attributes["value"].Value;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            // CreateLog and ReleaseLog bracket the use of the GarroTixLog log that Log and
            // LogWarning write to.
            KBLog.CreateLog(GarroTixLog, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            KBLog.ReleaseLog(GarroTixLog, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            KBLog.LogInformation(GarroTixLog, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            KBLog.LogWarning(GarroTixLog, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings use different child element names, so each kind accumulates its
            // messages in a separate element.
            this.LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            this.LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            // The relative XPath matches only a direct child of node, so each node gets at most
            // one such element, which is reused on later calls.
            XmlNode xmlNode = node.SelectSingleNode(nodeName);
            if (xmlNode == null)
            {
                xmlNode = node.OwnerDocument.CreateElement(nodeName);
                // The attribute is created empty so the read below always finds it on a freshly
                // created element.
                xmlNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(xmlNode);
            }
            string currentMessage = xmlNode.Attributes["errorMessage"].Value;
            // Messages accumulate one per line: logging "A" and then "B" on the same node leaves
            // "A", a newline and "B" in the attribute.
            if (currentMessage == null || currentMessage == string.Empty)
            {
                xmlNode.Attributes["errorMessage"].Value = message;
            }
            else
            {
                xmlNode.Attributes["errorMessage"].Value = currentMessage + Environment.NewLine + message;
            }
        }
    }
}
