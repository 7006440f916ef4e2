/*
 * Stores a designer tree of nodes for a web panel or SD panel, bound by guid to a generator
 * manager, and turns that tree into the object's own sources. Serialization writes the tree as XML
 * stamped with the generator id and plug-in version; loading and import read those back and pass
 * older data through the manager's version adapter before and after the tree is rebuilt. On save,
 * web panels get their variables, web form, rules and events regenerated in that order; SD panels
 * get variables, a layout and events packed into one detail element. A control-tracking pass,
 * opened by StartCollectControls and closed by EndCollectControls, compares control names with
 * those of the last generation to find new, renamed and deleted controls. The resulting
 * differences are printed to the output, and the generated names are stored on the root for the
 * next comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Linq;

using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Location;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Location;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.Common.Helpers;

using LanviRa.Utils;
using LanviRa.Resources;

using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Objects;
using System.Text.RegularExpressions;
using System.IO;
using Artech.Common.Properties;
using System.Security;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid(FormDesignerPart.PartGuidStr)]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		/// <summary>
		/// Raised by OnMetadataChanged after the part has been marked as modified, so handlers
		/// already see the part in its modified state; the args carry the part and the operation.
		/// </summary>
		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.UDM.OnMetadataChangeArgs> OnMetadataChange;
		/// <summary>
		/// Raised once for each generated method whose definition has User visibility, before the
		/// events source is written; whatever the handler leaves in the args' Str_Source replaces
		/// that method's body.
		/// </summary>
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Root of the node tree; replaced by SetGeneratorManager and DeserializeDataFrom through
		/// the manager's CreateRootNode, and cleared by ReleaseObject.
		/// </summary>
		private BaseDesignerRootNode _RootNode;
		/// <summary>
		/// Control names produced in the current pass that had no match in the previous generation;
		/// created in StartCollectControls and nulled in ReleaseCollectControls.
		/// </summary>
		private BaseCollection<string> _newControls;
		/// <summary>
		/// Old control name mapped to new name for each control that existed in the previous
		/// generation; handed to the event generator together with _deleteControls.
		/// </summary>
		private Dictionary<string, string> _sameControls;
		/// <summary>
		/// Controls of the previous generation that were not produced again; EndCollectControls
		/// fills it with whatever is left unmatched in _lastControls.
		/// </summary>
		private BaseCollection<string> _deleteControls;
		/// <summary>
		/// Every non-internal control name produced during the current pass, in the order produced;
		/// it becomes _lastControls when the pass ends.
		/// </summary>
		private List<string> _newLastControls;
		/// <summary>
		/// During a pass, the previous generation's names minus those matched so far; after the
		/// pass, the new list that UpdateInformationOfGeneratedItems stores on the root.
		/// </summary>
		private List<string> _lastControls;
		/// <summary>
		/// True only between StartCollectControls and EndCollectControls, so name callbacks outside
		/// a generation pass change nothing.
		/// </summary>
		private bool _insideWebFormGenerator;

		/// <summary>
		/// El Guid del Generator Manager para el cual se esta usando este Designer. Este dato es guardado en el Designer.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		/// <summary>
		/// The stored data is loaded first because the guid is only set while deserializing; a part
		/// with no bound generator reports itself as ignorable.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDeserialization();
			return !GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Drops the tree and the generator binding and returns to default mode; OnSaveKBObject
		/// uses this for objects listed as imported instead of regenerating them.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			Mode = Mode.Default;
			Reset();
		}
	
		/// <summary>
		/// The guid must be set before the GeneratorManager property can resolve the manager that
		/// builds the new root, which replaces any existing tree; Dirty is set so the new binding
		/// gets saved.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Id;
			Dirty = true;
			_RootNode = (BaseDesignerRootNode) GeneratorManager.CreateRootNode(this);
		}

		/// <summary>
		/// Needs a bound generator, because GeneratorManager is null when no guid is stored.
		/// </summary>
		public TData GetSettingsProperties<TData>()
			where TData : UDM.Settings.BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		/// <summary>
		/// Same manager seen as the concrete GeneratorManager type; null when unbound or when the
		/// resolved manager is of another type.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Resolved again on every access from the stored guid through the package's registry of
		/// managers; null when no guid is stored.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue == true)
				{
					return (IGeneratorManager)GeneratorManagers.GetGeneratorManager(this.GeneratorManagerGuid.Value);					
				}
 
				return null;
			}
		}

		/// <summary>
		/// Fetched on every access from the package manager by this package's guid.
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			get { return (IGeneratorManagers)(Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers(); }
		}

		/// <summary>
		/// The part is set to modified before handlers run, so anything reading its mode from a
		/// handler sees the change.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			SetModeModified(Entity.Modification.Data, null);

			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}

		/// <summary>
		/// Retorna la colección de nodos del formulario como una lista lineal de los nodos.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root is added first, then the root appends its own nodes according to the
			// recursive flag; with no tree an empty collection comes back.
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();

			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}

			return nodes;
		}

		#region "Implementacion de IPart"
		/// <summary>
		/// El Guid del Part
		/// </summary>
		public const string PartGuidStr = "0b6c8a65-e172-4196-a2b6-abd64ebd96d6";
		/// <summary>
		/// Parsed once from the same constant that the class's Guid attribute uses; GetObjects
		/// looks up this part's entities by it.
		/// </summary>
		public static Guid PartGuid = new Guid(PartGuidStr);

		/// <summary>
		/// Both lists hold the same three formats: clipboard, import/export and internal.
		/// </summary>
		internal static SerializationFormat[] FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
		internal static SerializationFormat[] FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

		/// <summary>
		/// An internal name starts with an ASCII letter followed only by letters, digits or
		/// underscores: "grid_1" matches, "1grid" and "my-grid" do not.
		/// </summary>
		private static Regex validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

		/// <summary>
		/// Nombre de la parte
		/// </summary>
		public override string Name
		{
			get	{return "FormDesignerPart";}
		}

		/// <summary>
		/// El nodo raiz del arbol de controles.
		/// </summary>
		public BaseDesignerRootNode RootElement
		{
			get{return _RootNode;}
		}
		#endregion

		#region "Serializacion"

		/// <summary>
		/// With no generator bound the document stays empty; otherwise its FormDesignerData root
		/// holds the tree and the generator id and plug-in version that DeserializeData uses to
		/// pick an upgrade path.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument xmlDocument = new XmlDocument();

			if (GeneratorManager != null)
			{
				XmlElement dataElement = xmlDocument.CreateElement("FormDesignerData");
				SerializeDataTo(dataElement, SerializationFormat.Internal);
				xmlDocument.AppendChild(dataElement);

				XmlAttribute xmlAttribute;
				xmlAttribute = xmlDocument.CreateAttribute("GeneratorId");
				// The "D" format gives the hyphenated guid form, which new Guid parses back when
				// the data is loaded.
				xmlAttribute.Value = this.GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(xmlAttribute);

				xmlAttribute = xmlDocument.CreateAttribute("GeneratorVersion");
				xmlAttribute.Value = this.GetGeneratorManager().GetPlugInVersion().ToString();
				dataElement.Attributes.Append(xmlAttribute);
			}

			return Jalnora.Common.Helpers.Convert.ToByteArray(xmlDocument);
		}

		/// <summary>
		/// Transforma este Designer en serializacion Xml en otro Nodo.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The wrapper element is named after the root node's full type name;
				// DeserializeDataFrom does not check that name and simply reads the first child.
				// RootElement must exist here.
				XmlElement designerDataElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				GeneratorManager.GetNodeInfo(  RootElement.GetType().FullName);
				RootElement.ToXml(designerDataElement, format);
				dataElement.AppendChild(designerDataElement);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Restaura los datos del diseñador del formulario
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			// The FormDesignerData element is copied into a document of its own, so the version
			// adapter receives a document whose root is that element and can rewrite it before the
			// element is looked up again.
			XmlElement dataElement = Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData") as XmlElement;

			XmlDocument xmlDocument = new XmlDocument();
			if (dataElement != null)
				xmlDocument.AppendChild(xmlDocument.ImportNode(dataElement, true));

			// GetAttribute returns an empty string, not null, for a missing attribute, so data
			// without a GeneratorId falls through to the null-guid case below.
			if (dataElement != null && !string.IsNullOrEmpty(dataElement.GetAttribute("GeneratorId")))
			{
				// The guid is assigned first because the GeneratorManager lookups on the next
				// lines depend on it.
				XmlAttribute guidAttribute = dataElement.GetAttributeNode("GeneratorId");
				this.GeneratorManagerGuid = new Guid(guidAttribute.Value);
				Version generatorVersion = (GeneratorManager as GeneratorManager).GetPlugInVersion();
				XmlAttribute generatorVersionAttribute = dataElement.GetAttributeNode("GeneratorVersion");
				// Data without a GeneratorVersion attribute is treated as having the fixed version
				// written here, so it is compared with the plug-in version like any other data.
				Version dataVersion = (generatorVersionAttribute == null) ? new Version("10.8.1.6") : new Version(generatorVersionAttribute.Value);
				IFormDesignerVersionAdapter adapter = GetGeneratorManager().GetDataVersionAdapter();

				// Upgrading has two phases: the raw XML is rewritten before the tree is built, and
				// the built part is passed to the adapter afterwards. The element is selected
				// again because the adapter may have replaced it. Data from version 1.0 under
				// plug-in 2.0 goes through both phases; data whose version equals the plug-in's
				// goes through neither.
				if (adapter != null && dataVersion < generatorVersion)
				{
					adapter.ConvertBeforeRead(xmlDocument, dataVersion, generatorVersion);
					dataElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
				}

				DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

				if (adapter != null && dataVersion < generatorVersion)
				{
					// The last argument is false on this load path and true on the Import path.
					adapter.ConvertAfterRead(this, xmlDocument, dataVersion, generatorVersion, false);
				}

				return;
			}

			// A missing FormDesignerData element or an empty GeneratorId leaves the part unbound,
			// which ShouldIgnorePart then reports.
			GeneratorManagerGuid = null;
		}

		/// <summary>
		/// Restaura los datos del diseñador del formulario
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Returns false without touching the existing tree when there is no data element or it
			// has no child.
			if (dataElement == null)
					return false;

			XmlElement rootElement = dataElement;
			if (rootElement.FirstChild == null)
					return false;

			// Nodes are built inside a scoped model object cache that excludes this part's own KB
			// object, and the scope is disposed even if FromXml throws.
			using (ScopedModelObjectCache modelObjectCache = new ScopedModelObjectCache(CacheOptions.Exclude(KBObject)))
			{
				// Only the first child, the element that SerializeDataTo wrote, is imported into a
				// new document, so the tree's XML becomes that document's root.
				XmlDocument xmlDocument = new XmlDocument();	
				xmlDocument.AppendChild(xmlDocument.ImportNode((XmlElement)rootElement.FirstChild, true));
				XmlElement xmlElement = (XmlElement)xmlDocument.FirstChild;

				if (xmlElement != null)
				{
					List<string> lastUpdateVariables = new List<string>();
					List<string> lastUpdateEvents = new List<string>();

					// A fresh root replaces any existing tree before it reads itself; FromXml
					// fills the two lists by ref, but this method does nothing further with them.
					_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);

					RootElement.FromXml(xmlElement, SerializationFormat.Internal, ref lastUpdateVariables, ref lastUpdateEvents, true);
					return true;
				}
			}

			return false;
		}
		#endregion

		#region "IXPathNavigable"
		/// <summary>
		/// The navigator walks the node objects in memory rather than any serialized XML.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}
		#endregion

		#region "Metodos para moverse en el Xml"
		/// <summary>
		/// Devuelve una coleccion basada en el index del Xml dentro del FormDesignerPart
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			// Evaluates the XPath through FormDesignerXPathNavigator and returns the matching
			// designer nodes themselves.
			return FormDesignerXPathNavigator.SelectElements(this,xpath);
		}

		/// <summary>
		/// Selecciona un solo elemento
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// Same query path as SelectElements, with the single result cast to a designer node.
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
		#endregion

		#region "Validacion"

		/// <summary>
		/// Unbound parts get only the base result. A failed base check skips the generator's
		/// ValidatePart, but every node is still validated, and &amp;= keeps evaluating so each
		/// node can add its messages to output.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool isValid = base.ValidateData(output);

			if (GeneratorManager == null)
				return isValid;

			isValid = isValid ? GetGeneratorManager().ValidatePart(this) : false;

			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				isValid &= node.ValidateData(output);
			}

			return isValid;
		}

		/// <summary>
		/// Model property key for a resource of the bound generator, built as "&lt;generator
		/// guid&gt;_&lt;resource id&gt;"; ImportGeneratorResources reads the stored version under
		/// this key.
		/// </summary>
		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			return string.Format("{0}_{1}", this.GeneratorManager.Id.ToString(), att.Id);
		}

		#endregion

		#region "Un mugrezno que no encotré donde más ponerlo"
		/// <summary>
		/// Null for objects that are not SD panels. In the UI environment the copy held by an open
		/// editor document is returned when there is one, so generation writes to the instance
		/// being edited.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel))
					return null;

				GarmeLin.WorkWithDevices.Objects.SDPanel sd = KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;

				if (Connector.EnvironmentType == EnvironmentType.UI)
				{
					IGxDocument doc;
					if (UIServices.DocumentManager.IsOpenDocument(sd, out doc))
					{
						sd = (doc.Object as GarmeLin.WorkWithDevices.Objects.SDPanel);
					}
				}

				return sd; 
			}
		}
		#endregion

		/// <summary>
		/// Does nothing on server or console environments. Each resource definition belonging to
		/// this generator triggers UpdateResourceObjects only when the version in its model
		/// property is lower than the definition's: stored 1.2 against 1.3 updates, stored 1.3
		/// against 1.3 skips. The property must hold a parsable version string.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart _part = (FormDesignerPart)part;
			if (Connector.EnvironmentType == EnvironmentType.Server)
				return;

			if (Connector.EnvironmentType == EnvironmentType.Console)
				return;

			_part.GeneratorManager.BeforeImportGeneratorResources(_part);
			IEnumerable<ResourceDefAttribute> resources = _part.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == _part.GeneratorManager.Id);
			foreach (ResourceDefAttribute r in resources)
			{
				if (!(new Version(_part.KBObject.Model.GetPropertyValue<String>(_part.GetResourcePropertyName(r))) < r.Version))
					continue;

				_part.GeneratorManager.UpdateResourceObjects(_part.Model, r);
			}
        }

		#region OnEntityEvents
		/// <summary>
		/// An object listed in importedWebPanels is released instead of regenerated; any other
		/// object is regenerated only when ShouldUpdateObjectContents says so.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			if (ShouldUpdateObjectContents(part))
				GenerateObjectContent(part);
		}

		/// <summary>
		/// Genera el código interno del objeto basandose en el formdesigner
		/// </summary>
		/// <param name="part"></param>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			// Generation runs only when the authorization check for this generator and model
			// passes; otherwise the not-authorized notice is shown with the applications string
			// the check returned.
			if (HelperPol.CheckAuthorization(part.GeneratorManager.Id, part.Model, out int aplicationN, out string applications))
			{
				ImportGeneratorResources(part);

				IOutputService output = CommonServices.Output;
				output.SelectOutput("General");
				output.Show();
				output.AddText(string.Format(LanviRa.Resources.Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

				// For dynamic-layout generators a dirty part, or one with dirty properties,
				// increments the root's layout version before generating.
				if (part.DirtyProperties.Count > 0 || part.Dirty)
				{
					if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					{
						(part.RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
					}
				}

				BaseCollection<FormVariable> newVariables = null, sameVariables = null, deleteVariables = null;
				BaseCollection<MethodCode> newMethods = null, deleteMethods = null;
				BaseCollection<ReplaceMethod> sameMethods = null;

				// UpdateObject fills the six difference collections, ShowMessages prints them, and
				// then the tracking state is cleared before the generator's entry point gets its
				// after-generate callback.
				UpdateObject((object)part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
				part.ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
				part.ReleaseCollectControls();
				(part.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject(part);
			}
			else
			{
				HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, applications);
				return;
			}
       }
		#endregion

		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// Checks in order: an unbound part gives false; a dirty part or one with dirty properties
		/// gives true; otherwise only web panels go on to check their web form part.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (!generatorManagerGuid.HasValue)
				return false;

			if ((part as FormDesignerPart).DirtyProperties.Count > 0 || (part as FormDesignerPart).Dirty)
				return true;

			if (!(((FormDesignerPart)part).KBObject is WebPanel))
				return false;

			// A web panel counts as changed when its web form part is dirty or has dirty
			// properties, even if the designer part is not.
			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
				return true;

			return webFormPart.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Genera el código interno del objeto basandose en el formdesigner
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
			BaseCollection<MethodCode> newMethods, deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;

			FormDesignerPart.UpdateObject((object)this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
		}
		
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Snapshot of the variables from the last generation; the type-specific branch
			// replaces it through ref, and the result is stored back on the root together with the
			// events list.
			List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			List<string> lastEvents = null;

			// Dispatch by object type; other object types get null collections and a null events
			// list, and UpdateInformationOfGeneratedItems still runs for them.
			if (((FormDesignerPart)part).KBObject is WebPanel)
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if (((FormDesignerPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else
			{
				newVariables = null;
				sameVariables = null;
				deleteVariables = null;
				newMethods = null;
				deleteMethods = null;
				sameMethods = null;
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Web panel order: variables, then the web form, which collects the control names,
			// then rules, then events, which need the same and deleted controls from the form pass
			// and the same and deleted variables.
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateWebForm((FormDesignerPart)part);
			GenerateRules((FormDesignerPart)part);
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			// On a validation failure the control tracking is cleared and a ValidationException
			// carrying the messages is thrown, so the code after UpdateObject in
			// GenerateObjectContent does not run.
			OutputMessages output = new OutputMessages();
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), output);
			}
		}

		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Starts from the events recorded at the last generation; the generator updates this
			// list by ref to the current set.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> code;
			// The generator works on the events part's current source, using the variable and
			// control differences to produce the new, deleted and kept methods and the complete
			// code as fragments.
			Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out code);
			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment fragment in code)
				{
					if (fragment is MethodCode)
					{
						MethodCode method = (MethodCode)fragment;
						// Only methods with a definition marked User visibility are passed to
						// handlers; other fragments are written unchanged.
						if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
							part.OnBeforeSaveUserMethod(part, args);
							method.Source = args.Str_Source;
						}
					}
				}
			}

			// The events source is rebuilt from every fragment, one AppendLine each, and replaces
			// the whole part source; OnInvalidate is then called on the events part.
			StringBuilder source = new StringBuilder();
			foreach (CodeFragment fragment in code)
			{
				source.AppendLine(fragment.ToString());
			}
			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = source.ToString();
			eventsPart.OnInvalidate();
		}

		/// <summary>
		/// Generated rules live in a named slot inside the rules source. Existing slot content is
		/// replaced only when it differs, so Dirty is set only on a real change; a missing slot is
		/// added at the start; a null result removes an existing slot.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string getGenerateRules = Generator.Generator.GenerateRules((object)formDesignerPart);
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string rulesSource = rulesPart.Source;
			string slotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

			if (getGenerateRules != null)
			{
				if (FixedSlotHelper.HasSlot(slotName, rulesSource))
				{
					if (FixedSlotHelper.GetSlotContent(slotName, rulesSource) != getGenerateRules)
					{
						rulesPart.Source = FixedSlotHelper.ReplaceSlot(slotName, rulesSource, getGenerateRules);
						rulesPart.Dirty = true;
					}
				}
				else
				{
					rulesPart.Source = FixedSlotHelper.AddSlotAtStart(slotName, rulesSource, getGenerateRules);
					rulesPart.Dirty = true;
				}
			}
			else if (FixedSlotHelper.HasSlot(slotName, rulesSource))
			{
				rulesPart.Source = FixedSlotHelper.RemoveSlot(slotName, rulesSource);
				rulesPart.Dirty = true;
			}
		}	

		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// lastVariables is updated by ref and also returned, so callers that assign the return
			// value get the new list.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Tracking brackets the form generation, so each control name resolved inside
			// GenerateWebForm goes through BeforeReturnGetControlNameFromId into the new, same and
			// delete lists.
			part.StartCollectControls();
			Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}

		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Taken from the SDPanel property, so in the UI an open editor's copy is the one that
			// receives the new panel data.
			GarmeLin.WorkWithDevices.Objects.SDPanel p = ((FormDesignerPart)part).SDPanel as GarmeLin.WorkWithDevices.Objects.SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart variablesPart = p.GetPart() as VariablesPart;

			// Read before the layout pass, from the events stored at the last generation, and
			// updated by ref in GenerateEvents.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The layout string is produced inside the control-tracking pass, so its control names
			// feed the same and delete lists used to generate events.
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> code;
			// Events are generated against the source of a virtual events part built over the
			// panel, rather than an EventsPart.
			GarmeLin.WorkWithDevices.Parts.VirtualEventsPart virtualEvents = new GarmeLin.WorkWithDevices.Parts.VirtualEventsPart(((FormDesignerPart)part).KBObject);
			Generator.Generator.GenerateEvents(part, virtualEvents.Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out code);

			if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment fragment in code)
				{
					MethodCode method = fragment as MethodCode;

					if (null != method && null != method.MethodDefAttribute)
					{
						if (method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
							((FormDesignerPart)part).OnBeforeSaveUserMethod(part, args);
							method.Source = args.Str_Source;
						}
					}
				}
			}

			// All fragments, including any bodies replaced by handlers, are joined one per line
			// before indenting.
			StringBuilder eventStrBuilder = new StringBuilder();
			foreach (CodeFragment fragment in code)
			{
				eventStrBuilder.AppendLine(fragment.ToString());
			}

			// Variables XML, indented events, an empty conditions value and the virtual rules
			// source become escaped attributes of a detail element whose body is the raw layout.
			// SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities so the
			// attribute values stay well formed; the layout must already be XML for LoadXml to
			// succeed.
			string xmlVariables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			StringBuilder events = new StringBuilder();
			events.Append("<detail variables=\"");
			events.Append(SecurityElement.Escape(xmlVariables));
			events.Append("\" events=\"");
			events.Append(SecurityElement.Escape(EventCodeIndenter.IndentEventCode(eventStrBuilder.ToString())));
			events.Append("\" conditions=\"");
			events.Append(SecurityElement.Escape(conditions));
			events.Append("\" rules=\"");
			events.Append(SecurityElement.Escape(p.Parts.Get<VirtualRulesPart>().Source));
			events.Append("\">");
			events.Append(layout);
			events.Append("</detail>");

			XmlDocument xml = new XmlDocument();
			xml.LoadXml(events.ToString());
			p.PatternPart.PanelElement.FromXml(xml.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
			((FormDesignerPart)part).KBObject.Validate();

			// In the UI, the first VirtualLayoutPart of an open editor for this panel is marked
			// dirty after the panel element is rebuilt.
			if (Connector.EnvironmentType == EnvironmentType.UI)
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument(p, out document))
				{
					foreach (IGxDocumentPart part_layout in document.GetDocumentParts())
					{
						if (part_layout.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
						{
							part_layout.Dirty = true;
							break;
						}
					}
				}
			}

			// Same failure handling as for web panels: tracking cleared, then a
			// ValidationException with the messages.
			OutputMessages output = new OutputMessages();
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), output);
			}
		}

		/// <summary>
		/// Every node first updates the properties it uses in the generator; then the root stores
		/// the variables, events and controls that the next generation compares against. After
		/// EndCollectControls, _lastControls holds the list from this pass.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(this._lastControls);
		}

		/// <summary>
		/// _lastControls is kept so UpdateInformationOfGeneratedItems can still store it after
		/// tracking is released.
		/// </summary>
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_sameControls = null;
			_newLastControls = null;
			_deleteControls = null;
		}

		/// <summary>
		/// Must follow StartCollectControls: names still left in _lastControls were never matched,
		/// so they count as deleted, and the list from this pass becomes the new last list.
		/// </summary>
		private void EndCollectControls()
		{
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
			_insideWebFormGenerator = false;
		}

		private bool RuningFormGenerator
		{ get { return _insideWebFormGenerator; } }

		/// <summary>
		/// Example: last = [btnA, btnB]; during the pass btnA comes back named btnA2 and btnC
		/// appears. Then same = {btnA: btnA2}, new = [btnC], newLast = [btnA2, btnC], and
		/// EndCollectControls makes delete = [btnB].
		/// </summary>
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;

			_newControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string> ();
			_deleteControls = new BaseCollection<string>();
			_newLastControls = new List<string>();
			_lastControls = RootElement.LastGeneratedControls();

		}


		/// <summary>
		/// Called as control names are resolved; ignored outside a pass and for controls of
		/// Internal visibility. A match is made on the old name and removed from _lastControls, so
		/// a second control with the same old name counts as new.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (!RuningFormGenerator)
				return;

			if (controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.Internal)
				return;

			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
				_newControls.Add(newName);

			_newLastControls.Add(newName);
		}

		#region Guarda

		/// <summary>
		/// Requires all six collections to be non-null. Names are joined as "first, second, ..." by
		/// appending the first name and then ", name" for each later one. New user methods also get
		/// an info line, with an event or subroutine position when the events part exists. Renames
		/// are listed only when the names differ, and each non-empty group is printed with a count
		/// header followed by a blank line.
		/// </summary>
		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			CommonServices.Output.AddLine(LanviRa.Resources.Messages.Success);
			StringBuilder variables = new StringBuilder();
			if (newVariables.Count > 0)
			{
				newVariables.FindAll(delegate(FormVariable formVariable) { return true; });
				variables.Append(newVariables[0].Variable.Name);
			}

			for (int count = 1; count < newVariables.Count; count++)
				variables.AppendFormat(", {0}", newVariables[count].Variable.Name);

			StringBuilder deleteVariablesStr = new StringBuilder();
			if (deleteVariables.Count > 0)
				deleteVariablesStr.Append(deleteVariables[0].Variable.Name);

			for (int count = 1; count < deleteVariables.Count; count++)
				deleteVariablesStr.AppendFormat(", {0}", deleteVariables[count].Variable.Name);

			OutputMessages renamedVariables = new OutputMessages();
			foreach (FormVariable var in sameVariables)
			{
				if (var.ReplacedFormVariable.Variable.Name != var.Variable.Name)
				{
					renamedVariables.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableRenamedLine, var.ReplacedFormVariable.Variable.Name, var.Variable.Name), MessageLevel.Info));
				}
			}

			OutputMessages modifiedControls = new OutputMessages();
			EventsPart ep = this.KBObject.Parts.Get<EventsPart>();

			StringBuilder methods = new StringBuilder();
			if (newMethods.Count > 0)
			{
				// Event-type methods get an EventPosition and any other type a SubroutinePosition,
				// so the message can point to the method in the events part.
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (ep != null)
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Info, new EventPosition(ep, newMethods[0].Name)));
						else
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Info));
					}
					else
					{
						if (ep != null)
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Info, new SubroutinePosition(ep, newMethods[0].Name)));
						else
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Info));
					}
				}
				methods.Append(newMethods[0].Name);
			}

			for (int count = 1; count < newMethods.Count; count++)
			{
				methods.AppendFormat(", {0}", newMethods[count].Name);
				if (newMethods[count].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[count].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (ep != null)
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[count].Name), MessageLevel.Info, new EventPosition(ep, newMethods[count].Name)));
						else
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[count].Name), MessageLevel.Info));
					}
					else
					{
						if (ep != null)
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[count].Name), MessageLevel.Info, new SubroutinePosition(ep, newMethods[count].Name)));
						else
							modifiedControls.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[count].Name), MessageLevel.Info));
					}
				}
			}

			StringBuilder deleteMethodsStr = new StringBuilder();
			if (deleteMethods.Count > 0)
				deleteMethodsStr.Append(deleteMethods[0].Name);

			for (int count = 1; count < deleteMethods.Count; count++)
				deleteMethodsStr.AppendFormat(", {0}", deleteMethods[count].Name);

			OutputMessages renamedMethods = new OutputMessages();
			foreach (ReplaceMethod mtd in sameMethods)
			{
				// The message receives the old and new names and the old and new method types.
				if (mtd.NewMethod.Name != mtd.OldMethod.Name)
					renamedMethods.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MethodRenamedLine, mtd.OldMethod.Name, mtd.NewMethod.Name, mtd.OldMethod.Type, mtd.NewMethod.Type), MessageLevel.Info));
			}

			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Info));
				CommonServices.Output.Add(new OutputError(variables.ToString(), MessageLevel.Info));
				CommonServices.Output.AddLine("");
			}

			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Info));
				CommonServices.Output.Add(new OutputError(deleteVariablesStr.ToString(), MessageLevel.Info));
				CommonServices.Output.AddLine("");
			}

			if (renamedVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedVariables, renamedVariables.Count), MessageLevel.Info));
				CommonServices.Output.AddAll(renamedVariables, false);
				CommonServices.Output.AddLine("");
			}

			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Info));
				CommonServices.Output.Add(new OutputError(methods.ToString(), MessageLevel.Info));
				CommonServices.Output.AddLine("");
			}

			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Info));
				CommonServices.Output.Add(new OutputError(deleteMethodsStr.ToString(), MessageLevel.Info));
				CommonServices.Output.AddLine("");
			}

			if (renamedMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedMethods, renamedMethods.Count), MessageLevel.Info));
				CommonServices.Output.AddAll(renamedMethods, false);
				CommonServices.Output.AddLine("");
			}

			if (modifiedControls.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerUserMethodsToCustomize, modifiedControls.Count), MessageLevel.Info));
				CommonServices.Output.AddAll(modifiedControls, false);
				CommonServices.Output.AddLine("");
			}
		}
		#endregion

		public void UpdateDynamicLayoutSections()
		{
            GeneratorManager.UpdateDynamicLayoutSections(this);
		}

		#region Internal Names

		internal static bool IsValidInternalName(object name)
		{
			return validInternalNameRegexp.IsMatch(name as String);
		}

		/// <summary>
		/// Returns false only when the disregard list holds the name exactly, with a case-sensitive
		/// match; a null list always gives true.
		/// </summary>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			if (disregard != null && disregard.Contains(internalName))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Example: "1my-grid" is invalid, so the leading "1" and the "-" are removed to give
		/// "mygrid" and a warning is written. If disregard holds "MyGrid", which matches ignoring
		/// case, the loop tries "mygrid1", then "mygrid2", and so on.
		/// </summary>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			if (!IsValidInternalName(candidateName))
			{
				string originalName = candidateName;

				// Strip a leading non-letter and every character that is not a letter, digit or underscore
				candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");

				CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, originalName, candidateName));
			}

			// Each suffix is added to the cleaned template, not to the previous attempt, so the
			// tries are "grid1", "grid2" rather than "grid12".
			string candidateNameTemplate = candidateName;
			int count = 0;

			while ((disregard != null) && (disregard.Exists(delegate(string disregardStr) { return string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase); })))
			{
				candidateName = String.Format("{0}{1}", candidateNameTemplate, ++count);
			}

			return candidateName;
		}


		
		/// <summary>
		/// The names of all other nodes form the disregard list, so the node's own current name
		/// does not force a suffix; the result is written through SilentSetPropertyValue.
		/// </summary>
		public void SetNewInternalName(BaseDesignerNode n)
		{
			BaseDesignerNodeCollection nodes = GetNodesCollection(true);
			List<string> internalNames = new List<string>();

			foreach (BaseDesignerNode node in nodes)
			{
				// Except for the current node, build up the list .
				if (node != n)
				{
					internalNames.Add(node.InternalName);
				}
			}

			n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, internalNames));
		}

		#endregion

		#region IOptionalPart Members

		/// <summary>
		/// When the import carries a Data child, the object is removed from importedWebPanels, so
		/// OnSaveKBObject regenerates it instead of releasing it. The rest repeats the
		/// DeserializeData upgrade path with the ImportExport format and true as the adapter flag,
		/// and marks the part dirty.
		/// </summary>
		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			XPathNodeIterator dataList = ((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI);
			if (dataList.Count > 0 && importedWebPanels != null && importedWebPanels.Contains(((KBObjectPart)formDesignerPart).KBObject.Guid))
			{
				importedWebPanels.Remove(((KBObjectPart)formDesignerPart).KBObject.Guid);
			}

			// MoveToChild moves the navigator itself, so its XML text after this call is the Data
			// element that gets loaded.
			if (((System.Xml.XPath.XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element) && ((System.Xml.XPath.XPathNavigator)partNavigator).Name == "Data")
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(partNavigator.ToString());
				XmlElement rootElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
				if (rootElement.GetAttribute("GeneratorId") != null)
				{
					XmlAttribute generatorManagerGuidAttribute = rootElement.GetAttributeNode("GeneratorId");
					((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(generatorManagerGuidAttribute.Value);
					Version generatorVersion = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
					XmlAttribute generatorVersionAttribute = rootElement.GetAttributeNode("GeneratorVersion");
					Version dataVersion = (generatorVersionAttribute == null) ? new Version("10.8.1.6") : new Version(generatorVersionAttribute.Value);
					IFormDesignerVersionAdapter adapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();

					if (adapter != null && dataVersion < generatorVersion)
					{
						adapter.ConvertBeforeRead(xmlDocument, dataVersion, generatorVersion);
						rootElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
					}

					((FormDesignerPart)formDesignerPart).DeserializeDataFrom(rootElement, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);
					if (adapter != null && dataVersion < generatorVersion)
					{
						adapter.ConvertAfterRead((FormDesignerPart)formDesignerPart, xmlDocument, dataVersion, generatorVersion, true);
					}

					((Entity)formDesignerPart).Dirty = true;
					return;
				}

				((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
			}
		}

		#endregion

		/// <summary>
		/// Internal names of every node in the tree, root included, in collection order.
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			List<string> list = new List<string>();
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				list.Add(node.InternalName);
			}

			return list;
		}

		/// <summary>
		/// Only nodes with a non-empty InternalNameUsedInGenerator contribute.
		/// </summary>
		internal List<string> GetAllNamesUsedInGeneraor()
		{
			List<string> list = new List<string>();
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				if (!String.IsNullOrEmpty(node.InternalNameUsedInGenerator))
				{
					list.Add(node.InternalNameUsedInGenerator);
				}
			}

			return list;
		}

		/// <summary>
		/// Scans every entity of this part type, keeps those whose owning object has the manager's
		/// generated object type, loads each as a web panel or SD panel, and yields only objects
		/// whose part is bound to genGuid. Entities without a compound key, objects that fail to
		/// load and unbound parts are skipped.
		/// </summary>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			IGeneratorManager gm = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey k = model.GetCompoundKey(entity.Key);
				if (k == null)
					continue;

				if (k.Type != gm.GetGeneratedObjectGuid())
					continue;

				KBObject obj;
				if (k.Type == ObjClass.WebPanel)
					obj = KBObject.Get(model, k);
				else
					obj = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, k.Id);

				if (obj == null)
					continue;

				FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
				if (part == null)
					continue;

				Guid? partGenGuid = part.GeneratorManagerGuid;
				if (!partGenGuid.HasValue)
					continue;

				if (partGenGuid.Value == genGuid)
				{
					//La parte es del generador solicitado!
					yield return obj;
				}
			}
		}

		public override IEnumerable<EntityReference> GetPartReferences()
		{
			var referenceList = new List<EntityReference>(base.GetPartReferences());
            
            // Node references to other KB objects are added only when the bound generator produces
            // web panels; otherwise only the base references are returned.
            if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
            {
                foreach (BaseDesignerNode node in GetNodesCollection(true))
                {
                    referenceList.AddRange(node.GetKBObjectReferences());
                }
            }
            return referenceList;
		}


		/// <summary>
		/// Export counterpart of Import. When a generator is bound it writes a Data element holding
		/// an indented FormDesignerData string with the same attributes as SerializeData but in
		/// ImportExport format; it returns false and writes nothing when unbound.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public KmwFormDesignerPartSerializer() { }

			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;
				if (part.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");

					XmlDocument xmldoc = new XmlDocument();
					XmlElement xmlelem = xmldoc.CreateElement("FormDesignerData");

					part.SerializeDataTo(xmlelem, SerializationFormat.ImportExport);
					xmldoc.AppendChild(xmlelem);

					XmlAttribute xmlAttribute;
					xmlAttribute = xmldoc.CreateAttribute("GeneratorId");
					xmlAttribute.Value = part.GeneratorManager.Id.ToString("D");
					xmlelem.Attributes.Append(xmlAttribute);

					xmlAttribute = xmldoc.CreateAttribute("GeneratorVersion");
					xmlAttribute.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
					xmlelem.Attributes.Append(xmlAttribute);

					string s = string.Empty;
					using (StringWriter sw = new StringWriter()) {
						// Both writers are disposed by the using blocks, and the string is read
						// from the StringWriter after Save completes.
						using (XmlTextWriter tx = new XmlTextWriter(sw)) {
							tx.Formatting = Formatting.Indented;
							xmldoc.Save(tx);
							s = sw.ToString();
						}
					}

					writer.WriteValue(KmwElementType.XmlData, null, s);
					writer.WriteEndElement();
					return true;
				}

				return false;
			}
		}
	}
}
