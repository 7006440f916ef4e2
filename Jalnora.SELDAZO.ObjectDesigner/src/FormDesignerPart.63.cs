/*
 * Stores a designer node tree for a KB object and regenerates the object's other parts from that
 * tree. A generator manager, chosen by GUID, builds the tree. The tree is saved as
 * FormDesignerData XML with GeneratorId and GeneratorVersion attributes. On load, DeserializeData
 * and Import find the manager from that GUID, run its version adapter when the stored version is
 * older than the plug-in, and rebuild the tree through DeserializeDataFrom. On save,
 * OnSaveKBObject checks dirtiness and authorization; UpdateObject then regenerates variables, form
 * or layout, rules and events, and ShowMessages reports what was added, removed or renamed. The
 * form or layout must be generated before events, because control names are diffed between
 * StartCollectControls and EndCollectControls and event generation reads that diff.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Location;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Cache;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		/// <summary>
		/// Both format tables list the same three formats, so every format that can be written can
		/// also be read back. PartGuid repeats the class's Guid attribute, and GetObjects uses it
		/// to find entities of this part type.
		/// </summary>
		static FormDesignerPart()
		{
			FORMATS_FROM_XML = new FormDesignerPart.SerializationFormat[]
			{
				SerializationFormat.Clipboard,
				SerializationFormat.ImportExport,
				SerializationFormat.Internal
			};
			PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
			FORMATS_TO_XML = new FormDesignerPart.SerializationFormat[]
			{
				SerializationFormat.Clipboard,
				SerializationFormat.ImportExport,
				SerializationFormat.Internal
			};
			// A valid internal name is a letter followed by letters, digits or underscores.
			// "Grid_1" passes; "1Grid" and "my-grid" fail. GetNewInternalName strips characters
			// from a candidate that fails this test.
			validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

		}

		/// <summary>
		/// Raised after each metadata change, once the part has already been marked dirty, so
		/// handlers see the modified state.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		/// <summary>
		/// Raised once per user-visible method during event generation. The handler may rewrite the
		/// args' Str_Source, which then replaces that method's source before the events text is
		/// assembled.
		/// </summary>
		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Null means no generator is bound. GeneratorManager then returns null, ShouldIgnorePart
		/// returns true, and ShouldUpdateObjectContents skips regeneration.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}
		/// <summary>
		/// Forces the stored blob to load first, so the answer reflects the saved GeneratorId.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDeserialization();
			return !_GeneratormanagerGuid.HasValue;
		}
		/// <summary>
		/// Drops the tree and the generator binding and makes the part read-only. OnSaveKBObject
		/// calls this for objects listed as imported web panels, so those objects are not
		/// regenerated.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode = null;
			GeneratorManagerGuid = null;
			Mode = Jalnora.Common.Mode.ReadOnly;
			Reset();
		}

		/// <summary>
		/// Replaces any existing tree with a fresh root node from the new generator and marks the
		/// part dirty so the binding is saved. The GUID is set first because GeneratorManager, used
		/// below, resolves through it.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Id;
			Dirty = true;
			_RootNode = GeneratorManager.CreateRootNode(this);
		}

		/// <summary>
		/// Settings are resolved by the bound generator for this part's model, so a generator must
		/// be bound.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}
		/// <summary>
		/// Exposes the bound manager as the concrete GeneratorManager type, which gives access to
		/// the plug-in version, the version adapter and the entry point.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Looked up again from the package's registry by GUID on every access; the part keeps no
		/// manager instance of its own.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid.HasValue)
				{
					return GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
				}
				else
				{
					return null;
				}
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The package is found by its GUID on each call and cast to this designer's
				// Package type to reach its generator registry.
				Package packag = (PackageManager.Manager.GetPackage(Package.Guid) as Package);
				return packag.GetIGeneratorsManagers();
			}
		}

		/// <summary>
		/// The entity is marked dirty before listeners are notified, so a handler that inspects or
		/// saves the part sees the change.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			SetModeModified(Entity.Modification.Dirty, null);
			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// Puts the root first, followed by whatever NodesCollection adds; with recursive true, the
		/// whole tree is listed. With no root the collection is empty, which turns validation,
		/// renaming and reference collection into no-ops.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection nodesCollection = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				nodesCollection.Add(RootElement);
				RootElement.NodesCollection(ref nodesCollection, recursive);
			}

			return nodesCollection;
		}

		public override string Name
		{
			get
			{
				return "FormDesignerPart";
			}
		}

		/// <summary>
		/// Set to null by ReleaseObject and replaced by SetGeneratorManager and by every successful
		/// load.
		/// </summary>
		public BaseDesignerRootNode RootElement
		{
			get
			{
				return _RootNode;
			}
		}
		/// <summary>
		/// Without a generator the blob is an empty XML document; DeserializeData finds no
		/// FormDesignerData root in it and leaves the part unbound. Otherwise the tree goes under
		/// FormDesignerData, and the generator GUID and plug-in version are written as attributes
		/// so loading can pick the manager and decide whether to convert.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument xmlDocument = new XmlDocument();

			if (GeneratorManager != null)
			{
				XmlElement xmlElement = xmlDocument.CreateElement("FormDesignerData");
				SerializeDataTo(xmlElement, SerializationFormat.Internal);
				xmlDocument.AppendChild(xmlElement);

				XmlAttribute attribute = xmlDocument.CreateAttribute("GeneratorId");
				// The "D" format writes the GUID as hyphen-separated hex digits, which the
				// Guid(string) constructor in DeserializeData and Import parses back.
				attribute.Value = GeneratorManager.Id.ToString("D");
				xmlElement.Attributes.Append(attribute);
				attribute = xmlDocument.CreateAttribute("GeneratorVersion");
				// The current plug-in version is stored here; on load it becomes the "from"
				// version that is compared with the plug-in version at that time.
				Version pluginVersion = GetGeneratorManager().GetPlugInVersion();
				attribute.Value = pluginVersion.ToString();
				xmlElement.Attributes.Append(attribute);
			}

			return Jalnora.Common.Helpers.Convert.ToByteArray(xmlDocument);
		}

		/// <summary>
		/// Writes the root node under an element named after its runtime type's full name.
		/// DeserializeDataFrom reads back only the first child, so the data element must hold just
		/// this one child. RootElement must be non-null.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			XmlElement xmlElement;

			if (dataElement != null)
			{
				xmlElement = dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
				RootElement.ToXml(xmlElement, format);
				dataElement.AppendChild(xmlElement);

				return true;
			}
			else
			{
				return false;
			}
		}

		protected override void DeserializeData(byte[] data)
		{
			// A blob saved with a generator has a FormDesignerData root; its first child element holds
			// the root node, written under the node type's full name.
			XmlElement xmlElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
			// A blob with no FormDesignerData root, such as the empty document SerializeData
			// writes without a generator, leaves the part unbound.
			if (xmlElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}
			// The data is copied into a document of its own so the version adapter can rewrite it.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.AppendChild(xmlDocument.ImportNode(xmlElement, true));

			if (xmlElement.GetAttribute("GeneratorId") != null)
			{
				XmlAttribute attribute1 = xmlElement.GetAttributeNode("GeneratorId");
				// The GUID must be set before the version checks, since GeneratorManager and
				// GetGeneratorManager resolve through it.
				GeneratorManagerGuid = new Guid(attribute1.Value);
				Version v2 = (this.GeneratorManager as GeneratorManager).GetPlugInVersion();
				XmlAttribute attribute2 = xmlElement.GetAttributeNode("GeneratorVersion");
				// Data written without a GeneratorVersion attribute is treated as having the fixed
				// fallback version given here.
				Version v1 = attribute2 != null ? new Version(attribute2.Value) : new Version("10.8.1.6");
				IFormDesignerVersionAdapter versionAdapter = this.GetGeneratorManager().GetDataVersionAdapter();
				if (versionAdapter != null && v1 < v2)
				{
					versionAdapter.ConvertBeforeRead(xmlDocument, v1, v2);
					// The adapter may replace the root element, so it is selected again from the
					// converted document.
					xmlElement = (XmlElement)xmlDocument.SelectSingleNode("FormDesignerData");
				}

				DeserializeDataFrom(xmlElement, GeneratorManager, FormDesignerPart.SerializationFormat.Internal);

				if (versionAdapter != null && v1 < v2)
				{
					// The last argument is false for an internal load; Import passes true.
					versionAdapter.ConvertAfterRead(this, xmlDocument, v1, v2, false);
				}
			}
			else
			{
				GeneratorManagerGuid = null;
			}
		}
		/// <summary>
		/// Returns false when there is no child to read. Otherwise the first child is imported into
		/// a fresh document, and a new root node from the given manager is filled from it,
		/// replacing the previous tree.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
				ScopedModelObjectCache modelObjectCache = null;
				try
				{
					// A scoped model object cache that excludes this part's own KB object stays
					// open for the whole read. The finally block disposes it even when FromXml
					// throws.
					modelObjectCache = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject));
					XmlDocument xml = new XmlDocument();

					xml.AppendChild(xml.ImportNode((XmlElement)dataElement.FirstChild, true));
					XmlElement rootElement = (XmlElement)xml.FirstChild;

					if (rootElement == null)
					{
						return false;
					}

					// FromXml fills these lists by ref, but they are not used afterwards here.
					List<string> lastVariables = new List<string>();
					List<string> lastControls = new List<string>();

					_RootNode = generatorManager.CreateRootNode(this);
					this.RootElement.FromXml(rootElement, format, ref lastVariables, ref lastControls, true);

					return true;
				}
				finally
				{
					if (modelObjectCache != null)
						modelObjectCache.Dispose();
				}
			}
			else
				return false;
		}

		/// <summary>
		/// XPath queries run over the designer node tree rooted at RootElement, not over the
		/// serialized XML.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return (XPathNavigator)new FormDesignerXPathNavigator(this.RootElement);
		}

		/// <summary>
		/// Both selection helpers go through CreateNavigator, so paths are evaluated against
		/// designer nodes.
		/// </summary>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements((IXPathNavigable)this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement((IXPathNavigable)this, xpath);
		}

		/// <summary>
		/// Without a generator, only base validation applies. With one, the generator's part check
		/// runs only if base validation passed. Every node is still validated after a failure, so
		/// output collects messages from all nodes, and any false result makes the whole result
		/// false.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool flag = base.ValidateData(output);

			if (GeneratorManager != null)
			{
				flag = flag ? GetGeneratorManager().ValidatePart(this) : false;
				foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
				{
					flag &= baseDesignerNode.ValidateData(output);
				}
			}

			return flag;
		}
		/// <summary>
		/// Builds the model property name that stores a resource's installed version: the generator
		/// GUID in "D" format, an underscore, then the resource Id.
		/// </summary>
		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			return string.Format("{0}_{1}", (object)GeneratorManager.Id.ToString("D"), (object)att.Id);
		}

		/// <summary>
		/// Returns null for objects that are not SD panels. In the C# environment, if the panel is
		/// open in an editor, the editor's instance is returned, so regeneration writes into the
		/// copy being shown.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is SDPanel))
				{
					return null;
				}

				SDPanel sdPanel = this.KBObject as SDPanel;
				IGxDocument document;
				if (Connector.EnvironmentType == EnvironmentType.CSharp && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
				{
					sdPanel = document.Object as SDPanel;
				}

				return sdPanel;
			}
		}
		/// <summary>
		/// Does nothing in Native and Server environments. For each resource definition that
		/// belongs to this part's generator, the installed version stored in a model property is
		/// compared with the definition's version. The resources are updated when the stored
		/// version is older; for example, a stored "1.0" against 1.1 triggers an update.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
			if (Connector.EnvironmentType == EnvironmentType.Native || Connector.EnvironmentType == EnvironmentType.Server)
			{
				return;
			}

			formDesignerPart.GeneratorManager.BeforeImportGeneratorResources(formDesignerPart);
			foreach (ResourceDefAttribute res in formDesignerPart.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == formDesignerPart.GeneratorManager.Id))
			{
				// The stored value is parsed with new Version, so the model property must hold a
				// version string.
				if (new Version(((PropertiesObject)formDesignerPart.KBObject.Model).GetPropertyValue<string>(formDesignerPart.GetResourcePropertyName(res))) < res.Version)
				{
					formDesignerPart.GeneratorManager.UpdateResourceObjects(formDesignerPart.Model, res);
				}
			}
		}

		/// <summary>
		/// Save-time entry point. Objects listed in importedWebPanels are released without
		/// regeneration; Import removes an object from that list when its data came with the
		/// import. Otherwise, if ShouldUpdateObjectContents agrees and authorization passes,
		/// resources are refreshed and the object is regenerated. A summary then goes to the
		/// General output, collection state is cleared, and the generator entry point is notified.
		/// </summary>
		internal static void OnSaveKBObject(object part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(((FormDesignerPart)part).KBObject.Guid))
			{
				((FormDesignerPart)part).ReleaseObject();
			}
			else if (FormDesignerPart.ShouldUpdateObjectContents(part))
			{
				int status = 0;
				string warning = string.Empty;
				// When authorization fails, a not-authorized notice is shown and nothing is
				// regenerated.
				if (!HelperPol.CheckAuthorization(((FormDesignerPart)part).GeneratorManager.Id, ((KBObjectPart)part).Model, out status, out warning))
				{
					HelperPol.ShowNotAuthorizedToUseLanviRa(((FormDesignerPart)part).GeneratorManager, warning);
				}
				else
				{
					FormDesignerPart.ImportGeneratorResources(part);
					Jalnora.Architecture.Common.Services.CommonServices.Output.SelectOutput("General");
					Jalnora.Architecture.Common.Services.CommonServices.Output.Show();
					Jalnora.Architecture.Common.Services.CommonServices.Output.AddText(string.Format(Messages.ObjectDesignerUpdatingObject, (object)((FormDesignerPart)part).KBObject.QualifiedName.ToString()));
					// A dynamic-layout root's layout version number goes up only when the designer
					// part or its properties changed, not when only the web form part is dirty.
					if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
					{
						if (((FormDesignerPart)part).GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
						{
							(((FormDesignerPart)part).RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
						}
					}

					BaseCollection<FormVariable> newVariables;
					BaseCollection<FormVariable> sameVariables;
					BaseCollection<FormVariable> deleteVariables;
					BaseCollection<MethodCode> newMethods;
					BaseCollection<MethodCode> deleteMethods;
					BaseCollection<ReplaceMethod> sameMethods;
					// UpdateObject runs the type-specific generation and records the generated
					// names; its out collections feed the summary shown next.
					FormDesignerPart.UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
					((FormDesignerPart)part).ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
					((FormDesignerPart)part).ReleaseCollectControls();
					((GeneratorManager)((FormDesignerPart)part).GeneratorManager).GeneratorEntryPoint.AfterGenerateObject((FormDesignerPart)part);
				}
			}
		}

		/// <summary>
		/// Runs after the object is saved, so the generator entry point can act on the saved part.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// Regeneration needs a bound generator and either a dirty designer part or dirty part
		/// properties. For a WebPanel, a dirty web form part or dirty web form properties also
		/// trigger it; other object types with no designer changes are skipped.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
			{
				return false;
			}

			if (((KBObjectPart)part).Dirty || ((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if (!(((KBObjectPart)part).KBObject is WebPanel))
			{
				return false;
			}

			WebFormPart webFormPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
			{
				return true;
			}

			return webFormPart.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Regenerates without writing the output summary; the out collections are discarded.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> sameVariables;
			BaseCollection<FormVariable> deleteVariables;
			BaseCollection<MethodCode> newMethods;
			BaseCollection<MethodCode> deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;
			FormDesignerPart.UpdateObject((object)this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
		}

		/// <summary>
		/// All outputs start null and are filled only for WebPanel and SDPanel objects. For those,
		/// the previously generated variable names go in and come back replaced by the new list.
		/// The last step stores the generated variable, event and control names on the root, so the
		/// next run can diff against them.
		/// </summary>
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			List<string> lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			List<string> lastEvents = null;

			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				FormDesignerPart.OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((FormDesignerPart)part).KBObject is SDPanel)
			{
				FormDesignerPart.OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// The order matters. Variables come first, then the web form, which fills the control
		/// diff. Rules follow, then events, which read the kept and deleted control sets. If the
		/// object fails validation, collection state is cleared and a ValidationException carrying
		/// the collected messages is thrown.
		/// </summary>
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastVariables = FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
			FormDesignerPart.GenerateRules((FormDesignerPart)part);
			FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages output = new OutputMessages();
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.FormDesignerValidationError, (object)((FormDesignerPart)part).KBObject.Name), (IOutputMessages)output);
			}
		}

		/// <summary>
		/// Regenerates event code from the current EventsPart source, using the variable and
		/// control diffs. The event names from the last run are passed by ref and come back
		/// updated. OnBeforeSaveUserMethod handlers may rewrite user-visible methods; then every
		/// fragment is written in order, one per line, into EventsPart.Source.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> codeFragments;
			// Reads the control diff fields, so a form or layout collection pass must have run
			// first.
			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);
			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment c in codeFragments)
				{
					if (c is MethodCode)
					{
						MethodCode methodCode = (MethodCode)c;
						if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(
								methodCode.Name,
								methodCode.Source,
								methodCode.Node,
								methodCode.MethodDefAttribute);
							part.OnBeforeSaveUserMethod(part, args);
							methodCode.Source = args.Str_Source;
						}
					}
				}
			}

			StringBuilder stringBuilder1 = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
			{
				stringBuilder1.AppendLine(codeFragment.ToString());
			}

			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = stringBuilder1.ToString();
			eventsPart.OnInvalidate();
		}

		/// <summary>
		/// Keeps the generator's rules in a named fixed slot inside the rules source. A null result
		/// removes an existing slot. A non-null result is added at the start when no slot exists,
		/// or replaces the slot when its content differs. When the content already matches, or
		/// there is neither a slot nor anything to write, the rules part is left untouched and not
		/// marked dirty.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string str = Generator.Generator.GenerateRules(formDesignerPart);
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string rules = rulesPart.Source;
			string generatorRulesSlotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;
			if (str == null)
			{
				if (!FixedSlotHelper.HasSlot(generatorRulesSlotName, rules))
					return;
				rulesPart.Source = FixedSlotHelper.RemoveSlot(generatorRulesSlotName, rules);
				rulesPart.Dirty = true;
			}
			else if (!FixedSlotHelper.HasSlot(generatorRulesSlotName, rules))
			{
				rulesPart.Source = FixedSlotHelper.AddSlotAtStart(generatorRulesSlotName, rules, str);
				rulesPart.Dirty = true;
			}
			else if (FixedSlotHelper.GetSlotContent(generatorRulesSlotName, rules) != str)
			{
				rulesPart.Source = FixedSlotHelper.ReplaceSlot(generatorRulesSlotName, rules, str);
				rulesPart.Dirty = true;
			}
		}

		/// <summary>
		/// The generator updates lastVariables by ref, and the updated list is returned.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Wraps generation in a control collection pass, so every control name the generator
		/// resolves is sorted into new, kept or deleted.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			part.StartCollectControls();
			Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}

		/// <summary>
		/// SD panel variant. Variables and event code are generated as for web panels. The layout
		/// instead comes from the root node as ISDRootLayoutGenerator, and rules are read from the
		/// panel's VirtualRulesPart. All of these are packed into one detail element and loaded
		/// into the pattern part's panel element.
		/// </summary>
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
			// Goes through the SDPanel property, so an open editor's instance receives the
			// changes.
			SDPanel kbObject = formDesignerPart.SDPanel as SDPanel;
			VariablesPart variablesPart;
			string xml;

			Generator.Generator.GenerateVariablesForSDPanel(formDesignerPart, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			variablesPart = (VariablesPart)kbObject.GetPart();
			lastEvents = formDesignerPart.RootElement.LastGeneratedEvents();

			formDesignerPart.StartCollectControls();
			// The layout is produced inside the collection pass, so the control diff is ready
			// before event generation below.
			string layout = ((ISDRootLayoutGenerator)formDesignerPart.RootElement).GetLayout();
			formDesignerPart.EndCollectControls();

			BaseCollection<CodeFragment> codeFragments;
			// Event code starts from the panel's virtual events source rather than from an
			// EventsPart.
			Generator.Generator.GenerateEvents(formDesignerPart, new VirtualEventsPart(formDesignerPart.KBObject).Source, sameVariables, deleteVariables, formDesignerPart._sameControls, formDesignerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			if (formDesignerPart.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment c in codeFragments)
				{
					if (c is MethodCode)
					{
						MethodCode mc = (MethodCode)c;
						if (mc.MethodDefAttribute != null && mc.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(
								mc.Name,
								mc.Source,
								mc.Node,
								mc.MethodDefAttribute);
							formDesignerPart.OnBeforeSaveUserMethod(part, args);
							mc.Source = args.Str_Source;
						}
					}
				}
			}

			//escribe todos los text de codefragment en un solo string
			StringBuilder stringBuilder1 = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
			{
				stringBuilder1.AppendLine(codeFragment.ToString());
			}

			// The variables are serialized to XML text and stored as an attribute value.
			xml = VariableTransformation.ToXml<KMString>(variablesPart);
			// The conditions attribute is written empty.
			string conditions = "";
			string rules = kbObject.Parts.Get<VirtualRulesPart>().Source;

			StringBuilder sb = new StringBuilder();

			// SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities, so any
			// text stays inside its quoted attribute. The layout is appended unescaped as child
			// markup, so it must be well-formed XML for LoadXml to succeed.
			sb.Append(@"<detail variables=""");
			sb.Append(System.Security.SecurityElement.Escape(xml));
			sb.Append(@""" events=""");
			// Event text is indented before it is escaped into the events attribute.
			sb.Append(System.Security.SecurityElement.Escape(EventCodeIndenter.IndentEventCode(stringBuilder1.ToString())));
			sb.Append(@""" conditions=""");
			sb.Append(System.Security.SecurityElement.Escape(conditions));
			sb.Append(@""" rules=""");
			sb.Append(System.Security.SecurityElement.Escape(rules));
			sb.Append(@""">");
			sb.Append(layout);
			sb.Append("</detail>");

			XmlDocument xmlFragment = new XmlDocument();
			xmlFragment.LoadXml(sb.ToString());

			WorkWithDevicesPatternPart patternPartPanel = kbObject.PatternPart;
			// The whole panel element is rebuilt from the detail fragment in Internal format.
			patternPartPanel.PanelElement.FromXml(xmlFragment.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);

			formDesignerPart.KBObject.Validate();

			//actualiza las tarjetas que pueda tener abiertas y esten dirty
			IGxDocument document;
			// Only the first VirtualLayoutPart of an open editor is marked dirty, so that editor
			// shows the regenerated layout.
			if (Connector.EnvironmentType == EnvironmentType.CSharp && UIServices.DocumentManager.IsOpenDocument(kbObject, out document))
			{
				foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.Dirty = true;
						break;
					}
				}
			}

			// A validation failure clears collection state and throws with the collected messages,
			// as in OnSaveWebPanel.
			OutputMessages output = new OutputMessages();
			if (!formDesignerPart.KBObject.Validate(output))
			{
				formDesignerPart.ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.FormDesignerValidationError, (object)formDesignerPart.KBObject.Name), (IOutputMessages)output);
			}
		}
		/// <summary>
		/// Must run after the collection pass, when _lastControls already holds this run's control
		/// names. Each node refreshes the properties it uses in generation before the root stores
		/// the three name lists for the next diff.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
				baseDesignerNode.UpdatePropertiesUsedInGenerator();

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(this._lastControls);
		}

		/// <summary>
		/// Clears diff state after a run. _lastControls is kept, because
		/// UpdateInformationOfGeneratedItems hands it to the root node.
		/// </summary>
		private void ReleaseCollectControls()
		{
			this._newControls = null;
			this._deleteControls = null;
			this._sameControls = null;
			this._newLastControls = null;
		}

		/// <summary>
		/// Names still left in the previous list were not reported during generation, so they count
		/// as deleted. The names reported in this run then become the last-controls list. Example:
		/// previous [A, B] with A and C reported gives deleted [B] and last [A, C].
		/// </summary>
		private void EndCollectControls()
		{
			this._insideWebFormGenerator = false;
			this._deleteControls.AddRange((IEnumerable<string>)this._lastControls);
			this._lastControls = this._newLastControls;
		}

		private bool RuningFormGenerator
		{
			get
			{
				return this._insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Starts a collection pass with fresh new, deleted and kept sets, the previous run's
		/// control names from the root, and an empty list for this run's names. It must precede any
		/// generator call that reports control names.
		/// </summary>
		private void StartCollectControls()
		{
			this._insideWebFormGenerator = true;
			this._newControls = new BaseCollection<string>();
			this._deleteControls = new BaseCollection<string>();
			this._sameControls = new Dictionary<string, string>();
			this._lastControls = this.RootElement.LastGeneratedControls();
			this._newLastControls = new List<string>();
		}

		/// <summary>
		/// Called as control names are resolved. Nothing is recorded outside a collection pass or
		/// for controls of Begin visibility. An old name found in the previous list is mapped from
		/// old to new in the kept set; otherwise the new name counts as new. Every recorded name
		/// goes into this run's list. Example: "Grid1" renamed to "Grid2" gives kept[Grid1] =
		/// Grid2.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (!this.RuningFormGenerator)
			{
				return;
			}

			if (controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.Begin)
			{
				return;
			}

			if (!this._lastControls.Contains(oldName))
			{
				this._newControls.Add(newName);
			}
			else
			{
				// Removing the matched name leaves only unreported names for EndCollectControls to
				// mark as deleted.
				this._sameControls[oldName] = newName;
				this._lastControls.Remove(oldName);
			}

			this._newLastControls.Add(newName);
		}

		/// <summary>
		/// Writes the regeneration summary to the output, so all six collections must be non-null.
		/// Names are joined with ", ", so a, b and c become "a, b, c". A section appears only when
		/// it has entries. The order is new, deleted and renamed variables, then new, deleted and
		/// renamed methods, then user methods that need customizing.
		/// </summary>
		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(Messages.Success);
			StringBuilder stringBuilder1 = new StringBuilder();
			if (newVariables.Count > 0)
			{
				stringBuilder1.Append(newVariables[0].Variable.Name);
			}

			for (int i = 1; i < newVariables.Count; ++i)
			{
				stringBuilder1.AppendFormat(", {0}", (object)newVariables[i].Variable.Name);
			}

			StringBuilder stringBuilder2 = new StringBuilder();
			if (deleteVariables.Count > 0)
			{
				stringBuilder2.Append(deleteVariables[0].Variable.Name);
			}

			for (int i = 1; i < deleteVariables.Count; ++i)
			{
				stringBuilder2.AppendFormat(", {0}", (object)deleteVariables[i].Variable.Name);
			}

			// A kept variable counts as renamed only when its name differs from the variable it
			// replaced.
			OutputMessages outputMessages1 = new OutputMessages();
			foreach (FormVariable formVariable in sameVariables)
			{
				if (formVariable.ReplacedFormVariable.Variable.Name != formVariable.Variable.Name)
				{
					outputMessages1.Add(new OutputError(string.Format(Messages.VariableRenamedLine, formVariable.ReplacedFormVariable.Variable.Name, formVariable.Variable.Name), MessageLevel.Warning));
				}
			}

			OutputMessages outputMessages2 = new OutputMessages();
			EventsPart part = this.KBObject.Parts.Get<EventsPart>();
			StringBuilder stringBuilder3 = new StringBuilder();
			// The first new method is handled apart from the rest so the joined list has no
			// leading separator. User-visible methods also get a warning. When an events part
			// exists, that warning carries an event or subroutine position that points to the
			// code.
			if (newMethods.Count > 0)
			{
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (part != null)
						{
							outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning, new IPosition[] { new EventPosition(part, newMethods[0].Name) }));
						}
						else
						{
							outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Warning));
						}
					}
					else if (part != null)
					{
						outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning, new IPosition[] { new SubroutinePosition(part, newMethods[0].Name) }));
					}
					else
					{
						outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Warning));
					}
				}

				stringBuilder3.Append(newMethods[0].Name);
			}

			for (int i = 1; i < newMethods.Count; ++i)
			{
				stringBuilder3.AppendFormat(", {0}", (object)newMethods[i].Name);
				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (part != null)
						{
							outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning, new IPosition[] { new EventPosition(part, newMethods[i].Name) }));
						}
						else
						{
							outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Warning));
						}
					}
					else if (part != null)
					{
						outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning, new IPosition[] { new SubroutinePosition(part, newMethods[i].Name) }));
					}
					else
					{
						outputMessages2.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Warning));
					}
				}
			}

			StringBuilder stringBuilder4 = new StringBuilder();
			if (deleteMethods.Count > 0)
			{
				stringBuilder4.Append(deleteMethods[0].Name);
			}

			for (int i = 1; i < deleteMethods.Count; ++i)
			{
				stringBuilder4.AppendFormat(", {0}", deleteMethods[i].Name);
			}
			// Each renamed-method line reports both names and both types.
			OutputMessages outputMessages3 = new OutputMessages();
			foreach (ReplaceMethod replaceMethod in sameMethods)
			{
				if (replaceMethod.NewMethod.Name != replaceMethod.OldMethod.Name)
				{
					outputMessages3.Add(new OutputError(string.Format(Messages.MethodRenamedLine, replaceMethod.OldMethod.Name, replaceMethod.NewMethod.Name, replaceMethod.OldMethod.Type, replaceMethod.NewMethod.Type), MessageLevel.Warning));
				}
			}
			if (newVariables.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(stringBuilder1.ToString(), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
			if (deleteVariables.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(stringBuilder2.ToString(), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
			if (outputMessages1.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedVariables, outputMessages1.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddAll((IOutputMessages)outputMessages1, false);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
			if (newMethods.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(stringBuilder3.ToString(), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
			if (deleteMethods.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(stringBuilder4.ToString(), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
			if (outputMessages3.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedMethods, outputMessages3.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddAll((IOutputMessages)outputMessages3, false);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
			if (outputMessages2.Count > 0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerUserMethodsToCustomize, outputMessages2.Count), MessageLevel.Warning));
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddAll((IOutputMessages)outputMessages2, false);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}
		}

		/// <summary>
		/// Delegates to the bound generator, so one must be bound.
		/// </summary>
		public void UpdateDynamicLayoutSections()
		{
			GeneratorManager.UpdateDynamicLayoutSections(this);
		}

		/// <summary>
		/// The argument is cast to string, so a value of another type throws InvalidCastException,
		/// and null makes Regex.IsMatch throw.
		/// </summary>
		internal static bool IsValidInternalName(object name)
		{
			return FormDesignerPart.validInternalNameRegexp.IsMatch((string)name);
		}

		/// <summary>
		/// Returns false only when disregard contains the name, using case-sensitive string
		/// equality; with a null list, any name is accepted.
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
		/// An invalid candidate is cleaned first, with a warning that names both forms. The
		/// anchored alternative drops a leading non-letter, and the other drops every character
		/// that is not a letter, digit or underscore, so "9my-name" becomes "myname". Numeric
		/// suffixes are then tried against disregard, ignoring case: with "button" and "Button1"
		/// taken, "Button" yields "Button2".
		/// </summary>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			if (!FormDesignerPart.IsValidInternalName(candidateName))
			{
				string withError = candidateName;
				candidateName = Regex.Replace(candidateName, "^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddWarningLine(string.Format(Messages.FormDesignerInternalNameNotSupported, withError, (object)candidateName));
			}

			// busco un nombre que no choque con ninguno de la lista
			string strNewName = candidateName;
			int suffix = 0;
			if (disregard != null)
			{
				while (disregard.Exists(disregardStr => string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase)))
				{
					candidateName = String.Format("{0}{1}", strNewName, ++suffix);
				}
			}

			return candidateName;
		}
		/// <summary>
		/// Gives n a name based on its CandidateInternalName that matches no other node's name in
		/// the tree, ignoring case.
		/// </summary>
		public void SetNewInternalName(BaseDesignerNode n)
		{
			BaseDesignerNodeCollection nodes = this.GetNodesCollection(true);
			List<string> alreadyTaken = new List<string>();
			foreach (BaseDesignerNode node in nodes)
			{
				if (node != n)
				{
					alreadyTaken.Add(node.InternalName);
				}
			}
			n.Attributes.SilentSetPropertyValue("InternalName", this.GetNewInternalName(n.CandidateInternalName, alreadyTaken));
		}

		/// <summary>
		/// Import entry point for part data. When the import carries a Data child, the object is
		/// removed from importedWebPanels, so OnSaveKBObject regenerates it instead of releasing
		/// it. The Data content is loaded as FormDesignerData, converted by version as in
		/// DeserializeData, and read in ImportExport format. The part is then marked dirty so the
		/// imported tree is saved.
		/// </summary>
		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			if (((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0 && importedWebPanels != null)
			{
				if (importedWebPanels.Contains(((FormDesignerPart)formDesignerPart).KBObject.Guid))
				{
					importedWebPanels.Remove(((FormDesignerPart)formDesignerPart).KBObject.Guid);
				}
			}

			FormDesignerPart part = (FormDesignerPart)formDesignerPart;

			if (((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element) && ((XPathNavigator)partNavigator).Name == "Data")
			{
				XmlDocument n_Document = new XmlDocument();
				// XPathNavigator.ToString returns the node's string value; here that is the CDATA
				// text written by KmwFormDesignerPartSerializer, which holds the FormDesignerData
				// XML.
				n_Document.LoadXml(partNavigator.ToString());

				XmlElement n_Data = (XmlElement)n_Document.SelectSingleNode("FormDesignerData");
				if (n_Data.GetAttribute("GeneratorId") != null)
				{
					XmlAttribute guidAttribute = n_Data.GetAttributeNode("GeneratorId");
					part.GeneratorManagerGuid = new Guid(guidAttribute.Value);

					Version v2 = (part.GeneratorManager as GeneratorManager).GetPlugInVersion();

					//obtenemos la version con el que lo escribimos originalmente, sino setamos la que trabajan los basedesignerrootnode
					XmlAttribute versionAtt = n_Data.GetAttributeNode("GeneratorVersion");
					Version v1 = versionAtt != null ? new Version(versionAtt.Value) : new Version("10.8.1.6");

					IFormDesignerVersionAdapter versionAdapter = part.GetGeneratorManager().GetDataVersionAdapter();
					if (versionAdapter != null && v1 < v2)
					{
						versionAdapter.ConvertBeforeRead(n_Document, v1, v2);

						n_Data = (XmlElement)n_Document.SelectSingleNode("FormDesignerData");
					}

					part.DeserializeDataFrom(n_Data, part.GeneratorManager, FormDesignerPart.SerializationFormat.ImportExport);
					if (versionAdapter != null && v1 < v2)
					{
						// Passes true here, where DeserializeData passes false.
						versionAdapter.ConvertAfterRead(part, n_Document, v1, v2, true);
					}

					part.Dirty = true;

					return;
				}
				else
				{
					part.GeneratorManagerGuid = null;
				}
			}
		}
		/// <summary>
		/// Adds one entry per node in tree order, keeping duplicates and null names as they are.
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			List<string> uniqueNamesList = new List<string>();
			foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
			{
				uniqueNamesList.Add(baseDesignerNode.InternalName);
			}
			return uniqueNamesList;
		}

		/// <summary>
		/// Only nodes with a non-empty generator-used name are added.
		/// </summary>
		internal List<string> GetAllNamesUsedInGeneraor()
		{
			List<string> uniqueNamesList = new List<string>();
			foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
			{
				if (!string.IsNullOrEmpty(baseDesignerNode.InternalNameUsedInGenerator))
				{
					uniqueNamesList.Add(baseDesignerNode.InternalNameUsedInGenerator);
				}
			}
			return uniqueNamesList;
		}

		/// <summary>
		/// A lazy sequence: entities of this part type are scanned only as it is enumerated. An
		/// entity is kept when its owner key's type matches the object type the generator produces
		/// and the loaded object's designer part is bound to genGuid. WebPanel keys load through
		/// KBObject.Get, and any other matching type loads as an SD panel by id.
		/// </summary>
		public static IEnumerable<Jalnora.Architecture.Common.Objects.KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			IGeneratorManager genManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);
				if (key == null || key.Type != genManager.GetGeneratedObjectGuid())
				{
					continue;
				}

				Jalnora.Architecture.Common.Objects.KBObject kbObject;
				if (key.Type == ObjClass.WebPanel)
				{
					kbObject = Jalnora.Architecture.Common.Objects.KBObject.Get(model, key);
				}
				else
				{
					kbObject = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
				}

				if (kbObject == null)
				{
					continue;
				}

				FormDesignerPart part = kbObject.Parts.Get<FormDesignerPart>();
				if (part != null && part.GeneratorManagerGuid.HasValue &&
					part.GeneratorManagerGuid.Value == genGuid)
				{
					yield return kbObject;
				}
			}
		}
		/// <summary>
		/// Designer node references are added only when the bound generator produces web panels;
		/// otherwise only the base part references are returned.
		/// </summary>
		public override IEnumerable<EntityReference> GetPartReferences()
		{
			List<EntityReference> references =
				new List<EntityReference>(base.GetPartReferences());

			if (this.GeneratorManager != null &&
				this.GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					references.AddRange(node.GetKBObjectReferences());
				}
			}

			return references;
		}

		/// <summary>
		/// Export serializer. It writes a Data element whose CDATA holds FormDesignerData XML in
		/// ImportExport format, with the same GeneratorId and GeneratorVersion attributes as the
		/// internal blob, and Import reads this text back. When no generator is bound it writes
		/// nothing and returns false.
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
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement dataElement = xmlDocument.CreateElement("FormDesignerData");
				part.SerializeDataTo(dataElement, FormDesignerPart.SerializationFormat.ImportExport);
				xmlDocument.AppendChild(dataElement);

				XmlAttribute guidAttribute = xmlDocument.CreateAttribute("GeneratorId");
				guidAttribute.Value = part.GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(guidAttribute);
				XmlAttribute versionAttribute = xmlDocument.CreateAttribute("GeneratorVersion");
				versionAttribute.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
				dataElement.Attributes.Append(versionAttribute);

				string data;
				using (StringWriter stringWriter = new StringWriter())
				{
					using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
					{
						// Indentation affects only how the exported text reads; Import parses it
						// again with LoadXml.
						xmlWriter.Formatting = Formatting.Indented;
						xmlDocument.Save(xmlWriter);
						data = stringWriter.ToString();
					}
				}

				writer.WriteValue(KmwElementType.CData, null, data);
				writer.WriteEndElement();
				return true;
			}
		}
	}
}
