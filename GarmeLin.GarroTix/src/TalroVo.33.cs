/*
 * Builds the list of object renamings that carry objects generated from an old pattern instance
 * over to the names used under new pattern settings. GetObjectsTransformationFromOldInstance walks
 * each level of the old instance XML and adds mappings for selections, views and view tabs;
 * AddGridObjectTransformation adds the export, report and multirow SDT mappings for a grid. Where
 * a name equals the default from the old config file, the target name comes from the new settings;
 * otherwise the "H"-prefixed old name is kept. GetParentObject resolves the main transaction into
 * shared fields that GetPatternInstanceToAppend reads, so it must run first. FindOldSettingsFile
 * loads the old config that GetBaseImagePath reads, and logging helpers write either to a message
 * channel or into the instance XML.
 */
using System;
using System.Xml;

using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.XML;
using Artech.Common.Properties;
using Artech.Common.UI;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Language.Parser;

using GarmeLin.K2B.Common;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
namespace GarmeLin.GarroTix
{
    class TalroVo: PatternImportHelper
    {
        /// <summary>
        /// Scans every level element anywhere in the instance and returns the mappings in document
        /// order. A missing /instance/transaction node or a missing name, type or wcname attribute
        /// makes it fail with an exception rather than skip the entry.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();
            // The converted transaction name is compared as a plain string with each level's name
            // to tell the main level from the nested levels.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            // The resolved transaction object supplies the Name used as the key for every lookup
            // in the new settings below.
            Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);

            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelName = levelNode.Attributes["name"].Value;
                foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
                {
                    string oldWorkWithName;
                    // Only the main level takes its target name from the new settings. A nested
                    // level keeps its old name: with a configured selection name "Abc", both the
                    // source and the target are "HAbc".
                    if (mainTransactionName == levelName)
                    {
                        oldWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        oldWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    }
                    //Transforming Selections
                    string selectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    // The source side is always "H" plus the configured selection name, whichever
                    // branch chose the target name.
                    ObjectTransformation selectionTransformation = new ObjectTransformation("H" + selectionName, ObjClass.WebPanel, oldWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(selectionTransformation);

                    

                    //exportar y report
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionNode, selectionName, oldWorkWithName, mainTransactionName, true);                    
                }

                // Only the first view element of a level is read.
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                if (viewNode != null)
                {
                    string oldViewName;
                    if (mainTransactionName == levelName)
                    {
                        oldViewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        oldViewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    }
                    //Transforming View (tabs level)
                    string viewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    ObjectTransformation viewTransformation = new ObjectTransformation("H" + viewName, ObjClass.WebPanel, oldViewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    transformationList.Add(viewTransformation);

                    // Tab types other than Grid, DefaultGrid and Tabular add no mapping.
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        if ((tabNode.Attributes["type"].Value == "Grid") || (tabNode.Attributes["type"].Value == "DefaultGrid"))
                        {
                            
                            // For a plain Grid tab the transaction comes from the tab itself. A
                            // DefaultGrid tab replaces it with the one from its base instance
                            // file.
                            XmlNode transactionNode = tabNode.SelectSingleNode("transaction");
                            
                            if(tabNode.Attributes["type"].Value == "DefaultGrid"){

                                XmlDocument defaultGridXmlFile = new XmlDocument();
                                // A DefaultGrid tab takes its transaction from a separate instance
                                // file named by the baseinstance attribute, found next to the
                                // instance being converted with the .GarroTix extension
                                // added. If that file is missing the whole conversion stops with
                                // an exception instead of guessing the transaction.
                                string instancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(instancePath))
                                {
                                    defaultGridXmlFile.Load(instancePath);
                                }
                                else { 
                                    throw new ApplicationException("Default Grid instance " + instancePath + "not found");
                                }

                                transactionNode = defaultGridXmlFile.SelectSingleNode("Pattern/instance/transaction");
                            }

                            // A grid tab with no transaction element is treated as a grid over the
                            // main transaction.
                            string subWorkWithTrnName = string.Empty;
                            Transaction subTrnObject = null;
                            if (transactionNode != null)
                            {
                                subWorkWithTrnName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
                                subTrnObject = GetTransactionObject(subWorkWithTrnName);
                            }
                            else
                            {
                                subWorkWithTrnName = mainTransactionName;
                                subTrnObject = mainTransactionObject;
                            }

                            string oldSubWwName = string.Empty;
                            // If the tab's wcname equals the default sub work-with name from the
                            // old config, the target comes from the new settings for the main and
                            // sub transaction pair. Otherwise the "H"-prefixed wcname maps onto
                            // itself.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subWorkWithTrnName) == tabNode.Attributes["wcname"].Value)
                            {
                                oldSubWwName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, subTrnObject.Name);
                            }
                            else
                            {
                                oldSubWwName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation gridTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldSubWwName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformationList.Add(gridTransformation);

                            // Passing false makes the export and report lookups use the tab's
                            // wcname instead of the main transaction name.
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, oldSubWwName, mainTransactionName, false);                            
                        
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode tabularTransactionNode = tabNode.SelectSingleNode("transaction");
                            if (tabularTransactionNode != null)
                            {
                                // A Tabular tab over a different transaction becomes a parallel
                                // component. A Tabular tab over the main transaction becomes a
                                // general component.
                                string subTransaction = ConvertReferenceToName(tabularTransactionNode.Attributes["name"].Value);
                                Transaction mainSubTrnObject = GetTransactionObject(subTransaction);

                                if (subTransaction != mainTransactionName)
                                {
                                    string oldTabularName = string.Empty;
                                    // The default parallel name is looked up from the two
                                    // transaction names alone, without the old settings document.
                                    string subTabularTrnName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, subTransaction);
                                    if (tabNode.Attributes["wcname"].Value == subTabularTrnName)
                                    {
                                        oldTabularName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, mainSubTrnObject.Name);
                                    }
                                    else
                                    {
                                        oldTabularName = "H" + tabNode.Attributes["wcname"].Value;
                                    }

                                    transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldTabularName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string oldGeneralName = string.Empty;
                                    // Here the default general name is looked up by the level's
                                    // name. The branch without a transaction element looks it up
                                    // by the main transaction name instead.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        oldGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                    }

                                    transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string oldGeneralName = string.Empty;
                                // A Tabular tab without a transaction element is handled like a
                                // general component of the main transaction.
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    oldGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }
            return transformationList;
        }

        /// <summary>
        /// Adds up to three mappings for one grid node: an Excel export procedure, a print report
        /// procedure and a multirow SDT, each only when the node has the matching action. With
        /// isWorkWith true, the old export and report names are keyed by mainTransactionName;
        /// otherwise they are keyed by oldGridName. The new names are always taken from the new
        /// settings by newGridName.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode
                    , string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            //exportar y report
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                {
                    // The source export name is "P" plus the configured Excel report name.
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
                    // The source report name is "R" plus the configured report name, so an export
                    // and a print action on one grid map two different procedures.
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                // The SDT is named after the grid names with "SDT" appended. The target side first
                // drops the web panel prefix, so for the names "HAbc" and "HXyz" the SDT maps from
                // "HAbcSDT" to "XyzSDT".
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }


        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Reports a fixed instance version of 10.80.
        /// </summary>
        public override Version InstanceVersion { 
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }        
        }
        /// <summary>
        /// Resets the auto-link attribute collection and records the model before anything else.
        /// Those two steps happen even when the method returns null for a missing transaction
        /// element or an empty name.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override Jalnora.Architecture.Common.Objects.KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement rootNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");

            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;

            if (rootNode != null)
            {
                string trnName = rootNode.GetAttribute("name");

                if (string.IsNullOrEmpty(trnName))
                    return null;

                // The name attribute holds a reference form that is converted to a plain name
                // before the transaction is looked up.
                trnName = ConvertReferenceToName(trnName);

                mainTransactionName = trnName;
                // This has to come before GetPatternInstanceToAppend, which reads
                // _mainTransactionObject rather than its own argument.
                _mainTransactionObject = GetTransactionObject(mainTransactionName);

                patternInstanceToAppend = GetPatternInstanceToAppend(trnName);

                // Returns a key for the transaction object under the converted name, which is what
                // callers use as the parent object.
                return new KBObjectNameKey(model, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(trnName));
            }
            return null;
        }

        /// <summary>
        /// Casts the stored main transaction object to Transaction and asks the entity services
        /// instance for that transaction's last pattern instance. The result is cast to
        /// PatternInstance.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction mainTrn = (Transaction)_mainTransactionObject;
            return (PatternInstance)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetLastInstance(mainTrn);
        }

        /// <summary>
        /// Looks only for a file named garrotix.config inside instanceBasePath. It stops the
        /// conversion with an exception when that file is absent, so no conversion runs without the
        /// old settings.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            string oldSettingsPath = Path.Combine(instanceBasePath, "garrotix.config");
            if (!File.Exists(oldSettingsPath))
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);

            // A new document is created on every call, so a repeated call reloads the file instead
            // of merging it.
            oldSettingsFile = new XmlDocument();
            oldSettingsFile.Load(oldSettingsPath);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // Depends on FindOldSettingsFile having loaded oldSettingsFile, and passes the
            // Config/ImagePath node, which may be null, to the helper.
            return GeneXus90ConversionHelper.GetImagePath(oldSettingsFile.SelectSingleNode("Config/ImagePath"));
        }

        #region Log Stuff
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            // Log, LogWarning and ReleaseLog all use this same category and channel name, so
            // messages only reach the channel created here while it is open.
            MessageManager.AddChannel(ConversionAPI.ImportMessagesCategory, "Genexus 9.0 EntityServices Object Importer");
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            // Releases the same channel that CreateLog opened.
            MessageManager.ReleaseChannel(ConversionAPI.ImportMessagesCategory, "Genexus 9.0 EntityServices Object Importer", true);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            // Writes an informational message with no source location, line or object attached.
            MessageManager.Write(ConversionAPI.ImportMessagesCategory, "Genexus 9.0 EntityServices Object Importer", message, LogSourceType.None, null, null, 0, null, EventType.Message, null, null);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            // Same as Log except for the warning event type.
            MessageManager.Write(ConversionAPI.ImportMessagesCategory, "Genexus 9.0 EntityServices Object Importer", message, LogSourceType.None, null, null, 0, null, EventType.Warning, null, null);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings differ only in the child element name they are stored under.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");

        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");

        }

        /// <summary>
        /// Records a message inside the instance XML itself, as a child element of node that
        /// carries an errorMessage attribute. The element and attribute are created on first use
        /// and reused afterwards, so one node holds at most one element per kind.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {

            XmlNode msgNode = node.SelectSingleNode(nodeName);
            if (msgNode == null)
            {
                // The element is created through the owner document, which is required before it
                // can be appended to node.
                msgNode = (XmlNode)node.OwnerDocument.CreateElement(nodeName);
                msgNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(msgNode);
            }

            // A null or empty attribute simply takes the message. Otherwise the messages are
            // joined with a newline, so logging "A" and then "B" leaves "A" and "B" on separate
            // lines.
            if (msgNode.Attributes["errorMessage"].Value == null)
                msgNode.Attributes["errorMessage"].Value = message;
            else if (msgNode.Attributes["errorMessage"].Value != string.Empty)
                msgNode.Attributes["errorMessage"].Value = msgNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
            else
                msgNode.Attributes["errorMessage"].Value = message;
        }
        #endregion
    }
}
