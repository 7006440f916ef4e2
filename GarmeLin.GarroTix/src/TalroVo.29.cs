/*
 * Builds the list of old-to-new object renames needed to import an old pattern instance, and holds
 * the per-import state and logging helpers used along the way.
 * GetObjectsTransformationFromOldInstance walks every level of the old instance XML and turns its
 * selections, its view and the view's tabs into ObjectTransformation entries. Each grid is handed
 * to AddGridObjectTransformation, which adds the export, report and SDT objects that the grid's
 * actions imply. A new name comes from the new settings when the old name equals the one the old
 * config would have produced; otherwise it is the old name with an "H" prefix. GetParentObject
 * fills the main-transaction fields that GetPatternInstanceToAppend reads, and FindOldSettingsFile
 * must load oldSettingsFile before GetBaseImagePath reads it.
 */
namespace GarmeLin.GarroTix
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml;

    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Collections;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Util;
    using Artech.Common.Util.IO;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts.WebForm;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Dependencies;
    using Artech.Packages.Patterns.Objects;
    using Artech.Packages.Patterns.Parameter;
    using Artech.Packages.Patterns.UI.InstanceExplorer;
    using GarmeLin.K2B.Common;
    using Artech.Template.Base;
    using Artech.Packages.Patterns.Rules.Versioning;
    using GarmeLin.K2B.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Common;
    using Artech.Common.Helpers;

    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns one entry per generated web panel (work with, entity manager, subordinated work
        /// with, parallel or general component), plus the procedures and SDTs added for each grid.
        /// Entries are appended in document order, so a level's selections come before its view,
        /// and the view's tabs follow in the order they appear.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> retval = new BaseCollection<ObjectTransformation>();

            // The instance must have /instance/transaction with a name attribute; without it this
            // line throws before anything is collected.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);

            // "//level" matches level elements at any depth, so nested levels are visited as well
            // as top-level ones.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string trnName = levelNode.Attributes["name"].Value;
                
                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string newGridName;
                    // Only the level that matches the main transaction takes its new name from the
                    // new settings; every other level keeps a name built from the old config.
                    if (mainTransactionName == trnName)
                    {
                        newGridName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        // Example: if the old config gives selection name "Orders" for this level,
                        // both the old and the new name become "HOrders", so the object keeps its
                        // name.
                        newGridName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
                    }
                    
                    string selectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);

                    // The old object name is rebuilt as "H" plus the selection name from the old
                    // config, whichever branch chose the new name.
                    ObjectTransformation workWith = new ObjectTransformation("H" + selectionName, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    retval.Add(workWith);

                    // Passing true makes the grid helper look up report names by the main
                    // transaction rather than by this grid's name.
                    AddGridObjectTransformation(retval, oldSettingsFile, newSettingsFile, selectionNode, selectionName, newGridName, mainTransactionName, true);
                }

                XmlNode viewNode = levelNode.SelectSingleNode("view");
                // A level without a view element adds no entity manager and no tab components.
                if (viewNode != null)
                {
                    string newEntityManagerName;
                    if (mainTransactionName == trnName)
                    {
                        newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
                    }
                    
                    string viewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);

                    ObjectTransformation entityManager = new ObjectTransformation("H" + viewName, ObjClass.WebPanel, newEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    retval.Add(entityManager);
                    
                    // Only tabs of type Grid, DefaultGrid or Tabular produce entries; any other
                    // type is skipped.
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode tabTransactionNode = tabNode.SelectSingleNode("transaction");
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                // A DefaultGrid tab takes its transaction from a separate base
                                // instance file rather than from its own transaction child.
                                XmlDocument baseRelatedInstance = new XmlDocument();

                                // The base instance file is looked up next to the old instance
                                // files, named by the tab's baseinstance attribute plus the
                                // ".GarroTix" extension.
                                string instancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";

                                // A missing base instance file stops the whole conversion with an
                                // ApplicationException rather than skipping the tab.
                                if (File.Exists(instancePath))
                                {
                                    baseRelatedInstance.Load(instancePath);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + instancePath + "not found");
                                }

                                // The base instance is read with a Pattern root element, unlike
                                // the old instance, which is queried at /instance.
                                tabTransactionNode = baseRelatedInstance.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string subordinatedTrnName = String.Empty;
                            Transaction subordinatedTrnObject = null;
                            // With no transaction node, the tab is treated as a grid over the main
                            // transaction itself.
                            if (tabTransactionNode != null)
                            {
                                subordinatedTrnName = ConvertReferenceToName(tabTransactionNode.Attributes["name"].Value);
                                subordinatedTrnObject = GetTransactionObject(subordinatedTrnName);
                            }
                            else
                            {
                                subordinatedTrnName = mainTransactionName;
                                subordinatedTrnObject = mainTransactionObject;
                            }

                            string newWorkWithName = String.Empty;
                            // The default new name is used only when wcname equals the sub work
                            // with name the old config derives for this main and subordinated
                            // pair; a renamed component keeps "H" plus its wcname.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subordinatedTrnName) == tabNode.Attributes["wcname"].Value)
                            {
                                newWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, subordinatedTrnObject.Name);
                            }
                            else
                            {
                                newWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation subordinatedWorkWith = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            retval.Add(subordinatedWorkWith);

                            // Passing false makes the grid helper look up report names by this
                            // tab's wcname instead of by the main transaction.
                            AddGridObjectTransformation(retval, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newWorkWithName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            // Tabular tabs become parallel components when they name a transaction
                            // other than the main one, and general components otherwise.
                            XmlNode subordinatedTransactionNode = tabNode.SelectSingleNode("transaction");
                            
                            if (subordinatedTransactionNode != null)
                            {
                                string subordinatedTrnName = ConvertReferenceToName(subordinatedTransactionNode.Attributes["name"].Value);
                                Transaction subordinatedTrnObject = GetTransactionObject(subordinatedTrnName);
                                if (subordinatedTrnName != mainTransactionName)
                                {
                                    //ParallelTransactions
                                    string newParallelName = String.Empty;
                                    // The expected old parallel name is derived from the two
                                    // transaction names alone; the old settings document is not
                                    // consulted.
                                    string oldParallelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, subordinatedTrnName);
                                    // Example: if the derived name is "X" and wcname is "X", the
                                    // new settings supply the name; if wcname is "Y", the new name
                                    // is "HY".
                                    if (tabNode.Attributes["wcname"].Value == oldParallelName)
                                    {
                                        newParallelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, subordinatedTrnObject.Name);
                                    }
                                    else
                                    {
                                        newParallelName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    retval.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParallelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    //GeneralComponents
                                    string newGeneralName = String.Empty;
                                    // This comparison uses the level's name attribute, while the
                                    // branch below for a tab without a transaction uses the main
                                    // transaction name.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, trnName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    retval.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                //GeneralComponents
                                string newGeneralName = String.Empty;
                                // A Tabular tab with no transaction child is always treated as a
                                // general component of the main transaction.
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                retval.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Appends up to three entries for one grid, checking Excel, Print and the multirow SDT
        /// action independently, so a grid with all three actions gets three entries and a grid
        /// with none gets nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            // Excel export procedures carry a "P" prefix on the old name; the new name is derived
            // from the grid's new name through the new settings.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // A work-with grid looks up its old report name by the main transaction; other
                // grids use their own old name.
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }

            // Print reports carry an "R" prefix on the old name and follow the same work-with and
            // other-grid split as the Excel branch.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // Example: old grid "Orders" maps "OrdersSDT" to the new grid name with the prefix
                // removed by Remove90WebPanelPrefix, followed by "SDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Reported to the base import helper as the version of the instances this class converts,
        /// with major 10 and minor 80.
        /// </summary>
        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// Sets the shared import state for one instance, namely the model, the auto-link
        /// collection, the main transaction names and object, and the pattern instance to append,
        /// then returns the key of the main transaction. It returns null when the instance has no
        /// main transaction node or its name attribute is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Jalnora.Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement mainTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            // A fresh collection is created on every call, so auto-link data from a previously
            // imported instance is not carried over.
            this._autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (mainTransactionNode != null)
            {
                string mainTransactionName = (string)mainTransactionNode.GetAttribute("name");
                if (!string.IsNullOrEmpty(mainTransactionName))
                {
                    // The raw reference from the XML is turned into a plain name before the
                    // transaction is looked up.
                    mainTransactionName = this.ConvertReferenceToName(mainTransactionName);
                    this.mainTransactionName = mainTransactionName;

                    this._mainTransactionObject = this.GetTransactionObject(this.mainTransactionName);
                    // The name of the object actually found in the model is kept separately from
                    // the converted reference name.
                    this.mainTransactionInKBName = this._mainTransactionObject.Name;
                    // This must come after _mainTransactionObject is set, because
                    // GetPatternInstanceToAppend reads that field.
                    this.patternInstanceToAppend = this.GetPatternInstanceToAppend(mainTransactionName);

                    return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(mainTransactionName));
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the pattern instance the entity services hold for the main transaction object
        /// that GetParentObject stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Jalnora.Genexus.Common.Objects.Transaction trnObject = (Jalnora.Genexus.Common.Objects.Transaction)this._mainTransactionObject;
            
            return (PatternInstance)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetInstance(trnObject);
        }

        /// <summary>
        /// Loads garrotix.config from instanceBasePath into oldSettingsFile and throws an
        /// ApplicationException naming the folder when the file is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // The old settings are expected as garrotix.config in the same folder as the
            // old instance files.
            string filePath = Path.Combine(this.instanceBasePath, "garrotix.config");

            if (!File.Exists(filePath))
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + this.instanceBasePath);
            }

            this.oldSettingsFile = new XmlDocument();
            this.oldSettingsFile.Load(filePath);
        }

        /// <summary>
        /// Returns the text of Config/ImagePath under the root of the old settings, so
        /// FindOldSettingsFile must have loaded them first; a missing node fails here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            return (string)this.oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        /// <summary>
        /// Opens the plugin's index log; ReleaseLog closes the same log, so the two calls bracket
        /// the logging done in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            AppHelper.CreateIndexLog(pluginName, indexFileName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            AppHelper.ReleaseLog(pluginName, indexFileName, true);
        }

        /// <summary>
        /// Plain messages and warnings go to the plugin's log through AppHelper under pluginName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            AppHelper.LogMessage(pluginName, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            AppHelper.LogWarning(pluginName, message);
        }

        /// <summary>
        /// Errors and warnings are written into the instance XML itself, each kind under its own
        /// child element of the affected node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        /// <summary>
        /// Keeps one log child per node and kind, adding each message to its errorMessage
        /// attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode logNode = node.SelectSingleNode(nodeName);

            // The element is created with an empty errorMessage attribute, so the lookups below
            // always find that attribute.
            if (logNode == null)
            {
                logNode = node.OwnerDocument.CreateElement(nodeName);
                logNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(logNode);
            }

            // Example: after "A" and then "B", the attribute holds "A", a newline, then "B"; the
            // first message on an empty attribute is stored alone.
            if (logNode.Attributes["errorMessage"].Value != null && logNode.Attributes["errorMessage"].Value != string.Empty)
            {
                logNode.Attributes["errorMessage"].Value = logNode.Attributes["errorMessage"].Value + System.Environment.NewLine + message;
            }
            else
            {
                logNode.Attributes["errorMessage"].Value = message;
            }
        }
    }
}
