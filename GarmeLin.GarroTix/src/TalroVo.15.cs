/*
 * Maps the objects of an older XML pattern instance to the names the new pattern settings give
 * them, for use when importing that instance. GetObjectsTransformationFromOldInstance walks every
 * level of the instance and adds entries for its selection, view and tabs. For each grid it calls
 * AddGridObjectTransformation to add export, report and SDT entries. GetParentObject fills the
 * shared state: model, main transaction name, object and KB name, auto-link list and the pattern
 * instance to append to. FindOldSettingsFile must run before GetBaseImagePath, because only it
 * loads oldSettingsFile; the remaining helpers write to the import log or record messages inside
 * instance XML nodes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure.NodeModel;
using System.IO;

using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.ExceptionHandling;
using Artech.Common.Helpers.Connectivity;


using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Templates;

using KBModel = Artech.Architecture.Common.Objects.KBModel;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper for instances of the older format; it keeps per-import state in fields that
	/// GetParentObject and FindOldSettingsFile set.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
#region Backward Compatibility Methods
		//used to get the 90 object list based on the 90 instance
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance( XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile )
		{
			// Entries are added in document traversal order, level by level; an instance with no
			// level elements yields an empty collection.
			BaseCollection<ObjectTransformation> result = new BaseCollection<ObjectTransformation>();

			// If the instance has no /instance/transaction node, SelectSingleNode returns null and
			// this line throws before anything is collected.
			string mainTransactionName = ConvertReferenceToName( oldInstanceFile.Document.SelectSingleNode( "/instance/transaction" ).Attributes[ "name" ].Value);
			Transaction mainTransaction = GetTransactionObject( mainTransactionName );

			// "//level" matches level elements at any depth, in document order.
			foreach ( XmlNode levelNode in oldInstanceFile.Document.SelectNodes( "//level" ) )
			{
				string transactionName = levelNode.Attributes[ "name" ].Value;

				foreach ( XmlNode selectionNode in levelNode.SelectNodes( "selection" ))
				{
					string selectionName;
					// Only the main transaction's level takes its name from the new settings. Any
					// other level keeps its old config name with an "H" prefix, so for those
					// levels the source and target names come out identical.
					if ( mainTransactionName == transactionName )
					{
						selectionName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings( newSettingsFile, mainTransaction.Name );
					}
					else
					{
						selectionName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig( oldSettingsFile, transactionName );
					}

					string oldSelectionName = GeneXus90ConversionHelper.GetSelectionNameFromConfig ( oldSettingsFile, transactionName );

					// The source object is always the web panel named "H" plus the old config
					// selection name.
					ObjectTransformation ws = new ObjectTransformation( "H" + oldSelectionName, ObjClass.WebPanel,
						selectionName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith );
					result.Add( ws );

					// Passing true makes export and report names be looked up in the old config by
					// the main transaction name rather than by the grid name.
					AddGridObjectTransformation( result, oldSettingsFile, newSettingsFile, selectionNode, oldSelectionName, selectionName, mainTransactionName, true );
				}

				// SelectSingleNode takes only the first view child, so at most one entity manager
				// entry is produced per level.
				XmlNode viewNode = levelNode.SelectSingleNode( "view" );
				if ( viewNode != null )
				{
					string viewName;
					if ( mainTransactionName == transactionName )
					{
						viewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings( newSettingsFile, mainTransaction.Name );
					}
					else
					{
						viewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig( oldSettingsFile, transactionName );
					}

					string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig( oldSettingsFile, transactionName );
					ObjectTransformation view = new ObjectTransformation( "H" + oldViewName, ObjClass.WebPanel,
						viewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager );
					result.Add( view );

					// Only tabs of type Grid, DefaultGrid and Tabular produce entries; tabs of any
					// other type are skipped.
					foreach ( XmlNode tabContentNode in viewNode.SelectNodes( "tabs/tab" ) )
					{
						if ( tabContentNode.Attributes[ "type" ].Value == "Grid" || tabContentNode.Attributes[ "type" ].Value == "DefaultGrid" )
						{
							XmlNode gridTransaction = tabContentNode.SelectSingleNode( "transaction" );
							// For a DefaultGrid the transaction comes from the base instance file,
							// replacing whatever transaction child the tab itself has.
							if ( tabContentNode.Attributes["type"].Value == "DefaultGrid" )
							{
								//Get Transaction Name from Default Grid Instance
								XmlDocument instanceFile = new XmlDocument();

                                // The default grid's transaction lives in a separate instance file
                                // beside this one, named by the baseinstance attribute plus the
                                // ".GarroTix" extension.
                                string instancePath = Path.Combine( instanceBasePath, tabContentNode.Attributes["baseinstance"].Value )+".GarroTix";
                                if (File.Exists(instancePath))
                                {
                                    instanceFile.Load(instancePath);
                                }
                                else
								{
									throw new ApplicationException( "Default Grid instance " + instancePath + "not found" );
								}

								// If the base instance has no Pattern/instance/transaction node,
								// gridTransaction becomes null and the grid falls back to the main
								// transaction below.
								gridTransaction = instanceFile.SelectSingleNode("Pattern/instance/transaction");
							}

							string gridTransactionName = string.Empty;
							Transaction transaction = null;
							// A grid without its own transaction is treated as a grid over the
							// main transaction.
							if ( gridTransaction != null )
							{
								gridTransactionName = ConvertReferenceToName( gridTransaction.Attributes[ "name" ].Value );
								transaction = GetTransactionObject( gridTransactionName );
							}
							else
							{
								gridTransactionName = mainTransactionName;
								transaction = mainTransaction;
							}

							string subSelectionName = string.Empty;
							// When the tab's wcname equals the subordinate name the old config
							// derives for this transaction pair, the new settings supply the name.
							// Otherwise the tab's own name with an "H" prefix is kept.
							if ( GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig( oldSettingsFile, mainTransactionName, gridTransactionName ) == tabContentNode.Attributes[ "wcname" ].Value )
							{
								subSelectionName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings( newSettingsFile, mainTransaction.Name, transaction.Name );
							}
							else
							{
								subSelectionName = "H" + tabContentNode.Attributes[ "wcname" ].Value;
							}

							ObjectTransformation subWS = new ObjectTransformation( "H" + tabContentNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel,
								subSelectionName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith );
							result.Add( subWS );

							// Passing false makes export and report names be looked up by the
							// tab's wcname instead of the main transaction name.
							AddGridObjectTransformation( result, oldSettingsFile, newSettingsFile, tabContentNode, tabContentNode.Attributes[ "wcname" ].Value, subSelectionName, mainTransactionName, false );
						}
						else if ( tabContentNode.Attributes[ "type" ].Value == "Tabular" )
						{
							XmlNode tabularNode = tabContentNode.SelectSingleNode( "transaction" );
							if ( tabularNode != null )
							{
								string tabularTransactionName = ConvertReferenceToName( tabularNode.Attributes[ "name" ].Value );
								Transaction tabularTransaction = GetTransactionObject( tabularTransactionName );

								// A tabular tab over a different transaction becomes a parallel
								// component; one over the main transaction becomes the general
								// component.
								if ( tabularTransactionName != mainTransactionName )
								{
									//we have a Paralel
									string paralelName = string.Empty;
									// Unlike the other config lookups, this one is made from the
									// two transaction names alone, without oldSettingsFile.
									string paralelNameInOldConfig = GeneXus90ConversionHelper.GetParalelNameFromConfig( mainTransactionName, tabularTransactionName );
									if ( tabContentNode.Attributes[ "wcname" ].Value == paralelNameInOldConfig )
									{
										paralelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings( newSettingsFile, mainTransaction.Name, tabularTransaction.Name );
									}
									else
									{
										paralelName = "H" + tabContentNode.Attributes[ "wcname" ].Value;
									}

									result.Add( new ObjectTransformation( "H" + tabContentNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel,
										paralelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent ) );
								}
								else
								{
									string generalComponentName = string.Empty;
									// This compares against the main transaction, since the
									// tab has the main transaction here.
									if ( GeneXus90ConversionHelper.GetGeneralNameFromConfig( oldSettingsFile, mainTransactionName ) == tabContentNode.Attributes[ "wcname" ].Value )
									{
										generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings( newSettingsFile, mainTransaction.Name );
									}
									else
									{
										generalComponentName = "H" + tabContentNode.Attributes[ "wcname" ].Value;
									}
									result.Add( new ObjectTransformation( "H" + tabContentNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel,
										generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent ) );
								}
							}
							else
							{
								// A tabular tab with no transaction child is handled the same way
								// as one whose transaction is the main transaction.
								string generalComponentName = string.Empty;
								if ( GeneXus90ConversionHelper.GetGeneralNameFromConfig( oldSettingsFile, mainTransactionName ) == tabContentNode.Attributes[ "wcname" ].Value )
								{
									generalComponentName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings( newSettingsFile, mainTransaction.Name );
								}
								else
								{
									generalComponentName = "H" + tabContentNode.Attributes[ "wcname" ].Value;
								}
								result.Add( new ObjectTransformation( "H" + tabContentNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel,
									generalComponentName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent ) );
							}
						}
					}
				}
			}

			return result;

		}

		/// <summary>
		/// Adds up to three entries for one grid node: an Excel export procedure (old name prefixed
		/// "P"), a print report procedure (old name prefixed "R") and a multirow SDT. Each is added
		/// only when the grid carries the matching action. For example, a grid that has only a
		/// Print action adds a single Report entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddGridObjectTransformation( BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile,
			XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith )
		{
			if ( GeneXus90ConversionHelper.HasStandardReportAction( gridNode, "Excel" ) )
			{
				// A work with grid is keyed in the old config by the main transaction name; a
				// subordinated grid is keyed by its old grid name.
				if ( isWorkWith )
				{
					transformationList.Add( new ObjectTransformation( "P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig( oldSettingsFile, mainTransactionName ),
							ObjClass.Procedure,
							GeneXus90ConversionHelper.GetExportNameFromNewSettings( newSettingsFile, newGridName ),
							ObjectTransformation.K2BESGeneratedObjectType.Export ) );
				}
				else
				{
					transformationList.Add( new ObjectTransformation( "P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig( oldSettingsFile, oldGridName ),
							ObjClass.Procedure,
							GeneXus90ConversionHelper.GetExportNameFromNewSettings( newSettingsFile, newGridName ),
							ObjectTransformation.K2BESGeneratedObjectType.Export ) );
				}
			}
			if ( GeneXus90ConversionHelper.HasStandardReportAction( gridNode, "Print" ) )
			{
				if ( isWorkWith )
				{
					transformationList.Add( new ObjectTransformation( "R" + GeneXus90ConversionHelper.GetReportNameFromConfig( oldSettingsFile, mainTransactionName ),
							ObjClass.Procedure,
							GeneXus90ConversionHelper.GetReportNameFromNewSettings( newSettingsFile, newGridName ),
							ObjectTransformation.K2BESGeneratedObjectType.Report ) );
				}
				else
				{
					transformationList.Add( new ObjectTransformation( "R" + GeneXus90ConversionHelper.GetReportNameFromConfig( oldSettingsFile, oldGridName ),
							ObjClass.Procedure,
							GeneXus90ConversionHelper.GetReportNameFromNewSettings( newSettingsFile, newGridName ),
							ObjectTransformation.K2BESGeneratedObjectType.Report ) );
				}
			}

			// The SDT keeps the old grid name plus "SDT" as its source. Its target is the new grid
			// name after Remove90WebPanelPrefix, plus "SDT".
			if ( GeneXus90ConversionHelper.HasSDTMultirowAction( gridNode ) )
			{
				transformationList.Add( new ObjectTransformation( oldGridName + "SDT",
						ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix( newGridName ) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT ) );
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance( object oldSetttingsFile, object newSettingsFile, object oldInstanceFile )
		{
			return null;
		}
#endregion

		/// <summary>
		/// Reports a fixed instance version of 10.80.
		/// </summary>
		public override Version InstanceVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Version( 10, 80 );
			}
		}



		/// <summary>
		/// Returns null when the instance has no main transaction node or its name attribute is
		/// empty. In that case the only state set is the model and a fresh auto-link list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override KBObjectNameKey GetParentObject( KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile )
		{
			XmlElement mainTransactionNode = (XmlElement)oldInstanceFile.Document.SelectSingleNode( "/instance/transaction" );
			// The auto-link list is replaced on every call, so entries from a previous import are
			// not carried over.
			this._autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;

			if ( mainTransactionNode != null )
			{
				string mainTransactionName = mainTransactionNode.GetAttribute( "name" );
				if ( !string.IsNullOrEmpty( mainTransactionName ) )
				{
					mainTransactionName = ConvertReferenceToName(mainTransactionName);
					this.mainTransactionName = mainTransactionName;
					// _mainTransactionObject has to be set before GetPatternInstanceToAppend is
					// called, because that method reads the field rather than its argument.
					this._mainTransactionObject = GetTransactionObject( this.mainTransactionName );
					// The name of the object as found is kept separately from the converted
					// reference name held in mainTransactionName.
					this.mainTransactionInKBName = this._mainTransactionObject.Name;
					this.patternInstanceToAppend = GetPatternInstanceToAppend( mainTransactionName );

					// The returned key uses the converted reference name, not the name read from
					// the found object.
					return new KBObjectNameKey( model, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName( mainTransactionName ) );
				}
			}

			return null;
		}

		/// <summary>
		/// Looks up the pattern instance for the main transaction object stored by GetParentObject
		/// and casts the result to PatternInstance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PatternInstance GetPatternInstanceToAppend( string trnName )
		{
			Transaction currentMainTrn = (Transaction) this._mainTransactionObject;
			return (PatternInstance) Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.GetK2BPatternInstance( currentMainTrn );
		}

		/// <summary>
		/// Loads garrotix.config from the instance base path into oldSettingsFile. If that file is
		/// absent it throws an ApplicationException that names the folder to place it in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void FindOldSettingsFile()
		{
			string baseConfigPath = Path.Combine( instanceBasePath, "garrotix.config" );
			if ( File.Exists( baseConfigPath ) )
			{
				oldSettingsFile = new XmlDocument();
				oldSettingsFile.Load( baseConfigPath );
				return;
			}

			throw new ApplicationException( "Could not find old settings file, please place old settings file in " + instanceBasePath );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetBaseImagePath()
		{
			// The Config/ImagePath node may be absent; the null node is passed on to
			// GetNotNullImagePath unchanged.
			return GetNotNullImagePath( oldSettingsFile.SelectSingleNode( "Config/ImagePath" ) );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLog()
		{
			// Attaches a file emitter writing to logPath; ReleaseLog releases it for the same
			// logger and path.
			Logger.AddLogEmitter( this.importLogger, EmitterFactory.CreateFileEmitter( this.logPath ) );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseLog()
		{
			Logger.ReleaseLogEmitter( this.importLogger, this.logPath, true );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Log( string message )
		{
			Logger.LogCritical( this.importLogger, message );
		}

		/// <summary>
		/// Despite its name, this writes at information level, while Log writes at critical level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogWarning( string message )
		{
			Logger.LogInformation( this.importLogger, message );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceError( XmlNode node, string message )
		{
			LogInstance( node, message, "GeneXus90ErrorToFixInConversion" );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstanceWarning( XmlNode node, string message )
		{
			LogInstance( node, message, "GeneXus90WaringInConversion" );
		}

		/// <summary>
		/// Accumulates messages on a child element of the given node, named by nodeName. The
		/// element is created once with an empty errorMessage attribute, and each later call
		/// appends to that attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogInstance( XmlNode node, string message, string nodeName )
		{
			XmlNode errorList = node.SelectSingleNode( nodeName );
			if ( errorList == null )
			{
				errorList = node.OwnerDocument.CreateElement( nodeName );
				errorList.Attributes.Append( node.OwnerDocument.CreateAttribute( "errorMessage" ) );
				node.AppendChild( errorList );
			}
			// A newline is added only when text is already present, so the first message has no
			// leading separator. For example, logging "A" and then "B" leaves "A",
			// Environment.NewLine, "B".
			if ( String.IsNullOrEmpty( errorList.Attributes[ "errorMessage" ].Value ) == false )
			{
				errorList.Attributes[ "errorMessage" ].Value = errorList.Attributes[ "errorMessage" ].Value + Environment.NewLine;
			}
			errorList.Attributes[ "errorMessage" ].Value = errorList.Attributes[ "errorMessage" ].Value + message;
		}
	}
}
