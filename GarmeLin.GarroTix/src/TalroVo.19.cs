/*
 * Builds the list of renamings that a pattern import needs when an instance saved in the older XML
 * format is converted, and supplies that instance's parent transaction. Each ObjectTransformation
 * pairs a name built from the old configuration file with a name taken from the new pattern
 * settings, and records the object class and kind. GetParentObject reads the root transaction,
 * resolves it in the model and fills the shared main-transaction fields.
 * GetPatternInstanceToAppend depends on those fields. GetObjectsTransformationFromOldInstance
 * walks every level's selections and view tabs, and AddGridObjectTransformation adds entries for
 * each grid's actions. The other helpers load the old settings file from instanceBasePath and
 * record conversion messages in a log file or inside the instance XML.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Web;
using Artech.Packages.Patterns.Winforms;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Common.Language;
using Jalnora.SELDAZO.Common.Patterns;
using Artech.Packages.Patterns.Custom.HtmlWebPanel.Model.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Expressions;
using Artech.Common.Helpers.Encryption.Base64;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Artech.Common.Collections;
using Diagram = Jalnora.SELDAZO.Common.Diagram;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// State shared across calls lives in fields such as instanceBasePath, oldSettingsFile,
    /// mainTransactionName and _mainTransactionObject. FindOldSettingsFile fills oldSettingsFile,
    /// and GetParentObject fills the main-transaction fields.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Returns every renaming for one old instance. The /instance/transaction node must exist
        /// and carry a name attribute, or the first lookup throws. Each selection adds a WorkWith
        /// entry and each view adds an EntityManager entry. Grid and DefaultGrid tabs add
        /// SubordinatedWorkWith entries, and Tabular tabs add ParalelComponent or GeneralComponent
        /// entries. Tabs of any other type add nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> objectTransformationList = new BaseCollection<ObjectTransformation>();

            // This local hides the member of the same name that GetParentObject sets. The method
            // uses only this value, read from the instance document.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);


            // The //level path matches level elements at any depth, so nested levels are each
            // visited once, in document order.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelName = levelNode.Attributes["name"].Value;
                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string oldWorkWithName;
                    // Only the level named after the main transaction takes its old name from the
                    // new settings. Any other level uses H plus its selection name from the old
                    // config, so both names come out equal: a selection name Abc gives HAbc on
                    // each side.
                    if (mainTransactionName == levelName)
                    {
                        oldWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        oldWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    }
                    string newWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);

                    ObjectTransformation workWithTransformation = new ObjectTransformation("H" + newWorkWithName, ObjClass.WebPanel,
                                                                                            oldWorkWithName,
                                                                                            ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    objectTransformationList.Add(workWithTransformation);
                    // The selection node serves as the grid node, so its Excel, Print and SDT
                    // actions get entries too. With isWorkWith set to true, report names are
                    // looked up by the main transaction name.
                    AddGridObjectTransformation(objectTransformationList, oldSettingsFile, newSettingsFile, selectionNode, newWorkWithName, oldWorkWithName, mainTransactionName, true);
                }

                XmlNode viewNode = levelNode.SelectSingleNode("view");
                // A level without a view element gets no EntityManager entry, and none of its tabs
                // are examined.
                if (viewNode != null)
                {
                    string oldEntityManagerName;
                    // Views follow the same rule as selections, but use view names. For a non-main
                    // level, both names become H plus the view name from the old config.
                    if (mainTransactionName == levelName)
                    {
                        oldEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        oldEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    }
                    string newEntityManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);

                    ObjectTransformation entityManagerTransformation = new ObjectTransformation("H" + newEntityManagerName, ObjClass.WebPanel,
                                                                                            oldEntityManagerName,
                                                                                            ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    objectTransformationList.Add(entityManagerTransformation);

                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        // The type values are compared case-sensitively. A tab without a type
                        // attribute throws at this point.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            // For a Grid tab, the grid's transaction is the tab's own transaction
                            // child, if it has one.
                            XmlNode node = tabNode.SelectSingleNode("transaction");

                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument doc = new XmlDocument();
                                // The file name is the base instance name plus the
                                // ".GarroTix" extension, resolved under instanceBasePath.
                                // A missing file stops the whole conversion with an exception.
                                string baseInstanceName = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";

                                if (File.Exists(baseInstanceName))
                                    doc.Load(baseInstanceName);
                                else
                                    throw new ApplicationException("Default Grid instance " + baseInstanceName + "not found");

                                // For a DefaultGrid tab, the transaction node comes from the base
                                // instance document instead, and it replaces the tab's own child.
                                // The path there starts at a Pattern root element.
                                node = doc.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string gridTransactionName = string.Empty;
                            Transaction gridTransactionObject = null;
                            // When no transaction node is found, the grid is treated as belonging
                            // to the main transaction, and its lookups use the main transaction's
                            // names.
                            if (node != null)
                            {
                                gridTransactionName = ConvertReferenceToName(node.Attributes["name"].Value);
                                gridTransactionObject = GetTransactionObject(gridTransactionName);
                            }
                            else
                            {
                                gridTransactionName = mainTransactionName;
                                gridTransactionObject = mainTransactionObject;
                            }

                            string oldSubWorkWithName = string.Empty;
                            // The old name is read from the new settings only when the tab's
                            // wcname equals the sub-work-with name that the old config derives for
                            // this pair of main and grid transactions. Any other wcname yields H
                            // plus the wcname on both sides.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, gridTransactionName) == tabNode.Attributes["wcname"].Value)
                            {
                                oldSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, gridTransactionObject.Name);
                            }
                            else
                            {
                                oldSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation subWorkWithTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                    oldSubWorkWithName,
                                    ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            objectTransformationList.Add(subWorkWithTransformation);
                            // The wcname is passed as the grid name. With isWorkWith set to false,
                            // report names in the old config are looked up by that wcname rather
                            // than by the main transaction.
                            AddGridObjectTransformation(objectTransformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, oldSubWorkWithName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode standardFormSectionNode = tabNode.SelectSingleNode("transaction");
                            if (standardFormSectionNode != null)
                            {
                                string trnName = ConvertReferenceToName(standardFormSectionNode.Attributes["name"].Value);
                                Transaction trnObject = GetTransactionObject(trnName);
                                // A Tabular tab bound to another transaction becomes a parallel
                                // component. A tab bound to the main transaction becomes the
                                // general component.
                                if (trnName != mainTransactionName)
                                {
                                    string oldComponentName = string.Empty;
                                    // This lookup, unlike the others here, does not read the old
                                    // settings file. It takes only the two transaction names.
                                    string newTabName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, trnName);

                                    // Only a wcname equal to the derived parallel name takes its
                                    // old name from the new settings. Otherwise both names are H
                                    // plus the wcname.
                                    if (tabNode.Attributes["wcname"].Value == newTabName)
                                    {
                                        oldComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, trnObject.Name);
                                    }
                                    else
                                    {
                                        oldComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string generalComponentName = string.Empty;
                                    // This comparison uses the level's name. For this branch, that
                                    // name equals the transaction the tab is bound to.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        generalComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                // A Tabular tab without a transaction child is always treated as
                                // the general component of the main transaction.
                                string generalComponentName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    generalComponentName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }

            return objectTransformationList;
        }

        /// <summary>
        /// Adds entries for objects generated from a grid's actions. An Excel action adds a
        /// Procedure of type Export with a P prefix, a Print action adds a Procedure of type Report
        /// with an R prefix, and a multirow SDT action adds an SDT entry. Each check is
        /// independent, so one grid adds none to three entries. isWorkWith picks the key for
        /// old-config lookups: mainTransactionName for selections, oldGridName for tabs.
        /// New-settings lookups always use newGridName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            //READ OLD NAMES FORM OLD SETTINGS FILE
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
                // SDT names take no P or R prefix. One side is oldGridName plus SDT, and the other
                // is newGridName after Remove90WebPanelPrefix, plus SDT.
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }


        /// <summary>
        /// Callers get null rather than an empty collection, so they must check for null before
        /// iterating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Returns version 10.80, as a new Version object on each read.
        /// </summary>
        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// Resets _autoLinkTransactionAttribute to an empty collection and stores the model before
        /// checking the instance, so both are reset even when the method returns null. It returns
        /// null when the root transaction element is missing or has an empty name. Otherwise it
        /// resolves the name, fills the main-transaction fields and returns a Transaction key for
        /// that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Jalnora.Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // A null result from SelectSingleNode passes through the cast unchanged, and the check
            // below handles it.
            XmlElement element = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (element == null)
                return null;

            string transactionName = element.GetAttribute("name");
            if (string.IsNullOrEmpty(transactionName))
                return null;

            transactionName = ConvertReferenceToName(transactionName);
            mainTransactionName = transactionName;
            // This field must be set before the GetPatternInstanceToAppend call below, because
            // that method reads it.
            _mainTransactionObject = GetTransactionObject(mainTransactionName);
            mainTransactionInKBName = GetKBMainTransactionBasedInPatternInstanceToAppend(_mainTransactionObject);
            patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
        }

        /// <summary>
        /// Looks up the pattern instance to append through EntityServices for
        /// _mainTransactionObject. The result therefore depends on what GetParentObject last stored
        /// in that field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction trnObj = (Transaction)_mainTransactionObject;
            return (PatternInstance)K2BPattern.EntityServices.Instance.GetPatternInstanceToAppend(trnObj);
        }

        /// <summary>
        /// Loads the old settings into the shared oldSettingsFile field, which GetBaseImagePath
        /// reads, so it must run first. A missing file throws an ApplicationException naming the
        /// folder. Malformed XML makes XmlDocument.Load throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // The old settings file must sit beside the instance, with the fixed name
            // garrotix.config.
            string settingsFile = Path.Combine(instanceBasePath, "garrotix.config");

            // A new document is created only when the file exists. On the throwing path, any
            // earlier oldSettingsFile value is left untouched.
            if (File.Exists(settingsFile))
            {
                //garrotix.config exists
                oldSettingsFile = new XmlDocument();
            }
            else
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }
            oldSettingsFile.Load(settingsFile);
        }

        /// <summary>
        /// Requires FindOldSettingsFile to have run and the Config/ImagePath element to exist.
        /// SelectSingleNode returns null for a missing node, and reading InnerText would then
        /// throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            return oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
        }

        /// <summary>
        /// CreateLog and ReleaseLog pass the same folder and LogFileName to the start and finish
        /// calls, so they pair up on one log file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            StartLogInFile(instanceBasePath, LogFileName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            FinishLogInFile(instanceBasePath, LogFileName, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            WriteInLogFile(instanceBasePath, message);
        }

        /// <summary>
        /// Differs from Log only in writing through WriteInLogFileWithBullet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            WriteInLogFileWithBullet(instanceBasePath, message);
        }

        /// <summary>
        /// Errors and warnings are stored in the instance XML under separate child element names,
        /// so the two kinds accumulate apart on the same node.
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
        /// Attaches message to the node's child named nodeName and creates that child on first use.
        /// Later messages are appended after a newline, so the node keeps all its messages in
        /// order: A and then B leave errorMessage as A, a newline, then B.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode errorNode = node.SelectSingleNode(nodeName);
            if (errorNode == null)
            {
                errorNode = node.OwnerDocument.CreateElement(nodeName);
                // The attribute is added at creation, so the indexer below finds it on a newly
                // made child.
                errorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(errorNode);
            }

            // An empty value means no message has been stored yet, so the first one is written
            // without a leading newline.
            if (errorNode.Attributes["errorMessage"].Value == null || errorNode.Attributes["errorMessage"].Value == string.Empty)
            {
                errorNode.Attributes["errorMessage"].Value = message;
            }
            else
            {
                errorNode.Attributes["errorMessage"].Value = errorNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
            }
        }

    }
}
