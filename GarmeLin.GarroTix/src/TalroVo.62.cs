/*
 * Builds the list of renamings that carry objects made by an old pattern instance over to their
 * new names. It walks the old instance XML level by level: selections, views and their tabs. For
 * each object it takes the old name from the old config XML and the new name from the new
 * settings, through GeneXus90ConversionHelper. The other members find the parent transaction for
 * import, load the old settings file from the instance folder, and attach error or warning text to
 * instance XML nodes. They share the fields instanceBasePath, oldSettingsFile, mainTransactionName
 * and _mainTransactionObject.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Produces one web panel mapping for each selection (WorkWith) and each view
		/// (EntityManager), plus one for each Grid, DefaultGrid or Tabular tab of a view.
		/// Selections and Grid tabs may also add export, report and SDT mappings. Old names get an
		/// "H" prefix here. The result can be empty but is never null.
		/// </summary>
		public Jalnora.Common.Collections.BaseCollection<GarmeLin.GarroTix.ObjectTransformation> 
		GetObjectsTransformationFromOldInstance(
			System.Xml.XmlDocument oldSettingsFile
			, Jalnora.Packages.Patterns.Objects.PatternSettings newSettingsFile
			, Jalnora.Packages.Patterns.Custom.OldInstanceFile oldInstanceFile
		)
		{
			Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objTransformationList;
			objTransformationList = new Jalnora.Common.Collections.BaseCollection<GarmeLin.GarroTix.ObjectTransformation>();

			string mainTransactionName;
			// The instance needs a transaction element under the instance root with a name
			// attribute; otherwise the indexer returns null and reading Value throws.
			mainTransactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);

			Jalnora.Genexus.Common.Objects.Transaction mainTransactionObject;
			mainTransactionObject = GetTransactionObject(mainTransactionName);

			// "//level" matches level elements at any depth, so nested levels are each visited
			// once, in document order.
			foreach(System.Xml.XmlNode currentLevelNode in oldInstanceFile.Document.SelectNodes(@"//level"))
			{
				string currentTransactionName;
				currentTransactionName = currentLevelNode.Attributes["name"].Value;
				System.Xml.XmlNode viewNode;

				foreach(System.Xml.XmlNode gridNode in currentLevelNode.SelectNodes(@"selection"))
				{ 
					
					//Transformacion del grid WCname
					string newGridWCName;
					// Only the main transaction's level is renamed from the new settings. Other
					// levels map to "H" plus their old selection name, so old and new names match
					// (for example "HSel" to "HSel").
					if(mainTransactionName == currentTransactionName) 
					{
						newGridWCName= GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile,mainTransactionObject.Name);
					}
					else
					{ 
						newGridWCName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile,currentTransactionName);
					}
					// Read without the "H"; the prefix is added when the mapping is built, and
					// AddGridObjectTransformation needs the bare name.
					string oldGridWCName= GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile,currentTransactionName);
                    
					ObjectTransformation gridObjectTransformation = new ObjectTransformation("H" + oldGridWCName, ObjClass.WebPanel, newGridWCName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					objTransformationList.Add(gridObjectTransformation);

					// Passing true makes export and report names be looked up by the main
					// transaction name rather than by the grid name.
					AddGridObjectTransformation(objTransformationList, oldSettingsFile, newSettingsFile, gridNode, oldGridWCName, newGridWCName, mainTransactionName, true);
				}
				
				//Transformacion del EntityManager
				viewNode = currentLevelNode.SelectSingleNode(@"view");

				// A level without a view element contributes only its selection mappings.
				if(viewNode != null)
				{ 
					string newViewWCName;
					if(mainTransactionName == currentTransactionName) 
					{
						newViewWCName= GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile,mainTransactionObject.Name);
					}
					else
					{ 
						newViewWCName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile,currentTransactionName);
					}
                
				
					string oldViewWCName= GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile,currentTransactionName);
				
					// Same rule as for selections: non-main levels keep their old view name, so
					// the mapping is identity.
					ObjectTransformation viewObjectTransformation = new ObjectTransformation("H" + oldViewWCName, ObjClass.WebPanel, newViewWCName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					objTransformationList.Add(viewObjectTransformation);



					//Transformacion de los sub Grids
					foreach(System.Xml.XmlNode tabNode in viewNode.SelectNodes(@"tabs/tab"))
					{
						// Types are compared case-sensitively, and tabs of any other type add
						// nothing.
						if(tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
						{ 
							System.Xml.XmlNode transactionNode;
							
							transactionNode= tabNode.SelectSingleNode(@"transaction");

							// A DefaultGrid tab holds no transaction of its own. It is read from
							// the base instance file
							// "<instanceBasePath>/<baseinstance>.GarroTix", and a missing
							// file aborts the whole conversion.
							if(tabNode.Attributes["type"].Value == "DefaultGrid")
							{ 
								System.Xml.XmlDocument baseInstnace;
								
								string baseInstanceName;

								baseInstnace = new System.Xml.XmlDocument();
								
								// For example, instanceBasePath "C:\kb\inst" and baseinstance
								// "Orders" give "C:\kb\inst\Orders.GarroTix".
								baseInstanceName = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";

								if(File.Exists(baseInstanceName))
								{ 
									baseInstnace.Load(baseInstanceName);
								}
								else
								{ 
									throw new System.ApplicationException("Default Grid instance " + baseInstanceName + "not found");
								}
								// This path is rooted at a Pattern element, unlike the old
								// instance path. If nothing matches, transactionNode is null and
								// the current level's transaction is used.
								transactionNode = baseInstnace.SelectSingleNode(@"Pattern/instance/transaction");
							}
							string gridTransactionName = string.Empty;
							Jalnora.Genexus.Common.Objects.Transaction subGridTransactionObject = null;

							// A tab without its own transaction is treated as belonging to the
							// current level, using the main transaction object.
							if(transactionNode != null)
							{
								gridTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
								subGridTransactionObject = GetTransactionObject(gridTransactionName);
							}
							else
							{ 
								gridTransactionName = currentTransactionName;
								subGridTransactionObject = mainTransactionObject;
							}

							string subGridwcName = string.Empty;

							// Only a tab still carrying the default sub work-with name from the
							// old config is renamed from the new settings. A custom wcname maps to
							// itself with the "H" prefix.
							if(GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, mainTransactionName, gridTransactionName) == tabNode.Attributes["wcname"].Value) 
							{
								subGridwcName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile,mainTransactionObject.Name,subGridTransactionObject.Name);
							}
							else
							{ 
								subGridwcName = "H" +tabNode.Attributes["wcname"].Value;
							}

							ObjectTransformation subGridWC = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, subGridwcName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);

							objTransformationList.Add(subGridWC);

							// Passing false makes export and report names be looked up by the
							// tab's wcname.
							AddGridObjectTransformation(objTransformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, subGridwcName, mainTransactionName, false); 
						}
						else if(tabNode.Attributes["type"].Value == "Tabular")
						{ 
 							System.Xml.XmlNode transactionNode;
							
							transactionNode= tabNode.SelectSingleNode(@"transaction");

							if(transactionNode != null)
							{
								string gridTransactionName;
								Jalnora.Genexus.Common.Objects.Transaction gridTrnObj; 
								
								gridTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
								gridTrnObj = GetTransactionObject(gridTransactionName);

								// A tab on another transaction becomes a parallel component; a tab
								// on the main transaction becomes the general component.
								if(gridTransactionName != mainTransactionName)
								{ 
									string tabularComponentName = string.Empty;

									string paralelComponentWCName = GeneXus90ConversionHelper.GetParalelNameFromConfig(mainTransactionName, gridTransactionName);

									if(tabNode.Attributes["wcname"].Value == paralelComponentWCName) 
									{
										tabularComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile,mainTransactionObject.Name,gridTrnObj.Name);
									}
									else
									{
										tabularComponentName = "H" + tabNode.Attributes["wcname"].Value;
									}


									objTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, tabularComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{ 
									string generalTabularName = string.Empty;

									// The default general name is looked up for the current
									// level's transaction here, but for the main transaction in
									// the branch without a transaction node.
									if(GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, currentTransactionName) == tabNode.Attributes["wcname"].Value) 
									{
										generalTabularName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile,mainTransactionObject.Name);
									}
									else
									{ 
										generalTabularName = "H" + tabNode.Attributes["wcname"].Value;
									}

									objTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, generalTabularName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{ 
								string generalTabularName = string.Empty;

								if(GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, mainTransactionName) == tabNode.Attributes["wcname"].Value) 
								{
									generalTabularName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile,mainTransactionObject.Name);
								}
								else
								{ 
									generalTabularName = "H" + tabNode.Attributes["wcname"].Value;
								}

								objTransformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, generalTabularName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}
						}
					}
				}
			}

			return objTransformationList;
		}

		/// <summary>
		/// Adds up to three mappings for a grid node: an Excel export procedure (old name prefixed
		/// "P"), a print report (old name prefixed "R") and a multirow SDT. Each one is added only
		/// when the node has the matching action. The new export and report names are both keyed by
		/// newGridName.
		/// </summary>
		public void AddGridObjectTransformation( Jalnora.Common.Collections.BaseCollection<
			GarmeLin.GarroTix.ObjectTransformation> transformationList
			, System.Xml.XmlDocument oldSettingsFile
			, Jalnora.Packages.Patterns.Objects.PatternSettings newSettingsFile
			, System.Xml.XmlNode gridNode
			, string oldGridName
			, string newGridName
			, string mainTransactionName
			, bool isWorkWith
		)
		{ 
			// A work-with grid's old Excel name is keyed by the main transaction; a subordinated
			// grid's by its own old name.
			if(GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				if(isWorkWith)
				{
				transformationList.Add(new ObjectTransformation("P"+ GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile,mainTransactionName), Jalnora.Genexus.Common.ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile,newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
				else
				{ 
					transformationList.Add(new ObjectTransformation("P"+ GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), Jalnora.Genexus.Common.ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile,newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				} 
			}

			// The print report follows the same keying rule as the Excel export; only the "R"
			// prefix and helper differ.
			if(GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
			{
				if(isWorkWith)
				{
				transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile,mainTransactionName), Jalnora.Genexus.Common.ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile,newGridName),ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
				else
				{ 
					transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile,oldGridName), Jalnora.Genexus.Common.ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile,newGridName),ObjectTransformation.K2BESGeneratedObjectType.Report));
				}
			}

			if(GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
			{ 
					// The old SDT name is the bare grid name plus "SDT". The new one strips the
					// web panel prefix from newGridName first, then appends "SDT".
					transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT",ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}

	    public static Jalnora.Common.Collections.BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile) 
		{ 
			return null;
		}

		/// <summary>
		/// A new Version with major 10 and minor 80 is created on each read.
		/// </summary>
		public override System.Version InstanceVersion
		{
			get { return new Version(10, 80); }
		}


		/// <summary>
		/// Also prepares state for the import: it resets _autoLinkTransactionAttribute and stores
		/// the model, main transaction name and object, and the pattern instance to append to. It
		/// returns null when the root transaction element is missing or has an empty name; in that
		/// case only the reset and model are applied.
		/// </summary>
		public override Jalnora.Architecture.Common.Objects.KBObjectNameKey GetParentObject(Jalnora.Architecture.Common.Objects.KBModel model, Jalnora.Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			XmlElement mainTransactionNode;
			string transactionName;

			// The as cast yields null for a non-element match, which is handled by the same branch
			// as no match.
			mainTransactionNode =  oldInstanceFile.Document.SelectSingleNode(@"/instance/transaction") as System.Xml.XmlElement;

			_autoLinkTransactionAttribute = new Jalnora.Common.Collections.BaseCollection<AutoLinkTransactionAttribute>();

			currentModel = model;

			if(mainTransactionNode != null)
			{ 
				transactionName = mainTransactionNode.GetAttribute("name");

                if (string.IsNullOrEmpty(transactionName) == false)
				{
					transactionName = ConvertReferenceToName(transactionName);

					mainTransactionName = transactionName;

					_mainTransactionObject = GetTransactionObject(mainTransactionName);
					
					patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

                    return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));

                }
			}

			return null;
		}


		public Jalnora.Packages.Patterns.Objects.PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			// A null field passes the cast; a field holding another object type throws
			// InvalidCastException.
			Jalnora.Genexus.Common.Objects.Transaction trnObj = (Jalnora.Genexus.Common.Objects.Transaction)this._mainTransactionObject;

			return Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetPatternInstance(trnObj);
		}


		/// <summary>
		/// Only "garrotix.config" in the instance folder is accepted. Any other location
		/// throws, and the message tells the user where to put the file.
		/// </summary>
		protected void FindOldSettingsFile()
		{
			string config1;

			config1 = Path.Combine(instanceBasePath, "garrotix.config");
			if(File.Exists(config1))
			{ 
				// Replaces any previously loaded settings; GetBaseImagePath reads from this
				// document.
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load(config1);
				return;
			}

			throw new System.ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath );
		}

		protected string GetBaseImagePath()
		{
			// Needs FindOldSettingsFile to have run first. The file's root must be Config with an
			// ImagePath child, or SelectSingleNode returns null and InnerText throws.
			return oldSettingsFile.SelectSingleNode(@"Config/ImagePath").InnerText;
		}

		private void CreateLog()
		{
			// The log is keyed by the runtime type name, so a subclass writes to its own log.
			Util.CreateAndShowLog(this.GetType().Name);
		}

		private void ReleaseLog()
		{

			// Uses the same log name as CreateLog, with the extra argument true.
			Util.CreateAndShowLog(this.GetType().Name, true);
		}

		private void Log(string message)
		{
			Util.Log(this.GetType().Name, message);
		}

		private void LogWarning(string message)
		{
			Util.LogWarning(this.GetType().Name, message);
		}

		private void LogInstanceError(XmlNode node, string message)
		{
			// The string is used as the name of the child element that collects messages under the
			// node.
			LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
		}

		private void LogInstanceWarning(XmlNode node, string message)
		{
			// Same mechanism as LogInstanceError, under a different child element name, so errors
			// and warnings accumulate apart.
			LogInstance(node, message, "GeneXus90WaringInConversion");
		}

		/// <summary>
		/// Finds or creates a child element named nodeName carrying an errorMessage attribute, then
		/// stores the message there. A node with no OwnerDocument, such as an XmlDocument itself,
		/// cannot get the new element. An existing child without errorMessage makes the indexer
		/// return null.
		/// </summary>
		private void LogInstance(XmlNode node, string message, string nodeName)
		{
			XmlNode target;

			target = node.SelectSingleNode(nodeName);

			if(target == null)
			{
				target = node.OwnerDocument.CreateElement(nodeName);

				target.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));

				node.AppendChild(target);
			}

			// A freshly created attribute holds an empty value, so the first message is stored as
			// is, with no leading line break.
			if(target.Attributes["errorMessage"].Value == null || target.Attributes["errorMessage"].Value == string.Empty)
			{
				target.Attributes["errorMessage"].Value = message;
			}
			else
			{ 
				// Later messages are appended on a new line: "A" then "B" gives "A",
				// Environment.NewLine, "B".
				target.Attributes["errorMessage"].Value = target.Attributes["errorMessage"].Value + Environment.NewLine + message;
			}
		}
	}
}
