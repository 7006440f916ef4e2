using System;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.Xml;
using System.IO;
using K2BLog = LanviRa.Utils.Log;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// When an Export was recently done using K2B_4_1 or K2B_5 import pattern this class must
	/// be used when importing the data into K2B_5.6 pattern the managed import mode is used
	/// and for this mode you must use the import helper object to transform the structure of
	/// previously exported data
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		#region Old Object's Helper methods

		/// <summary>
		/// Builds the old-name to new-name map for every object the old instance generated. Old
		/// names are read from the old settings file plus the instance's wcname values, new names
		/// from the new settings. Every old name gets an "H" prefix for web panels, "P" for Excel
		/// procedures and "R" for reports.
		/// </summary>
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			BaseCollection<ObjectTransformation> objectsTransformation = new BaseCollection<ObjectTransformation>();

			// Throws NullReferenceException when the old instance has no /instance/transaction
			// element or it lacks a name attribute. GetParentObject handles that case by returning
			// null instead.
			string mainTransactionName = base.ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

			Transaction mainTransaction = GetTransactionObject(mainTransactionName);

			// "//level" matches level elements at any depth, so nested levels are visited in
			// document order. Each level's name attribute is compared with the main transaction to
			// pick the naming rule.
			foreach (XmlNode node in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string nodeTrnName = node.Attributes["name"].Value;

				foreach (XmlNode gridNode in node.SelectNodes("selection"))
				{
					string newGridName;

					// When the level is the main transaction, the new name comes from the new
					// settings. Otherwise the old configured selection name is kept with an "H"
					// prefix, so both sides of the mapping end up the same.
					if (mainTransactionName == nodeTrnName)
					{
						//this is the old form (in the old instance) when the WorkWith transaction is the one specified at /instance/transaction/@name attribute
						newGridName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					}
					else
					{
						//this is the new form when the WorkWith transaction is the one specified in the lowest /level/selection element
						newGridName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, nodeTrnName);
					}

					//single selection
					string oldWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, nodeTrnName);

					// The new name is computed before the old name is recorded, and both are then
					// passed to AddGridObjectTransformation. Reports, exports and SDTs are
					// therefore keyed to the same grid pair as the web panel.
					ObjectTransformation objTrans = new ObjectTransformation("H" + oldWorkWithName, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);

					objectsTransformation.Add(objTrans);

					// Passing true makes AddGridObjectTransformation look up the old report and
					// export names by the level's transaction rather than by the grid name.
					this.AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, gridNode, oldWorkWithName, newGridName, nodeTrnName, true);
				}

				// A level without a view element produces only WorkWith mappings. If there is no
				// view, no entity manager or tab entries are added.
				XmlNode viewNode = node.SelectSingleNode("view");

				if (viewNode != null)
				{
					string newEntityManagerName;

					if (mainTransactionName == nodeTrnName)
					{
						//this is the old form (in the old instance) when the EntityManger's transaction is the one specified at /instance/transaction/@name attribute
						newEntityManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainTransaction.Name);
					}
					else
					{
						newEntityManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, nodeTrnName);
					}

					string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, nodeTrnName);

					ObjectTransformation objTrans = new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, newEntityManagerName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);

					objectsTransformation.Add(objTrans);

					foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
					{
						// A tab element without a type attribute throws here. Tabs of any type
						// other than Grid, DefaultGrid or Tabular are skipped without a mapping.
						if ((tabNode.Attributes["type"].Value == "Grid") || (tabNode.Attributes["type"].Value == "DefaultGrid"))
						{
							//there can be grid for related transaction
							XmlNode trnNode = tabNode.SelectSingleNode("transaction");

							// A DefaultGrid tab takes its transaction from a separate base
							// instance file, found next to the instance by its baseinstance
							// attribute. This replaces any transaction node found on the tab
							// itself.
							if (tabNode.Attributes["type"].Value == "DefaultGrid")
							{
								//default grid
								XmlDocument defaultGridInstanceDocument = new XmlDocument();

								// For example, baseinstance "Customer" becomes
								// instanceBasePath\Customer.GarroTix. If that file is
								// missing, the whole import stops with an exception.
								string defaultGridInstanceName = System.IO.Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";
								if (System.IO.File.Exists(defaultGridInstanceName))
								{
									defaultGridInstanceDocument.Load(defaultGridInstanceName);
								}
								else
								{
									throw new System.ApplicationException("Default Grid instance " + defaultGridInstanceName + "not found");
								}

								// Here the path starts at "Pattern/", because it is read from a
								// separate instance document that the old instance file does not
								// wrap.
								trnNode = defaultGridInstanceDocument.SelectSingleNode("Pattern/instance/transaction");
							}

							string subTransactionName = string.Empty;
							Transaction subTransaction = null;

							// A grid tab with no transaction node is treated as a grid over the
							// main transaction itself.
							if (trnNode != null)
							{
								subTransactionName = base.ConvertReferenceToName(trnNode.Attributes["name"].Value);
								subTransaction = GetTransactionObject(subTransactionName);
							}
							else
							{
								subTransactionName = mainTransactionName;
								subTransaction = mainTransaction;
							}

							string newSubWorkWithName = string.Empty;

							// The settings-derived name is used only when the tab still has the
							// default name from the old config. A renamed tab keeps its own wcname
							// with an "H" prefix.
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, subTransactionName) == tabNode.Attributes["wcname"].Value)
							{
								newSubWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainTransaction.Name, subTransaction.Name);
							}
							else
							{
								newSubWorkWithName = "H" + tabNode.Attributes["wcname"].Value;
							}

							ObjectTransformation subObjTrans = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newSubWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);

							objectsTransformation.Add(subObjTrans);

							// Passing false keys the old report and export names by the tab's
							// wcname instead of the main transaction.
							this.AddGridObjectTransformation(objectsTransformation, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newSubWorkWithName, mainTransactionName, false);

						}
						else if (tabNode.Attributes["type"].Value == "Tabular")
						{
							//title's may contain transaction reference
							XmlNode trnNode = tabNode.SelectSingleNode("transaction");

							if (trnNode != null)
							{
								// A Tabular tab may point to a related transaction. Whether that
								// transaction differs from the main one decides between a parallel
								// component and the general component.
								string paralelTrnName = base.ConvertReferenceToName(trnNode.Attributes["name"].Value);
								Transaction paralelTransaction = GetTransactionObject(paralelTrnName);

								//for related transactions paralel components generated after transaction will be equal to transaction name
								//otherwise it will be one that appears in title tab type Tabular element
								if (paralelTrnName != mainTransactionName)
								{
									//the paralel component's name is the one that appears in the tab type Tabular
									string newParalelComponentName = string.Empty;


									// Unlike the other config lookups, this one is not given the
									// old settings file. It is derived from the two transaction
									// names only.
									string paralelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, paralelTrnName);

									if (tabNode.Attributes["wcname"].Value == paralelName)
									{
										newParalelComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainTransaction.Name, paralelTransaction.Name);
									}
									else
									{
										newParalelComponentName = "H" + tabNode.Attributes["wcname"].Value;
									}

									objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{
									string newGeneralComponentName = string.Empty;

									// Here the config lookup uses nodeTrnName, while the branch
									// without a transaction node uses mainTransactionName. The two
									// give the same result only on the main level.
									if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, nodeTrnName) == tabNode.Attributes["wcname"].Value)
									{
										newGeneralComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
									}
									else
									{
										newGeneralComponentName = "H" + tabNode.Attributes["wcname"].Value;
									}

									objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{
								//details
								string newGeneralComponentName = string.Empty;

								//no transaction so it should be the general component
								if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value)
								{
									newGeneralComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainTransaction.Name);
								}
								else
								{
									newGeneralComponentName = "H" + tabNode.Attributes["wcname"].Value;
								}

								objectsTransformation.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGeneralComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}
						}
					}
				}
			}



			return objectsTransformation;
		}

		/// <summary>
		/// gridNode may be one from a grid, or in the case of K2BES_4_1 patterns (default) and K2BES_5_1 instances for system and config transactions also one from the "H" tab
		/// </summary>		
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
			// A grid can map up to three extra objects: the Excel export procedure, the print
			// report and the multirow SDT. Each one is added only when the grid node declares the
			// matching action.
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				//we store both, the Excel and the base 'service' offered when calling report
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
				// The SDT name is built from the grid name with no type prefix. For example, old
				// grid "WWCustomer" maps "WWCustomerSDT" to the new web panel name, with its
				// prefix removed, followed by "SDT".
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}

		/// <summary>
		/// should never reach here since only old instance
		/// </summary>
		/// <param name="oldSetttingsFile"></param>
		/// <param name="newSettingsFile"></param>
		/// <param name="oldInstanceFile"></param>
		/// <returns></returns>
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}
		#endregion

		#region PatternImportHelper overrides
		/// <summary>
		/// version of the instances handled by this import helper
		/// </summary>
		public override Version InstanceVersion
		{
			// Reports that this helper handles instances of version 10.80.
			get { return new Version(10, 80); }
		}



		/// <summary>
		/// this method returns the transaction in the model to which the K2BPattern.EntityServices 
		/// will be applied, for EntityServices this must be the transaction used when importing
		/// </summary>
		/// <returns></returns>
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			// A missing transaction element or an empty name makes this return null. In that case
			// the state fields below are reset, but no main transaction is stored.
			XmlElement nodeTrn = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");

			// Resets the per-import state before parsing, so that a reused helper does not carry
			// links or the model over from an earlier import.
			this._autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();

			this.currentModel = model;

			if (nodeTrn != null)
			{
				string trnName = (string)nodeTrn.GetAttribute("name");
				if (!String.IsNullOrEmpty(trnName))
				{
					trnName = base.ConvertReferenceToName(trnName);

					this.mainTransactionName = trnName;

					// The main transaction must be resolved before GetPatternInstanceToAppend,
					// which casts _mainTransactionObject and ignores its own argument.
					this._mainTransactionObject = GetTransactionObject(this.mainTransactionName);

					this.patternInstanceToAppend = this.GetPatternInstanceToAppend(trnName);

					return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
				}
			}
			return null;
		}
		#endregion

		#region overrides for GeneXus90ConversionHelper functions but taking in an account other K2BES-x settings
		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			Transaction transactionObject = (Transaction)this._mainTransactionObject;
			return PatternInstance.Get(K2B.Common.K2BPattern.EntityServices.Instance, transactionObject);
		}
		#endregion

		#region GeneXus90 conversion methods

		protected void FindOldSettingsFile()
		{
			// The old settings file must have exactly this name and sit in the instance base path.
			// Anywhere else, the conversion fails.
			string k2besConfigFile = Path.Combine(instanceBasePath, "garrotix.config");

			if (File.Exists(k2besConfigFile))
			{
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load(k2besConfigFile);
			}
			else
			{
				throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
			}

		}

		protected string GetBaseImagePath()
		{
			// Requires FindOldSettingsFile to have run first, and a Config/ImagePath element to
			// exist. Otherwise it throws NullReferenceException.
			return oldSettingsFile.SelectSingleNode("Config/ImagePath").InnerText;
		}

		#endregion

		private void CreateLog()
		{
			K2BLog.GetInstance().CreateLog(PatternExecutionLogPath);
		}

		private void ReleaseLog()
		{
			K2BLog.GetInstance().ReleaseLog(PatternExecutionLogPath, true);
		}

		private void Log(string message)
		{
			K2BLog.GetInstance().Append(message);
		}

		private void LogWarning(string message)
		{
			K2BLog.GetInstance().AppendWarning(message);
		}

		private void LogInstanceError(XmlNode node, string message)
		{
			this.LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		private void LogInstanceWarning(XmlNode node, string message)
		{
			this.LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			// A node gets at most one child of each kind, error or warning. Repeated messages are
			// added to its errorMessage text, one per line.
			XmlNode errorNode = node.SelectSingleNode(nodeName);

			if (errorNode == null)
			{
				errorNode = node.OwnerDocument.CreateElement(nodeName);
				errorNode.AppendChild(node.OwnerDocument.CreateElement("errorMessage"));
				node.AppendChild(errorNode);
			}

			if (errorNode.SelectSingleNode("errorMessage").InnerText != null && !errorNode.SelectSingleNode("errorMessage").InnerText.Equals(string.Empty))
			{
				errorNode.SelectSingleNode("errorMessage").InnerText = String.Concat(errorNode.SelectSingleNode("errorMessage").InnerText, Environment.NewLine, message);

			}
			else
			{
				errorNode.SelectSingleNode("errorMessage").InnerText = message;
			}
		}
	}
}
