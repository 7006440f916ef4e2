/*
 * Maps the objects generated from an old pattern instance to the names they take under the new
 * pattern settings, while that instance is imported. GetParentObject reads the instance's main
 * transaction and stores it, with the model, in inherited fields, then asks the pattern entity
 * service to append an instance to that transaction. GetObjectsTransformationFromOldInstance walks
 * every level of the old instance and turns its selections, its view and the view's tabs into
 * ObjectTransformation entries. It passes each selection and each grid tab to
 * AddGridObjectTransformation, which adds entries for export, report and multirow SDT objects. The
 * old settings are read from garrotix.config in the instance folder by FindOldSettingsFile, which
 * GetBaseImagePath needs to have run; the remaining methods write to the shared logger or add
 * error and warning notes to instance XML nodes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Util;
using Jalnora.Common.Util.IO;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;


namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Helper to allow the import from expertos
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Builds the full rename list for one old instance. Each old name is the old web panel
        /// name with an "H" prefix. Objects named the way the old config would name them get the
        /// name the new settings give them; custom-named objects keep their old "H" name. Tab types
        /// other than Grid, DefaultGrid and Tabular add no entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();
            // Unlike GetParentObject, which returns null when the transaction node or its name is
            // missing, this line assumes both exist and fails otherwise.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransactionObject = this.GetTransactionObject(mainTransactionName);

            // "//level" matches level elements at any depth, in document order, so nested levels
            // are handled as well.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelTransactionName = levelNode.Attributes["name"].Value;

                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string newWorkWithName;
                    // Only the main transaction's selection takes its new name from the new
                    // settings. For another level, say with selection name "WWLine" in the old
                    // config, old and new names are both "HWWLine", so that object keeps its name.
                    if (mainTransactionName == levelTransactionName)
                    {
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);
                    }
                    string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);
                    ObjectTransformation transformationItem = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(transformationItem);

                    // isWorkWith is true, so exports and reports are looked up by the main
                    // transaction name rather than by the selection name.
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionNode, oldWorkWithName, newWorkWithName, mainTransactionName, true);
                }

                // A level may lack a view; then it contributes only its selections.
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                if (viewNode != null)
                {
                    string newEntityManagerName;
                    if (mainTransactionName == levelTransactionName)
                    {
                        newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);
                    }
                    string oldEntityManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);
                    // The entity manager follows the same rule as the selection: renamed only for
                    // the main transaction, otherwise mapped to its own "H" name.
                    ObjectTransformation transformationItem = new ObjectTransformation("H" + oldEntityManagerName, ObjClass.WebPanel, newEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);                        
                    transformationList.Add(transformationItem);

                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        if ((tabNode.Attributes["type"].Value == "Grid") || (tabNode.Attributes["type"].Value == "DefaultGrid"))
                        {
                            // For a plain Grid tab the transaction comes from the tab itself; a
                            // DefaultGrid tab replaces it below with the one from another instance
                            // file.
                            XmlNode transactionNode = tabNode.SelectSingleNode("transaction");

                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument defaultGridInstanceFile = new XmlDocument();
                                // The file name is the baseinstance value with ".GarroTix"
                                // appended, resolved against instanceBasePath.
                                string instanceFilePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                // A missing base instance file stops the whole conversion with an
                                // exception instead of falling back to the tab's own transaction.
                                if (File.Exists(instanceFilePath))
                                {
                                    defaultGridInstanceFile.Load(instanceFilePath);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + instanceFilePath + "not found");
                                }
                                // The base instance file has a Pattern root, so its path starts
                                // one element higher than the "/instance/transaction" path used
                                // for the current instance.
                                transactionNode = defaultGridInstanceFile.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string gridTransactionName = string.Empty;
                            Transaction gridTransactionObject = null;

                            // Without a transaction node the grid takes the level's transaction
                            // name and the main transaction object.
                            if (transactionNode != null)
                            {
                                gridTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
                                gridTransactionObject = GetTransactionObject(gridTransactionName);
                            }
                            else
                            {
                                gridTransactionName = levelTransactionName;
                                gridTransactionObject = mainTransactionObject;
                            }    

                            string newGridName = string.Empty;
                            // When the tab's wcname equals the name the old config would have
                            // generated for this main and grid pair, the new settings supply the
                            // new name; otherwise the custom name is kept as "H" plus wcname.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, gridTransactionName) == tabNode.Attributes["wcname"].Value)
                            {
                                newGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, gridTransactionObject.Name);
                            }
                            else
                            {
                                newGridName = "H" + tabNode.Attributes["wcname"].Value;
                            }                            

                            ObjectTransformation subWorkWithTransformationItem = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformationList.Add(subWorkWithTransformationItem);                            

                            // isWorkWith is false, so the report and export lookups use the tab's
                            // wcname as the grid name.
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newGridName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode transactionNode = tabNode.SelectSingleNode("transaction");
                            if (transactionNode != null)
                            {
                                string tabularTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
                                Transaction tabularTransactionObject = GetTransactionObject(tabularTransactionName);

                                // A tabular tab pointing at another transaction becomes a parallel
                                // component; one pointing at the main transaction, or at none,
                                // becomes the general component.
                                if (tabularTransactionName != mainTransactionName)
                                {
                                    string newTabularComponentName = string.Empty;
                                    // The expected name is worked out from the two transaction
                                    // names alone, with no settings document passed in.
                                    string expectedTabularComponentName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, tabularTransactionName);
                                    if (tabNode.Attributes["wcname"].Value == expectedTabularComponentName)
                                    {

                                        newTabularComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, tabularTransactionObject.Name);
                                    }
                                    else
                                    {
                                        newTabularComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newTabularComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string newMainTabularComponentName = string.Empty;
                                    // The expected name and the new name are both taken from
                                    // the main transaction.
                                    string expectedMainTabularComponentName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName);
                                    if (tabNode.Attributes["wcname"].Value == expectedMainTabularComponentName)
                                    {
                                        newMainTabularComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        newMainTabularComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newMainTabularComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                // A tabular tab without a transaction node is treated like one
                                // that names the main transaction.
                                string newMainTabularComponentName = string.Empty;
                                string expectedMainTabularComponentName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName);
                                if (tabNode.Attributes["wcname"].Value == expectedMainTabularComponentName)
                                {
                                    newMainTabularComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    newMainTabularComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newMainTabularComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }                            
                        }
                    }
                }
            }

            // Entries come in walk order: for each level, its selections with their grid objects
            // first, then its view, then its tabs.
            return transformationList;
        }

        /// <summary>
        /// Adds up to three entries for one grid: an Excel export procedure, a print report
        /// procedure and a multirow SDT. Each depends on whether gridNode has the matching action.
        /// Old export and report names take "P" and "R" prefixes; new ones come from the new
        /// settings, keyed by newGridName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // A work with grid names its old export after the main transaction; a subordinated
                // grid names it after its own old grid name.
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }

            // The print report uses the same work with or subordinated split as the Excel export,
            // but with "R" and the report name lookups.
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
                // Old SDT names append "SDT" to the unprefixed old grid name. The new name appends
                // it to newGridName after Remove90WebPanelPrefix, so for oldGridName "Lines" the
                // old SDT is "LinesSDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// A fixed value, the same for every instance file.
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
        /// Resolves the instance's main transaction and prepares shared state for the rest of the
        /// import. It returns null when the transaction node is missing or its name is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement transactionNode = null;
            string transactionName = string.Empty;
            transactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode(@"/instance/transaction");
            // The autolink collection and the model are reset before the null checks, so even a
            // call that returns null clears state from an earlier instance.
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (transactionNode == null)
            {
                return null;
            }
            transactionName = transactionNode.GetAttribute("name");
            if (string.IsNullOrEmpty(transactionName))
            {
                return null;
            }
            // The name is converted before it is stored and looked up, so the field and the
            // returned key hold the converted name.
            transactionName = ConvertReferenceToName(transactionName);
            mainTransactionName = transactionName;
            _mainTransactionObject = this.GetTransactionObject(mainTransactionName);
            // Must follow the assignment of _mainTransactionObject, because
            // GetPatternInstanceToAppend reads that field.
            this.patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);
            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
        }

        /// <summary>
        /// trnName is not used: the transaction comes from _mainTransactionObject, which
        /// GetParentObject sets first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction transactionObject = (Transaction)this._mainTransactionObject;
            return SELDAZOPattern.EntityServices.Instance.Append(transactionObject);
        }

        /// <summary>
        /// Loads garrotix.config from instanceBasePath into the inherited oldSettingsFile field for
        /// the later config lookups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            string oldPatternSettingsFilePath;
            // The old settings must be in garrotix.config inside the instance folder; without it
            // nothing can be converted, so the method throws.
            oldPatternSettingsFilePath = Path.Combine(instanceBasePath, "garrotix.config");
            if (File.Exists(oldPatternSettingsFilePath))
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(oldPatternSettingsFilePath);
            }
            else
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }
        }

        /// <summary>
        /// Needs oldSettingsFile to be loaded. When Config/ImagePath is absent, SelectSingleNode
        /// returns null and reading InnerText throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            XmlNode imagePathNode = oldSettingsFile.SelectSingleNode("Config/ImagePath");
            return imagePathNode.InnerText;
        }

        /// <summary>
        /// Clears any earlier log contents before starting, so each run starts with an empty log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            logger.ResetLog();
            logger.StartLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            logger.StopLog(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            logger.log(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            logger.warning(message);
        }

        /// <summary>
        /// Errors and warnings go under separate child elements, so each kind builds up its own
        /// message list on the node.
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
        /// Stores message on a child element of node named nodeName, creating the element and its
        /// errorMessage attribute when needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            // Only an existing direct child with that name is reused; otherwise a new element is
            // appended to node.
            XmlNode errorsNode = node.SelectSingleNode(nodeName);

            if (errorsNode == null)
            {
                errorsNode = node.OwnerDocument.CreateElement(nodeName);
                node.AppendChild(errorsNode);
            }

            // A new attribute gets the message as is; an empty one is overwritten without a
            // leading line break.
            if (errorsNode.Attributes["errorMessage"] == null)
            {
                errorsNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                errorsNode.Attributes["errorMessage"].Value = message;
            }
            else if (errorsNode.Attributes["errorMessage"].Value == string.Empty)
            {
                errorsNode.Attributes["errorMessage"].Value = message;
            }
            else
            {
                // Later messages are appended on new lines: "A" followed by "B" gives "A", a line
                // break, then "B".
                errorsNode.Attributes["errorMessage"].Value = errorsNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
            }
        }
    }
}
