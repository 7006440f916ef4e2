/*
 * Builds the list of object renamings needed to import an older pattern instance, mapping each
 * generated web panel, export procedure, report and multi-row SDT from its old name to its new
 * one. The old instance XML is walked level by level; selections, views and tabs each add
 * ObjectTransformation entries. Each new name comes either from the new settings (when the old
 * object still had its default name) or from "H" plus the old name. GetParentObject has to run
 * before GetPatternInstanceToAppend, since it sets the main transaction fields that method reads.
 * FindOldSettingsFile must load the old settings before GetBaseImagePath reads them, and the
 * logging helpers all write under one shared namespace key.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Fields such as instanceBasePath, oldSettingsFile, currentModel and mainTransactionName are
    /// not declared here, so they are inherited from PatternImportHelper together with
    /// ConvertReferenceToName and GetTransactionObject.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns a new list that holds every mapping for the instance, in document order. This
        /// method needs the /instance/transaction element and its name attribute, unlike
        /// GetParentObject, which returns null when they are absent. It works out the main
        /// transaction itself rather than reading the field that GetParentObject sets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
        {
            BaseCollection<ObjectTransformation> objectTransfromationList = new BaseCollection<ObjectTransformation>();
            // The converted name is the one compared with each level name below, so levels must
            // carry the same converted form to be treated as the main level.
            string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

            Transaction mainTransaction = GetTransactionObject(mainTransactionName);

            // "//level" matches level elements at any depth, so nested levels are handled too,
            // each in document order.
            foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
            {
                string levelName = levelNode.Attributes["name"].Value;
                foreach (XmlNode selNode in levelNode.SelectNodes("selection"))
                {
                    string newGridName;

                    // The names depend only on the level, not on the selection node, so a level
                    // with two selection elements adds two identical WorkWith entries; each entry
                    // is followed by that selection's own grid entries.
                    if (mainTransactionName == levelName)
                    {
                        newGridName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    }
                    else
                    {
                        // For a non-main level the new name is the old one again: if the config
                        // gives "X", both the old and the new object are named "HX".
                        newGridName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
                    }

                    string oldGridName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);

                    // Old generated web panels carry an "H" prefix in front of the config name,
                    // and every web panel entry in this method follows that rule.
                    ObjectTransformation workwithGrid = new ObjectTransformation("H" + oldGridName, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);

                    objectTransfromationList.Add(workwithGrid);

                    // Passing true makes the export and report lookups use the main transaction
                    // name instead of the grid name.
                    AddGridObjectTransformation(objectTransfromationList, oldSettingsFile, newSettingsFile, selNode, oldGridName, newGridName, mainTransactionName, true);
                }

                // Only the first view element of a level is used; a level without one adds no view
                // or tab entries.
                XmlNode viewTab = levelNode.SelectSingleNode("view");
                if (viewTab != null)
                {
                    string newWpName;

                    if (mainTransactionName == levelName)
                    {
                        newWpName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    }
                    else
                    {
                        newWpName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
                    }

                    string oldName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);

                    ObjectTransformation entityManagerWP = new ObjectTransformation("H" + oldName, ObjClass.WebPanel, newWpName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);

                    objectTransfromationList.Add(entityManagerWP);

                    foreach (XmlNode tabNode in viewTab.SelectNodes("tabs/tab"))
                    {

                        // Grid and DefaultGrid tabs are treated as subordinate grids, and Tabular
                        // tabs become paralel or general components. A tab of any other type adds
                        // nothing.
                        if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
                        {
                            XmlNode trnNode = tabNode.SelectSingleNode("transaction");
                            // A DefaultGrid tab takes its transaction from a separate base
                            // instance file and ignores any transaction element in the tab itself.
                            if (tabNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                XmlDocument baseInstance = new XmlDocument();

                                // The referenced instance is loaded from the same folder as the
                                // instance being imported, with the ".GarroTix" extension
                                // added to the "baseinstance" value; a missing file stops the
                                // whole conversion rather than skipping the tab.
                                string baseInstanceFile = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
                                if (File.Exists(baseInstanceFile))
                                {
                                    baseInstance.Load(baseInstanceFile);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + baseInstanceFile + "not found");
                                }

                                // The base file is queried from a Pattern root element; if that
                                // path is missing, trnNode becomes null and the tab falls back to
                                // the main transaction.
                                trnNode = baseInstance.SelectSingleNode("Pattern/instance/transaction");
                            }

                            string tabTrnName = string.Empty;
                            Transaction tabTrn = null;
                            // A tab with no transaction element is taken to belong to the main
                            // transaction.
                            if (trnNode != null)
                            {
                                tabTrnName = ConvertReferenceToName(trnNode.Attributes["name"].Value);
                                tabTrn = GetTransactionObject(tabTrnName);
                            }
                            else
                            {
                                tabTrnName = mainTransactionName;
                                tabTrn = mainTransaction;
                            }

                            string newSubWpName = string.Empty;
                            // A wcname equal to the default name the old config would give this
                            // main/tab pair means the component was never renamed, so it takes the
                            // new default name. Otherwise it keeps its own name: wcname "Foo" maps
                            // "HFoo" to "HFoo".
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, tabTrnName) == tabNode.Attributes["wcname"].Value)
                            {
                                newSubWpName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, tabTrn.Name);
                            }
                            else
                            {
                                newSubWpName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation subGrid = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWpName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);

                            objectTransfromationList.Add(subGrid);

                            // Passing false makes the report lookups use the tab's wcname as the
                            // old grid name.
                            AddGridObjectTransformation(objectTransfromationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWpName, mainTransactionName, false);
                        }
                        else if (tabNode.Attributes["type"].Value == "Tabular")
                        {
                            XmlNode trnNode = tabNode.SelectSingleNode("transaction");
                            if (trnNode != null)
                            {
                                string tabTrnName = ConvertReferenceToName(trnNode.Attributes["name"].Value);
                                Transaction tabTrn = GetTransactionObject(tabTrnName);

                                // A tab showing a different transaction becomes a paralel
                                // component, and a tab showing the main transaction becomes a
                                // general component.
                                if (tabTrnName != mainTransactionName)
                                {
                                    string tabWpName = string.Empty;
                                    // Unlike the other config lookups, this one receives no old
                                    // settings document; it is given only the two transaction
                                    // names.
                                    string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, tabTrnName);
                                    if (tabNode.Attributes["wcname"].Value == oldParalelName)
                                    {
                                        tabWpName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, tabTrn.Name);
                                    }
                                    else
                                    {
                                        tabWpName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    objectTransfromationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, tabWpName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                                }
                                else
                                {
                                    string tabWpName = string.Empty;
                                    // Here the old general name is looked up by the level name,
                                    // while the branch for a tab with no transaction element uses
                                    // the main transaction name.
                                    string oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName);
                                    if (oldGeneralName == tabNode.Attributes["wcname"].Value)
                                    {
                                        tabWpName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                    }
                                    else
                                    {
                                        tabWpName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    objectTransfromationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, tabWpName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                                }
                            }
                            else
                            {
                                string tabWpName = string.Empty;
                                string oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName);
                                if (oldGeneralName == tabNode.Attributes["wcname"].Value)
                                {
                                    tabWpName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                }
                                else
                                {
                                    tabWpName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                objectTransfromationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, tabWpName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                            }

                        }
                    }
                }
            }

            // The list is empty, not null, when the instance has no level elements.
            return objectTransfromationList;
        }

        /// <summary>
        /// Adds up to three entries for one grid: an Excel export procedure with a "P" prefix, a
        /// print report with an "R" prefix (also of class Procedure), and a multi-row SDT. Each
        /// entry is added only when the grid node declares the matching action. New names always
        /// come from the new settings, keyed by the new grid name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // Work-with grids take their old report names from the main transaction, and
                // subordinate grids take them from their own old grid name.
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName),
                                                ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName),
                                                ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
            }

            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
            {
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName),
                                                ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName),
                                                ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
                }
            }

            // The SDT name is the grid name plus "SDT". On the new side the web panel prefix is
            // removed first, so old grid "X" gives old SDT "XSDT".
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT",
                                            ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
        {
            return null;
        }

        public override Version InstanceVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return new Version(10, 80);
            }
        }

        /// <summary>
        /// The auto-link collection and the model are reset before either early return, so they are
        /// fresh even when null is returned. Null means the instance has no transaction element, or
        /// the element's name attribute is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
            XmlElement mainTrnName = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;
            this._autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
            this.currentModel = model;

            if (mainTrnName == null)
            {
                return null;
            }

            string mainTransactionName = mainTrnName.GetAttribute("name");
            if (string.IsNullOrEmpty(mainTransactionName))
            {
                return null;
            }

            // The converted name is stored so that later steps use the same form that
            // GetObjectsTransformationFromOldInstance compares with level names.
            mainTransactionName = ConvertReferenceToName(mainTransactionName);
            this.mainTransactionName = mainTransactionName;
            // This must come before GetPatternInstanceToAppend, which reads _mainTransactionObject
            // rather than the name passed to it.
            this._mainTransactionObject = GetTransactionObject(this.mainTransactionName);
            this.patternInstanceToAppend = GetPatternInstanceToAppend(mainTransactionName);

            // The parent key identifies the main transaction by its converted name within the
            // given model.
            return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(mainTransactionName));
        }

        /// <summary>
        /// The result depends only on _mainTransactionObject. The cast throws InvalidCastException
        /// if that field holds something other than a Transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            Transaction mainTransactionObject = (Transaction)this._mainTransactionObject;
            return K2BPattern.EntityServices.Instance.GetPatternInstanceToAppend(mainTransactionObject);
        }

        /// <summary>
        /// Loads garrotix.config from the instance folder into oldSettingsFile and replaces any
        /// document loaded before. A missing file throws instead of leaving the field unset, so
        /// later reads of the old settings can assume it is loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
protected void FindOldSettingsFile()
        {
            string settingsFile = Path.Combine(this.instanceBasePath, "garrotix.config");
            if (File.Exists(settingsFile))
            {
                this.oldSettingsFile = new XmlDocument();
                this.oldSettingsFile.Load(settingsFile);
            }
            else
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + this.instanceBasePath); ;
            }
        }

        /// <summary>
        /// Needs FindOldSettingsFile to have run first, and needs a Config/ImagePath element under
        /// the root element; the image path is that element's text as written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
protected string GetBaseImagePath()
        {
            XmlNode imagePathNode = this.oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath");
            return imagePathNode.InnerText;
        }

        /// <summary>
        /// CreateLog opens the log under the shared namespace key. It should come before any Log or
        /// LogWarning call, with ReleaseLog closing it afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
private void CreateLog()
        {
            KBLog.NewLog(GeneXus90ConversionHelper.NamespaceKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void ReleaseLog()
        {
            KBLog.Release(GeneXus90ConversionHelper.NamespaceKey, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void Log(string message)
        {
            KBLog.LogInformation(GeneXus90ConversionHelper.NamespaceKey, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void LogWarning(string message)
        {
            KBLog.LogWarning(GeneXus90ConversionHelper.NamespaceKey, message);
        }

        /// <summary>
        /// Errors and warnings are stored under different child element names, so both can be
        /// attached to the same node at once.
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
        /// Attaches a message to an instance XML node. On first use it creates the child element
        /// with an empty errorMessage attribute; later messages are appended with "; ", so "a" then
        /// "b" gives "a; b".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlNode logNode = node.SelectSingleNode(nodeName);
            if (logNode == null)
            {
                logNode = node.OwnerDocument.CreateElement(nodeName);
                logNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(logNode);
            }

            // A freshly created attribute has an empty value, so the first message always takes
            // the else branch and is not preceded by a separator.
            if (logNode.Attributes["errorMessage"].Value != null && logNode.Attributes["errorMessage"].Value != string.Empty)
            {
                logNode.Attributes["errorMessage"].Value += "; " + message;
            }
            else
            {
                logNode.Attributes["errorMessage"].Value = message;
            }
        }
    }
}
