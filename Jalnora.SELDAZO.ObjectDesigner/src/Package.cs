/*
 * Adds a form designer part to the object types that generator managers produce, registers the
 * model and object properties they need, and exposes one creatable object type for each generator
 * that has settings. Knowledge-base events drive the rest of the work. Import events track which
 * web panels and SD panels are in an import, using a nesting counter. Save and delete events pass
 * designer parts to FormDesignerPart and refresh dynamic layout caches, while version-change and
 * close events refresh or clear those caches. Initialize must run first, because PostInitialize,
 * the descriptor methods, Create and the update methods all read the generator manager collection
 * it builds.
 */
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Artech.Common.Collections;

using Artech.Architecture.Common.Packages;
using Artech.Architecture.BL.Framework.Packages;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Properties;
using System.Xml.XPath;
using Artech.Common.Diagnostics;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using System.IO;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Common.Properties.Resolvers;
using LanviRa.Resources;
using static LanviRa.Utils.ImportExport;
using LanviRa.Resources.UI;
using Artech.Udm.Framework.References;
using Microsoft.Practices.CompositeUI.EventBroker;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("be15a055-f4cc-408a-9218-c71184d2bc61")]
	public class Package : AbstractPackage, IGxPackageBL
	{
		/// <summary>
		/// Key used by GetPackage to look this instance up in the PackageManager.
		/// </summary>
		public static readonly Guid Guid = LanviRa.Utils.Constants.ObjectDesignerPackageGuid;
		private IGeneratorManagers _IGeneratorManagers;
		/// <summary>
		/// GUIDs of web panels and SD panels in the imports now running. It is created lazily on
		/// the first BeforeImport, so it stays null until an import starts and is passed on as null
		/// to the save handler and ReadPart before then.
		/// </summary>
		private BaseCollection<Guid> _ImportedWebPanels;
		/// <summary>
		/// Import nesting depth, raised in OnBeforeImport and lowered in OnAfterImport. For
		/// example, nested imports take it 1, 2, then 1 (list kept), then 0, and only then is the
		/// list cleared, so an inner import never drops the outer one's entries.
		/// </summary>
		private int _ImportLevel;
		private static Guid UnknownPackage = new Guid("{3EA7E1C6-B849-4DF9-931A-070171A8A2F0}");

		public static Package GetPackage
		{
			get { return PackageManager.Manager.GetPackage(Guid) as Package; }
		}

		public override string Name
		{
			get { return "SELDAZO Object Designer"; }
		}

		[EventSubscription("event://KnowledgeBase/AfterImport")]
		public void OnAfterImport(object sender, KMImportEventArgs args)
		{
			_ImportLevel--;
			if (_ImportLevel == 0)
				_ImportedWebPanels.Clear();
		}

		[EventSubscription("event://KnowledgeBase/BeforeImport")]
		public void OnBeforeImport(object sender, KMImportEventArgs args)
		{
			if (_ImportedWebPanels == null)
				_ImportedWebPanels = new BaseCollection<Guid>();

			_ImportLevel++;

			foreach (IExportItem ei in args.Import.Items)
			{
				if (ei.Type == ObjClass.WebPanel || ei.Type == ObjClass.SDPanel)
				{
					_ImportedWebPanels.Add(ei.Guid);
				}
			}

			// Themes and generator resources are touched only when the import comes from an xpz,
			// its options allow tool updates, and the xpz references that part of UnknownPackage.
			if (EventsHandlers.GetImportXpz(args, out Xpz xpz)
				&& !ImportExport.IsDoNotUpdateToolsImportOptions(args.Import.Options))
			{
				if (xpz.HasReferenceTo(UnknownPackage, "Part", "0b6c8a65-e172-4196-a2b6-abd64ebd96d6", args.Model))
				{
					// Distinct generator ids across the imported web panels only; SD panels are
					// not scanned here. For example, three panels with ids A, A and B give [A, B],
					// so each generator's resources are imported once.
					List<Guid> guids = new List<Guid>();
					foreach (IExportItem exportItem in args.Import.Items.Where(i => i.Type == ObjClass.WebPanel))
					{
						if (TryGetFormDesignerGeneratorId(xpz, exportItem, args.Model, out Guid id) && !guids.Contains(id))
						{
							guids.Add(id);
						}
					}

					// Themes are updated once, with the model's default design style, before any
					// generator resources are imported, and only when at least one generator id
					// was found.
					if (guids.Any())
					{
						StyleTypes designStyle = default;
						string designStyleName = null;
						LanviRa.Utils.Services.CommonServices.DSCService.GetDefaultDesignStyle(args.Model, out designStyle, out designStyleName);
						ThemeImportHelper.UpdateThemes(args.Model, designStyle, designStyleName);
					}

					foreach (Guid id in guids)
					{
						// A new WebPanel of the model serves only to carry the model and generator
						// id into the part whose resources are imported.
						FormDesignerPart.ImportGeneratorResources(new FormDesignerPart(new WebPanel(args.Model), id));
					}
				}
			}
		}

		/// <summary>
		/// Finds the form designer part's Data element in the object's xpz XML and parses its text
		/// as a separate XML document. It then reads GeneratorId from that document's root. Any
		/// exception, such as malformed XML or an invalid GUID, is logged and leaves id empty. The
		/// method returns false when there is no object XML, no part data, no attribute, or the
		/// attribute holds the empty GUID.
		/// </summary>
		private static bool TryGetFormDesignerGeneratorId(Xpz xpz, IExportItem exportItem, KBModel model, out Guid id)
		{
			id = Guid.Empty;
			try
			{
				XmlNode objectXml = xpz.GetObjectXml(exportItem.QualifiedName);
				if (objectXml != null)
				{
					string partInnerXml = objectXml.SelectSingleNode($".//Part[@type='{LanviRa.Utils.Constants.FormDesignerPartGUID}']/Data")?.InnerText;
					if (!string.IsNullOrEmpty(partInnerXml))
					{
						XmlDocument partXmldocument = new XmlDocument();
						partXmldocument.LoadXml(partInnerXml);
						string idValue = partXmldocument.DocumentElement?.Attributes["GeneratorId"]?.Value;
						if (idValue != null)
						{
							id = new Guid(idValue);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				ErrorHandler.ExceptionToAllLogs(ex, model);
			}

			return id != Guid.Empty;
		}

		/// <summary>
		/// The generator managers must exist before PostInitialize and the descriptor queries,
		/// which enumerate them; the category and the part type are registered here as well.
		/// </summary>
		public override void Initialize(IGxServiceProvider services)
		{
			base.Initialize(services);

			LoadGeneratorsManagers();
			LoadCategories();
			LoadPartTypes();
		}

		private void LoadGeneratorsManagers()
		{
			_IGeneratorManagers = new GeneratorManagers();
		}

		private void LoadCategories()
		{
			// Folder category with a fixed id, added to the package under the descriptor's own id,
			// name and icon.
			KBObjectCategoryDescriptor designerFolder = new KBObjectCategoryDescriptor(new Guid("1EDB99E0-446A-4C9E-A2BC-97064C5BDFF2"), "LanviRa", LanviRa.Resources.UI.Icons.Folder);
			AddCategory(designerFolder.Id, designerFolder.Name, designerFolder.Icon);
		}

		private void LoadPartTypes()
		{
			AddPart<FormDesignerPart>();
		}

		/// <summary>
		/// Runs once for each generator and collects every model-level property into a single
		/// PropertiesDefinition, which is registered after the loop. The generated-by-designer flag
		/// for WebPanel and Procedure is added at the end.
		/// </summary>
		public override void PostInitialize()
		{
			base.PostInitialize();

			string modelDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<KBModel>();
			PropertiesDefinition propsModel = new PropertiesDefinition(modelDefinitionKey);
			propsModel.Add(LanviRa.Utils.PropertiesDefinition.OpenFailedSaveObjectProperty.Instance.Definition);

			foreach (IGeneratorManager manager in _IGeneratorManagers.GetGenerators())
			{
				Guid generatorGuid = manager.GetGeneratedObjectGuid();
				// Stops package setup with an exception when a generator targets an object type
				// that no package registered.
				KBObjectDescriptor descriptor = PackageManager.Manager.GetKBObjectDescriptor(generatorGuid)
					?? throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerObjectTypeNotPresentInKB, generatorGuid, manager.Id));

				if (!descriptor.Parts.Contains(FormDesignerPart.PartGuid))
				{
					// Moves the designer part to the front while keeping the rest in order. The
					// existing parts are copied, the list is cleared, the designer part is added,
					// and the others are re-added, so [X, Y] becomes [FormDesigner, X, Y].
					// Descriptors that already contain the part are left alone.
					Guid[] guids = new Guid[descriptor.Parts.Count];
					descriptor.Parts.CopyTo(guids, 0);
					descriptor.Parts.Clear();

					descriptor.AddPart(FormDesignerPart.PartGuid);

					foreach (Guid guid in guids)
					{
						descriptor.AddPart(guid);
					}
				}

				//Add each resource to model properties
				foreach (Interop.ResourceDefAttribute currentResourceDef in manager.GetResourcesDefinitionAttributes())
				{
					PropDefinition currentResourceProp = new PropDefinition(
						string.Format("{0}_{1}", manager.Id.ToString(), currentResourceDef.Id),
						typeof(string),
						string.Format("Version\\LanviRa\\SELDAZOObjectDesigner\\{0}", manager.GeneratorDescription),
						string.Format("{0} Resource", currentResourceDef.Id),
						currentResourceDef.Id, "0.0.0.0");

					currentResourceProp.Resolvers.Add(new ReadOnlyResolver(true));
					currentResourceProp.Resolvers.Add(new Artech.Genexus.Common.Resolvers.OnlyDesignModelVisibleResolver());
					propsModel.Add(currentResourceProp);
				}

				manager.AddGeneratorPropertyDefinitionsToModel(propsModel);

				// Only dynamic layout generators get the hidden dynamic-layout flag on their
				// generated object type.
				if (manager.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					AddIsDynamicLayoutPropertyToGeneratedObjects(manager.GetGeneratedObjectGuid());
				}
			}

			AddPropertiesDefinition(modelDefinitionKey, propsModel);
			AddObjectGeneratedByDesignerProperty();
		}

		private void AddObjectGeneratedByDesignerProperty()
		{
			// Adds a hidden boolean flag, false by default, to the WebPanel and Procedure property
			// definitions.
			AddObjectGeneratedByDesignerProperty(DefinitionsHelper.GetPropertiesDefinitionKey<WebPanel>());
			AddObjectGeneratedByDesignerProperty(DefinitionsHelper.GetPropertiesDefinitionKey<Procedure>());
		}

		private void AddObjectGeneratedByDesignerProperty(string objectKey)
		{
			PropertiesDefinition sdpanelProps = new PropertiesDefinition(objectKey);
			PropDefinition prop = new PropDefinition("SELDAZOObjectDesigner_GeneratedByDesigner", typeof(bool), "SELDAZO Object Designer", "Is Object Generated by Designer?", false);
			prop.Resolvers.Add(new PropertyInvisibleResolver());
			sdpanelProps.Add(prop);
			AddPropertiesDefinition(objectKey, sdpanelProps);
		}

		private void AddIsDynamicLayoutPropertyToGeneratedObjects(Guid guid)
		{
			// The key defaults to the WebPanel key, so any generated type other than SDPanel falls
			// back to web panels. SDPanel is addressed by a fixed type name string. Registration
			// goes through the instance returned by GetPackage.
			string key = DefinitionsHelper.GetPropertiesDefinitionKey<WebPanel>();
			if (guid == ObjClass.WebPanel)
			{
				key = DefinitionsHelper.GetPropertiesDefinitionKey<WebPanel>();
			}
			else if (guid == ObjClass.SDPanel)
			{
				key = "Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel";
			}

			PropertiesDefinition notGeneratedByDesignerPanelProps = new PropertiesDefinition(key);
			PropDefinition prop = new PropDefinition("SELDAZOObjectDesigner_IsDesignerDynamicLayout", typeof(bool), "SELDAZO Object Designer", "Is Designer Dynamic Layout?", false);
			prop.Resolvers.Add(new PropertyInvisibleResolver());
			notGeneratedByDesignerPanelProps.Add(prop);
			GetPackage.AddPropertiesDefinition(key, notGeneratedByDesignerPanelProps);
		}

		[EventSubscription("event://KnowledgeBase/BeforeSaveKBObject")]
		private void OnBeforeSaveKBObject(object sender, KBObjectEventArgs args)
		{
			// Objects without a designer part are ignored. The import list is passed along so the
			// part can see the panels of the imports now running.
			FormDesignerPart part = args.KBObject.Parts.Get<FormDesignerPart>();
			if (part != null)
			{
				FormDesignerPart.OnSaveKBObject(part, _ImportedWebPanels);
			}
		}

		[EventSubscription("event://KnowledgeBase/AfterSaveKBObject")]
		private void OnAfterSaveKBObject(object sender, KBObjectEventArgs args)
		{
			FormDesignerPart part = args.KBObject.Parts.Get<FormDesignerPart>();
			// Parts without a generator manager skip both the post-save step and the cache
			// refresh; the cache uses the part's own model.
			if (part != null && part.GeneratorManager != null)
			{
				FormDesignerPart.AfterSaveKBObject(part);

				if (part.GeneratorManager.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					part.GeneratorManager.RefreshDynamicLayoutCache(part.Model);
				}
			}
		}

		[EventSubscription("event://KnowledgeBase/AfterDeleteKBObject")]
		private void OnAfterDeleteKBObject(object sender, KBObjectEventArgs args)
		{
			FormDesignerPart part = null;

			// Getting the part of a deleted object can raise TargetInvocationException. That is
			// treated the same as the object having no designer part.
			try
			{
				part = args.KBObject.Parts.Get<FormDesignerPart>();
			}
			catch (System.Reflection.TargetInvocationException)
			{
				// no part
			}

			if (part != null &&
				part.GeneratorManager != null &&
				part.GeneratorManager.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				// Here the event's model is used, not the part's, since the object has already
				// been deleted.
				part.GeneratorManager.RefreshDynamicLayoutCache(args.Model);
			}
		}

		public override void OnAfterOpenKB(object sender, KBEventArgs e)
		{
			base.OnAfterOpenKB(sender, e);
			// Enrolls this instance with the opened KB's event broker, so the EventSubscription
			// handlers in this class receive that KB's events.
			e.KB.Events.Participate(this);
		}

		[EventSubscription("event://KnowledgeBase/AfterSetActiveVersion")]
		private void OnAfterSetActiveVersion(object sender, KBVersionEventArgs args)
		{
			// Refresh the cache each time we change version
			RefreshDynamicLayoutCache(args.Model);
		}

		/// <summary>
		/// Only generators of the dynamic layout type hold a cache, so the others are skipped; the
		/// same filter is used when clearing.
		/// </summary>
		private void RefreshDynamicLayoutCache(KBModel model)
		{
			// Load the form cache
			foreach (IGeneratorManager generator in _IGeneratorManagers.GetGenerators().Where(gen => gen.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator))
			{
				generator.RefreshDynamicLayoutCache(model);
			}
		}

		private void ClearDynamicLayoutCache()
		{
			// Clear the generated Form cache for file system close KB event
			foreach (IGeneratorManager generator in _IGeneratorManagers.GetGenerators().Where(gen => gen.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator))
			{
				generator.ClearDynamicLayoutCache();
			}
		}

		public IGeneratorManagers GetIGeneratorsManagers()
		{
			return _IGeneratorManagers;
		}

		[EventSubscription("event://KnowledgeBase/AfterCloseKB")]
		public void OnAfterCloseKB(object sender, System.EventArgs args)
		{
			// Clear the generated Form cache for file system close KB event
			ClearDynamicLayoutCache();
		}

		public override IEnumerable<KBObjectDescriptor> GetKBObjectDescriptors()
		{
			// The base descriptors come first, followed by one descriptor for each generator that
			// has settings. Each new descriptor takes the generator's id, which lets Create match
			// the requested type against manager.Id. Its name and description are the trimmed
			// generator name.
			List<KBObjectDescriptor> descriptors = new List<KBObjectDescriptor>(base.GetKBObjectDescriptors());

			//We navigate all generator managers and add one descriptor for every generator defined
			foreach (IGeneratorManager generatorManager in GetIGeneratorsManagers().GetGenerators().Where(g => g.HasSettings()))
			{
				KBObjectDescriptor newDescriptor = new KBObjectDescriptor(string.Empty, generatorManager.GeneratorName.Trim(), string.Empty, ObjectTypeFlags.CanBeAdded | ObjectTypeFlags.CanBeExported | ObjectTypeFlags.HasDefinition | ObjectTypeFlags.IsUserCreatable)
				{
					Id = generatorManager.Id,
					Package = this,
					Namespace = "LanviRa",
					ModuleAssociation = ModuleAssociation.SpecifyAtRunTime,
					Description = generatorManager.GeneratorName.Trim()
				};
				descriptors.Add(newDescriptor);
			}

			return descriptors;
		}

		public override IEnumerable<KBObjectDerivedDescriptor> GetKBObjectDerivedDescriptors()
		{
			// Yields at most two entries, one for web panels and one for SD panels. Each exists
			// only if some dynamic layout generator produces that object type, and each presets
			// the hidden dynamic-layout flag to true.
			List<KBObjectDerivedDescriptor> derivedDescriptors = new List<KBObjectDerivedDescriptor>();

			// Those derived descriptors are added so we can use them as templates in agents and such. Templates that are created from this derive descriptors, are created like the web panels.
			if (GetIGeneratorsManagers().GetGenerators().Any(gen => gen.GetGeneratedObjectGuid() == ObjClass.WebPanel && gen.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator))
			{
				KBObjectDescriptor sourceDescriptorWP = KBObjectDescriptor.Get<WebPanel>();
				KBObjectDerivedDescriptor WPDerivedDescriptor = new KBObjectDerivedDescriptor(sourceDescriptorWP, sourceDescriptorWP.Categories.FirstOrDefault().ToString(), "DynamicLayoutWeb", "WebLayout");
				WPDerivedDescriptor.Properties["SELDAZOObjectDesigner_IsDesignerDynamicLayout"] = true;
				WPDerivedDescriptor.ModuleInterfaceType = ModuleInterfaceType.SpecifyAtDesignTime;
				derivedDescriptors.Add(WPDerivedDescriptor);
			}

			if (GetIGeneratorsManagers().GetGenerators().Any(gen => gen.GetGeneratedObjectGuid() == ObjClass.SDPanel && gen.GeneratorType == Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator))
			{
				KBObjectDescriptor sourceDescriptorSDP = KBObjectDescriptor.Get(ObjClass.SDPanel);
				KBObjectDerivedDescriptor SDPDerivedDescriptor = new KBObjectDerivedDescriptor(sourceDescriptorSDP, sourceDescriptorSDP.Categories.FirstOrDefault().ToString(), "DynamicLayoutSD", "SDLayout");
				SDPDerivedDescriptor.Properties["SELDAZOObjectDesigner_IsDesignerDynamicLayout"] = true;
				SDPDerivedDescriptor.ModuleInterfaceType = ModuleInterfaceType.SpecifyAtDesignTime;
				derivedDescriptors.Add(SDPDerivedDescriptor);
			}

			return derivedDescriptors;
		}

		/// <summary>
		/// Only form designer parts are read here, with the current import list; all other part
		/// types are ignored.
		/// </summary>
		public override void ReadPart(KBObjectPart part, XPathNavigator partNavigator, ImportOptions options, IReferenceResolver resolver, OutputMessages output)
		{
			if (part is FormDesignerPart designerPart)
			{
				FormDesignerPart.Import(designerPart, partNavigator, options, _ImportedWebPanels);
			}
		}

		/// <summary>
		/// A type matching a generator id produces a settings object built from that generator's
		/// settings property definitions. Definitions whose name already exists in the collection
		/// are added straight to it, and the others go through AddDefinitions. Any other type falls
		/// through to the base factory.
		/// </summary>
		public override KBObject Create(KBModel model, Guid type)
		{
			var managers = GetIGeneratorsManagers().GetGenerators();
			foreach (IGeneratorManager manager in managers)
			{
				if (type == manager.Id)
				{
					var settingsAttribute = new BaseDesignerNodeSettingsAttributes(model, manager);

					//Add settings
					var settingsPropertyDefinitions = (manager as GeneratorManager).GetSettingsProperties<BaseDesignerNodeSettings>().GetPropertiesDefinitions(manager);
					foreach (var propDef in settingsPropertyDefinitions)
					{
						if (settingsAttribute.PropDefinitionCollection.Contains(propDef.Name))
						{
							settingsAttribute.PropDefinitionCollection.Add(propDef);
						}
						else
						{
							settingsAttribute.AddDefinitions(new List<PropDefinition> { propDef });
						}
					}
					return settingsAttribute;
				}
			}

			return base.Create(model, type);
		}

		/// <summary>
		/// Runs every generator even after one fails and never cancels. It returns false if any
		/// generator reported a failure, and the failure messages accumulate in errorMessages.
		/// </summary>
		public bool UpdatePanelsForAllGenerators(KBModel m, BaseCollection<string> errorMessages)
		{
			bool success = true;
			foreach (IGeneratorManager manager in _IGeneratorManagers.GetGenerators())
			{
				if (!UpdatePanelsForGenerator(manager, m, errorMessages, false))
				{
					success = false;
				}
			}

			return success;
		}

		public void SetDefaultWebGenerationProperties(KBModel model, string dsFamily, KBObjectReference themeRef, KBObjectReference masterPageReference, bool isResponsive)
		{
			// Pushes the same design system family, theme, master page and responsive flag to
			// every generator.
			foreach (IGeneratorManager manager in _IGeneratorManagers.GetGenerators())
			{
				manager.SetDefaultWebGenerationProperties(model, dsFamily, themeRef, masterPageReference, isResponsive);
			}
		}

		/// <summary>
		/// Re-saves every object built by this generator. Because Cancelled is a plain value
		/// parameter, passing true stops the loop before the first object, and the method returns
		/// true.
		/// </summary>
		public bool UpdatePanelsForGenerator(IGeneratorManager genManager, KBModel designerModel, BaseCollection<string> errorMessages, bool Cancelled)
		{
			bool success = true;
			foreach (KBObject panel in FormDesignerPart.GetObjects(genManager.Id, designerModel))
			{
				if (Cancelled)
				{
					break;
				}

				try
				{
					FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
					// Marking the part dirty ensures the save below regenerates it even when
					// nothing else changed.
					part.Dirty = true;

					OutputMessages errors = new OutputMessages();
					// Validation errors are copied to the common output. An invalid part marks the
					// run as failed but is still saved.
					bool validPart = part.Validate(errors);
					foreach (OutputError outputError in errors.OfType<OutputError>())
						CommonServices.Output.Add(outputError);

					if (!validPart)
					{
						success = false;
					}
					panel.Save();
				}
				catch (System.Exception ex)
				{
					// A failing object is logged and recorded in errorMessages, and the loop then
					// continues with the next object instead of stopping.
					ErrorHandler.ExceptionToAllLogs(ex, designerModel);
					success = false;
					SELDAZOOutput.Error(ex);
					SELDAZOOutput.Error(panel.Name + " could not be saved.");
					errorMessages.Add(panel.Name + " could not be saved.");
				}
			}

			return success;

		}
	}
}
