/*
 * Turns an older pattern instance into a list of old-name to new-name object mappings and links
 * the conversion to its main transaction. GetObjectsTransformationFromOldInstance walks the levels
 * of the old instance XML. For each selection grid, view and tab it pairs a name from the old
 * settings XML with a name from the new PatternSettings or a prefixed copy of the old name, and it
 * passes grid extras to AddGridObjectTransformation. GetParentObject stores the main transaction
 * and then calls GetPatternInstanceToAppend, which reads that stored object back.
 * FindOldSettingsFile loads the document that GetBaseImagePath reads, and the logging helpers
 * write either to the user log or into child elements of instance XML nodes.
 */
using System;
using System.IO;
using System.Xml;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.Language;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix.Objects;
using GarmeLin.GarroTix.Diagnostics;
using Jalnora.Template.Base.Definition;
using Jalnora.Template.Base.Autogen;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Manager;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Pattern.ObjGen;
using Logger=GarmeLin.GarroTix.Diagnostics.Log;

namespace GarmeLin.GarroTix
{
	internal class TalroVo: PatternImportHelper
	{
		#region CustomInstancesConversion

		/// <summary>
		/// Builds the list in document order: for each level, its selection grids and their extras
		/// first, then its view's entity manager, then one entry per Grid, DefaultGrid or Tabular
		/// tab. A level named like the main transaction takes new names from new settings. Any
		/// other level keeps its name: for example, old config name X gives old name HX and new
		/// name HX.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> renamedObjectList = new BaseCollection<ObjectTransformation>();
			// The root transaction element and its name attribute must exist; otherwise the method
			// throws before it adds any entry.
			string mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			// The converted reference name is compared with level names and passed to old-settings
			// lookups, while mainTransaction.Name is passed to new-settings lookups.
			Transaction mainTransaction = GetTransactionObject(mainTransactionName);
			
			//getting levels
			foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string levelName = levelNode.Attributes["name"].Value;
				XmlNode viewNode;

				//adding workwith
				foreach(XmlNode gridNode in levelNode.SelectNodes("selection"))
				{
					string newWorkWithoName;
					if (mainTransactionName == levelName)
					{
						newWorkWithoName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					}
					else
					{
						newWorkWithoName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					}

					// Looked up again with the same arguments as in the else branch, so for
					// non-main levels the old and new names differ only in which prefix was added.
					string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					ObjectTransformation transformation = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newWorkWithoName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					renamedObjectList.Add(transformation);
					// isWorkWith is true, so the export and report names are looked up by the main
					// transaction name instead of this grid's name.
					this.AddGridObjectTransformation(renamedObjectList, oldSettingsFile, newSettingsFile, gridNode, oldWorkWithName, newWorkWithoName, mainTransactionName, true);
				}

				//adding entity
				viewNode = levelNode.SelectSingleNode("view");
				// A level without a view yields only its selection entries.
				if( viewNode != null)
				{
					string newEntityManagerName;
					if (mainTransactionName == levelName)
					{
						newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					}
					else
					{
						newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					}
					string oldEntityManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					ObjectTransformation transformation = new ObjectTransformation("H" + oldEntityManagerName, ObjClass.WebPanel, newEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					renamedObjectList.Add(transformation);

					//adding subworkwiths and paralel components
					foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
					{
						// A tab whose type is not Grid, DefaultGrid or Tabular adds nothing; a tab
						// without a type attribute throws here.
						if((tabNode.Attributes["type"].Value == "Grid") || (tabNode.Attributes["type"].Value == "DefaultGrid"))
						{
							XmlNode tabNodeTransactionNode = tabNode.SelectSingleNode("transaction");
							if (tabNode.Attributes["type"].Value == "DefaultGrid")

							{
								XmlDocument defaultGridInstance = new XmlDocument();
								// A DefaultGrid tab keeps its transaction in a separate instance
								// file. The path is instanceBasePath, then the baseinstance
								// attribute, then ".GarroTix". A missing file stops the whole
								// conversion with an ApplicationException.
								string defaultGridInstanceFile = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
								if (File.Exists(defaultGridInstanceFile))
								{
									defaultGridInstance.Load(defaultGridInstanceFile);
								}
								else
								{
									throw new ApplicationException("Default Grid instance " + defaultGridInstanceFile + "not found");
								}

								// The transaction from the separate file replaces the tab's own
								// transaction node; if that path is absent, the tab falls back to
								// the main transaction below.
								tabNodeTransactionNode = defaultGridInstance.SelectSingleNode("Pattern/instance/transaction");
							}

							string subMainTransactionName = string.Empty;
							Transaction subMainTransaction = null;
							// A grid tab with no transaction is treated as a subordinated grid of
							// the main transaction itself.
							if (tabNodeTransactionNode != null)
							{
								subMainTransactionName = ConvertReferenceToName(tabNodeTransactionNode.Attributes["name"].Value);
								subMainTransaction = GetTransactionObject(subMainTransactionName);
							}
							else
							{
								subMainTransactionName = mainTransactionName;
								subMainTransaction = mainTransaction;
							}

							string newSubWorkWithName = string.Empty;
							// The new-settings name is used only when the tab's wcname equals the
							// name the old config would generate for this main and sub pair; a
							// custom wcname becomes H plus wcname on both sides, so the object
							// keeps its name.
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subMainTransactionName) == tabNode.Attributes["wcname"].Value)
							{
								newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subMainTransaction.Name);
							}
							else
							{
								newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
							}
							// Reuses the variable declared for the entity manager entry, which is
							// already in the list, so that entry is not lost.
							transformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
							renamedObjectList.Add(transformation);
							// isWorkWith is false, so export and report names are looked up by the
							// tab's wcname rather than by the main transaction.
							this.AddGridObjectTransformation(renamedObjectList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);
						}
						else if (tabNode.Attributes["type"].Value == "Tabular")
						{
							XmlNode transactionNode = tabNode.SelectSingleNode("transaction");
							if (transactionNode != null)
							{
								string transactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
								Transaction currentTransaction = GetTransactionObject(transactionName);
								// A tabular tab showing another transaction becomes a parallel
								// component; one showing the main transaction becomes a general
								// component.
								if (transactionName != mainTransactionName) 
								{
									string newParalelComponentName = string.Empty;
									// Unlike the other old-name lookups, this one is given no
									// settings document, only the two transaction names.
									string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, transactionName);
									if (tabNode.Attributes["wcname"].Value == oldParalelName)
									{
										newParalelComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, currentTransaction.Name);
									}
									else
									{
										newParalelComponentName = "H" + tabNode.Attributes["wcname"].Value;
									}
									renamedObjectList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{
									string newGeneralComponentName = string.Empty;
									// The general name is looked up by levelName here, whereas the
									// branch for tabs without a transaction uses
									// mainTransactionName; on non-main levels the two can differ.
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == tabNode.Attributes["wcname"].Value)
									{
										newGeneralComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
									}
									else
									{
										newGeneralComponentName = "H" + tabNode.Attributes["wcname"].Value;
									}
									renamedObjectList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{
								string newGeneralComponentName = string.Empty;
								if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
								{
									newGeneralComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
								}
								else
								{
									newGeneralComponentName = "H" + tabNode.Attributes["wcname"].Value;
								}
								renamedObjectList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}
						}
					}
					
				}

			}
			return renamedObjectList;
		}

		/// <summary>
		/// Adds up to three entries for one grid, in this order: Excel export, print report,
		/// multirow SDT. Each is added only if the grid node declares the matching action. New
		/// names always derive from newGridName. For work with grids, old export and report names
		/// come from the main transaction name, and for subordinated grids from oldGridName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{

			if(GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				if(isWorkWith)
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}

			}

			if(GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
			{

				if(isWorkWith)
				{
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
			}

			if(GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
			{
				// oldGridName carries no H prefix here, so an old grid X maps XSDT to the new grid
				// name after Remove90WebPanelPrefix, plus SDT.
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}



		#endregion 

		#region GetParentObject

		/// <summary>
		/// Builds a new Version object on every read.
		/// </summary>
		public override System.Version InstanceVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return new Version(10,80);}
		}



		/// <summary>
		/// Gets the object that this instance generation should be linked to 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			// Every call first resets the auto-link collection and stores the model, even when it
			// later returns null for a missing or unnamed root transaction.
			XmlElement rootTransaction = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			string mainTransactionName;

			this._autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			this.currentModel = model;

			if(rootTransaction != null)
			{
				// GetAttribute returns an empty string for a missing attribute, so the emptiness
				// check below covers both the absent and the blank name.
				mainTransactionName = (string)rootTransaction.GetAttribute("name");

				if (!string.IsNullOrEmpty(mainTransactionName))
				{
					mainTransactionName = ConvertReferenceToName(mainTransactionName);
					this.mainTransactionName = mainTransactionName;
					// Must be assigned before the pattern instance lookup below, because
					// GetPatternInstanceToAppend reads this field rather than its argument.
					this._mainTransactionObject = GetTransactionObject(this.mainTransactionName);
					this.mainTransactionInKBName = ((Transaction)this._mainTransactionObject).QualifiedName;
					this.patternInstanceToAppend = this.GetPatternInstanceToAppend(mainTransactionName);

					// The key uses the converted short name, not the qualified name stored just
					// above.
					return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(mainTransactionName));
				}
			}


			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			// Opens the instance for the transaction that GetParentObject stored; calling this
			// before that field is set makes the cast yield null.
			Transaction mainTransaction = (Transaction)this._mainTransactionObject;
			return SELDAZOPattern.EntityServices.Instance.OpenInstance(mainTransaction);
		}

		#endregion GetParentObject
		
		#region OldSettingsFile

		/// <summary>
		/// The old settings must be a file named garrotix.config in the same folder as the instance.
		/// Without it the conversion cannot map names and stops with an ApplicationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile()
		{
			{
				string oldSettingsFilename;
				
				// Same path Name as instance
				oldSettingsFilename = Path.Combine(instanceBasePath, "garrotix.config");

				if(!File.Exists(oldSettingsFilename))
				{
					throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);

				}
				
				// Replaces any previously loaded settings document; Load throws if the file is not
				// well-formed XML.
				this.oldSettingsFile = new XmlDocument();
				this.oldSettingsFile.Load(oldSettingsFilename);
				
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			// Reads the document loaded by FindOldSettingsFile; if Config/ImagePath is absent,
			// SelectSingleNode returns null and reading InnerText throws.
			return this.oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
		}
		#endregion // OldSettingsFile
		
		#region LogObjectGeneration

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLog()
		{
			// Passes the runtime type name, so a subclass is logged under its own name.
			Logger.Debug(this.WindowAccessor, this.GetType().ToString());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			// Identical to CreateLog except for the trailing true argument.
			Logger.Debug(this.WindowAccessor, this.GetType().ToString(), true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log(string message)
		{
			// Goes to the user-facing log, unlike the debug calls above, which pass only the type
			// name.
			Logger.UserLog.Info(this.WindowAccessor, message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogWarning(string message)
		{
			Logger.UserLog.Warning(this.WindowAccessor, message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceError(XmlNode node, string message)
		{
			// Errors and warnings collect in separate child elements of the same instance node,
			// distinguished only by the element name passed here.
			this.LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceWarning(XmlNode node, string message)
		{
			this.LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			// Finds or creates the named child element and then appends the message to its
			// errorMessage child, so repeated calls accumulate text in one place. For example,
			// existing text A followed by message B gives A, a newline, then B. An existing
			// element without an errorMessage child makes the lookup below return null.
			XmlNode messageNode = node.SelectSingleNode(nodeName);

			if (messageNode == null)
			{
				// Elements are created through the owner document so they can be appended to this
				// node.
				messageNode = node.OwnerDocument.CreateElement(nodeName);
				messageNode.AppendChild(node.OwnerDocument.CreateElement("errorMessage"));
				node.AppendChild(messageNode);
			}

			XmlNode textElement = messageNode["errorMessage"];

			// An empty errorMessage takes the message as is, so the text never starts with a
			// newline.
			if (textElement.InnerText != null && textElement.InnerText != String.Empty)
			{
				textElement.InnerText = textElement.InnerText + Environment.NewLine + message;
			}
			else
			{
				textElement.InnerText = message;
			}
		}

		#endregion
	}
}
