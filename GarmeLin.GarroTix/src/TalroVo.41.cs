/*
 * Builds the rename map that carries objects generated from an old pattern instance over to the
 * names set by the new pattern settings. Each entry is an ObjectTransformation holding the old
 * name, the object class, the new name and the kind of generated object.
 * GetObjectsTransformationFromOldInstance walks every level of the old instance XML: selections
 * become work-with entries and views become entity-manager entries, with one entry per tab.
 * Grid-based nodes also pass through AddGridObjectTransformation for their export, report and SDT
 * objects. GetParentObject resolves the main transaction and sets the shared state that
 * GetPatternInstanceToAppend reads, while the logging helpers either write to the execution output
 * or record messages inside the instance XML.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.CompilerServices;

using Artech.Architecture.Language.Helpers;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.UIObjects.NodeManager;
using Artech.Packages.Patterns.UIObjects.NodeInspector;
using Artech.Packages.Patterns.UIObjects.WorkWith;
using Artech.Packages.Patterns.UIObjects.Explorer;
using Artech.Packages.Patterns.UIObjects;
using Artech.Packages.Patterns.UIObjects.Controls;
using Artech.Packages.Patterns.Wizards;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Plugins;
using Artech.Packages.Patterns.Services;
using Artech.Packages.Patterns.Wizards.PatternSettings;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Packages.Patterns.UIObjects.Conditions.Filtering;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using E = Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Packages.Patterns.UIObjects.Appearance;
using GarmeLin.K2B.Common;
using PatternTransformer;
using Artech.Packages.Patterns.WorkWithDevices;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Import helper for instance version 10.80 that converts old instance files and their
    /// settings, relying on inherited state such as instanceBasePath, oldSettingsFile and the main
    /// transaction fields.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        //For the GeneXus 9 Conversion
        [MethodImpl(MethodImplOptions.NoInlining)]
	public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, Packages.Patterns.Objects.PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            // Entries are appended in traversal order and nothing removes duplicates, so a name
            // reached twice produces two entries.
            BaseCollection<ObjectTransformation> objectsTransformation = new BaseCollection<ObjectTransformation>();

            // The old instance must have a /instance/transaction node with a name attribute, and
            // its reference form is converted to a plain name before use.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction transaction = GetTransactionObject(mainTransactionName);

            // The //level query matches level nodes at any depth, so nested levels are processed
            // in the same flat loop.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                // The level name is used as written and compared directly with the converted main
                // transaction name to tell the main level from the others.
                string levelTransactionName = levelNode.Attributes["name"].Value;

                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string newWorkWithName;
                    // The main level takes its name from the new settings, while any other level
                    // keeps its configured selection name with an "H" prefix, so a configured
                    // "WWLine" becomes "HWWLine".
                    if (mainTransactionName == levelTransactionName)
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, transaction.Name);
                    else
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);

                    string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);

                    // The old object is the configured selection name prefixed with "H", which is
                    // the form the old web panel carries.
                    ObjectTransformation selectionTransformation = new ObjectTransformation("H" + oldWorkWithName, Jalnora.Genexus.Common.ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    objectsTransformation.Add(selectionTransformation);

                    // Passing true makes the grid helper look up export and report names by the
                    // main transaction rather than by the grid name.
                    AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, selectionNode, oldWorkWithName, newWorkWithName, mainTransactionName, true);
                }

                // A level without a view node produces only its selection entries.
                XmlNode viewNode = levelNode.SelectSingleNode("view");

                if (viewNode != null)
                {
                    string newEntityManagerName;
                    if (mainTransactionName == levelTransactionName)
                        newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, transaction.Name);
                    else
                        newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);

                    string oldEntityManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);

                    ObjectTransformation viewTransformation = new ObjectTransformation("H" + oldEntityManagerName, Jalnora.Genexus.Common.ObjClass.WebPanel, newEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    objectsTransformation.Add(viewTransformation);

                    // Only Grid, DefaultGrid and Tabular tab types produce entries, and any other
                    // tab type is skipped silently.
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        if (tabNode.Attributes["type"].Value == "Grid"
                            || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode transactionNode = tabNode.SelectSingleNode("transaction");

                            // First patch for getting the transaction name from the Default grid
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument defaultGridInstance = new XmlDocument();
                                // A DefaultGrid tab keeps its transaction in a separate instance
                                // file named after its baseinstance attribute, e.g. "Orders"
                                // resolves to instanceBasePath\Orders.GarroTix; a missing
                                // file stops the whole conversion with an ApplicationException.
                                string defaultGridInstanceName = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(defaultGridInstanceName))
                                {
                                    defaultGridInstance.Load(defaultGridInstanceName);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + defaultGridInstanceName + " not found");
                                }
                                // The transaction is read under a Pattern root element in the
                                // separate file, and when it is absent the fallback below applies.
                                transactionNode = defaultGridInstance.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string transactionName = String.Empty;
                            Transaction childTransaction = null;
                            // Tabs with no transaction node fall back to the main transaction, so
                            // the name lookups below still get a non-empty transaction.
                            if (transactionNode != null)
                            {
                                transactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
                                childTransaction = GetTransactionObject(transactionName);
                            }
                            else
                            { //For the default grid ones, they don't have the transaction node.
                                transactionName = mainTransactionName;
                                childTransaction = transaction;
                            }


                            string newSubWorkWithName = String.Empty;
                            // The new settings name is used only when the tab's wcname equals the
                            // configured default subordinate name for this main and child pair,
                            // otherwise the old name is kept with an "H" prefix.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, transactionName) == tabNode.Attributes["wcname"].Value)
                                newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, transaction.Name, childTransaction.Name);
                            else
                                newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;

                            ObjectTransformation subordinateWorkWithTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, Jalnora.Genexus.Common.ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            objectsTransformation.Add(subordinateWorkWithTransformation);

                            // Passing false makes the grid helper look up export and report names
                            // by the tab's wcname.
                            AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            // In a Tabular tab, a transaction other than the main one becomes a
                            // parallel component, and the main transaction or a missing
                            // transaction node becomes a general component.
                            XmlNode transactionNode = tabNode.SelectSingleNode("transaction");
                            if (transactionNode != null)
                            {
                                string transactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
                                Transaction childTransaction = GetTransactionObject(transactionName);
                                if (transactionName != mainTransactionName)
                                {
                                    string newParalelComponent2Name = String.Empty;
                                    // The default parallel name is looked up from the main and
                                    // child transaction names only, and the settings document is
                                    // not passed to it.
                                    string oldParalelComponent2Name = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, transactionName);

                                    if (tabNode.Attributes["wcname"].Value == oldParalelComponent2Name)
                                        newParalelComponent2Name = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, transaction.Name, childTransaction.Name);
                                    else
                                        newParalelComponent2Name = "H" + tabNode.Attributes["wcname"].Value;

                                    objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, Jalnora.Genexus.Common.ObjClass.WebPanel, newParalelComponent2Name, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string newGeneralName = String.Empty;
                                    // When the tab names the main transaction, the default general
                                    // name is looked up by the level's own transaction name.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelTransactionName) == tabNode.Attributes["wcname"].Value)
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transaction.Name);
                                    else
                                        newGeneralName = "H" + tabNode.Attributes["wcname"].Value;

                                    objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, Jalnora.Genexus.Common.ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string newGeneralName = String.Empty;
                                // Without a transaction node, the default general name is looked
                                // up by the main transaction name instead.
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transaction.Name);
                                else
                                    newGeneralName = "H" + tabNode.Attributes["wcname"].Value;

                                objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, Jalnora.Genexus.Common.ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }

            // An instance with no levels yields an empty collection, never null.
            return objectsTransformation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, Packages.Patterns.Objects.PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            // Each of the three checks is independent, so one grid can add zero to three entries:
            // an Excel export, a print report and a multirow SDT.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // Export procedures carry a "P" prefix, keyed by the main transaction for
                // work-with grids and by the old grid name for subordinate grids, while the new
                // name is derived from the new grid name.
                if (isWorkWith)
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), Jalnora.Genexus.Common.ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                else
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), Jalnora.Genexus.Common.ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
            }

            // Report procedures use an "R" prefix with the same keying rule as exports.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), Jalnora.Genexus.Common.ObjClass.Procedure
                       , GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                else
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), Jalnora.Genexus.Common.ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
            }

            // The SDT keeps the old grid name without an "H" prefix, and the new name drops the
            // 9.0 web panel prefix, so old "WWLine" maps to "WWLineSDT".
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", Jalnora.Genexus.Common.ObjClass.SDT,
                    GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
        }

        //For GarroTix10.80 Conversion

        [MethodImpl(MethodImplOptions.NoInlining)]
	public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            // Returns null for every input, so any caller must handle a null collection.
            return null;
        }

        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
		get
            {
                // Identifies the instance format version this helper handles.
                return new Version(10, 80);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	public override KBObjectNameKey GetParentObject(KBModel model, Jalnora.Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // The cast yields null when the node is missing, which the check below handles.
            XmlElement mainTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            // Each call resets the auto-link collection and the current model, so state from an
            // earlier instance is not carried over.
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;

            // A missing transaction node or an empty name attribute returns null without setting
            // the main transaction fields.
            if (mainTransactionNode == null)
                return null;

            string transactionName = mainTransactionNode.GetAttribute("name");
            if (String.IsNullOrEmpty(transactionName))
                return null;

            transactionName = ConvertReferenceToName(transactionName);

            // The main transaction object must be assigned before GetPatternInstanceToAppend runs,
            // because that method reads it rather than its argument.
            mainTransactionName = transactionName;
            _mainTransactionObject = GetTransactionObject(mainTransactionName);
            patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

            // The parent key names the main transaction in the given model.
            return new KBObjectNameKey(model, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(transactionName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            // The trnName argument is not used, and the result depends only on the object stored
            // by GetParentObject.
            Transaction parentTransaction = (Transaction)_mainTransactionObject;
            return Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetSubordinatedPattern(parentTransaction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	protected void FindOldSettingsFile()
        {
            // The old settings are expected in a file named garrotix.config inside the instance
            // base folder.
            string filePath = Path.Combine(instanceBasePath, "garrotix.config");

            // A missing file stops the import with an ApplicationException, and oldSettingsFile is
            // set only after a successful load.
            if (!File.Exists(filePath))
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            else
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(filePath);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	protected string GetBaseImagePath()
        {
            // Reads the attribute of the Config/ImagePath node, so FindOldSettingsFile must have
            // loaded oldSettingsFile first.
            return XmlHelper.GetAttribute(oldSettingsFile.SelectSingleNode("Config/ImagePath")).Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	private void CreateLog()
        {
            // Opens an execution step that ReleaseLog later closes with the same text.
            Services.Base.WriteExecutionStep("GeneXus 9 Conversion Start", Constants.ModuleName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	private void ReleaseLog()
        {
            // The third argument true marks the close of the step opened by CreateLog.
            Services.Base.WriteExecutionStep("GeneXus 9 Conversion Start", Constants.ModuleName, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	private void Log(string message)
        {
            // Informational message under the "Conversion" category.
            Services.Base.WriteExecutionInformation("Conversion", message, Constants.ModuleName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
	private void LogWarning(string message)
        {
            // Warning under the same "Conversion" category as Log.
            Services.Base.WriteExecutionWarning("Conversion", message, Constants.ModuleName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	private void LogInstanceError(XmlNode node, string message)
        {
            // Errors go into a child element named GeneXus90ErrorToFixInConversion of the given
            // node.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
	private void LogInstanceWarning(XmlNode node, string message)
        {
            // Warnings go into a separate child element so they stay apart from errors.
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
	private void LogInstance(XmlNode node, string message, string nodeName)
        {
            // The first call creates the child element, and later calls reuse it, so each node
            // holds at most one such element.
            XmlNode errorNode = node.SelectSingleNode(nodeName);
            if (errorNode == null)
            {
                node.AppendChild(errorNode = node.OwnerDocument.CreateElement(nodeName));
            }

            // An absent or empty errorMessage is overwritten, otherwise the new message is
            // appended after a newline, for example "A" then "B" gives "A", newline, "B".
            if (errorNode.Attributes["errorMessage"] == null
                || XmlHelper.GetAttribute(errorNode, "errorMessage").Value == String.Empty)
                XmlHelper.SetAttribute(errorNode, "errorMessage", message);
            else
                XmlHelper.SetAttribute(errorNode, "errorMessage", String.Format("{0}{1}{2}", errorNode.Attributes["errorMessage"].Value, Environment.NewLine, message));
        }
    }
}
