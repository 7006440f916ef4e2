/*
 * Turns an old pattern instance XML file into a list of object renames, each pairing an old
 * generated object name with its name under the new settings. GetParentObject must run first: it
 * reads the instance's transaction and caches the model, main transaction and related pattern
 * instance in fields that GetPatternInstanceToAppend reads.
 * GetObjectsTransformationFromOldInstance walks every level's selections and view tabs, and
 * AddGridObjectTransformation adds export, report and SDT renames for each grid. The remaining
 * helpers load the old settings file, write to a process log, or attach error and warning messages
 * to instance XML nodes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Process;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.WebPanelBuilder.Rules;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Common.Helpers.IO;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Logging;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		public override System.Version InstanceVersion
		{
			get { return new Version(10, 80); }
		}

		/// <summary>
		/// Returns null when there is no /instance/transaction element or its name is empty, but
		/// the auto-link collection and currentModel are reset before those checks, so they are
		/// reset even on a null result.
		/// </summary>
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			// The "as" cast gives null both when the node is missing and when it is not an
			// element, and the null check below handles both cases.
			XmlElement transactionNode = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;

			if (transactionNode == null)
				return null;

			string transactionName = transactionNode.GetAttribute("name");
			if (String.IsNullOrEmpty(transactionName))
				return null;

			transactionName = ConvertReferenceToName(transactionName);
			mainTransactionName = transactionName;
			// The transaction must be cached here before the next call, because
			// GetPatternInstanceToAppend reads _mainTransactionObject and not its argument.
			_mainTransactionObject = GetTransactionObject(mainTransactionName);
			patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

			return new KBObjectNameKey(model, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(transactionName));
		}

		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			// Depends on GetParentObject having set _mainTransactionObject; a null field passes
			// through the cast as null, and an object of another type makes the cast throw.
			Transaction mainTransaction = (Transaction)_mainTransactionObject;
			return SELDAZOPattern.EntityServices.Instance.FindRelatedInstance(mainTransaction);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

			// Unlike GetParentObject, nothing is checked here: a missing transaction node or name
			// attribute throws a NullReferenceException.
			string mainTransactionNameRef = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			Transaction mainTransaction = GetTransactionObject(mainTransactionNameRef);

			// "//level" matches level elements at any depth, in document order; each one can add
			// WorkWith entries for its selections and EntityManager and tab entries for its view.
			foreach (XmlNode levelInstanceNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string trnName = levelInstanceNode.Attributes["name"].Value;

				foreach (XmlNode selectionNode in levelInstanceNode.SelectNodes("selection"))
				{
					//WorkWith
					string newWorkWithName;
					// Only the main transaction's level gets a name from the new settings; for
					// other levels the new name is "H" plus the configured selection name, the
					// same as the old name, so the object keeps its name.
					if (mainTransactionNameRef == trnName)
					{
						newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					}
					else
					{
						newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
					}

					string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, trnName);
					// The old name is always "H" plus the configured selection name for this
					// level, and one entry is added for each selection node.
					ObjectTransformation workwithTransformation = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					transformationList.Add(workwithTransformation);

					// Passing true makes the export and report lookups use the main transaction
					// name rather than the old grid name.
					AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionNode, oldWorkWithName, newWorkWithName, mainTransactionNameRef, true);
				}

				//EntityManager
				XmlNode viewNode = levelInstanceNode.SelectSingleNode("view");
				// A level with no view element adds no EntityManager entry and none of the tab
				// entries below.
				if (viewNode != null)
				{
					string newViewName;
					if (mainTransactionNameRef == trnName)
					{
						newViewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					}
					else
					{
						newViewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
					}

					string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, trnName);
					ObjectTransformation entityManagerTransformation = new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, newViewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					transformationList.Add(entityManagerTransformation);

					foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
					{
						// Tabs whose type is not Grid, DefaultGrid or Tabular add nothing; a tab
						// with no "type" attribute throws a NullReferenceException.
						if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
						{
							//SubordinatedWorkWith
							XmlNode subordinatedTransactionNode = tabNode.SelectSingleNode("transaction");
							// A DefaultGrid tab keeps its transaction in a separate base instance
							// file, named by the "baseinstance" attribute plus ".GarroTix" under
							// instanceBasePath; a missing file stops the whole conversion with an
							// exception.
							if (tabNode.Attributes["type"].Value == "DefaultGrid")
							{
								XmlDocument patternInstance = new XmlDocument();
								String instancePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
								if (File.Exists(instancePath))
								{
									patternInstance.Load(instancePath);
								}
								else
								{
									throw new System.ApplicationException("Default Grid instance " + instancePath + "not found");
								}
								// The base instance file is read at
								// "Pattern/instance/transaction", a different root path from the
								// main instance's "/instance/transaction"; if that node is
								// missing, the tab falls back to the main transaction below.
								subordinatedTransactionNode = patternInstance.SelectSingleNode("Pattern/instance/transaction");
							}

							string subordinatedTransactionNameRef = String.Empty;
							Jalnora.Genexus.Common.Objects.Transaction subordinatedTransaction = null;
							// A grid tab with no transaction of its own is treated as a
							// subordinated grid of the main transaction.
							if (subordinatedTransactionNode != null)
							{
								subordinatedTransactionNameRef = ConvertReferenceToName(subordinatedTransactionNode.Attributes["name"].Value);
								subordinatedTransaction = GetTransactionObject(subordinatedTransactionNameRef);
							}
							else
							{
								subordinatedTransactionNameRef = mainTransactionNameRef;
								subordinatedTransaction = mainTransaction;
							}

							string newSWWName = String.Empty;
							// The new-settings name is used only when the tab's wcname equals the
							// configured default name for this main/subordinated pair; otherwise,
							// for a wcname "W", both the old and the new name are "HW".
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionNameRef, subordinatedTransactionNameRef) == tabNode.Attributes["wcname"].Value)
							{
								newSWWName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subordinatedTransaction.Name);
							}
							else
							{
								newSWWName = "H" + tabNode.Attributes["wcname"].Value;
							}

							ObjectTransformation swwTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSWWName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
							transformationList.Add(swwTransformation);

							// Passing false makes the export and report lookups use the tab's
							// wcname.
							AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSWWName, mainTransactionNameRef, false);
						}
						else if (tabNode.Attributes["type"].Value == "Tabular")
						{
							//ParalellComponent or GeneralComponent
							XmlNode tabularTrnNode = tabNode.SelectSingleNode("transaction");
							if (tabularTrnNode != null)
							{
								string tabularTrnNameRef = ConvertReferenceToName(tabularTrnNode.Attributes["name"].Value);
								Jalnora.Genexus.Common.Objects.Transaction tabularTrn = GetTransactionObject(tabularTrnNameRef);
								// A tab pointing at another transaction becomes a
								// ParalelComponent, and one pointing at the main transaction
								// itself becomes a GeneralComponent.
								if (tabularTrnNameRef != mainTransactionNameRef)
								{
									String newTabularName = String.Empty;
									//Choose paralel name from mapping table
									String pcName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionNameRef, tabularTrnNameRef);
									if (tabNode.Attributes["wcname"].Value == pcName)
									{
										newTabularName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, tabularTrn.Name);
									}
									else
									{
										newTabularName = "H" + tabNode.Attributes["wcname"].Value;
									}

									transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newTabularName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{
									//Compare Name against value from config file
									string newTabularName = String.Empty;
									// Here the configured default name is looked up by this
									// level's name, whereas the branch below, for tabs without a
									// transaction, looks it up by the main transaction name.
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, trnName) == tabNode.Attributes["wcname"].Value)
									{
										newTabularName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
									}
									else
									{
										newTabularName = "H" + tabNode.Attributes["wcname"].Value;
									}

									transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newTabularName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{
								// A Tabular tab with no transaction element is treated as a
								// general component of the main transaction.
								string newTabularName = String.Empty;
								if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionNameRef) == tabNode.Attributes["wcname"].Value)
								{
									newTabularName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
								}
								else
								{
									newTabularName = "H" + tabNode.Attributes["wcname"].Value;
								}

								transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newTabularName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}
						}
					}
				}
			}

			return transformationList;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
			// An "Excel" action maps an old procedure named "P" plus the configured report name to
			// an Export object, and a "Print" action maps "R" plus the name to a Report object.
			// The config lookup uses the main transaction name for work-with grids and the old
			// grid name for subordinated grids.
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
			// A multi-row SDT action adds a rename from the old grid name plus "SDT" to the new
			// grid name, with its web panel prefix removed, plus "SDT".
			if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
			{
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}

		/// <summary>
		/// The loop body runs at most once: it either creates the document and breaks, or throws
		/// with the folder where the file is expected. Load runs after the loop and can still throw
		/// if the file is not well-formed XML.
		/// </summary>
		protected void FindOldSettingsFile()
		{
			string settingsPath = Path.Combine(instanceBasePath, "garrotix.config");
			while (true)
			{
				if (File.Exists(settingsPath))
				{
					oldSettingsFile = new XmlDocument();
					break;
				}
				else
				{
					throw new System.ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
				}
			}
			oldSettingsFile.Load(settingsPath);
		}

		protected string GetBaseImagePath()
		{
			// Needs FindOldSettingsFile to have loaded oldSettingsFile first. A missing
			// Config/ImagePath element gives a null cast and a NullReferenceException; a missing
			// value attribute gives an empty string.
			return ((XmlElement)oldSettingsFile.SelectSingleNode("Config/ImagePath")).GetAttribute("value");
		}

		private void CreateLog()
		{
			// The log file is created under instanceBasePath, and Log, LogWarning and ReleaseLog
			// all pass that same path to the shared log instance.
			BaseProcessLog.Instance.CreateProcessFile(instanceBasePath, "_K2BESDebug.log.txt");
		}

		private void ReleaseLog()
		{
			BaseProcessLog.Instance.Release(instanceBasePath, "_K2BESDebug.log.txt", true);
		}

		private void Log(string message)
		{
			BaseProcessLog.Instance.WriteLine(instanceBasePath, message);
		}

		private void LogWarning(string message)
		{
			BaseProcessLog.Instance.WriteWarning(instanceBasePath, message);
		}

		private void LogInstanceError(XmlNode node, string message)
		{
			// Errors and warnings go to two different child elements, so each kind builds up its
			// own message text.
			LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		private void LogInstanceWarning(XmlNode node, string message)
		{
			LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			// Looks only for a direct child with this name and creates and appends one if it is
			// absent, so repeated calls on the same node reuse one element.
			XmlNode logNode = node.SelectSingleNode(nodeName);
			if (logNode == null)
			{
				logNode = node.OwnerDocument.CreateElement(nodeName);
				node.AppendChild(logNode);
			}
			// Messages build up in a single "errorMessage" attribute, which warnings also use:
			// logging "a" and then "b" leaves "a", a newline, then "b".
			if (logNode.Attributes["errorMessage"] == null)
			{
				((XmlElement)logNode).SetAttribute("errorMessage", message);
			}
			else
				((XmlElement)logNode).SetAttribute("errorMessage", logNode.Attributes["errorMessage"].Value + Environment.NewLine + message);
		}
	}
}
