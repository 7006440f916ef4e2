/*
 * Builds, from an old pattern instance XML and its old config document, a list of
 * ObjectTransformation entries, each holding an old object name, an object class, a new name and a
 * generated-object kind. GetObjectsTransformationFromOldInstance walks every level of the
 * instance. Each selection yields a work-with entry and then its export, report and SDT entries
 * through AddGridObjectTransformation; a view yields an entity-manager entry plus one entry per
 * grid or tabular tab. GetParentObject resolves the main transaction and stores it, its name in
 * the model, the model and the pattern instance to append in fields for other members.
 * GetBaseImagePath reads the oldSettingsFile document that FindOldSettingsFile loads; the
 * remaining private helpers write to the instance log or attach conversion messages to instance
 * nodes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Util;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Language.QO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Intf;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Template.Base;
using Artech.Common.Helpers.Structure;
using Artech.Template.Base.Parts;
using Artech.Packages.Patterns.Custom.Template;
using GarmeLin.K2B.Common;



namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(
			XmlDocument oldSettingsFile,
			PatternSettings newSettingsFile,	
			OldInstanceFile oldInstanceFile
			){
			// Entries are added in document order: levels in order, and within a level its
			// selections before its view, with view tabs in their listed order.
			BaseCollection<ObjectTransformation> transformations = new BaseCollection<ObjectTransformation>();
			// The instance must have an /instance/transaction element with a name attribute;
			// otherwise the chained dereference throws NullReferenceException before anything is
			// collected.
			string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			// mainTransaction.Name is the key for new-settings lookups, while mainTransactionName,
			// the converted reference, is the key for old-config lookups.
			Transaction mainTransaction = GetTransactionObject(mainTransactionName);


			// "//level" matches level elements at any depth, so nested levels are visited too;
			// trnName is the raw name attribute and is not passed through ConvertReferenceToName.
			foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string trnName = levelNode.Attributes["name"].Value;
				foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
				{
                    string newWorkWithName;
                    // Only the main transaction's level gets a name from the new settings; other
                    // levels keep their old selection name, so if the config gives "WWLine" the
                    // entry maps "HWWLine" to "HWWLine".
                    if (mainTransactionName == trnName)
                    {
                        newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    }
                    else
                    { 
                        newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
                    }

                    string oldWorkWithGridName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
					ObjectTransformation selectionTransformation = new ObjectTransformation("H" + oldWorkWithGridName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					transformations.Add(selectionTransformation);
                    // Passes the selection node as the grid and the old name without the "H"
                    // prefix; isWorkWith true makes export and report names derive from the main
                    // transaction name.
                    AddGridObjectTransformation(transformations, oldSettingsFile, newSettingsFile, selectionNode, oldWorkWithGridName, newWorkWithName, mainTransactionName, true);                    
				}
				// Only the first view child of a level is considered.
				XmlNode viewNode = levelNode.SelectSingleNode("view");
				if (viewNode != null)
				{
                    string newManagerName;
                    if (mainTransactionName == trnName)
                    {
                        newManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                    }
                    else
                    { 
                        newManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
                    }
                    // Entity managers follow the same rule as selections: the new-settings name
                    // for the main level, otherwise the old view name with "H" prepended.
                    string newManagerForConfigurationName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
					transformations.Add(new ObjectTransformation("H" + newManagerForConfigurationName, ObjClass.WebPanel, newManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager));					
					foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
					{
						// Only Grid, DefaultGrid and Tabular tabs produce entries; tabs of any
						// other type are passed over.
						if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
						{
							//Get the transaction of the SubordinatedWorkWith
							XmlNode gridTransactionNode = tabNode.SelectSingleNode("transaction");
							//If it is a default grid, the transaction comes from the instance created for the default grid pattern
							if (tabNode.Attributes["type"].Value == "DefaultGrid")
							{
								XmlDocument instanceDoc = new XmlDocument();
								// The ".GarroTix" suffix is added after Path.Combine, so
								// baseinstance must be a bare file name without an extension,
								// relative to instanceBasePath.
								string filePath = Path.Combine((string)instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
								if (File.Exists(filePath))
								{
									instanceDoc.Load(filePath);
								}
								else
								{
									// The exception leaves the method, so no collection is
									// returned for the instance.
									throw new ApplicationException("Default Grid instance " + filePath + "not found");
								}
								// The default-grid file has a Pattern root element, so its path
								// differs from the /instance path used for the main instance.
								gridTransactionNode = instanceDoc.SelectSingleNode("Pattern/instance/transaction");
							}
							string subGridTransactionName = string.Empty;
							Transaction subGridTransaction = null;
							if (gridTransactionNode != null)
							{
								subGridTransactionName = ConvertReferenceToName(gridTransactionNode.Attributes["name"].Value);
								subGridTransaction = GetTransactionObject(subGridTransactionName);
							}
							else
							{
								// A grid tab with no transaction element is treated as belonging
								// to the main transaction.
								subGridTransactionName = mainTransactionName;
								subGridTransaction = mainTransaction;
							}

                            string newSubWorkWithName = string.Empty;
                            // If the tab's wcname matches the name the old config gave this
                            // main/sub transaction pair, the new settings name it; otherwise the
                            // old name is kept with "H" prepended.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subGridTransactionName) == tabNode.Attributes["wcname"].Value)
                            {
                                newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subGridTransaction.Name);
                            }
                            else
                            {
                                newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
                            }

                            ObjectTransformation subTabTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
                            transformations.Add(subTabTransformation);
                            // isWorkWith false makes export and report names derive from the tab's
                            // wcname rather than the main transaction.
                            AddGridObjectTransformation(transformations, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);

						}
						else if (tabNode.Attributes["type"].Value == "Tabular")
						{
							XmlNode tabularTransactionNode = tabNode.SelectSingleNode("transaction");
							if (tabularTransactionNode != null)
							{
								string tabularTransactionName = ConvertReferenceToName(tabularTransactionNode.Attributes["name"].Value);
								Transaction tabularTransaction = GetTransactionObject(tabularTransactionName);
								//If the transaction is not the same of the entity
								if (tabularTransactionName != mainTransactionName)
								{
                                    string newParalelName = string.Empty;
                                    string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, tabularTransactionName);
                                    // A wcname that differs from the old config's parallel name
                                    // keeps its old name with "H" prepended.
                                    if (tabNode.Attributes["wcname"].Value == oldParalelName)
                                    {
                                        newParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, tabularTransaction.Name);
                                    }
                                    else
                                    {
                                        newParalelName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
                                    transformations.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								//else is the general component
								else
								{
									string newGeneralName = string.Empty;
                                    // Compared with the general name the old config gives for the
                                    // level's transaction.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, trnName) == tabNode.Attributes["wcname"].Value)
                                    {
                                        newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                    }
                                    else
                                    {
                                        newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                    }
									transformations.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{
                                // A tabular tab with no transaction element is treated as the main
                                // transaction's general component.
                                string newGeneralName = string.Empty;
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
                                {
                                    newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
                                }
                                else
                                {
                                    newGeneralName = "H" + tabNode.Attributes["wcname"].Value;
                                }
                                transformations.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value,ObjClass.WebPanel, newGeneralName , ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}
						}
					}
				}
			}

            return transformations;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            
            // The Excel, Print and SDT checks are independent, so one grid adds from zero to three
            // entries; Excel exports map old "P"-prefixed procedure names.
            if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
            {
                // For work-with grids the old export name is keyed on the main transaction; for
                // subordinated grids it is keyed on the old grid name.
                if (isWorkWith)
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                else
                {
                    transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
                }
                
            }

            // Print actions map old "R"-prefixed report procedures to the report name the new
            // settings derive from the new grid name.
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
                // The old SDT name is the unprefixed old grid name plus "SDT"; the new one strips
                // the web panel prefix from the new grid name first.
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }

        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile,	object newSettingsFile,	object oldInstanceFile)
		{
			return null;
		}

		public override Version InstanceVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Version(10, 80) has Major 10 and Minor 80.
				return new Version(10, 80);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject(
			KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile){
			XmlElement mainTransactionElement = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			// These two fields are reset before the null checks, so they are set even when the
			// method returns null.
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;
			// Returns null when the instance has no transaction element.
			if (mainTransactionElement == null)
			{
				return null;
			}
			string transactionName = mainTransactionElement.GetAttribute("name");
			// XmlElement.GetAttribute returns an empty string for a missing attribute, so this
			// check also covers an absent name.
			if (string.IsNullOrEmpty(transactionName))
			{
				return null;
			}
			transactionName = ConvertReferenceToName(transactionName);
			mainTransactionName = transactionName;
			_mainTransactionObject = GetTransactionObject((string)mainTransactionName);
			mainTransactionInKBName = (string)(_mainTransactionObject.Name);
			patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);
			// The key uses the converted transaction name and the Transaction class within the
			// given model.
			return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			Transaction trnObject = (Transaction)(_mainTransactionObject);
			// The pattern instance is looked up from the stored main transaction object.
			return (PatternInstance)(K2BPattern.EntityServices.Instance.GetPatternInstance(trnObject));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile(){			
			// The config file is expected in the folder of the instance
			string oldSettingsFilePath = Path.Combine((string)instanceBasePath, "garrotix.config");
			if (!File.Exists(oldSettingsFilePath))
			{
				throw  new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
			}
			oldSettingsFile = new XmlDocument();
			oldSettingsFile.Load(oldSettingsFilePath);
		}

		// This method is used to calc image path
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath(){
			// Reads oldSettingsFile as loaded by FindOldSettingsFile; a config without
			// Config/ImagePath makes SelectSingleNode return null, and reading InnerText then
			// throws NullReferenceException.
			return (string)(oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText);
		}		
		
		// This methods manage the log file		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLog(){
			// CreateLog and ReleaseLog both pass LOG_NAME under instanceLogPath, so they address
			// the same log that Log and LogWarning write to.
			instanceLog.CreateLog((string)(instanceLogPath), this.LOG_NAME);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseLog(){
			instanceLog.ReleaseLog((string)(instanceLogPath), this.LOG_NAME, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log(string message){
			instanceLog.Log((string)(instanceLogPath), message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogWarning(string message){
			instanceLog.LogWarning((string)(instanceLogPath), message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceError(XmlNode node, string message){
			// Errors and warnings differ only in the child element name under which the message is
			// stored.
			LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceWarning(XmlNode node, string message){
			LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			// The relative XPath finds only a direct child of node with that name.
			XmlNode errorNode = node.SelectSingleNode(nodeName);
			//If the node doesn't contain an error node, create it with an empty errorMessage attribute
			if (errorNode == null)
			{
				// A new element starts with an empty errorMessage attribute, so the check below
				// reads an empty string rather than null; an existing element must already carry
				// that attribute.
				errorNode = node.OwnerDocument.CreateElement(nodeName);
				errorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
				node.AppendChild(errorNode);
			}
			//If the error element already contains errors, concat the message with a null character as a divisor
			if (!string.IsNullOrEmpty(errorNode.Attributes["errorMessage"].Value))
			{
				// Messages are joined with a NUL character, so an existing "A" plus message "B"
				// gives "A\0B".
				errorNode.Attributes["errorMessage"].Value = errorNode.Attributes["errorMessage"].Value + '\0' + message;
			}
			else
			{
				errorNode.Attributes["errorMessage"].Value = message;
			}
		}
	}
}
