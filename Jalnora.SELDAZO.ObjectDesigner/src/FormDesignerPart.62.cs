/*
 * Keeps a form designer's node tree on a KB object part, saves it as XML tagged with the id and
 * plug-in version of the generator manager that built it, and on save regenerates the owning web
 * panel or SD panel from that tree. Saving and import both write or read a FormDesignerData
 * element that holds the root node's XML plus GeneratorId and GeneratorVersion attributes. When
 * the stored version is older than the plug-in, reading runs the generator's version adapter
 * before and after the tree is rebuilt. Saving goes through OnSaveKBObject, GenerateObjectContent
 * and UpdateObject, which picks a web panel or SD panel path that generates variables, layout,
 * rules and events, reports the differences and stores what was generated on the root node for the
 * next comparison. Control names are tracked in shared fields that StartCollectControls sets up,
 * BeforeReturnGetControlNameFromId fills while the layout is generated, and EndCollectControls
 * turns into kept, new and deleted sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Location;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6"), Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		/// <summary>
		/// Raised by OnMetadataChanged after the part has been marked as content-modified, so
		/// subscribers receive both the part and the operation that changed it.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		/// <summary>
		/// Raised during event generation once for each generated method whose visibility is User;
		/// a handler may rewrite Str_Source, and that text replaces the method source before the
		/// events are written out.
		/// </summary>
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		#region Serialization Formats
		/// <summary>
		/// Clipboard, import/export and internal formats, listed for reading from XML; the list is
		/// the same as FORMATS_TO_XML.
		/// </summary>
		static SerializationFormat[] FORMATS_FROM_XML =
		{
			SerializationFormat.Clipboard,
			SerializationFormat.ImportExport,
			SerializationFormat.Internal
		};
		static SerializationFormat[] FORMATS_TO_XML =
		{
			SerializationFormat.Clipboard,
			SerializationFormat.ImportExport,
			SerializationFormat.Internal
		};
		#endregion
		#region Properties
		#region PART_GUID
		/// <summary>
		/// Same value as the Guid attribute on the class; GetObjects uses it to find the model
		/// entities that hold this part type.
		/// </summary>
		public static Guid PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
		#endregion
		#region GENERATOR_ID
		/// <summary>
		/// A null value means the part has no generator; serialization, ShouldIgnorePart and
		/// ShouldUpdateObjectContents all test this value.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}
		#endregion
		/// <summary>
		/// EnsureDeserialization runs first, so the answer reflects the saved data even when the
		/// part has not been loaded yet; the method returns true when no generator id was read.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDeserialization();
			return !_GeneratormanagerGuid.HasValue;
		}
		/// <summary>
		/// Drops the tree and the generator id and returns the part to Update mode; OnSaveKBObject
		/// calls this for web panels that were just imported, so they are not regenerated.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			Mode = Mode.Update;
			Reset();
		}
		/// <summary>
		/// The id must be set before CreateRootNode is called, because GeneratorManager resolves
		/// the manager from this id; the new root node replaces any earlier tree.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Id;
			Dirty = true;
			_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
		}
		/// <summary>
		/// Requires a generator id, since GeneratorManager is null without one.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}
		#region GeneratorManagers
		/// <summary>
		/// Returns the IGeneratorManager to generate the Form Designer. 
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				// Resolved from the package registry on every access, so changing
				// GeneratorManagerGuid changes the result at once.
				return GeneratorManagerGuid.HasValue ? GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value) : null;
			}
		}

		/// <summary>
		/// Returns all registered IGeneratorsManagers presents in the package UI.
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			// Looks up the package by Package.Guid and casts it to Package before asking for its
			// registered managers.
			get { return (PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers(); }
		}
		#endregion
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked as modified before the event fires, so handlers already see the
			// part in its modified state.
			SetModeModified(Modification.Content, null);
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// The root node comes first and NodesCollection appends the rest, with all descendants
			// when recursive is true; the collection is empty when there is no tree.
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
		/// <summary>
		/// Devuelve la raiz del arbol de nodos del designer.
		/// </summary>
		public BaseDesignerRootNode RootElement
		{
			get { return _RootNode; }
		}
		#endregion
		#region Serialization
		/// <summary>
		/// Serializa las propiedades de este part
		/// </summary>
		protected override byte[] SerializeData()
		{
			// The document stays empty when there is no generator; DeserializeData then finds no
			// FormDesignerData element and clears the generator id.
			XmlDocument doc = new XmlDocument();
			// With no generator the saved document is empty. That data has no FormDesignerData
			// element, so DeserializeData treats it as a part with no generator.
			if (GeneratorManager != null)
			{
				XmlElement xml = doc.CreateElement("FormDesignerData");
				SerializeDataTo(xml, SerializationFormat.Internal);
				doc.AppendChild(xml);
				XmlAttribute guidNode = doc.CreateAttribute("GeneratorId");
				// The "D" format writes the guid as hyphen-separated hex digits, which
				// DeserializeData and Import read back with new Guid(string).
				guidNode.Value = GeneratorManager.Id.ToString("D");
				xml.Attributes.Append(guidNode);
				XmlAttribute versionNode = doc.CreateAttribute("GeneratorVersion");
				// The current plug-in version is stored so that a later read can compare it and
				// run the version adapter on older data.
				versionNode.Value = GetGeneratorManager().GetPlugInVersion().ToString();
				xml.Attributes.Append(versionNode);
			}
			return Jalnora.Common.Helpers.Convert.ToByteArray(doc);
		}
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				// The child element is named after the root node's full type name, but
				// DeserializeDataFrom reads the first child whatever its name is.
				XmlElement serializedRoot = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
				RootElement.ToXml(serializedRoot, format);
				dataElement.AppendChild(serializedRoot);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Carga las propiedades a partir de XML
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			// Data written without a generator has no FormDesignerData element; that case clears
			// the generator id and leaves the tree untouched.
			XmlElement serializedRoot = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
			if (serializedRoot == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			XmlDocument doc = new XmlDocument();
			// A standalone copy is made so the version adapter can rewrite it without touching the
			// source document.
			doc.AppendChild(doc.ImportNode(serializedRoot, true));
			// Non supported guid in old forms
			if (!serializedRoot.HasAttribute("GeneratorId"))
			{
				GeneratorManagerGuid = null;
				return;
			}
			XmlAttribute guidNode = (XmlAttribute)serializedRoot.GetAttributeNode("GeneratorId");
			// The id must be assigned before the next line, because GeneratorManager resolves the
			// manager from it.
			GeneratorManagerGuid = new Guid(guidNode.Value);
			Version generatorPluginVersion = (GeneratorManager as GeneratorManager).GetPlugInVersion();
			XmlAttribute generatorVersionAttribute = (XmlAttribute)serializedRoot.GetAttributeNode("GeneratorVersion");
			Version generatorFormVersion = generatorVersionAttribute != null ? new Version(generatorVersionAttribute.Value) : new Version("10.8.1.6");
			IFormDesignerVersionAdapter adapter = GetGeneratorManager().GetDataVersionAdapter();
			if (adapter != null && generatorFormVersion < generatorPluginVersion)
			{
				adapter.ConvertBeforeRead(doc, generatorFormVersion, generatorPluginVersion);
				// The element is selected again from the converted copy; without a conversion,
				// reading continues from the original element.
				serializedRoot = (XmlElement)doc.SelectSingleNode("FormDesignerData");
			}
			DeserializeDataFrom(serializedRoot, GeneratorManager, SerializationFormat.Internal);
			if (adapter != null && generatorFormVersion < generatorPluginVersion)
			{
				// The after-read hook runs once the tree is rebuilt and gets false here, where
				// Import passes true.
				adapter.ConvertAfterRead(this, doc, generatorFormVersion, generatorPluginVersion, false);
			}
		}
		/// <summary>
		/// Reads only the first child of the data element; it returns false for a null element or
		/// one without children, and then leaves _RootNode unchanged.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			bool serialized = false;
			if (dataElement != null)
			{
				if (dataElement.FirstChild != null)
				{
					// The scoped cache excludes this part's KB object and is disposed when reading
					// is done.
					using (ScopedModelObjectCache cache = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
					{
						XmlDocument doc = new XmlDocument();

						// The first child is imported into a fresh document, so doc.FirstChild is
						// that element.
						doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
						XmlElement serializedRoot = (XmlElement)doc.FirstChild;
						if (serializedRoot != null)
						{
							// FromXml fills these lists through ref, but they are not used after
							// reading here.
							List<string> lastVariables = new List<string>();
							List<string> lastEvents = new List<string>();
							// A new root from the given manager replaces any existing tree before
							// the XML is read into it.
							_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
							RootElement.FromXml(serializedRoot, format, ref lastVariables, ref lastEvents, true);
							serialized = true;
						}
					}
				}
			}
			return serialized;
		}
		#endregion
		#region ReadDetailsPart
		public XPathNavigator CreateNavigator()
		{
			// The navigator walks the node tree that starts at RootElement, so XPath queries work
			// on designer nodes instead of raw XML.
			return new FormDesignerXPathNavigator(RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}
		#endregion
		#region GetGeneratorManager
		/// <summary>
		/// Returns the GeneratorManager. 
		/// Is null if has not generator.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			// Null when there is no generator id or the resolved manager is not a
			// GeneratorManager.
			return this.GeneratorManager as GeneratorManager;
		}
		#endregion
		#region Validation
		public override bool ValidateData(OutputMessages output)
		{
			// The base checks always run; without a generator their result is returned unchanged.
			bool isValid = base.ValidateData(output);
			if (GeneratorManager == null)
			{
				return isValid;
			}
			// ValidatePart runs only when the base checks passed, while the loop below validates
			// every node regardless, because &= does not short-circuit, so all node messages are
			// collected.
			isValid = isValid && GetGeneratorManager().ValidatePart(this);

			foreach (var node in GetNodesCollection(true))
			{
				isValid &= node.ValidateData(output);
			}
			return isValid;
		}
		#endregion
		#region Resources
		/// <summary>
		/// Obtiene el nombre de la propiedad de versión de los recursos de un generador
		/// </summary>
		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			// Builds the model property name "<generator id>_<resource id>", under which
			// ImportGeneratorResources reads the saved version of each resource.
			return String.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id);
		}
		#endregion
		#region Object handlers
		public KBObject SDPanel
		{
			// Null unless the KB object is an SD panel; in the tool environment the instance from
			// an open editor document is preferred, so its unsaved state is used.
			get
			{
				if (!(KBObject is SDPanel))
				{
					return null;
				}

				SDPanel sdPanel = KBObject as SDPanel;
				if (Connector.EnvironmentType == EnvironmentType.Tool)
				{
					IGxDocument doc;
					if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out doc))
					{
						sdPanel = doc.Object as SDPanel;
					}
				}
				return sdPanel;
			}
		}
		#endregion
		#region Resource Importation
		/// <summary>
		/// Skipped in the server and console environments; otherwise the manager's hook runs first,
		/// then each resource definition that belongs to this generator is checked.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			if (Connector.EnvironmentType == EnvironmentType.Server)
			{
				return;
			}
			if (Connector.EnvironmentType == EnvironmentType.Console)
			{
				return;
			}
			((FormDesignerPart)part).GeneratorManager.BeforeImportGeneratorResources((FormDesignerPart)part);
			foreach (ResourceDefAttribute att in ((FormDesignerPart)part).GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == ((FormDesignerPart)part).GeneratorManager.Id))
			{
				// The saved version string is parsed and compared with the definition's version.
				// Example: saved 1.0 and definition 1.1 make UpdateResourceObjects run, while an
				// equal version does nothing.
				Version savedResourceVersion = new Version(((FormDesignerPart)part).KBObject.Model.GetPropertyValue<string>(((FormDesignerPart)part).GetResourcePropertyName(att)));
				if (savedResourceVersion < att.Version)
				{
					((FormDesignerPart)part).GeneratorManager.UpdateResourceObjects(((FormDesignerPart)part).Model, att);
				}
			}
		}
		#endregion
		#region Generate files
		/// <summary>
		/// Realiza la generación del form designer sobre el objeto.
		/// </summary>
		/// <param name="part">Objeto sobre el que se genera la el FormDesigner</param>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// A web panel imported in this batch is released and not generated, so the imported
			// content is kept as it is.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			// Generation runs only when ShouldUpdateObjectContents finds a generator and some
			// change.
			if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		/// <summary>
		/// Realiza la generación del form designer sobre el objeto.
		/// </summary>
		/// <param name="part">Objeto sobre el que se genera la el FormDesigner</param>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int errorCode = 0;
			string message = string.Empty;
			// Authorization is checked first; on failure a message is shown and nothing else runs.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.Id, part.Model, out errorCode, out message))
			{
				HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, message);
				return;
			}

			ImportGeneratorResources(part);
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Show();
			CommonServices.Output.AddText(String.Format(Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));
			// For dynamic layout generators the layout version number goes up only when the part
			// or its properties changed; the null-conditional call skips roots of another node
			// type.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				(part.RootElement as BaseDesignerDynamicLayoutRootNode)?.IncrementLayoutVersionNumber();
			}
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> sameVariables;
			BaseCollection<FormVariable> deleteVariables;
			BaseCollection<MethodCode> newMethods;
			BaseCollection<MethodCode> deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;
			// The chosen web panel or SD panel path fills these collections, and they drive the
			// messages that follow.
			UpdateObject(part, out newVariables, out sameVariables, out deleteVariables,
				out newMethods, out deleteMethods, out sameMethods);
			// The messages come before the collected control state is released, and the
			// generator's AfterGenerateObject hook runs last.
			part.ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
			part.ReleaseCollectControls();
			part.GetGeneratorManager().GeneratorEntryPoint.AfterGenerateObject(part);
		}
		internal static void AfterSaveKBObject(object part)
		{
			((FormDesignerPart)part).GetGeneratorManager().GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}
		/// <summary>
		/// The checks run in this order: no generator returns false; a dirty part or any dirty
		/// property returns true; for web panels, a dirty web form part or dirty web form
		/// properties also return true.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
			{
				return false;
			}

			if (((FormDesignerPart)part).Dirty)
			{
				return true;
			}

			if (((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
				if (webFormPart.Dirty)
				{
					return true;
				}

				if (webFormPart.DirtyProperties.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region UpdateObject

		/// <summary>
		/// Regenerates the object like a save does, but the results are discarded and no messages
		/// are shown.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> sameVariables;
			BaseCollection<FormVariable> deleteVariables;
			BaseCollection<MethodCode> newMethods;
			BaseCollection<MethodCode> deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;
			UpdateObject(this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
		}

		/// <summary>
		/// Every out collection starts as null; an object that is neither a web panel nor an SD
		/// panel keeps them null, and only its generated items are recorded, with null events.
		/// </summary>
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods)
		{
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			// The variable names from the previous generation, stored on the root node, are the
			// baseline for working out new, kept and deleted variables.
			List<string> lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			List<string> lastEvents = null;
			if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((FormDesignerPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// Realiza la creación de los eventos 
		/// </summary>
		/// <param name="part">parte sobre la que se generan eventos.</param>
		/// <param name="deleteVariables">Variables nuevas a eliminar</param>
		/// <param name="sameVariables">Variables invariantes </param>
		/// <param name="newMethods">Nuevos eventos</param>
		/// <param name="deleteMethods">Eventos eliminados</param>
		/// <param name="sameMethods">Eventos invariantes</param>
		/// <param name="lastEvents">Eventos generados en última generación</param>
		public static void GenerateEvents(FormDesignerPart part,
			BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// The previous generation's event names are read from the root node and updated by the
			// generator through ref.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> lastGenerated;
			// The existing events source is compared against the tree using the variable and
			// control differences, so this must run after the web form generation that fills
			// _sameControls and _deleteControls.
			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls,
				out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out lastGenerated);
			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment codeFragment in lastGenerated)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode met = (MethodCode)codeFragment;
						// Only methods with User visibility go to the handler; the handler's
						// returned text replaces the method source.
						if (met.MethodDefAttribute != null && met.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(met.Name, met.Source, met.Node, met.MethodDefAttribute);
							part.OnBeforeSaveUserMethod(part, args);
							met.Source = args.Str_Source;
						}
					}
				}
			}
			// Each fragment becomes one line of the new source, which replaces the whole events
			// part before it is invalidated.
			StringBuilder sb = new StringBuilder();
			foreach (CodeFragment frag in lastGenerated)
			{
				sb.AppendLine(frag.ToString());
			}
			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = sb.ToString();
			eventsPart.OnInvalidate();
		}
		/// <summary>
		/// Genera la Part Rules del WebForm
		/// </summary>
		/// <param name="formDesignerPart">Form Designer</param>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			// The generated rules live in a named slot of the rules part. Non-null rules replace a
			// slot that differs or add one at the start, and identical content leaves the part
			// untouched and not dirty; null rules remove an existing slot.
			string rulesSource = Generator.Generator.GenerateRules(formDesignerPart);
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string rules = rulesPart.Source;
			string generatorRulesSlot = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;
			if (rulesSource != null)
			{
				if (FixedSlotHelper.HasSlot(generatorRulesSlot, rules))
				{
					string rulesSlotContent = FixedSlotHelper.GetSlotContent(generatorRulesSlot, rules);
					if (rulesSlotContent != rulesSource)
					{
						rulesPart.Source = FixedSlotHelper.ReplaceSlot(generatorRulesSlot, rules, rulesSource);
						rulesPart.Dirty = true;
					}
				}
				else
				{
					rulesPart.Source = FixedSlotHelper.AddSlotAtStart(generatorRulesSlot, rules, rulesSource);
					rulesPart.Dirty = true;
				}
			}
			else if (FixedSlotHelper.HasSlot(generatorRulesSlot, rules))
			{
				// Remove
				rulesPart.Source = FixedSlotHelper.RemoveSlot(generatorRulesSlot, rules);
				rulesPart.Dirty = true;
			}
		}
		/// <summary>
		/// Createa las variables generadas por el Designer.
		/// </summary>
		/// <param name="part">Parte Rules</param>
		/// <param name="lastVariables">Variables de última generación</param>
		/// <param name="newVariables">Nuevas variables</param>
		/// <param name="deleteVariables">Variables a eliminar</param>
		/// <param name="sameVariables">Variables invariantes</param>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// The generator updates lastVariables through ref, and the updated list is returned to
			// the caller.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
		/// <summary>
		/// Realiza la generación común a con/FormDesigner sobre un WebForm
		/// </summary>
		/// <param name="part">Objeto</param>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Control collection brackets the form generation, so every control name resolved
			// during generation is recorded as kept or new.
			part.StartCollectControls();
			Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}
		/// <summary>
		/// Realiza la creación de common/part, Data y Rules 
		/// </summary>
		/// <param name="part">parte sobre el que se realiza la generación</param>
		/// <param name="lastVariables">Variables de la última generación</param>
		/// <param name="newVariables">Variables nuevas</param>
		/// <param name="deleteVariables">Variables a eliminar</param>
		/// <param name="sameVariables">Variables invariantes</param>
		/// <param name="newMethods">Nuevos eventos</param>
		/// <param name="deleteMethods">Eventos eliminados</param>
		/// <param name="sameMethods">Eventos invariantes</param>
		/// <param name="lastEvents">LastEvents se obtiene desde el árbol de nodos.</param>
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents
			)
		{
			// The order matters: variables first, then the web form, which collects control
			// changes, then rules, then events, which use both the variable and control
			// differences.
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			GenerateWebForm((FormDesignerPart)part);

			GenerateRules(part as FormDesignerPart);

			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			// Validation runs after generation; on failure the collected control state is released
			// and a ValidationException carries the messages.
			OutputMessages outputMessages = new OutputMessages();
			if (!(part as FormDesignerPart).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(String.Format(Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
			}
		}

		private static void OnSaveSDPanel(object part, ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents
			)
		{
			BaseCollection<CodeFragment> lastGenerated;
			SDPanel sdpanel = ((FormDesignerPart)part).SDPanel as SDPanel;
			// The SD panel path follows the same steps as the web panel path, but its events and
			// layout go into the pattern part instead of the events part.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = (VariablesPart)sdpanel.GetPart();
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// The layout string is produced between the control collection calls, so control names
			// resolved while building it are recorded.
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
			((FormDesignerPart)part).EndCollectControls();
			// Events are compared against the source of a virtual events part built for the KB
			// object.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source,
				sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
				out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out lastGenerated
			);
			if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment codeFragment in lastGenerated)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode met = (MethodCode)codeFragment;
						if (met.MethodDefAttribute != null && met.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(met.Name, met.Source, met.Node, met.MethodDefAttribute);
							((FormDesignerPart)part).OnBeforeSaveUserMethod(part, args);
							met.Source = args.Str_Source;
						}
					}
				}
			}
			StringBuilder events = new StringBuilder();
			foreach (CodeFragment codeFragment in lastGenerated)
			{
				events.AppendLine(codeFragment.ToString());
			}
			// A detail element is built with variables, events, empty conditions and rules as
			// attributes and the layout as inner XML, then loaded into the pattern part's panel
			// element.
			string variables = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";
			StringBuilder sb = new StringBuilder();
			sb.Append("<detail variables=\"");
			// SecurityElement.Escape replaces ampersand, angle brackets and both quote marks with
			// entities, so the values fit inside attributes; the layout is appended without
			// escaping and must be well-formed XML for LoadXml.
			sb.Append(SecurityElement.Escape(variables));
			sb.Append("\" events=\"");
			sb.Append(SecurityElement.Escape(EventCodeIndenter.IndentEventCode(events.ToString())));
			sb.Append("\" conditions=\"");
			sb.Append(SecurityElement.Escape(conditions));
			sb.Append("\" rules=\"");
			sb.Append(SecurityElement.Escape(sdpanel.Parts.Get<VirtualRulesPart>().Source));
			sb.Append("\">");
			sb.Append(layout);
			sb.Append("</detail>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());
			(sdpanel.PatternPart as WorkWithDevicesPatternPart).PanelElement.FromXml(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
			((FormDesignerPart)part).KBObject.Validate();

			// In the tool environment, the first layout part of an open editor document is marked
			// dirty, so the editor takes up the regenerated layout.
			if (Connector.EnvironmentType == EnvironmentType.Tool)
			{
				IGxDocument gxDocument;
				if (UIServices.DocumentManager.IsOpenDocument(sdpanel, out gxDocument))
				{
					foreach (IGxDocumentPart documentPart in gxDocument.GetDocumentParts())
					{
						if (documentPart.Part is VirtualLayoutPart)
						{
							documentPart.Dirty = true;
							break;
						}
					}
				}
			}
			OutputMessages outputMessages = new OutputMessages();
			if (!(part as FormDesignerPart).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(String.Format(Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
			}
		}
		/// <summary>
		/// Obtains the new form variables and internal names from the designer
		/// This methods are relevant only to the Update object methods.
		/// It is internally called by UpdateObject (the generation of the object code).
		/// This needs to be called before the variable/method generation
		/// because these variables are needed in the generation process.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Each node first updates its properties used by the generator; then the root stores
			// the variable, event and control names of this generation for the next comparison.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}
		private void ReleaseCollectControls()
		{
			// _lastControls is not cleared here, so the names of the latest generation stay
			// available.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}
		/// <summary>
		/// Names still in _lastControls were not matched during generation and become deleted.
		/// Example: last {A, B} and a generation that maps A to A2 and adds C give same {A: A2},
		/// new {C}, deleted {B} and last {A2, C}.
		/// </summary>
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}
		private bool RuningFormGenerator
		{
			get { return _insideWebFormGenerator; }
		}
		/// <summary>
		/// Must run before EndCollectControls, which reads _lastControls and _deleteControls; the
		/// previous controls come from the root node.
		/// </summary>
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_sameControls = new Dictionary<string, string>();
			_newControls = new BaseCollection<string>();
			_lastControls = RootElement.LastGeneratedControls();
			_deleteControls = new BaseCollection<string>();
			_newLastControls = new List<string>();
		}
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls outside a collection run, and controls with no visibility, are not tracked.
			if (!RuningFormGenerator)
			{
				return;
			}
			if (controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.None)
			{
				return;
			}
			// A matched old name is removed from _lastControls, so whatever is left at the end
			// counts as deleted.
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
		/// <summary>
		/// Realiza el mensaje de variables y eventos agregados, eliminados y renombrados.
		/// </summary>
		/// <param name="newVariables">variables nuevas</param>
		/// <param name="deleteVariables">variables eliminadas</param>
		/// <param name="sameVariables">variables renombradas</param>
		/// <param name="newMethods">eventos nuevos</param>
		/// <param name="deleteMethods">eventos eliminados</param>
		/// <param name="sameMethods">eventos renombrados</param>
		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
			BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			// Each list is joined with commas, renames are listed only when the name really
			// changed, and every group is written only when it is not empty.
			CommonServices.Output.AddLine(LanviRa.Resources.Messages.Success);
			StringBuilder newVarsStr = new StringBuilder();

			if (newVariables.Count > 0)
			{
				newVariables.FindAll(formVariable => true);
				newVarsStr.Append(newVariables[0].Variable.Name);
			}
			for (int i = 1; i < newVariables.Count; i++)
			{
				newVarsStr.AppendFormat(", {0}", newVariables[i].Variable.Name);
			}

			//Eliminadas
			StringBuilder delVarsStr = new StringBuilder();
			if (deleteVariables.Count > 0)
			{
				delVarsStr.Append(deleteVariables[0].Variable.Name);
			}
			for (int i = 1; i < deleteVariables.Count; i++)
			{
				delVarsStr.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
			}

			OutputMessages sameVarsMess = new OutputMessages();
			foreach (FormVariable formVar in sameVariables)
			{
				// A kept variable whose name changed gets a warning line with its old and new
				// names.
				if (formVar.ReplacedFormVariable.Variable.Name != formVar.Variable.Name)
				{
					sameVarsMess.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableRenamedLine,
						formVar.ReplacedFormVariable.Variable.Name, formVar.Variable.Name), Jalnora.Common.Diagnostics.MessageLevel.Warning));
				}
			}

			//ahora métodos

			OutputMessages userEventsMsgs = new OutputMessages();
			// When there is no events part, the user method warnings are written without a
			// position to jump to.
			EventsPart eventsPart = this.KBObject.Parts.Get<EventsPart>();
			//Nuevos
			StringBuilder newMetsStr = new StringBuilder();
			// The first new method is handled on its own and the loop below handles the rest, so
			// the names are joined without a leading comma; user events and user subroutines get
			// separate warnings.
			if (newMethods.Count > 0)
			{
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning, new EventPosition(eventsPart, newMethods[0].Name)));
						}
						else
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							userEventsMsgs.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning,
								new SubroutinePosition(eventsPart, newMethods[0].Name)));
						}
						else
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning));
						}
					}
				}
				newMetsStr.Append(newMethods[0].Name);
			}
			for (int i = 1; i < newMethods.Count; i++)
			{
				newMetsStr.AppendFormat(", {0}", newMethods[i].Name);
				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning, new EventPosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning, new SubroutinePosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							userEventsMsgs.Add(new OutputError(String.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning));
						}
					}
				}
			}
			//Eliminadas
			StringBuilder delMetsStr = new StringBuilder();
			if (deleteMethods.Count > 0)
			{
				delMetsStr.Append(deleteMethods[0].Name);
			}
			for (int i = 1; i < deleteMethods.Count; i++)
			{
				delMetsStr.AppendFormat(", {0}", deleteMethods[i].Name);
			}

			OutputMessages sameMetsMess = new OutputMessages();
			foreach (ReplaceMethod repMethod in sameMethods)
			{
				// Only methods whose name changed are reported, together with the old and new
				// method types.
				if (repMethod.NewMethod.Name != repMethod.OldMethod.Name)
				{
					sameMetsMess.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MethodRenamedLine,
						repMethod.OldMethod.Name, repMethod.NewMethod.Name, repMethod.OldMethod.Type, repMethod.NewMethod.Type), MessageLevel.Warning));
				}
			}

			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(newVarsStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine(String.Empty);
			}
			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(delVarsStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine(String.Empty);
			}
			if (sameVarsMess.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedVariables, sameVarsMess.Count), MessageLevel.Warning));
				CommonServices.Output.AddAll(sameVarsMess, false);
				CommonServices.Output.AddLine(String.Empty);
			}
			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(newMetsStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine(String.Empty);
			}
			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Warning));
				CommonServices.Output.Add(new OutputError(delMetsStr.ToString(), MessageLevel.Warning));
				CommonServices.Output.AddLine(String.Empty);
			}
			if (sameMetsMess.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerRenamedMethods, sameMetsMess.Count), MessageLevel.Warning));
				CommonServices.Output.AddAll(sameMetsMess, false);
				CommonServices.Output.AddLine(String.Empty);
			}
			if (userEventsMsgs.Count > 0)
			{
				// User events and subroutines that still need manual code are listed last, each
				// with its own warning.
				CommonServices.Output.Add(new OutputError(String.Format(Messages.FormDesignerUserMethodsToCustomize, userEventsMsgs.Count), MessageLevel.Warning));
				CommonServices.Output.AddAll(userEventsMsgs, false);
				CommonServices.Output.AddLine(String.Empty);
			}
		}
		#endregion
		#region Update Dynamic Layout Sections
		public void UpdateDynamicLayoutSections()
		{
			// The generator manager does the work on this part.
			GeneratorManager.UpdateDynamicLayoutSections(this);
		}
		#endregion
		#region Internal Name & InternalNameUsedInGenerator Helpers

		/// <summary>
		/// A name must start with a letter and then use only letters, digits or underscores: "a1_b"
		/// matches, while "1a" and "a-b" do not.
		/// </summary>
		internal static System.Text.RegularExpressions.Regex validInternalNameRegexp = new System.Text.RegularExpressions.Regex(@"^[A-Za-z][A-Za-z0-9_]*$");
		/// <summary>
		/// Valida si un InternalName es válido 
		/// </summary>
		/// <param name="name"></param>
		internal static bool IsValidInternalName(object name)
		{
			// The argument is cast to string, so a non-string value throws an
			// InvalidCastException.
			return validInternalNameRegexp.IsMatch((string)name);
		}
		/// <summary>
		/// Valida si un InternalName o InternalNameUsedInGenerator está usado en el generador.
		/// Si este es usado en el generador se debe re-generar y debo notificar se prohibe la edición.
		/// </summary>
		/// <param name="name"></param>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			// Returns false only when the list holds this exact name, compared case-sensitively; a
			// null list always gives true.
			if (disregard != null && disregard.Contains(internalName))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Retorna un nuevo InternalName  válido al candidateName o InternalNameUsedInGenerator que se le pasa por parámetro.
		/// </summary>
		/// <param name="candidateName">Candidate </param>
		/// <param name="disregard"></param>
		/// <returns></returns>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			// First, check if its the srcInternalName is valid
			if (!IsValidInternalName(candidateName))
			{
				// The original name is kept for the warning that shows both names.
				string msg = candidateName;
				// Removes only the first character when it is not a letter, and every other
				// character that is not a letter, digit or underscore: "9my-name" becomes
				// "myname", but "99a" becomes "9a".
				candidateName = System.Text.RegularExpressions.Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
				CommonServices.Output.AddWarningLine(String.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, msg, candidateName));
			}
			string generatedName = candidateName;
			int suffix = 0;
			if (disregard != null)
			{
				// The comparison ignores case, and suffixes count up from 1: "Grid" with "grid"
				// and "Grid1" taken gives "Grid2".
				while (disregard.Exists(disregardStr => string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase)))
				{
					candidateName = string.Format("{0}{1}", generatedName, ++suffix);
				}
			}
			return candidateName;
		}
		public void SetNewInternalName(BaseDesignerNode n)
		{
			// Every other node's name is collected, so the node is not compared with its own
			// current name; the new name is set silently.
			BaseDesignerNodeCollection nos = this.GetNodesCollection(true);
			List<string> list = new List<string>();
			foreach (BaseDesignerNode node in nos)
			{
				if (node != n)
				{
					list.Add(node.InternalName);
				}
			}
			n.Attributes.SilentSetPropertyValue("InternalName", this.GetNewInternalName(n.CandidateInternalName, list));
		}

		#endregion
		#region ImportPart
		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			// An imported web panel whose part carries Data is removed from the imported set, so
			// OnSaveKBObject regenerates it instead of releasing it.
			if (((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0 &&
				importedWebPanels != null && importedWebPanels.Contains(((KBObjectPart)formDesignerPart).KBObject.Guid))
			{
				importedWebPanels.Remove(((KBObjectPart)formDesignerPart).KBObject.Guid);
			}
			// The navigator moves to its first element child, and only an element named Data is
			// read.
			if (((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element) && ((XPathNavigator)partNavigator).Name == "Data")
			{
				XmlDocument xmlDoc = new XmlDocument();
				// The navigator's string value is the text inside Data, which is the CDATA written
				// by the Kmw serializer.
				xmlDoc.LoadXml("" + partNavigator);
				XmlElement data = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");
				if (data.HasAttribute("GeneratorId"))
				{
					XmlAttribute genGuidAttr = (XmlAttribute)data.GetAttributeNode("GeneratorId");
					((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(genGuidAttr.Value);
					Version generatorPluginVersion = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
					XmlAttribute generatorVersionAttribute = (XmlAttribute)data.GetAttributeNode("GeneratorVersion");
					// Same version rule as DeserializeData: data without a GeneratorVersion
					// attribute uses the fixed fallback version.
					Version generatorFormVersion = generatorVersionAttribute != null ? new Version(generatorVersionAttribute.Value) : new Version("10.8.1.6");
					IFormDesignerVersionAdapter adapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();
					if (adapter != null && generatorFormVersion < generatorPluginVersion)
					{
						adapter.ConvertBeforeRead(xmlDoc, generatorFormVersion, generatorPluginVersion);
						data = (XmlElement)xmlDoc.SelectSingleNode("FormDesignerData");
					}
					((FormDesignerPart)formDesignerPart).DeserializeDataFrom(data, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);
					if (adapter != null && generatorFormVersion < generatorPluginVersion)
					{
						// The adapter gets true here, where DeserializeData passes false.
						adapter.ConvertAfterRead((FormDesignerPart)formDesignerPart, xmlDoc, generatorFormVersion, generatorPluginVersion, true);
					}
					((FormDesignerPart)formDesignerPart).Dirty = true;
				}
				else
				{
					((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
				}
			}
		}
		#endregion
		#region FormDesignerPart XPathNavigator Helpers
		/// <summary>
		/// Lists the internal name of every node, the root included.
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			List<string> list = new List<string>();
			foreach (BaseDesignerNode n in GetNodesCollection(true))
			{
				list.Add(n.InternalName);
			}
			return list;
		}
		/// <summary>
		/// Empty or null names used by the generator are skipped.
		/// </summary>
		internal List<string> GetAllNamesUsedInGeneraor()
		{
			List<string> list = new List<string>();
			foreach (BaseDesignerNode n in GetNodesCollection(true))
			{
				if (!string.IsNullOrEmpty(n.InternalNameUsedInGenerator))
				{
					list.Add(n.InternalNameUsedInGenerator);
				}
			}
			return list;
		}
		#endregion
		#region GetFormDesignerPart
		/// <summary>
		/// Devuelve los objetos KB que tienen al FormDesignerPart del FormDesignerGuid.
		/// </summary>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			// Results are yielded lazily, in model order, only for entities whose key type is the
			// object type this generator produces and whose part carries the same generator id.
			IGeneratorManager gen = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				if (key == null || key.Type != gen.GetGeneratedObjectGuid())
				{
					continue;
				}
				// Web panel keys load through KBObject.Get, and any other type loads as an SD
				// panel by id.
				KBObject result = key.Type == ObjClass.WebPanel
					? KBObject.Get(model, key)
					: GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
				if (result == null)
				{
					continue;
				}
				FormDesignerPart part = result.Parts.Get<FormDesignerPart>();
				if (part == null)
				{
					continue;
				}
				Guid? generatorGuid = part.GeneratorManagerGuid;
				if (generatorGuid.HasValue && generatorGuid.Value == genGuid)
				{
					yield return result;
				}
			}
		}
		#endregion
		#region GetPartReferences Override
		public override IEnumerable<Jalnora.Udm.Framework.References.EntityReference> GetPartReferences()
		{
			List<Jalnora.Udm.Framework.References.EntityReference> referencedByForm = new List<Jalnora.Udm.Framework.References.EntityReference>(base.GetPartReferences());
			// Node references are added only when the generator produces web panels; otherwise
			// only the base references are returned.
			if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					referencedByForm.AddRange(node.GetKBObjectReferences());
				}
			}
			return referencedByForm;
		}
		#endregion
		#region Kmw Serialization
		/// <summary>
		/// Writes a Data element holding indented FormDesignerData XML as CDATA, the same shape as
		/// SerializeData but in the import/export format, which Import reads back; without a
		/// generator it returns false and writes nothing.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;
				if (part.GeneratorManager == null)
				{
					return false;
				}
				writer.WriteStartElement("Data");
				XmlDocument doc = new XmlDocument();
				XmlElement xml = doc.CreateElement("FormDesignerData");
				part.SerializeDataTo(xml, SerializationFormat.ImportExport);
				doc.AppendChild(xml);
				XmlAttribute guidNode = doc.CreateAttribute("GeneratorId");
				guidNode.Value = part.GeneratorManager.Id.ToString("D");
				xml.Attributes.Append(guidNode);
				XmlAttribute versionNode = doc.CreateAttribute("GeneratorVersion");
				versionNode.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
				xml.Attributes.Append(versionNode);
				string data = string.Empty;
				using (StringWriter stringWriter = new StringWriter())
				{
					using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
					{
						xmlWriter.Formatting = Formatting.Indented;
						doc.Save(xmlWriter);
						data = stringWriter.ToString();
					}
				}
				writer.WriteValue(KmwElementType.CData, null, data);
				writer.WriteEndElement();
				return true;
			}
		}
		#endregion
	}
	
}
