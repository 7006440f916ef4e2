/*
 * Builds the list of object renames used to convert an old pattern instance.
 * GetObjectsTransformationFromOldInstance walks each level of the old instance XML and, for each
 * selection, view and tab, adds an ObjectTransformation that pairs an "H"-prefixed web panel name
 * with a second name taken from the new PatternSettings or built from the old config XML.
 * AddGridObjectTransformation adds the procedure and SDT entries for a grid's Excel, Print and
 * multirow actions. GetParentObject resolves the instance's main transaction and stores it, the
 * model and the pattern instance to append to in fields that other members read.
 * FindOldSettingsFile loads oldSettingsFile, which GetBaseImagePath and the name lookups then
 * read, and the logging helpers write either to one output-window log or into instance XML nodes.
 */
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
		internal partial class TalroVo : PatternImportHelper
		{
				/// <summary>
				/// Entries are added in document order: for each level, one WorkWith entry plus
				/// grid extras per selection, then the view's EntityManager entry, then one entry
				/// per Grid, DefaultGrid or Tabular tab.
				/// </summary>
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
				{
						BaseCollection<ObjectTransformation> list = new BaseCollection<ObjectTransformation>();

						// The instance must have /instance/transaction with a name attribute, or
						// this line throws; the converted name is later compared with each level
						// name to tell the main level from the others.
						string transactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

						Transaction transaction = GetTransactionObject(transactionName);

						// The "//level" path matches level elements at any depth, nested levels
						// included, and each one is handled on its own.
						IEnumerator<XmlNode> levelsIterator = oldInstanceFile.Document.SelectNodes("//level").Cast<XmlNode>().GetEnumerator();

						while (levelsIterator.MoveNext())
						{
								string levelName = levelsIterator.Current.Attributes["name"].Value;

								IEnumerator<XmlNode> selectionsIterator = levelsIterator.Current.SelectNodes("selection").Cast<XmlNode>().GetEnumerator();
								XmlNode editNode;

								while (selectionsIterator.MoveNext())
								{
										string oldWorkWithName;
										// On the main transaction's level, the second name comes
										// from the new settings keyed by transaction.Name; on
										// other levels it is "H" plus the config selection name,
										// so if the config gives "X" for a level, both names are
										// "HX".
										if (transactionName == levelName)
												oldWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, transaction.Name);
										else
												oldWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);

										string workWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);

										ObjectTransformation selectionObject = new ObjectTransformation("H" + workWithName, ObjClass.WebPanel, oldWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
										list.Add(selectionObject);

										// workWithName goes in as oldGridName and oldWorkWithName
										// as newGridName; true makes the Excel and Print lookups
										// key on transactionName instead of the grid name.
										AddGridObjectTransformation(list, oldSettingsFile, newSettingsFile, selectionsIterator.Current, workWithName, oldWorkWithName, transactionName, true);
								}

								// Only the first view child is read, and this part runs once per
								// level however many selections the level has.
								editNode = levelsIterator.Current.SelectSingleNode("view");

								if (editNode != null)
								{
										string oldEntityManagerName;
										// This uses the same main-level test as the selection
										// branch, but the names come from the entity manager
										// lookup and the config view name.
										if (transactionName == levelName)
												oldEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, transaction.Name);
										else
												oldEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);

										string viewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);

										ObjectTransformation editObject = new ObjectTransformation("H" + viewName, ObjClass.WebPanel, oldEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
										list.Add(editObject);

										IEnumerator<XmlNode> tabIterator = editNode.SelectNodes("tabs/tab").Cast<XmlNode>().GetEnumerator();

										while (tabIterator.MoveNext())
										{
												// Every tab must carry a type attribute; tabs whose
												// type is not Grid, DefaultGrid or Tabular add
												// nothing.
												if (tabIterator.Current.Attributes["type"].Value == "Grid" || tabIterator.Current.Attributes["type"].Value == "DefaultGrid")
												{
														XmlNode transactionNode = tabIterator.Current.SelectSingleNode("transaction");
														// For DefaultGrid, the transaction comes from a
														// separate base instance file, and any transaction
														// node on the tab itself is replaced.
														if (tabIterator.Current.Attributes["type"].Value == "DefaultGrid")
														{
																XmlDocument defaultGridInstance = new XmlDocument();

																// The base instance is expected next to the old
																// instances, as "<baseinstance>.GarroTix"
																// under instanceBasePath. A missing file aborts the
																// whole conversion.
																string defaultGridInstancePath = Path.Combine(instanceBasePath, tabIterator.Current.Attributes["baseinstance"].Value) + ".GarroTix";

																if (File.Exists(defaultGridInstancePath))
																		defaultGridInstance.Load(defaultGridInstancePath);
																else throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + "not found");

																// The base instance is read under a Pattern root,
																// unlike the main instance's /instance/transaction
																// path.
																transactionNode = defaultGridInstance.SelectSingleNode("Pattern/instance/transaction");
														}

														string subTransactionName = string.Empty;
														Transaction subTransaction = null;

														// A grid tab without a transaction node is treated
														// as a grid on the main transaction itself.
														if (transactionNode != null)
														{
																subTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
																subTransaction = GetTransactionObject(subTransactionName);
														}
														else
														{
																subTransactionName = transactionName;
																subTransaction = transaction;
														}

														string oldSubWorkWithName = string.Empty;

														// When the tab's wcname equals the default sub
														// work-with name from the config, the second name
														// comes from the new settings; otherwise wcname
														// "WCLines" gives "HWCLines" for both names.
														if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, transactionName, subTransactionName) == tabIterator.Current.Attributes["wcname"].Value)
														{
																oldSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, transaction.Name, subTransaction.Name);
														}
														else
														{
																oldSubWorkWithName = "H" + tabIterator.Current.Attributes["wcname"].Value;
														}

														ObjectTransformation gridObject = new ObjectTransformation("H" + tabIterator.Current.Attributes["wcname"].Value, ObjClass.WebPanel, oldSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
														list.Add(gridObject);

														// false makes the Excel and Print lookups key on the
														// tab's wcname rather than on the main transaction.
														AddGridObjectTransformation(list, oldSettingsFile, newSettingsFile, tabIterator.Current, tabIterator.Current.Attributes["wcname"].Value, oldSubWorkWithName, transactionName, false);
												}
												else if (tabIterator.Current.Attributes["type"].Value == "Tabular")
												{
														// A Tabular tab becomes a ParalelComponent when it
														// names a different transaction, and a
														// GeneralComponent when it names the main
														// transaction or none.
														XmlNode transactionNode = tabIterator.Current.SelectSingleNode("transaction");

														if (transactionNode != null)
														{
																string oldTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);

																Transaction oldTransactionObject = GetTransactionObject(oldTransactionName);

																if (oldTransactionName != transactionName)
																{
																		string oldParalelName = string.Empty;
																		// The default parallel name is looked up from the
																		// two transaction names alone, without the old
																		// settings document.
																		string currentParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(transactionName, oldTransactionName);

																		if (tabIterator.Current.Attributes["wcname"].Value == currentParalelName)
																		{
																				oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, transaction.Name, oldTransactionObject.Name);
																		}
																		else
																		{
																				oldParalelName = "H" + tabIterator.Current.Attributes["wcname"].Value;
																		}

																		ObjectTransformation paralelObject = new ObjectTransformation("H" + tabIterator.Current.Attributes["wcname"].Value, ObjClass.WebPanel, oldParalelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
																		list.Add(paralelObject);
																}
																else
																{
																		string oldGeneralName = string.Empty;
																		// When the tab names the main transaction, the
																		// config general name is looked up by levelName; the
																		// branch at the next else looks it up by
																		// transactionName.
																		if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == tabIterator.Current.Attributes["wcname"].Value)
																		{
																				oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transaction.Name);
																		}
																		else
																		{
																				oldGeneralName = "H" + tabIterator.Current.Attributes["wcname"].Value;
																		}

																		ObjectTransformation generalObject = new ObjectTransformation("H" + tabIterator.Current.Attributes["wcname"].Value, ObjClass.WebPanel, oldGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
																		list.Add(generalObject);
																}
														}
														else
														{
																string oldGeneralName = string.Empty;
																if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionName) == tabIterator.Current.Attributes["wcname"].Value)
																{
																		oldGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transaction.Name);
																}
																else
																{
																		oldGeneralName = "H" + tabIterator.Current.Attributes["wcname"].Value;
																}

																ObjectTransformation generalObject = new ObjectTransformation("H" + tabIterator.Current.Attributes["wcname"].Value, ObjClass.WebPanel, oldGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
																list.Add(generalObject);
														}
												}
										}
								}
						}

						// The list is empty if the instance has no level elements.
						return list;
				}

				/// <summary>
				/// Adds up to three entries for one grid node, one for each action the helper finds
				/// on it, in the order Excel, Print, multirow SDT.
				/// </summary>
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
				{
						// The old name is "P" plus the config Excel report name, keyed by
						// mainTransactionName for a work-with and by oldGridName otherwise; the
						// new name is looked up from newGridName.
						if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
						{
								if (isWorkWith)
										transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
								else
										transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
						}

						// This follows the same keying as the Excel case, with an "R" prefix and
						// the report name lookups.
						if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
						{
								if (isWorkWith)
										transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
								else
										transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
						}

						if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
						{
								// With oldGridName "WWOrder", the SDT entry maps "WWOrderSDT" to
								// newGridName, with its prefix removed by Remove90WebPanelPrefix,
								// plus "SDT".
								transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
						}
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
				{
						return null;
				}

				/// <summary>
				/// The version object is rebuilt on every read, so callers should compare values
				/// rather than references.
				/// </summary>
				public override System.Version InstanceVersion
				{
						[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						get { return new System.Version(10, 80); }
				}

			/// <summary>
			/// Returns null when the instance has no transaction element or its name is empty;
			/// otherwise it fills the main-transaction fields that later steps read.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
				{
						XmlElement nodeTransaction = oldInstanceFile.Document.SelectSingleNode("/instance/transaction") as XmlElement;

						// These two assignments happen before any check, so even a null return
						// leaves a fresh auto-link collection and the given model.
						_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
						currentModel = model;

						if (nodeTransaction != null)
						{
								string trnName = nodeTransaction.GetAttribute("name");

								// Returning here leaves mainTransactionName,
								// _mainTransactionObject and patternInstanceToAppend as they were
								// before the call.
								if (string.IsNullOrEmpty(trnName))
										return null;

								trnName = ConvertReferenceToName(trnName);

								mainTransactionName = trnName;

								// _mainTransactionObject must be set before
								// GetPatternInstanceToAppend runs, since that method reads the
								// field instead of its argument.
								_mainTransactionObject = GetTransactionObject(mainTransactionName);
								mainTransactionInKBName = GetCorrectName(_mainTransactionObject);

								patternInstanceToAppend = GetPatternInstanceToAppend(trnName);

								// The key uses the converted name, not the raw attribute value.
								return new KBObjectNameKey(model, ObjClass.Transaction, new Jalnora.Architecture.Common.Objects.QualifiedName(trnName));
						}
						else return null;
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public PatternInstance GetPatternInstanceToAppend(string trnName)
				{
						// This works from _mainTransactionObject, so it gives a meaningful result
						// only after GetParentObject has stored the transaction.
						Transaction trn = (Transaction)_mainTransactionObject;

						return (PatternInstance)K2BPattern.EntityServices.Instance.GetPatternInstance(trn);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				protected void FindOldSettingsFile()
				{
						// The old settings must be a file named garrotix.config in
						// instanceBasePath. If the file is missing, the conversion stops with an
						// exception.
						string oldConfigFile = Path.Combine(instanceBasePath, "garrotix.config");

						if (File.Exists(oldConfigFile))
						{
								// Each call replaces any document loaded earlier; XmlDocument.Load
								// throws if the file is not well-formed XML.
								oldSettingsFile = new XmlDocument();
								oldSettingsFile.Load(oldConfigFile);
						}
						else throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				protected string GetBaseImagePath()
				{
						// This needs FindOldSettingsFile to have run, and the config must contain
						// Config/ImagePath, or this line throws.
						return oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void CreateLog()
				{
						// This opens the "Conversion Log" output content under conversionLogGuid,
						// the same key that Log, LogWarning and ReleaseLog use.
						UIServices.OutputWindow.CreateContent(conversionLogGuid, "Conversion Log");
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void ReleaseLog()
				{
						// This pins the same content that CreateLog opened, keyed by
						// conversionLogGuid.
						UIServices.OutputWindow.PinContent(conversionLogGuid, "Conversion Log", true);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void Log(string message)
				{
						UIServices.OutputWindow.Info(conversionLogGuid, message);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void LogWarning(string message)
				{
						UIServices.OutputWindow.Warning(conversionLogGuid, message);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void LogInstanceError(XmlNode node, string message)
				{
						// Errors and warnings differ only in the child element name they write
						// under the node.
						LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void LogInstanceWarning(XmlNode node, string message)
				{
						LogInstance(node, message, "GeneXus90WaringInConversion");
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void LogInstance(XmlNode node, string message, string nodeName)
				{
						// The relative path finds only a direct child of node with that name, so
						// each node gets at most one error element and one warning element.
						XmlNode log = (XmlNode)node.SelectSingleNode(nodeName);

						if (log == null)
						{
								// The element is created through OwnerDocument, so node must
								// belong to a document.
								log = node.OwnerDocument.CreateElement(nodeName);
								node.AppendChild(log);
						}

						// The second argument is the namespace URI, so the new attribute starts
						// with an empty value and the first message takes the else branch.
						if (log.Attributes["errorMessage"] == null)
								log.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage", string.Empty));

						// Messages build up: after "A" and then "B", the attribute holds "A", a
						// newline, and "B".
						if (log.Attributes["errorMessage"].Value != string.Empty)
										log.Attributes["errorMessage"].Value += Environment.NewLine + message;
						else
								log.Attributes["errorMessage"].Value = message;
				}
		}
}
