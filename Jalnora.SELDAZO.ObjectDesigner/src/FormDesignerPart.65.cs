/*
 * Stores a form designer's node tree as a part of a web panel or SD panel object, saves it as XML
 * tagged with the generator's id and version, and rebuilds the owning object's variables, form,
 * rules, events and layout from that tree when the object is saved. The generator manager is found
 * again from a stored Guid, so most members need that Guid to be set, and the root node is created
 * by that manager. On save, OnSaveKBObject drives UpdateObject, which picks a path by object kind,
 * tracks control renames through StartCollectControls, BeforeReturnGetControlNameFromId and
 * EndCollectControls, and stores the last generated names on the root node so the next save can
 * compare against them. Import and the nested Kmw serializer pass the same XML, as text inside a
 * Data element, in both directions, and a version adapter rewrites older data as it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Core;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Properties;
using Artech.Common.Framework.IO;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Dependency;
using Artech.Common.Framework.References;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Coordinates;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.Undo;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.VisualElement;
using Jalnora.SELDAZO.ObjectDesigner.Operation;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;


using Artech.Common.Location;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.UserControl;
using System.Text.RegularExpressions;
using System.Security;
using Artech.Genexus.Common.WCFMetadata;
using Artech.Packages.Patterns.Parts;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Location;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Export;
using Jalnora.SELDAZO.Common.Actions;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		/// <summary>
		/// Same value as the Guid attribute on the class; GetObjects uses it to find the entities
		/// that are parts of this type.
		/// </summary>
		public static readonly Guid PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
		internal static readonly SerializationFormat[] FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
		internal static readonly SerializationFormat[] FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
		/// <summary>
		/// An internal name must begin with an ASCII letter and then hold only letters, digits or
		/// underscores, so "btn_1" matches and "1btn" or "my-btn" do not.
		/// </summary>
		private static readonly Regex validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

		/// <summary>
		/// Id of the generator that owns this part. When it is null the part counts as unused (see
		/// ShouldIgnorePart), and GeneratorManager returns null.
		/// </summary>
		private Guid? _GeneratormanagerGuid;
		/// <summary>
		/// Top of the designer node tree. SetGeneratorManager or deserialization replaces it, and
		/// ReleaseObject clears it.
		/// </summary>
		private BaseDesignerRootNode _RootNode;

		/// <summary>
		/// True only between StartCollectControls and EndCollectControls; outside that window
		/// BeforeReturnGetControlNameFromId records nothing.
		/// </summary>
		private bool _insideWebFormGenerator;
		/// <summary>
		/// Names the generator reported during the current collection that were not in the previous
		/// generation's control list.
		/// </summary>
		private BaseCollection<string> _newControls;
		/// <summary>
		/// Filled by EndCollectControls with the previous control names that were never reported
		/// again, so the event generator can drop their code.
		/// </summary>
		private BaseCollection<string> _deleteControls;
		/// <summary>
		/// Maps a control's previous name to its name in the current generation, for every control
		/// that was generated both times.
		/// </summary>
		private Dictionary<string, string> _sameControls;
		/// <summary>
		/// Control names from the last generation. During collection, matched names are removed
		/// from it; afterwards it holds the new list and is saved on the root node by
		/// UpdateInformationOfGeneratedItems.
		/// </summary>
		private List<string> _lastControls;
		/// <summary>
		/// Every non-internal control name reported during the current collection, in report order;
		/// it becomes _lastControls when collection ends.
		/// </summary>
		private List<string> _newLastControls;

		/// <summary>
		/// Raised by OnMetadataChanged after the part has already been marked as changed in
		/// content.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

		/// <summary>
		/// Raised once for each generated user-visible method before the events source is built; a
		/// handler can replace the method body through Str_Source.
		/// </summary>
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}

		/// <summary>
		/// Forces the stored data to load first, so the answer depends on the saved generator id
		/// and not on a part that has not yet been read.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDeserialization();
			return !_GeneratormanagerGuid.HasValue;
		}

		/// <summary>
		/// Returns the part to a fresh state with no tree and no generator. OnSaveKBObject uses
		/// this for imported web panels whose import carried no designer data.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			Mode = Jalnora.Common.Mode.Insert;
			((PropertiesObject)this).Reset();
		}

		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The Guid is set before the root node is built because the GeneratorManager property
			// below resolves the manager from it. The old tree is thrown away and replaced by an
			// empty root.
			GeneratorManagerGuid = generatorManager.Id;
			Dirty = true;
			_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
		}

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			// Reads settings from the current model, so the result depends on the KB model this
			// part belongs to.
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			// Returns null both when no generator is set and when the manager is not the concrete
			// GeneratorManager type.
			return GeneratorManager as GeneratorManager;
		}

		public IGeneratorManager GeneratorManager
		{
			get
			{
				// The manager is looked up again on every access rather than cached, so changing
				// GeneratorManagerGuid takes effect at once.
				if (GeneratorManagerGuid.HasValue)
					return (IGeneratorManager)GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);

				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return (IGeneratorManagers)(PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked as modified before listeners run, so a handler sees the part as
			// already changed.
			SetModeModified(Entity.Modification.Content, null);

			if (OnMetadataChange != null)
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}

		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// Builds a flat list with the root first, followed by whatever NodesCollection appends
			// (all descendants when recursive is true); with no root the list is empty.
			BaseDesignerNodeCollection nodes = new BaseDesignerNodeCollection();

			if (RootElement != null)
			{
				nodes.Add(RootElement);
				RootElement.NodesCollection(ref nodes, recursive);
			}

			return nodes;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}

		protected override byte[] SerializeData()
		{
			// With no generator the result is an empty XML document, so the saved bytes hold no
			// FormDesignerData and DeserializeData later finds no data element.
			XmlDocument document = new XmlDocument();

			if (GeneratorManager != null)
			{
				XmlElement formDesignerData = document.CreateElement("FormDesignerData");
				SerializeDataTo(formDesignerData, SerializationFormat.Internal);
				document.AppendChild(formDesignerData);

				XmlAttribute generatorId = document.CreateAttribute("GeneratorId");
				// Format "D" writes the Guid as 32 hex digits in hyphenated groups, which new
				// Guid(string) reads back in DeserializeData and Import.
				generatorId.Value = GeneratorManager.Id.ToString("D");
				formDesignerData.Attributes.Append(generatorId);

				XmlAttribute generatorVersion = document.CreateAttribute("GeneratorVersion");
				// The plug-in version is stored so a later load can tell whether the data is older
				// than the installed generator and needs conversion.
				generatorVersion.Value = GetGeneratorManager().GetPlugInVersion().ToString();
				formDesignerData.Attributes.Append(generatorVersion);
			}

			return Jalnora.Common.Helpers.Convert.ToByteArray(document);
		}

		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement == null)
				return false;

			// The child element is named after the root node's full type name, so the saved data
			// records which root class wrote it; the node then writes its own content into it.
			XmlElement rootElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
			RootElement.ToXml(rootElement, format);
			dataElement.AppendChild(rootElement);
			return true;
		}

		protected override void DeserializeData(byte[] data)
		{
			// The data element is copied into a document of its own so the version adapter can
			// rewrite it as a whole; after the rewrite it must be selected again because the old
			// reference may no longer be part of the document.
			XmlElement dataElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.ImportNode(dataElement, true));

			if (dataElement.GetAttribute("GeneratorId") == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			XmlAttribute generatorId = dataElement.GetAttributeNode("GeneratorId");
			GeneratorManagerGuid = new Guid(generatorId.Value);

			Version currentVersion = (GeneratorManager as GeneratorManager).GetPlugInVersion();
			XmlAttribute generatorVersion = dataElement.GetAttributeNode("GeneratorVersion");
			// Data saved without a GeneratorVersion attribute is treated as this fixed version,
			// which lets older data still go through the adapter.
			Version dataVersion = generatorVersion != null ? new Version(generatorVersion.Value) : new Version("10.8.1.6");
			IFormDesignerVersionAdapter versionAdapter = GetGeneratorManager().GetDataVersionAdapter();

			// Conversion only runs when the stored version is lower; for example data at 2.0 read
			// by a 2.1 plug-in is converted, while data at 2.1 or higher is read as it is.
			if (versionAdapter != null && dataVersion < currentVersion)
			{
				versionAdapter.ConvertBeforeRead(document, dataVersion, currentVersion);
				dataElement = (XmlElement)document.SelectSingleNode("FormDesignerData");
			}

			// The tree is rebuilt from the possibly converted element; the adapter's after-read
			// step then works on the finished nodes. Its last argument is false here and true in
			// Import.
			DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

			if (versionAdapter != null && dataVersion < currentVersion)
				versionAdapter.ConvertAfterRead(this, document, dataVersion, currentVersion, false);
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Returns false, leaving the current tree as it is, when there is no data or the data
			// element has no child to read a root node from.
			if (dataElement == null || dataElement.FirstChild == null)
				return false;

			using (new ScopedModelObjectCache(CacheOptions.Exclude(KBObject)))
			{
				XmlDocument document = new XmlDocument();
				// Only the first child is read: it is the root-node element that SerializeDataTo
				// appended.
				document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement rootElement = (XmlElement)document.FirstChild;

				if (rootElement == null)
					return false;

				List<string> missingNodes = new List<string>();
				List<string> missingProperties = new List<string>();
				// A new root node is created before reading, so any existing tree is replaced and
				// not merged.
				_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
				RootElement.FromXml(rootElement, SerializationFormat.Internal, ref missingNodes, ref missingProperties, true);
				return true;
			}
		}

		public XPathNavigator CreateNavigator()
		{
			// Lets XPath queries run over the designer node tree; SelectElements and
			// SelectSingleElement go through the same navigator type.
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		public override bool ValidateData(OutputMessages output)
		{
			// The generator check joins with && so it is skipped once validation has failed, while
			// the per-node checks use &= so every node still adds its messages to output.
			bool isValid = base.ValidateData(output);

			if (GeneratorManager != null)
			{
				isValid = isValid && GetGeneratorManager().ValidatePart(this);

				foreach (BaseDesignerNode node in GetNodesCollection(true))
					isValid &= node.ValidateData(output);
			}

			return isValid;
		}

		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			// Key of the model property that holds the installed version of one generator
			// resource, built as the generator id, an underscore, then the resource id.
			return string.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id);
		}

		public KBObject SDPanel
		{
			get
			{
				// Returns null for any owner that is not an SD panel. In the IDE, when the panel
				// is open in an editor, the editor's instance is returned so changes reach the
				// copy the user sees.
				if (!(KBObject is SDPanel))
					return null;

				SDPanel sdPanel = KBObject as SDPanel;
				IGxDocument document;
				if (Connector.EnvironmentType == EnvironmentType.IDE && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
					sdPanel = document.Object as SDPanel;

				return sdPanel;
			}
		}

		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			// Resource import is skipped in server and MSBuild environments and runs only in
			// interactive ones.
			if (Connector.EnvironmentType == EnvironmentType.Server || Connector.EnvironmentType == EnvironmentType.MSBuild)
				return;

			formDesignerPart.GeneratorManager.BeforeImportGeneratorResources(formDesignerPart);

			// Only resources defined for this part's generator are checked.
			IEnumerable<ResourceDefAttribute> resources = formDesignerPart.GeneratorManager.GetResourcesDefinitionAttributes()
				.Where(resource => resource.GeneratorId == formDesignerPart.GeneratorManager.Id);

			foreach (ResourceDefAttribute resource in resources)
			{
				// The version stored in the model is compared with the resource's own version; for
				// example a stored "1.2" against a resource at 1.3 triggers UpdateResourceObjects,
				// while a stored 1.3 or higher does not.
				Version installedVersion = new Version(formDesignerPart.KBObject.Model.GetPropertyValue<string>(formDesignerPart.GetResourcePropertyName(resource)));
				if (installedVersion < resource.Version)
					formDesignerPart.GeneratorManager.UpdateResourceObjects(formDesignerPart.Model, resource);
			}
		}

		internal static void OnSaveKBObject(object part, BaseCollection<Guid> importedWebPanels)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			// An imported web panel still in this list had no designer data in its import (Import
			// removes it when there is data), so its designer state is dropped and nothing is
			// generated.
			if (importedWebPanels != null && importedWebPanels.Contains(formDesignerPart.KBObject.Guid))
			{
				formDesignerPart.ReleaseObject();
				return;
			}

			// Generation stops here when there is no generator or nothing has changed, and also
			// before the authorization check and any output.
			if (!ShouldUpdateObjectContents(part))
				return;

			int errorCode = 0;
			string errorMessage = string.Empty;
			// Without authorization for this generator and model, a notice is shown and the save
			// goes on without regenerating the object.
			if (!HelperPol.CheckAuthorization(formDesignerPart.GeneratorManager.Id, formDesignerPart.Model, out errorCode, out errorMessage))
			{
				HelperPol.ShowNotAuthorizedToUseLanviRa(formDesignerPart.GeneratorManager, errorMessage);
				return;
			}

			ImportGeneratorResources(part);
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Show();
			CommonServices.Output.AddText(string.Format(Messages.ObjectDesignerUpdatingObject, formDesignerPart.KBObject.QualifiedName.ToString()));

			// A dynamic layout root's version number is raised only when the designer part itself
			// changed, not when only the web form changed.
			if (formDesignerPart.Dirty || formDesignerPart.DirtyProperties.Count > 0)
			{
				if (formDesignerPart.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					(formDesignerPart.RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
			}

			BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
			BaseCollection<MethodCode> newMethods, deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;
			// Creates variables, form, rules and events and updates the owner; a validation
			// failure inside throws ValidationException, so the messages, release and
			// AfterGenerateObject below are skipped.
			UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
			formDesignerPart.ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
			// Control tracking is released only after UpdateObject has stored _lastControls on the
			// root node; release keeps _lastControls itself.
			formDesignerPart.ReleaseCollectControls();
			(formDesignerPart.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject(formDesignerPart);
		}

		internal static void AfterSaveKBObject(object part)
		{
			// Lets the generator run its own steps after the owning object is saved; this needs a
			// generator manager of the concrete GeneratorManager type.
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
			(formDesignerPart.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject(formDesignerPart);
		}

		private static bool ShouldUpdateObjectContents(object part)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			// A part with no generator never triggers generation.
			if (!formDesignerPart.GeneratorManagerGuid.HasValue)
				return false;

			if (formDesignerPart.Dirty || formDesignerPart.DirtyProperties.Count > 0)
				return true;

			// For a web panel, edits made directly to the web form also trigger regeneration so
			// the form can be rebuilt from the designer tree; other owners need the designer part
			// itself to be changed.
			if (!(formDesignerPart.KBObject is WebPanel))
				return false;

			WebFormPart webFormPart = formDesignerPart.KBObject.Parts.Get<WebFormPart>();
			return webFormPart.Dirty || webFormPart.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Public entry that regenerates without writing the summary to output; the change lists it
		/// gets back are dropped.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
			BaseCollection<MethodCode> newMethods, deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;
			UpdateObject(this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
		}

		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			// Every out value starts as null, so an owner that is neither a WebPanel nor an
			// SDPanel leaves them null.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// The previous generation's variable names; the per-kind path replaces them with the
			// new list through ref.
			List<string> lastVariables = formDesignerPart.RootElement.LastGeneratedVariables();
			List<string> lastEvents = null;

			if (formDesignerPart.KBObject is WebPanel)
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if (formDesignerPart.KBObject is SDPanel)
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			// Saves the new variable, event and control names and each node's generator-used
			// properties, so the next save can compare against them.
			formDesignerPart.UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			// Variables come first, because the event step needs the deleted and kept variables to
			// adjust event code.
			lastVariables = GenerateVariables(formDesignerPart, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			// The form must be generated before events: it fills _sameControls and
			// _deleteControls, which GenerateEvents passes on for renamed and removed controls.
			GenerateWebForm(formDesignerPart);
			GenerateRules(formDesignerPart);
			GenerateEvents(formDesignerPart, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages validationMessages = new OutputMessages();
			// Validation failure clears the control tracking and throws, so the caller shows no
			// summary for this save.
			if (!formDesignerPart.KBObject.Validate(validationMessages))
			{
				formDesignerPart.ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.FormDesignerValidationError, formDesignerPart.KBObject.Name), validationMessages);
			}
		}

		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Starts from the event names of the last generation; the generator updates the list
			// through ref and it is stored later by UpdateInformationOfGeneratedItems.
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> codeFragments;
			// The current events source is passed in so the generator can keep, rename or drop
			// existing methods; codeFragments is the full new content in order.
			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					MethodCode methodCode = codeFragment as MethodCode;
					// Only methods with a definition whose visibility is User are offered to
					// handlers; other fragments are written as generated.
					if (methodCode != null && methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
					{
						UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
						part.OnBeforeSaveUserMethod(part, args);
						methodCode.Source = args.Str_Source;
					}
				}
			}

			// The whole events source is replaced by the fragments joined line by line, so text
			// outside the fragments does not remain.
			StringBuilder source = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
				source.AppendLine(codeFragment.ToString());

			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = source.ToString();
			// Invalidation after assigning Source lets the part refresh any state derived from the
			// old text.
			eventsPart.OnInvalidate();
		}

		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			// A null result means this generator has no rules to write.
			string rules = Generator.Generator.GenerateRules(formDesignerPart);
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string source = rulesPart.Source;
			string slotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

			// Three cases follow: no rules removes an existing slot; rules with no slot add one at
			// the start of the source; rules differing from the slot content replace it. Dirty is
			// set only when the source actually changes.
			if (rules == null)
			{
				if (FixedSlotHelper.HasSlot(slotName, source))
				{
					rulesPart.Source = FixedSlotHelper.RemoveSlot(slotName, source);
					rulesPart.Dirty = true;
				}
			}
			else if (!FixedSlotHelper.HasSlot(slotName, source))
			{
				rulesPart.Source = FixedSlotHelper.AddSlotAtStart(slotName, source, rules);
				rulesPart.Dirty = true;
			}
			else if (FixedSlotHelper.GetSlotContent(slotName, source) != rules)
			{
				rulesPart.Source = FixedSlotHelper.ReplaceSlot(slotName, source, rules);
				rulesPart.Dirty = true;
			}
		}

		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// Returns the new list of generated variable names so the caller can store it for the
			// next comparison.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		public static void GenerateWebForm(FormDesignerPart part)
		{
			// The form generator reports each control name through
			// BeforeReturnGetControlNameFromId while collection is active; EndCollectControls then
			// settles which names were removed.
			part.StartCollectControls();
			Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}

		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
			// Uses the editor's instance when the panel is open, so the layout is written to the
			// copy being edited.
			SDPanel sdPanel = formDesignerPart.SDPanel as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(formDesignerPart, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sdPanel.Parts.Get<VariablesPart>();
			lastEvents = formDesignerPart.RootElement.LastGeneratedEvents();

			formDesignerPart.StartCollectControls();
			// Building the layout reports control names just as the web form generator does, so
			// the call sits inside the collection window.
			string layout = ((ISDRootLayoutGenerator)formDesignerPart.RootElement).GetLayout();
			formDesignerPart.EndCollectControls();

			BaseCollection<CodeFragment> codeFragments;
			// Events come from a virtual events part of the panel and are not written back to a
			// part here; the joined code goes into the detail element below.
			Generator.Generator.GenerateEvents(formDesignerPart, new VirtualEventsPart(formDesignerPart.KBObject).Source, sameVariables, deleteVariables, formDesignerPart._sameControls, formDesignerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			if (formDesignerPart.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					MethodCode methodCode = codeFragment as MethodCode;
					if (methodCode != null && methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
					{
						UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
						formDesignerPart.OnBeforeSaveUserMethod(formDesignerPart, args);
						methodCode.Source = args.Str_Source;
					}
				}
			}

			StringBuilder events = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
				events.AppendLine(codeFragment.ToString());

			// The panel's variables are turned into XML text so they can be placed in an attribute
			// of the detail element.
			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			StringBuilder detail = new StringBuilder();
			// Builds a detail element whose variables, events, conditions and rules are escaped
			// into attributes, with the layout markup added unescaped as its content; conditions
			// are empty here.
			detail.Append("<detail variables=\"");
			detail.Append(SecurityElement.Escape(variables));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape(EventCodeIndenter.IndentEventCode(events.ToString())));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			detail.Append(layout);
			detail.Append("</detail>");

			XmlDocument document = new XmlDocument();
			document.LoadXml(detail.ToString());
			// Loading the detail element into the panel's pattern element, in import-export
			// format, is what writes the generated panel into the object.
			sdPanel.PatternPart.PanelElement.FromXml(document.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.ImportExport);

			formDesignerPart.KBObject.Validate();

			IGxDocument openDocument;
			// When the panel is open in the IDE, its first layout document part is marked dirty so
			// the editor treats the layout as changed.
			if (Connector.EnvironmentType == EnvironmentType.IDE && UIServices.DocumentManager.IsOpenDocument(sdPanel, out openDocument))
			{
				foreach (IGxDocumentPart documentPart in openDocument.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.Dirty = true;
						break;
					}
				}
			}

			OutputMessages validationMessages = new OutputMessages();
			// As for web panels, a failed validation clears the control tracking and throws with
			// the collected messages.
			if (!formDesignerPart.KBObject.Validate(validationMessages))
			{
				formDesignerPart.ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.FormDesignerValidationError, formDesignerPart.KBObject.Name), validationMessages);
			}
		}

		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Each node first records which of its properties the generator used, then the root
			// stores the name lists for the next save.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
				node.UpdatePropertiesUsedInGenerator();

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			// Relies on _lastControls holding the list set by EndCollectControls, which is why
			// ReleaseCollectControls leaves that field set.
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		private void ReleaseCollectControls()
		{
			// _lastControls is kept so it can still be stored; the other tracking collections are
			// set to null.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		private void EndCollectControls()
		{
			// Names still in _lastControls were never reported again, so they count as deleted.
			// For example, previous [a, b] with reports a→a2 and c leaves b, giving deleted [b],
			// same {a: a2}, new [c], and the next list [a2, c].
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			get { return _insideWebFormGenerator; }
		}

		/// <summary>
		/// Starts a fresh collection round from the control names saved on the root node after the
		/// previous generation.
		/// </summary>
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls made outside a collection window are ignored, so name lookups done for other
			// reasons do not change the tracking.
			if (!RuningFormGenerator)
				return;

			// Internal controls are not tracked at all, so they never appear as new, same or
			// deleted.
			if (controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.Internal)
				return;

			// A known previous name is moved into the rename map and removed from the pending
			// list, so it is not treated as deleted when collection ends.
			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}

			_newLastControls.Add(newName);
		}

		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			// Expects non-null lists from UpdateObject. Each section below is written only when
			// its count is above zero.
			CommonServices.Output.AddLine(Messages.Success);

			string newVariableNames = string.Join(", ", newVariables.Select(formVariable => formVariable.Variable.Name));
			string deleteVariableNames = string.Join(", ", deleteVariables.Select(formVariable => formVariable.Variable.Name));

			OutputMessages renamedVariables = new OutputMessages();
			foreach (FormVariable formVariable in sameVariables)
			{
				// Kept variables are reported as renamed only when the new name differs from the
				// one they replaced.
				if (formVariable.ReplacedFormVariable.Variable.Name != formVariable.Variable.Name)
					renamedVariables.Add(new OutputError(string.Format(Messages.VariableRenamedLine, formVariable.ReplacedFormVariable.Variable.Name, formVariable.Variable.Name), MessageLevel.Information));
			}

			OutputMessages userMethods = new OutputMessages();
			EventsPart eventsPart = KBObject.Parts.Get<EventsPart>();
			foreach (MethodCode method in newMethods)
			{
				// Only user-visible new methods are listed for the user to fill in, each linked to
				// its event or subroutine position when an events part exists.
				if (method.MethodDefAttribute.MethodVisibilityType != MethodVisibilityType_Enum.User)
					continue;

				bool isEvent = method.MethodDefAttribute.MethodType == MethodType_Enum.Event;
				string text = string.Format(isEvent ? Messages.FormDesignerNewUserEvent : Messages.FormDesignerNewUserSubroutine, method.Name);

				if (eventsPart != null)
				{
					IPosition position = isEvent ? (IPosition)new EventPosition(eventsPart, method.Name) : new SubroutinePosition(eventsPart, method.Name);
					userMethods.Add(new OutputError(text, MessageLevel.Information, new IPosition[] { position }));
				}
				else
				{
					userMethods.Add(new OutputError(text, MessageLevel.Information));
				}
			}

			string newMethodNames = string.Join(", ", newMethods.Select(method => method.Name));
			string deleteMethodNames = string.Join(", ", deleteMethods.Select(method => method.Name));

			OutputMessages renamedMethods = new OutputMessages();
			foreach (ReplaceMethod replaceMethod in sameMethods)
			{
				// A replaced method is reported only when its name changed; the message also
				// carries the old and new method types.
				if (replaceMethod.NewMethod.Name != replaceMethod.OldMethod.Name)
					renamedMethods.Add(new OutputError(string.Format(Messages.MethodRenamedLine, replaceMethod.OldMethod.Name, replaceMethod.NewMethod.Name, replaceMethod.OldMethod.Type, replaceMethod.NewMethod.Type), MessageLevel.Information));
			}

			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Information));
				CommonServices.Output.Add(new OutputError(newVariableNames, MessageLevel.Information));
				CommonServices.Output.AddLine("");
			}

			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Information));
				CommonServices.Output.Add(new OutputError(deleteVariableNames, MessageLevel.Information));
				CommonServices.Output.AddLine("");
			}

			if (renamedVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedVariables, renamedVariables.Count), MessageLevel.Information));
				CommonServices.Output.AddAll(renamedVariables, false);
				CommonServices.Output.AddLine("");
			}

			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Information));
				CommonServices.Output.Add(new OutputError(newMethodNames, MessageLevel.Information));
				CommonServices.Output.AddLine("");
			}

			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Information));
				CommonServices.Output.Add(new OutputError(deleteMethodNames, MessageLevel.Information));
				CommonServices.Output.AddLine("");
			}

			if (renamedMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedMethods, renamedMethods.Count), MessageLevel.Information));
				CommonServices.Output.AddAll(renamedMethods, false);
				CommonServices.Output.AddLine("");
			}

			if (userMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerUserMethodsToCustomize, userMethods.Count), MessageLevel.Information));
				CommonServices.Output.AddAll(userMethods, false);
				CommonServices.Output.AddLine("");
			}
		}

		public void UpdateDynamicLayoutSections()
		{
			GeneratorManager.UpdateDynamicLayoutSections(this);
		}

		/// <summary>
		/// Takes an object and casts it to string, so the value must be a string.
		/// </summary>
		internal static bool IsValidInternalName(object name)
		{
			return validInternalNameRegexp.IsMatch((string)name);
		}

		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			// Returns false only when the name appears in disregard, matched with case; a null
			// list accepts any name.
			return !(disregard != null && disregard.Contains(internalName));
		}

		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			// Invalid characters are removed first, then a warning shows both names. For example
			// "1my-btn" loses the leading "1" and the "-", giving "mybtn".
			if (!IsValidInternalName(candidateName))
			{
				string originalName = candidateName;
				candidateName = Regex.Replace(candidateName, "^[^a-zA-Z]+|[^a-zA-Z0-9_]", "");
				CommonServices.Output.AddWarningLine(string.Format(Messages.FormDesignerInternalNameNotSupported, originalName, candidateName));
			}

			string baseName = candidateName;
			int suffix = 0;

			if (disregard != null)
			{
				// Numbered suffixes are tried, ignoring case, until a free name is found. For
				// example with disregard ["mybtn", "MYBTN1"], "mybtn" gives "mybtn1", which
				// clashes without regard to case, so the result is "mybtn2".
				while (disregard.Exists(disregardStr => string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase)))
					candidateName = string.Format("{0}{1}", baseName, ++suffix);
			}

			return candidateName;
		}

		public void SetNewInternalName(BaseDesignerNode node)
		{
			List<string> usedNames = new List<string>();

			// Compares by reference so only the node itself is left out; another node holding the
			// same name still blocks it.
			foreach (BaseDesignerNode other in GetNodesCollection(true))
			{
				if (!ReferenceEquals(other, node))
					usedNames.Add(other.InternalName);
			}

			// Set silently, so the change does not go through the normal property change path.
			node.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(node.CandidateInternalName, usedNames));
		}

		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			FormDesignerPart part = (FormDesignerPart)formDesignerPart;
			XPathNavigator navigator = (XPathNavigator)partNavigator;

			// Import data that carries a Data child takes this panel out of the list, so
			// OnSaveKBObject later keeps its designer state and does not release it.
			if (navigator.SelectChildren("Data", navigator.BaseURI).Count > 0 && importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
				importedWebPanels.Remove(part.KBObject.Guid);

			// Moves to the first child element and goes on only when it is Data; otherwise the
			// part is left as it was.
			if (!navigator.MoveToChild(XPathNodeType.Element) || navigator.Name != "Data")
				return;

			XmlDocument document = new XmlDocument();
			// The Data element's text value is the XML written by the Kmw serializer below, so it
			// is parsed again as a document.
			document.LoadXml(navigator.ToString());
			XmlElement dataElement = (XmlElement)document.SelectSingleNode("FormDesignerData");

			if (dataElement.GetAttribute("GeneratorId") == null)
			{
				part.GeneratorManagerGuid = null;
				return;
			}

			XmlAttribute generatorId = dataElement.GetAttributeNode("GeneratorId");
			part.GeneratorManagerGuid = new Guid(generatorId.Value);

			Version currentVersion = (part.GeneratorManager as GeneratorManager).GetPlugInVersion();
			XmlAttribute generatorVersion = dataElement.GetAttributeNode("GeneratorVersion");
			// Same fixed fallback version as in DeserializeData when the import has no
			// GeneratorVersion attribute.
			Version dataVersion = generatorVersion != null ? new Version(generatorVersion.Value) : new Version("10.8.1.6");
			IFormDesignerVersionAdapter versionAdapter = part.GetGeneratorManager().GetDataVersionAdapter();

			if (versionAdapter != null && dataVersion < currentVersion)
			{
				versionAdapter.ConvertBeforeRead(document, dataVersion, currentVersion);
				dataElement = (XmlElement)document.SelectSingleNode("FormDesignerData");
			}

			// Rebuilds the tree from the possibly converted element, replacing any existing tree
			// on the part.
			part.DeserializeDataFrom(dataElement, part.GeneratorManager, SerializationFormat.ImportExport);

			if (versionAdapter != null && dataVersion < currentVersion)
				versionAdapter.ConvertAfterRead(part, document, dataVersion, currentVersion, true);

			// Marked dirty so the imported tree is saved and the owner is regenerated on its next
			// save.
			part.Dirty = true;
		}

		internal List<string> GetAllInternalNames()
		{
			List<string> names = new List<string>();

			foreach (BaseDesignerNode node in GetNodesCollection(true))
				names.Add(node.InternalName);

			return names;
		}

		internal List<string> GetAllNamesUsedInGeneraor()
		{
			List<string> names = new List<string>();

			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				// Nodes with no generator name are skipped, so the list can be shorter than the
				// node list.
				if (!string.IsNullOrEmpty(node.InternalNameUsedInGenerator))
					names.Add(node.InternalNameUsedInGenerator);
			}

			return names;
		}

		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			// Resolves the manager from this package directly, not through a part, so the result
			// does not depend on any loaded object.
			IGeneratorManager generatorManager = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			Jalnora.Udm.Framework.Model udmModel = model;

			foreach (Entity entity in udmModel.GetEntitiesByType(PartGuid))
			{
				// The compound key names the owning object; entities whose owner is not of the
				// generator's object type are skipped.
				EntityKey key = udmModel.GetCompoundKey(entity.Key);
				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
					continue;

				// A web panel is loaded by its full key, any other owner as an SD panel by its id.
				KBObject kbObject = key.Type == ObjClass.WebPanel
					? KBObject.Get(model, key)
					: GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
				if (kbObject == null)
					continue;

				FormDesignerPart part = kbObject.Parts.Get<FormDesignerPart>();
				if (part == null)
					continue;

				Guid? partGeneratorGuid = part.GeneratorManagerGuid;
				// Yields lazily, and only objects whose designer part is bound to the requested
				// generator.
				if (partGeneratorGuid.HasValue && partGeneratorGuid.Value == genGuid)
					yield return kbObject;
			}
		}

		public override IEnumerable<EntityReference> GetPartReferences()
		{
			List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

			// Only web panel generators add the KB object references held by the nodes; other
			// owners report just the base references.
			if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in GetNodesCollection(true))
					references.AddRange(node.GetKBObjectReferences());
			}

			return references;
		}

		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart formDesignerPart = container as FormDesignerPart;

				// Returns false and writes nothing when there is no generator, so an export holds
				// no Data element and a later import clears nothing.
				if (formDesignerPart.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");

					XmlDocument document = new XmlDocument();
					XmlElement formDesignerData = document.CreateElement("FormDesignerData");

					// The id and version attributes are added before the tree is written, with the
					// same layout SerializeData uses, so Import can read them back.
					XmlAttribute generatorId = document.CreateAttribute("GeneratorId");
					generatorId.Value = formDesignerPart.GeneratorManager.Id.ToString("D");

					XmlAttribute generatorVersion = document.CreateAttribute("GeneratorVersion");
					generatorVersion.Value = formDesignerPart.GetGeneratorManager().GetPlugInVersion().ToString();

					formDesignerData.Attributes.Append(generatorId);
					formDesignerData.Attributes.Append(generatorVersion);

					formDesignerPart.SerializeDataTo(formDesignerData, SerializationFormat.ImportExport);

					document.AppendChild(formDesignerData);

					string strData = string.Empty;
					// The document is written as indented text and stored as the Data element's
					// section value, which Import reads back with navigator.ToString().
					using (StringWriter stringWriter = new StringWriter())
					{
						using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
						{
							xmlWriter.Formatting = Formatting.Indented;
							document.Save(xmlWriter);
						}

						strData = stringWriter.ToString();
					}

					writer.WriteValue(KmwElementType.Section, null, strData);

					writer.WriteEndElement();

					return true;
				}

				return false;
			}
		}
	}
}
