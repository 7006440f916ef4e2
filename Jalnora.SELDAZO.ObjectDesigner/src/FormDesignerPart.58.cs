/*
 * Keeps a designer node tree as a part of a web panel or SD panel object, and binds it to a
 * generator manager through a stored Guid. SerializeData and the Kmw serializer write the tree
 * under a FormDesignerData element carrying GeneratorId and GeneratorVersion. DeserializeData and
 * Import read that element back, and when the stored version is older than the current plug-in
 * version they run the version adapter before and after the tree is rebuilt. On save,
 * OnSaveKBObject decides whether to regenerate. GenerateObjectContent then checks authorization,
 * updates resources and runs UpdateObject, which rewrites variables, form or layout, rules and
 * events before printing a change summary. Control-collection state is created by
 * StartCollectControls, filled during generation, closed by EndCollectControls, read by event
 * generation and cleared by ReleaseCollectControls.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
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
	[System.Runtime.InteropServices.Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{


		/// <summary>
		/// Null means the part is not bound to any generator. ShouldIgnorePart,
		/// ShouldUpdateObjectContents, GetObjects and the GeneratorManager property all test this
		/// value.
		/// </summary>
		internal Guid? GeneratorManagerGuid { get; set; }

		public bool ShouldIgnorePart()
		{
			// The Guid is assigned in DeserializeData, so stored data is loaded first; only then
			// does the test below reflect the persisted binding.
			this.EnsureDeserialization();
			return !this.GeneratorManagerGuid.HasValue;
		}

		/// <summary>
		/// Unbinds the part and drops its node tree. OnSaveKBObject calls this instead of
		/// regenerating for objects listed in importedWebPanels.
		/// </summary>
		public void ReleaseObject()
		{
			this.GeneratorManagerGuid = null;
			this.Mode = Mode.Normal;
			this.Reset();
			this._RootNode = null;
		}



		/// <summary>
		/// Sets the generator manager of the part and creates its root node.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			// The Guid must be set before the last line, because the GeneratorManager property
			// resolves the manager from this Guid and is null without it.
			this.GeneratorManagerGuid = generatorManager.Id;
			this.Dirty = true;
			// Replaces any existing tree with a fresh root node built by the newly bound manager.
			this._RootNode = (BaseDesignerRootNode)this.GeneratorManager.CreateRootNode(this);
		}

		#region GetSettingsProperties

		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			// Settings are resolved by the bound manager against this part's model.
			return this.GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		internal GeneratorManager GetGeneratorManager()
		{
			return this.GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Resolved again on every access from the package's manager registry, using the stored
		/// Guid.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (this.GeneratorManagerGuid.HasValue)
				{
					return (IGeneratorManager)this.GeneratorManagers.GetGeneratorManager(this.GeneratorManagerGuid.Value);
				}
				return null;
			}
		}

		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				// The package is looked up on each call by its Guid.
				Package package = PackageManager.Manager.GetPackage(Package.Guid) as Package;
				return (IGeneratorManagers)package.GetIGeneratorsManagers();
			}
		}

		#endregion

		#region Events
		/// <summary>
		/// Occurs when the metadata of a form has been changed (mainly by applying operations to the form)
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is flagged as element-modified first, and only then are any attached
			// handlers notified with the operation that caused the change.
			this.SetModeModified(Modification.Element, null);

			if (this.OnMetadataChange != null)
				this.OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}



		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			// When there is no root node the result is empty. Otherwise the root comes first,
			// followed by whatever NodesCollection adds, with recursive passed through unchanged.
			BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
			if (this.RootElement != null)
			{
				collection.Add(this.RootElement);
				this.RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
		}

		#endregion

		#region Serialization

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}

		public BaseDesignerRootNode RootElement
		{
			get { return this._RootNode; }
		}

		protected override byte[] SerializeData()
		{
			// When the part is unbound the document stays empty, so a later DeserializeData finds
			// no FormDesignerData element and leaves the part unbound.
			XmlDocument doc = new XmlDocument();

			if (this.GeneratorManager != null)
			{
				XmlElement dataElement = doc.CreateElement("FormDesignerData");

				// The tree is written as a child element before the identifying attributes are
				// added to the data element.
				SerializeDataTo(dataElement, SerializationFormat.Internal);

				doc.AppendChild(dataElement);

				XmlAttribute id = doc.CreateAttribute("GeneratorId");
				// The "D" format is 32 hex digits in hyphen-separated groups, which new
				// Guid(string) in the read paths parses back.
				id.Value = this.GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(id);

				XmlAttribute version = doc.CreateAttribute("GeneratorVersion");
				// DeserializeData and Import compare this stored version with the current plug-in
				// version to decide whether conversion is needed.
				version.Value = this.GetGeneratorManager().GetPlugInVersion().ToString();
				dataElement.Attributes.Append(version);
			}

			return Jalnora.Common.Helpers.Convert.ToByteArray(doc);
		}

		/// <summary>
		/// Clipboard is 1, so Internal is 2 and ImportExport is 3.
		/// </summary>
		public enum SerializationFormat { Clipboard = 1, Internal, ImportExport }

		/// <summary>
		/// Writes the root node as a child element named after the root node's full type name. It
		/// returns false only when dataElement is null, and it requires RootElement to be set.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if (dataElement != null)
			{
				XmlElement formElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				this.GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
				RootElement.ToXml(formElement, format);
				dataElement.AppendChild(formElement);

				return true;
			}
			return false;
		}

		protected override void DeserializeData(Byte[] data)
		{
			// FormDesignerData is looked up as the document element of the stored bytes.
			XmlElement formElement = Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData") as XmlElement;

			// A missing element or an empty GeneratorId unbinds the part without building a tree.
			if (formElement == null || string.IsNullOrEmpty(formElement.GetAttribute("GeneratorId")))
			{
				this.GeneratorManagerGuid = null;
				return;
			}

			// The data is copied into a standalone document, s, which the version adapter rewrites
			// in place.
			XmlDocument s = new XmlDocument();
			s.AppendChild(s.ImportNode(formElement, true));

			XmlAttribute generatorId = formElement.GetAttributeNode("GeneratorId");
			this.GeneratorManagerGuid = new Guid(generatorId.Value);

			Version current = (this.GeneratorManager as GeneratorManager).GetPlugInVersion();
			XmlAttribute generatorVersion = formElement.GetAttributeNode("GeneratorVersion");
			// When the version attribute is absent, the data is treated as that fixed default
			// version.
			Version origin = generatorVersion != null ? new Version(generatorVersion.Value) : new Version("10.8.1.6");

			IFormDesignerVersionAdapter dataVersionAdapter = this.GetGeneratorManager().GetDataVersionAdapter();

			// Convert data for version changes
			if (dataVersionAdapter != null && origin < current)
			{
				dataVersionAdapter.ConvertBeforeRead(s, origin, current);
				formElement = (XmlElement)s.SelectSingleNode("FormDesignerData");
			}
			this.DeserializeDataFrom(formElement, this.GeneratorManager, SerializationFormat.Internal);
			// The after-read step receives the rebuilt part together with the converted document.
			// Here the last flag is false, while Import passes true.
			if (dataVersionAdapter != null && origin < current)
			{
				dataVersionAdapter.ConvertAfterRead(this, s, origin, current, false);
			}
		}

		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// Only the first child is read, which is the root-node element that SerializeDataTo
			// writes. The method returns false when there is no child or when that child is not an
			// element.
			if (dataElement != null && dataElement.FirstChild != null)
			{
				using (ScopedModelObjectCache cache = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
				{
					XmlDocument doc = new XmlDocument();
					// The child is imported into its own document so FromXml receives an element
					// rooted there.
					doc.AppendChild(doc.ImportNode(dataElement.FirstChild, true));
					XmlElement child = doc.FirstChild as XmlElement;
					if (child != null)
					{
						bool avoidDirty = true;
						// Both name lists start empty and are discarded after the read.
						List<string> disregard = new List<string>();
						List<string> disregard2 = new List<string>();
						// A fresh root node replaces any existing tree before it is filled from
						// XML.
						_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
						this.RootElement.FromXml(child, SerializationFormat.Internal, ref disregard, ref disregard2, avoidDirty);
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region IXPathNavigable
		public XPathNavigator CreateNavigator()
		{
			// XPath queries run over the node tree starting at RootElement.
			return new FormDesignerXPathNavigator(this.RootElement);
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

		#region Validation

		public override bool ValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// Base validation runs first. The generator checks below apply only when the part is
			// bound.
			bool valid = base.ValidateData(output);
			if (this.GeneratorManager != null)
			{
				// Because && short-circuits, ValidatePart is skipped when base validation already
				// failed.
				valid = valid && this.GetGeneratorManager().ValidatePart(this);

				foreach (BaseDesignerNode baseDesignerNode in this.GetNodesCollection(true))
				{
					// The &= operator does not short-circuit, so every node's ValidateData runs
					// and adds its messages even after an earlier node fails.
					valid &= baseDesignerNode.ValidateData(output);
				}
			}
			return valid;
		}

		#endregion

		#region Output generation

		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			// The result is the manager Guid and the resource id joined by an underscore, for
			// example "<guid>_Images". It names the model property that holds the imported
			// resource version.
			return string.Format("{0}_{1}", this.GeneratorManager.Id.ToString(), att.Id);
		}

		public KBObject SDPanel
		{
			// Returns null unless the owning object is an SDPanel. In the application environment,
			// when the panel is open in a document, the document's object is returned instead.
			get
			{
				SDPanel sdPanel = this.KBObject as SDPanel;

				if (sdPanel == null)
				{
					return null;
				}

				if (Connector.EnvironmentType == EnvironmentType.Application)
				{
					IGxDocument docOpen;
					if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out docOpen))
					{
						sdPanel = docOpen.Object as SDPanel;
					}
				}

				return sdPanel;
			}
		}

		private static void ImportGeneratorResources(object part)
		{
			// Resources are imported only when the environment is neither Server nor Console.
			if (Connector.EnvironmentType != EnvironmentType.Server && Connector.EnvironmentType != EnvironmentType.Console)
			{
				((FormDesignerPart)part).GeneratorManager.BeforeImportGeneratorResources((FormDesignerPart)part);
				// Only resource definitions whose GeneratorId matches this part's generator are
				// considered.
				foreach (ResourceDefAttribute rAtt in ((IGeneratorManager)((FormDesignerPart)part).GeneratorManager).GetResourcesDefinitionAttributes().Where(r =>
					r.GeneratorId == ((FormDesignerPart)part).GeneratorManager.Id))
				{
					var pVersion = new Version(((FormDesignerPart)part).KBObject.Model.GetPropertyValue<string>(((FormDesignerPart)part).GetResourcePropertyName(rAtt)));
					var iVersion = rAtt.Version;
					// Resource objects are updated only when the version stored in the model
					// property is older than the definition's version. For example, stored 1.0
					// against defined 1.1 updates, while 1.1 against 1.1 does not.
					if (pVersion < iVersion)
					{
						((IGeneratorManager)((FormDesignerPart)part).GeneratorManager).UpdateResourceObjects(((FormDesignerPart)part).Model,
						rAtt);
					}
				}
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// Objects listed in importedWebPanels are unbound and not regenerated. Import removes
			// an object from this list when its data carries a Data element.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}
			if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		/// <summary>
		/// Authorization is checked first; when it is refused, a notice is shown and the object is
		/// left untouched. Otherwise the order is resources, output pane, optional layout version
		/// bump, UpdateObject, summary, release of collection state, and finally the generator's
		/// after-generate hook.
		/// </summary>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int k = 0;
			string name = string.Empty;
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.Id, (KBModel)part.Model, out k, out name))
			{
				HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, name);
				return;
			}
			ImportGeneratorResources(part);

			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Show();
			CommonServices.Output.AddText(string.Format(Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

			// The layout version number is incremented only for dynamic-layout generators, and
			// only when this part has changes.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				IGeneratorManager igm = part.GeneratorManager;
				if (igm.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					(part.RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
				}
			}

			BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
			BaseCollection<MethodCode> newMethods, deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;

			UpdateObject(part, out newVariables, out sameVariables, out deleteVariables,
				 out newMethods, out deleteMethods, out sameMethods);

			part.ShowMessages(newVariables, deleteVariables, sameVariables, newMethods,
				deleteMethods, sameMethods);

			// Collection state is cleared only after ShowMessages has used the change lists.
			part.ReleaseCollectControls();

			GeneratorManager gm = part.GeneratorManager as GeneratorManager;
			gm.GeneratorEntryPoint.AfterGenerateObject(part);
		}

		internal static void AfterSaveKBObject(
			object part)
		{
			// Hands the part to the generator entry point's after-save hook.
			IGeneratorManager igm = (IGeneratorManager)((FormDesignerPart)part).GeneratorManager;
			GeneratorManager gm = igm as GeneratorManager;
			gm.GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// Returns false for unbound parts and true when this part has changes. For a clean
		/// WebPanel part it returns true only if the web form part has changes; clean parts of
		/// other objects return false.
		/// </summary>
		static private bool ShouldUpdateObjectContents(object part)
		{
			if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
			{
				return false;
			}
			if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}
			if (((KBObjectPart)part).KBObject is WebPanel)
			{
				WebFormPart webFormPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();
				return webFormPart.Dirty || webFormPart.DirtyProperties.Count > 0;
			}
			return false;
		}

		/// <summary>
		/// Runs the same regeneration as the save path but discards the change lists, so nothing is
		/// printed.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
			BaseCollection<MethodCode> newMethods, deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;
			UpdateObject(this, out newVariables, out sameVariables, out deleteVariables,
				 out newMethods, out deleteMethods, out sameMethods);
		}

		/// <summary>
		/// All outputs start as null. For an object that is neither a WebPanel nor an SDPanel they
		/// stay null, and a null events list is stored.
		/// </summary>
		static private void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastVariables, lastEvents;

			newVariables = null;
			sameVariables = null;
			deleteVariables = null;

			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// The previous generation's variable list is read before generating. The
			// panel-specific routine updates it by reference, and
			// UpdateInformationOfGeneratedItems then persists it.
			lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			lastEvents = null;

			if (((KBObjectPart)part).KBObject is WebPanel)
			{
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((KBObjectPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables,
				out deleteVariables, out sameVariables, out newMethods, out deleteMethods,
				out sameMethods, out lastEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// The order matters. Web form generation collects the control maps that event generation
		/// reads, and validation runs only after variables, form, rules and events are all
		/// rewritten.
		/// </summary>
		static private void OnSaveWebPanel(object part, ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
			OutputMessages errors;

			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			GenerateWebForm((FormDesignerPart)part);

			GenerateRules((FormDesignerPart)part);

			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods,
				out deleteMethods, out sameMethods, out lastEvents);

			// When validation fails, the collection state is cleared before the exception carries
			// the validation messages out.
			errors = new OutputMessages();
			if (!((KBObjectPart)part).KBObject.Validate(errors))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.FormDesignerValidationError, ((KBObjectPart)part).KBObject.Name), errors);
			}
		}

		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// The stored list of previously generated events seeds the generator, which updates it
			// by reference.
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> outMethods;
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part,
				((SourcePart)part.KBObject.Parts.Get<EventsPart>()).Source,
				sameVariables,
				deleteVariables,
				part._sameControls, part._deleteControls, out newMethods, out deleteMethods,
				out sameMethods, ref lastEvents, out outMethods);

			// The customization pass runs only when a handler is attached, and only for method
			// fragments whose definition has User visibility. A handler can replace the source
			// through Str_Source.
			if (part.OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment m in outMethods)
				{
					if (m is MethodCode)
					{
						MethodCode method = (MethodCode)m;
						if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
								UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source,
									method.Node,method.MethodDefAttribute);

								part.OnBeforeSaveUserMethod(part, args);

								method.Source = args.Str_Source;
						}
					}
				}
			}
			// Every fragment, whether a method or not, is written one per line, and the result
			// replaces the whole events source.
			StringBuilder output = new StringBuilder();
			foreach (CodeFragment m in outMethods)
			{
				output.AppendLine(m.ToString());
			}

			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = output.ToString();
			// The events part is invalidated after its source has been replaced.
			eventsPart.OnInvalidate();

		}

		/// <summary>
		/// Generated rules live in a named fixed slot inside the rules source, and the rest of the
		/// source is kept. With new rules, an existing slot is replaced only when its content
		/// differs, and a missing slot is added at the start. With no rules (null), an existing
		/// slot is removed. The part is marked dirty only when its source changes.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			// Get the source of the rule of the generator
			string sourceRuleOfGenerator = (string)Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateRules(formDesignerPart);

			RulesPart part = (RulesPart)formDesignerPart.KBObject.Parts.Get<RulesPart>();

			string restOfRules = part.Source;
			string fixedSlotName = (string)formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

			if (sourceRuleOfGenerator != null)
			{
				if (FixedSlotHelper.HasSlot(fixedSlotName, restOfRules))
				{
					// Replace the slot only when its content differs from the generated rules
					if ((string)FixedSlotHelper.GetSlotContent(fixedSlotName, restOfRules) != sourceRuleOfGenerator)
					{
						part.Source = FixedSlotHelper.ReplaceSlot(fixedSlotName, restOfRules, sourceRuleOfGenerator);
						part.Dirty = true;
					}
				}
				else
				{
					part.Source = FixedSlotHelper.AddSlotAtStart(fixedSlotName, restOfRules, sourceRuleOfGenerator);
					part.Dirty = true;
				}
			}
			else if (FixedSlotHelper.HasSlot(fixedSlotName, restOfRules))
			{
				part.Source = FixedSlotHelper.RemoveSlot(fixedSlotName, restOfRules);
				part.Dirty = true;
			}
		}

		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// Variables are generated through the web-panel routine; the updated list comes back
			// as the return value.
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Wrapping generation in Start and EndCollectControls records each control named
			// during generation, so the same and deleted control maps exist for event generation.
			part.StartCollectControls();
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}

		/// <summary>
		/// Builds the SD panel in a fixed order: variables, then the layout inside the
		/// control-collection window, then events from the virtual events source, then user
		/// customization. The pieces are assembled into a detail XML that is loaded into the
		/// pattern panel element. Validation comes last.
		/// </summary>
		static private void OnSaveSDPanel(object part, ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> outMethods;
			SDPanel pnl = ((FormDesignerPart)part).SDPanel as SDPanel;

			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part,
				out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart variablesPart = (VariablesPart)pnl.GetPart();

			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The layout must be produced between Start and EndCollectControls, because event
			// generation below reads the control maps that this step fills.
			string layout = (string)((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
			((FormDesignerPart)part).EndCollectControls();

			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents((FormDesignerPart)part,
				new VirtualEventsPart((KBObject)((FormDesignerPart)part).KBObject).Source,
				sameVariables,
				deleteVariables,
				((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods,
				out sameMethods, ref lastEvents, out outMethods);

			#region Users Events customization.

			if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment m in outMethods)
				{
					if (m is MethodCode)
					{
						MethodCode method = (MethodCode)m;
						if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source,
								method.Node, method.MethodDefAttribute);

							((FormDesignerPart)part).OnBeforeSaveUserMethod(part, args);

							method.Source = args.Str_Source;
						}
					}
				}
			}
			#endregion

			StringBuilder output = new StringBuilder();
			foreach (CodeFragment m in outMethods)
			{
				output.AppendLine(m.ToString());
			}

			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			// Conditions are always written as an empty attribute.
			string conditions = "";

			StringBuilder detail = new StringBuilder();
			detail.Append("<detail variables=\"");
			// SecurityElement.Escape replaces the characters <, >, &, " and ' with entities, so
			// each attribute value survives LoadXml.
			detail.Append(SecurityElement.Escape(variables));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape((string)EventCodeIndenter.IndentEventCode(output.ToString())));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(pnl.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			// The layout is appended unescaped as child markup. It must therefore be well-formed
			// XML, or LoadXml throws an XmlException.
			detail.Append(layout);
			detail.Append("</detail>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(detail.ToString());
			// The panel element is rebuilt from the assembled detail element.
			pnl.PatternPart.PanelElement.FromXml(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);

			((FormDesignerPart)part).KBObject.Validate();

			// When the panel is open in the application, the first virtual layout part of its
			// document is marked dirty.
			if (Connector.EnvironmentType == EnvironmentType.Application)
			{
				IGxDocument docOpen;
				if (UIServices.DocumentManager.IsOpenDocument(pnl, out docOpen))
				{
					foreach (IGxDocumentPart documentPart in docOpen.GetDocumentParts())
					{
						if (documentPart.Part is VirtualLayoutPart)
						{
							documentPart.Dirty = true;
							break;
						}
					}
				}
			}

			OutputMessages errors = new OutputMessages();
			// As on the web panel path, a failed validation clears the collection state and throws
			// with the collected messages.
			if (!((FormDesignerPart)part).KBObject.Validate(errors))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), errors);
			}
		}

		/// <summary>
		/// Updates the information of the items generated on method GenerateWebForm of the partGenerator.
		/// </summary>
		/// <param name="lastVariables"></param>
		/// <param name="lastEvents"></param>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Every node refreshes the properties it recorded for generation. The root then stores
			// the variable, event and control lists, where _lastControls is the list that
			// EndCollectControls assigned.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(this._lastControls);
		}


		#endregion

		#region Collecting Items generated


		/// <summary>
		/// Release the collections of the controls collected while generating
		/// </summary>
		private void ReleaseCollectControls()
		{
			// Called after the summary is shown and before validation exceptions are thrown.
			// Afterwards the control maps are null until the next StartCollectControls.
			this._sameControls = null;
			this._deleteControls = null;
			this._newControls = null;
			this._newLastControls = null;
		}

		/// <summary>
		/// Adds the last controls to the controls to remove
		/// </summary>
		private void EndCollectControls()
		{
			// Controls matched during generation were removed from _lastControls, so what remains
			// is deleted. For example, previous {A, B} with A renamed to A2 and a new C gives same
			// {A: A2}, delete {B} and new last {A2, C}.
			_deleteControls.AddRange(this._lastControls);
			this._lastControls = _newLastControls;

			this._insideWebFormGenerator = false;
		}

		private bool RuningFormGenerator
		{
			get { return this._insideWebFormGenerator; }
		}

		/// <summary>
		/// Starts collecting the items generated in order to know which items should be
		/// deleted after regenerating and wich the replaced
		/// </summary>
		private void StartCollectControls()
		{
			// This must run before generation. Otherwise BeforeReturnGetControlNameFromId is
			// ignored, and the maps read by event generation are left from the previous run or
			// null.
			this._insideWebFormGenerator = true;
			this._sameControls = new Dictionary<string, string>();
			this._deleteControls = new BaseCollection<string>();
			this._newControls = new BaseCollection<string>();
			// The previous run's control names come from the root node's stored list.
			this._lastControls = this.RootElement.LastGeneratedControls();
			this._newLastControls = new List<string>();
		}

		/// <summary>
		/// Registers the name of a generated control in order to generate the sameControls
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Names are recorded only inside a collection window, and controls with Save
			// visibility are skipped.
			if (this.RuningFormGenerator)
			{
				if (controlDefAtt.ControlVisibilityType != ControlVisibilityType_Enum.Save)
				{
					// A name seen in the previous run is mapped old to new and removed from
					// _lastControls, so EndCollectControls will not delete it. Unseen names are
					// treated as new.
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
			}
		}

		#endregion

		#region Output Customization

		/// <summary>
		/// Prints the change summary. Sections appear in a fixed order, each only when it is
		/// non-empty and each followed by a blank line. Renames are listed only when the old and
		/// new names differ.
		/// </summary>
		private void ShowMessages(BaseCollection<FormVariable> newVariables,
			BaseCollection<FormVariable> deleteVariables,
			BaseCollection<FormVariable> sameVariables,
			BaseCollection<MethodCode> newMethods,
			BaseCollection<MethodCode> deleteMethods,
			BaseCollection<ReplaceMethod> sameMethods)
		{
			CommonServices.Output.AddLine(Messages.Success);

			StringBuilder varsMsg = new StringBuilder();

			if (newVariables.Count > 0)
			{
				newVariables.FindAll(delegate(FormVariable formVariable) { return true; });
				// Lists are built as the first name, then ", " before each later one; for example
				// a, b, c becomes "a, b, c".
				varsMsg.Append(newVariables[0].Variable.Name);
			}
			for (int i = 1; i < newVariables.Count; i++)
			{
				varsMsg.AppendFormat(", {0}", newVariables[i].Variable.Name);
			}

			StringBuilder delVarsMsg = new StringBuilder();
			if (deleteVariables.Count > 0)
			{
				delVarsMsg.Append(deleteVariables[0].Variable.Name);
			}
			for (int i = 1; i < deleteVariables.Count; i++)
			{
				delVarsMsg.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
			}
			OutputMessages varsMsgs = new OutputMessages();
			foreach (FormVariable v in sameVariables)
			{
				if (v.ReplacedFormVariable.Variable.Name != v.Variable.Name)
				{
					varsMsgs.Add(new OutputError(string.Format(Messages.VariableRenamedLine, v.ReplacedFormVariable.Variable.Name, v.Variable.Name), MessageLevel.Message));
				}
			}

			OutputMessages eventsMsg = new OutputMessages();
			EventsPart eventsPart = KBObject.Parts.Get<EventsPart>();

			StringBuilder methodsMsg = new StringBuilder();

			if (newMethods.Count > 0)
			{
				// A new User-visibility method gets a clickable entry. Events point to an
				// EventPosition and other method types to a SubroutinePosition, while entries
				// without a position are used when the object has no events part.
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Message,
								new EventPosition(eventsPart, newMethods[0].Name)));
						}
						else
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Message));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Message,
								new SubroutinePosition(eventsPart, newMethods[0].Name)));
						}
						else
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Message));
						}
					}
				}
				methodsMsg.Append(newMethods[0].Name);
			}
			// This loop repeats for later items the first-item handling above, and also appends
			// each name.
			for (int i = 1; i < newMethods.Count; i++)
			{
				methodsMsg.AppendFormat(", {0}", newMethods[i].Name);

				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Message,
								new EventPosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Message));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Message,
								new SubroutinePosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							eventsMsg.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Message));
						}
					}
				}
			}
			StringBuilder delMethodsMsg = new StringBuilder();
			if (deleteMethods.Count > 0)
			{
				delMethodsMsg.Append(deleteMethods[0].Name);
			}
			for (int i = 1; i < deleteMethods.Count; i++)
			{
				delMethodsMsg.AppendFormat(", {0}", deleteMethods[i].Name);
			}

			OutputMessages sameMethodsMsgs = new OutputMessages();
			foreach (ReplaceMethod v in sameMethods)
			{
				// Only renamed methods are reported; the message carries both names and both
				// types.
				if (v.NewMethod.Name != v.OldMethod.Name)
				{
					sameMethodsMsgs.Add(new OutputError(string.Format(Messages.MethodRenamedLine, v.OldMethod.Name, v.NewMethod.Name, v.OldMethod.Type, v.NewMethod.Type), MessageLevel.Message));
				}
			}

			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Message));
				CommonServices.Output.Add(new OutputError(varsMsg.ToString(), MessageLevel.Message));
				CommonServices.Output.AddLine("");
			}
			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Message));
				CommonServices.Output.Add(new OutputError(delVarsMsg.ToString(), MessageLevel.Message));
				CommonServices.Output.AddLine("");
			}
			if (varsMsgs.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedVariables, varsMsgs.Count), MessageLevel.Message));
				CommonServices.Output.AddAll(varsMsgs, false);
				CommonServices.Output.AddLine("");
			}
			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Message));
				CommonServices.Output.Add(new OutputError(methodsMsg.ToString(), MessageLevel.Message));
				CommonServices.Output.AddLine("");
			}
			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Message));
				CommonServices.Output.Add(new OutputError(delMethodsMsg.ToString(), MessageLevel.Message));
				CommonServices.Output.AddLine("");
			}
			if (sameMethodsMsgs.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedMethods, sameMethodsMsgs.Count), MessageLevel.Message));
				CommonServices.Output.AddAll(sameMethodsMsgs, false);
				CommonServices.Output.AddLine("");
			}
			if (eventsMsg.Count > 0)
			{
				// Counts the User methods that were listed above for customization.
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerUserMethodsToCustomize, eventsMsg.Count), MessageLevel.Message));
				CommonServices.Output.AddAll(eventsMsg, false);
				CommonServices.Output.AddLine("");
			}
		}

		#endregion



		/// <summary>
		/// Generates the Layout sections when the layout has been changed and the designer needs regenerates.
		/// </summary>
		public void UpdateDynamicLayoutSections()
		{
			((IGeneratorManager)this.GeneratorManager).UpdateDynamicLayoutSections(this);
		}


		/// <summary>
		/// Indicates wether a given name is valid as an internal name.
		/// </summary>
		/// <param name="name">The name to test.</param>
		/// <returns>True if the name is valid as an internal name, false otherwise.</returns>
		internal static bool IsValidInternalName(object name)
		{
			// A valid name is a letter followed by letters, digits or underscores. For example
			// "abc_1" matches and "1abc" does not. A non-string argument throws at the cast.
			return validInternalNameRegexp.IsMatch((string)name);
		}

		/// <summary>
		/// Indicates wether a given name is not already being used.
		/// </summary>
		/// <param name="internalName">The name to test.</param>
		/// <returns>False if the name is in the disregard list, true otherwise.</returns>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			// A null list accepts any name. The check is case-sensitive, unlike
			// GetNewInternalName, which ignores case.
			if (disregard != null)
			{
				if (disregard.Contains(internalName))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets a new valid InternalName for this object.
		/// </summary>
		/// <returns>An valid internal name.</returns>
		/// <param name="candidateName">The name to test</param>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			// An invalid candidate loses one leading non-letter and every character outside
			// letters, digits and underscore; for example "9my-name" becomes "myname". The change
			// is reported as a warning.
			if (!IsValidInternalName(candidateName))
			{
				string oldName = candidateName;
				// Remove a leading non alphabetic character and all the characters not allowed in internal names.
				candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
				CommonServices.Output.AddWarningLine(string.Format(Messages.FormDesignerInternalNameNotSupported, oldName, candidateName));
			}
			string baseName = candidateName;
			int index = 0;
			if (disregard != null)
			{
				// Numeric suffixes are appended to the cleaned base until no disregarded name
				// matches, ignoring case. For example, base "Grid" with {"grid", "Grid1"} yields
				// "Grid2".
				while (disregard.Exists(delegate(string disregardStr) { return string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase); }))
				{
					candidateName = String.Format("{0}{1}", baseName, ++index);
				}
			}
			return candidateName;
		}

		/// <summary>
		/// Sets a new internal name for the designer node, different from the names of the other nodes.
		/// </summary>
		/// <param name="n"></param> 
		public void SetNewInternalName(BaseDesignerNode n)
		{
			// Nodes are compared by reference, so n's own current name does not block its new
			// name, but every other node's name does.
			BaseDesignerNodeCollection nodes = this.GetNodesCollection(true);
			List<string> disregard = new List<string>();
			foreach (BaseDesignerNode node in nodes)
			{
				if (object.ReferenceEquals(node, n))
				{
					continue;
				}
				disregard.Add(node.InternalName);
			}
			// The unique name is derived from n's candidate name and set silently.
			n.Attributes.SilentSetPropertyValue("InternalName",
				this.GetNewInternalName(n.CandidateInternalName, disregard));
		}

		#region Import
		internal static void Import(
			object formDesignerPart, object partNavigator,
			object options, BaseCollection<Guid> importedWebPanels)
		{
			// When the imported data has a Data child, the object is taken off importedWebPanels,
			// so OnSaveKBObject will regenerate it rather than release it.
			if (((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0 && importedWebPanels != null
					&& importedWebPanels.Contains(((KBObjectPart)formDesignerPart).KBObject.Guid))
			{
				importedWebPanels.Remove(((KBObjectPart)formDesignerPart).KBObject.Guid);
			}

			// The navigator moves to its first child element and is left there.
			if (((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element)
				&& ((XPathNavigator)partNavigator).Name == "Data")
			{
				XmlDocument s = new XmlDocument();
				// XPathNavigator.ToString returns the node's text value, which is the indented XML
				// that KmwFormDesignerPartSerializer wrote.
				s.LoadXml(partNavigator.ToString());
				XmlElement elem = (XmlElement)s.SelectSingleNode("FormDesignerData");
				if (null != elem.GetAttribute("GeneratorId"))
				{
					XmlAttribute generatorId = elem.GetAttributeNode("GeneratorId");
					((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(generatorId.Value);

					Version current = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
					XmlAttribute generatorVersion = elem.GetAttributeNode("GeneratorVersion");
					// The version handling matches DeserializeData, except that the tree is read
					// with ImportExport and the after-read flag is true.
					Version origin = generatorVersion != null ? new Version(generatorVersion.Value) : new Version("10.8.1.6");

					IFormDesignerVersionAdapter dataVersionAdapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();

					// Convert data for version changes
					if (dataVersionAdapter != null && origin < current)
					{
						dataVersionAdapter.ConvertBeforeRead(s, origin, current);
						elem = (XmlElement)s.SelectSingleNode("FormDesignerData");
					}
					((FormDesignerPart)formDesignerPart).DeserializeDataFrom(
						elem, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);
					if (dataVersionAdapter != null && origin < current)
					{
						dataVersionAdapter.ConvertAfterRead((FormDesignerPart)formDesignerPart, s, origin, current, true);
					}

						((Entity)formDesignerPart).Dirty = true;

				}
				else
				{
					((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Includes the root, and keeps duplicate names as they occur.
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			BaseDesignerNodeCollection nodes = this.GetNodesCollection(true);
			List<string> allInternalNames = new List<string>();
			foreach (BaseDesignerNode node in nodes)
			{
				allInternalNames.Add(node.InternalName);
			}
			return allInternalNames;
		}

		internal List<string> GetAllNamesUsedInGeneraor()
		{
			BaseDesignerNodeCollection nodes = this.GetNodesCollection(true);
			List<string> allNamesUsedInGenerator = new List<string>();
			foreach (BaseDesignerNode node in nodes)
			{
				// Nodes without a name used in generation are skipped.
				if (!string.IsNullOrEmpty(node.InternalNameUsedInGenerator))
				{
					allNamesUsedInGenerator.Add(node.InternalNameUsedInGenerator);
				}
			}
			return allNamesUsedInGenerator;
		}

		/// <summary>
		/// For a given generator id (plugin) returns all kbobjects derived from formdesignerpart which belong to the generator id.
		/// </summary>
		/// <param name="genGuid"></param>
		/// <param name="model"></param>
		/// <returns></returns>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			// Enumeration is lazy: nothing runs until the caller iterates, and the model is
			// scanned at that point.
			IGeneratorManager framework = (IGeneratorManager)((IGeneratorManagers)Package.GetPackage.GetIGeneratorsManagers()).GetGeneratorManager(genGuid);
			foreach (Entity ent in model.GetEntitiesByType(PartGuid))
			{
				EntityKey key = (EntityKey)model.GetCompoundKey((EntityKey)ent.Key);
				// Only entities whose compound key type equals the generator's generated object
				// type are kept.
				if (key == null || key.Type != framework.GetGeneratedObjectGuid())
				{
					continue;
				}

				KBObject item;
				// WebPanel keys are loaded as generic objects; other keys are loaded as SDPanels
				// by id.
				if (key.Type == ObjClass.WebPanel)
				{
					item = KBObject.Get(model, key);
				}
				else
				{
					item = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
				}
				if (item == null)
				{
					continue;
				}

				FormDesignerPart formPart = item.Parts.Get<FormDesignerPart>();
				if (formPart == null)
				{
					continue;
				}
				if (!formPart.GeneratorManagerGuid.HasValue)
				{
					continue;
				}
				// An object is yielded only when its part is bound to the requested generator.
				if (formPart.GeneratorManagerGuid.Value != genGuid)
				{
					continue;
				}
				yield return item;
			}
		}

		public override IEnumerable<EntityReference> GetPartReferences()
		{
			List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

			// Node references are added only when the bound generator produces web panels.
			if ((this.GeneratorManager ?? null) != null
				&& this.GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					references.AddRange(node.GetKBObjectReferences());
				}
			}

			return references;
		}

		#region Static Fields

		static Regex validInternalNameRegexp;

		static FormDesignerPart()
		{
			// This Guid has the same value as the class's Guid attribute; GetObjects scans model
			// entities by it.
			PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
			FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			// The pattern is compiled once and shared by IsValidInternalName.
			validInternalNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");
		}

		#endregion

		#region Kmw Serializer

		/// <summary>
		/// Writes a Data element holding the FormDesignerData XML as an indented text value, which
		/// Import parses back. It writes nothing and returns false when the part is unbound.
		/// </summary>
		class KmwFormDesignerPartSerializer : KmwElementSerializer
		{

			public override bool Serialize(object container, string property, Type type, object value,
	IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;
				if (part.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");

					XmlDocument doc = new XmlDocument();
					XmlElement dataElement = doc.CreateElement("FormDesignerData");

					// Unlike SerializeData, the tree is written in ImportExport format.
					part.SerializeDataTo(dataElement, SerializationFormat.ImportExport);

					doc.AppendChild(dataElement);

					XmlAttribute id = doc.CreateAttribute("GeneratorId");
					id.Value = part.GeneratorManager.Id.ToString("D");
					dataElement.Attributes.Append(id);

					XmlAttribute version = doc.CreateAttribute("GeneratorVersion");
					version.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
					dataElement.Attributes.Append(version);


					string val;
					using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
					{
						using (XmlTextWriter xtw = new XmlTextWriter(stringWriter))
						{
							xtw.Formatting = Formatting.Indented;
							doc.Save(xtw);
						}
						val = stringWriter.ToString();
					}
					writer.WriteValue(KmwElementType.Simple, null, val);

					writer.WriteEndElement();
					return true;
				}

				return false;
			}
		}

		#endregion

	}
}
