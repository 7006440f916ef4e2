/*
 * Validates the designer part and regenerates the content of its owning object on save. Generation
 * checks authorization, imports generator resources and then updates the object. It then syncs the
 * objects produced by the designer's nodes and queues stale ones for removal, running
 * extensibility hooks before and after the update. Generated objects are found by their references
 * to the part's object plus a true "K2BObjectDesigner_GeneratedByDesigner" property, and releasing
 * one clears that property. The static _importingResources flag is shared by every part, so no
 * generation or import starts while an import is already running.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UndoRedo;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Artech.Udm.Framework;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Patterns;
using Artech.Architecture.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Architecture.UI.Framework.Environment;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Packages = Artech.Genexus.Common.Packages;
using Artech.Architecture.Common.Helpers.Smarts;
using Artech.Architecture.UI.Framework.Inspector;
using Artech.Common.Framework.Expressions;
using Artech.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Validation

		/// <summary>
		/// Part-level validation runs first, and with no generator manager its result is final. The
		/// generator check sits behind &amp;&amp;, so it runs only if the part passed. Each node is
		/// then combined with &amp;=, which does not short-circuit, so every node still validates
		/// and writes to output. For example, if the part passes but the generator fails, the
		/// result is false and all nodes are still checked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			bool flag1 = ValidateOnlyPart(output);
			if (GeneratorManager == null)
				return flag1;

			flag1 = flag1 && GetGeneratorManager().ValidateData(this);
			foreach (BaseDesignerNode current in GetNodesCollection(true))
			{
				flag1 &= current.ValidateData(output);
			}
			return flag1;
		}

		#endregion

		#region WorkWithDevices Stuff

		public KBObject SDPanel
		{
			// Returns null unless the base object is an SDPanel. If the UI is running and that
			// panel is open in an editor, the open document's object is returned instead of the
			// stored instance.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!(this.WorkWithDevicesBase is SDPanel))
					return null;

				SDPanel sDPanel = this.WorkWithDevicesBase as SDPanel;
				IGxDocument iGxDocument;
				if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sDPanel, out iGxDocument))
					sDPanel = iGxDocument.Object as SDPanel;
				return sDPanel;
			}
		}

		#endregion

		#region Generation

		/// <summary>
		/// Leaves at once if an import is already running or the model is read-only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			if (_importingResources)
				return;
			if (IsReadOnlyModel(part.Model))
				return;

			_importingResources = true;
			// The finally block resets the shared flag even if initialization or an update throws,
			// so later imports are not blocked.
			try
			{
			part.GeneratorManager.InitializeResources(part);

			IEnumerable<ResourceDefAttribute> resourcesDefinitionAttributes = ((IGeneratorManager)part.GeneratorManager).GetResourcesDefinitionAttributes();
			foreach (ResourceDefAttribute current in resourcesDefinitionAttributes.Where(attribute => ShouldImportResource(part, attribute)))
			{
				if (IsNewerVersion(new Version(((PropertiesObject)part.KBObject.Model).GetPropertyValue<string>(current.PropertyKey)), current.AssemblyVersion))
					UpdateResourceUsingTheIdentifierAttribute(part.GeneratorManager, part.Model, current);
			}
			}
			finally
			{
				_importingResources = false;
			}
		}

		/// <summary>
		/// A null importedWebPanels skips the import check. If the object's Guid is in that list,
		/// the part is released and no content is generated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
		/// Authorization comes first: on failure, the message text and code from the out parameters
		/// are shown and nothing else happens.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			string empty = string.Empty;
			byte b;
			int authStatus;
			BaseCollection<FormVariable> sortedVariables, reaOnlyVariables, rawVariables;
			BaseCollection<MethodCode> reaOnlyVariablesText, rawVariablesText;
			BaseCollection<ReplaceMethod> oldRulesToReplace;

			if (!HelperPol.CheckAuthorization(part.GeneratorManager.ProductId, part.Model, out authStatus, out empty, out b))
			{
				part.GeneratorManager.ShowAuthorizationMessage(empty, b);
				return;
			}
			// Generation is refused while resources are being imported, because
			// ImportGeneratorResources can be reached from within this path.
			if (_importingResources)
				return;

			ImportGeneratorResources(part);
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Show();
			CommonServices.Output.AddLine(string.Format(Resources.GeneratingObjectContent, part.KBObject.QualifiedName.ToString()));

			// The dynamic layout root is renamed only when the part or its properties changed, and
			// only for the dynamic layout generator.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					UpdateDynamicLayoutRootName(part.RootNode as BaseDesignerDynamicLayoutRootNode);
			}

			(part.GeneratorManager as GeneratorManager).Extensibility.OnBeforeUpdateObject(part);
			// The removal list is reset before UpdateGeneratedObjects adds objects no longer
			// produced to it.
			InitializeObjectsToRemove(part);
			UpdateObject((object)part, true, out sortedVariables, out rawVariables, out reaOnlyVariables, out reaOnlyVariablesText, out rawVariablesText, out oldRulesToReplace);
			part.ShowMessages(sortedVariables, reaOnlyVariables, rawVariables, reaOnlyVariablesText, rawVariablesText, oldRulesToReplace);
			UpdateGeneratedObjects(part);
			(part.GeneratorManager as GeneratorManager).Extensibility.OnAfterUpdateObject(part);
		}

		/// <summary>
		/// The extensibility hook runs first, then generated objects are saved, and the pending
		/// removal list is cleared only after that save.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Extensibility.OnAfterSave(part);
			SaveGeneratedObjects(part);
			ClearObjectsToRemove(part);
		}

		/// <summary>
		/// Without a generator manager Guid, or on a read-only model, nothing is regenerated. A
		/// dirty part or any dirty property triggers an update. Beyond that, only a WebPanel can
		/// still qualify, through changes in its WebFormPart. For example, a WebPanel whose web
		/// form was edited but whose designer was untouched is still regenerated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
			Guid? generatorManagerGuid = formDesignerPart.GeneratorManagerGuid;
			if (!generatorManagerGuid.HasValue)
				return false;
			if (IsReadOnlyModel(formDesignerPart.Model))
				return false;
			if (formDesignerPart.Dirty)
				return true;
			if (formDesignerPart.DirtyProperties.Count > 0)
				return true;
			if (!(formDesignerPart.KBObject is WebPanel))
				return false;

			WebFormPart webFormPart = formDesignerPart.KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
				return true;
			return webFormPart.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Runs the same update as generation but discards every out collection, so no messages are
		/// shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> sortedVariables, reaOnlyVariables, rawVariables;
			BaseCollection<MethodCode> reaOnlyVariablesText, rawVariablesText;
			BaseCollection<ReplaceMethod> oldRulesToReplace;
			UpdateObject((object)this, preValidate, out sortedVariables, out reaOnlyVariables, out rawVariables, out reaOnlyVariablesText, out rawVariablesText, out oldRulesToReplace);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject current in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, current);
			}
		}

		/// <summary>
		/// Logs the release and drops the reference from the generated object to the part's object.
		/// It then sets the generated flag to false and saves, so ListOfGeneratedObjects no longer
		/// returns this object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			KBObject generatedObject = (KBObject)objectToRelease;
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;
			CommonServices.Output.AddLine(string.Format(Resources.GeneratedObjectReleased, generatedObject.TypeDescriptor.Name, generatedObject.Name, formDesignerPart.GeneratorManager.Name));
			RemoveReferenceToObject(generatedObject, formDesignerPart.KBObject.Key);
			generatedObject.SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			generatedObject.Save();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// Looks the object up in the part's module by the generator's type GUID and its
			// friendly name.
			return KBObject.Get(part.Model, objectGenerator.GeneratorGUID, new QualifiedName(part.KBObject.Module, objectGenerator.GeneratorObjectFriendlyID));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where<BaseDesignerNode>(node => node is IGenerateObject);
		}

		/// <summary>
		/// Each generator of each generating node updates its object and receives
		/// objectsToGenerate. That collection is then compared with the stored generated objects to
		/// find the ones to remove.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		/// <summary>
		/// Keeps only referencing objects that still exist, define the designer property and have
		/// it set to true. Objects without the property definition are skipped before its value is
		/// read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
			foreach (EntityReference reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject kBObject = KBObject.Get(((FormDesignerPart)part).Model, reference.From);
				if (kBObject != null)
				{
					if (kBObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner"))
					{
						if (kBObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
						{
							generatedObjects.Add(kBObject);
						}
					}
				}
			}
			return generatedObjects;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> generatedObjectsStored = ListOfGeneratedObjects(part);
			// Any stored generated object missing from objectsToGenerate is queued through
			// AddObjectToRemove.
			foreach (KBObject storedObject in generatedObjectsStored.Where<KBObject>(generatedObject => !objectsToGenerate.Contains(generatedObject)))
			{
				((FormDesignerPart)part).AddObjectToRemove(storedObject);
			}
		}

		#endregion
	}
}
