/*
 * Builds the list of object renamings needed to carry a pattern instance from an older instance
 * XML format over to the new pattern settings, and supplies the parent transaction and logging
 * helpers used during that import. GetParentObject has to run first, because it records the model,
 * the main transaction name and object, and the pattern instance to append to, and
 * GetPatternInstanceToAppend reads that object. GetObjectsTransformationFromOldInstance walks
 * every level of the old instance, adds a transformation for each selection, view and tab, and
 * hands export, report and multirow SDT objects to AddGridObjectTransformation. A name that
 * matches the old configuration's default is mapped to the name the new settings give, and any
 * other name keeps its old "H"-prefixed form. FindOldSettingsFile loads the old settings document
 * that GetBaseImagePath reads.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common;
using System;
using Artech.Genexus.Common;
using System.Xml;
using System.Xml.XPath;
using Artech.Udm.Framework;
using System.IO;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
namespace GarmeLin.GarroTix

{
    class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Returns one transformation per generated web panel or procedure found in the old
        /// instance: WorkWith for selections, EntityManager for views, SubordinatedWorkWith,
        /// ParalelComponent or GeneralComponent for tabs, plus export, report and SDT entries for
        /// grids. Nothing is de-duplicated, so repeated names in the XML produce repeated entries.
        /// </summary>
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> objectTransformations = new BaseCollection<ObjectTransformation>();

            // The instance must have an /instance/transaction element with a name attribute; if
            // either is missing, the dereference throws before any transformation is built.
            string mainTrnAsString = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransactionObject = GetTransactionObject(mainTrnAsString);

            // "//level" matches level elements at any depth, so nested levels are handled in the
            // same flat loop as the top one.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string level = levelNode.Attributes["name"].Value;

                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string newWwName;
                    // Only the level named like the main transaction takes its new name from the
                    // new settings. For any other level, for example a level "Line" whose
                    // configured selection name is "WWLine", the new name is "H" plus the same
                    // lookup as the old name, "HWWLine", so the object keeps its name.
                    if (mainTrnAsString == level)
                    {
                        newWwName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newWwName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, level);
                    }

                    string oldWwName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, level);
                    // Old web panels carry an "H" prefix that the config lookup omits, so it is
                    // added here to match the object actually in the model.
                    ObjectTransformation wwTransformation = new ObjectTransformation("H" + oldWwName, ObjClass.WebPanel, newWwName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    objectTransformations.Add(wwTransformation);

                    // The old name is passed without the "H" prefix because
                    // AddGridObjectTransformation builds SDT names from it directly.
                    AddGridObjectTransformation(objectTransformations, oldSettingsFile, newSettingsFile, selectionNode, oldWwName, newWwName, mainTrnAsString, true);
                }

                // Only the first view element of a level is read; a level without one produces no
                // EntityManager or tab transformations.
                XmlNode tabsRootNode = levelNode.SelectSingleNode("view");

                if (tabsRootNode != null)
                {
                    string newAweName;
                    if (mainTrnAsString == level)
                    {
                        newAweName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newAweName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, level);
                    }

                    // Same pattern as the selection branch: for a non-main level the old and new
                    // names are both "H" plus the configured view name and therefore identical.
                    string oldAweName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, level);
                    ObjectTransformation aweTransformation = new ObjectTransformation("H" + oldAweName, ObjClass.WebPanel, newAweName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    objectTransformations.Add(aweTransformation);

                    foreach (XmlNode tabNode in tabsRootNode.SelectNodes("tabs/tab"))
                    {
                        // Every tab needs a "type" attribute; a tab of any type other than Grid,
                        // DefaultGrid or Tabular adds nothing.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode gridTransactionNode = tabNode.SelectSingleNode("transaction");

                            // A DefaultGrid tab gets its grid transaction from a separate base
                            // instance file instead of its own child element, replacing whatever
                            // transaction node the tab had.
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument baseInstanceDoc = new XmlDocument();
                                // The base instance file is the "baseinstance" attribute joined to
                                // the instance folder plus ".GarroTix"; a missing file
                                // stops the whole conversion with an exception rather than
                                // skipping the tab.
                                string baseInstancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(baseInstancePath))
                                {
                                    baseInstanceDoc.Load(baseInstancePath);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + baseInstancePath + " not found");
                                }
                                // The base instance uses a "Pattern" root element, unlike the main
                                // instance, which is queried from "/instance"; if this path finds
                                // nothing, the grid falls back to the main transaction below.
                                gridTransactionNode = baseInstanceDoc.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string gridTrnAsString = string.Empty;
                            Transaction gridTrn = null;

                            // With no transaction node, the grid is treated as belonging to the
                            // main transaction, so both the name string and the Transaction object
                            // come from the main one.
                            if (gridTransactionNode != null)
                            {
                                gridTrnAsString = ConvertReferenceToName(gridTransactionNode.Attributes["name"].Value);
                                gridTrn = GetTransactionObject(gridTrnAsString);
                            }
                            else
                            {
                                gridTrnAsString = mainTrnAsString;
                                gridTrn = mainTransactionObject;
                            }

                            string newGridName = string.Empty;
                            // The default subordinated name is looked up by main and grid
                            // transaction names; only when the tab's wcname equals it does the new
                            // settings name apply. A custom wcname "Orders" becomes "HOrders" on
                            // both sides and is effectively unchanged.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTrnAsString, gridTrnAsString) == tabNode.Attributes["wcname"].Value)
                            {
                                newGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, gridTrn.Name);
                            }
                            else
                            {
                                newGridName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation gridTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            objectTransformations.Add(gridTransformation);

                            // isWorkWith is false, so export and report names are looked up in the
                            // old config by the tab's wcname rather than by the main transaction.
                            AddGridObjectTransformation(objectTransformations, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newGridName, mainTrnAsString, false);


                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode tabularTransactionNode = tabNode.SelectSingleNode("transaction");

                            if (tabularTransactionNode != null)
                            {
                                string tabularTrnAsString = ConvertReferenceToName(tabularTransactionNode.Attributes["name"].Value);
                                Transaction tabularTansaction = GetTransactionObject(tabularTrnAsString);
                                // A tabular tab bound to a different transaction becomes a
                                // ParalelComponent; one bound to the main transaction itself
                                // becomes a GeneralComponent.
                                if (tabularTrnAsString != mainTrnAsString)
                                {
                                    string newName = string.Empty;

                                    // Unlike the other lookups, this one does not consult the old
                                    // settings document; it derives the name only from the two
                                    // transaction names.
                                    string paralelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTrnAsString, tabularTrnAsString);
                                    if (tabNode.Attributes["wcname"].Value == paralelName)
                                    {
                                        newName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, tabularTansaction.Name);
                                    }
                                    else
                                    {
                                        newName = "H" + tabNode.Attributes["wcname"].Value;
                                    }

                                    objectTransformations.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string newName = string.Empty;
                                    // Here the default general name is looked up by the current
                                    // level, whereas the branch for tabs without a transaction
                                    // looks it up by the main transaction name.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, level) == tabNode.Attributes["wcname"].Value)
                                    {
                                        newName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        newName = "H" + tabNode.Attributes["wcname"].Value;
                                    }

                                    objectTransformations.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                // A tabular tab with no transaction element is mapped as the main
                                // transaction's general component.
                                string newName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTrnAsString) == tabNode.Attributes["wcname"].Value)
                                {
                                    newName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    newName = "H" + tabNode.Attributes["wcname"].Value;
                                }

                                objectTransformations.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));

                            }
                        }
                    }
                }
            }

            return objectTransformations;
        }

        /// <summary>
        /// Adds up to three entries for one grid, in the order Excel export, print report, multirow
        /// SDT, each only when the grid node declares the matching action. The list passed in is
        /// modified in place.
        /// </summary>
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            //Excel Export

            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // For a WorkWith grid the old export procedure is named after the main
                // transaction; for a subordinated grid it is named after the old grid name. In
                // both cases the new name is derived from newGridName.
                if (isWorkWith)
                {
                    // Old export procedures carry a "P" prefix; the new name comes from the new
                    // settings without any prefix being added here.
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }

            //Print
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    // Old print reports carry an "R" prefix instead of the "P" used for exports.
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            //SDT Multirow
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // The old SDT name is the unprefixed old grid name plus "SDT", for example
                // "Orders" giving "OrdersSDT". The new name first drops the web panel prefix from
                // newGridName, so "HOrders" would become the stripped name plus "SDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }

        }
        
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;

        }

        public override Version InstanceVersion
        {
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// Called before the transformation pass: it resets the auto-link collection and stores the
        /// model even when it then returns null. A null result means the instance has no main
        /// transaction element or its name attribute is empty.
        /// </summary>
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement mainTransaction = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;

            if (mainTransaction == null)
            {
                return null;
            }

            // GetAttribute returns an empty string, not null, when the attribute is absent, which
            // the IsNullOrEmpty check covers.
            string trnName = mainTransaction.GetAttribute("name");
            if (string.IsNullOrEmpty(trnName))
            {
                return null;
            }

            trnName = ConvertReferenceToName(trnName);
            mainTransactionName = trnName;
            // Order matters: _mainTransactionObject must be set before GetPatternInstanceToAppend
            // runs, because that method reads the field and ignores its argument.
            _mainTransactionObject = GetTransactionObject(mainTransactionName);
            patternInstanceToAppend = GetPatternInstanceToAppend(trnName);

            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
        }

        /// <summary>
        /// Depends on GetParentObject having set _mainTransactionObject; it uses the first pattern
        /// instance returned for that transaction, so the transaction is expected to have at least
        /// one.
        /// </summary>
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction mainTransaction = (Transaction)_mainTransactionObject;

            return K2BPattern.EntityServices.Instance.GetPatternInstances(mainTransaction)[0];
        }

        /// <summary>
        /// Loads "garrotix.config" from the instance folder into oldSettingsFile, and
        /// throws when it is absent, so later settings lookups can assume the document is loaded.
        /// </summary>
        protected void FindOldSettingsFile()
        {
            string oldSettingsFileLocation = Path.Combine(instanceBasePath, "garrotix.config");

            if (File.Exists(oldSettingsFileLocation))
            {
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(oldSettingsFileLocation);
            }
            else
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }
        }

        /// <summary>
        /// Reads the text of Config/ImagePath under the root of the old settings document, so
        /// FindOldSettingsFile must have run first, and that node must exist or the call throws.
        /// </summary>
        protected string GetBaseImagePath()
        {

            return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        /// <summary>
        /// Writes a plain line to the shared output window.
        /// </summary>
        private void Log(string message)
        {
            CommonServices.Output.AddLine(message);
        }

        /// <summary>
        /// Writes a warning line to the same output as Log.
        /// </summary>
        private void LogWarning(string message)
        {
            CommonServices.Output.AddWarningLine(message);
        }

        /// <summary>
        /// Errors and warnings go to differently named child elements, so each kind collects its
        /// own messages on the node.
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
        /// Records feedback inside the instance XML itself rather than in the output window, under
        /// a child of the given node named nodeName.
        /// </summary>
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode feedbackNode = node.SelectSingleNode(nodeName);

            // On first use the child element is created with an empty errorMessage attribute, so
            // the read below always finds the attribute present.
            if (feedbackNode == null)
            {
                feedbackNode = node.OwnerDocument.CreateElement(nodeName);
                feedbackNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(feedbackNode);
            }

            string currentMessage = feedbackNode.Attributes["errorMessage"].Value;
            // The first message replaces the empty value; later ones are appended on new lines, so
            // logging "A" and then "B" leaves "A", a newline, then "B".
            if (currentMessage == null || currentMessage == string.Empty)
            {
                feedbackNode.Attributes["errorMessage"].Value = message;
            }
            else
            {
                feedbackNode.Attributes["errorMessage"].Value = currentMessage + Environment.NewLine + message;
            }
        }
    }
}
