/*
 * Builds the list of object renamings needed to import an old pattern instance, mapping each old
 * generated web panel, procedure and SDT name to its new name.
 * GetObjectsTransformationFromOldInstance walks the levels, selections and view tabs of the old
 * instance XML. For each one it looks up names in the old settings XML and the new
 * PatternSettings, and hands grid nodes to AddGridObjectTransformation for their report and SDT
 * objects. GetParentObject resolves the main transaction and stores it, with the model and the
 * pattern instance to append to, in fields that later steps read. The remaining helpers load
 * "garrotix.config" and record messages either in the installation error log or inside the
 * instance XML itself.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Refactors;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using K2BPattern = Jalnora.SELDAZO.Common.K2BPattern;
using ObjectsGX = Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using CommonUIServices = Artech.Packages.Patterns.UI.Services;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.UI.FormTemplate;
using Artech.Packages.Patterns.UI.Properties;
using Artech.Architecture.UI.Framework.Services;
using System.Reflection;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.UndoRedoActions;
using Artech.Common.Framework.UndoRedo;
using Artech.Common.Helpers;
using System.Linq;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Import helper for old-format instances; besides the renaming logic it keeps per-import state
    /// such as the current model, the main transaction and the loaded old settings document.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Old names always take an "H" prefix on the name from the old config, and each name is
        /// checked against the main transaction. Objects on the main transaction's level get names
        /// from the new settings; objects on other levels, or objects the user renamed, keep their
        /// "H"-prefixed old name. For example, with a main transaction Invoice and a level
        /// Customer, the Customer selection maps "H"+config name to that same "H"+config name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();
            // If the old instance has no /instance/transaction node or no name attribute, this
            // line throws a NullReferenceException before any work is done.
            string mainTrnName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTrn = GetTransactionObject(mainTrnName);

            // "//level" matches level elements at any depth, so nested levels are visited in
            // document order alongside top-level ones.
            foreach (XmlNode level in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelTrnName = level.Attributes["name"].Value;

                foreach (XmlNode selection in level.SelectNodes("selection"))
                {
                    string newName;
                    // Only a level named exactly like the main transaction gets the new Work With
                    // name; this comparison is case-sensitive.
                    if (mainTrnName == levelTrnName)
                        newName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTrn.Name);
                    else
                        newName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTrnName);

                    // This repeats the lookup made in the else branch above, because the old
                    // object name is needed on both paths.
                    string oldComponentName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTrnName);

                    ObjectTransformation selectionTransformation = new ObjectTransformation("H" + oldComponentName, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(selectionTransformation);

                    // Passing true makes the report and export old names be looked up by the main
                    // transaction name rather than by the grid name.
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selection, oldComponentName, newName, mainTrnName, true);
                }

                // Only the first view of a level is taken; a level without a view adds nothing
                // beyond its selections.
                XmlNode view = level.SelectSingleNode("view");

                if (view != null)
                {
                    string newName;
                    if (mainTrnName == levelTrnName)
                        newName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTrn.Name);
                    else
                        newName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTrnName);

                    string oldPrgName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTrnName);

                    ObjectTransformation viewTransformation = new ObjectTransformation("H" + oldPrgName, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    transformationList.Add(viewTransformation);

                    foreach (XmlNode tab in view.SelectNodes("tabs/tab"))
                    {
                        // Grid and DefaultGrid tabs become subordinated Work With components, and
                        // Tabular tabs become parallel or general components. Tabs of any other
                        // type add no transformation.
                        if (tab.Attributes["type"].Value == "Grid" || tab.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode gridTrnNode = tab.SelectSingleNode("transaction");

                            if (tab.Attributes["type"].Value == "DefaultGrid")
                            {
                                // A DefaultGrid tab keeps its transaction in a separate instance
                                // file, named by its baseinstance attribute plus ".GarroTix" in
                                // the instance folder. If that file is absent, the whole
                                // conversion stops with an exception.
                                XmlDocument docInstance = new XmlDocument();
                                string instancePath = Path.Combine(instanceBasePath, tab.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(instancePath))
                                    docInstance.Load(instancePath);
                                else
                                    throw new ApplicationException("Default Grid instance " + instancePath + "not found");

                                // The path is relative to the document, so the loaded file's root
                                // element must be Pattern; otherwise gridTrnNode is null and the
                                // main transaction is used below.
                                gridTrnNode = docInstance.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string gridTrnName = String.Empty;
                            Transaction gridTrnObj = null;
                            // With no transaction node, the grid is taken to list the main
                            // transaction's own records.
                            if (gridTrnNode != null)
                            {
                                gridTrnName = ConvertReferenceToName(gridTrnNode.Attributes["name"].Value);
                                gridTrnObj = GetTransactionObject(gridTrnName);
                            }
                            else
                            {
                                gridTrnName = mainTrnName;
                                gridTrnObj = mainTrn;
                            }
                            string SubwcName = String.Empty;
                            // A wcname equal to the old config's default subordinate name gets the
                            // new default name. A custom wcname such as "MyGrid" maps "HMyGrid" to
                            // "HMyGrid" unchanged.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTrnName, gridTrnName) == tab.Attributes["wcname"].Value)
                                SubwcName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTrn.Name, gridTrnObj.Name);
                            else
                                SubwcName = "H" + tab.Attributes["wcname"].Value;
                            ObjectTransformation gridTransformation = new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, SubwcName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformationList.Add(gridTransformation);

                            // Passing false keys the report and export lookups by the tab's
                            // wcname, which is the grid's own component name.
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tab, tab.Attributes["wcname"].Value, SubwcName, mainTrnName, false);
                        }
                        else if (tab.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode gridTrnNode = tab.SelectSingleNode("transaction");

                            if (gridTrnNode != null)
                            {
                                string gridTrnName = ConvertReferenceToName(gridTrnNode.Attributes["name"].Value);
                                Transaction gridTrnObj = GetTransactionObject(gridTrnName);
                                // A Tabular tab on a different transaction is a parallel
                                // component; one on the main transaction itself is the general
                                // component.
                                if (gridTrnName != mainTrnName)
                                {
                                    string parallelWCNewName = "";
                                    // The default parallel name is derived from the two
                                    // transaction names alone, without reading the old settings
                                    // document.
                                    string parallelWCConfigName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTrnName, gridTrnName);

                                    if (tab.Attributes["wcname"].Value == parallelWCConfigName)
                                        parallelWCNewName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTrn.Name, gridTrnObj.Name);
                                    else
                                        parallelWCNewName = "H" + tab.Attributes["wcname"].Value;

                                    transformationList.Add(new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, parallelWCNewName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string generalWCNewName = "";
                                    // This branch checks the default general name against the
                                    // level's transaction, while the branch without a transaction
                                    // node checks it against the main transaction.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelTrnName) == tab.Attributes["wcname"].Value)
                                        generalWCNewName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTrn.Name);
                                    else
                                        generalWCNewName = "H" + tab.Attributes["wcname"].Value;

                                    transformationList.Add(new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, generalWCNewName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string generalWCNewName = "";
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTrnName) == tab.Attributes["wcname"].Value)
                                    generalWCNewName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTrn.Name);
                                else
                                    generalWCNewName = "H" + tab.Attributes["wcname"].Value;

                                transformationList.Add(new ObjectTransformation("H" + tab.Attributes["wcname"].Value, ObjClass.WebPanel, generalWCNewName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }



            return transformationList;
        }

        /// <summary>
        /// Adds up to three transformations for one grid: an Excel export procedure (old prefix
        /// "P"), a print report procedure (old prefix "R") and a multirow SDT. Each is added only
        /// if the grid node declares the matching action. The new export and report names are
        /// always derived from newGridName, while isWorkWith chooses the key for the old name: the
        /// main transaction name, or the old grid name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName),
                                                                   ObjClass.Procedure,
                                                                   GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                else
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName),
                                                                    ObjClass.Procedure,
                                                                    GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
            }

            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName),
                                                                   ObjClass.Procedure,
                                                                   GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                else
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName),
                                                                    ObjClass.Procedure,
                                                                   GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
            }

            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // The old SDT name is the old grid name plus "SDT" with no prefix. The new one
                // strips the old web panel prefix from the new grid name before appending "SDT",
                // so a new grid "HMyGrid" would give "MyGridSDT" if "H" is the prefix removed.
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT",
                                                ObjClass.SDT,
                                                GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }

        }

        /// <summary>
        /// Returns null whatever it is given, so any caller must check for null before using the
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Each read creates a new Version with major 10 and minor 80, which the import compares
        /// against the instance being read.
        /// </summary>
        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// Resets the auto-link attribute collection and stores the model before any check, so even
        /// a null return leaves that state cleared for this import. It returns null when the
        /// instance has no main transaction node or its name attribute is empty. Otherwise it
        /// records the main transaction's name, its object and its name in the KB, and the pattern
        /// instance to append to, then returns a key for that Transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement mainTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");

            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;

            if (mainTransactionNode == null)
                return null;

            string transactionName = mainTransactionNode.GetAttribute("name");
            if (String.IsNullOrEmpty(transactionName))
                return null;

            transactionName = ConvertReferenceToName(transactionName);
            mainTransactionName = transactionName;
            // This must run before GetPatternInstanceToAppend, which reads _mainTransactionObject
            // and not its argument.
            _mainTransactionObject = GetTransactionObject(mainTransactionName);
            // The KB object's name is kept apart from the converted reference name, since later
            // name lookups use the object's own name.
            mainTransactionInKBName = _mainTransactionObject.Name;
            patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
        }

        /// <summary>
        /// The trnName argument is not used; the result depends only on _mainTransactionObject, so
        /// this is meaningful only after GetParentObject has set it. The cast throws if that object
        /// is not a Transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction trn = (Transaction)_mainTransactionObject;
            return (PatternInstance)(K2BPattern.EntityServices.Instance.GetInstanceInTransaction(trn));
        }

        #region instance 1.0 import logic

        /// <summary>
        /// Loads the old pattern settings from "garrotix.config" in the instance folder. The import
        /// cannot map old names without it, so a missing file stops with a message telling where to
        /// place it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            string oldPatterSettingsFile = Path.Combine(instanceBasePath, "garrotix.config");
            if (File.Exists(oldPatterSettingsFile))
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(oldPatterSettingsFile);
                // Returning here skips the exception below; oldSettingsFile is replaced on each
                // successful call.
                return;
            }
            throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // Reads Config/ImagePath from the old settings document, so that document must already
            // be loaded, as FindOldSettingsFile does.
            return GeneXus90ConversionHelper.GetImageURLFromInstanceConfig(oldSettingsFile.SelectSingleNode("Config/ImagePath"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            // Opens the "KBImport" log under errMessageID; Log and LogWarning add to it, and it
            // should be started before them and released after.
            PatternsInstallationErrorLog.StartNewLog(errMessageID, "KBImport");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            // Closes the log opened by CreateLog under the same errMessageID and category.
            PatternsInstallationErrorLog.ReleaseLog(errMessageID, "KBImport", true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            PatternsInstallationErrorLog.AddMessage(errMessageID, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            PatternsInstallationErrorLog.AddWarning(errMessageID, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node , string message)
        {
            // Errors are stored inside the instance XML under a GeneXus90ErrorToFixInConversion
            // child of the node, so they travel with the converted instance.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            // Warnings use their own child element, so they stay apart from errors on the same
            // node.
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        /// <summary>
        /// Finds or creates the named child element, whose errorMessage attribute starts empty, and
        /// adds the message to it. Several messages on one node build up one per line: logging "A"
        /// then "B" leaves "A", Environment.NewLine, "B".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message,string nodeName)
        {
            XmlNode parentGenexus90ErrorNode = node.SelectSingleNode(nodeName);
            if (parentGenexus90ErrorNode == null)
            {
                parentGenexus90ErrorNode = node.OwnerDocument.CreateElement(nodeName);
                parentGenexus90ErrorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(parentGenexus90ErrorNode);
            }
            // An empty or null value means this is the first message, so it is stored without a
            // leading line break.
            if (parentGenexus90ErrorNode.Attributes["errorMessage"].Value == null || parentGenexus90ErrorNode.Attributes["errorMessage"].Value == string.Empty)
            {
                parentGenexus90ErrorNode.Attributes["errorMessage"].Value = message;
                return;
            }
            parentGenexus90ErrorNode.Attributes["errorMessage"].Value = string.Concat(parentGenexus90ErrorNode.Attributes["errorMessage"].Value, Environment.NewLine, message);
        }
        #endregion

    }
}
