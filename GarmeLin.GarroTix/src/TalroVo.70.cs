/*
 * Builds the list of object renames needed to move an old pattern instance, read as XML, onto the
 * new EntityServices pattern, and keeps the state that the conversion shares across calls.
 * GetObjectsTransformationFromOldInstance walks every level of the old instance, and for its
 * selections, its view and the view's tabs it adds one web panel transformation each. For grids it
 * also calls AddGridObjectTransformation, which adds export, report and SDT transformations.
 * GetParentObject must run before GetPatternInstanceToAppend, because it sets the main transaction
 * fields that method reads. FindOldSettingsFile loads oldSettingsFile, which GetBaseImagePath
 * reads. The logging helpers write to the output window or record messages on instance XML nodes.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Attributes;
using Jalnora.Packages.Patterns.EntityServices.Search_Instance;
using Jalnora.Udm.Framework;
using Jalnora.Common;
using Jalnora.Packages.Patterns;
using JalnoraPropertiesCommon = Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Common.Collections.Generic;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region GetObjectsTransformationFromOldInstance
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
		{
			// Collects every transformation in the order the instance document yields them; the
			// caller gets this same list back.
			BaseCollection<ObjectTransformation> objectList = new BaseCollection<ObjectTransformation>();

			// The main transaction comes from the name attribute of /instance/transaction; if that
			// node or attribute is absent, the dereference throws NullReferenceException.
			string transactionNameTemp = ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
			Transaction transactionObject = GetTransactionObject(transactionNameTemp);

			// "//level" matches level elements at any depth, in document order, so nested levels
			// are handled the same as top-level ones.
			XmlNodeList levels = oldInstanceFile.Document.SelectNodes("//level");
			foreach (XmlNode levelNode in levels)
			{
				//Grids
				string level = levelNode.Attributes["name"].Value;
				// Each selection under a level becomes one work-with web panel plus its
				// grid-derived objects.
				foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
				{
					// For the main level the new name comes from the new settings; otherwise it is
					// "H" plus the configured selection name, which equals the old name built
					// below, so the panel keeps its name (config value X gives old "HX" and new
					// "HX").
					string newWorkWithName;

					if (transactionNameTemp == level)
					{
						newWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, transactionObject.Name);
					}
					else
					{
						newWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, level);
					}

					// The same config lookup as the else branch above, used as the old object name
					// without its "H" prefix.
					string mainGridName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, level);
					
					// WorkWith Main Grid
					ObjectTransformation newWebPanelTransformation = new ObjectTransformation("H" + mainGridName, ObjClass.WebPanel, newWorkWithName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
					objectList.Add(newWebPanelTransformation);

					// isWorkWith is true, so report and export old names are derived from the main
					// transaction rather than from the grid name.
					AddGridObjectTransformation(objectList, oldSettingsFile, newSettingsFile, selectionNode, mainGridName, newWorkWithName, transactionNameTemp, true);
				}

				//Main View (generic fields)
				XmlNode viewNode = levelNode.SelectSingleNode("view");
				// Levels without a view element produce only their selection transformations.
				if (viewNode != null)
				{
					// The naming follows the selection rule: the entity manager name from the new
					// settings for the main level, otherwise the unchanged "H" plus view name.
					string newGenericDisplayName;

					if (transactionNameTemp == level)
					{
						newGenericDisplayName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, transactionObject.Name);
					}
					else
					{
						newGenericDisplayName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, level);
					}

					string mainViewName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, level);

					ObjectTransformation newWebPanelTransformation = new ObjectTransformation("H" + mainViewName, ObjClass.WebPanel, newGenericDisplayName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
					objectList.Add(newWebPanelTransformation);

					//Additional Grids
					foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
					{
						// Only Grid, DefaultGrid and Tabular tabs produce transformations; tabs of
						// any other type are skipped, and a tab lacking a type attribute throws.
						if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
						{
							// For a DefaultGrid tab this result is replaced below by the
							// transaction read from the base instance.
							XmlNode tabTransactionNode = tabNode.SelectSingleNode("transaction");

							//Default Grids do not have a transaction node, so we are getting it from its instance.
							if (tabNode.Attributes["type"].Value == "DefaultGrid")
							{
								// The base instance is loaded into a separate document, so the
								// current instance document is not changed.
								XmlDocument defaultGridInstanceDoc = new XmlDocument();
								// The default grid instance file sits next to the current one,
								// named by the baseinstance attribute plus ".GarroTix".
								string defaultGridInstancePath = Path.Combine(this.instanceBasePath, tabNode.Attributes["baseinstance"].Value) + ".GarroTix";

								// A missing base instance file stops the whole conversion with an
								// ApplicationException, not just this tab.
								if (File.Exists(defaultGridInstancePath))
								{
									defaultGridInstanceDoc.Load(defaultGridInstancePath);
								}
								else
								{
									throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + " not found");
								}

								// This path is rooted at a Pattern element, unlike the
								// /instance/transaction query used for the main instance; if it
								// finds nothing the grid falls back to the main transaction below.
								tabTransactionNode = defaultGridInstanceDoc.SelectSingleNode("Pattern/instance/transaction");
							}

							//Si la referencia a la transaccion de la grilla no tiene nada, es porque la referencia es lavel principal.
							string gridTransactionName = string.Empty;
							Transaction gridTransactionObject = null;
							// A tab with no transaction reference belongs to the main transaction,
							// so both its name and its object are reused.
							if (tabTransactionNode != null)
							{
								gridTransactionName = ConvertReferenceToName(tabTransactionNode.Attributes["name"].Value);
								gridTransactionObject = GetTransactionObject(gridTransactionName);
							}
							else
							{ 
								gridTransactionName = transactionNameTemp;
								gridTransactionObject = transactionObject;
							}



							//Tengo que chequear en el view que la grilla pertenezca a la ClassName, porqe podrian estar en cualquiera de las dos.
							string newGridWebPanelName = string.Empty;
							// If the tab's wcname equals the name the old config would have
							// generated for this main/grid transaction pair, the panel was
							// generated and takes the new settings name; otherwise it is a custom
							// name and keeps "H" plus wcname.
							if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, transactionNameTemp, gridTransactionName) == tabNode.Attributes["wcname"].Value)
								newGridWebPanelName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, transactionObject.Name, gridTransactionObject.Name);
							else
								newGridWebPanelName = "H" + tabNode.Attributes["wcname"].Value;

							ObjectTransformation newGridWebPanelTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridWebPanelName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);
							objectList.Add(newGridWebPanelTransformation);

							// isWorkWith is false, so the report and export old names are derived
							// from the tab's wcname.
							AddGridObjectTransformation(objectList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, newGridWebPanelName, transactionNameTemp, false);

						}
						else if (tabNode.Attributes["type"].Value == "Tabular")
						{
							// Tabular tabs add one component transformation and no grid objects,
							// so AddGridObjectTransformation is not called for them.
							XmlNode tabTransactionNode = tabNode.SelectSingleNode("transaction");
							//Grides tabulares que son otras turans o la principal de la panata.
							if (tabTransactionNode != null)
							{
								string gridTransactionName = ConvertReferenceToName(tabTransactionNode.Attributes["name"].Value);
								Transaction gridTransactionObject = GetTransactionObject(gridTransactionName);

								//Tengo que chequear en el view que la grilla pertenezca a la ClassName, porqe podrian estar en cualquiera de las dos.
								if (gridTransactionName != transactionNameTemp)
								{
									string newGridWebPanelName = string.Empty;
									// This lookup takes only the two transaction names, unlike the
									// other config lookups, which also receive oldSettingsFile.
									string oldGridName = GeneXus90ConversionHelper.GetParalelNameFromConfig(transactionNameTemp, gridTransactionName);
									if (tabNode.Attributes["wcname"].Value == oldGridName)
									{
										newGridWebPanelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, transactionObject.Name, gridTransactionObject.Name);
									}
									else
									{
										newGridWebPanelName = "H" + tabNode.Attributes["wcname"].Value;
									}

									ObjectTransformation newGridWebPanelTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridWebPanelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent);
									objectList.Add(newGridWebPanelTransformation);
								}
								else
								{
									// A tabular tab on the main transaction itself is treated as
									// the general component, matched against the general name
									// configured for the current level.
									string newGridWebPanelName = string.Empty;
									//Como el componente general es el mismo que el Main pero seteando edit a False, podrÃa ser cualquiera de los dos objetos
									string oldGridName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, level);
									if (tabNode.Attributes["wcname"].Value == oldGridName)
									{
										newGridWebPanelName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transactionObject.Name);
									}
									else
									{
										newGridWebPanelName = "H" + tabNode.Attributes["wcname"].Value;
									}

									ObjectTransformation newGridWebPanelTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridWebPanelName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
									objectList.Add(newGridWebPanelTransformation);
								}
							}
							else
							{ //Tabular dentro del main view.
								string newGridWebPanelName = string.Empty;

								// Here the general name is looked up by the main transaction name
								// rather than by the level name used in the branch above.
								string oldGridName = GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionNameTemp);

								if (tabNode.Attributes["wcname"].Value == oldGridName)
								{
									newGridWebPanelName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transactionObject.Name);
								}
								else
								{
									newGridWebPanelName = "H" + tabNode.Attributes["wcname"].Value;
								}

								ObjectTransformation newGridWebPanelTransformation = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newGridWebPanelName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent);
								objectList.Add(newGridWebPanelTransformation);
							}

						}

					}
				}
			}

			// An instance with no levels yields an empty list, not null.
			return objectList;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation(BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
		{
			// Each standard action adds one procedure transformation; a grid with both Excel and
			// Print actions gets two, checked in this order.
			if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
			{
				// Work-with grids derive the old Excel procedure name from the main transaction;
				// other grids derive it from their own old grid name; the new name always comes
				// from newGridName.
				if (isWorkWith)
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
				else
				{
					transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName), ObjectTransformation.K2BESGeneratedObjectType.Export));
				}
			}
			// Print actions map an old procedure named "R" plus the configured report name to the
			// new report name for this grid.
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
				// The old SDT name is the old grid name plus "SDT"; the new one is newGridName
				// stripped of its web panel prefix plus "SDT".
				transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
			}
		}

		#endregion

		#region GetObjectsTransformationFromNewInstance
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
		{
			return null;
		}
		#endregion

		public override Version InstanceVersion
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return new Version(10, 80);
			}
		}

		/// <summary>
		/// Gets the parent transaction object (main transaction of the instance)
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override KBObjectNameKey GetParentObject(KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile)
		{
			// Resolves the main transaction and records it in shared fields that later steps use.
			XmlElement element;
			string trnName;
			//See if Transaction element reference is here
			element = (XmlElement)oldInstanceFile.Document.SelectSingleNode(@"/instance/transaction");
			// These two fields are reset before the early returns, so they are fresh even when the
			// instance names no transaction.
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;
			// A missing transaction element or an empty name attribute gives null and leaves the
			// main transaction fields unset.
			if (element == null)
				return null;

			trnName = (string)element.GetAttribute("name");
			if (string.IsNullOrEmpty(trnName))
				return null;

			trnName = (string)ConvertReferenceToName(trnName);
			mainTransactionName = trnName;
			// _mainTransactionObject must be set before the next call, because
			// GetPatternInstanceToAppend reads this field, not its argument.
			_mainTransactionObject = GetTransactionObject(mainTransactionName);

			patternInstanceToAppend = GetPatternInstanceToAppend(trnName);
			return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(trnName));
		}

		/// <summary>
		/// Buscar el patternInstance de EntityServices que corresponda.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public PatternInstance GetPatternInstanceToAppend(string trnName)
		{
			// trnName is ignored; the result depends only on the field set by GetParentObject.
			Transaction trn = (Transaction)_mainTransactionObject;
			return SELDAZOPattern.EntityServices.Instance.GetInstance(trn);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile()
		{
			string settingsFilePath;
			// The old settings file must be named "garrotix.config" and sit in the instance folder;
			// otherwise conversion stops with an exception asking the user to place it there.
			settingsFilePath = Path.Combine(instanceBasePath, "garrotix.config");

			// Conversion cannot go on without the old settings, so a missing file throws with the
			// folder the user should place it in.
			if (!File.Exists(settingsFilePath))
				throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);

			// Replaces any previously loaded settings document, so repeated calls reload from
			// disk.
			oldSettingsFile = new XmlDocument();
			oldSettingsFile.Load(settingsFilePath);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			// Needs FindOldSettingsFile to have run and a Config/ImagePath node to exist;
			// otherwise a NullReferenceException follows.
			return ((XmlNode)oldSettingsFile.SelectSingleNode("Config/ImagePath")).InnerText;
		}
		#region Logging Facilities
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private void CreateLog()
		{
			// Start and end use the same section name, so every CreateLog call should be paired
			// with a ReleaseLog call.
			CommonServices.Output.StartSection(SELDAZOPattern.EntityServices.Name);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			CommonServices.Output.EndSection(SELDAZOPattern.EntityServices.Name, true);
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void Log(string message)
		{
			CommonServices.Output.AddLine(message);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogWarning(string message)
		{
			CommonServices.Output.AddWarningLine(message);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogInstanceError(XmlNode node, string message)
		{
			// Errors and warnings go to differently named child elements, so one node can carry
			// both kinds of message.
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
			XmlNode xmlNodeToFix;

			// Looks for an existing child with this name, so repeated messages for the same node
			// accumulate in one element.
			xmlNodeToFix = (XmlNode)node.SelectSingleNode(nodeName);
			if (xmlNodeToFix == null)
			{
				// The new element gets an empty errorMessage attribute, so the check below finds
				// it empty and stores the first message as it is.
				xmlNodeToFix = (XmlNode)node.OwnerDocument.CreateElement(nodeName);
				xmlNodeToFix.Attributes.SetNamedItem(node.OwnerDocument.CreateAttribute("errorMessage"));
				node.AppendChild(xmlNodeToFix);
			}

			// An existing element without an errorMessage attribute makes GetNamedItem return
			// null, and reading Value then throws.
			if (xmlNodeToFix.Attributes.GetNamedItem("errorMessage").Value == null || xmlNodeToFix.Attributes.GetNamedItem("errorMessage").Value == string.Empty)
			{
				xmlNodeToFix.Attributes.GetNamedItem("errorMessage").Value = message;
			}
			else
			{
				// Later messages are appended on new lines: "A" then "B" leaves "A", a newline,
				// then "B".
				xmlNodeToFix.Attributes.GetNamedItem("errorMessage").Value = xmlNodeToFix.Attributes.GetNamedItem("errorMessage").Value + System.Environment.NewLine + message;
			}
		}
		#endregion
	}


}
