/*
 * Builds the list of old-to-new object renamings needed to migrate one pattern instance, by
 * walking each level of the old instance XML and mapping its selection grid, its view and each
 * view tab to a new name and a generated object type. GetParentObject must run first: it reads the
 * instance's main transaction and fills the shared fields mainTransactionName,
 * _mainTransactionObject, patternInstanceToAppend and currentModel. GetPatternInstanceToAppend
 * reads _mainTransactionObject, so the field must be set before the call. FindOldSettingsFile
 * loads the oldSettingsFile that GetBaseImagePath reads. The logging helpers either send messages
 * to migrationLog or attach them as child elements of instance nodes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {

		/// <summary>
		/// Visits every level element in the document, in document order. Each selection adds a
		/// WorkWith entry plus its grid extras, and an optional view adds an EntityManager entry
		/// plus entries for its Grid, DefaultGrid and Tabular tabs. If the /instance/transaction
		/// node or its name attribute is missing, the call ends with an exception before anything
		/// is collected.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance( XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile )
		{
			BaseCollection<ObjectTransformation> transformationList = new BaseCollection<ObjectTransformation>();

			// The name attribute holds a reference that is converted to an object name, and that
			// name is looked up as a Transaction. mainTrnName is then compared with each level's
			// raw name attribute to tell the main level apart from the others.
			string mainTrnName = ConvertReferenceToName( oldInstanceFile.Document.SelectSingleNode( "/instance/transaction" ).Attributes[ "name" ].Value );
			Transaction mainTrn = GetTransactionObject( mainTrnName );

			foreach ( XmlNode oldLevel in oldInstanceFile.Document.SelectNodes( "//level" ) )
			{
				string trnName = oldLevel.Attributes[ "name" ].Value;
				//SELECTIONS
				foreach ( XmlNode selectionNode in oldLevel.SelectNodes( "selection" ) )
				{
					string newGridName = string.Empty;
					// Only the main level takes its new name from the new settings. Other levels
					// keep the configured selection name with an "H" prefix, so source and target
					// are the same string (for example "HInv" to "HInv") and only the object type
					// is recorded.
					if ( mainTrnName == trnName )
					{
						newGridName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings( newSettingsFile, mainTrn.Name );
					}
					else
					{
						newGridName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig( oldSettingsFile, trnName );
					}

					// The unprefixed name is passed on because AddGridObjectTransformation builds
					// the SDT name from it directly.
					string oldGridName = GeneXus90ConversionHelper.GetSelectionNameFromConfig( oldSettingsFile, trnName );

					ObjectTransformation gridTransformation = new ObjectTransformation( "H" + oldGridName, ObjClass.WebPanel, newGridName, ObjectTransformation.K2BESGeneratedObjectType.WorkWith );
					transformationList.Add( gridTransformation );

					// Passing true makes the export and report lookups key on the main transaction
					// name rather than on the grid name.
					AddGridObjectTransformation( transformationList, oldSettingsFile, newSettingsFile, selectionNode, oldGridName, newGridName, mainTrnName, true );
				}

				//VIEW
				XmlNode viewNode = oldLevel.SelectSingleNode( "view" );
				// A level without a view adds no EntityManager entry and no tab entries.
				if ( viewNode != null )
				{
					string newViewName = string.Empty;
					if ( mainTrnName == trnName )
					{
						newViewName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings( newSettingsFile, mainTrn.Name );
					}
					else
					{
						newViewName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig( oldSettingsFile, trnName );
					}

					string oldViewName = GeneXus90ConversionHelper.GetViewNameFromConfig( oldSettingsFile, trnName );

					ObjectTransformation viewObjectTransformation = new ObjectTransformation( "H" + oldViewName, ObjClass.WebPanel, newViewName, ObjectTransformation.K2BESGeneratedObjectType.EntityManager );
					transformationList.Add( viewObjectTransformation );

					foreach ( XmlNode tabNode in viewNode.SelectNodes( "tabs/tab" ) )
					{
						// Tab types other than Grid, DefaultGrid and Tabular add no entries.
						if ( tabNode.Attributes[ "type" ].Value == "Grid" || tabNode.Attributes[ "type" ].Value == "DefaultGrid" )
						{
							XmlNode tabTrnNode = tabNode.SelectSingleNode( "transaction" );
							if ( tabNode.Attributes[ "type" ].Value == "DefaultGrid" )  //DEFAULT GRID
							{
								XmlDocument defaultGridInstance = new XmlDocument();
								// A DefaultGrid tab keeps its transaction in a separate base
								// instance file next to the other instances, named after the
								// "baseinstance" attribute with the ".GarroTix"
								// extension; that file's transaction replaces the tab's own
								// transaction node.
								string defaultGridInstancePath = Path.Combine( instanceBasePath, tabNode.Attributes[ "baseinstance" ].Value ) + ".GarroTix";
								// A missing base instance file throws an ApplicationException, so
								// the whole list is lost rather than partly returned.
								if ( File.Exists( defaultGridInstancePath ) )
								{
									defaultGridInstance.Load( defaultGridInstancePath );
								}
								else
								{
									throw new ApplicationException( "Default Grid instance " + defaultGridInstancePath + "not found" );
								}

								// If the base file has no Pattern/instance/transaction node,
								// tabTrnNode becomes null and the tab falls back to the main
								// transaction below.
								tabTrnNode = defaultGridInstance.SelectSingleNode( "Pattern/instance/transaction" );
							}

							string tabTrnName = string.Empty;
							Transaction tabTrn = null;
							// A grid tab without its own transaction is treated as belonging to
							// the main transaction.
							if ( tabTrnNode != null )
							{
								tabTrnName = ConvertReferenceToName( tabTrnNode.Attributes[ "name" ].Value );
								tabTrn = GetTransactionObject( tabTrnName );
							}
							else
							{
								tabTrnName = mainTrnName;
								tabTrn = mainTrn;
							}

							string newSubordinadedGridName = string.Empty;
							// The new-settings name is used only when wcname equals the name the
							// old config gives for this main/tab transaction pair. A custom wcname
							// such as "Lines" maps "HLines" to "HLines".
							if ( GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig( oldSettingsFile, mainTrnName, tabTrnName ) == tabNode.Attributes[ "wcname" ].Value )
							{
								newSubordinadedGridName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings( newSettingsFile, mainTrn.Name, tabTrn.Name );
							}
							else
							{
								newSubordinadedGridName = "H" + tabNode.Attributes[ "wcname" ].Value;
							}

							ObjectTransformation subordinatedGridTransformation = new ObjectTransformation( "H" + tabNode.Attributes[ "wcname" ].Value,
								ObjClass.WebPanel, newSubordinadedGridName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith );
							transformationList.Add( subordinatedGridTransformation );

							// Passing false makes the export and report lookups key on the tab's
							// wcname.
							AddGridObjectTransformation( transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes[ "wcname" ].Value, newSubordinadedGridName, mainTrnName, false );
						}
						else if ( tabNode.Attributes[ "type" ].Value == "Tabular" )
						{
							XmlNode tabTrnNode = tabNode.SelectSingleNode( "transaction" );

							if ( tabTrnNode != null )
							{
								string tabTrnName = ConvertReferenceToName( tabTrnNode.Attributes[ "name" ].Value );
								Transaction tabTrn = GetTransactionObject( tabTrnName );

								// A Tabular tab on another transaction becomes a ParalelComponent,
								// while one on the main transaction becomes a GeneralComponent.
								if ( tabTrnName != mainTrnName )
								{
									string newParalelName = string.Empty;
									// This lookup takes only the two transaction names and no
									// settings document.
									string paralelName = GeneXus90ConversionHelper.GetParalelNameFromConfig( mainTrnName, tabTrnName );

									if ( tabNode.Attributes[ "wcname" ].Value == paralelName )
									{
										newParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings( newSettingsFile, mainTrn.Name, tabTrn.Name );
									}
									else
									{
										newParalelName = "H" + tabNode.Attributes[ "wcname" ].Value;
									}

									transformationList.Add( new ObjectTransformation( "H" + tabNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel, newParalelName, ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent ) );
								}
								else
								{
									string newGeneralName = string.Empty;

									// The configured general name here is keyed by the level's own
									// name, trnName.
									if ( GeneXus90ConversionHelper.GetGeneralNameFromConfig( oldSettingsFile, trnName ) == tabNode.Attributes[ "wcname" ].Value )
									{
										newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings( newSettingsFile, mainTrn.Name );
									}
									else
									{
										newGeneralName = "H" + tabNode.Attributes[ "wcname" ].Value;
									}

									transformationList.Add( new ObjectTransformation( "H" + tabNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent ) );
								}
							}
							else
							{
								// A Tabular tab without a transaction node is mapped as the main
								// transaction's general component, keyed by mainTrnName.
								string newGeneralName = string.Empty;

								if ( GeneXus90ConversionHelper.GetGeneralNameFromConfig( oldSettingsFile, mainTrnName ) == tabNode.Attributes[ "wcname" ].Value )
								{
									newGeneralName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings( newSettingsFile, mainTrn.Name );
								}
								else
								{
									newGeneralName = "H" + tabNode.Attributes[ "wcname" ].Value;
								}

								transformationList.Add( new ObjectTransformation( "H" + tabNode.Attributes[ "wcname" ].Value, ObjClass.WebPanel, newGeneralName, ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent ) );
							}
						}
					}
				}
			}

			return transformationList;
		}

		/// <summary>
		/// Adds up to three entries for one grid, one per standard action found on gridNode. Old
		/// export and report names come from the old config, keyed by mainTransactionName for a
		/// WorkWith and by oldGridName otherwise. New names are derived from newGridName.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void AddGridObjectTransformation( BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith )
		{
			//EXCEL
			if ( GeneXus90ConversionHelper.HasStandardReportAction( gridNode, "Excel" ) )
			{
				if ( isWorkWith )
				{
					// For example, with Excel on a WorkWith, the old name is "P" followed by the
					// configured Excel report name for the main transaction, and the new name is
					// the export name the new settings derive for newGridName.
					transformationList.Add( new ObjectTransformation( "P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig( oldSettingsFile, mainTransactionName ), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings( newSettingsFile, newGridName ), ObjectTransformation.K2BESGeneratedObjectType.Export ) );
				}
				else
				{
					transformationList.Add( new ObjectTransformation( "P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig( oldSettingsFile, oldGridName ), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings( newSettingsFile, newGridName ), ObjectTransformation.K2BESGeneratedObjectType.Export ) );
				}
			}

			//PRINT
			if ( GeneXus90ConversionHelper.HasStandardReportAction( gridNode, "Print" ) )
			{
				if ( isWorkWith )
				{
					transformationList.Add( new ObjectTransformation( "R" + GeneXus90ConversionHelper.GetReportNameFromConfig( oldSettingsFile, mainTransactionName ), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings( newSettingsFile, newGridName ), ObjectTransformation.K2BESGeneratedObjectType.Report ) );
				}
				else
				{
					transformationList.Add( new ObjectTransformation( "R" + GeneXus90ConversionHelper.GetReportNameFromConfig( oldSettingsFile, oldGridName ), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings( newSettingsFile, newGridName ), ObjectTransformation.K2BESGeneratedObjectType.Report ) );
				}
			}

			//MULTIROW SDT
			if ( GeneXus90ConversionHelper.HasSDTMultirowAction( gridNode ) )
			{
				// The old SDT name uses the grid name without the "H" prefix, and the new one
				// strips the prefix from newGridName, so "Inv" plus "SDT" becomes "InvSDT" on the
				// old side.
				transformationList.Add( new ObjectTransformation( oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix( newGridName ) + "SDT", ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT ) );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance( object oldSetttingsFile, object newSettingsFile, object oldInstanceFile )
		{
			return null;
		}

		/// <summary>
		/// A new Version object is built on every read, so compare versions by value, not by
		/// reference.
		/// </summary>
		public override Version InstanceVersion
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return new Version( 10, 80 ); }
		}

		/// <summary>
		/// Resets _autoLinkTransactionAttribute and stores the model before the null checks, so
		/// those two fields are refreshed even when the method returns null. It returns null when
		/// the instance has no transaction element or an empty name; otherwise it returns a
		/// Transaction key for the converted name.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override KBObjectNameKey GetParentObject( KBModel model, Module baseModeule, OldInstanceFile oldInstanceFile )
		{
			XmlElement trnElement = (XmlElement)oldInstanceFile.Document.SelectSingleNode( "/instance/transaction" );
			_autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
			currentModel = model;

			if ( trnElement == null )
				return null;

			string trnName = trnElement.GetAttribute( "name" );
			if ( string.IsNullOrEmpty( trnName ) )
				return null;

			trnName = ConvertReferenceToName( trnName );
			mainTransactionName = trnName;
			// This must come before the next line, because GetPatternInstanceToAppend reads this
			// field rather than its trnName argument.
			_mainTransactionObject = GetTransactionObject( mainTransactionName );
			patternInstanceToAppend = GetPatternInstanceToAppend( trnName );

			return new KBObjectNameKey( model, ObjClass.Transaction, new QualifiedName( trnName ) );
		}

		/// <summary>
		/// The cast throws InvalidCastException if _mainTransactionObject holds something other
		/// than a Transaction.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public PatternInstance GetPatternInstanceToAppend( string trnName )
		{
			var mainTransactionObject = (Transaction)_mainTransactionObject;
			return K2BPattern.EntityServices.Instance.Genexus90GetPatternInstanceToAppend( mainTransactionObject );
		}

		/// <summary>
		/// Loads garrotix.config from instanceBasePath into oldSettingsFile, replacing any previous
		/// document. If the file is missing, it throws with a message naming the directory to place
		/// the file in.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		protected void FindOldSettingsFile()
		{
			string oldSettingsFilePath = Path.Combine( instanceBasePath, "garrotix.config" );
			if ( !File.Exists( oldSettingsFilePath ) )
				throw new ApplicationException( "Could not find old settings file, please place old settings file in " +
					instanceBasePath );

			oldSettingsFile = new XmlDocument();
			oldSettingsFile.Load( oldSettingsFilePath );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		protected string GetBaseImagePath()
		{
			// Throws NullReferenceException if the loaded config has no Config/ImagePath element.
			return oldSettingsFile.SelectSingleNode( "Config/ImagePath" ).InnerText;
		}

		#region Migration Log

		#region Migration Log - Init Generate
		/// <summary>
		/// CreateLog and ReleaseLog bracket the generation for currentTransaction, passing a null
		/// object name when currentObject is not set.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void CreateLog()
		{
			migrationLog.InitGenerate( currentTransaction, currentObject == null ? null : currentObject.Name.Name );
		}
		#endregion

		#region Migration Log - Finish Generate
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void ReleaseLog()
		{
			migrationLog.FinishGenerate( currentTransaction, currentObject == null ? null : currentObject.Name.Name, true );
		}
		#endregion

		#region Migration Log - Info
		/// <summary>
		/// Info and warning messages are keyed by currentTransaction, so they land under whichever
		/// transaction is current at the time of the call.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void Log( string message )
		{
			migrationLog.AppendInfo( currentTransaction, message );
		}
		#endregion

		#region Migration Log - Warnings
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void LogWarning( string message )
		{
			migrationLog.AppendWarning( currentTransaction, message );
		}
		#endregion

		#region Migration Log - Instance for Grids
		/// <summary>
		/// Errors and warnings use different child element names, so each keeps its own accumulated
		/// text on the node.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void LogInstanceError( XmlNode node, string message )
		{
			LogInstance( node, message, "GeneXus90ErrorToFixInConversion" );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void LogInstanceWarning( XmlNode node, string message )
		{
			LogInstance( node, message, "GeneXus90WaringInConversion" );
		}

		/// <summary>
		/// Finds or creates the nodeName child, holding an errorMessage element, under node and
		/// accumulates messages there. Sending "A" and then "B" leaves "A", a newline, then "B". An
		/// existing nodeName child must already contain an errorMessage element.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		private void LogInstance( XmlNode node, string message, string nodeName )
		{
			XmlNode errorNode = node.SelectSingleNode( nodeName );
			if ( errorNode == null )
			{
				// The new elements are created through node.OwnerDocument, so node must belong to
				// a document; for an XmlDocument itself OwnerDocument is null.
				errorNode = node.OwnerDocument.CreateElement( nodeName );
				errorNode.AppendChild( node.OwnerDocument.CreateElement( "errorMessage" ) );
				node.AppendChild( errorNode );
			}

			if ( errorNode.SelectSingleNode( "errorMessage" ).InnerText == null ||
				 errorNode.SelectSingleNode( "errorMessage" ).InnerText == string.Empty )
			{
				errorNode.SelectSingleNode( "errorMessage" ).InnerText = message;
			}
			else
			{
				errorNode.SelectSingleNode( "errorMessage" ).InnerText = errorNode.SelectSingleNode( "errorMessage" ).InnerText +
					Environment.NewLine + message;
			}
		}
		#endregion
		#endregion

	}
}
