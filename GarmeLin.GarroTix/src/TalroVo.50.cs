/*
 * Converts an old XML pattern instance, and the old settings document beside it, into the objects
 * the newer pattern uses. GetParentObject reads the instance's transaction name and stores it, its
 * Transaction object and a pattern instance to append to in shared fields.
 * GetObjectsTransformationFromOldInstance walks every level node and builds ObjectTransformation
 * entries that map old object names to new ones for selections, views and their tabs.
 * AddGridObjectTransformation adds the export, report and SDT entries for each grid.
 * FindOldSettingsFile must run before GetBaseImagePath, because it fills the oldSettingsFile field
 * that GetBaseImagePath reads.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.Parts.SDT;
using System.IO;
using Jalnora.Common;
using Jalnora.Common.MethodResults;
using Jalnora.Packages.Patterns.Engine;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices.Objects;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        public override Version InstanceVersion
        {
            // A new Version of 10.80 is built on every read.
            get { return new Version(10, 80); }
        }

        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // The transaction element is looked up from the document root, so only a top-level
            // /instance/transaction element counts.
            XmlElement trnElement = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            // Resets the collection and the model on every call, even when the method later
            // returns null.
            _autoLinkTransactionAttribute = new Jalnora.Common.Collections.BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;

            if (trnElement != null)
            {

                string transactionName = GetAttribute(trnElement, "name");

                // A missing or empty name returns null before the main transaction fields are set,
                // so they keep whatever values they had before.
                if (string.IsNullOrEmpty(transactionName))
                    return null;

                transactionName = ConvertReferenceToName(transactionName);

                mainTransactionName = transactionName;

                // Must come before GetPatternInstanceToAppend, which reads _mainTransactionObject
                // rather than its own argument.
                _mainTransactionObject = GetTransactionObject((string)mainTransactionName);

                patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);


                return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
            }
            else
                return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();
            // This local hides the mainTransactionName field and is read straight from the
            // document. If the instance has no /instance/transaction element or no name attribute,
            // this line throws instead of returning null as GetParentObject does.
            string mainTransactionName = base.ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

            Transaction mainTransaction = GetTransactionObject(mainTransactionName);

            // "//level" matches level elements at any depth, nested ones included, and each gets
            // its own transformations.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string patternLevelName = levelNode.Attributes["name"].Value;

                //WorkWith
                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string newWorkWithName = null;
                    // Only the level named after the main transaction takes its new name from the
                    // new settings. Any other level keeps "H" plus its old config name; for
                    // example, if the config returns "X", the entry maps "HX" to "HX".
                    if (mainTransactionName == patternLevelName)
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    else
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, patternLevelName);

                    string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, patternLevelName);

                    // The old object name is always "H" followed by the selection name from the
                    // old config, whatever branch chose the new name.
                    ObjectTransformation transformation = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(transformation);

                    // Passes true, so the report and export names are looked up by the main
                    // transaction name rather than by the grid name.
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionNode, oldWorkWithName, newWorkWithName, mainTransactionName, true);
                }

                //EntityManager
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                // A level without a view element produces no EntityManager, subordinated or
                // component entries.
                if (viewNode != null)
                {
                    string newEntityManagerName = null;

                    if (mainTransactionName == patternLevelName)
                        newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    else
                        newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, patternLevelName);

                    string oldEntityManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, patternLevelName);

                    ObjectTransformation transformation = new ObjectTransformation("H" + oldEntityManagerName, ObjClass.WebPanel, newEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    transformationList.Add(transformation);

                    //SubWorkWits
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        // Only Grid, DefaultGrid and Tabular tabs produce entries; tabs of other
                        // types are skipped. A tab with no type attribute throws here.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode tabTrnNode = tabNode.SelectSingleNode("transaction");

                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                //Gets the Transacion from the Component pointed by baseinstance atribute
                                XmlDocument defaultGridInstance = new XmlDocument();
                                // The extension is added after Path.Combine. With a base path
                                // "dir" and baseinstance "Cust", the file read is
                                // "dir/Cust.GarroTix"; if it is missing, the whole conversion
                                // stops with an exception.
                                string path = Path.Combine(this.instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(path))
                                {
                                    defaultGridInstance.Load(path);
                                }
                                else
                                    throw new ApplicationException("Default Grid instance " + path + "not found");

                                // The loaded file has a Pattern root, so its path differs from the
                                // main instance's. If the node is absent, tabTrnNode becomes null
                                // and the grid falls back to the main transaction below.
                                tabTrnNode = defaultGridInstance.SelectSingleNode("Pattern/instance/transaction");
                            }

                            //The SubWorkWith is subordinated to its mainTransaction or to the Transaction in the instance?
                            string subWorkWithTransactionName = string.Empty;
                            Transaction subWorkWithTransaction = null; // the transaction that was configured to have the grid
                            // A grid tab with no transaction of its own is treated as belonging to
                            // the main transaction.
                            if (tabTrnNode != null)
                            {
                                subWorkWithTransactionName = base.ConvertReferenceToName(tabTrnNode.Attributes["name"].Value);
                                subWorkWithTransaction = GetTransactionObject(subWorkWithTransactionName);
                            }
                            else
                            {
                                subWorkWithTransactionName = mainTransactionName;
                                subWorkWithTransaction = mainTransaction;
                            }

                            // If wcname still equals the name the old config would give this
                            // main/sub transaction pair, the new settings supply the name.
                            // Otherwise the tab was renamed, and its "H"-prefixed name is kept as
                            // is.
                            string newSubWorkWithName = string.Empty;

                            //the SubWorkWith could just be renamed or could be a transformation from another type of object (General....)
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subWorkWithTransactionName) == tabNode.Attributes["wcname"].Value)
                                newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subWorkWithTransaction.Name);
                            else
                                newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;

                            // Old names follow the same "H"-plus-wcname form as the components
                            // below.
                            ObjectTransformation subTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformationList.Add(subTransformation);

                            // Passes false, so the report and export names come from the tab's
                            // wcname.
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            // For a Tabular tab, a transaction equal to the main one gives a
                            // GeneralComponent entry, a different transaction gives a
                            // ParalelComponent entry, and no transaction at all gives a
                            // GeneralComponent entry.
                            XmlNode tabTrnNode = tabNode.SelectSingleNode("transaction");

                            if (tabTrnNode != null)
                            {
                                string componentTransactionName = ConvertReferenceToName(tabTrnNode.Attributes["name"].Value);
                                Transaction componentTransaction = GetTransactionObject(componentTransactionName);

                                // The comparison is on names after ConvertReferenceToName, and the
                                // same conversion was applied to mainTransactionName.
                                if (componentTransactionName == mainTransactionName)
                                {
                                    string newComponentName = string.Empty;

                                    //Was is renamed general component or General component
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, patternLevelName) == tabNode.Attributes["wcname"].Value)
                                        newComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                    else
                                        newComponentName = "H" + tabNode.Attributes["wcname"].Value;

                                    ObjectTransformation componentTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                    transformationList.Add(componentTransformation);
                                }
                                else
                                {
                                    string newComponentName = string.Empty;
                                    // The expected old name comes from the two transaction names
                                    // alone, without the old settings document.
                                    string oldComponentName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, componentTransactionName);

                                    //is it Renamed paraler component or TrnParallelXxx
                                    if (tabNode.Attributes["wcname"].Value == oldComponentName)
                                        newComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, componentTransaction.Name);
                                    else
                                        newComponentName = "H" + tabNode.Attributes["wcname"].Value;

                                    ObjectTransformation componentTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
                                    transformationList.Add(componentTransformation);
                                }
                            }
                            else
                            {
                                // Tabs with no transaction element are assumed to show the main
                                // transaction's general component.
                                string newComponentName = string.Empty;

                                //Was it renamed a General component or new General misc findme?
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                    newComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                else
                                    newComponentName = "H" + tabNode.Attributes["wcname"].Value;

                                // The new name for both the general and parallel cases is built
                                // the same way: either from the new settings or as "H" plus
                                // wcname.
                                ObjectTransformation generalTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                transformationList.Add(generalTransformation);
                            }
                        }
                    }
                }
            }
            return transformationList;
        }

        /// <summary>
        /// Adds up to three entries for one grid: an Excel export, a printed report and a multirow
        /// SDT, each only when the grid node declares the matching action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {

            //Prints and Exports
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // A WorkWith's export was named after the main transaction, and a subordinated
                // grid's export after its old grid name, so the key passed to the old config
                // differs. The new name is always derived from newGridName.
                if (isWorkWith)
                {
                    // Excel exports carry a "P" prefix on the old name.
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }
            // Print and Excel are checked independently, so a grid can get both entries.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    // Printed reports carry an "R" prefix on the old name.
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            // The SDT is named from the grid names plus "SDT". The new side first passes through
            // Remove90WebPanelPrefix, while the old side keeps oldGridName as given.
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            // Returns null for any arguments.
            return null;
        }


        /// <summary>
        /// Uses the first pattern instance found for the stored main transaction, or null if there
        /// is none. It only works once _mainTransactionObject has been set in GetParentObject.
        /// </summary>
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction trn = (Transaction)_mainTransactionObject;
            return K2BPattern.EntityServices.Instance.GetPatternInstances(trn).FirstOrDefault();
        }


        /// <summary>
        /// Null until FindOldSettingsFile has loaded it.
        /// </summary>
        XmlDocument oldSettingsFile;

        protected void FindOldSettingsFile()
        {

            // The file name is fixed, and the file is looked for only in instanceBasePath.
            string oldSettingsFilePath = System.IO.Path.Combine(instanceBasePath, "garrotix.config");

            // A missing file throws, and the field stays unchanged.
            if (!File.Exists(oldSettingsFilePath))
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            else
            {
                //load Settings file
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(oldSettingsFilePath);
            }
        }

        protected string GetBaseImagePath()
        {
            // Throws if the settings have not been loaded yet or if the root has no
            // Config/ImagePath element.
            return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        private void CreateLog()
        {
            // CreateLog and ReleaseLog use the same file name and rule constants, so they pair up
            // around a run.
            LanviRa.Log.CreateLog(NamesConstants.PATTERN_LOG_FILENAME, NamesConstants.PATTERN_PATTERN_LOG_RULE);
        }

        private void ReleaseLog()
        {
            // The third argument, true, is passed on to ReleaseLog as given.
            LanviRa.Log.ReleaseLog(NamesConstants.PATTERN_LOG_FILENAME, NamesConstants.PATTERN_PATTERN_LOG_RULE, true);
        }

        private void Log(string message)
        {
            // Log and LogWarning both write to the same pattern log file and differ only in the
            // trace level.
            LanviRa.Log.Trace(NamesConstants.PATTERN_LOG_FILENAME, message);
        }

        private void LogWarning(string message)
        {
            LanviRa.Log.TraceWarning(NamesConstants.PATTERN_LOG_FILENAME, message);
        }

        void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings go into differently named child elements of the same node, so
            // each kind builds up separately.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        void LogInstance(XmlNode node, string message, string nodeName)
        {
            // Only the first direct child element with that name is reused, so repeated messages
            // build up in a single element.
            XmlNode errorNode = node.SelectSingleNode(nodeName);
            if (errorNode == null)
            {
                // A new element gets an empty errorMessage attribute, so the first message is
                // stored without a leading newline.
                errorNode = node.OwnerDocument.CreateElement(nodeName);
                errorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(errorNode);
            }

            // Messages are joined with Environment.NewLine, so logging "A" and then "B" leaves "A"
            // and "B" on separate lines. An existing element without an errorMessage attribute
            // makes this line throw.
            if (errorNode.Attributes["errorMessage"].Value == null || errorNode.Attributes["errorMessage"].Value == string.Empty)
                errorNode.Attributes["errorMessage"].Value = message;
            else
                errorNode.Attributes["errorMessage"].Value = errorNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
        }

    }
}
