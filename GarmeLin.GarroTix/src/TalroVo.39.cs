/*
 * Maps the generated objects of an old pattern instance onto the names they take under new pattern
 * settings, and records conversion messages. GetParentObject reads the instance's main transaction
 * and caches its name, its transaction object and that transaction's EntityServices pattern
 * instance in shared state; it must run before GetPatternInstanceToAppend, which reads the cached
 * object. GetObjectsTransformationFromOldInstance walks every level of the old instance XML and
 * pairs each old "H"-prefixed web panel name with a new name. The new name comes from the new
 * settings when the old name matches the configured default, and is otherwise the same "H" name.
 * AddGridObjectTransformation adds the export, report and SDT objects tied to a grid.
 * FindOldSettingsFile loads the old settings XML that the name lookups and GetBaseImagePath read,
 * and the log helpers forward messages or attach them to instance nodes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;

using LanviRa.Resources;
using LanviRa.Utils.XML;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {

        #region ObjectTransformations

        /// <summary>
        /// Builds a fresh list on each call. For every level element anywhere in the instance, each
        /// selection child yields a WorkWith entry plus grid extras. The first view child yields an
        /// EntityManager entry, and each of its tabs of type Grid or DefaultGrid yields a
        /// SubordinatedWorkWith entry plus grid extras; a Tabular tab yields a ParalelComponent or
        /// GeneralComponent entry. Tabs of any other type add nothing. The instance must have
        /// /instance/transaction with a name attribute, and each level, tab and transaction node
        /// read here must carry the attributes used; a missing one makes the .Value access throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public new BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> list = new BaseCollection<ObjectTransformation>();

            // Levels whose name equals this converted name count as the main level; for them the
            // new names are taken from the new settings, keyed by the transaction object's Name.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);

            XmlNodeList levels = oldInstanceFile.Document.SelectNodes("//level");
            foreach (XmlNode level in levels)
            {
                string transactionName = level.Attributes["name"].Value;

                XmlNodeList selectionNodes = level.SelectNodes("selection");
                foreach (XmlNode selectionNode in selectionNodes)
                {
                    string newWorkWithName;
                    // Example: with main transaction Customer, the Customer level's selection
                    // takes its name from the new settings. An Invoice level's selection becomes
                    // "H" plus the configured Invoice selection name, the same string as the old
                    // name built below, so it maps to itself.
                    if (mainTransactionName == transactionName)
                    {
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, transactionName);
                    }

                    string oldSelectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, transactionName);
                    // The old name is always "H" plus the configured selection name, whichever
                    // branch chose the new name.
                    ObjectTransformation workWithObjTransformation = new ObjectTransformation("H" + oldSelectionName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    list.Add(workWithObjTransformation);
                    // Passing true makes the export and report lookups use the main transaction's
                    // config entries rather than the selection name.
                    AddGridObjectTransformation(list, oldSettingsFile, newSettingsFile, selectionNode, oldSelectionName, newWorkWithName, mainTransactionName, true);
                }

                // SelectSingleNode takes only the first view child, so any further view elements
                // on the level are ignored.
                XmlNode viewNode = level.SelectSingleNode("view");
                if (viewNode != null)
                {
                    string newEntityMgrName;
                    if (mainTransactionName == transactionName)
                    {
                        newEntityMgrName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newEntityMgrName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, transactionName);
                    }

                    string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, transactionName);
                    ObjectTransformation entityMgrObjTransformation = new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, newEntityMgrName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    list.Add(entityMgrObjTransformation);

                    // The type attribute decides the branch; Grid and DefaultGrid share one path
                    // and differ only in where the grid's transaction node is read from.
                    XmlNodeList tabsNodes = viewNode.SelectNodes("tabs/tab");
                    foreach (XmlNode tabNode in tabsNodes)
                    {
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            // For a Grid tab the grid's transaction is the tab's own transaction
                            // child; a DefaultGrid tab replaces it below with one read from a
                            // separate instance file.
                            XmlNode trnNode = tabNode.SelectSingleNode("transaction");
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument instanceFile = new XmlDocument();

                                // The extension is appended after Combine. Example: baseinstance
                                // "Lines" gives instanceBasePath\Lines.GarroTix; if that file does
                                // not exist, the whole conversion stops with an
                                // ApplicationException.
                                string autoPatternInstancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(autoPatternInstancePath))
                                    instanceFile.Load(autoPatternInstancePath);
                                else
                                    throw new ApplicationException("Default Grid instance " + autoPatternInstancePath + "not found");

                                // This uses a different path from the main instance
                                // (Pattern/instance/transaction). If it finds nothing, trnNode
                                // becomes null and the grid falls back to the main transaction.
                                trnNode = instanceFile.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string mainGridTransactionName = String.Empty;
                            Transaction mainGridTransactionObject = null;

                            // A grid with no transaction of its own is treated as a grid over the
                            // main transaction, so both the name and the object are taken from it.
                            if (trnNode != null)
                            {
                                mainGridTransactionName = ConvertReferenceToName(trnNode.Attributes["name"].Value);
                                mainGridTransactionObject = GetTransactionObject(mainGridTransactionName);
                            }
                            else
                            {
                                mainGridTransactionName = mainTransactionName;
                                mainGridTransactionObject = mainTransactionObject;
                            }

                            string newSubWorkWithName = String.Empty;
                            // The default check compares the tab's wcname with the configured
                            // sub-work-with name for this (main, grid transaction) pair. Only a
                            // match takes the new settings name; otherwise the old "H"+wcname is
                            // kept as is.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, mainGridTransactionName) == tabNode.Attributes["wcname"].Value)
                            {
                                newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, mainGridTransactionObject.Name);
                            }
                            else
                            {
                                newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation subWorkWithObjTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            list.Add(subWorkWithObjTransformation);
                            // Passing false keys the export and report lookups by the tab's wcname
                            // (without the "H") instead of by the main transaction.
                            AddGridObjectTransformation(list, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            // For a Tabular tab, the transaction child decides the kind. A
                            // different transaction makes a parallel component, while the main
                            // transaction or no transaction makes the general component.
                            XmlNode trnNode = tabNode.SelectSingleNode("transaction");
                            if (trnNode != null)
                            {
                                string mainComponentTransactionName = ConvertReferenceToName(trnNode.Attributes["name"].Value);
                                Transaction mainComponentTransactionObject = GetTransactionObject(mainComponentTransactionName);

                                if (mainComponentTransactionName != mainTransactionName)
                                {
                                    string paralelComponentPartName = String.Empty;
                                    // This lookup takes only the two transaction names, with no
                                    // settings document, unlike the other old-name lookups here.
                                    string oldParalelComponentPartName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, mainComponentTransactionName);

                                    // As with grids, only a wcname equal to the configured default
                                    // is renamed from the new settings; any other name maps to
                                    // itself with the "H" prefix.
                                    if (tabNode.Attributes["wcname"].Value == oldParalelComponentPartName)
                                    {
                                        paralelComponentPartName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, mainComponentTransactionObject.Name);
                                    }
                                    else
                                    {
                                        paralelComponentPartName = "H" + tabNode.Attributes["wcname"].Value;
                                    }

                                    ObjectTransformation paralelComponentTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, paralelComponentPartName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
                                    list.Add(paralelComponentTransformation);
                                }
                                else
                                {
                                    string viewGeneralPartName = String.Empty;
                                    // In this branch the tab's transaction equals the main one,
                                    // and the configured general name is looked up by the level's
                                    // name.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        viewGeneralPartName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        viewGeneralPartName = "H" + tabNode.Attributes["wcname"].Value;
                                    }

                                    ObjectTransformation generalComponentTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, viewGeneralPartName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                    list.Add(generalComponentTransformation);
                                }

                            }
                            else
                            {
                                // A Tabular tab without a transaction child is always taken as the
                                // general component of the main transaction.
                                string viewGeneralPartName = String.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    viewGeneralPartName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    viewGeneralPartName = "H" + tabNode.Attributes["wcname"].Value;
                                }

                                ObjectTransformation generalComponentTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, viewGeneralPartName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                list.Add(generalComponentTransformation);

                            }
                        }
                    }
                }

            }

            return list;
        }

        /// <summary>
        /// Adds up to three entries for one grid: an Excel export procedure ("P" prefix), a print
        /// report ("R" prefix, also stored as ObjClass.Procedure) and a multirow SDT, each only
        /// when the grid node has the matching action. isWorkWith selects the config key for the
        /// old names: the main transaction for work-with grids, the old grid name for subordinated
        /// grids. The new names are always derived from newGridName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile,
            PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            // The Excel and Print checks are independent, so a grid having both actions adds both
            // entries.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                {
                    // Excel Export
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }

            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    // Export Report
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    // Export Report
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            // The SDT old name is the unprefixed grid name plus "SDT", for example "CustomerWW"
            // gives "CustomerWWSDT". The new name is the new grid name after
            // Remove90WebPanelPrefix, with "SDT" appended.
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT,
                    GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Reports the instance version as major 10, minor 80; a new Version object is built on
        /// each read.
        /// </summary>
        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new Version(10, 80);
            }
        }

        /// <summary>
        /// Resolves the main transaction of the old instance and returns its key, or null when
        /// there is no /instance/transaction element or its name is empty.
        /// _autoLinkTransactionAttribute is reset and currentModel is set before those checks, so
        /// both change even when null is returned. The later assignments run in this order because
        /// GetPatternInstanceToAppend reads _mainTransactionObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // The "as" cast gives null for a node that is not an element, which then takes the
            // same early return as a missing node.
            XmlElement mainTransactionNode = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;

            if (mainTransactionNode == null)
                return null;

            string trnName = mainTransactionNode.GetAttribute("name");
            if (String.IsNullOrEmpty(trnName))
                return null;

            // The stored name, the object lookup and the returned key all use the converted name,
            // not the raw reference.
            trnName = ConvertReferenceToName(trnName);

            mainTransactionName = trnName;

            _mainTransactionObject = GetTransactionObject(mainTransactionName);

            patternInstanceToAppend = GetPatternInstanceToAppend(trnName);

            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
        }

        /// <summary>
        /// Ignores trnName and uses the transaction cached by GetParentObject, so it depends on
        /// that call having run. The cast throws InvalidCastException if the cached object is not a
        /// Transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction trn = (Transaction)_mainTransactionObject;
            return PatternInstance.Get(SELDAZOPattern.EntityServices.Instance, trn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // The old settings file must sit next to the instances under the fixed name
            // garrotix.config. Its absence is fatal, because every old-name lookup depends on it.
            string configFile = Path.Combine(instanceBasePath, "garrotix.config");

            // On success this replaces any previously loaded document; XmlDocument.Load throws on
            // malformed XML, and that also stops the conversion.
            if (File.Exists(configFile))
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(configFile);
                return;
            }


            throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
        }

        /// <summary>
        /// Requires FindOldSettingsFile to have loaded the document first. The path is resolved
        /// under the root element, and a missing Config/ImagePath node makes InnerText throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        #region Log handlers
        /// <summary>
        /// These wrappers forward to GeneXus90ConversionHelper, so every message from this class
        /// goes to the log that the helper holds between CreateLog and ReleaseLog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            GeneXus90ConversionHelper.CreateLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            GeneXus90ConversionHelper.ReleaseLog(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            GeneXus90ConversionHelper.Log(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            GeneXus90ConversionHelper.LogWarning(message);
        }

        /// <summary>
        /// Errors and warnings are kept in two differently named child elements of the node, so
        /// each kind accumulates separately.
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
        /// Finds or creates the child element named nodeName, creating it with an empty
        /// errorMessage attribute, and accumulates messages in that attribute. The node must belong
        /// to a document, since OwnerDocument creates the element. A pre-existing child without
        /// errorMessage makes the lookup below throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode messageContainer = node.SelectSingleNode(nodeName);

            if (messageContainer == null)
            {
                messageContainer = node.OwnerDocument.CreateElement(nodeName);
                messageContainer.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(messageContainer);
            }

            // The first message is stored as is and later ones are joined with
            // Environment.NewLine. Example: "A" then "B" leaves "A" + NewLine + "B".
            if (messageContainer.Attributes["errorMessage"].Value == null || messageContainer.Attributes["errorMessage"].Value == String.Empty)
            {
                messageContainer.Attributes["errorMessage"].Value = message;

            }
            else
            {
                messageContainer.Attributes["errorMessage"].Value = messageContainer.Attributes["errorMessage"].Value + Environment.NewLine + message;
            }


        }
        #endregion
    }


}
