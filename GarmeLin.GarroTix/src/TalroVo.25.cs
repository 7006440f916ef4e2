/*
 * Converts an old GarroTix pattern instance into a list of ObjectTransformation entries, each
 * pairing an old generated object name with the new K2BES object that replaces it. GetParentObject
 * runs first: it resolves the main transaction and stores it, with the model and the pattern
 * instance to append to, in fields shared with the rest of the class.
 * GetObjectsTransformationFromOldInstance walks every level of the old instance XML and derives
 * old and new names from the old settings XML and the new PatternSettings.
 * AddGridObjectTransformation adds the report, export and SDT objects that hang off each grid. The
 * remaining helpers load the old garrotix.config, attach and detach a trace log file, and record
 * conversion messages as child elements of instance XML nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using System.Windows.Forms;
using Artech.Common.Helpers.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using GarmeLin.Common.ConversionHelpers;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Logging;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Pattern import helper for the old GarroTix format, reporting instance version 10.80; it
	/// keeps conversion state such as the main transaction, the current model and the old settings
	/// document in fields set by GetParentObject and FindOldSettingsFile.
	/// </summary>
	internal class TalroVo: PatternImportHelper
	{
		#region Static methods

		/// <summary>
		/// Gets the transformation collection from old instance.
		/// </summary>
		/// <param name="oldSettingsFile">The old settings file.</param>
		/// <param name="newSettingsFile">The new settings file.</param>
		/// <param name="oldInstanceFile">The old instance file.</param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			// Entries are added in document order: for each level, its selections come first, then
			// its view, then the view's tab components.
			BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

			// The instance must have an /instance/transaction node with a name attribute, because
			// it is read here without a null check; this name is compared with each level name to
			// tell the top level from subordinate levels.
			string transactionName = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			Transaction mainObject = GetTransactionObject(transactionName);

			// The //level query matches level elements at any depth, so nested levels are visited
			// too, each as its own pass.
			foreach(XmlNode oldLevelNode in oldInstanceFile.Document.SelectNodes("//level"))
			{
				string levelName = oldLevelNode.Attributes["name"].Value;

				//look for selections
				foreach(XmlNode oldSelectionNode in oldLevelNode.SelectNodes("selection"))
				{
					string workWithObjectName;
					// A level named like the main transaction is the top level, so its name comes
					// from the new settings; other levels keep the old config name with the H
					// prefix.
					if(transactionName == levelName)
					{
						workWithObjectName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, mainObject.Name);
					}
					else
					{
						workWithObjectName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					}
					
					
                    
                    string oldSelectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, levelName);
					// For a non-main level whose config selection name is "Abc", the old "HAbc"
					// maps to a new "HAbc", so only the object type changes to WorkWith.
					ObjectTransformation selectionTransformation = new ObjectTransformation("H" + oldSelectionName, ObjClass.WebPanel, workWithObjectName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					transformationList.Add(selectionTransformation);
				
					// Passing true makes the export and report lookups use the main transaction
					// name rather than the selection name.
					AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, oldSelectionNode, oldSelectionName, workWithObjectName, transactionName, true);
				
				}

				//look for view
				XmlNode viewNode = oldLevelNode.SelectSingleNode("view");
				// A level has at most one view; if it has none, its tab components are not
				// examined either.
				if(viewNode != null)
				{
					string viewName;
					if(transactionName == levelName)
					{
						viewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, mainObject.Name);
					}	
					else
					{
						viewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					}

                    string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, levelName);
					ObjectTransformation formTransformation = new ObjectTransformation("H" + oldViewName, ObjClass.WebPanel, viewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					transformationList.Add(formTransformation);

					//look for two-part components
					foreach(XmlNode component in viewNode.SelectNodes("tabs/tab"))
					{
						// Only Grid, DefaultGrid and Tabular tabs produce transformations; tabs of
						// any other type are passed over without a message.
						if(component.Attributes["type"].Value == "Grid" || component.Attributes["type"].Value == "DefaultGrid")
						{
							XmlNode transactionNode = component.SelectSingleNode("transaction");
							if(component.Attributes["type"].Value == "DefaultGrid")
							{
								XmlDocument instanceDocument = new XmlDocument();
								// A null resolver keeps the loader from fetching external DTDs or
								// entities referenced by the instance file.
								instanceDocument.XmlResolver = null;
								// Example: baseinstance "Customer" becomes
								// "<instanceBasePath>\Customer.GarroTix".
								string instanceFile = Path.Combine(instanceBasePath, component.Attributes["baseinstance"].Value) + ".GarroTix";

								// A missing base instance file ends the whole conversion with an
								// exception instead of skipping this tab.
								if(!File.Exists(instanceFile))
								{
									throw new ApplicationException("Default Grid instance " + instanceFile + "not found");
								}
								instanceDocument.Load(instanceFile);

								// For a DefaultGrid the transaction comes from the base instance
								// file and replaces any transaction node on the tab itself; if
								// that file has no such node, the code below falls back to the
								// main transaction.
								transactionNode = instanceDocument.SelectSingleNode("Pattern/instance/transaction");
							}

						
							string subTransactionName = string.Empty;
							Transaction subTransactionObject = null;
							if(transactionNode != null)
							{
								subTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
								subTransactionObject = GetTransactionObject(subTransactionName);
							}
							else
							{
								// With no transaction node, the grid is treated as a grid over the
								// main transaction.
								subTransactionName = transactionName;
								subTransactionObject = mainObject;
							}
						
							string subWorkWithName = string.Empty;
                            // Only a tab whose wcname equals the name the old config would
                            // generate for this transaction pair is renamed through the new
                            // settings; a hand-named tab keeps "H" plus its own wcname.
                            if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, transactionName, subTransactionName) == component.Attributes["wcname"].Value)
							{
                                subWorkWithName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, mainObject.Name, subTransactionObject.Name);
							}
							else
							{
								subWorkWithName = "H" + component.Attributes["wcname"].Value;	
							}

							ObjectTransformation subWorkWithTransformation = new ObjectTransformation("H" + component.Attributes["wcname"].Value, ObjClass.WebPanel, subWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
							transformationList.Add(subWorkWithTransformation);

							// False here makes the export and report lookups use the tab's wcname
							// rather than the main transaction name.
							AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, component, component.Attributes["wcname"].Value, subWorkWithName, transactionName, false);
						}
						else if(component.Attributes["type"].Value == "Tabular")
						{
							XmlNode transactionNode = component.SelectSingleNode("transaction");
							if(transactionNode != null)
							{
								string childTransactionName = ConvertReferenceToName(transactionNode.Attributes["name"].Value);
								Transaction childTransactionObject = GetTransactionObject(childTransactionName);

								// A tab bound to another transaction becomes a parallel component;
								// a tab bound to the main transaction itself becomes a general
								// component.
								if(childTransactionName != transactionName)
								{
									string paralelComponentName = string.Empty;
                                    string instanceParalelComponentName = GeneXus90ConversionHelper.GetParalelNameFromConfig (transactionName, childTransactionName);
                                    if (component.Attributes["wcname"].Value == instanceParalelComponentName)
									{
                                        paralelComponentName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, mainObject.Name, childTransactionObject.Name);
									}
									else
									{
										paralelComponentName = "H" + component.Attributes["wcname"].Value;	
									}

									transformationList.Add(new ObjectTransformation("H" + component.Attributes["wcname"].Value, ObjClass.WebPanel, paralelComponentName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
								}
								else
								{
									string generalComponentName = string.Empty;

                                    // In this branch the generated name is looked up by the level
                                    // name, while the branch without a transaction node below
                                    // looks it up by the main transaction name.
                                    if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, levelName) == component.Attributes["wcname"].Value)
									{
                                        generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainObject.Name);
									}
									else
									{
										generalComponentName = "H" + component.Attributes["wcname"].Value;	
									}

									transformationList.Add(new ObjectTransformation("H" + component.Attributes["wcname"].Value, ObjClass.WebPanel, generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
								}
							}
							else
							{
								string generalComponentName = string.Empty;
			
                                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionName) == component.Attributes["wcname"].Value)
								{
                                    generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, mainObject.Name);
								}
								else
								{
									generalComponentName = "H" + component.Attributes["wcname"].Value;	
								}

								transformationList.Add(new ObjectTransformation("H" + component.Attributes["wcname"].Value, ObjClass.WebPanel, generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
							}
						}
					}
				}
			}

			return transformationList;
		}


        /// <summary>
        /// Adds up to three entries for one grid; the Excel, Print and multirow SDT checks are
        /// independent, so a grid with all three actions yields three entries and a grid with none
        /// yields nothing.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
        {
            // The old export procedure name is "P" plus the config's Excel report name, and the
            // new name is derived from the new grid name.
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

            // Print actions map the old report, named "R" plus the config's report name, to the
            // new report name derived from the new grid name.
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


            // The SDT keeps the old grid name plus "SDT" on the old side; on the new side the 9.0
            // web panel prefix is stripped first, so the names differ only by that prefix.
            if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
            {
                transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
            }
        }

		/// <summary>
		/// Gets the object transformations from new instance.
		/// </summary>
		/// <param name="oldSetttingsFile">The old setttings file.</param>
		/// <param name="newSettingsFile">The new settings file.</param>
		/// <param name="oldInstanceFile">The old instance file.</param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}

		#endregion

        #region Overriden Methods
        public override Version InstanceVersion
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
				// Reported as version 10.80 of the instance format this helper handles.
				return new Version(10, 80);
            }
        }

       
		/// <summary>
		/// Returns null when the instance has no transaction node or the node's name attribute is
		/// empty; otherwise it fills the shared transaction fields and returns the key of the main
		/// transaction.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
        {
			XmlElement transactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
			string transactionName;

			// The auto-link collection and current model are reset on each call, before the early
			// returns, so no state from a previous instance survives even when null is returned.
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();

            currentModel = model;

			if (transactionNode == null)
			{
				return null;
			}

			transactionName = transactionNode.GetAttribute("name");
			if (string.IsNullOrEmpty(transactionName))
			{
				return null;
			}

			transactionName = ConvertReferenceToName(transactionName);

			mainTransactionName = transactionName;
			// _mainTransactionObject must be set before the next call, because
			// GetPatternInstanceToAppend reads that field rather than its argument.
			_mainTransactionObject = GetTransactionObject(mainTransactionName);
			mainTransactionInKBName = _mainTransactionObject.Name;

			patternInstanceToAppend = GetPatternInstanceToAppend(transactionName);

			return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(transactionName));
        }
        #endregion

        /// <summary>
        /// Existes the PatternInstance and returns it
        /// </summary>
        /// <param name="trnName">The TRN name.</param>
        /// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend(string trnName)
        {
            // Works from _mainTransactionObject, so it returns a meaningful result only after
            // GetParentObject has assigned that field.
            Transaction trn = (Transaction)_mainTransactionObject;

            return K2BPattern.EntityServices.Instance.GetInstanceWithReference(trn);
        }

        /// <summary>
        /// Loads garrotix.config from the instance folder into oldSettingsFile; GetBaseImagePath
        /// and the name lookups that take the old settings depend on this having run.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected void FindOldSettingsFile()
        {
            string file = Path.Combine(instanceBasePath, "garrotix.config");

            if (!File.Exists(file))
            {
                throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
            }

            oldSettingsFile = new XmlDocument();
            // A null resolver keeps the load from fetching external DTDs or entities named in the
            // config.
            oldSettingsFile.XmlResolver = null;
            oldSettingsFile.Load(file);
        }

		/// <summary>
		/// Needs FindOldSettingsFile to have run and the config to contain Config/ImagePath under
		/// its root element; a missing node makes the InnerText access throw.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
		}

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void CreateLog()
		{
            // The listener is created with logFilePath as its name as well as its file, which is
            // what lets ReleaseLog find it again by that name.
            TextWriterTraceListener listener = new TextWriterTraceListener(TalroVo.logFilePath, TalroVo.logFilePath);
			Trace.Listeners.Add(listener); 		
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			// Flushing before removal makes sure buffered trace output reaches the file before the
			// listener is closed; closing releases the file.
			Trace.Flush();
			TraceListener listener = Trace.Listeners[logFilePath];
			if (listener != null)
			{
				Trace.Listeners.Remove(listener);
				listener.Close();
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            // Goes to every registered trace listener, which includes the log file only between
            // CreateLog and ReleaseLog.
            Trace.WriteLine(message);
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogWarning(string message)
        {
            Trace.WriteLine("Warning: " + message);
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogInstanceError(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogInstanceWarning(XmlNode node, string message)
        {
            LogInstance(node, message, "GeneXus90WaringInConversion");
        }

		/// <summary>
		/// Records a message on an instance XML node as the errorMessage attribute of a child
		/// element named nodeName, creating that child and attribute the first time.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LogInstance(XmlNode node, string message, string nodeName)
        {
            XmlElement nodeToCreate = (XmlElement)node.SelectSingleNode(nodeName);
            if (nodeToCreate == null)
            {
                nodeToCreate = node.OwnerDocument.CreateElement(nodeName);
                nodeToCreate.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
                node.AppendChild(nodeToCreate);
            }

            // A non-empty existing message gets the new one appended after a line break, so
            // logging "a" and then "b" leaves "a", a newline and "b"; an empty or null value is
            // simply replaced.
            if (nodeToCreate.Attributes["errorMessage"].Value == null)
            {
                nodeToCreate.Attributes["errorMessage"].Value = message;
            }
            else if (nodeToCreate.Attributes["errorMessage"].Value != string.Empty)
            {
                nodeToCreate.Attributes["errorMessage"].Value = nodeToCreate.Attributes["errorMessage"].Value + Environment.NewLine + message;
            }
            else
            {
                nodeToCreate.Attributes["errorMessage"].Value = message;
            }
        }
	}
}
