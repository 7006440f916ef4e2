/*
 * Builds the renaming map used when an old K2BES pattern instance is converted. It reads the old
 * instance XML and the old settings. For each generated web panel, export, report and multirow SDT
 * it records an ObjectTransformation that pairs the old object name with the name the new settings
 * give it. GetParentObject resolves the instance's transaction and stores the model, the
 * transaction, its names and its existing Entity Services instance in members that
 * GetPatternInstanceToAppend and other steps read. FindOldSettingsFile loads the old config that
 * GetBaseImagePath reads. The logging helpers write either to the shared K2BES log or into the
 * instance XML itself.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using System.IO;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Dependencies;
using Artech.Architecture.Common.Helpers;
using Artech.Packages.Patterns.Helpers.UI;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Log;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.WebComponent;
using Artech.Architecture.Common.Packaging;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using GarmeLin.GarroTix.UI;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Helper for convert K2BES instances when change solution.
    /// </summary>
    internal partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Returns transformations in document order: for each level, first its selections (work
        /// with panels plus their grid extras), then its view (entity manager), then that view's
        /// tabs. Web panel old names are H plus a name from the old config or the tab's wcname. The
        /// new name comes from the new settings only for the default object, meaning the main
        /// transaction's level or a wcname equal to the configured default. Otherwise the H name is
        /// kept on both sides. The old instance must have /instance/transaction with a name
        /// attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

            // This local shadows the member of the same name assigned in GetParentObject. It holds
            // the converted reference name that is compared against each level's name attribute
            // below.
            string mainTransactionInKBName = this.ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Jalnora.Genexus.Common.Objects.Transaction mainTransactionObject = GetTransactionObject(mainTransactionInKBName);

            // //level matches level elements at any depth, so nested levels are visited in
            // document order and each is handled independently.
            foreach (XmlNode level in oldInstanceFile.Document.SelectNodes("//level"))
            {

                string trnName = level.Attributes["name"].Value;

                foreach (XmlNode selection in level.SelectNodes("selection"))
                {
                    string newWorkWithName;
                    // Only the main transaction's level gets a name from the new settings. A level
                    // for another transaction keeps H plus its old configured selection name, so
                    // its old and new names are equal.
                    if (mainTransactionInKBName == trnName)
                    {
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newWorkWithName = String.Format("H{0}", GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName));
                    }

                    // Same lookup as the else branch. It forms the old H-prefixed name and is
                    // passed unprefixed to AddGridObjectTransformation as oldGridName.
                    string workWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
                    ObjectTransformation ot = new ObjectTransformation(
                        String.Format("H{0}", workWithName), ObjClass.WebPanel,
                        newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(ot);

                    // With isWorkWith true, the old export and report names come from the main
                    // transaction's entry in the old config rather than from workWithName.
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selection, workWithName, newWorkWithName, mainTransactionInKBName, true);
                }

                XmlNode view = level.SelectSingleNode("view");
                // A level without a view element produces no entity manager or tab
                // transformations.
                if (view != null)
                {
                    //EntityManager Wp o Prompt Wp:
                    string newViewName;
                    if (mainTransactionInKBName == trnName)
                    {
                        newViewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    }
                    else
                    {
                        newViewName = String.Format("H{0}", GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName));
                    }

                    string viewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
                    ObjectTransformation ot = new ObjectTransformation(
                        String.Format("H{0}", viewName), ObjClass.WebPanel,
                        newViewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    transformationList.Add(ot);

                    foreach (XmlNode tab in view.SelectNodes("tabs/tab"))
                    {
                        // Tab types other than Grid, DefaultGrid and Tabular add nothing. Every
                        // tab must carry type and wcname attributes, because their values are read
                        // without a null check.
                        if ((tab.Attributes["type"].Value == "Grid") || (tab.Attributes["type"].Value == "DefaultGrid"))
                        {
                            //Ojo con otras transacciones:
                            XmlNode trnNode = tab.SelectSingleNode("transaction");

                            // A DefaultGrid takes its transaction from a separate base instance
                            // file, replacing whatever transaction node the tab itself held.
                            if (tab.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument baseInstanceDoc = new XmlDocument();
                                // Path.Combine joins the folder and the baseinstance attribute,
                                // then the extension is appended. For example, "Base" in folder
                                // "C:\kb" becomes "C:\kb\Base.GarroTix".
                                string baseIntancePath = System.IO.Path.Combine(instanceBasePath, tab.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (System.IO.File.Exists(baseIntancePath))
                                {

                                    baseInstanceDoc.Load(baseIntancePath);
                                }
                                else
                                {
                                    // A missing base instance file aborts the whole method, and no
                                    // partial list is returned.
                                    throw new ApplicationException(String.Format("Default Grid instance {0}not found", baseIntancePath));
                                }

                                // If the base instance has no Pattern/instance/transaction,
                                // trnNode becomes null and the grid falls back to the main
                                // transaction below.
                                trnNode = baseInstanceDoc.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string gridTrnInKBName = string.Empty;
                            Jalnora.Genexus.Common.Objects.Transaction gridTrnObject = null;
                            // A grid tab with no transaction node uses the main transaction's name
                            // and object for both lookups.
                            if (trnNode != null)
                            {
                                gridTrnInKBName = this.ConvertReferenceToName(trnNode.Attributes["name"].Value);
                                gridTrnObject = GetTransactionObject(gridTrnInKBName);
                            }
                            else
                            {
                                gridTrnInKBName = mainTransactionInKBName;
                                gridTrnObject = mainTransactionObject;
                            }

                            string newGridName = String.Empty;
                            // The new settings name is used only when wcname equals the
                            // subordinate work with name the old config derives for this main and
                            // grid transaction pair. A custom wcname keeps H plus wcname on both
                            // sides.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionInKBName, gridTrnInKBName) == tab.Attributes["wcname"].Value)
                            {
                                newGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, gridTrnObject.Name);
                            }
                            else
                            {
                                newGridName = String.Format("H{0}", tab.Attributes["wcname"].Value);
                            }
                            ot = new ObjectTransformation(
                                     String.Format("H{0}", tab.Attributes["wcname"].Value), ObjClass.WebPanel,
                                     newGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformationList.Add(ot);

                            // With isWorkWith false, the old export and report names are derived
                            // from the tab's wcname.
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tab, tab.Attributes["wcname"].Value, newGridName, mainTransactionInKBName, false);

                        }
                        else if (tab.Attributes["type"].Value == "Tabular")
                        {
                            // In a Tabular tab, a transaction other than the main one makes a
                            // parallel component. The main transaction, or no transaction node at
                            // all, makes a general component.
                            XmlNode tabTrnNode = tab.SelectSingleNode("transaction");
                            if (tabTrnNode != null)
                            {

                                string tabTrnName = this.ConvertReferenceToName(tabTrnNode.Attributes["name"].Value);
                                Jalnora.Genexus.Common.Objects.Transaction tabTrnObject = GetTransactionObject(tabTrnName);

                                if (tabTrnName != mainTransactionInKBName)
                                {

                                    string newParalelName = string.Empty;
                                    // Unlike the other lookups, the default parallel name is
                                    // derived from the two transaction names alone, without the
                                    // old settings document.
                                    string paralelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionInKBName, tabTrnName);
                                    if (tab.Attributes["wcname"].Value == paralelName)
                                    {
                                        newParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, tabTrnObject.Name);
                                    }
                                    else
                                    {
                                        newParalelName = String.Format("H{0}", tab.Attributes["wcname"].Value);
                                    }

                                    transformationList.Add(new ObjectTransformation(
                                            String.Format("H{0}", tab.Attributes["wcname"].Value), ObjClass.WebPanel,
                                            newParalelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string newGeneralName = string.Empty;
                                    // The default general name is looked up by the level's name,
                                    // trnName.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, trnName) == tab.Attributes["wcname"].Value)
                                    {
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        newGeneralName = String.Format("H{0}", tab.Attributes["wcname"].Value);
                                    }
                                    transformationList.Add(new ObjectTransformation(
                                            String.Format("H{0}", tab.Attributes["wcname"].Value), ObjClass.WebPanel,
                                            newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string newGeneralName = string.Empty;
                                // With no transaction node on the tab, the default general name is
                                // looked up by the main transaction's name.
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionInKBName) == tab.Attributes["wcname"].Value)
                                {
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    newGeneralName = String.Format("H{0}", tab.Attributes["wcname"].Value);
                                }
                                transformationList.Add(new ObjectTransformation(
                                        String.Format("H{0}", tab.Attributes["wcname"].Value), ObjClass.WebPanel,
                                        newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }

                }

            }

            // The list is empty when the instance contains no level elements.
            return transformationList;
        }
        /// <summary>
        /// Add the transformation of the grid reports.
        /// </summary>
        /// <param name="transformationList"></param>
        /// <param name="gridNode"></param>
        /// <param name="oldGridName"></param>
        /// <param name="newGridName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            //Exports
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // A work with grid names its old Excel export after the main transaction's entry
                // in the old config. A subordinate grid uses its own oldGridName. The old
                // procedure name carries a P prefix.
                if (isWorkWith)
                {
                    // The new export name always comes from the new settings keyed by newGridName,
                    // which may still be the H-prefixed old name for a non-default grid.
                    transformationList.Add(new ObjectTransformation(
                       String.Format("P{0}", GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName)), ObjClass.Procedure,
                       GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation(
                           String.Format("P{0}", GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName)), ObjClass.Procedure,
                           GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }

            //Reports
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                // The printed report follows the same split, and its old procedure name carries an
                // R prefix.
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation(
                        String.Format("R{0}", GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName)), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {

                    transformationList.Add(new ObjectTransformation(
                        String.Format("R{0}", GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName)), ObjClass.Procedure,
                        GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            //Multirow SDT
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {

                // The old SDT name is the unprefixed old grid name plus SDT, so Lines gives
                // LinesSDT. The new name strips the web panel prefix from newGridName before
                // appending SDT. The three checks are independent, so one grid adds zero to three
                // entries.
                transformationList.Add(new ObjectTransformation(
                    String.Format("{0}SDT", oldGridName), ObjClass.SDT,
                    String.Format("{0}SDT", GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName)), ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {

            return null;
        }



        /// <summary>
        /// Fixed at 10.80. A new Version is created on every read, so compare by value rather than
        /// by reference.
        /// </summary>
        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// If the transaction of the old K2B ES instance exists in the model then the transaction will be the container of the new K2BES instance.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="baseModeule"></param>
        /// <param name="oldInstanceFile"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // The cast assumes the node, when present, is an element. A missing node or an empty
            // name returns null and leaves the transaction members with their earlier values.
            XmlElement trnNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            // The reset and the model capture happen on every call, even when no parent is found,
            // so a previous instance's auto-link list does not carry over.
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            currentModel = model;
            if (trnNode != null)
            {

                string trnName = trnNode.GetAttribute("name");

                if (!string.IsNullOrEmpty(trnName))
                {
                    trnName = this.ConvertReferenceToName(trnName);
                    mainTransactionName = trnName;

                    // This must be assigned before GetPatternInstanceToAppend, which reads this
                    // member rather than its argument.
                    _mainTransactionObject = GetTransactionObject(mainTransactionName);

                    // Stores the resolved object's full reference name from GxReferenceUtils
                    // alongside the plain converted name kept in mainTransactionName.
                    mainTransactionInKBName = GxReferenceUtils.GetFullName((KBObject)this._mainTransactionObject);

                    // Holds the transaction's Entity Services instance, whatever
                    // FindPatternInstance returns for it.
                    patternInstanceToAppend = GetPatternInstanceToAppend(trnName);

                    // The parent key names the transaction by its converted name within the given
                    // model.
                    return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the K2BES instance associated to the transaction
        /// </summary>
        /// <param name="trnName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            // Ignores trnName and casts the stored member, so GetParentObject must have set
            // _mainTransactionObject first. If the member is null, the cast yields null and the
            // call on it throws.
            Jalnora.Genexus.Common.Objects.Transaction trn = (Jalnora.Genexus.Common.Objects.Transaction)_mainTransactionObject;
            return (PatternInstance)trn.FindPatternInstance(K2BPattern.EntityServices.Instance);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // Uses plain concatenation, unlike the Path.Combine used for base instances, so
            // instanceBasePath must already end with a separator. C:\kb\ gives
            // C:\kb\garrotix.config, while C:\kb would give C:\kbgarrotix.config.
            string fileName = instanceBasePath + "garrotix.config";
            if (File.Exists(fileName))
            {

                // Sets the member that GetBaseImagePath reads, so this must run before that
                // method.
                oldSettingsFile = new XmlDocument();
                oldSettingsFile.Load(fileName);
            }
            else

                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // If Config/ImagePath is absent, SelectSingleNode yields null, and that null is what
            // getImagePath receives.
            return GeneXus90ConversionHelper.getImagePath(oldSettingsFile.SelectSingleNode("Config/ImagePath"));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {

            // CreateLog and ReleaseLog bracket the shared log under TalroVo.LogName. Log and
            // LogWarning call the same InstanceK2BESLogUtils.Log without naming a log.
            InstanceK2BESLogUtils.Log.Create(TalroVo.LogName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {

            InstanceK2BESLogUtils.Log.Release(TalroVo.LogName, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {

            InstanceK2BESLogUtils.Log.Log(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {

            InstanceK2BESLogUtils.Log.LogWarning(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings go into separate child elements of the instance node, so each
            // kind keeps its own accumulated text.
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            // Uses the element name exactly as written, so any reader of these notes must look for
            // that same spelling.
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            // Only a direct child with this name is found. The first call on a node creates it
            // with an empty errorMessage attribute, so the notes end up inside the instance XML
            // itself.
            XmlNode errorNode = node.SelectSingleNode(nodeName);
            if (errorNode == null)
            {
                errorNode = node.OwnerDocument.CreateElement(nodeName);
                errorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(errorNode);
            }

            // A new message goes after earlier ones on a new line. An existing A plus message B
            // stores A, a newline, then B, while an empty attribute just takes B.
            if (errorNode.Attributes["errorMessage"] != null)
            {
                if (errorNode.Attributes["errorMessage"].InnerText != String.Empty)
                {
                    message = errorNode.Attributes["errorMessage"].InnerText + Environment.NewLine + message;
                }
            }
            errorNode.Attributes["errorMessage"].InnerText = message;
        }

    }
}
