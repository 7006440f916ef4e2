/*
 * Converts an old pattern instance XML file into the newer layout and saves the related model
 * changes. ConvertDocument renames model objects from a transformation list and makes sure a
 * shared dummy web panel exists. It then rewrites action references and global text in the XML,
 * and folds each level node's workWith and entityManager subnodes into the single transaction
 * element. It strips view and prompt nodes and merges in the matching subnodes of an existing
 * instance to append. The log is opened before any conversion step writes to it and released only
 * at the end.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument( OldInstanceFile oldInstanceFile )
		{
			// The base path starts as the instance file's directory. If "Templates" appears after
			// position 0, everything up to and including it is cut: "C:\\Kb\\Templates\\Sub"
			// becomes "\\Sub". A match at position 0 is left unchanged.
			instanceBasePath = Path.GetDirectoryName( oldInstanceFile.FileName );

			int templatesIndex = instanceBasePath.IndexOf( "Templates", StringComparison.InvariantCulture );
			if( templatesIndex > 0 ) {
				instanceBasePath = instanceBasePath.Remove( 0, templatesIndex + 9 ); // +9 => removes "Templates"
			}

			XmlDocument sourceDocument = oldInstanceFile.GetInstanceDocument();
			CreateLog();
			Log( "Converting instance: " + oldInstanceFile.FileName );
			// Must run before the next call, which reads the oldSettingsFile it locates.
			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance( oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile );

			// Rename existing objects.
			foreach( ObjectTransformation objTran in objectTransformationList ) {
				// A rename happens only when the old object exists and no object of the same type
				// already has the new name, so existing objects are never overwritten.
				KBObject originalObject = KBObject.Get( this.currentModel, objTran.OriginalType, new QualifiedName( objTran.OldName ) );
				if( originalObject == null )
					continue;
				if( KBObject.Get( this.currentModel, objTran.OriginalType, new QualifiedName( objTran.NewName ) ) != null )
					continue;

				originalObject.Name = objTran.NewName;
				// SDTs also get their collection item name realigned, e.g. a new name "Customer"
				// gives "CustomerItem".
				if( objTran.OriginalType == ObjClass.SDT ) {
					( originalObject as SDT ).SDTStructure.Root.CollectionItemName = objTran.NewName + "Item";
				}
				Log( "Renaming object " + objTran.OldName + " to " + objTran.NewName );
				originalObject.Save();
			}

			// Create dummy object.
			this._dummyWebPanelObject = WebPanel.Get( this.currentModel, new QualifiedName( "K2BConversionDummyObject" ) );
			if( this._dummyWebPanelObject == null ) {
				this._dummyWebPanelObject = new WebPanel( this.currentModel );
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				( ( WebPanel )_dummyWebPanelObject ).Rules.Source = string.Empty;
				( ( WebPanel )_dummyWebPanelObject ).Events.Source = string.Empty;
				( ( WebPanel )_dummyWebPanelObject ).SetPropertyValue( "Folder", "LanviRa" );
				( ( WebPanel )_dummyWebPanelObject ).SetPropertyValue( "WEB_COMP", "Yes" );
				_dummyWebPanelObject.Save();
			}

			// These passes run on the raw document while level nodes still exist, before any
			// restructuring below.
			GlobalPreInstanceValidation( sourceDocument );
			ObjectsInActionsUpdate( sourceDocument.DocumentElement, objectTransformationList );
			GlobalReplacement( sourceDocument );

			XmlNode instanceNode = sourceDocument.DocumentElement.SelectSingleNode( "//instance" );
			XmlElement transactionElement = ( XmlElement )instanceNode.SelectSingleNode( "transaction" );

			// Update Transaction node.
			this.UpdateTransactionNodeProperties( instanceNode, transactionElement );

			// Each level is converted, its workWith and entityManager nodes are moved under the
			// transaction, and the level itself is then removed.
			foreach( XmlElement levelElement in instanceNode.SelectNodes( "level" ) ) {
				ConvertLevelNode( instanceNode, levelElement, Path.GetFileName( oldInstanceFile.FileName ) );

				XmlNode workWithNode = levelElement.SelectSingleNode( "workWith" );
				XmlNode entityManagerNode = levelElement.SelectSingleNode( "entityManager" );

				// Move WorkWith subnode
				if( workWithNode != null ) {
					// AppendChild on a node from the same document moves it rather than copying
					// it.
					transactionElement.AppendChild( workWithNode );
				}

				// Move EntityManager subnode
				if( entityManagerNode != null ) {
					transactionElement.AppendChild( entityManagerNode );

					XmlNode descriptionAttributeNode = levelElement.SelectSingleNode( "descriptionAttribute" );
					// This only warns when the instance's description attribute name differs from
					// the main transaction's. The conversion continues either way.
					if( descriptionAttributeNode != null
						&& this._mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttributeNode.Attributes["name"].Value != this._mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name ) {
						LogInstanceWarning( transactionElement, string.Format( "Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, this._mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name ) );
					}
				}
				else if( mainTransactionName == levelElement.Attributes["name"].Value ) {
					// Generate Entity Manager in transaction
					transactionElement.AppendChild( this.GenerateSingleEntityManager( levelElement ) );
				}

				RemoveNodes( levelElement, "descriptionAttribute" );
				instanceNode.RemoveChild( levelElement );
			}

			PostActionConversionFixReservedWords( instanceNode );

			// The "//" paths remove every view and prompt node anywhere in the document.
			// Attributes on all elements are then cleaned.
			RemoveNodes( sourceDocument.DocumentElement, "//view" );
			RemoveNodes( sourceDocument.DocumentElement, "//prompt" );
			CleanAttributes( sourceDocument.DocumentElement, "//*" );

			PostConversionMain( sourceDocument, objectTransformationList );

			// Called before the null check below because the method itself returns at once on a
			// null instance.
			FixPatternInstanceToAppend( ( PatternInstance )patternInstanceToAppend, Path.GetFileName( oldInstanceFile.FileName ) );

			if( patternInstanceToAppend != null ) {
				// The existing instance is serialized to XML, and its workWith and entityManager
				// elements are imported into the source document. Each one replaces the converted
				// node if there is one, or is appended otherwise.
				XmlDocument targetDocument = patternInstanceToAppend.Structure.RootElements.SerializeToXml().OwnerDocument;

				XmlNode targetWorkWithNode = transactionElement.SelectSingleNode( "workWith" );
				XmlNode targetEntityManagerNode = transactionElement.SelectSingleNode( "entityManager" );

				// Update WorkWith subnode
				foreach( XmlElement workWithElement in targetDocument.DocumentElement.SelectNodes( "//workWith" ) ) {
					if( targetWorkWithNode != null ) {
						transactionElement.ReplaceChild( sourceDocument.ImportNode( workWithElement, true ), targetWorkWithNode );
					}
					else {
						transactionElement.AppendChild( sourceDocument.ImportNode( workWithElement, true ) );
					}
				}

				// Update EntityManager subnode
				foreach( XmlElement entityManagerElement in targetDocument.DocumentElement.SelectNodes( "//entityManager" ) ) {
					if( targetEntityManagerNode != null ) {
						transactionElement.ReplaceChild( sourceDocument.ImportNode( entityManagerElement, true ), targetEntityManagerNode );
					}
					else {
						transactionElement.AppendChild( sourceDocument.ImportNode( entityManagerElement, true ) );
					}
				}

				XmlNode targetTransactionNode = targetDocument.SelectSingleNode( "//transaction" );
				// The "Apply ES Style" setting of the existing instance carries over to the
				// converted transaction.
				if( targetTransactionNode != null && targetTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style" ) {
					transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName) {
			if  (patternInstanceToAppend == null)return;
			PatternInstanceElement transactionNode = (PatternInstanceElement)patternInstanceToAppend.Structure.RootElements["transaction"];
			if (transactionNode == null) return;
			// Removals are collected first because the Children collection cannot be changed while
			// it is being enumerated.
			BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
			foreach(PatternInstanceElement e in transactionNode.Children) {
				if (e.ReferenceName == "GeneXus90ErrorToFixInConversion") {
					continue;
				}
				if (e.ReferenceName == "GeneXus90WaringInConversion") {
					continue;
				}
				if (!string.IsNullOrEmpty(e.Properties["ConvertedFrom90InstanceName"].ToString())) {
					if (e.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() != instanceFileName.ToLower()) {
						continue;
					}
				}
				elementsToRemove.Add(e);
			}
			foreach(PatternInstanceElement e in elementsToRemove) {
				transactionNode.Children.Remove(e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList) {
			foreach (XmlNode node in documentElement.SelectNodes("//actions/action")) {
				this.ObjectInActionUpdate(node, objectTransformationList);
			}
			foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action")) {
				this.ObjectInActionUpdate(node, objectTransformationList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList) {
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null) {
				string gxobject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (gxobject != string.Empty) { 
					KBObject kbo = KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject));
					if (kbo == null) {
						kbo = KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxobject));
					}
					if (kbo == null) {
						kbo = KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject));
					}
					if (kbo == null) {
						kbo= KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject));
					}
					if (kbo == null) {
						bool found = false;
						// Matching ignores case. If several entries match, the last one's new name
						// wins.
						foreach(ObjectTransformation objTran in objectTransformationList) {
							if (objTran.OldName.ToLower() == gxobject.ToLowerInvariant()) {
								actionNode.Attributes["gxobject"].Value = objTran.NewName;
								found = true;
							}
						}
						if (!found) { 
							// "CustomerView" becomes "CustomerEntityManager", which is kept if
							// such a web panel exists.
							gxobject = gxobject.Replace("View","EntityManager");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null) {
								actionNode.Attributes["gxobject"].Value = gxobject;
								return;
							}
							// The second attempt builds on the first rewrite: "WWCustomer" becomes
							// "WWTCustomer", and "CustomerEntityManager" becomes
							// "CustomerEntityManagerT".
							gxobject = gxobject.Replace("WW","WWT");
							gxobject = gxobject.Replace("EntityManager","EntityManagerT");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null) {
								actionNode.Attributes["gxobject"].Value = gxobject;
								return;
							}
							string errorMsg = "Object " + gxobject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							this.LogWarning( errorMsg);
							// The error is attached to the action's grandparent, the element that
							// owns the actions list.
							this.LogInstanceError( actionNode.ParentNode.ParentNode, errorMsg);
						}
					}
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList) {
			foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub")) {
				if (node.Attributes["beginCode"] != null) {
					node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value,objectTransformationList,node.ParentNode.ParentNode);
				}	
				if (node.Attributes["endCode"] != null) {
					node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value,objectTransformationList,node.ParentNode.ParentNode);
				}	
			}
		}
	}
}
