/*
 * Builds the list of web panel, procedure and SDT renames needed when an older pattern instance
 * XML is imported, pairing names derived from the old config file with names taken from the new
 * pattern settings. GetParentObject reads the instance's main transaction and stores it, with the
 * model and the matching pattern instance, in shared members, so it has to run before anything
 * that reads them. GetObjectsTransformationFromOldInstance walks the instance's levels and tabs
 * and hands each grid to AddGridObjectTransformation for its export, report and multirow entries.
 * FindOldSettingsFile loads the old config into a member that GetBaseImagePath later reads, and
 * the log helpers write either to the knowledge base log or into the instance XML itself.
 */
namespace GarmeLin.GarroTix
{
   using System;
   using System.Runtime.CompilerServices;
   using System.Xml;
   using Jalnora.Packages.Patterns.Custom;
   using Jalnora.SELDAZO.Common;
   using Jalnora.Common.Collections;
   using Jalnora.Common.Diagnostics;
   using Jalnora.Common.Helpers.Structure;
   using Jalnora.Architecture.Common.Objects;
   using Jalnora.Packages.Patterns.Objects;
   using Jalnora.Genexus.Common.Objects.Properties;
   using Jalnora.Architecture.UI.Framework.Helpers;
   using Jalnora.Common.Helpers;
   using System.IO;
   using Jalnora.Architecture.Common.Helpers;
   using Jalnora.Genexus.Common;
   using Jalnora.Genexus.Common.Objects;
   using Jalnora.Udm.Framework;
   using Jalnora.Common.Properties;
   using Jalnora.SELDAZO.WebPanelBuilderGen.GenexusGenClass;
   using Jalnora.SELDAZO.WebPanelBuilderGen;
   using Jalnora.Architecture.UI.Framework.Objects.Menu.ContextMenu;
   using LanviRa.Core;
   using Jalnora.SELDAZO.ObjectDesigner;
   using Jalnora.Architecture.Language.Services;
   using System.Linq;
   using Jalnora.Common;
   using Jalnora.Common.Properties.Attributes;
   using System.Windows.Forms;
   using LanviRa.Resources;

   /// <summary>
   /// Its methods read and set the shared members instanceBasePath, oldSettingsFile,
   /// mainTransactionName, _mainTransactionObject, currentModel, patternInstanceToAppend and
   /// knowledgeBaseLog, so results depend on the order in which the import calls them.
   /// </summary>
   internal class TalroVo :Jalnora.Packages.Patterns.Custom.PatternImportHelper
   {

	  /// <summary>
	  /// Collects transformations level by level. Each selection under a level gives a WorkWith
	  /// plus its grid extras. Each level with a view gives an EntityManager plus one entry per
	  /// Grid, DefaultGrid or Tabular tab. The main transaction name used here is a local read from
	  /// the instance, not the shared member set by GetParentObject.
	  /// </summary>
	  [MethodImplAttribute(MethodImplOptions.NoInlining)]
	  public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance (XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
	  {
		 BaseCollection<ObjectTransformation> originalObjectList = new BaseCollection<ObjectTransformation>();
		 //Transaction Transformations
		 string mainTransactionReference = oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value;
		 // The reference in the name attribute is turned into a plain name before lookup. A
		 // missing /instance/transaction node or name attribute throws on the line above, so the
		 // instance must have a main transaction.
		 string mainTransactionName = ConvertReferenceToName(mainTransactionReference);
		 Transaction mainTransaction = GetTransactionObject(mainTransactionName);
		 // "//level" matches level elements at any depth, so nested levels are visited in document
		 // order along with top-level ones.
		 XmlNodeList levelList = oldInstanceFile.Document.SelectNodes("//level");
		 foreach (XmlNode levelNode in levelList)
		 {
		 string levelTransactionName = levelNode.Attributes["name"].Value;
		 XmlNodeList gridNodeList = levelNode.SelectNodes("selection");
		 foreach (XmlNode gridNode in gridNodeList)
		 {
		 string oldWorkWithName;
		 // For the main transaction's level, the existing panel name is looked up in the new
		 // settings. For any other level it is "H" plus the selection name from the old config.
		 // The next line asks the old config the same question, so for a non-main level both sides
		 // end up equal: a config answer of "WWLine" gives "HWWLine" on both.
		 if (mainTransactionName == levelTransactionName)
		 {
		 oldWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
		 }
		 else
		 {
		 oldWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);
		 }
		 string newWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);
		 //WorkWith
		 ObjectTransformation workWithTransformation = new ObjectTransformation("H" + newWorkWithName, ObjClass.WebPanel, oldWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
		 originalObjectList.Add(workWithTransformation);
		 // Passing true makes the export and report entries use the main transaction's names from
		 // the old config rather than the grid's own name.
		 AddGridObjectTransformation(originalObjectList, oldSettingsFile, newSettingsFile, gridNode, newWorkWithName, oldWorkWithName, mainTransactionName, true);
		 }
		 //EntityManager Transformations
		 XmlNode viewNode = levelNode.SelectSingleNode("view");
		 // Levels without a view element produce no EntityManager or tab entries.
		 if (viewNode != null)
		 {
			// Same choice as for the WorkWith. The main level takes the EntityManager name from
			// the new settings; other levels take "H" plus the view name from the old config.
			string oldEntityManagerName;
			if (mainTransactionName == levelTransactionName)
			{
			   oldEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
			}
			else
			{
			   oldEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);
			}
			string newEntityManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);
			ObjectTransformation entityManagerTransformation = new ObjectTransformation("H" + newEntityManagerName, ObjClass.WebPanel, oldEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
			originalObjectList.Add(entityManagerTransformation);

			// Only tabs of type Grid, DefaultGrid or Tabular produce entries and other types are
			// skipped. A tab with no type attribute throws.
			XmlNodeList tabsNodeList = viewNode.SelectNodes("tabs/tab");
			foreach (XmlNode tabNode in tabsNodeList)
			{
			   if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")//Grid
			   {
				  XmlNode subTransactionNode = tabNode.SelectSingleNode("transaction");
				  if (tabNode.Attributes["type"].Value == "DefaultGrid")
				  {
					 XmlDocument defaultGridInstanceFile = new XmlDocument();
					 // A default grid tab takes its transaction from a separate instance file
					 // named by its baseinstance attribute with ".GarroTix" appended, for example
					 // "Orders" becomes "Orders.GarroTix" under instanceBasePath. A missing file
					 // stops the whole conversion with an exception.
					 string defaultGridInstancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
					 if (File.Exists(defaultGridInstancePath))
						defaultGridInstanceFile.Load(defaultGridInstancePath);
					 else
						throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + " not found");
					 // The separate file is read from a Pattern root element, unlike the main
					 // instance's /instance path. If it holds no transaction node, the tab falls
					 // back to the main transaction below.
					 subTransactionNode = defaultGridInstanceFile.SelectSingleNode("Pattern/instance/transaction");					
				  }
				  string subTransactionName = string.Empty;
				  Transaction subTransaction = null;
				  // A grid tab with no transaction of its own is treated as a grid of the main
				  // transaction.
				  if (subTransactionNode != null)
				  {
					 subTransactionName = ConvertReferenceToName(subTransactionNode.Attributes["name"].Value);
					 subTransaction = GetTransactionObject(subTransactionName);
				  }
				  else
				  {
					 subTransactionName = mainTransactionName;
					 subTransaction = mainTransaction;
				  }
				  string oldGridName = string.Empty;
				  // When the tab's wcname still equals the default subordinated name the old
				  // config would give, the new settings' default name is used. A tab with any
				  // other wcname keeps "H" plus that wcname.
				  if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subTransactionName) == tabNode.Attributes["wcname"].Value)
				  {
					 oldGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subTransaction.Name);
				  }
				  else
				  {
					 oldGridName = "H" + tabNode.Attributes["wcname"].Value;
				  }
				  ObjectTransformation subWorkWithTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
				  originalObjectList.Add(subWorkWithTransformation);
				  // The tab's wcname is passed as the grid's config name with isWorkWith false, so
				  // export and report names are looked up by that wcname.
				  AddGridObjectTransformation(originalObjectList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, oldGridName, mainTransactionName, false);
			   }
			   else if (tabNode.Attributes["type"].Value == "Tabular")//Tab
			   {
				  XmlNode subTransactionNode = tabNode.SelectSingleNode("transaction");
				  if (subTransactionNode != null)
				  {
					 string subTransactionName = ConvertReferenceToName(subTransactionNode.Attributes["name"].Value);
					 Transaction subTransaction = GetTransactionObject(subTransactionName);
					 // A tabular tab on another transaction becomes a parallel component. One on
					 // the main transaction, or with no transaction at all, becomes a general
					 // component.
					 if (subTransactionName != mainTransactionName)
					 {//Paralel Tabular
						string oldTabularName = string.Empty;
						// The default parallel name comes from the two transaction names alone,
						// without the old settings file, and is compared with wcname as in the
						// subordinated grid case.
						string newParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, subTransactionName);
						if (tabNode.Attributes["wcname"].Value == newParalelName)
						{
						   oldTabularName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, subTransaction.Name);
						}
						else
						{
						   oldTabularName = "H" + tabNode.Attributes["wcname"].Value;
						}

						ObjectTransformation tabularTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldTabularName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
						originalObjectList.Add(tabularTransformation);
					 }
					 else
					 {//General Tabular
						string oldGeneralName = string.Empty;
						// This branch keys the default general name by the level's transaction,
						// while the no-transaction branch below keys it by the main transaction.
						if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelTransactionName) == tabNode.Attributes["wcname"].Value)
						{
						   oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
						}
						else
						{
						   oldGeneralName = "H" + tabNode.Attributes["wcname"].Value;
						}
						ObjectTransformation generalTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
						originalObjectList.Add(generalTransformation);
					 }
				  }
				  else
				  {
					 string oldGeneralName = string.Empty;
					 if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
					 {
						oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					 }
					 else
					 {
						oldGeneralName = "H" + tabNode.Attributes["wcname"].Value;
					 }
					 ObjectTransformation generalTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, oldGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
					 originalObjectList.Add(generalTransformation);
				  }
			   }
			}
		 }
		 }
		 return originalObjectList;
	  }

	  /// <summary>
	  /// Adds up to three entries for one grid node: an Excel export procedure, a print report
	  /// procedure and a multirow SDT, each only when the grid has the matching action. Callers
	  /// pass the name derived from the old config, without the "H" prefix, as oldGridName and the
	  /// existing panel name as newGridName.
	  /// </summary>
	  [MethodImplAttribute(MethodImplOptions.NoInlining)]
	  public void AddGridObjectTransformation (BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
	  {
		 // With isWorkWith true, the old export name is keyed by the main transaction, otherwise
		 // by the grid's own name. Either way "P" is prefixed, and the other side comes from the
		 // new settings for newGridName.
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
		 // Same choice for the print report, with an "R" prefix on the name from the old config.
		 if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
		 {
			if (isWorkWith)
			{
			   transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName),  ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
			}
			else
			{
			   transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName),  ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
			}
		 }
		 // The SDT pair strips the web panel prefix from newGridName before adding "SDT", while
		 // oldGridName is used as is, so a grid named "WWLine" yields "WWLineSDT" on the first
		 // side.
		 if(GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
		 {
			transformationList.Add(new ObjectTransformation(oldGridName + "SDT",  ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
		 }
	}

	  [MethodImplAttribute(MethodImplOptions.NoInlining)]
	  public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance (object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
	  {
		 return null;
	  }

	  public override System.Version InstanceVersion
	  {
		 [MethodImplAttribute(MethodImplOptions.NoInlining)]
		 get
		 {
			return new System.Version(10, 80);
		 }
	  }

	   /// <summary>
	   /// Reads the instance's main transaction and returns a key for it in the given model.
	   /// Returns null when the transaction node or its name is missing. Before that check it
	   /// resets the auto-link attribute collection and stores the model, so even a null return
	   /// leaves those members reset.
	   /// </summary>
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   public override KBObjectNameKey GetParentObject (KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
	   {
		 XmlElement transactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
		 _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
		 currentModel = model;
		 if (transactionNode != null)
		 {
			string transactionName = transactionNode.GetAttribute("name");
			if (string.IsNullOrEmpty(transactionName))
			{
			   return null;
			}
			transactionName = ConvertReferenceToName(transactionName);
			mainTransactionName = transactionName;
			// The transaction object has to be stored before GetPatternInstanceToAppend runs,
			// because that method reads _mainTransactionObject and ignores its argument.
			_mainTransactionObject = GetTransactionObject(mainTransactionName);
			patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);
			return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
		 }
		 return null;
	  }
	  /// <summary>
	  /// Finds the pattern instance already tied to the stored main transaction. It casts
	  /// _mainTransactionObject to Transaction, so it depends on GetParentObject having set it
	  /// first.
	  /// </summary>
	  [MethodImplAttribute(MethodImplOptions.NoInlining)]
	  public PatternInstance GetPatternInstanceToAppend (string trnName)
	  {
		 Transaction trn = (Transaction) _mainTransactionObject;
		 return SELDAZOPattern.EntityServices.Instance.FindPatternInstanceByEntityGUID(trn);
	  }

	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   protected void FindOldSettingsFile()
	   {
				  // The old settings must sit as "garrotix.config" next to the instance files.
				  // Without it, the import stops instead of continuing with defaults.
				  string path = Path.Combine(instanceBasePath, "garrotix.config");
				  if (File.Exists(path))
				  {				
					 oldSettingsFile = new XmlDocument();
					 oldSettingsFile.Load(path);
				  }
				  else
				  {
					 throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
				  }
	   }

	   /// <summary>
	   /// Needs FindOldSettingsFile to have loaded oldSettingsFile first. A config without a
	   /// Config/ImagePath element throws here.
	   /// </summary>
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   protected string GetBaseImagePath()
	   {
		  return oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
	   }

	   /// <summary>
	   /// Opens the knowledge base log under the same name that ReleaseLog releases; Log and
	   /// LogWarning write through knowledgeBaseLog.
	   /// </summary>
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void CreateLog()
	   {
		  knowledgeBaseLog.Create("GarroTixImport");
	   }
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void ReleaseLog()
	   {
		  knowledgeBaseLog.Release("GarroTixImport", true);
	   }
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void Log (string message)
	   {
		  knowledgeBaseLog.WriteLine(message);
	   }
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void LogWarning (string message)
	   {
		  knowledgeBaseLog.WriteLine(message);
	   }
	   /// <summary>
	   /// Errors and warnings go into differently named child elements of the node, so each kind
	   /// accumulates in its own element.
	   /// </summary>
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void LogInstanceError (XmlNode node, string message)
	   {
		  LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
	   }

	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void LogInstanceWarning (XmlNode node, string message)
	   {
		  LogInstance(node, message, "GeneXus90WaringInConversion");
	   }

	   /// <summary>
	   /// Records a message inside the instance XML. It finds the node's child named nodeName,
	   /// creating it with an empty errorMessage attribute if absent, then stores or appends the
	   /// message there.
	   /// </summary>
	   [MethodImplAttribute(MethodImplOptions.NoInlining)]
	   private void LogInstance (XmlNode node, string message, string nodeName)
	   {
		  XmlNode patternLogNode = node.SelectSingleNode(nodeName);
		  if (patternLogNode == null)
		  {
			 patternLogNode = node.OwnerDocument.CreateElement(nodeName);
			 patternLogNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
			 node.AppendChild(patternLogNode);
		  }
		  // A first message replaces the empty value, and later ones are joined with
		  // Environment.NewLine, so "A" then "B" leaves "A", a newline, then "B".
		  if (patternLogNode.Attributes["errorMessage"].Value == null || patternLogNode.Attributes["errorMessage"].Value == string.Empty)
		  {
			 patternLogNode.Attributes["errorMessage"].Value = message;
		  }
		  else
		  {
			 patternLogNode.Attributes["errorMessage"].Value = patternLogNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
		  }
	   }
	}
}
