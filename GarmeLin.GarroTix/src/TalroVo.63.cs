/*
 * Maps the objects an older pattern instance generated to the names they take under new pattern
 * settings. The result is a list of ObjectTransformation records, each holding an old name, an
 * object class, a new name and a generated-object type. GetParentObject resolves the main
 * transaction by following its base transactions and stores the model, the name, the transaction
 * object and the pattern instance to append for later calls.
 * GetObjectsTransformationFromOldInstance walks each level's selection and view, and passes each
 * grid to AddGridObjectTransformation for its export, report and SDT objects. The remaining
 * members load the old settings file and send log messages through InstanceLogger, keyed by the
 * stored main transaction name.
 */
using System;
using System.IO;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Fields used here, such as instanceBasePath, oldSettingsFile, mainTransactionName and
    /// _mainTransactionObject, are not declared in this class; it only reads and assigns them.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Old web panel names are always the old configured name with an "H" prefix. Only objects
        /// that still carry a generated default name get a new name from the new settings. Any
        /// other object keeps its "H" name, so for it the old and new names are equal.
        /// </summary>
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> objectTransformationList = new BaseCollection<ObjectTransformation>();

            // SelectSingleNode returns null when the instance has no /instance/transaction
            // element, and the Attributes access then throws, so a main transaction is a
            // precondition.
            string mainTrnName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Jalnora.Genexus.Common.Objects.Transaction mainTrnObj = GetTransactionObject(mainTrnName);

            // "//level" matches level elements at any depth, in document order, so nested levels
            // are handled in this same loop.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                String levelName = levelNode.Attributes["name"].Value;

                foreach (XmlNode node in levelNode.SelectNodes("selection"))
                {
                    string newName;
                    // This is an ordinal, case-sensitive match of the raw level name against the
                    // converted main transaction name. Only the main level is renamed through the
                    // new settings.
                    if (mainTrnName == levelName)
                    {
                        newName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTrnObj.Name);
                    }
                    else
                    {
                        // For a non-main level the new name is built from the same lookup as
                        // oldName on the next line. For example, a configured name "WWLine" gives
                        // "HWWLine" on both sides.
                        newName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    }
                    string oldName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    ObjectTransformation objTran = new ObjectTransformation("H" + oldName, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    objectTransformationList.Add(objTran);
                    // Passing true makes report and export names be looked up by the main
                    // transaction name rather than by the grid name.
                    AddGridObjectTransformation(objectTransformationList, oldSettingsFile, newSettingsFile, node, oldName, newName, mainTrnName, true);
                }

                // Only the first view element of a level is read.
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                if (viewNode != null)
                {
                    string newName;
                    if (mainTrnName == levelName)
                    {
                        newName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTrnObj.Name);
                    }
                    else
                    {
                        newName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    }
                    string oldName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    ObjectTransformation objTran = new ObjectTransformation("H" + oldName, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    objectTransformationList.Add(objTran);

                    foreach (XmlNode tab in viewNode.SelectNodes("tabs/tab"))
                    {
                        // Only Grid, DefaultGrid and Tabular tabs produce transformations; tabs of
                        // any other type are skipped.
                        if (tab.Attributes["type"].Value == "Grid" || tab.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode transaction = tab.SelectSingleNode("transaction");
                            // A DefaultGrid tab does not hold its own transaction. It is read from
                            // a separate base instance file, which replaces any transaction node
                            // found in the tab.
                            if (tab.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument baseGridInstance = new XmlDocument();
                                // For example, a baseinstance of "Customer" resolves to
                                // "Customer.GarroTix" under instanceBasePath.
                                String instanceFile = Path.Combine(instanceBasePath, tab.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(instanceFile))
                                {
                                    baseGridInstance.Load(instanceFile);
                                }
                                else
                                {
                                    // The exception stops the whole method, so no partial list is
                                    // returned when one base instance file is absent.
                                    throw new ApplicationException("Default Grid instance " + instanceFile + "not found");
                                }

                                // The base instance file is rooted at "Pattern", unlike the main
                                // instance document, whose path starts at /instance.
                                transaction = baseGridInstance.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string gridTrnName = string.Empty;
                            Jalnora.Genexus.Common.Objects.Transaction gridTrnObj = null;
                            // A grid with no transaction, including a base instance without one,
                            // is treated as a grid over the main transaction.
                            if (transaction != null)
                            {
                                gridTrnName = ConvertReferenceToName(transaction.Attributes["name"].Value);
                                gridTrnObj = GetTransactionObject(gridTrnName);
                            }
                            else
                            {
                                gridTrnName = mainTrnName;
                                gridTrnObj = mainTrnObj;
                            }

                            string newWCName = string.Empty;
                            // When the tab's wcname equals the name the old config would generate
                            // for this main and grid transaction pair, the component still has its
                            // default name and is renamed from the new settings. A hand-chosen
                            // name is kept, prefixed with "H".
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTrnName, gridTrnName) == tab.Attributes["wcname"].Value)
                            {
                                newWCName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTrnObj.Name, gridTrnObj.Name);
                            }
                            else
                            {
                                newWCName = "H" + tab.Attributes["wcname"].Value;
                            }

                            ObjectTransformation wcObjectTransformation = new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, newWCName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            objectTransformationList.Add(wcObjectTransformation);
                            // Passing false makes report and export names be looked up by the
                            // tab's own wcname.
                            AddGridObjectTransformation(objectTransformationList, oldSettingsFile, newSettingsFile, tab, tab.Attributes["wcname"].Value, newWCName, mainTrnName, false);
                        }
                        else if (tab.Attributes["type"].Value == "Tabular")
                        {
                            // A Tabular tab has three outcomes. A transaction other than the main
                            // one gives a parallel component. The main transaction gives a general
                            // component keyed by the level name. No transaction at all gives a
                            // general component keyed by the main transaction name.
                            bool tabularIsGeneral = false;
                            string generalConfigName = levelName;
                            XmlNode transaction = tab.SelectSingleNode("transaction");
                            if (transaction != null)
                            {
                                string gridTrnName = base.ConvertReferenceToName(transaction.Attributes["name"].Value);

                                Jalnora.Genexus.Common.Objects.Transaction gridTrnObj = GetTransactionObject(gridTrnName);
                                if (gridTrnName != mainTrnName)
                                {
                                    string newWCName = string.Empty;
                                    // The generated parallel name is derived from the two
                                    // transaction names alone; the old settings document is not
                                    // passed to this lookup.
                                    string genWCName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTrnName, gridTrnName);
                                    if (tab.Attributes["wcname"].Value == genWCName)
                                    {
                                        newWCName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTrnObj.Name, gridTrnObj.Name);
                                    }
                                    else
                                    {
                                        newWCName = "H" + tab.Attributes["wcname"].Value;
                                    }
                                    ObjectTransformation wcObjectTransformation = new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, newWCName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
                                    objectTransformationList.Add(wcObjectTransformation);
                                }
                                else
                                {
                                    tabularIsGeneral = true;
                                }
                            }
                            else
                            {
                                tabularIsGeneral = true;
                                // With no transaction node the general name is looked up by the
                                // main transaction, not by the current level.
                                generalConfigName = mainTrnName;
                            }

                            if (tabularIsGeneral)
                            {
                                string newWCName = string.Empty;
                                // The same default-versus-custom rule as for grids applies: only a
                                // wcname equal to the configured general name is renamed from the
                                // new settings.
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, generalConfigName) == tab.Attributes["wcname"].Value)
                                {
                                    newWCName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTrnObj.Name);
                                }
                                else
                                {
                                    newWCName = "H" + tab.Attributes["wcname"].Value;
                                }
                                ObjectTransformation wcObjectTransformation = new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, newWCName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                objectTransformationList.Add(wcObjectTransformation);
                           }
                        }
                    }
                }
            }
            return objectTransformationList;
        }

        /// <summary>
        /// Adds up to three entries for one grid: an Excel export procedure with a "P" prefix, a
        /// print report procedure with an "R" prefix, and a multi-row SDT. Each entry appears only
        /// when the grid node has the matching action.
        /// </summary>
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                {
                    // The old export name is keyed by the main transaction for a work-with grid,
                    // while the new name is always keyed by the new grid name.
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
                    // The same split as for Excel applies, but with the "R" prefix and the report
                    // lookups.
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // The SDT names are derived from the grid names. For example, an old grid "WWItem"
                // gives "WWItemSDT", and the new name is the new grid name without its web panel
                // prefix, with "SDT" appended.
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        public override Version InstanceVersion
        {
            get
            {
                return new Version(10, 80);
            }
        }

        /// <summary>
        /// Resets the auto-link collection and stores the model before anything else, so both are
        /// set even when null is returned. Null is returned when the instance has no transaction
        /// element or its name is empty.
        /// </summary>
        public override KBObjectNameKey GetParentObject(Architecture.Common.Objects.KBModel model, Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement elem = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (elem != null)
            {
                string transactionName = elem.GetAttribute("name");
                if (!string.IsNullOrEmpty(transactionName))
                {
                    // Follows the base-transaction chain to its end. For example, if A is based on
                    // B and B is based on C, the parent becomes C.
                    while (this.HasTransactionBaseTransaction(transactionName))
                    {
                        transactionName = this.GetBaseTransactionName(transactionName);
                    }
                    mainTransactionName = transactionName;

                    _mainTransactionObject = GetTransactionObject(mainTransactionName);
                    // Must follow the assignment above, because GetPatternInstanceToAppend reads
                    // _mainTransactionObject rather than its trnName argument.
                    patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

                    return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
                }
            }
            return null;
        }

        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            // The stored object is cast to Transaction and passed to the entity services to find
            // the pattern instance of that entity.
            Jalnora.Genexus.Common.Objects.Transaction relatedTrnObject = (Jalnora.Genexus.Common.Objects.Transaction)_mainTransactionObject;
            return K2BPattern.EntityServices.Instance.GetInstanceOfEntity(relatedTrnObject);
        }

        /// <summary>
        /// Loads "garrotix.config" from instanceBasePath into oldSettingsFile. GetBaseImagePath
        /// relies on this having run first; if the file is absent, an ApplicationException is
        /// thrown instead.
        /// </summary>
        protected void FindOldSettingsFile()
        {
            String settingsFile = Path.Combine(instanceBasePath, "garrotix.config");
            if (File.Exists(settingsFile))
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(settingsFile);
                return;
            }

            throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
        }

        protected string GetBaseImagePath()
        {
            // Throws if the loaded config has no Config/ImagePath element, since SelectSingleNode
            // then returns null.
            return oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
        }

        private void CreateLog()
        {
            // Every logging helper below keys the log by mainTransactionName and the target layer,
            // so these calls belong after GetParentObject has set the name.
            InstanceLogger.CreateLog(mainTransactionName, base.TargetLayerId);
        }

        private void ReleaseLog()
        {
            InstanceLogger.ReleaseLog(mainTransactionName, base.TargetLayerId, true);
        }

        private void Log(string message)
        {
            InstanceLogger.Log(mainTransactionName, base.TargetLayerId, message);
        }

        private void LogWarning(string message)
        {
            InstanceLogger.LogWarning(mainTransactionName, base.TargetLayerId, message);
        }

        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings differ only in the child element name under which the message is
            // stored.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        /// <summary>
        /// Records a message on the instance XML itself. It reuses or creates a child element of
        /// the given name that carries an errorMessage attribute. A new element gets an empty
        /// attribute, so the first message is assigned directly.
        /// </summary>
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode warningNode = node.SelectSingleNode(nodeName);
            if (warningNode == null)
            {
                warningNode = node.OwnerDocument.CreateElement(nodeName);
                warningNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(warningNode);
            }
            if (!string.IsNullOrEmpty(warningNode.Attributes["errorMessage"].Value))
            {
                // Later messages are appended on a new line. For example, logging "A" and then "B"
                // leaves "A", then a newline, then "B".
                warningNode.Attributes["errorMessage"].Value += (Environment.NewLine + message);
            }
            else
            {
                warningNode.Attributes["errorMessage"].Value = message;
            }

        }
    }
}
