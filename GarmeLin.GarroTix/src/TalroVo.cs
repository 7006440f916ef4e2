/*
 * Converts an instance document of an older version of the pattern into the newer K2BES-based
 * format inside a GeneXus knowledge base. GetParentObject runs first: it stores the model,
 * resolves the main transaction (by its instance name, then with a "T" prefix) and finds any
 * pattern instance already attached to it. ConvertDocument then reads the old settings file,
 * builds old-to-new object name pairs, renames KB objects, and rewrites the instance XML. The
 * rewrite runs global replacements, then per-level conversion, then post-conversion passes, and
 * finally merges nodes from the existing instance. PostConvertInstance copies the business entity,
 * activity naming and attribute link data gathered during conversion onto the main transaction.
 * Most methods read instance fields set by earlier calls, so that call order has to hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Parser;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.IO;
using Artech.Common.Collections;
using System.IO;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using Artech.Architecture.UI.Framework.Services;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds the state of one conversion in fields: the model, the main transaction, the instance
    /// folder, the old settings document, the dummy web panel and the collected link settings.
    /// Several public helpers can only be called after GetParentObject and ConvertDocument have set
    /// those fields.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Receives the keys of old view and tabular web panels as ConvertLevelNode and
        /// ConvertTabularNode process them. The collection lives for the lifetime of this helper
        /// object.
        /// </summary>
        private readonly BaseCollection<KBObjectNameKey> obsoleteObjects = new BaseCollection<KBObjectNameKey>();
        /// <summary>
        /// Records the SDT names that ChangeVariableDefinition resolved to domains. UpdateUserCode
        /// then rewrites calls written as that name followed by "()" to a bare "()". For example,
        /// with "Amount" recorded, "&amp;v = Amount()" becomes "&amp;v = ()", while "MyAmount()" is
        /// left alone because of the word-character lookbehind.
        /// </summary>
        private readonly BaseCollection<string> sdtConvertedToDomain = new BaseCollection<string>();

        /// <summary>
        /// Hands the K2BES pattern definition to the base import helper. No other setup happens
        /// here; all conversion state is set later by GetParentObject and ConvertDocument.
        /// </summary>
        public TalroVo() : base(K2BESPattern.Definition)
        { 
        
        }

        public override Version InstanceVersion
        {
            get { return new Version(10, 80); }
        }

        /// <summary>
        /// Reads the name of /instance/transaction and returns a Transaction key built from that
        /// name as written in the instance. It returns null when the node or the name is missing.
        /// As side effects it resets the collected auto-link list, stores the model and resolves
        /// the main transaction object and the instance to append. ConvertDocument and
        /// PostConvertInstance depend on all of these.
        /// </summary>
        public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement transactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
            // Starts a fresh list for this instance. ConvertTabularNode adds to it and
            // PostConvertInstance reads it, so the list has to exist before either of them runs.
            _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            // Must be set before GetTransactionObject below, because that lookup and every later
            // KB query use currentModel.
            currentModel = model;
            if (transactionNode != null)
            {
                string trnName = transactionNode.GetAttribute("name");
                if (!string.IsNullOrEmpty(trnName))
                {
                    trnName = ConvertReferenceToName(trnName);
                    mainTransactionName = trnName;

                    // The transaction is looked up by the name in the instance first and then with
                    // a "T" prefix. mainTransactionInKBName keeps whichever name was found in the
                    // KB (none when neither is: the import then reports the object missing).
                    _mainTransactionObject = GetTransactionObject(mainTransactionName);

                    // Stays null when neither name exists in the KB.
                    // UpdateTransactionNodeProperties compares it with mainTransactionName to
                    // decide whether to write the KB name into the converted transaction node.
                    mainTransactionInKBName = _mainTransactionObject?.Name;

                    // Looks up the existing instance from _mainTransactionObject, which was
                    // assigned just above; the trnName argument itself is not read.
                    patternInstanceToAppend = GetPatternInstanceToAppend(trnName);

                    // The key carries the name as it appears in the instance, not the "T"-prefixed
                    // KB name that GetTransactionObject may have found.
                    return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
                }
            }

            return null;
        }

        /// <summary>
        /// Asks the K2B entity services for the pattern instance of the already resolved main
        /// transaction. The result can be null, and ConvertDocument only merges nodes when it is
        /// not.
        /// </summary>
        public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction mainTransaction = _mainTransactionObject;
            return K2BPattern.EntityServices.Instance.GetInstance(mainTransaction);
        }

        /// <summary>
        /// Main transaction name from the instance, with the reference format removed. Levels are
        /// compared against it to tell the main level from the others.
        /// </summary>
        private string mainTransactionName;
        /// <summary>
        /// Name under which the transaction really exists in the KB. It may be the "T"-prefixed
        /// form of mainTransactionName, or null when neither name exists.
        /// </summary>
        private string mainTransactionInKBName;
        /// <summary>
        /// Pattern instance already stored on the main transaction. Its workWith and entityManager
        /// nodes are merged into the converted document at the end of ConvertDocument.
        /// </summary>
        private PatternInstance patternInstanceToAppend;
        /// <summary>
        /// Model used for every KB lookup and object creation in this class.
        /// </summary>
        private KBModel currentModel;

        /// <summary>
        /// Main transaction resolved in GetParentObject. Its root primary key and description
        /// attribute drive parameter checks, description warnings and code rewriting.
        /// </summary>
        private Transaction _mainTransactionObject;
        /// <summary>
        /// Attribute link and autolink settings taken from the general tab. PostConvertInstance
        /// writes them onto the main transaction's attributes.
        /// </summary>
        private BaseCollection<AutoLinkTransactionAttribute> _autoLinkTransactionAttribute;

        /// <summary>
        /// Builds the list of old-to-new names for every web panel, procedure and SDT the old
        /// instance generated. Each level's selection yields a work-with, and its view yields an
        /// entity manager plus one entry per tab. Old names are "H" plus the name from the old
        /// settings. The main level maps to names from the new settings; other levels keep the "H"
        /// plus old-config name, so their old and new names are equal.
        /// </summary>
        public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, 
            PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> objectTransformationList = new BaseCollection<ObjectTransformation>();
            // Requires the instance to have /instance/transaction with a name attribute; otherwise
            // the chained dereference throws. The name found here is compared against level names.
            string mainTrnNameInSettings = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

            // Resolved with the "T" fallback. Its KB Name, not the instance name, is what the
            // new-settings lookups receive.
            Transaction mainTrnObject = GetTransactionObject(mainTrnNameInSettings);

            // Visits every level element in the document. Each one may contribute entries from its
            // selection children and from its single view child.
            foreach (XmlNode currentLevel in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelName = currentLevel.Attributes["name"].Value;

                foreach (XmlNode gridNode in currentLevel.SelectNodes("selection"))
                {
                    string newWorkWithName = "";

                    // Only the main level takes its new name from the new settings. For any other
                    // level the new name is the same "H"-prefixed old-config name as the old name,
                    // so ConvertDocument finds the target already taken and does not rename it.
                    if (mainTrnNameInSettings == levelName)
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTrnObject.Name);
                    else
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    
                    string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    
                    ObjectTransformation wrokWith = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newWorkWithName
                        , ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
                    objectTransformationList.Add(wrokWith);

                    // Passes the old selection name without "H" and isWorkWith true, so
                    // AddGridObjectTransformation names the old export and report procedures after
                    // the level.
                    AddGridObjectTransformation(objectTransformationList, oldSettingsFile, newSettingsFile, gridNode, oldWorkWithName,
                        newWorkWithName, levelName, true);
                }

                // A level has at most one view used here. Its absence simply means no entity
                // manager and no tab entries for that level.
                XmlNode entityManagerNode = currentLevel.SelectSingleNode("view");
                if (entityManagerNode != null)
                {
                    string newEntityManagerName = "";

                    if (mainTrnNameInSettings == levelName)
                        newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTrnObject.Name);
                    else
                        newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    string oldEntintyManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    ObjectTransformation entityManager = new ObjectTransformation("H" + oldEntintyManagerName, ObjClass.WebPanel, newEntityManagerName
                        , ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
                    objectTransformationList.Add(entityManager);

                    foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                    {
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode relatedTransactionNode = tabNode.SelectSingleNode("transaction");
                            // A DefaultGrid tab takes its transaction from a separate base
                            // instance file, named by its baseinstance attribute plus ".GarroTix"
                            // under instanceBasePath. A missing file throws. instanceBasePath is
                            // set by ConvertDocument, so this method depends on being called from
                            // there.
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument defaultGridInstanceDocument = new XmlDocument();
                                string defaultGridInstancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(defaultGridInstancePath))
                                {
                                    defaultGridInstanceDocument.Load(defaultGridInstancePath);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + "not found");
                                }
                                relatedTransactionNode = defaultGridInstanceDocument.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string relatedTrnName = string.Empty;
                            string newRelatedTrnName = string.Empty;

                            Transaction tabTrnObj = null;

                            // With no transaction node the tab is treated as belonging to the main
                            // transaction, both for the config lookup and for the new-settings
                            // name.
                            if (relatedTransactionNode != null)
                            {
                                relatedTrnName = ConvertReferenceToName(relatedTransactionNode.Attributes["name"].Value);
                                tabTrnObj = GetTransactionObject(relatedTrnName);
                            }
                            else
                            {
                                relatedTrnName = mainTrnNameInSettings;
                                tabTrnObj = mainTrnObject;                           
                            }

                            // When the tab's wcname equals the default sub work-with name the old
                            // config gives for this pair of transactions, the new name comes from
                            // the new settings. Otherwise the custom name is kept with an "H"
                            // prefix. For example, a custom wcname "X" maps "HX" to "HX".
                            if(GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTrnNameInSettings, relatedTrnName) == tabNode.Attributes["wcname"].Value)
                                newRelatedTrnName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTrnObject.Name, tabTrnObj.Name);
                            else
                                newRelatedTrnName = "H" + tabNode.Attributes["wcname"].Value;
                                
                            ObjectTransformation subWorkWith = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value,
                                ObjClass.WebPanel, newRelatedTrnName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            objectTransformationList.Add(subWorkWith);

                            // Grid tabs pass the main transaction name as levelName and isWorkWith
                            // false, so their export and report names are derived from the tab's
                            // wcname instead.
                            AddGridObjectTransformation(objectTransformationList, oldSettingsFile, newSettingsFile, tabNode,
                                tabNode.Attributes["wcname"].Value, newRelatedTrnName, mainTrnNameInSettings, false);                           
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode relatedTransactionNode = tabNode.SelectSingleNode("transaction");
                            if (relatedTransactionNode != null)
                            {
                                string relatedTrnName = ConvertReferenceToName(relatedTransactionNode.Attributes["name"].Value);
                                Transaction tabTrnObj = GetTransactionObject(relatedTrnName);

                                // A tabular tab bound to another transaction becomes a parallel
                                // component; one bound to the main transaction becomes the general
                                // component.
                                if (relatedTrnName != mainTrnNameInSettings)
                                {
                                    string newPTName = string.Empty;
                                    // Unlike the other config lookups, this one does not receive
                                    // the old settings document, only the two transaction names.
                                    string ptName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTrnNameInSettings, relatedTrnName);

                                    if (tabNode.Attributes["wcname"].Value == ptName)
                                        newPTName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTrnObject.Name, tabTrnObj.Name);
                                    else
                                        newPTName = "H" + tabNode.Attributes["wcname"].Value;

                                    objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value,
                                        ObjClass.WebPanel, newPTName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string newGeneralName = string.Empty;

                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTrnNameInSettings) == tabNode.Attributes["wcname"].Value)
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTrnObject.Name);
                                    else
                                        newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                        
                                    objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value,
                                        ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                // A tabular tab without a transaction node is handled like one
                                // bound to the main transaction and maps to the general component.
                                string newGeneralName = string.Empty;

                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTrnNameInSettings) == tabNode.Attributes["wcname"].Value)
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTrnObject.Name);
                                else
                                    newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                    
                                objectTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value,
                                    ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }
                        }
                    }
                }
            }

            return objectTransformationList;
        }

        /// <summary>
        /// Adds the export ("P" prefix), report ("R" prefix) and multi-row SDT transformations for
        /// a grid, according to which standard actions the grid node has. A work-with grid names
        /// its old export and report after its level. Other grids use the old grid name.
        /// </summary>
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile,
            PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string levelName, bool isWorkWith)
        {
            // Only grids whose actions include the standard "Excel" report action get an export
            // entry, mapping the old "P"-prefixed procedure to the export name derived from the
            // new grid name.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, levelName),
                        ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName)
                            , ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName),
                        ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName)
                            , ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }
            // Likewise, the standard "Print" action maps the old "R"-prefixed report procedure to
            // the new report name.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, levelName),
                        ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName),
                        ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }
            // The multi-row SDT keeps the "SDT" suffix on both sides. Its new base is the new grid
            // name with the helper's web panel prefix removed. ConvertDocument also sets the
            // collection item name to NewName plus "Item" when it renames an SDT.
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT
                        , GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

        public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(XmlDocument oldSetttingsFile,
            PatternSettings newSettingsFile, XmlDocument oldInstanceFile)
        {
            return null;
        }

        /// <summary>
        /// Loads garrotix.config from instanceBasePath into oldSettingsFile, and throws when the
        /// file is absent. It must run after instanceBasePath is set and before any
        /// GeneXus90ConversionHelper lookup that reads the old settings.
        /// </summary>
        protected void FindOldSettingsFile()
        {
            string settingsFile = Path.Combine(instanceBasePath, "garrotix.config");

            if (!File.Exists(settingsFile))
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }
            oldSettingsFile = new XmlDocument();
            oldSettingsFile.Load(settingsFile);
        }

        /// <summary>
        /// Folder of the instance being converted, cut right after "Templates" when that word
        /// appears past the start. Base-instance files, the old settings file and the image
        /// fallback path are all resolved under it.
        /// </summary>
        private string instanceBasePath;
        /// <summary>
        /// Old settings document. It is loaded once per ConvertDocument call and read by every
        /// old-config name lookup and by GetBaseImagePath.
        /// </summary>
        private XmlDocument oldSettingsFile;
        /// <summary>
        /// Web panel named K2BConversionDummyObject that stands in for missing link targets and
        /// missing user-defined tab objects, so the converted instance still references an existing
        /// object.
        /// </summary>
        private KBObject _dummyWebPanelObject;

        /// <summary>
        /// Returns the inner XML of Config/ImagePath under the settings root. A missing element
        /// throws. GetFileSource combines this value with both the KB image path and
        /// instanceBasePath.
        /// </summary>
        protected string GetBaseImagePath()
        {
            return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerXml;
        }

        #region Logs

        /// <summary>
        /// Opens the pattern conversion output section. ReleaseLog closes it at the end of
        /// ConvertDocument, and every Log and LogWarning line in between falls inside it.
        /// </summary>
        private void CreateLog()
        {
            CommonServices.Output.StartSection(LanviRa.Resources.Messages.PatternInstanceConversionSection);
        }

        private void ReleaseLog()
        {
            CommonServices.Output.EndSection(LanviRa.Resources.Messages.PatternInstanceConversionSection, true);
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
        /// Uses the same element name that FixPatternInstanceToAppend skips when it clears old
        /// nodes, so error notes survive that cleanup.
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
        /// Writes the message into the instance XML itself, as an errorMessage attribute on a child
        /// element of the given node; the element is created on first use. Later messages on the
        /// same node are appended after a newline. For example, "A" followed by "B" stores "A", a
        /// newline, then "B".
        /// </summary>
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode logNode = node.SelectSingleNode(nodeName);
            if (logNode == null)
            {
                logNode = node.OwnerDocument.CreateElement(nodeName);
                logNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(logNode);
            }
            // A freshly created attribute has an empty value, so the first message is stored as is
            // instead of being preceded by a newline.
            if (logNode.Attributes["errorMessage"].Value == null || logNode.Attributes["errorMessage"].Value == string.Empty)
            {
                logNode.Attributes["errorMessage"].Value = message;
            }
            else
            {
                logNode.Attributes["errorMessage"].Value = logNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
            }
        }
        #endregion Logs

        /// <summary>
        /// Runs the whole document conversion. It sets the base path, loads the old settings,
        /// renames KB objects, ensures the dummy web panel, validates and globally rewrites the
        /// XML, converts and dissolves each level, runs the post-conversion passes, and merges
        /// nodes from the existing instance. It relies on GetParentObject having set currentModel,
        /// the main transaction fields and patternInstanceToAppend.
        /// </summary>
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Filename);
            // Cuts the path just after "Templates", whose length is 9. For example,
            // "Work\Templates\Customer" gives index 5 and keeps the first 14 characters,
            // "Work\Templates". A match at index 0 leaves the path unchanged.
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
            }
            XmlDocument instanceFile = oldInstanceFile.Document;
            CreateLog();
            Log("Converting instance: " + oldInstanceFile.Filename);

            // The settings must be loaded before the transformation list is built, because every
            // old-name lookup reads oldSettingsFile.
            FindOldSettingsFile();
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Get(currentModel), oldInstanceFile);

            #region obects renaming
            foreach (ObjectTransformation objTransformation in objectTransformationList)
            {
                KBObject obj = KBObject.Get(currentModel, objTransformation.OldType, new QualifiedName(objTransformation.OldName));
                // An object is renamed only when it exists under its old name and nothing of the
                // same class already holds the new name. Pairs whose old and new names are equal
                // are therefore skipped.
                if (obj != null && KBObject.Get(currentModel, objTransformation.OldType, new QualifiedName(objTransformation.NewName)) == null)
                {
                    obj.Name = objTransformation.NewName;
                    if (objTransformation.OldType == ObjClass.SDT)
                    {
                        (obj as SDT).SDTStructure.Root.CollectionItemName = objTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objTransformation.OldName + " to " + objTransformation.NewName);
                    // Each rename is saved straight away. These KB changes are made before any XML
                    // validation, so a later exception does not undo them.
                    obj.Save();
                }
            }
            #endregion

            #region create dummy object
            // The dummy web panel is created once per KB, with empty events and rules and marked
            // as a web component. Later conversions reuse the existing one.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "K2BConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                _dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
                _dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }
            #endregion

            // Throws when a referenced domain does not exist. Because it runs before the global
            // replacements, the instance XML is still untouched when it fails.
            GlobalPreInstanceValidation(instanceFile);
            // Runs before GlobalReplacement so that gxobject values are still in their old form
            // here; ConvertActions later turns them into references.
            ObjectsInActionsUpdate(instanceFile.DocumentElement, objectTransformationList);
            GlobalReplacement(instanceFile);

            XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
            // Moves the instance-level properties onto the transaction node and renames that
            // node's name attribute to transaction. This has to happen before levels are
            // converted, because their workWith and entityManager nodes are appended to it.
            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // Each level is converted, then its renamed workWith and entityManager children are
            // moved under the transaction node, and the level element is removed from the
            // instance.
            foreach (XmlElement currentLevel in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, currentLevel, Path.GetFileNameWithoutExtension(oldInstanceFile.Filename));

                XmlNode workWithNode = currentLevel.SelectSingleNode("workWith");
                XmlNode entityManagerNode = currentLevel.SelectSingleNode("entityManager");
                if (workWithNode != null)
                {
                    transactionNode.AppendChild(workWithNode);
                }
                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);

                    XmlNode descriptionAttribute = currentLevel.SelectSingleNode("descriptionAttribute");
                    // Only checks when both the instance and the transaction define a description
                    // attribute. A mismatch becomes a warning written into the transaction node;
                    // it does not change the value.
                    if (descriptionAttribute != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, string.Format(
                            "Description attribute in instance:{0} is different from transaction description attribute {1}",
                            descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else
                {
                    // A level without a view gets a minimal entity manager with just a General
                    // component, and only when it is the main level.
                    if (mainTransactionName == currentLevel.Attributes["name"].Value)
                    {
                        /* Generate only if mainlevel*/
                        transactionNode.AppendChild(GenerateSingleEntityManager(currentLevel));
                    }
                }
                RemoveElements(currentLevel, "descriptionAttribute");
                instanceNode.RemoveChild(currentLevel);
            }
            // Renames actions called Insert, Update, Delete and Display after the levels are
            // dissolved, so the renamed actions and their event code are found wherever they now
            // sit.
            PostActionConversionFixReservedWords(instanceNode);

            RemoveElements(instanceFile.DocumentElement, "//view");
            RemoveElements(instanceFile.DocumentElement, "//prompt");

            RemoveEmptyAttributes(instanceFile.DocumentElement, "//*");
            // Post-conversion passes work on the final layout, with workWith, entityManager and
            // tab element names already in place.
            PostConversionMain(instanceFile, objectTransformationList);

            // Removes from the existing KB instance the transaction children that came from this
            // same old file or carry no origin tag. Only nodes from other old files, plus log
            // nodes, are left to merge.
            FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Filename));
            if (patternInstanceToAppend != null)
            {
                XmlDocument oldInstance = patternInstanceToAppend.PatternPart.RootElement.InstancePart.ToXmlDocument();

                XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

                // Nodes from the existing instance are inserted before the first converted
                // workWith, or appended when there is none, so the existing ones come first.
                foreach (XmlElement workWith in oldInstance.DocumentElement.SelectNodes("//workWith"))
                {
                    if (workWithNode == null)
                    {
                        transactionNode.AppendChild(instanceFile.ImportNode(workWith, true));
                    }
                    else
                    {
                        transactionNode.InsertBefore(instanceFile.ImportNode(workWith, true), workWithNode);
                    }
                }

                foreach (XmlElement entityManger in oldInstance.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (entityManagerNode == null)
                    {
                        transactionNode.AppendChild(instanceFile.ImportNode(entityManger, true));
                    }
                    else
                    {
                        transactionNode.InsertBefore(instanceFile.ImportNode(entityManger, true), entityManagerNode);
                    }
                }

                // A transaction that already had "Apply ES Style" in the existing instance keeps
                // that value in the converted node.
                XmlNode oldTransactionNode = oldInstance.SelectSingleNode("//transaction");
                if (oldTransactionNode != null)
                {
                    if (oldTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
                    {
                        transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                    }
                }
            }
            ReleaseLog();
        }

        /// <summary>
        /// Keeps log elements and elements whose ConvertedFrom90InstanceName names a different old
        /// file, comparing case-insensitively. All other children are removed. For file "Customer",
        /// a child tagged "customer" and an untagged child are removed, while one tagged "Invoice"
        /// stays.
        /// </summary>
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend ==  null)
                return;

            var transactionNodeInKb = patternInstanceToAppend.PatternPart.RootElement.SelectSingleElement("transaction");

            if (transactionNodeInKb == null)
                return;
            // Removals are collected first and applied afterwards so that the Children collection
            // is not changed while it is being enumerated.
            var elementsToRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement instanceElement in transactionNodeInKb.Children)
            {
                if (instanceElement.Name == "GeneXus90ErrorToFixInConversion" || instanceElement.Name == "GeneXus90WaringInConversion")
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(Convert.ToString(instanceElement.Attributes["ConvertedFrom90InstanceName"]))  
                    && Convert.ToString(instanceElement.Attributes["ConvertedFrom90InstanceName"]).ToLowerInvariant() != instanceFileName.ToLowerInvariant() )
                {
                    continue;
                }
             
                elementsToRemove.Add(instanceElement);
            }

            foreach (var element in elementsToRemove)
            {
                transactionNodeInKb.Children.Remove(element);
            }

        }

        /// <summary>
        /// Visits both plain actions and actions inside combo actions, before ConvertActions
        /// renames the latter to actionInCombo.
        /// </summary>
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action")) 
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action")) 
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        /// <summary>
        /// Leaves the gxobject alone when a web panel, transaction or procedure with that name
        /// exists. Otherwise it tries, in order, a case-insensitive match in the transformation
        /// list, the name with "View" replaced by "EntityManager", and then with "WW" and
        /// "EntityManager" given a "T" suffix. When all of these fail, a warning is logged and an
        /// error note is written into the node that owns the actions.
        /// </summary>
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            //check gxObject into actions element
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string gxObjectRefeSRC = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                //if gxobject is in the new instance, don't look for in old tranformation list 
                if (gxObjectRefeSRC != string.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectRefeSRC)) == null
                    && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObjectRefeSRC)) == null 
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectRefeSRC)) == null
                    && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectRefeSRC)) == null)
                { 
                    //Then object name might be in oldobjectTransformationList
                    bool objectInList = false;
                    // Every matching entry is applied, so when several old names match, the last
                    // entry's NewName is the one left in place.
                    foreach (ObjectTransformation objTransform in objectTransformationList)
                    {
                        if (objTransform.OldName.ToLower() == gxObjectRefeSRC.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objTransform.NewName;
                            objectInList = true;
                        }
                    }
                    if (!objectInList)
                    {
                        //fix list in View convertion
                        gxObjectRefeSRC = gxObjectRefeSRC.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectRefeSRC)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = gxObjectRefeSRC;

                        }
                        else
                        {
                            //if object is not found, 9.0 instance might be from older version of 
                            //templates without WW
                            gxObjectRefeSRC = gxObjectRefeSRC.Replace("WW", "WWT");
                            gxObjectRefeSRC = gxObjectRefeSRC.Replace("EntityManager", "EntityManagerT");
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectRefeSRC)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = gxObjectRefeSRC;

                            }
                            else
                            {
                                string message = "Object " + gxObjectRefeSRC + "referenced in property GXObject does not exists. Action "
                                    + actionNode.Attributes["name"].Value + ".";
                                LogWarning(message);
                                LogInstanceError(actionNode.ParentNode.ParentNode, message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites both the begin and the end code of every event or sub. It passes the node that
        /// owns the events element so UpdateUserCode can tell whether the code belongs to a
        /// workWith.
        /// </summary>
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement events in documentElement.SelectNodes("//eventOrSub"))
            {
                if (events.Attributes["beginCode"] != null)
                {
                    events.Attributes["beginCode"].Value = UpdateUserCode(events.Attributes["beginCode"].Value, objectTransformationList, events.ParentNode.ParentNode);
                }
                if (events.Attributes["endCode"] != null)
                {
                    events.Attributes["endCode"].Value = UpdateUserCode(events.Attributes["endCode"].Value, objectTransformationList, events.ParentNode.ParentNode);
                }
            }
        }

        /// <summary>
        /// Applies fixed text replacements, then strips the domain-converted SDT calls, then
        /// replaces every old object name with its new name. Order matters: "RptControlExcel" is
        /// replaced before "RptControl", otherwise it would turn into "ReportExcel". The
        /// object-name pass is plain substring replacement, so an old name inside a longer
        /// identifier changes too.
        /// </summary>
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            string changedCode = code.Replace("RptControlExcel", "Export");
            changedCode = changedCode.Replace("RptControl", "Report");
            changedCode = changedCode.Replace("K2BRefresh", "Refresh");
            changedCode = changedCode.Replace("NewControl", "Insert");
            changedCode = changedCode.Replace("Grid1", "Grid");
            changedCode = changedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            changedCode = changedCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            changedCode = changedCode.Replace("TopCompoment", "WebComponentTop");
            changedCode = changedCode.Replace("BottomCompoment", "WebComponentBottom");

            // Only workWith code gets "K2BPgmDesc" renamed, because the parent node's local name
            // is checked.
            if (parentNode.LocalName == "workWith")
            {
                changedCode = changedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            foreach (string sdtName in sdtConvertedToDomain)
            {
                changedCode = Regex.Replace(changedCode, @"(?<!\w)" + Regex.Escape(sdtName) + @"\(\)", "()");
            }

            foreach (ObjectTransformation obj in objectTransformationList)
            {
                changedCode = changedCode.Replace(obj.OldName, obj.NewName);
            }

            changedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(changedCode, ParserType.Events);
            return changedCode;
        }

        /// <summary>
        /// Runs the post-conversion passes in a fixed sequence: links, shared user-code rewriting,
        /// primary-key attributes turned into variables in entity manager code, extended tabs, and
        /// finally paging properties.
        /// </summary>
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        /// <summary>
        /// For each entity manager events node that has both a LoadAllTabs sub and a
        /// SetWebComponent sub, the SetWebComponent code is injected into LoadAllTabs. The
        /// SetWebComponent sub is then deleted. Nothing changes when either sub is missing, and the
        /// sub is kept when LoadAllTabs has no end code.
        /// </summary>
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            //Only entity manager view has extended tabs 
            foreach (XmlElement entityManagerView in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabs = GetSubCodeBySubName("LoadAllTabs", entityManagerView);
                XmlElement webComponent = GetSubCodeBySubName("SetWebComponent", entityManagerView);

                if (loadAllTabs != null && webComponent != null)
                {
                    string webComponentCode = string.Empty;
                    if (webComponent.Attributes["beginCode"] != null)
                    {
                        webComponentCode += webComponent.Attributes["beginCode"].Value;
                    }
                    if (webComponent.Attributes["endCode"] != null)
                    {
                        // A newline is inserted between begin and end code only when begin code
                        // exists and does not already end with one. For example, "A" and "B" give
                        // "A" newline "B", while "A" plus newline and "B" stay as they are.
                        webComponentCode += (webComponentCode.Length > 0 && !webComponentCode.EndsWith("\n") ? "\n" : "") + webComponent.Attributes["endCode"].Value;
                    }

                    if (loadAllTabs.Attributes["endCode"] != null)
                    {
                        string loadAllTabsCode = ParseExtendedTabsCode(loadAllTabs.Attributes["endCode"].Value, webComponentCode);
                        loadAllTabs.Attributes["endCode"].Value = loadAllTabsCode;

                        // Remove 90 set web componentSubroutine
                        entityManagerView.RemoveChild(webComponent);
                    }
                }
            }
        }

        /// <summary>
        /// Applies to both workWith and subWorkWith nodes that have an attributes child; the helper
        /// is called for the page and pageCount items.
        /// </summary>
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            foreach (XmlNode workWith in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode workWithAttributes = workWith.SelectSingleNode("attributes");
                if (workWithAttributes != null)
                {
                    GeneXus90ConversionHelper.ConvertAttributeToNode(workWith, workWithAttributes, "page");
                    GeneXus90ConversionHelper.ConvertAttributeToNode(workWith, workWithAttributes, "pageCount");
                }
            }
        }

        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            //This post conversion must execute before the PostConversionConvertLink
            foreach (XmlElement events in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (events.Attributes["beginCode"] != null)
                {
                    events.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(events.Attributes["beginCode"].Value);
                }
                if (events.Attributes["endCode"] != null)
                {
                    events.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(events.Attributes["endCode"].Value);
                }
            }
        }

        /// <summary>
        /// For each primary-key attribute of the main transaction, standalone occurrences of its
        /// name get an "&amp;" prefix, except in "For Each Order" clauses. For PK "CustomerId",
        /// "Msg(CustomerId)" becomes "Msg(&amp;CustomerId)". "For Each Order CustomerId" is first
        /// turned into "For Each Order &amp;CustomerId" and then restored. With no PK attributes
        /// the code is returned unchanged.
        /// </summary>
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {   
            foreach (TransactionAttribute attPk in _mainTransactionObject.Structure.Root.PrimaryKey)
            {   
				// substitution for attribute not inside of strings. this solution broke if variable is concatenated with other var or text: &attribute&var"text"&var.
				value = value.Replace("  ", " ");
				// Two passes of halving double spaces shrink a run of four spaces to one and a run
				// of five to two. This lets the "For Each Order" restorations match text that had
				// extra spaces.
				value = value.Replace("  ", " ");
				// The lookbehind skips names already preceded by "&" or a word character, and the
				// lookahead skips longer identifiers. So "&CustomerId" and "CustomerIdOld" are
				// left alone.
				value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(attPk.Name) + @"(?!\w)", "&" + attPk.Name);
				value = value.Replace("For Each Order &" + attPk.Name, "For Each Order " + attPk.Name);
				value = value.Replace("for Each Order &" + attPk.Name, "For Each Order " + attPk.Name);
				value = value.Replace("for each Order &" + attPk.Name, "For Each Order " + attPk.Name);
				value = value.Replace("For each Order &" + attPk.Name, "For Each Order " + attPk.Name);
            }

            return value;
        }

        /// <summary>
        /// Renames TabOption to Tab and simplifies item construction. It then inserts three lines
        /// before every line containing "&amp;Tabs.Add(": the link, the user-defined component
        /// type, and the adapted SetWebComponent code. Splitting happens on "\n" only, so a "\r"
        /// stays at the end of each line and survives the join.
        /// </summary>
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            string[] allTabsCodeLines = loadAllTabsCode.Split(new [] { '\n' });
            BaseCollection<string> result = new BaseCollection<string>();
            string setWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // The web component code is adapted once and the same text is reused before each Add
            // call, so two Add lines get two identical copies.
            setWebComponentCode = setWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int index = 0; index < allTabsCodeLines.Length; index++)
            {
                if (allTabsCodeLines[index].Contains("&Tabs.Add("))
                {
                    result.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    result.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    result.Add(setWebComponentCode);
                }
                result.Add(allTabsCodeLines[index]);
            }
            return string.Join("\n", result.ToArray());
        }

        /// <summary>
        /// Returns the first eventOrSub child whose type is "Sub" and whose name matches, or null.
        /// ConvertEventsAndSubs is what turns the old "Subroutine" type into "Sub", so it has to
        /// run first.
        /// </summary>
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement subCode in eventsNode.SelectNodes("eventOrSub"))
            {
                if (subCode.Attributes["type"].Value == "Sub" && subCode.Attributes["name"].Value == subName)
                {
                    return subCode;
                }
            }
            return null;
        }

        /// <summary>
        /// Actions named Insert, Update, Delete or Display are renamed with a "User" prefix. The
        /// same rename runs on the event code of the node that owns the actions.
        /// </summary>
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The XPath starts with "//", so it searches the whole owning document, not only below
            // instanceNode.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                actionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
            }
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                actionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
            }
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }
        }

        /// <summary>
        /// Only the old name standing alone is changed: longer identifiers, variables ("&amp;Insert")
        /// and members such as "K2BTrnMode.Insert" keep it.
        /// </summary>
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // For example, with oldName "Insert", "Do 'Insert'" becomes "Do 'UserInsert'", while
            // "&Insert", "K2BTrnMode.Insert" and "InsertRow" stay unchanged.
            string standAloneName = @"(?<![\w.&])" + Regex.Escape(oldName) + @"(?!\w)";
            // Rewrites the events of the element that owns the actions list (action, then actions,
            // then owner). It covers both begin and end code.
            foreach (XmlElement events in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (events.Attributes["beginCode"] != null)
                {
                    events.Attributes["beginCode"].Value = Regex.Replace(events.Attributes["beginCode"].Value, standAloneName, newName);
                }
                if (events.Attributes["endCode"] != null)
                {
                    events.Attributes["endCode"].Value = Regex.Replace(events.Attributes["endCode"].Value, standAloneName, newName);
                }
            }
        }

        /// <summary>
        /// Builds an entityManager element holding components/general with code and description
        /// "General". It is created in the level's document so the caller can append it under the
        /// transaction node.
        /// </summary>
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsNode);
            XmlElement generalComponent = componentsNode.OwnerDocument.CreateElement("general");
            componentsNode.AppendChild(generalComponent);
            generalComponent.Attributes.Append(generalComponent.OwnerDocument.CreateAttribute("code"));
            generalComponent.Attributes.Append(generalComponent.OwnerDocument.CreateAttribute("description"));
            generalComponent.Attributes["code"].Value = "General";
            generalComponent.Attributes["description"].Value = "General";
            return entityManagerNode;
        }

        #region Global replacement

        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Only names starting with "TrnMode." are touched, and every "TrnMode" inside them
            // gets the K2B prefix. For example, "TrnMode.Insert" becomes "K2BTrnMode.Insert".
            foreach (XmlNode xmlTrnParameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (xmlTrnParameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    xmlTrnParameterNode.Attributes["name"].Value = xmlTrnParameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            //Empty string in 90 format ''
            foreach (XmlNode xmlTrnParameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Parameters with an empty name are given the two-character literal "''" so they
                // still pass an empty string.
                if (string.IsNullOrEmpty(xmlTrnParameterNode.Attributes["name"].Value))
                {
                    xmlTrnParameterNode.Attributes["name"].Value = "''";
                }
            }
        }

        /** Atributte values can be attributes, variables or sdts */
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The attribute renames come before the reference conversions and the SDT loop,
            // because those read basedOn and SDT under their new names.
            RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertReferences(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            ConvertReferencesToNames(instanceFile.DocumentElement, "//variables/variable", "name");
            ConvertReferencesToNames(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // Each SDT value is resolved in order: an SDT in the model, then an SDT in
            // GeneXus.Common, then a domain, then a business-component transaction, then a dotted
            // item of an SDT. A transaction that is not a business component, or a name that
            // matches nothing, leaves the variable unchanged. The loop reads the SDT attribute
            // directly, so every variable must carry one at this point.
            foreach (XmlElement variableNodes in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string variableSdtName = variableNodes.Attributes["SDT"].Value;

                if (variableSdtName != string.Empty)
                {
                    KBObject sdtObject = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName(variableSdtName));
                    KBObject mainSdtObj = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName("GeneXus.Common", variableSdtName));

                    if (sdtObject != null)
                    {
                        ConvertReference(variableNodes, "SDT", ObjClass.SDT);
                        RenameElement(variableNodes, "sdt");
                    }
                    else if (mainSdtObj != null)  // search for SDTs in GeneXus.Common . e.g. Address
                    {
                        // Adds the module suffix so the reference conversion resolves the SDT in
                        // GeneXus.Common rather than in the model root.
                        variableNodes.Attributes["SDT"].Value = variableSdtName + ", GeneXus.Common";
                        ConvertReference(variableNodes, "SDT", ObjClass.SDT);
                        RenameElement(variableNodes, "sdt");
                    }
                    else
                    {
                        KBObject domainObject = KBObject.Get(currentModel, ObjClass.Domain, new QualifiedName(variableSdtName));

                        if (domainObject != null)
                        {
                            variableNodes.SetAttribute("basedOn", variableSdtName);
                            ConvertReference(variableNodes, "basedOn", ObjClass.Domain);
                            // The name is remembered so that UpdateUserCode can later drop
                            // "Name()" calls that no longer refer to an SDT.
                            sdtConvertedToDomain.Add(variableSdtName);
                        }
                        else
                        {
                            Transaction bc = Transaction.Get(currentModel, new QualifiedName(variableSdtName));
                            if (bc != null)
                            {
                                if (bc.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                                {
                                    RenameAttribute(variableNodes, "SDT", "transaction");
                                    ConvertReference(variableNodes, "transaction", ObjClass.Transaction);
                                    RenameElement(variableNodes, "businessComponent");
                                }
                            }
                            else
                            {
                                // For example, "Order.Line" is checked as SDT "Order". A name
                                // without a dot keeps its whole text, which the earlier lookups
                                // already failed to find, so nothing changes.
                                string[] sdtItem = variableSdtName.Split('.');
                                SDT sdtWithItem = SDT.Get(currentModel, new QualifiedName(sdtItem[0]));
                                SDT sdtMainWithItem = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtItem[0]));
                                if (sdtWithItem != null)
                                {
                                    RenameAttribute(variableNodes, "SDT", "sdtItem");
                                    RenameElement(variableNodes, "sdtItem");
                                }
                                else if (sdtMainWithItem != null)
                                {
                                    variableNodes.Attributes["SDT"].Value = variableSdtName + ", GeneXus.Common";
                                    RenameAttribute(variableNodes, "SDT", "sdtItem");
                                    RenameElement(variableNodes, "sdtItem");
                                }
                            }
                        }
                    }
                }
            }

            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
        }

        /// <summary>
        /// When a value ends with a space, every space is removed, not just the trailing one. For
        /// example, "My Var " becomes "MyVar". Values without a trailing space are left as they
        /// are.
        /// </summary>
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement xmlNode in documentElement.SelectNodes(xpath))
            {
                if (xmlNode.Attributes[property] != null && xmlNode.Attributes[property].Value.EndsWith(" "))
                {
                    xmlNode.Attributes[property].Value = xmlNode.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        /** Domains used to store atributes have to exist */
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            // Throws an ApplicationException for the first node whose non-empty domain does not
            // name an existing domain. Nodes with no domain, or an empty one, pass.
            foreach (XmlElement xmlNode in rootElement.SelectNodes(xpath))
            {
                if (xmlNode.Attributes["domain"] != null && !string.IsNullOrEmpty(xmlNode.Attributes["domain"].Value)
                    && Domain.Get(currentModel, new QualifiedName(ConvertReferenceToName(xmlNode.Attributes["domain"].Value))) == null)
                {
                    throw new ApplicationException("domain " + xmlNode.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        /// <summary>
        /// Fills an empty basedOn with the variable's derived name, but only when an attribute of
        /// that name exists in the KB, and then turns it into an attribute reference. Nodes that
        /// lack either attribute, or whose basedOn is already set, are skipped.
        /// </summary>
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement xmlNode in rootElement.SelectNodes(xpath))
            {
                if (xmlNode.Attributes[nameAttribute] != null && xmlNode.Attributes[basedOnAttribute] != null
                    && string.IsNullOrEmpty(xmlNode.Attributes[basedOnAttribute].Value) && Attribute.Get(currentModel, GeneXus90ConversionHelper.VariableName(xmlNode.Attributes[nameAttribute].Value)) != null)
                {
                    xmlNode.Attributes[basedOnAttribute].Value = GeneXus90ConversionHelper.VariableName(xmlNode.Attributes[nameAttribute].Value);
                    ConvertReference(xmlNode, "basedOn", ObjClass.Attribute);
                }
            }
        }

        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Uses absolute paths under /instance/level, so it has to run while levels still
            // exist, which is before ConvertDocument dissolves them.
            foreach (XmlNode selectionNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
            }
            foreach (XmlNode TabNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (TabNode.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(TabNode, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(TabNode, false);
                }
            }
        }

        /// <summary>
        /// Ensures the node has a modes child, then scans its actions for "Excel" and "Print". When
        /// several actions share a name, the last condition wins. The findings are written as
        /// Report and Export mode attributes.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }

            bool excelExist = false;
            bool printExist = false;
            string printCondition = string.Empty;
            string excelCondition = string.Empty;
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    excelExist = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        excelCondition = actionNode.Attributes["condition"].Value;
                    }
                }
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    printExist = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        printCondition = actionNode.Attributes["condition"].Value;
                    }
                }
            }

            AddStandardMode(modesNode, "Report", printExist, printCondition);
            AddStandardMode(modesNode, "Export", excelExist, excelCondition);
        }

        /// <summary>
        /// Sets the mode to "&lt;default&gt;" when the action existed and "False" otherwise, and
        /// adds a condition attribute only for a non-empty condition. For example, Print with
        /// "&amp;x &gt; 0" gives Report="&lt;default&gt;" and ReportCondition="&amp;x &gt; 0".
        /// Appending a same-named attribute replaces the previous one.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute printMode = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                printMode.Value = "<default>";
            }
            else
            {
                printMode.Value = "False";
            }
            modesNode.Attributes.Append(printMode);
            if (condition != string.Empty)
            {
                XmlAttribute printModeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                printModeCondition.Value = condition;
                modesNode.Attributes.Append(printModeCondition);
            }
        }

        public void ConvertLink(XmlDocument instanceFile)
        {
            // Names are converted while the attribute is still called "name", before it is renamed
            // to "value" and the elements become arguments.
            ConvertReferencesToNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// A link whose "H"-prefixed web panel is missing is redirected to the dummy web panel. A
        /// warning is logged and an error note is written three levels up from the link element.
        /// Every link's webpanel is then turned into a web panel reference.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            foreach (XmlElement xmlNode in instanceFile.SelectNodes("//link"))
            {
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + ConvertReferenceToName(xmlNode.GetAttribute("webpanel")))) == null)
                {
                    string warning = "Link to web panel " + xmlNode.GetAttribute("webpanel") + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warning);
                    LogInstanceError(xmlNode.ParentNode.ParentNode.ParentNode, warning);
                    xmlNode.SetAttribute("webpanel", _dummyWebPanelObject.Name);
                }
                ConvertReference(xmlNode, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Does the same three steps for selection, view and tab parameters: domain becomes
        /// basedOn, basedOn becomes a domain reference, and names become plain names.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertReferencesToNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertReferencesToNames(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertReferencesToNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Converts grid attributes in an order that matters. Names starting with "&amp;" become
        /// variable elements before the name-to-attribute rename, so they never become attribute
        /// references. ConvertDefaultGridTab also calls this method on a separately loaded base
        /// instance.
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

            //Option variable with & before its name, then it should not be converted into a transaction attribute            
            RenameElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            foreach (XmlNode variableNodes in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                if (variableNodes.Attributes["name"].Value.StartsWith("&"))
                {
                    // Strips a single leading "&", so "&Total" becomes "Total".
                    variableNodes.Attributes["name"].Value = variableNodes.Attributes["name"].Value.Substring(1);
                }
                if (variableNodes.Attributes["value"] != null && !string.IsNullOrEmpty(variableNodes.Attributes["value"].Value))
                {
                    // The old value is copied into onLoadValue; the original value attribute is
                    // not removed.
                    XmlAttribute attribute = variableNodes.OwnerDocument.CreateAttribute("onLoadValue");
                    attribute.Value = variableNodes.Attributes["value"].Value;
                    variableNodes.Attributes.Append(attribute);
                }
            }

            RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            ConvertReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ConvertReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Maps saveState "&lt;default&gt;" (and the spelling "&lt;defautl&gt;") to "True" and
        /// turns Enable "false" in any case into readOnly "True". These attributes are read
        /// directly, so every filterAttribute must have saveState, name and Enable.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filter in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                if (filter.Attributes["saveState"].Value == "<default>")
                {
                    filter.Attributes["saveState"].Value = "True";
                }

                if (filter.Attributes["saveState"].Value == "<defautl>")
                {
                    filter.Attributes["saveState"].Value = "True";
                }

                filter.Attributes["name"].Value = ConvertReferenceToName(filter.Attributes["name"].Value);

                if ((filter.Attributes["Enable"].Value).ToLower() == "false")
                {
                    XmlAttribute attribute = filter.OwnerDocument.CreateAttribute("readOnly");
                    attribute.Value = "True";
                    filter.Attributes.Append(attribute);
                }
                ConvertFilterControlInfo(filter);
            }
            RenameAttributes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Converts itemValues (renamed to itemValue) and itemDescription into attribute
        /// references. Filters without controlInfo are skipped.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {   
                // it is possible that there is no control info
                XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                RenameAttribute(controlInfo, "itemValues", "itemValue");
                ConvertReference(controlInfo, "itemValue", ObjClass.Attribute);
                ConvertReference(controlInfo, "itemDescription", ObjClass.Attribute);
            }
        }

        /// <summary>
        /// The image name comes from the source's file name without extension, with invalid
        /// characters removed. An existing image of that name is reused. Otherwise the image is
        /// built from a local file when GetFileSource finds one, or as an external image from src.
        /// If that name is rejected on save, the descriptor's default name is used instead.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string path = FileHelper.RemoveInvalidChars(FileHelper.GetFileNameWithoutExtension(src));

            Image image;
            image = Image.Get(model, path);

            if (image == null)
            {
                string fileSource;
                if (GetFileSource(model, src, out fileSource))
                {
                    image = Image.CreateFromFile(model, fileSource);
                }
                else
                {
                    image = Image.CreateExternal(model, src);
                }
                image.Name = path;
                try
                {
                    image.Save();
                }
                catch (Artech.Udm.Framework.Exceptions.EntityInvalidNameException)
                {
                    KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                    image.Name = descriptor.Provider.GetDefaultName(image.Model, descriptor);
                    image.Save();
                }
            }

            return image;
        }

        /// <summary>
        /// The file is looked up first next to the import file (one folder up when converting from
        /// 9.0), then under the KB image path plus the configured folder, and last under the base
        /// path plus the configured folder. False means the file is in none of them.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            fileSource = string.Empty;
            string importFileName = Jalnora.SELDAZO.Common.Compatibility.ImportFileName(model);
            if (!string.IsNullOrEmpty(importFileName))
            {
                string folder = importFileName;
                folder = FileHelper.GetFolderName(folder);

                if (Jalnora.SELDAZO.Common.Compatibility.CurrentImport(model).Options.Settings.GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    // When converting from 9.0, the search starts one folder above the import
                    // file's folder.
                    folder = Path.Combine(folder, @"..\");
                }

                fileSource = Path.Combine(folder, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // A KB without an IMAGE_PATH property skips this step and goes straight to the
            // instance folder.
            string imagePath = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath = Path.Combine(imagePath, GetBaseImagePath());
                fileSource = Path.Combine(imagePath, src);
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // On a false result fileSource still holds this last tried path, but CreateImage
            // ignores it and creates an external image from src.
            fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
            fileSource = Path.Combine(fileSource, src);
            return File.Exists(fileSource);
        }

        /// <summary>
        /// Replaces each non-empty value with the name of the matching image object. Any exception
        /// for a node leaves that node's value unchanged, and the loop continues with the next
        /// node.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode xmlNode in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (xmlNode.Attributes[attribute].Value != "")
                    {
                        xmlNode.Attributes[attribute].Value = CreateImage(currentModel, xmlNode.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                }
            }


        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either case, are dropped here. They were already turned
            // into Report and Export modes earlier in GlobalReplacement.
            RemoveElements(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertReferences(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Image objects are created and named first, and only then is the attribute converted
            // into an image reference.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertReferences(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertReferences(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            ConvertReferencesToNames(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameElements(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            ConvertReferences(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // After this rename, combo actions are addressed as actionInCombo by the following
            // lines and by ReplaceUDPCondition.
            RenameElements(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            RenameAttributes(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            RenameAttributes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertReferencesToNames(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttributes(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Collects every node matching path under currentNode and creates one formSection under
        /// the first match's parent. WebComponent sections are named by layout with separate
        /// counters: the first Top is "WebComponentTop", the second "WebComponentTop1". All matches
        /// are then moved into the formSection. With no matches, nothing is created or moved.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool first = true;
            int formTopIndex = 0;
            int formBottomIndex = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> nodestoMove = new BaseCollection<XmlNode>();

            foreach (XmlNode cs in currentNode.SelectNodes(path))
            {
                if (first)
                {
                    formSection = cs.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", cs.OwnerDocument.NamespaceURI);
                    first = false;
                    cs.ParentNode.AppendChild(formSection);
                }

                if (cs.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute attribute = cs.OwnerDocument.CreateAttribute("name");
                    cs.Attributes.Append(attribute);
                    if (cs.Attributes["layout"].Value == "Top")
                    {
                        cs.Attributes["name"].Value = "WebComponentTop" + (formTopIndex > 0 ? formTopIndex.ToString() : "");
                        formTopIndex++;
                    }
                    else
                    {
                        cs.Attributes["name"].Value = "WebComponentBottom" + (formBottomIndex > 0 ? formBottomIndex.ToString() : "");
                        formBottomIndex++;
                    }
                }

                nodestoMove.Add(cs);

            }

            RemoveElements(currentNode, path);

            foreach (XmlNode node in nodestoMove)
            {
                formSection.AppendChild(node);
            }

        }

        /// <summary>
        /// Only "&lt;default&gt;" alignment is resolved: Bottom sections become "Center" and all
        /// other layouts become "Right".
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement xmlNode in documentElement.SelectNodes(xpath))
            {
                if (xmlNode.Attributes["align"] != null && xmlNode.Attributes["align"].Value == "<default>")
                {
                    if (xmlNode.Attributes["layout"].Value == "Bottom")
                    {
                        xmlNode.Attributes["align"].Value = "Center";
                    }
                    else
                    {
                        xmlNode.Attributes["align"].Value = "Right";
                    }
                }
            }
        }

        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertReferencesToNames(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameElements(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            ConvertReferences(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttributes(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab gets its own formSection holding its component sections.
            foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
            }
            foreach (XmlElement level in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(level, "componentSection");
            }

            // After grouping, sections are renamed by type: WebComponent becomes webComponent, and
            // Attributes or FreeStyleGrid become attributesSection.
            RenameElements(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameElements(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        /// <summary>
        /// Requires a modes sibling next to each report; ConvertStandardActionPrintAndExcelToModes
        /// creates it earlier for selections and tabs. Paper type and orientation move onto modes.
        /// When report attributes exist, grid attributes marked noSkip that also appear in the
        /// report get UseIn "All", and report-only attributes are added with UseIn "Report". For
        /// example, grid A, B and report B, C give A WorkWithAndExport, B All (with noSkip) and a
        /// new C Report.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement reports in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperType = reports.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = reports.OwnerDocument.CreateAttribute("orientation");

                reports.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                reports.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

                reports.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reports.Attributes["paperType"].Value;
                reports.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reports.Attributes["orientation"].Value;

                if (reports.SelectNodes("reportAttribute").Count > 0)
                {
                    // The default marks every grid attribute as used in both the grid and the
                    // export before the report list adjusts them.
                    foreach (XmlNode attributes in reports.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useIn = attributes.OwnerDocument.CreateAttribute("UseIn");
                        attributes.Attributes.Append(useIn);
                        attributes.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in reports.SelectNodes("reportAttribute"))
                {
                    bool attributeExistInAttributeSection = false;


                    foreach (XmlNode attribute in reports.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if ((attribute.Attributes["noSkip"] != null) && (ConvertReferenceToName(reportAttribute.Attributes["name"].Value) ==
                            Jalnora.SELDAZO.Common.Helpers.Helpers.ConvertBasedOnReferenceToString(attribute.Attributes["attribute"].Value, currentModel)))
                        {
                            attribute.Attributes["UseIn"].Value = "All";
                            attributeExistInAttributeSection = true;
                        }
                    }

                    if (!attributeExistInAttributeSection)
                    {
                        XmlElement newAttributeNode = reports.OwnerDocument.CreateElement("attribute");
                        reports.ParentNode.SelectSingleNode("attributes").AppendChild(newAttributeNode);

                        XmlAttribute nameAttribute = newAttributeNode.OwnerDocument.CreateAttribute("attribute");
                        nameAttribute.Value = reportAttribute.Attributes["name"].Value;

                        XmlAttribute descriptionAttribute = newAttributeNode.OwnerDocument.CreateAttribute("description");
                        descriptionAttribute.Value = reportAttribute.Attributes["description"].Value;

                        XmlAttribute useInAttribute = newAttributeNode.OwnerDocument.CreateAttribute("UseIn");
                        useInAttribute.Value = "Report";

                        newAttributeNode.Attributes.Append(useInAttribute);

                        newAttributeNode.Attributes.Append(nameAttribute);
                        newAttributeNode.Attributes.Append(descriptionAttribute);
                        ConvertReference(newAttributeNode, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Renames event to eventOrSub. Subroutine types become "Sub" with their surrounding quotes
        /// stripped, so "'LoadAllTabs'" becomes "LoadAllTabs". The "NewControl.Click" event is
        /// renamed "'DoInsert'".
        /// </summary>
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            RenameElements(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement eosn in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {

                if (eosn.Attributes["type"].Value == "Subroutine")
                {
                    eosn.Attributes["type"].Value = "Sub";
                    if (eosn.Attributes["name"].Value.StartsWith("'") && eosn.Attributes["name"].Value.EndsWith("'"))
                    {
                        eosn.Attributes["name"].Value = eosn.Attributes["name"].Value.Substring(1, eosn.Attributes["name"].Value.Length - 2);
                    }
                }
                else if (eosn.Attributes["name"].Value == "NewControl.Click")
                {
                    eosn.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        #endregion

        /// <summary>
        /// Checks variables, filter attributes and attributes for missing domains before any XML is
        /// changed.
        /// </summary>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");

        }

        public void GlobalReplacement(XmlDocument instanceFile)
        {
            //Order is important
            ReplaceTrnNodeWithK2BTrnNode(instanceFile);
            ReplaceEmptyValueParametersWithEmptyString(instanceFile);
            ChangeVariableDefinition(instanceFile);
            // Must come before ConvertActions, which deletes the Print and Excel actions this step
            // reads, and before ConvertReportAttributes, which needs the modes nodes it creates.
            ConvertStandardActionPrintAndExcelToModes(instanceFile);
            ConvertLink(instanceFile);
            ConvertSelectionViewAndTabsParameters(instanceFile);
            ConvertAttributesAndVariables(instanceFile);
            ConvertOrderAttributes(instanceFile);
            ConvertFilters(instanceFile);
            ConvertActions(instanceFile);
            ConvertComponentSection(instanceFile);
            ConvertReportAttributes(instanceFile);
            ConvertEventsAndSubs(instanceFile);
            // Runs after ConvertActions, so combo actions are already named actionInCombo when
            // this step looks for them.
            ReplaceUDPCondition(instanceFile);
            AddEntityManager(instanceFile);
            ConverParameters(instanceFile);
            RemoveLinesInAllConditions(instanceFile);
        }

        /// <summary>
        /// Only "\r\n" pairs become spaces; a lone "\n" is kept.
        /// </summary>
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//condition"))
            {
                if (xmlNode.Attributes["value"]!=null)
                {
                    xmlNode.Attributes["value"].Value = xmlNode.Attributes["value"].Value.Replace("\r\n", " ");
                }
            }
        }

        public void ReplaceUDPCondition(XmlDocument instanceFile) 
        {
            // The call's arguments end at its own closing parenthesis (nested ones balanced), so a
            // compound condition such as "udp(&a) or udp(&b)" is not taken for one call.
            string udpArguments = @"\((?>[^()]+|\((?<open>)|\)(?<-open>))*(?(open)(?!))\)";
            // Accepts a condition that starts with a letter, has no spaces, and ends exactly with
            // ".udp(...)". The plain form allows trailing whitespace.
            string objectUdpCall = @"^([a-z]|[A-Z])\S*\.udp" + udpArguments + "$";
            string udpCall = @"^udp" + udpArguments + @"\s*$";

            string conditionValueExpresion = "";
            
            //IN TABS, CHANGE FROM UDP OR OBJECT.UDP to UDP OR OBJECT.UDP = K2BBoolean.True
            foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("//tab"))
            {
                // Matching uses a lower-cased copy, but the suffix is appended to the original
                // value. For example, "Udp(&A)" becomes "Udp(&A) = K2BBoolean.True". Tab, action
                // and actionInCombo nodes must have a condition attribute.
                conditionValueExpresion = tabNode.Attributes["condition"].Value;
                conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive
                       
                if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                {
                    tabNode.Attributes["condition"].Value = tabNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }

            } 
            //IN ACTIONS, CHANGE FROM UDP OR OBJECT.UDP to UDP OR OBJECT.UDP = K2BBoolean.True

            foreach (XmlNode actionNode in instanceFile.DocumentElement.SelectNodes("//action"))
            {
                conditionValueExpresion = actionNode.Attributes["condition"].Value;
                conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive
           
                if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                {
                    actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }        

            }

            //IN ACTIONORCOMBO, CHANGE FROM UDP OR OBJECT.UDP to UDP OR OBJECT.UDP = K2BBoolean.True
            conditionValueExpresion = "";
            foreach (XmlNode actionInCombo in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
            {
                conditionValueExpresion = actionInCombo.Attributes["condition"].Value;
                conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive
   
                if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                {
                    actionInCombo.Attributes["condition"].Value = actionInCombo.Attributes["condition"].Value + " = K2BBoolean.True";
                }
     

            }
            //IN MODES NODE IN WORKWITH, CHANGE FROM UDP OR OBJECT.UDP to UDP OR OBJECT.UDP = K2BBoolean.True
            conditionValueExpresion = "";
            foreach (XmlNode modesNode in instanceFile.DocumentElement.SelectNodes("//modes"))
            {
                // A modes node without InsertCondition throws on the null attribute; the exception
                // is swallowed, so that mode is simply skipped. The same applies to each following
                // condition.
                try
                {
                        conditionValueExpresion = modesNode.Attributes["InsertCondition"].Value;
                        conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive

                        if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                        {
                            modesNode.Attributes["InsertCondition"].Value = modesNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                        }    
                }
                catch (Exception)
                {
                }
                try
                {
                    conditionValueExpresion = modesNode.Attributes["UpdateCondition"].Value;
                    conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive

                    if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                    {
                        modesNode.Attributes["UpdateCondition"].Value = modesNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }    

                }
                catch (Exception)
                {
                }
                try
                {
                        conditionValueExpresion = modesNode.Attributes["DeleteCondition"].Value;
                        conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive

                        if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                        {
                            modesNode.Attributes["DeleteCondition"].Value = modesNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                        }    
                }
                catch (Exception)
                {
                }
                try
                {
                        conditionValueExpresion = modesNode.Attributes["DisplayCondition"].Value;
                        conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive

                        if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                        {
                            modesNode.Attributes["DisplayCondition"].Value = modesNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                        }    
                }
                catch (Exception)
                {
                }
                try
                {
                        conditionValueExpresion = modesNode.Attributes["ReportCondition"].Value;
                        conditionValueExpresion = conditionValueExpresion.ToLowerInvariant(); // Make string case insensitive

                        if (Regex.IsMatch(conditionValueExpresion, objectUdpCall) || Regex.IsMatch(conditionValueExpresion, udpCall))
                        {
                            modesNode.Attributes["ReportCondition"].Value = modesNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                        }    
                }
                catch (Exception)
                {
                }
            }

            }
        
        /// <summary>
        /// Adds an instance-level entityManager with a General component only when the document has
        /// none. Its caption and description come from the transaction name: the text after the
        /// last ":" with the final character dropped, so "a:Bcd!" gives "Bcd".
        /// </summary>
        public void AddEntityManager(XmlDocument instanceFile)
        {   // To use entiy manager xml structures, a node entity manager general is needed  
                if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
                {
                    string entityManagerCaption = instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
                    entityManagerCaption = entityManagerCaption.Substring(entityManagerCaption.LastIndexOf(':') + 1);
                    entityManagerCaption = entityManagerCaption.Remove(entityManagerCaption.Length - 1);

                    XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

                    XmlNode genaralEM = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
                    XmlAttribute genaralEmName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                    genaralEmName.Value = "<default>";
                    XmlAttribute genaralEmCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
                    genaralEmCode.Value = "General";
                    XmlAttribute genaralEmDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                    genaralEmDescription.Value = "General";

                    genaralEM.Attributes.Append(genaralEmName);
                    genaralEM.Attributes.Append(genaralEmCode);
                    genaralEM.Attributes.Append(genaralEmDescription);

                    XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
                    XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                    components.AppendChild(genaralEM);
                    entityManagerNode.AppendChild(components);
                    XmlAttribute entityManagerName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                    entityManagerName.Value = "<default>";
                    XmlAttribute entityManagerBack = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
                    entityManagerBack.Value = "True";
                    XmlAttribute entityManagerMasterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
                    entityManagerMasterPage.Value = "<default>";
                    XmlAttribute entityManagerCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
                    entityManagerCaptionAttribute.Value = entityManagerCaption;
                    XmlAttribute entityManagerDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                    entityManagerDescription.Value = entityManagerCaption;
                    entityManagerNode.Attributes.Append(entityManagerName);
                    entityManagerNode.Attributes.Append(entityManagerBack);
                    entityManagerNode.Attributes.Append(entityManagerMasterPage);
                    entityManagerNode.Attributes.Append(entityManagerCaptionAttribute);
                    entityManagerNode.Attributes.Append(entityManagerDescription);
                    
                    instanceNode.AppendChild(entityManagerNode);
                }
            }

        public void ConverParameters(XmlDocument instanceFile)
        {
            // Updates parameters basedOn when not defined
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }
        #region transaction converters

        /// <summary>
        /// XmlAttributeCollection.Append replaces any attribute of the same name, so this also
        /// overwrites an existing value.
        /// </summary>
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute att = currentNode.OwnerDocument.CreateAttribute(attributeName);
            att.Value = attributeValue;
            currentNode.Attributes.Append(att);
        }

        /// <summary>
        /// Converting 9.0  instanceNode's property afterNavigation to 90 format
        /// Old definition:
        ///     <property name="afterNavigation" displayName="After Navigation"  possibleValues="Continue in Transaction|Go to View|Return to Caller" />
        ///     
        ///      Where <afterNavigation> was converted incorrectly, due to the above definition as follows:
        ///      
        ///      <afterInsert>'Continue in Transaction'</afterInsert>
        ///      
        /// </summary>
        /// <param name="instanceNode"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public string AfterNavigationValue(XmlNode instanceNode, String property)
        {
            // Compared case-insensitively: "Go to View" maps to "EntityManager", "Continue in
            // Transaction" maps to "Return to Caller", and any other value passes through
            // unchanged.
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
            {
                return "EntityManager";
            }
            else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
            {
                return "Return to Caller";
            }
            else return instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// Normalizes updateTransaction: both "Apply K2BWW Style" and "Do not update" become "Apply
        /// ES Style", and only the latter leaves a warning note. The name attribute becomes a
        /// transaction reference, set to the KB name when that differs from the instance name. Then
        /// updateTransaction, generateSlotsForFK and the three after-navigation values are copied
        /// from the instance node, and parameters are dropped.
        /// </summary>
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {   
            if ((instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";   
            }

            if ((instanceNode.Attributes["updateTransaction"].Value == "Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            RenameAttribute(transactionNode, "name", "transaction");
            if (mainTransactionInKBName != mainTransactionName)
            {
                transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
            }
            ConvertReference(transactionNode, "transaction", ObjClass.Transaction);
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode,  "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete",  AfterNavigationValue(instanceNode,  "afterDelete"));

            RemoveElements(transactionNode, "parameters");
        }

        /// <summary>
        /// Validates level node per transaction and its levels
        /// </summary>
        /// <param name="levelName"></param>
        /// <returns></returns>
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTrnObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTrnObject == null)
                mainTrnObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

            // Returns true when some sub-level of the root, other than one named like the main
            // transaction, uses a table named levelName. The transaction is resolved again with
            // the same "T" fallback used elsewhere.
            foreach (TransactionLevel subTrnLevel in  mainTrnObject.Structure.Root.Levels)
            {
                if(mainTransactionName != subTrnLevel.Name && subTrnLevel.AssociatedTable.Name == levelName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the name as given, then with a "T" prefix, and returns null when neither exists.
        /// The parameter hides the field of the same name.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction mainTrnObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTrnObject == null)
                mainTrnObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            return mainTrnObject;
        }
        
        /// <summary>
        /// Warns on both nodes when the level's table is a sub-level of the main transaction. The
        /// main level's selection and view are named "&lt;default&gt;" and its old view is recorded
        /// as obsolete. Other levels get "H" plus their old-config names. Only then are the
        /// selection and the view converted.
        /// </summary>
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");

            string levelName = levelNode.Attributes["name"].Value;
            bool subOrLevelIsRemoved = false;

            if (LevelNodeIsSuborLevel(levelName))
            {
                subOrLevelIsRemoved = true;
                string errorText = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if(selectionNode != null)
                {  
                    LogInstanceWarning(selectionNode, errorText);
                }
                if(entityManagerNode != null)
                {   
                    LogInstanceWarning(entityManagerNode, errorText);
                }
            }

            if (entityManagerNode != null)
            { 
                 // Appending an empty name replaces any existing one, so the value is always
                 // assigned below.
                 entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            }

            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // Rename web panels
            if (mainTransactionName == levelName)
            {
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName))));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
            }
            else
            { 
                // if  entity manager node is not found, generate entity manager node (is done in global replacement
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                }
                
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                }
            }
            if(selectionNode != null)
            { 
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if(entityManagerNode != null)
            { 
                ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, subOrLevelIsRemoved, instanceName);            
            }
        }

        /// <summary>
        /// Tags the selection with the old file name, which FixPatternInstanceToAppend uses later.
        /// isMain "false" becomes "&lt;default&gt;" and a "&lt;default&gt;" description takes the
        /// level's description. A quoted caption loses every quote character, so "'Customers'"
        /// becomes "Customers". An empty caption copies the description. Finally the node is
        /// renamed workWith.
        /// </summary>
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);
            XmlAttribute fromInstanceAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            fromInstanceAttribute.Value = instanceName;
            selectionNode.Attributes.Append(fromInstanceAttribute);
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            RenameElement(selectionNode, "workWith");
        }

        /// <summary>
        /// Tags the node with the old file name and splits caption into captionAtt (an attribute
        /// reference) or captionValue. It then decides how parameters are used, converts each tab
        /// by type, renames tabs to components, ensures a general component and renames the view to
        /// entityManager.
        /// </summary>
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute fromInstanceAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            fromInstanceAttribute.Value = instanceName;
            entityManagerNode.Attributes.Append(fromInstanceAttribute);
            ConvertReferenceToName(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);
            if (entityManagerNode != null)
            {
                if (Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    XmlAttribute captionAttributeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAttributeAttribute.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAttributeAttribute);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                    ConvertReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }
                RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                Transaction transactionElement = _mainTransactionObject;

                bool addParameterToGeneralTab = true;
                bool useTransactionInTabularAttributes = false;
                bool useParametersToCreateComponents = false;

                // Parameters that equal a sub-level's key mean the general tab gets none, tabs
                // inherit the parameters, and components are built from them. Parameters that
                // equal the root key are dropped instead. Anything else is kept, with an error
                // note when it does not even contain the root key.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transactionElement))
                {
                    addParameterToGeneralTab = false;
                    useTransactionInTabularAttributes = true;
                    useParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transactionElement.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transactionElement.Structure.Root))
                    {
                        string warningMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, warningMessage);
                        LogWarning(warningMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    addParameterToGeneralTab = false;
                }

                if (addParameterToGeneralTab)
                {
                    RemoveElement((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }
                if (useParametersToCreateComponents)
                {
                    XmlAttribute createFromParameters = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    createFromParameters.Value = "True";
                    entityManagerNode.Attributes.Append(createFromParameters);
                }

                bool tabularNodeExist = false;
                foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // Only tabs that have no parameters of their own receive clones of the entity
                    // manager parameters.
                    if (useTransactionInTabularAttributes && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode tabParametersNode = tabNode.SelectSingleNode("parameters");
                        if (tabParametersNode == null)
                        {
                            tabParametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(tabParametersNode);
                        }
                        foreach (XmlNode tabParameter in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            tabParametersNode.AppendChild(tabParameter.Clone());
                        }
                    }

                    if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
                    {
                        // ConvertTabularNode returns true when it produced the general component.
                        // Once that happens, later tabular tabs become parallel transactions
                        // instead.
                        tabularNodeExist = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularNodeExist) || tabularNodeExist;
                    }
                    else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
                    {
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                    }
                }
            }

            RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            RenameElement(entityManagerNode, "entityManager");
        }

        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {

            // True when any level other than the root has a primary key equal to the parameter
            // set.
            foreach (TransactionLevel subordinatedLevel in mainTransactionObject.Structure.GetLevels())
            {
                if (subordinatedLevel != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, subordinatedLevel))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks set equality by name: every parameter must be a key attribute, and every key
        /// attribute must be a parameter. For key {A, B}, the parameters {A, B} and {A, A, B}
        /// match, but {A} and {A, B, C} do not. An empty key with no parameters matches.
        /// </summary>
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList emParameters = entityManagerNode.SelectNodes("parameters/parameter");
            foreach (XmlNode parameterNode in emParameters)
            {   
                if (transactionLevel.PrimaryKey.Find(delegate(TransactionAttribute transactionAttribute) { return transactionAttribute.Name == parameterNode.Attributes["name"].Value; }) == null)
                {
                    return false;
                }
            }
            foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
            {
                bool attributeFound = false;
                foreach (XmlNode parameterNode in emParameters)
                {
                    if (parameterNode.Attributes["name"].Value == transactionAttribute.Name)
                    {
                        attributeFound = true;
                        break;
                    }
                }
                if (!attributeFound)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks only that every key attribute is among the parameters. For key {A, B}, the
        /// parameters {A, B, C} pass and {A} fails.
        /// </summary>
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList emParameters = entityManagerNode.SelectNodes("parameters/parameter");
            foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
            {
                bool attributeFound = false;
                foreach (XmlNode parameterNode in emParameters)
                {
                    if (parameterNode.Attributes["name"].Value == transactionAttribute.Name)
                    {
                        attributeFound = true;
                        break;
                    }
                }
                if (!attributeFound)
                {
                    return false;
                }
            }
            return true;
        }

        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "<none>")
            {
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
            }
        }

        /// <summary>
        /// When no general component exists, one is added with code and description "General" and
        /// the name of the level followed by "General". It needs the components element, which the
        /// caller has just renamed from tabs.
        /// </summary>
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement genaralComponent = entityManagerNode.OwnerDocument.CreateElement("general");
                XmlAttribute codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute descriptionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute NameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");
                codeAttribute.Value = "General";
                descriptionAttribute.Value = "General";
                NameAttribute.Value = levelElement.Attributes["name"].Value + "General";
                genaralComponent.Attributes.Append(codeAttribute);
                genaralComponent.Attributes.Append(descriptionAttribute);
                genaralComponent.Attributes.Append(NameAttribute);
                entityManagerNode.SelectSingleNode("components").AppendChild(genaralComponent);
            }
        }

        public string GetTabTransactionName(XmlElement tabElement)
        {
            
            XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionNode != null)
            {
                // Returns the tab's transaction name, or an empty string when the tab has no
                // transaction node.
                return ConvertReferenceToName(transactionNode.Attributes["name"].Value);
            }
            return "";
        }

        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            // The value is set as a plain name first and then turned into a transaction reference.
            XmlAttribute atributeReleatedTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            atributeReleatedTransaction.Value = transactionName;
            entityManagerTab.Attributes.Append(atributeReleatedTransaction);
            ConvertReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }

        /// <summary>
        /// This method is used in tabular and general tabs
        /// </summary>
        /// <param name="entityManagerTab"></param>
        /// <returns>True if converting tab is General</returns>
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransaction);
            }
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            string mainOrRelatedTransactionName = GetTabTransactionName(entityManagerTab);
            XmlElement modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            bool hasUpdateAction = false;
            bool hasDeleteAction = false;
            string updateCondition = "";
            string deleteCondition = "";
            // Update and Delete actions without a gxobject become modes and are removed, keeping
            // their conditions. Those with a gxobject are renamed UserUpdate and UserDelete.
            foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
                    {
                        hasUpdateAction = true;
                        updateCondition = actionNode.Attributes["condition"].Value;
                        RemoveElement((XmlElement)actionNode);
                    }
                    else
                    {
                        actionNode.Attributes["name"].Value = "UserUpdate";
                    }
                }
                if (actionNode.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
                    {
                        hasDeleteAction = true;
                        deleteCondition = actionNode.Attributes["condition"].Value;
                        RemoveElement((XmlElement)actionNode);
                    }
                    else
                    {
                        actionNode.Attributes["name"].Value = "UserDelete";
                    }
                }
            }

            // Both attributes start empty and become "False" only when no matching action was
            // found. For example, an Update action with condition "&x" and no Delete gives
            // Update="", UpdateCondition="&x" and Delete="False".
            modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
            modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdateAction)
            {
                modesNode.Attributes["Update"].Value = "False";
            }
            if (!hasDeleteAction)
            {
                modesNode.Attributes["Delete"].Value = "False";
            }
            if (updateCondition != "")
            {
                modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
                modesNode.Attributes["UpdateCondition"].Value = updateCondition;
            }
            if (deleteCondition != "")
            {
                modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
                modesNode.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            // When modes was already a child, AppendChild moves it to the end instead of
            // duplicating it.
            entityManagerTab.AppendChild(modesNode);

            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
            // A tab with no transaction, or with the main one, becomes the general component only
            // if none has been made yet. Otherwise it falls through to the parallel conversion
            // below.
            if (mainOrRelatedTransactionName == "" || mainOrRelatedTransactionName == mainTransactionName)
            {
                if (!hasGeneralTab)
                {
                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                    {
                        entityManagerTab.Attributes["name"].Value = "<default>";
                    }
                    else
                    {
                        entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                    }

                    foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
                    {
                        // A linked attribute whose "H"-prefixed web panel exists is recorded with
                        // its attribute name, a reference to the panel, and its arguments joined
                        // into a string. A missing panel or an unknown attribute leaves an error
                        // note on the tab.
                        if (attribute.SelectSingleNode("link") != null)
                        {
                            string webPanelToLink = attribute.SelectSingleNode("link").Attributes["webpanel"]?.Value;
                            if (webPanelToLink != null)
                            {
                                WebPanel webPanelObjectToLink = WebPanel.Get(currentModel, new QualifiedName("H" + ConvertReferenceToName(webPanelToLink)));
                                if (webPanelObjectToLink == null)
                                {
                                    LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelToLink, attribute.Attributes["attribute"].Value)); 
                                }
                                else
                                {
                                    if (GeneXus90ConversionHelper.ConvertReferenceToKBObject(currentModel, attribute.Attributes["attribute"].Value) != null)
                                    {
                                        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GeneXus90ConversionHelper.ConvertReferenceToKBObject(currentModel, attribute.Attributes["attribute"].Value).Name,
                                            new KBObjectReference(webPanelObjectToLink.Key),
                                            ConvertParametersNodeToString(attribute.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                                    }
                                    else
                                    {
                                        LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attribute.Attributes["attribute"].Value)); 
                                    }
                                }
                            }
                            else
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelToLink, attribute.Attributes["attribute"].Value));
                            }
                        }

                        // Attributes with autolink "false" are recorded so that
                        // PostConvertInstance can turn off AutoLink on the transaction attribute.
                        if (attribute.Attributes["autolink"].Value.ToLower() == "false" && GeneXus90ConversionHelper.ConvertReferenceToKBObject(currentModel, attribute.Attributes["attribute"].Value) != null)
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GeneXus90ConversionHelper.ConvertReferenceToKBObject(currentModel, attribute.Attributes["attribute"].Value).Name, "False"));
                        }
                    }

                    foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
                    {
                        // An empty condition becomes "&Mode = K2BTrnMode.Display". An existing one
                        // is put in brackets and extended with " and (&Mode = K2BTrnMode.Display)".
                        if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
                        {
                            action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                        }
                        else
                        {
                            action.Attributes["condition"].Value = "(" + action.Attributes["condition"].Value + ") and (&Mode = K2BTrnMode.Display)";
                        }
                    }
                    RenameElement(entityManagerTab, "general");
                    return true;
                }

            }

            // Tab Transaction is not the main one, convert it into a paralel component
            if (mainOrRelatedTransactionName == string.Empty)
                mainOrRelatedTransactionName = mainTransactionName;

            {
                // The tab is named "<default>" when its wcname equals the configured parallel
                // name, and "H" plus wcname otherwise. Its related transaction uses the KB name
                // with the "T" fallback.
                string ptName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, mainOrRelatedTransactionName);
                if (entityManagerTab.Attributes["wcname"].Value == ptName)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                mainOrRelatedTransactionName = GetTransactionNameInKB(mainOrRelatedTransactionName);
                SetRelatedTransactionInTab(entityManagerTab, mainOrRelatedTransactionName);

                RenameElement(entityManagerTab, "paralelTransaction");
                return false;
            }
        }

        /// <summary>
        /// Joins the value attributes of the arguments with ", ", skipping nodes that have none.
        /// For example, "&amp;A" and "B" give "&amp;A, B"; an empty list gives an empty string.
        /// </summary>
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(", ", xmlNodeList.Cast<XmlNode>()
                .Where(n => n.Attributes["value"] != null)
                .Select(n => n.Attributes["value"].Value)
                    .ToArray());
        }

        /// <summary>
        /// Returns false without changing anything when the transaction structure has no attribute
        /// of that name.
        /// </summary>
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute att = trn.Structure.GetAttribute(attributeName);

            if (att == null)
                return false;

            att.Properties.SetPropertyValue(propertyName, value);
            return true;
        }

        /// <summary>
        /// A tab without a transaction node gets a warning, the main transaction's KB name, and all
        /// four modes forced to "False"; this requires a modes child to exist already. Otherwise
        /// the KB name with the "T" fallback is used. Missing mode attributes default to "False"
        /// while existing ones are kept. The description takes the current name before the name is
        /// reset to "&lt;default&gt;" or "H" plus wcname. The tab is then renamed subWorkWith.
        /// </summary>
        public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
        {
            // Get element for releated transaction, if nonexistent take main transaction for grid's related transaction
            string releatedTransactionName = GetTabTransactionName(entityManagerTab);
            string settingsTransactionName = releatedTransactionName;

            if (releatedTransactionName == "")
            {
                // Related transaction not found in node entityManager tab, theoretically must be there
                string warning = "View  " + entityManagerNode.Attributes["name"].Value
                    + " Tab Code: " + entityManagerTab.Attributes["name"].Value
                    + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value
                    + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
                LogInstanceWarning(entityManagerTab, warning);
                releatedTransactionName = mainTransactionInKBName;
                // The settings name stays the instance name while the KB name may be "T"-prefixed,
                // because the old config is keyed by instance names.
                settingsTransactionName = mainTransactionName;
                XmlNode archivo = entityManagerTab.SelectSingleNode("modes");
                if (archivo.Attributes["Insert"] == null)
                {
                    XmlAttribute attribute = archivo.OwnerDocument.CreateAttribute("Insert");
                    archivo.Attributes.Append(attribute);
                }
                archivo.Attributes["Insert"].Value = "False";
                if (archivo.Attributes["Update"] == null)
                {
                    XmlAttribute attribute = archivo.OwnerDocument.CreateAttribute("Update");
                    archivo.Attributes.Append(attribute);
                }
                archivo.Attributes["Update"].Value = "False";
                if (archivo.Attributes["Delete"] == null)
                {
                    XmlAttribute attribute = archivo.OwnerDocument.CreateAttribute("Delete");
                    archivo.Attributes.Append(attribute);
                }
                archivo.Attributes["Delete"].Value = "False";
                if (archivo.Attributes["Display"] == null)
                {
                    XmlAttribute attribute = archivo.OwnerDocument.CreateAttribute("Display");
                    archivo.Attributes.Append(attribute);
                }
                archivo.Attributes["Display"].Value = "False";
            }
            else
            {
                releatedTransactionName = GetTransactionNameInKB(releatedTransactionName);
            }

            SetRelatedTransactionInTab(entityManagerTab, releatedTransactionName);

            XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
                entityManagerTab.AppendChild(modesNode);
            }

            if (modesNode.Attributes["Insert"] == null)
            {
                XmlAttribute InsertAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
                InsertAttribute.Value = "False";
                modesNode.Attributes.Append(InsertAttribute);
            }
            if (modesNode.Attributes["Update"] == null)
            {
                XmlAttribute UpdateAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
                UpdateAttribute.Value = "False";
                modesNode.Attributes.Append(UpdateAttribute);
            }
            if (modesNode.Attributes["Delete"] == null)
            {
                XmlAttribute DeleteAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
                DeleteAttribute.Value = "False";
                modesNode.Attributes.Append(DeleteAttribute);
            }
            if (modesNode.Attributes["Display"] == null)
            {
                XmlAttribute DisplayAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
                DisplayAttribute.Value = "False";
                modesNode.Attributes.Append(DisplayAttribute);
            }

            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            string subWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, settingsTransactionName);
            string newSubWorkWithName = entityManagerTab.Attributes["wcname"].Value;
            if (newSubWorkWithName == subWorkWithName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + newSubWorkWithName;
            }

            RenameElement(entityManagerTab, "subWorkWith");
        }

        private string GetTransactionNameInKB(string relatedTransactionName)
        {
            // Adds the "T" prefix whenever the plain name is missing, without checking that the
            // prefixed name exists.
            if (Transaction.Get(currentModel, new QualifiedName(relatedTransactionName)) == null)
            {
                relatedTransactionName = "T" + relatedTransactionName;
            }
            return relatedTransactionName;
        }

        /// <summary>
        /// Loads the base instance named by baseinstance and converts its attributes, throwing when
        /// the file or its selection/attributes is missing. It removes fixed-data and main-key
        /// attributes, then puts the result in place of the tab's attributes. The base instance's
        /// transaction node is copied only when the tab has none.
        /// </summary>
        public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            XmlDocument defaultGridXml = new XmlDocument();
            string defaultGridInstancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
            if (File.Exists(defaultGridInstancePath))
            {
                defaultGridXml.Load(defaultGridInstancePath);
            }
            else
            {
                throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + "not found");
            }
            ConvertAttributesAndVariables(defaultGridXml);

            XmlNode referencedAttributesNode = defaultGridXml.SelectSingleNode("//selection/attributes");

            if (referencedAttributesNode == null)
            {
                throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + " doesn´t have selection node");
            }
            FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

            XmlNode gridAttribsNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);

            if (entityManagerTab.SelectSingleNode("attributes") != null)
            {
                entityManagerTab.ReplaceChild(gridAttribsNode, entityManagerTab.SelectSingleNode("attributes"));
            }
            else
            {
                entityManagerTab.AppendChild(gridAttribsNode);
            }

            if (entityManagerTab.SelectSingleNode("transaction") == null)
            {
                XmlNode releatedTrnNode = defaultGridXml.SelectSingleNode("Pattern/instance/transaction");
                if (releatedTrnNode != null)
                {
                    entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(releatedTrnNode, true));
                }
            }
        }

        /// <summary>
        /// Removes from the base grid the attributes listed in the view's fixed data and the main
        /// transaction's key attributes. Key attributes are matched on the string form of
        /// ObjClass.Attribute followed by a hyphen and the name, so only values written in that
        /// form match.
        /// </summary>
        public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
        {
            Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }
            if (fixedData != null)
            {
                foreach (XmlNode fixedAttribute in fixedData.SelectNodes("attributes/attribute"))
                {
                    XmlNode foundNode = MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
                    if (foundNode != null)
                    {
                        referencedAttributesNode.RemoveChild(foundNode);
                    }
                }
            }
            foreach (TransactionAttribute pk in mainTransaction.Structure.Root.PrimaryKey)
            {
                XmlNode foundNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertReferenceToName(pk.Attribute.Name), referencedAttributesNode);
                if (foundNode != null)
                {
                    referencedAttributesNode.RemoveChild(foundNode);
                }
            }
        }

        /// <summary>
        /// Returns the first attribute child whose attribute value equals attName exactly, or null.
        /// </summary>
        private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
        {
            foreach (XmlNode sn in referencedAttributesNode.SelectNodes("attribute"))
            {
                if (attName == sn.Attributes["attribute"].Value)
                {
                    return sn;
                }
            }
            return null;

        }
        /// <summary>
        /// Moves wcname into gxobject, switching to the dummy web panel with a warning when "H"
        /// plus the name does not exist. Parameters become arguments. Any argument that is neither
        /// a KB attribute nor an "&amp;" variable gets an error note, so "&amp;Id" passes and "Id +
        /// 1" is flagged.
        /// </summary>
        public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
        {
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            #region  Validation  of properties before conversion
            RenameAttribute(entityManagerTab, "wcname", "gxobject");

            string gxObjectSRC = ConvertReferenceToName(entityManagerTab.Attributes["gxobject"].Value.ToString());
            if (WebPanel.Get(currentModel, new QualifiedName("H" + gxObjectSRC)) == null)
            {
                string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
                entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
                LogWarning(message);
                LogInstanceError(entityManagerTab, message);
            }
            #endregion Validation

            ConvertReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
            RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
            RenameElements(entityManagerTab, "parameters/parameter", "argument");
            RenameElements(entityManagerTab, "parameters", "arguments");

            // U.D. web components variables definition are made with main level values
            foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
            {
                string refValue = argument.Attributes["value"].Value;
                if (Attribute.Get(currentModel, refValue) == null && !refValue.StartsWith("&") )
                {
                    LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", refValue));
                }
            }

            RenameElement(entityManagerTab, "userDefined");
        }

        #endregion

        public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
        {
            //Instance built from converting a 9.0 kbentityService instance is overwriten
            return new List<KBObjectNameKey>();
        }


        /// <summary>
        /// Applies data from the old instance and from the conversion to the main transaction. That
        /// covers the business entity name, the five activity names (a missing attribute clears the
        /// property), and the collected link settings. Each change marks the transaction dirty.
        /// </summary>
        public override void PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
        {
            Transaction mainTransaction = instance.Parent as Transaction;

            XmlNode oldInstanceRoot = oldInstanceFile.Document.DocumentElement;
            #region Business Entity - PostConvertionActionMoveBusinnessNameToFolder
            if (oldInstanceRoot.SelectSingleNode("BusinessEntity") != null)
            {
                XmlNode businessEntityNode = oldInstanceRoot.SelectSingleNode("BusinessEntity");
                if (businessEntityNode.Attributes["name"] != null && !string.IsNullOrEmpty(businessEntityNode.Attributes["name"].Value))
                {
                    Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.SetValue(mainTransaction, businessEntityNode.Attributes["name"].Value);
                    mainTransaction.Dirty = true;
                }
            }
            #endregion
            #region ActivityNaming
            if (oldInstanceRoot.SelectSingleNode("ActivityNaming") != null)
            {
                XmlNode activityNamingNode = oldInstanceRoot.SelectSingleNode("ActivityNaming");

                SetPropertyValue(mainTransaction, Jalnora.SELDAZO.Common.PropertyDefinitions.InsertUserActivityProperty.Instance.Name, activityNamingNode.Attributes["insert"]);
                SetPropertyValue(mainTransaction, Jalnora.SELDAZO.Common.PropertyDefinitions.UpdateUserActivityProperty.Instance.Name, activityNamingNode.Attributes["update"]);
                SetPropertyValue(mainTransaction, Jalnora.SELDAZO.Common.PropertyDefinitions.DeleteUserActivityProperty.Instance.Name, activityNamingNode.Attributes["delete"]);
                SetPropertyValue(mainTransaction, Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.Name, activityNamingNode.Attributes["display"]);
                SetPropertyValue(mainTransaction, Jalnora.SELDAZO.Common.PropertyDefinitions.ListUserActivityProperty.Instance.Name, activityNamingNode.Attributes["list"]);

                mainTransaction.Dirty = true;
            }
            #endregion

            #region Link Attribute
            if (_autoLinkTransactionAttribute.Count > 0)
            {
                foreach (AutoLinkTransactionAttribute att in _autoLinkTransactionAttribute)
                {
                    // Each collected entry writes AutoLink, LinkTo and LinkToParameters. Entries
                    // whose attribute is not in the structure are skipped by
                    // SetPropertyInTransactionAttribute.
                    SetPropertyInTransactionAttribute(mainTransaction, att.AttributeName, "AutoLink", att.AutoLinkValue);
                    SetPropertyInTransactionAttribute(mainTransaction, att.AttributeName, "LinkTo", att.WebPanelToLink);
                    SetPropertyInTransactionAttribute(mainTransaction, att.AttributeName, "LinkToParameters", att.ObjectParameters);
                }

                mainTransaction.Structure.Dirty = true;
                mainTransaction.Dirty = true;
            }
            #endregion
        }

        /// <summary>
        /// A missing attribute sets the property to an empty string instead of leaving its previous
        /// value.
        /// </summary>
        public void SetPropertyValue(Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
        {
            if (nodeAttribute == null)
            {
                mainTransaction.SetPropertyValue(protertyName, string.Empty);
                return;
            }
            mainTransaction.SetPropertyValue(protertyName, nodeAttribute.Value);
        }
    }
}
