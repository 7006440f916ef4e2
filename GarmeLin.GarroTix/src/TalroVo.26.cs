/*
 * Maps the objects generated by an older pattern instance to the names they get under the new
 * pattern settings, and prepares the state needed to import that instance.
 * GetObjectsTransformationFromOldInstance walks every level of the old instance XML. Selections
 * become WorkWith mappings, views become EntityManager mappings, and each view tab becomes a
 * subordinated WorkWith, parallel component or general component mapping. Selections and grid tabs
 * also pass through AddGridObjectTransformation, which adds export, report and SDT mappings.
 * GetParentObject fills the shared main-transaction fields that GetPatternInstanceToAppend reads,
 * so it has to run first. FindOldSettingsFile loads the oldSettingsFile field that
 * GetBaseImagePath reads, and the remaining helpers write to Logger.Instance or into the instance
 * XML.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.XmlHelpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common.GenXSchema.Classes;
using Artech.Common.Collections;
using GarmeLin.K2BCommon46;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers.Patterns;
using Artech.Genexus.Common.Helpers.Instances;



namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper for instances whose reported version is 10.80; shared fields such as
	/// instanceBasePath, currentModel and oldSettingsFile come from the PatternImportHelper base.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Builds a fresh list on every call. Old web panel names are "H" plus a name read from the
		/// old config or from the tab's "wcname". A new name comes from the new settings only when
		/// the object is the default one for the main transaction; otherwise the new name is built
		/// the same way as the old one, so the object keeps its name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile ,OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> objectsTransformation = new BaseCollection<ObjectTransformation>();
			// The instance must have a /instance/transaction node with a "name" attribute. If
			// either is missing, the null result is dereferenced and the call throws before
			// anything is added.
			string mainTransactionName = base.ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			Transaction mainTransactionObject = GetTransactionObject(mainTransactionName);
			// "//level" matches level elements at any depth, so nested levels are handled the same
			// way as top-level ones.
			foreach (XmlNode node in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string levelName = node.Attributes["name"].Value;
				foreach (XmlNode selectionNode in node.SelectNodes("selection"))
				{
					string newObjectName;
					// Example: with main transaction "Customer", the "Customer" level is renamed
					// through the new settings. A level named "Order" instead maps
					// "H"+selectionName to that same name.
					if (mainTransactionName == levelName)
					{
						newObjectName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
					}
					else
					{
						newObjectName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					}

					string selectionOldName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					ObjectTransformation selectionObjectTransformation = new ObjectTransformation("H" + selectionOldName, ObjClass.WebPanel, newObjectName,
						ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					objectsTransformation.Add(selectionObjectTransformation);
					// Passes true so that export and report names are keyed by the main
					// transaction name in the old config, not by the selection name.
					AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, selectionNode, selectionOldName, newObjectName, mainTransactionName, true);

				}
				// Only the first view child of a level is read; a level without one adds no
				// EntityManager or tab mappings.
				XmlNode viewNode = node.SelectSingleNode("view");
				if (viewNode != null)
				{
					string newEntityManagerName;
					if (mainTransactionName == levelName)
					{
						newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
					}
					else
					{
						newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					}

					string viewOldName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					ObjectTransformation viewObjectTransformation = new ObjectTransformation("H" + viewOldName, ObjClass.WebPanel, newEntityManagerName,
						ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					objectsTransformation.Add(viewObjectTransformation);
					foreach (XmlNode gridNode in viewNode.SelectNodes("tabs/tab"))
					{
						// Each tab needs a "type" attribute. Types other than Grid, DefaultGrid
						// and Tabular add nothing.
						if (gridNode.Attributes["type"].Value == "Grid" ||
							gridNode.Attributes["type"].Value == "DefaultGrid")
						{
							XmlNode gridTransactionNode = gridNode.SelectSingleNode("transaction");
                            // A DefaultGrid tab takes its transaction from a separate base
                            // instance file, named by the tab's "baseinstance" attribute plus the
                            // ".GarroTix" extension under instanceBasePath; the tab's own
                            // transaction node is replaced by it.
                            if (gridNode.Attributes["type"].Value == "DefaultGrid")
                            {
                                // If the instance is a DefaultGrid, it has all the transaction grid in the Base instance
                                XmlDocument baseInstanceFile = new XmlDocument();
                                // Example: baseinstance "Customer" gives
                                // instanceBasePath\Customer.GarroTix. The extension is appended
                                // after Path.Combine, so it is never treated as a path segment.
                                string baseInstancePatternPath = Path.Combine(instanceBasePath,
                                    gridNode.Attributes["baseinstance"].Value) +
                                    ".GarroTix";
                                if (File.Exists(baseInstancePatternPath))
                                {
                                    baseInstanceFile.Load(baseInstancePatternPath);
                                }
                                else
                                {
                                    throw new ApplicationException("Default Grid instance " + baseInstancePatternPath + " not found");
                                }
                                // If the base file has no Pattern/instance/transaction node, this
                                // yields null and the tab falls back to the main transaction
                                // below.
                                gridTransactionNode = baseInstanceFile.SelectSingleNode("Pattern/instance/transaction");
                            }
							string gridTransactionName = string.Empty;
							Transaction gridTransactionObject = null;
							// A grid tab without its own transaction is treated as a grid over the
							// main transaction.
							if (gridTransactionNode != null)
							{
								gridTransactionName = base.ConvertReferenceToName(gridTransactionNode.Attributes["name"].Value);
								gridTransactionObject = GetTransactionObject(gridTransactionName);
							}
							else
							{
								gridTransactionName = mainTransactionName;
								gridTransactionObject = mainTransactionObject;
							}

							string newSubordinatedWorkWithName = string.Empty;
							// Only a tab whose wcname equals the configured default subordinate
							// name for this transaction pair is renamed through the new settings;
							// any other wcname keeps "H"+wcname on both sides.
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, gridTransactionName) == gridNode.Attributes["wcname"].Value)
							{
								newSubordinatedWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, gridTransactionObject.Name);
							}
							else
							{
								newSubordinatedWorkWithName = "H" + gridNode.Attributes["wcname"].Value;
							}
							ObjectTransformation subordinatedWorkWithTransformation = new ObjectTransformation("H" + gridNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubordinatedWorkWithName,
								ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
							objectsTransformation.Add(subordinatedWorkWithTransformation);
							// Passes false so that export and report names are keyed by the tab's
							// wcname.
							AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, gridNode, gridNode.Attributes["wcname"].Value, newSubordinatedWorkWithName, mainTransactionName, false);


						}
						else if (gridNode.Attributes["type"].Value == "Tabular")
						{

							XmlNode tabularTransactionNode = gridNode.SelectSingleNode("transaction");

							if (tabularTransactionNode != null)
							{
								string tabularTransactionName = base.ConvertReferenceToName(tabularTransactionNode.Attributes["name"].Value);
								Transaction tabularTransactionObject = GetTransactionObject(tabularTransactionName);

								// A tabular tab over another transaction becomes a parallel
								// component; one over the main transaction becomes a general
								// component.
								if (tabularTransactionName != mainTransactionName)
								{
									// Parallel Component
									string pcName = string.Empty;
									// The default parallel component name is derived from the two
									// transaction names alone, without a lookup in the old config.
									string pcOldName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, tabularTransactionName);
									if (gridNode.Attributes["wcname"].Value == pcOldName)
									{
										pcName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransactionObject.Name, tabularTransactionObject.Name);
									}
									else
									{
										pcName = "H" + gridNode.Attributes["wcname"].Value;
									}
									objectsTransformation.Add(new ObjectTransformation("H" + gridNode.Attributes["wcname"].Value, ObjClass.WebPanel, pcName,
										ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{
									// General Component as transaction grid
									string generalName = string.Empty;
									// On this branch the default general component name is looked
									// up by the level name; the branch without a transaction uses
									// the main transaction name.
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == gridNode.Attributes["wcname"].Value)
									{
										generalName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
									}
									else
									{
										generalName = "H" + gridNode.Attributes["wcname"].Value;
									}
									objectsTransformation.Add(new ObjectTransformation("H" + gridNode.Attributes["wcname"].Value, ObjClass.WebPanel, generalName,
										ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));

								}

							}
							else
							{
								// General Component without associated transaction
								string generalName = string.Empty;
								if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == gridNode.Attributes["wcname"].Value)
								{
									generalName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransactionObject.Name);
								}
								else
								{
									generalName = "H" + gridNode.Attributes["wcname"].Value;
								}
								objectsTransformation.Add(new ObjectTransformation("H" + gridNode.Attributes["wcname"].Value, ObjClass.WebPanel, generalName,
												ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}  
						}

					}
				}

			}

			// Returns an empty collection when the instance has no level elements.
			return objectsTransformation;
		}

		/// <summary>
		/// Runs three independent checks, so between zero and three mappings are added for one
		/// grid. New export and report names are always keyed by newGridName. The old name is keyed
		/// by the main transaction for WorkWith grids and by oldGridName for the rest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile,PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				if (isWorkWith)
				{
					// Old Excel exports carry a "P" prefix, and old printed reports below carry an
					// "R" prefix.
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName),
						ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName),
						ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
			}
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
			{
				if (isWorkWith)
				{
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName),
						ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName),
						ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
			}
			if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
			{
				// Example: oldGridName "X" maps "XSDT" to the new grid name, with its web panel
				// prefix removed by Remove90WebPanelPrefix, followed by "SDT".
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT",
							ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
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
			get { return new Version(10, 80); }
		}

		/// <summary>
		/// Resets _autoLinkTransactionAttribute and stores the model before any check, so both are
		/// set even when it returns null. It returns null when the main transaction node or its
		/// name is missing. Otherwise it fills mainTransactionName, _mainTransactionObject,
		/// mainTransactionInKBName and patternInstanceToAppend, and returns a key for the
		/// transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject(KBModel model, Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			XmlElement mainTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			this._autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;
			if (mainTransactionNode == null)
			{
				return null;
			}

			string transactionName = mainTransactionNode.GetAttribute("name");
			if (string.IsNullOrEmpty(transactionName))
			{
				return null;
			}

			// The name from the XML is turned into a plain object name before the lookup; the
			// returned key also uses this converted name.
			transactionName = base.ConvertReferenceToName(transactionName);
			mainTransactionName = transactionName;
			this._mainTransactionObject = GetTransactionObject(mainTransactionName);
			mainTransactionInKBName = this._mainTransactionObject.Name;

			patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

			return new KBObjectNameKey(model, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(transactionName));
		}
		/// <summary>
		/// Ignores trnName and reads _mainTransactionObject, so GetParentObject must already have
		/// set that field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			Transaction trn = (Transaction)this._mainTransactionObject;
			return PatternInstanceHelper.GetPatternInstanceToAppend(K2BPattern.EntityServices.Instance, trn);
		}

		/// <summary>
		/// The old settings must sit next to the instances as "garrotix.config"; conversion cannot
		/// continue without them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile()
		{
			// The old settings must sit next to the instances as "garrotix.config";
			// conversion cannot continue without them.
			string oldSettingsFilePath = Path.Combine(instanceBasePath, "garrotix.config");

			
			if (File.Exists(oldSettingsFilePath))
			{
				// Each successful call replaces the previously loaded document.
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load(oldSettingsFilePath);
			}
			else
			{
				throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			// Requires FindOldSettingsFile to have run first. A config without a Config/ImagePath
			// node under its root element makes this call throw.
			return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLog()
		{
			// CreateLog and ReleaseLog both key the conversion log by instanceBasePath, so they
			// must see the same path.
			Logger.Instance.CreatePatternConversionLog(instanceBasePath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			Logger.Instance.ReleasePatternLog(instanceBasePath, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log(string message)
		{
			Logger.Instance.Log(message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogWarning(string message)
		{
			Logger.Instance.LogWarning(message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceError(XmlNode node, string message)
		{
			// The error and warning wrappers differ only in the name of the child element that
			// collects their messages.
			LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceWarning(XmlNode node, string message)
		{
			LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		/// <summary>
		/// Writes the message into the instance XML instead of the log. It finds the named child
		/// element, or creates it with an empty errorMessage attribute, and then appends to that
		/// attribute. An existing child element without an errorMessage attribute makes the lookup
		/// return null and throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			XmlNode errorNode = node.SelectSingleNode(nodeName);
			if (errorNode == null)
			{
				errorNode = node.OwnerDocument.CreateElement(nodeName);
				errorNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
				node.AppendChild(errorNode);
			}
			// A newly created attribute holds an empty string, so the first message is stored as
			// it is.
			if (errorNode.Attributes["errorMessage"].Value == null)
			{
				errorNode.Attributes["errorMessage"].Value = message;
			}
			else if (errorNode.Attributes["errorMessage"].Value == string.Empty)
			{
				errorNode.Attributes["errorMessage"].Value = message;
			}
			else
			{
				// Example: the existing text "A" plus the message "B" gives "A", a newline, then
				// "B"; messages build up in the order they are logged.
				errorNode.Attributes["errorMessage"].Value = errorNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
			}
		}
	}
}
