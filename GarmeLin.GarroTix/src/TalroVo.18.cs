/*
 * Builds a list of renames that map objects generated from an old GarroTix instance XML to their
 * new names, and sets the shared state the import needs. GetObjectsTransformationFromOldInstance
 * walks every level of the old instance. Each selection grid adds a work-with rename, and
 * AddGridObjectTransformation adds its export, report and SDT renames. Each view adds an
 * entity-manager rename plus one rename per Grid, DefaultGrid or Tabular tab. An old name gets the
 * prefix "H", "P" or "R". Its new name comes from the new settings only when the old name equals
 * the one the old settings name as its default; otherwise the old "H" name is kept.
 * GetParentObject must run before GetPatternInstanceToAppend, because it fills the fields that
 * method reads.
 */
using System.Xml;
using System;
using System.IO;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Outputs;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Data;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utilities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            // Entries are added in the order they are met: for each level, its selections first
            // and then its view and tabs. The result is empty when the document has no level
            // elements.
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();
            // A missing instance/transaction node or name attribute throws a
            // NullReferenceException here, before any entry is added.
            string levelName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            // New-settings lookups use this object's Name, which can differ from levelName, the
            // name converted from the instance reference.
            Transaction mainTransaction = GetTransactionObject(levelName);

            // "//level" matches level elements at any depth, so nested levels are visited too,
            // each once and in document order.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string trnName = levelNode.Attributes["name"].Value;

                foreach (XmlNode gridNode in levelNode.SelectNodes("selection"))
                {
                    string newWWName;

                    // For the root level the new name comes from the new settings. For any other
                    // level the old name is kept: a selection configured as "Sel" maps "HSel" to
                    // "HSel".
                    if (levelName == trnName)
                        newWWName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    else
                        newWWName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
                    
                    // This is the same lookup as the else branch above, so for non-root levels the
                    // source and target names are equal.
                    string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);

                    ObjectTransformation wwTransformation = new ObjectTransformation(
                        "H" + oldWorkWithName, ObjClass.WebPanel,
                        newWWName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(wwTransformation);

                    // The level's own transaction name is passed as the main transaction name, and
                    // isWorkWith is true, so export and report names are looked up by transaction
                    // rather than by grid.
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, gridNode, oldWorkWithName, newWWName, trnName, true);
                }

                // Only the first view child of a level is read.
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                if (viewNode != null)
                {
                    string newEMName;
                    // The root-versus-other rule here is the same one used for selections above.
                    if (levelName == trnName)
                        newEMName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    else
                        newEMName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);

                    string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
                    
                    ObjectTransformation emTransformation = new ObjectTransformation(
                        "H" +  oldViewName, ObjClass.WebPanel,
                        newEMName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    transformationList.Add(emTransformation);
                    
                    // Tabs whose type is not Grid, DefaultGrid or Tabular add no entry.
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        // A tab without a type attribute throws here.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            //We need to figure out if this grid uses the main trn or other one, so normal linking code only works for literally creating grid
                            XmlNode transactionNodeObject = tabNode.SelectSingleNode("transaction");
                            // A DefaultGrid tab holds no transaction of its own. It is read from
                            // the base instance file, which is instanceBasePath plus the
                            // baseinstance attribute plus ".GarroTix". A missing file
                            // stops the whole conversion.
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument defaultGridDoc = new XmlDocument();

                                // The cast is a no-op. Example: with instanceBasePath "dir" and
                                // baseinstance "Base", the file read is "dir\Base.GarroTix".
                                string fullBaseInstance = (string)Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";

                                if (File.Exists(fullBaseInstance))
                                    defaultGridDoc.Load(fullBaseInstance);
                                else
                                    throw new System.ApplicationException("Default Grid instance " + fullBaseInstance + "not found");

                                // This path starts at the root element Pattern, unlike the
                                // instance/transaction path used for the main file. If it matches
                                // nothing, the tab falls back to the level's own transaction
                                // below.
                                transactionNodeObject = defaultGridDoc.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string trnNameInKB = string.Empty;
                            Transaction trasactionToUse = null;
                            // A tab with no transaction node is treated as a grid over the level's
                            // own transaction.
                            if (transactionNodeObject != null)
                            {
                                trnNameInKB = ConvertReferenceToName( transactionNodeObject.Attributes["name"].Value);
                                trasactionToUse = GetTransactionObject(trnNameInKB);
                            }
                            else
                            {
                                trnNameInKB = levelName;
                                trasactionToUse = mainTransaction;
                            }

                            string newSWWName = string.Empty;
                            // The tab's wcname is compared with the default subordinate name
                            // configured for this level and transaction pair. On a match, the new
                            // name is looked up by both transaction Names; otherwise "H" + wcname
                            // maps to itself.
                            if(GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, levelName, trnNameInKB) == tabNode.Attributes["wcname"].Value)
                                newSWWName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, trasactionToUse.Name);
                            else
                                newSWWName = "H" + tabNode.Attributes["wcname"].Value;

                            ObjectTransformation swwTransformation = new ObjectTransformation(
                                "H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                newSWWName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);

                            // The grid helper receives the tab's wcname as the old grid name and
                            // false for isWorkWith, so its export and report names are keyed by
                            // wcname rather than by transaction.
                            transformationList.Add(swwTransformation);

                            //Create object transformation for Standard Reports and multirow SDTs
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, 
                                newSWWName, levelName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            // For a Tabular tab, the transaction it names decides the kind of
                            // component: another transaction yields a parallel component, and the
                            // level's own transaction yields a general component.
                            XmlNode transactionNodeObject = tabNode.SelectSingleNode("transaction");
                            if (transactionNodeObject != null)
                            {
                                string trnNameInKB = ConvertReferenceToName( transactionNodeObject.Attributes["name"].Value);
                                Transaction trasactionToUse = GetTransactionObject(trnNameInKB);

                                if (trnNameInKB != levelName)
                                {
                                    string newParalelName = string.Empty;
                                    // This lookup takes only the level and tab transaction names,
                                    // not the old settings document.
                                    string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(levelName, trnNameInKB);

                                    if (tabNode.Attributes["wcname"].Value == oldParalelName)
                                        newParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, trasactionToUse.Name);
                                    else
                                        newParalelName = "H" + tabNode.Attributes["wcname"].Value;

                                    transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                        newParalelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string newGeneralName = string.Empty;
                                    // The configured default general name is looked up by the
                                    // level's name attribute.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, trnName) == tabNode.Attributes["wcname"].Value)
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                    else
                                        newGeneralName = "H" + tabNode.Attributes["wcname"].Value;

                                    transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                        newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                // A Tabular tab with no transaction node is always mapped as a
                                // general component, and its default name is looked up by
                                // levelName.
                                string newGeneralName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == tabNode.Attributes["wcname"].Value)
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                else
                                    newGeneralName = "H" + tabNode.Attributes["wcname"].Value;

                                transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel,
                                    newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }

            // Callers get one entry per matched selection, view and handled tab, plus zero to
            // three grid entries for each selection and Grid or DefaultGrid tab.
            return transformationList;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode,
            string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            // The Excel, Print and multirow checks are independent, so one grid adds zero, one,
            // two or three entries. The old export procedure is "P" + the configured Excel report
            // name, keyed by transaction when isWorkWith is true and by oldGridName otherwise.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                else
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
            }

            // The old report procedure gets the prefix "R" and uses the same isWorkWith keying.
            // Its new name is looked up from newGridName.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if(isWorkWith)
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                else
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
            }

            // The old SDT name is oldGridName + "SDT", with no "H" prefix: "Sel" gives "SelSDT".
            // The new name has the web panel prefix removed from newGridName before "SDT" is
            // appended.
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT,
                    GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        public override Version InstanceVersion
        {
            // Each read returns a new Version with major 10 and minor 80.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // Get the transactionName.
            XmlElement transactionNode =  (XmlElement) oldInstanceFile.Document.SelectSingleNode("/instance/transaction");

            // The auto-link collection and model are reset before the null checks, so even a null
            // return leaves an empty collection.
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();

            currentModel = model;

            // On a null return, mainTransactionName, _mainTransactionObject and
            // patternInstanceToAppend keep whatever values they held before.
            if (transactionNode == null)
                return null;

            string transactionName = (string)transactionNode.GetXmlProperty("name");
            if (string.IsNullOrEmpty(transactionName))
                return null;

            // The converted name is stored in mainTransactionName, while the object's own Name
            // goes to mainTransactionInKBName.
            transactionName = ConvertReferenceToName(transactionName);
            mainTransactionName = transactionName;

            _mainTransactionObject = GetTransactionObject(mainTransactionName);

            mainTransactionInKBName = _mainTransactionObject.Name;

            // This must follow the assignment of _mainTransactionObject, because
            // GetPatternInstanceToAppend reads that field to build the instance.
            patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

            // The key is built from the converted reference name, not from
            // mainTransactionInKBName.
            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
        }

        /// <summary>
		/// Gets a pattern instance in compliance with the pattern handler specified in the Reference
		/// property of the <see cref="K2BPattern.EntityServices">EntityServices</see> static class.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
	        // The instance is built from the field set by GetParentObject, so this gives a correct
	        // result only after that method has run for the current instance.
	        Transaction mainTransaction = _mainTransactionObject;
	
	        return K2BPattern.EntityServices.Instance.CreateInstance(mainTransaction);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // The old settings are always read from garrotix.config directly under
            // instanceBasePath.
            string oldSettingsFilePath = Path.Combine(instanceBasePath, "garrotix.config");
            if (File.Exists(oldSettingsFilePath))
            {
                // This replaces the shared oldSettingsFile document that GetBaseImagePath and the
                // name lookups read.
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(oldSettingsFilePath);
            }
            else
            {
                // A missing file stops the import with an ApplicationException that names the
                // folder searched.
                throw new System.ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // This needs FindOldSettingsFile to have loaded the document first. A missing
            // Config/ImagePath element under the root throws a NullReferenceException.
            return (string)oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            // All the log helpers below key on logFileName, so it must hold the same value from
            // CreateLog through ReleaseLog.
            K2BESGeneXus90ConversionManager.CreateLog(logFileName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            K2BESGeneXus90ConversionManager.ReleaseLog(logFileName, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            K2BESGeneXus90ConversionManager.Log(logFileName, message);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            K2BESGeneXus90ConversionManager.LogWarning(logFileName, message);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings go to differently named child elements, so each kind builds up
            // its own text.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode errorLoggingNode = null;

            // Only a direct child with this name is reused; a deeper match is not.
            errorLoggingNode = node.SelectSingleNode(nodeName);

            if (errorLoggingNode == null)
            {
                // A new element starts with an empty errorMessage attribute and is attached to the
                // node, so later calls find and extend it.
                errorLoggingNode = node.OwnerDocument.CreateElement(nodeName);
                errorLoggingNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(errorLoggingNode);
            }

            if(errorLoggingNode.Attributes["errorMessage"].Value == null)
            {
                errorLoggingNode.Attributes["errorMessage"].Value = message;
                return;
            }

            // Non-empty text gets the new message on a new line: "A" followed by "B" becomes "A",
            // a line break, then "B". Empty text is simply replaced.
            if (errorLoggingNode.Attributes["errorMessage"].Value != string.Empty)
                errorLoggingNode.Attributes["errorMessage"].Value = errorLoggingNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
            else
                errorLoggingNode.Attributes["errorMessage"].Value = message;
        }
	}
}
