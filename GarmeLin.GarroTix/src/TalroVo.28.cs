/*
 * Maps an older pattern instance and its settings to the renamings of generated objects needed on
 * import, and supplies the parent transaction, settings-file loading and logging used along the
 * way. GetObjectsTransformationFromOldInstance walks every level of the old instance XML and emits
 * one entry per selection, view and qualifying tab. For grids it hands off to
 * AddGridObjectTransformation, which adds export, report and SDT entries. GetParentObject fills
 * the shared fields (model, main transaction name and object, pattern instance), and
 * GetPatternInstanceToAppend reads _mainTransactionObject, so it needs that field set first.
 * LogInstance records messages inside the instance XML itself rather than in the output log.
 */
using System;
using System.IO;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Old names are the configured old names prefixed with "H". An object on the main level
		/// takes its new name from the new settings. On any other level the new name stays "H" plus
		/// the old name, so a non-main selection configured as "Foo" maps "HFoo" to "HFoo".
		/// </summary>
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> transformations = new BaseCollection<ObjectTransformation>();
			// Resolved once; each level's name is compared with it to find the main level.
			string mainTrnName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			Transaction mainTransaction = GetTransactionObject(mainTrnName);

			foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string levelName = levelNode.Attributes["name"].Value;
				bool isMainLevel = mainTrnName == levelName;

				foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
				{
					string oldSelectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					string newSelectionName = isMainLevel
						? GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, ((Entity)mainTransaction).Name)
						: "H" + oldSelectionName;
					transformations.Add(new ObjectTransformation("H" + oldSelectionName, ObjClass.WebPanel, newSelectionName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith));
					// True makes the grid's export and report lookups use the main transaction
					// name as the configuration key.
					AddGridObjectTransformation(transformations, oldSettingsFile, newSettingsFile, selectionNode, oldSelectionName, newSelectionName, mainTrnName, true);
				}

				// A level without a view contributes only its selection entries.
				XmlNode viewNode = levelNode.SelectSingleNode("view");
				if (viewNode == null)
				{
					continue;
				}

				string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
				string newViewName = isMainLevel
					? GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, ((Entity)mainTransaction).Name)
					: "H" + oldViewName;
				transformations.Add(new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, newViewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager));

				foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
				{
					string tabType = tabNode.Attributes["type"].Value;
					// Only Grid, DefaultGrid and Tabular tabs produce entries; tabs of any other
					// type are passed over.
					if (tabType == "Grid" || tabType == "DefaultGrid")
					{
						XmlNode tabTransactionNode = tabNode.SelectSingleNode("transaction");
						if (tabType == "DefaultGrid")
						{
							// A DefaultGrid tab takes its transaction from a separate base
							// instance file, named by the tab's "baseinstance" attribute plus
							// ".GarroTix" under the instance folder; the whole conversion
							// stops if that file is absent.
							string baseInstancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
							if (!File.Exists(baseInstancePath))
							{
								throw new ApplicationException("Default Grid instance " + baseInstancePath + "not found");
							}
							XmlDocument baseInstance = new XmlDocument();
							baseInstance.Load(baseInstancePath);
							tabTransactionNode = baseInstance.SelectSingleNode("Pattern/instance/transaction");
						}

						// A grid tab with no transaction node, including a base instance lacking
						// one, falls back to the main transaction.
						string tabTrnName = mainTrnName;
						Transaction tabTransaction = mainTransaction;
						if (tabTransactionNode != null)
						{
							tabTrnName = ConvertReferenceToName(tabTransactionNode.Attributes["name"].Value);
							tabTransaction = GetTransactionObject(tabTrnName);
						}

						string wcName = tabNode.Attributes["wcname"].Value;
						string newGridName;
						// If the tab's wcname equals the configured subordinated work-with name
						// for this main/tab transaction pair, it is a standard object and gets the
						// new-settings name. Otherwise it keeps "H" plus wcname.
						if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTrnName, tabTrnName) == wcName)
						{
							newGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, ((Entity)mainTransaction).Name, ((Entity)tabTransaction).Name);
						}
						else
						{
							newGridName = "H" + wcName;
						}
						transformations.Add(new ObjectTransformation("H" + wcName, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith));
						// False makes report lookups key on the grid's own old name instead of the
						// main transaction.
						AddGridObjectTransformation(transformations, oldSettingsFile, newSettingsFile, tabNode, wcName, newGridName, mainTrnName, false);
					}
					else if (tabType == "Tabular")
					{
						XmlNode tabTransactionNode = tabNode.SelectSingleNode("transaction");
						// Stays GeneralComponent unless the tab names a transaction different from
						// the main one.
						ObjectTransformation.K2BESGeneratedObjectType componentType = ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent;
						string wcName;
						string newComponentName;
						if (tabTransactionNode != null)
						{
							string tabTrnName = ConvertReferenceToName(tabTransactionNode.Attributes["name"].Value);
							Transaction tabTransaction = GetTransactionObject(tabTrnName);
							if (tabTrnName != mainTrnName)
							{
								// The parallel name is looked up only by the pair of transaction
								// names.
								string paralelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTrnName, tabTrnName);
								wcName = tabNode.Attributes["wcname"].Value;
								newComponentName = wcName == paralelName
									? GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, ((Entity)mainTransaction).Name, ((Entity)tabTransaction).Name)
									: "H" + wcName;
								componentType = ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent;
							}
							else
							{
								// A tab on the main transaction keys the general-name lookup by
								// the level name, whereas a tab without a transaction node keys it
								// by the main transaction name.
								string generalName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName);
								wcName = tabNode.Attributes["wcname"].Value;
								newComponentName = generalName == wcName
									? GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, ((Entity)mainTransaction).Name)
									: "H" + wcName;
							}
						}
						else
						{
							string generalName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTrnName);
							wcName = tabNode.Attributes["wcname"].Value;
							newComponentName = generalName == wcName
								? GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, ((Entity)mainTransaction).Name)
								: "H" + wcName;
						}
						transformations.Add(new ObjectTransformation("H" + wcName, ObjClass.WebPanel, newComponentName, componentType));
					}
				}
			}
			return transformations;
		}

		/// <summary>
		/// Adds up to three entries, one per action found on the grid. Excel maps "P" plus the
		/// configured Excel report name to the new export procedure. Print maps "R" plus the
		/// configured report name to the new report. An SDT multirow action maps the old grid name
		/// plus "SDT" to the new grid name, minus its web panel prefix, plus "SDT".
		/// </summary>
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
			// Work-with grids are configured under the main transaction; subordinated grids under
			// their own old name.
			string configName = isWorkWith ? mainTransactionName : oldGridName;
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, configName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
			}
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
			{
				transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, configName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
			}
			if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
			{
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}

		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}

		public override Version InstanceVersion
		{
			get
			{
				return new Version(10, 80);
			}
		}

		/// <summary>
		/// Resets the auto-link collection and stores the model before any check, so both happen
		/// even when null is returned. It returns null when there is no transaction node or its
		/// name is empty. Otherwise it sets the name, the transaction object and its KB name, then
		/// the pattern instance, which must come last because it reads the transaction object.
		/// </summary>
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			XmlElement firstTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;
			if (firstTransactionNode == null)
			{
				return null;
			}

			string oldMainTransactionName = firstTransactionNode.GetAttribute("name");
			if (string.IsNullOrEmpty(oldMainTransactionName))
			{
				return null;
			}

			oldMainTransactionName = ConvertReferenceToName(oldMainTransactionName);
			mainTransactionName = oldMainTransactionName;
			_mainTransactionObject = GetTransactionObject((string)mainTransactionName);
			mainTransactionInKBName = _mainTransactionObject.Name;
			patternInstanceToAppend = GetPatternInstanceToAppend(oldMainTransactionName);
			return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(oldMainTransactionName));
		}
		/// <summary>
		/// Looks up the Entity Services instance for the stored main transaction object rather than
		/// for trnName.
		/// </summary>
		public Jalnora.Packages.Patterns.Objects.PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			Transaction objMainTransactionObject = (Transaction)this._mainTransactionObject;
			return (Jalnora.Packages.Patterns.Objects.PatternInstance)PatternsUtilities.GetPatternInstanceFromPatternAndTransaction(K2BPattern.EntityServices.Instance, objMainTransactionObject);
		}
        //Load old instance's GarroTix file.
        protected void FindOldSettingsFile()
		{
			// The settings are expected as garrotix.config directly in the instance folder; a
			// missing file stops the import with an exception.
			string oldSettinsPath = Path.Combine(instanceBasePath, "garrotix.config");
			if (File.Exists(oldSettinsPath))
			{
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load(oldSettinsPath);
			}
			else
			{
				throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
			}
		}
		/// <summary>
		/// Needs oldSettingsFile loaded first; reads the Config/ImagePath element under the
		/// document root.
		/// </summary>
		protected string GetBaseImagePath()
		{
			return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
		}
		#region Logs
		/// <summary>
		/// StartSection here and EndSection in ReleaseLog bracket the output written for LogFile.
		/// </summary>
		private void CreateLog()
		{
			CommonServices.Output.StartSection(LogFile);
		}
		private void ReleaseLog()
		{
			CommonServices.Output.EndSection(LogFile, true);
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
		/// Errors and warnings go to differently named child elements, so each kind accumulates
		/// separately on the same node.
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
		/// Finds or creates a child of node named nodeName carrying an errorMessage attribute, then
		/// appends the message to that attribute. Logging "A" and then "B" on the same node leaves
		/// "A", a newline, "B".
		/// </summary>
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			XmlNode logInfoNode = node.SelectSingleNode(nodeName);
			if (logInfoNode == null)
			{
				logInfoNode = node.OwnerDocument.CreateElement(nodeName);
				logInfoNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
				node.AppendChild(logInfoNode);
			}

			XmlAttribute errorMessage = logInfoNode.Attributes["errorMessage"];
			// The first message replaces the empty value, so the text never starts with a newline.
			if (string.IsNullOrEmpty(errorMessage.Value))
			{
				errorMessage.Value = message;
			}
			else
			{
				errorMessage.Value = errorMessage.Value + Environment.NewLine + message;
			}
		}
		#endregion
	}
}
