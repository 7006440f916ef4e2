/*
 * Builds, from an old pattern instance XML file plus the old settings document and the new
 * settings, a list of old-name to new-name object mappings, each tagged with a generated-object
 * kind. GetParentObject reads the instance's main transaction, stores it and the model in shared
 * fields, and then finds the pattern instance to append to.
 * GetObjectsTransformationFromOldInstance walks the levels and adds mappings for selections, views
 * and tabs, handing grids to AddGridObjectTransformation for their export, report and multirow SDT
 * objects. FindOldSettingsFile loads the old settings that GetBaseImagePath reads, and the private
 * helpers write to the output log or attach messages to instance nodes.
 */
using System;
using System.IO;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Old names are rebuilt by prefixing the old component name ("H" for web panels). The new
        /// name comes from the new settings only when the old name equals the default the old
        /// config would have produced; otherwise the "H"-prefixed old name is kept on both sides.
        /// Entries follow document order, with each level's selections before its view and tabs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile,  PatternSettings newSettingsFile,
                                                        OldInstanceFile oldInstanceFile)
        {
        
            BaseCollection<ObjectTransformation> objectsTransformation = new BaseCollection<ObjectTransformation>();
            // The converted root reference is later compared with each level's raw name attribute,
            // and a matching level counts as the top level. A missing /instance/transaction node
            // or name attribute throws NullReferenceException here.
            string transactionRefName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransaction = GetTransactionObject(transactionRefName);
            // "//level" matches level elements at any depth, so nested levels are visited in
            // document order alongside the top one.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelNameRef = levelNode.Attributes["name"].Value;
                //Process selection
                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string selectionName;
                    // Only the level named like the main transaction takes its work-with name from
                    // the new settings. For any other level both names are "H" plus the same
                    // configured selection name, so if the config gives "X", the mapping is "HX"
                    // to "HX".
                    if (transactionRefName == levelNameRef)
                        selectionName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    else
                        selectionName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelNameRef);
                    // gridName is the unprefixed old selection name: it forms the old web panel
                    // name and is passed on as the old grid name.
                    string gridName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelNameRef);
                    //selection as instance
                    ObjectTransformation selectionObjectTransformation = new ObjectTransformation("H" + gridName, ObjClass.WebPanel,
                                        selectionName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    objectsTransformation.Add(selectionObjectTransformation);
                    // isWorkWith is true, so the export and report lookups below are keyed by the
                    // main transaction name, not by gridName.
                    AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, selectionNode, gridName, selectionName, transactionRefName, true);
                    
                }

                //Process view
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                // A level without a view element contributes only its selections.
                if (viewNode != null)
                {
                    string viewName;
                    // This follows the same rule as selections: the top level's view maps to the
                    // entity manager name from the new settings, and other levels map "H" plus the
                    // configured view name onto itself.
                    if (transactionRefName == levelNameRef)
                        viewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    else
                        viewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelNameRef);
                    string panelName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelNameRef);
                    //view as instance
                    ObjectTransformation viewObjectTransformation = new ObjectTransformation("H" + panelName, ObjClass.WebPanel,
                                        viewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    objectsTransformation.Add(viewObjectTransformation);
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        // The tab type picks the kind. "Grid" and "DefaultGrid" become
                        // subordinated work-withs plus their grid extras, "Tabular" becomes a
                        // parallel or general component, and any other type adds nothing. A tab
                        // without a "type" attribute throws.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode subOriginalTransactionNode = tabNode.SelectSingleNode("transaction");
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument defaultGridInstance = new XmlDocument();
                                // Default-grid tabs take their transaction from a separate
                                // base-instance file, named by the "baseinstance" attribute plus
                                // ".GarroTix" and resolved against instanceBasePath.
                                // Conversion stops with an exception when that file is absent, so
                                // the whole instance fails rather than mapping the grid to the
                                // wrong transaction.
                                string defaultGridInstanceFilename = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(defaultGridInstanceFilename))
                                    defaultGridInstance.Load(defaultGridInstanceFilename);
                                else
                                {
                                    throw new System.ApplicationException("Default Grid instance " + defaultGridInstanceFilename + "not found");
                                }
                                // The tab's own transaction child is replaced by the base
                                // instance's. If that file lacks this path, the null branch below
                                // applies.
                                subOriginalTransactionNode = defaultGridInstance.SelectSingleNode("Pattern/instance/transaction");
                            }
                            string subTransactionRefName = string.Empty;
                            Transaction subLevelTransaction = null;
                            // A grid tab with no transaction falls back to the main transaction,
                            // so its default name is looked up as a sub work-with of the main
                            // transaction over itself.
                            if (subOriginalTransactionNode != null)
                            {
                                subTransactionRefName = ConvertReferenceToName(subOriginalTransactionNode.Attributes["name"].Value);
                                subLevelTransaction = GetTransactionObject(subTransactionRefName);
                            }
                            else
                            {
                                subTransactionRefName = transactionRefName;
                                subLevelTransaction = mainTransaction;
                            }
                            string subgridWithReference;
                            //default grid
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, transactionRefName, subTransactionRefName) == tabNode.Attributes["wcname"].Value)
                                subgridWithReference = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subLevelTransaction.Name);
                            else //custom grid
                                subgridWithReference = "H" + tabNode.Attributes["wcname"].Value;
                            ObjectTransformation gridIntanceTransformation =
                                new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                    subgridWithReference, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            objectsTransformation.Add(gridIntanceTransformation);
                            // isWorkWith is false, so export and report lookups use wcname. The
                            // last argument is still the main transaction's name, not the
                            // sub-level one.
                            AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, subgridWithReference, transactionRefName, false);

                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            //Subordinated Tab
                            XmlNode tabularTransactionNode = tabNode.SelectSingleNode("transaction");
                            if (tabularTransactionNode != null)
                            {
                                string tabularTrnName = ConvertReferenceToName(tabularTransactionNode.Attributes["name"].Value);
                                Transaction tabularTrn = GetTransactionObject(tabularTrnName);
                                // A tabular tab over another transaction becomes a parallel
                                // component, while one over the main transaction itself becomes a
                                // general component.
                                if (tabularTrnName != transactionRefName)
                                {
                                    string paralelComponentName = string.Empty;
                                    string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(transactionRefName, tabularTrnName);
                                    // This is the default check again: a matching wcname takes the
                                    // parallel name from the new settings, and any other keeps "H"
                                    // plus wcname.
                                    if (tabNode.Attributes["wcname"].Value == oldParalelName)
                                        paralelComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, tabularTrn.Name);
                                    else
                                        paralelComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                                paralelComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string generalComponentName = string.Empty;
                                    // Here the default general name is looked up for the current
                                    // level. A tabular tab with no transaction element is checked
                                    // against the main transaction's name instead.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelNameRef) == tabNode.Attributes["wcname"].Value)
                                        generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                    else
                                        generalComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                                generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string generalComponentName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionRefName) == tabNode.Attributes["wcname"].Value)
                                    generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                else
                                    generalComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                            generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }

                }

            }
            // The collection is empty when the instance has no level elements.
            return objectsTransformation;
                   
        }

        /// <summary>
        /// Adds up to three mappings for one grid node, each tested independently: an export
        /// procedure when the grid has the "Excel" standard action, a report procedure for "Print",
        /// and an SDT when a multirow action is present. New export and report names are both keyed
        /// by newGridName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile,  PatternSettings newSettingsFile,
            XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            //export
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {                
                // For the top work-with the old export name is looked up by transaction name, and
                // for subordinate grids by their own old component name. Old names take "P" for
                // exports and "R" for reports.
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure,
                                      GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure,
                                      GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }
            //report
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure,
                                      GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure,
                                      GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }
            //multirow sdt
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // The old SDT name is the old grid name plus "SDT". The new one is the new grid
                // name with its web panel prefix removed, plus "SDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT,
                        GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Each read creates a new Version(10, 80), so reads should be compared by value rather
        /// than by reference.
        /// </summary>
        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// Every call resets the autolink collection and the current model first. When no
        /// transaction node or name is found, it returns null and leaves the transaction fields
        /// from any earlier call unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement mainTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (mainTransactionNode != null)
            {
                string transactionName = mainTransactionNode.GetAttribute("name");
                if (string.IsNullOrEmpty(transactionName))
                    return null;
                transactionName = ConvertReferenceToName(transactionName);
                mainTransactionName = transactionName;
                // This must run before GetPatternInstanceToAppend, which reads
                // _mainTransactionObject rather than its argument.
                this._mainTransactionObject = GetTransactionObject(mainTransactionName);
                // mainTransactionName holds the converted reference, while mainTransactionInKBName
                // holds the Name of the object actually found.
                mainTransactionInKBName = this._mainTransactionObject.Name;
                patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);
                // The key is built from the converted reference name, not from the found object's
                // Name.
                return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));      
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            //Load Pattern part
            Transaction trn = (Transaction)this._mainTransactionObject;
            // The field is cast to Transaction, so it must have been set by GetParentObject.
            return K2BPattern.EntityServices.Instance.GetInstance(trn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // The old settings must sit as "garrotix.config" in the same folder as the
            // instances. Without that file conversion cannot map names, so it throws instead of
            // continuing.
            string oldSettingsFileName = Path.Combine(instanceBasePath, "garrotix.config");
            // A successful load replaces any document previously held in oldSettingsFile.
            if (File.Exists(oldSettingsFileName))
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(oldSettingsFileName);
            }
            else
                throw new System.ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // This reads the Config/ImagePath child of the root of the document loaded by
            // FindOldSettingsFile. If that node is absent, it throws NullReferenceException.
            return this.oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            // CreateLog and ReleaseLog open and close the same named output section, so log lines
            // written between them belong to it.
            CommonServices.Output.StartSection(ConversionLogSectionName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            CommonServices.Output.EndSection(ConversionLogSectionName, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            // Plain lines go to the shared output; LogWarning below uses the warning variant.
            CommonServices.Output.AddLine(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            CommonServices.Output.AddWarningLine(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings use different child element names, so each kind builds up in its
            // own element on the node.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            // Only a direct child with that name is found. The first message for a node creates
            // the element with an empty errorMessage attribute and appends it.
            XmlNode logNode = node.SelectSingleNode(nodeName);
            if (logNode == null)
            {
                logNode = node.OwnerDocument.CreateElement(nodeName);
                logNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(logNode);
            }
            // A new element's attribute starts empty, so the first message is stored as is, and
            // later ones are joined with a newline, giving "A" then "A" + NewLine + "B". An
            // existing element without the attribute makes this throw.
            string currentMessage = logNode.Attributes["errorMessage"].Value;
            if (!string.IsNullOrEmpty(currentMessage))
                logNode.Attributes["errorMessage"].Value = currentMessage + Environment.NewLine + message;
            else
                logNode.Attributes["errorMessage"].Value = message;
        }
    }
}
