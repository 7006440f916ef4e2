using System;
using System.IO;
using System.Linq;
using System.Xml;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Tools;
using Jalnora.Packages.Patterns.Tools.Utils;
using Jalnora.Packages.Patterns.UI;
using Image = Jalnora.Genexus.Common.Parts.Image;
using Jalnora.Packages.Patterns;
using ConversionLog = Jalnora.Packages.Patterns.Tools.Log;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Legacy Instance Combatibility

		/// <summary>
		/// Convert objects transformation from a legacy (GX.NET 9.0 patterns) settings file and instance to the model
		/// specified.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

			// We must have an transaction in instance: that is the main Transaction of the instance.
			string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

			Transaction trn = GetTransactionObject(mainTransactionName);

			foreach(XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				// Level in instance
				string levelName = levelNode.Attributes["name"].Value;

				foreach(XmlNode selectionInstanceNode in levelNode.SelectNodes("selection"))
				{
					// WorkWith
					string workWithName;
					// The main level is matched by comparing the converted main transaction name
					// with the level's name attribute, so both must use the same naming form for
					// the new settings names to be applied.
					if (mainTransactionName == levelName) // This is the main level, in this case the name is different
					{
						workWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile,trn.Name);
					}
					else
					{
						// Non-main levels keep the old selection name with the "H" prefix, so the
						// old and new names of these web panels are the same and the
						// transformation leaves them unchanged.
						workWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					}

					string wcName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					// Old generated web panels carry the "H" prefix on the name from the old
					// settings; the transformation maps that prefixed name to the new name.
					ObjectTransformation wcTransformation = new ObjectTransformation("H" + wcName, 
						ObjClass.WebPanel, workWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					transformationList.Add(wcTransformation);

					// Grid from instance
					AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionInstanceNode, wcName, workWithName, mainTransactionName, true);
				}

				XmlNode viewInstanceNode = levelNode.SelectSingleNode("view");
				if (viewInstanceNode != null)
				{
					// Entity manager
					string entityManagerName;
					if (mainTransactionName == levelName) // This is the main level, in this case the name is different
					{
						entityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile,trn.Name);
					}
					else
					{
						entityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					}
					string vcName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					ObjectTransformation vcTransformation = new ObjectTransformation("H" + vcName, 
						ObjClass.WebPanel, entityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					transformationList.Add(vcTransformation);

					// Grid in view
					foreach(XmlNode tabNode in viewInstanceNode.SelectNodes("tabs/tab"))
					{
						// a tab is either a grid, a tabular with grids inside, or a tabular without grids
						if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
						{
							// The main transaction is the transaction of this level, unless it is a default grid. In this 
							// case lets use the attribute in transaction node
							XmlNode transacionNode = tabNode.SelectSingleNode("transaction");
							if (tabNode.Attributes["type"].Value == "DefaultGrid")
							{
								XmlDocument tempDoc = new XmlDocument();
								// The referenced instance file is looked up beside the current
								// one, by the "baseinstance" value plus the ".GarroTix" extension;
								// a missing file aborts the whole conversion instead of falling
								// back to the tab's own transaction.
								string instanceAbsolutePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
								if (File.Exists(instanceAbsolutePath))
								{
									tempDoc.Load(instanceAbsolutePath);
								}
								else
								{
									throw new ApplicationException("Default Grid instance " + instanceAbsolutePath + "not found");
								}
								// The transaction is read from the base instance, whose root is
								// "Pattern", so a default grid is attributed to that instance's
								// transaction rather than to this level's.
								transacionNode = tempDoc.SelectSingleNode("Pattern/instance/transaction");
							}
							string trnName = string.Empty;
							Transaction addingTrn = null;
							if (transacionNode != null) // Child transaction
							{
								trnName = ConvertReferenceToName(transacionNode.Attributes["name"].Value);
								addingTrn = GetTransactionObject(trnName);
							}
							else
							{
								trnName = mainTransactionName;
								addingTrn = trn;
							}

							// A Subordinated WorkWith
							string gwName = string.Empty;
							// Only a tab whose web component name still equals the name the old
							// settings would have generated is renamed with the new settings; a
							// name the user changed keeps its own name, with the "H" prefix added.
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, trnName) == tabNode.Attributes["wcname"].Value)
							{
								gwName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile,trn.Name,addingTrn.Name);
							}
							else
							{
								gwName = "H" + tabNode.Attributes["wcname"].Value;
							}
							ObjectTransformation gwTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, 
								ObjClass.WebPanel, gwName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith );
							transformationList.Add(gwTransformation);

							// Grid inside
							AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, gwName, mainTransactionName, false);
						}
						else if (tabNode.Attributes["type"].Value == "Tabular")
						{
							XmlNode tabularTransaction = tabNode.SelectSingleNode("transaction");
							if (tabularTransaction != null) // Parallel tabular
							{
								string tabularTrnName = ConvertReferenceToName(tabularTransaction.Attributes["name"].Value);
								Transaction tabularTrn = GetTransactionObject(tabularTrnName);
								// A tabular whose transaction is the main transaction is a general
								// component, not a parallel one, even though it has a transaction
								// node.
								if (tabularTrnName != mainTransactionName)
								{
									string pcName=string.Empty;
									// Unlike the other lookups, the parallel name is derived from
									// the two transaction names only, without reading the old
									// settings file.
									string parallelWpName=GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, tabularTrnName);
									if (tabNode.Attributes["wcname"].Value == parallelWpName)
									{
										pcName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile,trn.Name,tabularTrn.Name);
									}
									else
									{
										pcName = "H" + tabNode.Attributes["wcname"].Value;
									}

									ObjectTransformation pcTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, 
										ObjClass.WebPanel, pcName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
									transformationList.Add(pcTransformation);
								}
								else // General Component
								{
									string gcName=string.Empty;
									// Here the general name is looked up by level name, while the
									// tabular without transaction below uses the main transaction
									// name.
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == tabNode.Attributes["wcname"].Value)
									{
										gcName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, trn.Name);
									}
									else
									{
										gcName = "H" + tabNode.Attributes["wcname"].Value;
									}

									ObjectTransformation gcTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, 
										ObjClass.WebPanel, gcName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
									transformationList.Add(gcTransformation);
								}
							}
							else // General Component without transaction.
							{
								// Can be a General Component without transaction too.
								string gcName=string.Empty;
								if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
								{
									gcName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile,trn.Name);
								}
								else
								{
									gcName = "H" + tabNode.Attributes["wcname"].Value;
								}
								ObjectTransformation gcTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, 
									ObjClass.WebPanel, gcName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
								transformationList.Add(gcTransformation);
							}
						}
					}
				}
			}
			return transformationList;
		}

		/// <summary>
		/// Generate one transformation for each object generated from grid. Grid can have:
		/// 1- Export report from excel action
		/// 2- Report from from grid action
		/// 3- data collection of multirow sdt
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
			// The old and new names are built from different keys: work withs use the main
			// transaction name for the old export name, other grids use their own old grid name,
			// while the new name always comes from the new grid name.
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				if (isWorkWith)
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), 
						ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile,newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), 
						ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile,newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
			}

			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
			{
				if (isWorkWith)
				{
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), 
						ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile,newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), 
						ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile,newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
			}

			// The SDT names drop the old web panel prefix from the new grid name, so "HCustomerWW"
			// style names become "CustomerWWSDT" style names, while the old name is the old grid
			// name with "SDT" appended.
			if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
			{
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT",
					ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}

		/// <summary>
		/// Convert objects transformation from a legacy (GX.NET 10.0 patterns) settings file and instance to the model
		/// specified.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			// Launching patterns from command line is not supported, so this isn't supported either, but since this function
			// may be called from the import object dialog (and there's no option in instance to select the attributes to import)
			// no exception is thrown.
			return null;
		}
		#endregion

		#region Method overrides
		/// <summary>
		/// This method is used to return a version for instance file generated from this pattern.
		/// This value determines if instance is in legacy patterns (GX.NET 9.0 instances) or in new
		/// patterns, following the new file (instance) format (GX.NET 10.0 instances).
		/// </summary>
		public override Version InstanceVersion
		{
			// Returning 10.80 marks instances as being in the new format, so they are treated by
			// this helper even when they were saved by the older patterns.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// This pattern is suported in any instances, not only the new format ones. So return a low version number so that we
				// are sure it is in the right format.
				return new Version(10, 80);
			}
		}

		/// <summary>
		/// Given an instance of the pattern, return the Key of the transaction object that we want to Extend.
		/// You must return null if the object selected do not have an associated KB object.
		/// </summary>
		/// <param name="model"></param>
		/// <param name="baseModeule"></param>
		/// <returns>
		/// For Example, K2BESPattern: return the transaction key for the transaction specified in pattern instance
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			XmlElement trnElement = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			// The auto link list is reset on every call, so attributes from an earlier instance
			// never carry over.
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();

			//we save the current model in a field in order to be used later
			currentModel = model;

			// With no transaction node or an empty name there is no parent object; the fields
			// below then keep the values of the previous instance.
			if (trnElement == null)
			{
				return null;
			}

			string transactionName = (string)trnElement.GetAttribute("name");
			if (string.IsNullOrEmpty(transactionName))
			{
				return null;
			}
			transactionName = ConvertReferenceToName(transactionName);

			//we save the main transaction name and object in fields so they are already formatted
			mainTransactionName = transactionName;
			// The transaction object must be loaded before GetPatternInstanceToAppend, which reads
			// it from this field instead of using its parameter.
			_mainTransactionObject = GetTransactionObject(mainTransactionName);
			mainTransactionInKBName = _mainTransactionObject.Name;

			//we retrieve the entity services pattern instance of the main transaction
			patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);
			// The key uses the converted name from the instance, not the name of the object found
			// in the model.
			return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
		}
		#endregion 

		#region Patterns Instance
		
		
		/// <summary>
		/// Retrieves the K2BESPattern from the main transaction in order to Extend it.
		/// </summary>
		/// <param name="trnName"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			Transaction trn = (Transaction)_mainTransactionObject;
			return (PatternInstance)SELDAZOPattern.EntityServices.Instance.Find(trn);			
		}
		#endregion

		#region Legacy objects and instance compatibility layer
		/// <summary>
		/// Find the old settings file in instance directory
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile()
		{
			// The old settings are always expected as "garrotix.config" in the instance folder;
			// without it the conversion cannot go on, so an exception is thrown.
			string newSettingsPath = Path.Combine(instanceBasePath, "garrotix.config");
			if (File.Exists(newSettingsPath))
			{
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load(newSettingsPath);	
			}
			else
			{
				throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
			}
		}
		

		/// <summary>
		/// Find image path in legacy settings file
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			// This throws if the old settings have no Config/ImagePath node under the document
			// element.
			return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
		}
		#endregion

		#region Logging
		/// <summary>
		/// Called when conversion starts so that we start the log.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateLog()
		{
			ConversionLog.Create(Name, Design.OutputPath);
		}

		/// <summary>
		/// Called when conversion finishes so that we close the log and save it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			ConversionLog.Release(Name, Design.OutputPath, true);
		}

		/// <summary>
		/// Logs a message.
		/// </summary>
		/// <param name="message"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void Log(string message)
		{
			ConversionLog.LogStatus(Name, message);
		}

		/// <summary>
		/// Logs a warning message.
		/// </summary>
		/// <param name="message"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogWarning(string message)
		{
			ConversionLog.LogWarning(Name, message);
		}

		/// <summary>
		/// Logs an error in instance's node. This error will be logged both in log file
		/// and also in instance. Next conversion attempt (of other instance) will be blocked because
		/// we found that we still can't convert objects.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogInstanceError(XmlNode node, string message)
		{
			LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		/// <summary>
		/// Logs a warning in instance's node. This error will be logged both in log file
		/// and also in instance. Same as calling LogInstanceError.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogInstanceWarning(XmlNode node, string message)
		{
			LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		/// <summary>
		/// Logs an specific element in instance.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="message"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			// Each instance node holds at most one error and one warning element of a given name;
			// further messages are appended to its errorMessage attribute.
			XmlNode currentElement = node.SelectSingleNode(nodeName);
			if (currentElement == null)
			{
				// This is the first error we find for this object.
				currentElement = node.OwnerDocument.CreateElement(nodeName);
				currentElement.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
				node.AppendChild(currentElement);
			}
			// An attribute created just above has an empty value, so the first message is stored
			// without a leading line break.
			if (currentElement.Attributes["errorMessage"].InnerText == null || currentElement.Attributes["errorMessage"].InnerText == string.Empty)
			{
				currentElement.Attributes["errorMessage"].InnerText = message;
			}
			else
			{
				// If we have already some errors include this error logging line
				currentElement.Attributes["errorMessage"].InnerText = currentElement.Attributes["errorMessage"].InnerText + Environment.NewLine + message;
			}
		}
		#endregion	
	}
}
