using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Packages.Patterns.Web.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using System.IO;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Part;
using Artech.Controls;
using Artech.Architecture.Common.Objects.v2;
using GarmeLin.WorkWithDevices.Services.SmartDevices;
using GarmeLin.WorkWithDevices.ObjectModel.KBObjects;
using Artech.Common.Diagnostics;
using LanviRa.WinFormsUtils;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        #region Instance Transformations

        /// <summary>
        /// Gets the object transformation for k2beservices old instance.
        /// All this is needed because the way to calculate the name of the objects changes
        /// Basically what this function do is a mapping between the old object names and the new ones
        /// </summary>
        /// <param name="oldSettingsFile"></param>
        /// <param name="newSettingsFile"></param>
        /// <param name="oldInstanceFile"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

            // This throws if the old instance has no /instance/transaction node or no name
            // attribute. GetParentObject checks for both and returns null instead.
            string mainTransactionName = base.ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
            Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);

            //First we iterate the top levels, since each level is equivalent to a transaction associated to the main entity
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                //Gent nthe name of the level
                string trnName = levelNode.Attributes["name"].Value;
                #region Workwiths
                //Iterate the selections of the level to get the workwiths
                foreach (XmlNode gridNode in levelNode.SelectNodes("selection"))
                {
                    string newWorkWithName;
                    // The main level maps onto the work-with name computed from the new settings.
                    // Secondary levels keep their old selection name, so only the "H" prefix is
                    // added and the object name does not change.
                    if (mainTransactionName == trnName)
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    else
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);

                    // This is computed the same way as the else branch above. For secondary levels
                    // the old and new names are therefore identical.
                    string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
                    ObjectTransformation workWithTransformationObject = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    transformationList.Add(workWithTransformationObject);

                    //The grid can generate some objects, this are Excel and Report export referenced in the dropdown menu in the grid, and SDT created from MultiRow Grid
                    AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, gridNode, oldWorkWithName, newWorkWithName, mainTransactionName, true);
                }
                #endregion
                #region ExtWorkWiths
                // A level without a view node produces only work-with transformations, with no
                // entity manager and no tabs.
                XmlNode viewNode = levelNode.SelectSingleNode("view");
                if (viewNode != null)
                {
                    //Now add the main WebPanel - ex WorkWithCustomerDetail
                    string newEMName;
                    if (mainTransactionName == trnName)
                        newEMName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                    else
                        newEMName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);

                    // The entity manager follows the same rule as the work-with. The main level
                    // gets the new settings name and other levels keep "H" plus the old view name.
                    string oldEMName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
                    ObjectTransformation emTransformationObject = new ObjectTransformation("H" + oldEMName, ObjClass.WebPanel, newEMName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    transformationList.Add(emTransformationObject);

                    //Now we iterate the tabs of the current view
                    //In each tab we can have
                    // - A grid (Inside or outside of the current EM) => WorkWith 
                    // - A tabular view(Note right now tabular view has been deprecated in favor of the grid) => ParalelView
                    foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
                    {
                        //Tab with a grid
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            //In order to calculate the name of the WebPanel generated for the grid we need to get the transaction object 
                            //associated to the grid
                            XmlNode gridTrnNode = tabNode.SelectSingleNode("transaction");
                            
                            //In case of the DefaultGrid, the node transaction is not present, we need to read the base instance to obtain the values.
                            //Not very proud of this new approach but since the WizardLit tab is deprecated we need to rely on the generic grids
                            //and it is not possible to change the old instance files for DefaultGrid type tabs
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                //Load base instance
                                XmlDocument baseInstance = new XmlDocument();
                                // The base instance file is looked up next to the instance being
                                // converted, named by the tab's "baseinstance" attribute plus the
                                // ".GarroTix" extension. A missing file stops the whole
                                // conversion instead of falling back to the main transaction.
                                string baseInstancePath = Path.Combine(this.instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(baseInstancePath))
                                    baseInstance.Load(baseInstancePath);
                                else
                                    throw new ApplicationException("Default Grid instance " + baseInstancePath + "not found");

                                // This path starts at a "Pattern" root, unlike the old instance's
                                // "/instance/transaction". If the node is absent, gridTrnNode
                                // becomes null and the grid is treated as belonging to the main
                                // transaction below.
                                gridTrnNode = baseInstance.SelectSingleNode("Pattern/instance/transaction");

                            }

                            // The grid's own transaction is used only to build the new
                            // subordinated name. When none is found, the main transaction is used
                            // in its place.
                            string gridTrnName = string.Empty;
                            Transaction gridTrnObject = null;
                            if (gridTrnNode != null)
                            {
                                gridTrnName = base.ConvertReferenceToName(gridTrnNode.Attributes["name"].Value);
                                gridTrnObject = GetTransactionObject(gridTrnName);
                            }
                            else
                            {
                                gridTrnName = mainTransactionName;
                                gridTrnObject = mainTransactionObject;
                            }

                            string newSubWorkWithName = string.Empty;
                            // The new settings name is used only when the tab's wcname still
                            // equals the name the old settings would have computed. A renamed web
                            // component keeps its own name with the "H" prefix, so user renames
                            // survive the conversion.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, gridTrnName) == tabNode.Attributes["wcname"].Value)
                            {
                                //It means this object exists into the new settings file
                                newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, gridTrnObject.Name);
                            }
                            else
                            {
                                // Old generated web panels carry an "H" prefix in front of the
                                // configured name. Both sides of the mapping must use it, or the
                                // lookup of the existing object fails.
                                newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
                            }
                            ObjectTransformation subWorkWithTransformationObject = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformationList.Add(subWorkWithTransformationObject);

                            //The grid can generate some objects, this are Excel and Report export, referenced in the dropdown menu in the grid
                            AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode tabularViewTrnNode = tabNode.SelectSingleNode("transaction");
                            // A Tabular tab without a transaction node is treated as the General
                            // component of the main transaction.
                            if (tabularViewTrnNode != null) //Paralel view
                            {
                                string tabularViewTrnName = base.ConvertReferenceToName(tabularViewTrnNode.Attributes["name"].Value);
                                Transaction tabularViewTrnObject = GetTransactionObject(tabularViewTrnName);

                                //Only process the tabular as paralel view when it is not the main transaction
                                if (tabularViewTrnName != mainTransactionName)
                                {
                                    string newParalelViewName = string.Empty;
                                    // Unlike the other lookups, this one does not read the old
                                    // settings file. The paralel name is derived only from the two
                                    // transaction names.
                                    string paralelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, tabularViewTrnName);
                                    if (tabNode.Attributes["wcname"].Value == paralelName)
                                    {
                                        //It means this object exists into the new settings file
                                        newParalelViewName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, tabularViewTrnObject.Name);
                                    }
                                    else
                                    {
                                        newParalelViewName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    ObjectTransformation paralelTransformationObject = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelViewName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
                                    transformationList.Add(paralelTransformationObject);

                                }
                                else
                                { //General
                                    string newGeneralName = string.Empty;
                                    // This compares against mainTransactionName, as the
                                    // no-transaction branch below does. Both
                                    // are reached only when the tab's transaction is the main one.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        //It means this object exists into the new settings file
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                    }
                                    else
                                    {
                                        newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    ObjectTransformation generalTransformationObject = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                    transformationList.Add(generalTransformationObject);
                                }
                            }
                            else
                            {
                                string newGeneralName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    //It means this object exists into the new settings file
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
                                }
                                else
                                {
                                    newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                ObjectTransformation generalTransformationObject = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
                                transformationList.Add(generalTransformationObject);
                            }
                            
                        }
                    }
                }
                #endregion
            } //end level foreach
            return transformationList;

        }

        /// <summary>
        /// Adds a grid object transformation.
        /// Generates a transformation for the calculated names of the generated objects for the grids on the instance files, 
        /// this objects include the export objects and the report objects
        /// </summary>
        /// <param name="transformationList">The transformation list.</param>
        /// <param name="oldSettingsFile">The old settings file.</param>
        /// <param name="newSettingsFile">The new settings file.</param>
        /// <param name="gridNode">The grid node.</param>
        /// <param name="oldGridName">Old name of the grid.</param>
        /// <param name="newGridName">New name of the grid.</param>
        /// <param name="mainTransactionName">Name of the main transaction.</param>
        /// <param name="isWorkWith">if set to <c>true</c> [is work with].</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            //Excel report action
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // For a work-with, the old export name comes from the main transaction. For a
                // subordinated grid, it comes from the grid's web component name. The new name is
                // always derived from the new grid name.
                if (isWorkWith)
                {
                    // Old Excel exports carry a "P" prefix and old printed reports carry an "R"
                    // prefix. Both are mapped as procedures.
                    ObjectTransformation excelTransformation = new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export);
                    transformationList.Add(excelTransformation);
                }
                else
                {
                    ObjectTransformation excelTransformation = new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export);
                    transformationList.Add(excelTransformation);
                }
            }

            //Report Report action
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    ObjectTransformation reportTransformation = new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report);
                    transformationList.Add(reportTransformation);
                }
                else
                {
                    ObjectTransformation reportTransformation = new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report);
                    transformationList.Add(reportTransformation);
                }
            }

            //SDT Multirow action
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                //MultiRow is declared in the grid
                ObjectTransformation multiRowExportTransformation = new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT);
                transformationList.Add(multiRowExportTransformation);
            }

        }
        #endregion
        #region Object Transformations
        /// <summary>
        /// Gets the object transformation from new instance.
        /// No transformations are calculated from the new instance.
        /// </summary>
        /// <param name="oldSetttingsFile">The old setttings file.</param>
        /// <param name="newSettingsFile">The new settings file.</param>
        /// <param name="oldInstanceFile">The old instance file.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            // Returning null tells the caller that no transformations apply. A caller must not
            // iterate the result without checking for null.
            return null;
        }
        #endregion
    }



    partial class TalroVo : PatternImportHelper
    {

        #region Protected Variables
        /// <summary>
        /// This holds the old settings file for the whole class. It is null until
        /// FindOldSettingsFile has run, so GetBaseImagePath depends on that order.
        /// </summary>
        protected XmlDocument oldSettingsFile; // traigo en una variable de clase el archivo de settings. 

        #endregion

        #region Overrides

        /// <summary>
        /// Gets the instance version. 
        /// This method tells from wich instance version of the page the importer can convert to the current setting version
        /// </summary>
        /// <value>The instance version.</value>
        public override Version InstanceVersion
        {
            // Version 10.80 is the instance version this importer accepts as its conversion
            // source.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // We support conversion from EntityServices 10.0 - 80
                return new Version(10, 80);
            }
        }

        /// <summary>
        /// Sets the main model (transaction) and the base module for the pattern instance based in the old instance data
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="baseModeule">The base modeule.</param>
        /// <param name="oldInstanceFile">The old instance file.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            // I get the transaction that is written in the instance file..
            XmlElement mainTransactionElement = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;

            // These per-instance fields are reset before the early returns. A call that returns
            // null therefore still clears the auto-link state and sets the model.
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();

            this.currentModel = model;

            // Returning null here, instead of throwing, signals that the instance has no usable
            // parent transaction.
            if (mainTransactionElement == null)
                return null;

            string mainTransactionName = mainTransactionElement.GetAttribute("name");
            if (string.IsNullOrEmpty(mainTransactionName))
                return null;

            // References in the instance are turned into plain object names before the transaction
            // lookup.
            mainTransactionName = ConvertReferenceToName(mainTransactionName);

            this.mainTransactionName = mainTransactionName;
            this._mainTransactionObject = GetTransactionObject(this.mainTransactionName);
            mainTransactionInKBName = GetTransactionInKBModelName(this._mainTransactionObject);

            // The base transaction is the main transaction itself. The returned key and the
            // instance to append both use this name.
            string baseTransactionName = mainTransactionName;

            this.patternInstanceToAppend = GetPatternInstanceToAppend(baseTransactionName);

            // Si llegue hasta aca.. le digo que me devuelva la transaccion base..
            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(baseTransactionName));


        }

        /// <summary>
        /// Gets the pattern instance to append.
        /// If the model has an instance file for this pattern, returns the instance object for be appended in case of a new model
        /// </summary>
        /// <param name="trnName">Name of the TRN.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction trn = (Transaction)this._mainTransactionObject;
            // The trnName argument is not used. The instance is looked up from the main
            // transaction that GetParentObject stored, so that method must run first.
            return (PatternInstance)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetPatternInstance(trn);

        }

        #endregion

        #region Events for Loading Old Settings File
        /// <summary>
        /// Loads the old settings file from the instance base path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            // Ubico la ruta del archivo..
            string pathInstanceFile = Path.Combine(this.instanceBasePath, "garrotix.config");

            // Reviso que exista o , sino, de excepcion.
            if (!File.Exists(pathInstanceFile))
            {
                // The settings file must be named garrotix.config and sit in the instance
                // base path. Without it, old object names cannot be computed, so the conversion
                // stops.
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + this.instanceBasePath);
            }

            // cargo el archvio
            this.oldSettingsFile = new XmlDocument();
            this.oldSettingsFile.Load(pathInstanceFile);

        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBaseImagePath()
        {
            // This throws if the Config/ImagePath node is missing or if the settings have not been
            // loaded yet.
            XmlNode imagePath = this.oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath");
            return imagePath.InnerText;
        }

        #endregion

        #region Log
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateLog()
        {
            // The log is keyed by the instance log name. ReleaseLog must use the same name to
            // close it.
            Pattern.Log.CreateLog(GetInstanceLogName());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseLog()
        {
            Pattern.Log.ReleaseLog(GetInstanceLogName(), true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            Pattern.Log.Debug(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            Pattern.Log.Warning(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            // Errors and warnings are written into the instance XML itself, under a child element
            // with a fixed name, so they travel with the converted instance.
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
            // The message element is reused when it exists. Repeated messages for the same node
            // collect in one element instead of adding duplicates.
            XmlNode messageNode = node.SelectSingleNode(nodeName);
            if (messageNode == null)
            {
                messageNode = node.OwnerDocument.CreateElement(nodeName);
                node.AppendChild(messageNode);
            }
            // A missing or empty errorMessage gets the message alone. An existing one gets the new
            // message appended after a newline, so earlier messages are kept.
            if (messageNode["errorMessage"] == null)
            {
                messageNode.CreateCDataNode("errorMessage", message);
            }
            else if (string.IsNullOrEmpty(messageNode["errorMessage"].InnerText))
            {
                messageNode["errorMessage"].CreateCDataNode(message);
            }
            else
            {
                messageNode["errorMessage"].CreateCDataNode(messageNode["errorMessage"].InnerText + Environment.NewLine + message);
            }
        }
        #endregion
    }
}
