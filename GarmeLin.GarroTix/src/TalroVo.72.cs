/*
 * Builds the list of old-to-new object renamings used when importing a pattern instance from an
 * old XML instance file, and sets up the state that import needs. GetParentObject reads the main
 * transaction from the instance and stores it in shared fields (mainTransactionName,
 * _mainTransactionObject, currentModel, patternInstanceToAppend), and GetPatternInstanceToAppend
 * depends on that stored transaction. GetObjectsTransformationFromOldInstance walks every level
 * element, mapping selection, view and tab web panels to their new names, and passes each grid to
 * AddGridObjectTransformation for its export, report and multirow SDT entries. Old settings come
 * from garrotix.config through FindOldSettingsFile, and the log helpers write either to a named
 * log or into message elements appended to instance XML nodes.
 */
#region

using System;
using System.IO;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;
using PatternInstance = Jalnora.Packages.Patterns.Objects.PatternInstance;
using Jalnora.Common.Collections;
#endregion

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Inherited state such as instanceBasePath and oldSettingsFile is read here without null
	/// checks, so it has to be set before the transformation, base-instance and image-path methods
	/// run.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{		
		/// <summary>
		/// Adds one transformation per generated web panel in the old instance, plus grid extras.
		/// The old name is always "H" plus the old name. The new name comes from the new settings
		/// only when the old object had its default configured name. Otherwise the new name equals
		/// the old one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

			// The instance must contain /instance/transaction with a name attribute, because the
			// chain dereferences both without checks.
			string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);

			// "//level" matches level elements at any depth, in document order, and each is
			// compared to the main transaction by name.
			foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string levelTransactionName = levelNode.Attributes["name"].Value;

				foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
				{
					string selectionName;

					// Only the main transaction's level gets the new settings' work-with name. For
					// any other level, if the config gives selection name X, the old and new names
					// are both HX, so the object keeps its name.
					if (mainTransactionName == levelTransactionName)
						selectionName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
					else
						selectionName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);

					// The old name is looked up by level even for the main level, so the source
					// panel is always "H" plus the configured selection name.
					string oldSelectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelTransactionName);
					ObjectTransformation workWithTransformation = new ObjectTransformation("H" + oldSelectionName, ObjClass.WebPanel, selectionName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					transformationList.Add(workWithTransformation);

					// Passing true makes the export and report lookups in
					// AddGridObjectTransformation use the main transaction name instead of the
					// grid's old name.
					AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionNode, oldSelectionName, selectionName, mainTransactionName, true);
				}

				// Only the first view element of a level is considered.
				XmlNode viewNode = levelNode.SelectSingleNode("view");
				if (viewNode != null)
				{
					string viewName;

					if (mainTransactionName == levelTransactionName)
						viewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
					else
						viewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);

					string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelTransactionName);
					ObjectTransformation newViewTransformation = new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, viewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					transformationList.Add(newViewTransformation);

					// Tabs are dispatched on their type attribute, which every tab must have. Grid
					// and DefaultGrid give a subordinated work-with. Tabular gives a parallel or
					// general component. Any other type adds nothing.
					foreach (XmlNode viewTabNode in viewNode.SelectNodes("tabs/tab"))
					{
						if (viewTabNode.Attributes["type"].Value == "Grid" || viewTabNode.Attributes["type"].Value == "DefaultGrid")
						{
							XmlNode subtransactionNode = viewTabNode.SelectSingleNode("transaction");

							// A DefaultGrid tab holds no transaction of its own. The transaction
							// is read from the base instance file named by its baseinstance
							// attribute, with ".GarroTix" appended to the path.
							if (viewTabNode.Attributes["type"].Value == "DefaultGrid")
							{
								XmlDocument baseInstanceFile = new XmlDocument();
								// For example, base path C:\inst and baseinstance "Orders" give
								// C:\inst\Orders.GarroTix. The base file's transaction replaces
								// any transaction element on the tab itself, and it is read from
								// Pattern/instance/transaction, not /instance/transaction.
								string baseIntancePath = Path.Combine(instanceBasePath, viewTabNode.Attributes["baseinstance"].Value) + ".GarroTix";
								if (File.Exists(baseIntancePath))
								{
									baseInstanceFile.Load(baseIntancePath);
								}
								else
								{
									throw new ApplicationException("Default Grid instance " + baseIntancePath + "not found");
								}
								subtransactionNode = baseInstanceFile.SelectSingleNode("Pattern/instance/transaction");
							}

							string subTransactionName = string.Empty;
							Transaction subTransactionObject = null;

							// A grid tab with no transaction is treated as listing the main
							// transaction itself.
							if (subtransactionNode != null)
							{
								subTransactionName = ConvertReferenceToName(subtransactionNode.Attributes["name"].Value);
								subTransactionObject = GetTransactionObject(subTransactionName);
							}
							else
							{
								subTransactionName = mainTransactionName;
								subTransactionObject = mainTransactionObject;
							}

							string newGridName = string.Empty;
							// The config lookup uses the stored transaction names, while the
							// new-settings lookup uses the Transaction objects' Name. If the tab's
							// wcname differs from the configured default, the old and new names
							// are both "H" plus wcname.
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subTransactionName) == viewTabNode.Attributes["wcname"].Value)
								newGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, subTransactionObject.Name);
							else
								newGridName = "H" + viewTabNode.Attributes["wcname"].Value;

							ObjectTransformation newGridTransformation = new ObjectTransformation("H" + viewTabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
							transformationList.Add(newGridTransformation);

							// Passing false makes the export and report lookups use the tab's
							// wcname.
							AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, viewTabNode, viewTabNode.Attributes["wcname"].Value, newGridName, mainTransactionName, false);
						}
						else if (viewTabNode.Attributes["type"].Value == "Tabular")
						{
							// A Tabular tab whose transaction differs from the main one becomes a
							// parallel component. If it is the same transaction or has none, it
							// becomes a general component.
							XmlNode subtransactionNode = viewTabNode.SelectSingleNode("transaction");

							if (subtransactionNode != null)
							{
								string subTransactionName = ConvertReferenceToName(subtransactionNode.Attributes["name"].Value);
								Transaction subTransactionObject = GetTransactionObject(subTransactionName);

								if (subTransactionName != mainTransactionName)
								{
									string newParalelName = string.Empty;
									// The old parallel name is derived from the two transaction
									// names alone, without the old settings document.
									string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, subTransactionName);
									if (viewTabNode.Attributes["wcname"].Value == oldParalelName)
										newParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, subTransactionObject.Name);
									else
										newParalelName = "H" + viewTabNode.Attributes["wcname"].Value;

									transformationList.Add(new ObjectTransformation("H" + viewTabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{
									string newGeneralName = string.Empty;
									// This lookup uses the level's transaction name, while a tab
									// with no transaction element, handled below, uses the main
									// transaction name.
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelTransactionName) == viewTabNode.Attributes["wcname"].Value)
										newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
									else
										newGeneralName = "H" + viewTabNode.Attributes["wcname"].Value;

									transformationList.Add(new ObjectTransformation("H" + viewTabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{
								{

									string newGeneralName = string.Empty;
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == viewTabNode.Attributes["wcname"].Value)
										newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
									else
										newGeneralName = "H" + viewTabNode.Attributes["wcname"].Value;

									transformationList.Add(new ObjectTransformation("H" + viewTabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
						}
					}
				}
			}

			// Returns an empty collection, not null, when the instance has no levels.
			return transformationList;
		}

		/// <summary>
		/// Adds up to three entries for one grid: an Excel export procedure, a print report
		/// procedure and a multirow SDT. For example, a work-with grid with an Excel action whose
		/// config report name for the main transaction is X maps procedure PX to the export name
		/// derived from newGridName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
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
				// The SDT's old name has no "H" prefix. Its new name is built from newGridName
				// after Remove90WebPanelPrefix, so both sides end in "SDT".
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}

		/// <summary>
		/// Fixed at 10.80 for every instance.
		/// </summary>
		public override Version InstanceVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Version(10, 80);
			}
		}

		/// <summary>
		/// Returns the main transaction's key, or null when the transaction node is missing or its
		/// name is empty. _autoLinkTransactionAttribute and currentModel are reset even when null
		/// is returned. The main-transaction fields are set only when a name exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			XmlElement transactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;

			if (transactionNode != null)
			{
				string transactionName = transactionNode.GetAttribute("name");
				if (string.IsNullOrEmpty(transactionName))
					return null;

				transactionName = ConvertReferenceToName(transactionName);
				mainTransactionName = transactionName;

				// This must come before GetPatternInstanceToAppend, which reads
				// _mainTransactionObject rather than its argument.
				_mainTransactionObject = GetTransactionObject(mainTransactionName);
				patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

				return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
			}

			return null;
		}

		/// <summary>
		/// Gets the Pattern Instance to append.
		/// </summary>
		/// <param name="trnName"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			// The cast throws if the field holds a non-Transaction object. A null field passes
			// through as null.
			Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
			return SELDAZOPattern.EntityServices.Instance.GetPatternInstanceToAppend(mainTransactionObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile()
		{
			// The old settings must sit beside the instances as garrotix.config. Without them the
			// import cannot continue, so a missing file throws.
			string settingsFilePath = Path.Combine(instanceBasePath, "garrotix.config");

			if (File.Exists(settingsFilePath))
			{
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load(settingsFilePath);
			}
			else
			{
				throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			// Requires FindOldSettingsFile to have loaded the config and the config to contain a
			// Config/ImagePath element. Returns that element's text unchanged.
			return oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
		}

	#region Log

		/// <summary>
		/// The four log helpers below share one log name, so they address the same log that
		/// CreateLog creates and ReleaseLog releases.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLog()
		{
			this.LogManager.CreateLog("GeneXus90ConversionLog");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			this.LogManager.ReleaseLog("GeneXus90ConversionLog", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log(string message)
		{
			this.LogManager.Log("GeneXus90ConversionLog", message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogWarning(string message)
		{
			this.LogManager.LogWarning("GeneXus90ConversionLog", message);
		}

		/// <summary>
		/// Errors and warnings go into separate child elements of the given node, so each kind
		/// accumulates on its own.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			// There is at most one message element per name on a node. It is created on first use
			// with an empty errorMessage attribute and reused afterwards, for warnings as well as
			// errors.
			XmlNode messageListNode = node.SelectSingleNode(nodeName);

			if (messageListNode == null)
			{
				messageListNode = node.OwnerDocument.CreateElement(nodeName);
				messageListNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
				node.AppendChild(messageListNode);
			}

			XmlAttribute errorMessageAttribute = messageListNode.Attributes["errorMessage"];
			// Messages accumulate in one attribute. Logging "A" and then "B" leaves "A", then
			// Environment.NewLine, then "B".
			if (errorMessageAttribute.Value != null && errorMessageAttribute.Value != string.Empty)
				errorMessageAttribute.Value = errorMessageAttribute.Value + Environment.NewLine + message;
			else
				errorMessageAttribute.Value = message;
		}
	#endregion

	}
}
