/*
 * Keeps a form-design tree for a knowledge-base object and ties it to a generator manager, which
 * is looked up by a Guid through the model's system package. SerializeData writes a
 * FormDesignerData XML element that holds the root node's XML and the generator's Guid and
 * version. DeserializeData reads that Guid back and lets the generator's version adapter rework
 * the XML before the tree is rebuilt, and then update the part afterwards. The part also collects
 * objects to remove or update after saving, raises metadata-change events and exposes XPath
 * queries over the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Cache;
using System.Xml.XPath;
using System.Xml;
using Artech.Common.Collections;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Udm.Framework.Entity;
using Artech.Common.Helpers.Logger;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor( "FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer" )]
	[Guid( "0b6c8a65-e172-4196-a2b6-abd64ebd96d6" )]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Raised by OnMetadataChanged with this part and the operation that changed the metadata.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;
		/// <summary>
		/// The collection is created on first use, and the Contains check keeps each object in it
		/// at most once.
		/// </summary>
		public void AddObjectToRemove( KBObject kBObject )
		{
			if ( _ObjectsToRemove == null )
				_ObjectsToRemove = new BaseCollection<KBObject>();

			if ( !_ObjectsToRemove.Contains( kBObject ) )
				_ObjectsToRemove.Add( kBObject );
		}

		/// <summary>
		/// Stays null until AddObjectToRemove has run once; ClearObjetsToRemove empties the
		/// collection but keeps the instance.
		/// </summary>
		public BaseCollection<KBObject> ObjectsToRemove
		{ get { return _ObjectsToRemove; } }
		#region Objects to Update After Save functionalities.
		/// <summary>
		/// Clears the _ObjectsToRemove object.
		/// </summary>
		public void ClearObjetsToRemove()
		{ if ( _ObjectsToRemove != null ) _ObjectsToRemove.Clear(); }
		/// <summary>
		/// Adds an object that could be updated after the save process.
		/// </summary>
		public void AddObjectToUpdateAfterSave( KBObject kBObject )
		{
			// Same lazy creation and duplicate check as AddObjectToRemove, but for a separate
			// collection.
			if ( _ObjectsToUpdateAfterSave == null )
				_ObjectsToUpdateAfterSave = new BaseCollection<KBObject>();

			if ( !_ObjectsToUpdateAfterSave.Contains( kBObject ) )
				_ObjectsToUpdateAfterSave.Add( kBObject );
		}

		public BaseCollection<KBObject> ObjectsToUpdateAfterSave
		{ get { return _ObjectsToUpdateAfterSave; } }
		/// <summary>
		/// Clears the _ObjectsToUpdateAfterSave object.
		/// </summary>
		public void ClearObjetsToUpdateAfterSave()
		{ if ( _ObjectsToUpdateAfterSave != null ) _ObjectsToUpdateAfterSave.Clear(); }
		#endregion
		/// <summary>
		/// Key into GeneratorManagers; null means the part has no generator, so GeneratorManager
		/// also returns null.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }
		/// <summary>
		/// The part is ignored exactly when no generator Guid is set.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			FormDesignerPart defaultValue = this.GetDefaultValue<FormDesignerPart>();
			return !GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// After this call RootElement and GeneratorManager both return null until a generator is
		/// set again.
		/// </summary>
		public void ReleaseObject()
		{
			this.PartState = ePartState.Deleted;
			this.Mode = Jalnora.Common.Mode.Edit;
			GeneratorManagerGuid = null;
			_RootNode = null;
		}
		public void SetGeneratorManager( IGeneratorManager generatorManager )
		{
			// The tree is rebuilt only when the Guid changes, so passing the current manager again
			// keeps the tree and the dirty flag. The Guid must be stored before CreateRootNode,
			// because the GeneratorManager property resolves the manager from it.
			if ( GeneratorManagerGuid == null || GeneratorManagerGuid != generatorManager.Guid )
			{
				GeneratorManagerGuid = generatorManager.Guid;
				_RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateRootNode( this );
				this.IsDirty = true;
			}
		}

		/// <summary>
		/// Needs a generator; when GeneratorManager is null this call throws a
		/// NullReferenceException.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return this.GeneratorManager.GetSettingsProperties<TData>( this.Model );
		}

		/// <summary>
		/// The as cast returns null when the manager is not the concrete GeneratorManager type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				return GeneratorManagerGuid != null ? GeneratorManagers[GeneratorManagerGuid.Value] : null;
			}
		}
		public IGeneratorManagers GeneratorManagers
		{
			// Resolved again on each access from the system package of this part's model.
			get { return KBUtils.GetSystemPackage(this.Model).Package as IGeneratorManagers; }
		}
		#region Metadata change events.
		internal void OnMetadataChanged( IFormDesignerOperation operation )
		{
			if ( this.OnMetadataChange != null )
				this.OnMetadataChange.Invoke( this, new OnMetadataChangeArgs( this, operation ) );

			// Runs whether or not anyone subscribes to OnMetadataChange.
			this.HandleOperationUIResults( null, Jalnora.Udm.Framework.Entity.Modification.Update, null );
		}
		#endregion
		/// <summary>
		/// Puts the root first, then whatever NodesCollection adds, descending further when
		/// recursive is true; with no root the result is empty.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection( bool recursive )
		{
			BaseDesignerNodeCollection result = new BaseDesignerNodeCollection();
			if ( RootElement != null )
			{
				result.Add( RootElement );
				RootElement.NodesCollection( ref result, recursive );
			}
			return result;
		}

		public override string Name
		{
			get
			{
				return "FormDesignerPart";
			}
		}
		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		protected override byte[] SerializeData()
		{
			XmlDocument doc = new XmlDocument();
			// Root Element        
			XmlElement FormDesignerData = (XmlElement)doc.AppendChild( doc.CreateElement( "FormDesignerData" ) );

			// A part that has no generator stores the bare FormDesignerData element, which loads
			// back with no generator.
			if ( GeneratorManager != null )
			{
				// This adds one child element named after the root node's full type name. The two
				// attributes then give a shape like FormDesignerData GeneratorId="..."
				// GeneratorVersion="..." with that child inside.
				SerializeDataTo( FormDesignerData, SerializationFormat.Internal );

				FormDesignerData.SetAttribute(
					"GeneratorId",
					this.GeneratorManager.Guid.ToString( "D" ) );

				FormDesignerData.SetAttribute(
					"GeneratorVersion",
					this.GetGeneratorManager().GetGeneratorVersion().ToString() );
			}

			return Encoding.UTF8.GetBytes( doc.OuterXml );
		}

		private bool SerializeDataTo( XmlElement dataElement, SerializationFormat format )
		{
			if ( dataElement != null )
			{
				// The element name is the root node's full type name, and DeserializeDataFrom
				// reads this element back as the first child of FormDesignerData.
				XmlElement nodeElement = dataElement.OwnerDocument.CreateElement( this.RootElement.GetType().FullName );
				this.GeneratorManager.Serialize( this.RootElement.GetType().FullName );
				this.RootElement.Serialize( nodeElement, format );
				dataElement.AppendChild( nodeElement );
				return true;
			}
			return false;
		}

		protected override void DeserializeData( byte[] data )
		{
			XmlElement FormDesignerData;
			// Create a new document
			XmlDocument input;
			// Catch the generator manager.
			XmlAttribute generatorId;
			// Catch the version.
			Version inputVersion;
			// Catch the generator manager version.
			XmlAttribute generatorVersion;
			Version generatorManagerVersion;
			// Version Adapter.
			IFormDesignerVersionAdapter versionAdapter;
			// Null data leaves FormDesignerData null, so the next check clears the generator Guid
			// and returns without loading a tree.
			if ( data == null )
			{
				input = null;
				FormDesignerData = null;
			}
			else
			{
				input = new XmlDocument();
				input.AppendChild( input.ImportNode( XmlHelper.GetXmlForBytes( data ), true ) );
				FormDesignerData = (XmlElement)input.DocumentElement;
			}
			#region Catch the GeneratorManager Info
			// Data with no GeneratorId attribute loads as a part with no generator, which matches
			// what SerializeData writes in that case.
			if ( FormDesignerData != null && FormDesignerData.GetAttributeNode( "GeneratorId" ) != null )
			{
				generatorId = (XmlAttribute)FormDesignerData.GetAttributeNode( "GeneratorId" );
				this.GeneratorManagerGuid = new Guid( (String)generatorId.Value );
				inputVersion = (Version)this.GetGeneratorManager().GetGeneratorVersion();
				generatorVersion = (XmlAttribute)FormDesignerData.GetAttributeNode( "GeneratorVersion" );
				// When the stored data has no GeneratorVersion attribute, a fixed default version
				// is used instead.
				generatorManagerVersion = generatorVersion == null ? new Version( "10.8.1.6" ) : new Version( (String)generatorVersion.Value );
				versionAdapter = (IFormDesignerVersionAdapter)this.GetGeneratorManager().GetVersionAdapter();
			}
			else
			{
				this.GeneratorManagerGuid = null;
				return;
			}
			#endregion
			#region Logic Version Management
			// The adapter receives the whole document, so DocumentElement is read again afterwards
			// to pick up what the adapter left there.
			if ( input != null && FormDesignerData != null && versionAdapter != null )
			{
				if ( this.GetGeneratorManager().IsSuperset( inputVersion, generatorManagerVersion ) )
				{
					versionAdapter.IsGeneratorCompatible( input, generatorManagerVersion, inputVersion );
					FormDesignerData = (XmlElement)input.DocumentElement;
				}
			}
			#endregion
			#region Deserialize Data
			this.DeserializeDataFrom( FormDesignerData,
				this.GeneratorManager,
				SerializationFormat.Internal );
			#endregion
			// This runs after the tree is built and uses the same IsSuperset test, so the adapter
			// can update the loaded part itself.
			if ( versionAdapter != null && this.GetGeneratorManager().IsSuperset( inputVersion, generatorManagerVersion ) )
				versionAdapter.UpdateElementToGeneratorVersion( this, input, generatorManagerVersion, inputVersion, false );
		}

		private bool DeserializeDataFrom( XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format )
		{
			if ( dataElement != null )
			{
				// Only the first child is read, which is the single root-node element that
				// SerializeDataTo writes.
				if ( dataElement.FirstChild != null )
				{
					using ( ScopedModelObjectCache scopedCache = new ScopedModelObjectCache( this.Model.CacheOptions ) )
					{
						XmlDocument xmlDocument = new XmlDocument();
						// The root-node element is copied into a new document of its own, so
						// FromXml gets it as that document's top element.
						xmlDocument.AppendChild( xmlDocument.ImportNode( (XmlElement)dataElement.FirstChild, true ) );
						XmlElement dataElement1 = (XmlElement)xmlDocument.FirstChild;
						if ( dataElement1 != null )
						{
							List<string> partGuidsToDelete = new List<string>();
							List<string> partGuidsToCreate = new List<string>();
							// A fresh root node from the given generator replaces any earlier tree
							// before FromXml fills it.
							_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode( this );
							this.RootElement.FromXml( dataElement1, SerializationFormat.Internal, ref partGuidsToDelete, ref partGuidsToCreate, true );
							return true;
						}
					}
				}
			}
			return false;
		}

		#region XPath navigation
		/// <summary>
		/// Navigation starts at RootElement, and the static helpers below run XPath queries over
		/// the same node tree.
		/// </summary>
		public System.Xml.XPath.XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator( this.RootElement );
		}

		public IBaseCollection<BaseDesignerNode> SelectElements( string xpath )
		{
			return FormDesignerXPathNavigator.SelectElements( this, xpath );
		}

		public BaseDesignerNode SelectSingleElement( string xpath )
		{
			return FormDesignerXPathNavigator.SelectSingleElement( this, xpath );
		}

		#endregion
	}
}
