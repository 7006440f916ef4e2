/*
 * Converts an old pattern instance document into a list of ObjectTransformation entries, each
 * pairing an old generated object name and class with its new name and generated-object type.
 * GetParentObject resolves the instance's main transaction and stores it in shared fields (current
 * model, main transaction name and object, pattern instance to append).
 * GetObjectsTransformationFromOldInstance walks each level, selection, view and tab of the old
 * instance, and hands selections and grid tabs to AddGridObjectTransformation for their export,
 * report and multi-row SDT objects. FindOldSettingsFile must load the old settings document before
 * GetBaseImagePath reads it. The logging helpers write to the platform output or attach messages
 * as child elements of instance nodes.
 */
using System;
using System.Xml;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;


namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Names are resolved per node: an object belonging to the main transaction gets its name
        /// from the new settings, and any other keeps its old "H"-prefixed name. The list is
        /// returned in document order, one entry per selection, view and recognised tab, plus
        /// whatever AddGridObjectTransformation adds after each selection or grid tab.
        /// </summary>
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {

            BaseCollection<ObjectTransformation> _objectTransformationList = new BaseCollection<ObjectTransformation>();

            // The old instance must have an /instance/transaction element with a name attribute,
            // because the attribute is read without a null check.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

            Transaction trn = GetTransactionObject(mainTransactionName);
            // "//level" matches levels at any depth, so nested levels are visited too, each
            // contributing its own selections and view.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string transactionName = levelNode.Attributes["name"].Value;

                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string newSelectionName;

                    // Only a level whose name equals the main transaction maps to the Work With
                    // name from the new settings; every other level keeps its old web panel name.
                    if (mainTransactionName == transactionName)
                    {
                        newSelectionName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, trn.Name);
                    }
                    else
                    {
                        // For a non-main level the new name is "H" plus the same configured
                        // selection name used for the old name, so old and new match: a configured
                        // name "WWOrderLine" gives "HWWOrderLine" on both sides.
                        newSelectionName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, transactionName);
                    }

                    string oldSelectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, transactionName);
                    ObjectTransformation ot = new ObjectTransformation("H" + oldSelectionName, ObjClass.WebPanel, newSelectionName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
        
                    _objectTransformationList.Add(ot);


                    // isWorkWith is true here, so export and report names are looked up by the
                    // level's transaction rather than by the selection name.
                    AddGridObjectTransformation(_objectTransformationList, oldSettingsFile, newSettingsFile, selectionNode, oldSelectionName, newSelectionName, transactionName, true);
                    
                }

                // Only the first view child of a level is converted.
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                if (viewNode != null)
                {
                    string newViewName;

                    if (mainTransactionName == transactionName)
                    {
                        newViewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, trn.Name);
                    }
                    else
                    {
                        newViewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, transactionName);
                    }

                    string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, transactionName);
                    ObjectTransformation ot = new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, newViewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);

                    _objectTransformationList.Add(ot);

                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        // Tabs whose type is neither Grid, DefaultGrid nor Tabular add no
                        // transformation.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode gridTransactionNode = tabNode.SelectSingleNode("transaction");

                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument baseDoc = new XmlDocument();
                                // The base instance file is resolved beside the instance:
                                // baseinstance "Orders" becomes instanceBasePath combined with
                                // "Orders", plus ".GarroTix".
                                string basePattern = System.IO.Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (System.IO.File.Exists(basePattern))
                                {
                                    baseDoc.Load(basePattern);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + basePattern + " not found");
                                }
                                // The transaction is looked up under the base document's Pattern
                                // root, and a null result falls through to the main transaction
                                // below.
                                gridTransactionNode = baseDoc.SelectSingleNode("Pattern/instance/transaction");

                            }           

                            string transactionNameForGrid = string.Empty;
                            Transaction auxTrn = null;
                            // With no transaction node, the grid is treated as belonging to the
                            // main transaction.
                            if (gridTransactionNode != null)
                            {
                                transactionNameForGrid = ConvertReferenceToName(gridTransactionNode.Attributes["name"].Value);
                                auxTrn = GetTransactionObject(transactionNameForGrid);
                            }
                            else
                            {
                                transactionNameForGrid = mainTransactionName;
                                auxTrn = trn;
                            }

                            string newWorkWithName = string.Empty;
                            
                            // The tab's web component name is compared with the configured default
                            // for this main and grid transaction pair. Only a match is renamed
                            // through the new settings; a custom name is kept as "H" plus wcname.
                            if ( GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, transactionNameForGrid) == tabNode.Attributes["wcname"].Value)
                            {
                                newWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, trn.Name, auxTrn.Name);
                            }
                            else
                            {
                                newWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation gridOt = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            _objectTransformationList.Add(gridOt);

                            // With isWorkWith false, export and report names are looked up from
                            // the tab's wcname, not from a transaction.
                            AddGridObjectTransformation(_objectTransformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newWorkWithName, mainTransactionName, false);


                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode trnNode = tabNode.SelectSingleNode("transaction");
                            if (trnNode != null)
                            {
                                string subOrParalelTrnName = ConvertReferenceToName(trnNode.Attributes["name"].Value);
                                Transaction subOrParalelTrn = GetTransactionObject(subOrParalelTrnName);
                                // A tab pointing to another transaction becomes a parallel
                                // component; one pointing to the main transaction becomes the
                                // general component.
                                if (subOrParalelTrnName != mainTransactionName)
                                {
                                    string newParalelComponentName = string.Empty;
                                    // The default parallel name is derived from the two
                                    // transaction names alone, without the old settings document,
                                    // and is then compared with the tab's wcname.
                                    string parelTabTrJunctionName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, subOrParalelTrnName);
                                    if (tabNode.Attributes["wcname"].Value == parelTabTrJunctionName)
                                    {
                                        newParalelComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, trn.Name, subOrParalelTrn.Name);
                                    }
                                    else
                                    {
                                        newParalelComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    _objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                 
                                }
                                else
                                {
                                    string newGeneralComponentName = string.Empty;
                                    // Here the configured general name is looked up by the level's
                                    // transaction, while the branch below, which has no
                                    // transaction node, uses the main transaction.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        newGeneralComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, trn.Name);
                                    }
                                    else
                                    {
                                        newGeneralComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    _objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string newGeneralComponentName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    newGeneralComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, trn.Name);
                                }
                                else
                                {
                                    newGeneralComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                _objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }

                    }
                }
            }
            return _objectTransformationList;
        }

        /// <summary>
        /// Adds up to three entries for one grid node, each gated independently by the node's
        /// actions: an Excel export procedure, a printed report procedure and a multi-row SDT.
        /// isWorkWith decides whether the old export and report names come from the transaction
        /// name or from oldGridName.
        /// </summary>
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith) 
        {
            // The old Excel export procedure name is "P" plus the configured Excel report name.
            // Its new name is derived from the new grid name.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {

                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }

            }
            // The old print procedure name is "R" plus the configured report name, mapped to the
            // new report name for the new grid.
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
                // The SDT names come straight from the grid names: oldGridName "HWWOrder" gives
                // "HWWOrderSDT", and the new name is the new grid name after
                // Remove90WebPanelPrefix, plus "SDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Every read builds a new Version object, so compare it by value, not by reference.
        /// </summary>
        public override Version InstanceVersion
        {
            get { return new Version("10.80"); }
        }

        /// <summary>
        /// Returns the key of the main transaction named in the old instance, or null when the
        /// transaction element or its name is missing or empty. It also resets the auto-link
        /// attribute collection and stores the model for later steps, even when it returns null.
        /// </summary>
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement element = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (element != null)
            {
                string name = element.GetAttribute("name");

                if (!string.IsNullOrEmpty(name))
                {
                    name = ConvertReferenceToName(name);
                    mainTransactionName = name;
                    // _mainTransactionObject must be assigned before GetPatternInstanceToAppend is
                    // called, because that method reads this field rather than its argument.
                    _mainTransactionObject = GetTransactionObject(mainTransactionName);
                    mainTransactionInKBName = _mainTransactionObject.Name;

                    patternInstanceToAppend = GetPatternInstanceToAppend(name);

                    return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(name));
                }
            }
            return null;
        }

        /// <summary>
        /// The trnName argument is not used; the pattern instance is looked up for the transaction
        /// already stored in _mainTransactionObject.
        /// </summary>
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction trn = (Transaction)_mainTransactionObject;
            
            PatternInstance patternInstance = Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetPatternInstance(trn);
                                              
            return patternInstance;
        }

        /// <summary>
        /// Loads garrotix.config from instanceBasePath into oldSettingsFile. It throws
        /// ApplicationException when the file is absent, so the config lookups and GetBaseImagePath
        /// depend on this running first.
        /// </summary>
        protected void FindOldSettingsFile()
        {
           
            string settingsFileName = System.IO.Path.Combine(instanceBasePath, "garrotix.config");

            if (!System.IO.File.Exists(settingsFileName))
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }

            oldSettingsFile = new XmlDocument();
            oldSettingsFile.Load(settingsFileName);
           
        }

        /// <summary>
        /// Config/ImagePath is resolved relative to the document element, and the method assumes
        /// the node exists, since InnerText is read without a null check.
        /// </summary>
        protected string GetBaseImagePath()
        {
            return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        /// <summary>
        /// CreateLog and ReleaseLog open and close one output section named by ExternalLogMessage,
        /// so calls to Log and LogWarning between them are grouped under it.
        /// </summary>
        private void CreateLog()
        {
            CommonServices.Output.StartSection(ExternalLogMessage);
        }

        private void ReleaseLog()
        {
            CommonServices.Output.EndSection(ExternalLogMessage, true);
        }

        private void Log(string message)
        {
            CommonServices.Output.AddLine(message);
        }
        private void LogWarning(string message)
        {
            CommonServices.Output.AddWarningLine(message);
        }
        /// <summary>
        /// Errors and warnings go into differently named child elements, so each kind collects its
        /// messages separately on the same node.
        /// </summary>
        private void LogInstanceError(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");

        }
        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }
        /// <summary>
        /// Finds the node's direct child named nodeName, or creates one with an empty errorMessage
        /// attribute, and appends the message to that attribute. Repeated calls on one node
        /// therefore share a single element, not one per message.
        /// </summary>
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode errorNode = node.SelectSingleNode(nodeName);
            if (errorNode == null)
            {
                errorNode = node.OwnerDocument.CreateElement(nodeName);
                errorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(errorNode);
            }

            // A newly created attribute holds an empty string, so the first message is stored as
            // is, with no leading newline.
            if (errorNode.Attributes["errorMessage"].Value == null || errorNode.Attributes["errorMessage"].Value == string.Empty)
            {
                errorNode.Attributes["errorMessage"].Value = message;
            }
            else
            {
                // Later messages are joined with Environment.NewLine: "A" then "B" leaves "A", a
                // newline, then "B".
                errorNode.Attributes["errorMessage"].Value = errorNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
            }
        }
    }

}
