/*
 * Validates the designer part and, when its owning object is saved, regenerates that object's
 * contents and the separate objects its nodes produce. On save, OnSaveKBObject either releases an
 * imported web panel or calls GenerateObjectContent when the part has changes.
 * GenerateObjectContent checks authorization, then runs PrepareGeneration, resource import, the
 * object update, message display and generated-object sync, and finally DoInitialization. Each
 * node records the GUIDs of the objects it generated, and generated objects carry the
 * K2BObjectDesigner_GeneratedByDesigner flag. Flagged objects that are no longer produced are
 * queued through AddObjectToRemove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Organizations;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Authorization;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart
		: KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Overriden methods

		public override bool ValidateData(OutputMessages output)
		{
			// Base validation runs first; without a generator manager its result is returned
			// unchanged.
			bool ok = base.ValidateData(output);
			if (this.GeneratorManager == null)
				return ok;

			// The && short-circuits, so PreValidate is skipped once base validation has failed.
			ok = ok && GetGeneratorManager().PreValidate(this);

			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				// &= rather than && keeps validating every node after a failure, so all node
				// messages reach the output.
				ok &= node.ValidateData(output);
			}

			return ok;
		}
		#endregion

		public KBObject SDPanel
		{
			get
			{
				GarmeLin.WorkWithDevices.Objects.SDPanel panel;

				IGxDocument gxDoc;
				// Returns null for any object that is not an SDPanel.
				if (!(this.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel))
					return null;

				panel = this.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
				// When the panel is open in an editor, the editor's document object is returned
				// instead of the part's own, so unsaved editor state is seen.
				if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(panel, out gxDoc))
					panel = gxDoc.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;

				return panel;
			}
		}

		#region Static methods

		private static void ImportGeneratorResources(object part)
		{
			var context = new
			{
				part = part as FormDesignerPart
			};
			context.part.GeneratorManager.ImportResources(context.part);
			// Only resource definitions that declare a minimum generator version are checked.
			var resources = (context.part.GeneratorManager as IGeneratorManager).GetResourcesDefinitionAttributes().Where(r => r.MinGeneratorVersion != null).GetEnumerator();
			while (resources.MoveNext())
			{
				var resource = resources.Current;
				// The object's property named by ContextPropertyName is parsed as a version. For
				// example, "1.2" against a minimum of 1.5 adds the resource attribute to the
				// model. new Version throws on a null or malformed string.
				if (new Version(context.part.KBObject.GetPropertyValue<string>(resource.ContextPropertyName)) < resource.MinGeneratorVersion)
					context.part.GeneratorManager.AddResourceAttribute(context.part.Model, resource);
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// A null collection means nothing was imported. An object whose GUID is listed is
			// released and skips generation entirely.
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

		public static void GenerateObjectContent(FormDesignerPart part)
		{
			String warning;
			int generatorVersion;
			BaseCollection<FormVariable> varList, conditionVarList, enumerationVarList;
			BaseCollection<MethodCode> customCode, additionalCode;
			BaseCollection<ReplaceMethod> replaceMethods;

			generatorVersion = 0;
			warning = string.Empty;
			// On failed authorization only the warning is shown, and the output window is left
			// untouched.
			if (!HelperPol.CheckAuthorization((part.GeneratorManager as GeneratorManager).AssemblyHandler.Assembly, (KBModel) part.Model, out generatorVersion, out warning))
			{
				part.GeneratorManager.ShowAuthorizationWarning(warning);
				return;
			}

			// The General output is cleared before each generation, so it holds only this run's
			// messages.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratingObject, part.KBObject.Guid.ToString()));

			// The dynamic layout is rebuilt only when the part or its properties changed.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).PopulateDynamicLayout();
			}

			(part.GeneratorManager as GeneratorManager).AssemblyHandler.PrepareGeneration(part);
			ImportGeneratorResources(part);
			// The lists UpdateObject returns through out parameters are what ShowMessages reports.
			UpdateObject(part, out varList, out conditionVarList, out enumerationVarList, out customCode, out additionalCode, out replaceMethods);
			part.ShowMessages(varList, enumerationVarList, conditionVarList, customCode, additionalCode, replaceMethods);
			// Generated objects are synced only after the main object has been updated.
			UpdateGeneratedObjects(part);

			(part.GeneratorManager as GeneratorManager).AssemblyHandler.DoInitialization(part);
		}

		/// <summary>
		/// Reorganization runs first, then AfterUpdateObject, then UpdatePart.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			((part as FormDesignerPart).GeneratorManager as GeneratorManager).AssemblyHandler.PerformReorganization(part);
			AfterUpdateObject(part);

			UpdatePart(part);
		}

		/// <summary>
		/// With no generator manager GUID the contents are never regenerated. Otherwise a dirty
		/// part or dirty properties trigger it. For web panels, a dirty WebFormPart also triggers
		/// it. For example, an SDPanel whose designer part is clean returns false.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			var p = (part as FormDesignerPart);
			Guid? mgrId = p.GeneratorManagerGuid;

			if (!mgrId.HasValue)
			{
				return false;
			}

			if (p.Dirty)
				return true;

			if (p.DirtyProperties.Count > 0)
			{
				return true;
			}

			if (!(p.KBObject is WebPanel))
				return false;

			WebFormPart wformPart = p.KBObject.Parts.Get<WebFormPart>();
			if (wformPart != null)
			{
				if (wformPart.Dirty)
					return true;

				if (wformPart.DirtyProperties.Count > 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Public overload that runs the full update and discards the collected lists.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> varList, conditionVarList, enumerationVarList;
			BaseCollection<MethodCode> customCode, additionalCode;
			BaseCollection<ReplaceMethod> replaceMethods;
			UpdateObject(this, out varList, out conditionVarList, out enumerationVarList, out customCode, out additionalCode, out replaceMethods);
		}

		/// <summary>
		/// Every object flagged as generated that references the designer object is released.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		/// <summary>
		/// Moves the object to the designer object's parent, clears its generated flag and saves
		/// it, so ListOfGeneratedObjects no longer returns it.
		/// </summary>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectReleasing, (objectToRelease as KBObject).TypeName, (objectToRelease as KBObject).Name, (part as FormDesignerPart).GeneratorManager.Name));
			(objectToRelease as KBObject).Parent = (part as FormDesignerPart).KBObject.Parent;
			(objectToRelease as KBObject).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			(objectToRelease as KBObject).Save();
		}

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The name is qualified with the designer object's module, so lookup happens in that
			// module only.
			return part.Model.FindObject(objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return (part as FormDesignerPart).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Objects kept or created by the generators are collected in objectsToGenerate. Flagged
		/// objects missing from that collection are queued for removal afterwards.
		/// </summary>
		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			var nodesEnumerator = GetGenerateObjectNodes(part).GetEnumerator();

			while (nodesEnumerator.MoveNext())
			{
				BaseDesignerNode node = nodesEnumerator.Current;
				IEnumerator<IObjectGenerator> generatorsEnumerator = (node as IGenerateObject).GetObjectGenerators().GetEnumerator();

				while (generatorsEnumerator.MoveNext())
				{
					IObjectGenerator objectGenerator = generatorsEnumerator.Current;
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> kbObjectList = new BaseCollection<KBObject>();
			// Loads each object that references the designer object and keeps only those with the
			// generated flag set.
			foreach (EntityReference typeRef in ((part as FormDesignerPart).KBObject).GetReferencesTo(2))
			{
				KBObject kbObject = KBObject.Get(((KBObjectPart) part).Model, typeRef.From);
				if (kbObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					kbObjectList.Add(kbObject);
			}

			return kbObjectList;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> generatedObjects = ListOfGeneratedObjects(part);
			// Set difference: flagged generated objects that were not produced in this run.
			foreach (KBObject currentObject in generatedObjects.Where(item => !objectsToGenerate.Contains(item)))
			{
				(part as FormDesignerPart).AddObjectToRemove(currentObject);
			}
		}

		/// <summary>
		/// If the generator wants an object and the node has no stored GUID, a new object is
		/// created. If a GUID is stored and the object exists, it is renamed to the generator's
		/// name when needed and reparented. If a GUID is stored but the object is gone, it is
		/// recreated with that same GUID so the node's link still holds.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if ((objectGenerator as IObjectGenerator).ShouldGenerateObject())
			{
				KBObject kbObject = null;
				if ((node as BaseDesignerNode).GetGeneratedObjectGUIDFromId((objectGenerator as IObjectGenerator).Id) == null)
				{
					kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					kbObject = KBObjectUtils.GetKBObjectFromGUID((part as FormDesignerPart).Model, new Guid((node as BaseDesignerNode).GetGeneratedObjectGUIDFromId((objectGenerator as IObjectGenerator).Id)));
					if (kbObject == null)
					{
						// Recreation passes false here where the first-time path passes true, and
						// then reuses the stored GUID.
						kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						kbObject.Guid = new Guid((node as BaseDesignerNode).GetGeneratedObjectGUIDFromId((objectGenerator as IObjectGenerator).Id));
					}

					if (kbObject.Name != (objectGenerator as IObjectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, kbObject.TypeName, (objectGenerator as IObjectGenerator).GetObjectName(), kbObject.Name));
						kbObject.Name = (objectGenerator as IObjectGenerator).GetObjectName();
					}
					else
					{
						// A blank line separates each update message in the output.
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kbObject.TypeName, (objectGenerator as IObjectGenerator).GetObjectName()));
					}
					Generator.Generator.SetParentObject(part, kbObject);
				}
				// Every path that produces an object then updates its content from the generator,
				// saves it and records it as kept.
				Generator.Generator.UpdateKBObject(kbObject, objectGenerator);

				kbObject.Save();
				generatedObjects.Add(kbObject);
			}
			else
			{
				// A generator that no longer wants its object queues the linked object for removal
				// if it still exists. It clears the node's stored GUID even when that object is
				// missing.
				if ((node as BaseDesignerNode).GetGeneratedObjectGUIDFromId((objectGenerator as IObjectGenerator).Id) != null)
				{
					KBObject kbObject = KBObjectUtils.GetKBObjectFromGUID((part as FormDesignerPart).Model, new Guid((node as BaseDesignerNode).GetGeneratedObjectGUIDFromId((objectGenerator as IObjectGenerator).Id)));
					if (kbObject != null)
					{
						(part as FormDesignerPart).AddObjectToRemove(kbObject);
					}
					(node as BaseDesignerNode).ResetGeneratedObjectGUIDFromId((objectGenerator as IObjectGenerator).Id);
				}
			}
		}

		#endregion
	}
}
