/*
 * Stores a tree of designer nodes for a web panel or SD panel and rebuilds the owning object's
 * variables, form or layout, rules and events from that tree. The tree is saved as a
 * FormDesignerData XML element stamped with the generator id and plug-in version; loading and
 * import read the id back, look up the generator manager, run the version adapter before and after
 * reading when the data is older, and build a fresh root node. On save, OnSaveKBObject decides
 * whether to regenerate, and GenerateObjectContent checks authorization, imports resources, runs
 * UpdateObject per object type and reports what changed. Control names are tracked in instance
 * fields: StartCollectControls opens the tracking, BeforeReturnGetControlNameFromId fills it
 * during generation, EndCollectControls closes it, UpdateInformationOfGeneratedItems stores it and
 * ReleaseCollectControls clears it, and that order matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using System.Linq;
using System.Text.RegularExpressions;
using KBModel = Artech.Architecture.Common.Objects.KBModel;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		#region FormDesignerPart Kmw Serializer

		/// <summary>
		/// Writes the part for Kmw export as a Data element holding one XML string. The string is
		/// an indented FormDesignerData document in ImportExport format with GeneratorId and
		/// GeneratorVersion attributes, the same shape that Import parses back.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart fdPart = (FormDesignerPart)container;

				// With no generator assigned, the serializer returns false and writes no Data
				// element at all.
				if (fdPart.GeneratorManager == null)
					return false;

				writer.WriteStartElement("Data");

				XmlDocument doc = new XmlDocument();
				XmlElement data = doc.CreateElement("FormDesignerData");
				// The root node tree goes in as the single child element. The attributes are added
				// afterwards, which does not change the XML that results.
				fdPart.SerializeDataTo(data, FormDesignerPart.SerializationFormat.ImportExport);
				doc.AppendChild(data);

				XmlAttribute generatorIdAtt = (XmlAttribute)doc.CreateAttribute("GeneratorId");
				// The "D" format writes the guid as hyphen-separated hex digits with no braces,
				// which the Guid constructor in Import parses.
				generatorIdAtt.Value = fdPart.GeneratorManager.Id.ToString("D");
				data.Attributes.Append(generatorIdAtt);

				XmlAttribute generatorVersionAtt = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
				// The version recorded here is compared on load against the plug-in version to
				// decide whether the version adapter has to run.
				generatorVersionAtt.Value = fdPart.GetGeneratorManager().GetPlugInVersion().ToString();
				data.Attributes.Append(generatorVersionAtt);

				string str = string.Empty;
				using (StringWriter stringWriter = new StringWriter())
				{
					using (XmlTextWriter textWriter = new XmlTextWriter(stringWriter))
					{
						// Indented formatting only affects layout. The text is kept as one string
						// value, not as child nodes of Data.
						textWriter.Formatting = Formatting.Indented;
						doc.Save(textWriter);
						str = stringWriter.ToString();
					}
				}

				// Written as an XmlString value, so on import the Data element's text value is the
				// whole FormDesignerData document, which Import loads with LoadXml.
				writer.WriteValue(KmwElementType.XmlString, null, str);
				writer.WriteEndElement();
				return true;
			}
		}
		#endregion

		/// <summary>
		/// Raised by OnMetadataChanged only after the part has been marked as modified, so handlers
		/// see the part already flagged.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;

		/// <summary>
		/// Raised once for each generated method fragment whose visibility is User, just before the
		/// events source is assembled. A handler can replace Str_Source on the argument, and that
		/// text is written back into the fragment.
		/// </summary>
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// A null value means the part has no generator. In that case ShouldIgnorePart returns
		/// true, SerializeData writes an empty document and ShouldUpdateObjectContents returns
		/// false.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid = value; }
		}
        
        #region Métodos abstractos de KBObjectPart

        /// <summary>
        /// EnsureDeserialization runs first so that the check sees the value DeserializeData sets
        /// or clears from the stored bytes.
        /// </summary>
        public bool ShouldIgnorePart()
        {
            EnsureDeserialization();
            return GeneratorManagerGuid == null;
        }

        /// <summary>
        /// Drops the tree and the generator, then sets the mode to Delete. After this,
        /// GeneratorManager returns null and SerializeData writes an empty document. OnSaveKBObject
        /// calls it for imported objects that came without designer data.
        /// </summary>
        public void ReleaseObject()
        {
            _RootNode = null;
            GeneratorManagerGuid = null;
            Mode = Mode.Delete;
            Reset();
        }

		#endregion 
	   
		/// <summary>
		/// The guid is set before CreateRootNode because GeneratorManager resolves the manager
		/// through GeneratorManagers by that guid. Any existing tree is replaced by a new, empty
		/// root, and the part is flagged dirty.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			GeneratorManagerGuid = generatorManager.Id;
			Dirty = true;
			_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
		}

		/// <summary>
		/// Delegates to the current generator manager using this part's model, so a generator must
		/// already be assigned.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings	{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}
		
		#region Generator-related properties

		/// <summary>
		/// Returns null when the resolved manager is not the concrete GeneratorManager class.
		/// Version lookups, adapter lookups and entry-point calls elsewhere in this class go
		/// through it.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return GeneratorManager as GeneratorManager;
		}

		/// <summary>
		/// Resolved again on every access from the stored guid; nothing is cached, so changing
		/// GeneratorManagerGuid changes the result at once.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get { return GeneratorManagerGuid.HasValue ? GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value) : null; }
		}

		public IGeneratorManagers GeneratorManagers
		{
			// Looks up the package by Package.Guid through the package manager on each call and
			// asks it for the generator managers.
			get { return (Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers(); }
		}

		#endregion

		/// <summary>
		/// Flags the part as data-modified before notifying listeners, so the change is recorded
		/// even when no handler is attached.
		/// </summary>
		internal void OnMetadataChanged(IFormDesignerOperation operation) {
            SetModeModified(Jalnora.Udm.Framework.Entity.Modification.Data, null);

            if(OnMetadataChange != null)
			  OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
		}
        
		/// <summary>
		/// Returns the root first, followed by whatever the root's NodesCollection adds, either
		/// just its children or the whole subtree depending on recursive. With no root, the
		/// collection is empty.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection collection = new BaseDesignerNodeCollection();
			if (RootElement != null)
			{
				collection.Add(RootElement);
				RootElement.NodesCollection(ref collection, recursive);
			}
			return collection;
		}

		public override string Name {get { return "FormDesignerPart"; }}

		public BaseDesignerRootNode RootElement	{get { return _RootNode; }}

        #region SerializeData

		/// <summary>
		/// With a generator, the document holds FormDesignerData in Internal format plus the id and
		/// version attributes. Without one, an empty document is converted. DeserializeData then
		/// finds no FormDesignerData and clears the guid, so the empty state survives a save and
		/// reload.
		/// </summary>
		protected override byte[] SerializeData()
		{
            XmlDocument doc = new XmlDocument();
            
            if(GeneratorManager != null)
            {
                XmlElement data = doc.CreateElement("FormDesignerData");
                SerializeDataTo(data, SerializationFormat.Internal);
                doc.AppendChild(data);

                XmlAttribute generatorIdAtt = (XmlAttribute)doc.CreateAttribute("GeneratorId");
                generatorIdAtt.Value = GeneratorManager.Id.ToString("D");
                data.Attributes.Append(generatorIdAtt);

                XmlAttribute generatorVersionAtt = (XmlAttribute)doc.CreateAttribute("GeneratorVersion");
                // Goes through the concrete manager because GetPlugInVersion is reached through
                // GetGeneratorManager.
                generatorVersionAtt.Value = (GetGeneratorManager()).GetPlugInVersion().ToString();
                data.Attributes.Append(generatorVersionAtt);
            }
            
            return Jalnora.Common.Helpers.Convert.ToByteArray(doc);
		}
		
		/// <summary>
		/// Returns false only for a null target. Otherwise it adds one child element named after
		/// the full type name of the root node and lets the root write itself into it.
		/// DeserializeDataFrom reads whatever the first child is, without checking that name.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			if(dataElement == null)
				return false;

			XmlElement rootElement;

			rootElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
			GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);
			// The format argument lets the nodes write Internal data for storage or ImportExport
			// data for export.
			RootElement.ToXml(rootElement, format);

			dataElement.AppendChild(rootElement);

			return true;
		}

        #endregion

		#region DeserializeData
		/// <summary>
		/// Reads the stored bytes as XML. A document without a FormDesignerData element leaves the
		/// part with no generator, which is how the empty output of SerializeData loads back.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
            XmlElement dataElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
            if(dataElement == null)
            {
                GeneratorManagerGuid = null;
                return;
            }
            // The element is copied into its own document so the version adapter can rewrite it
            // without touching the parsed source.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.ImportNode(dataElement, true));

            if(dataElement.GetAttribute("GeneratorId") != null)
            {
                XmlAttribute generatorIdAtt = dataElement.GetAttributeNode("GeneratorId");
                // The generator must be known before version handling, because GetGeneratorManager
                // resolves it from this guid.
                GeneratorManagerGuid = new Guid(generatorIdAtt.Value);

                Version newVersion = ((GetGeneratorManager())).GetPlugInVersion();
                XmlAttribute generatorVersionAtt = dataElement.GetAttributeNode("GeneratorVersion");
                // A stored document without a GeneratorVersion attribute is treated as a fixed
                // default version.
                Version dataVersion = (generatorVersionAtt != null) ?  new Version(generatorVersionAtt.Value) : new Version("10.8.1.6");
                
                IFormDesignerVersionAdapter versionAdapter = GetGeneratorManager().GetDataVersionAdapter();

                // Conversion runs only when the stored version is strictly older than the plug-in.
                // For example, data at 2.0 read by plug-in 2.1 is converted; data at 2.1 or newer
                // is read as is.
                if(versionAdapter != null && dataVersion < newVersion)
                {
                    versionAdapter.ConvertBeforeRead(doc, dataVersion, newVersion);
                    // The element is selected again from the copied document because the adapter
                    // may have replaced or restructured it.
                    dataElement = (XmlElement)doc.SelectSingleNode("FormDesignerData");
                }
                
                // Builds a new root node and fills it from the possibly converted element, using
                // the Internal format written by SerializeData.
                DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

                if(versionAdapter != null && dataVersion < newVersion)
                {
                    // The after-read conversion works on the loaded part. The last argument is
                    // false here and true in Import, so the adapter can tell a storage load from
                    // an import.
                    versionAdapter.ConvertAfterRead(this, doc, dataVersion, newVersion, false);
                }
            }
            else
            {
                GeneratorManagerGuid = null;
            }
		}

		/// <summary>
		/// Builds a new root node through the generator and loads it from the first child element.
		/// It returns false when there is no element or the element has no children. The tree is
		/// read in the format passed in.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// A null element or one with no children leaves the current tree untouched and returns
			// false.
			if(dataElement == null)
				return false;

			if(dataElement.FirstChild == null)
				return false;

			// The model object cache is scoped to this block and excludes the owning KBObject
			// while the tree is read.
			using(ScopedModelObjectCache modelObjCache = new ScopedModelObjectCache(CacheOptions.Exclude(KBObject)))
			{
				XmlDocument doc = new XmlDocument();
				// Only the first child, the root node element written by SerializeDataTo, is
				// copied into a document of its own.
				doc.AppendChild(doc.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement rootElement = (XmlElement)doc.FirstChild;
				if (rootElement != null)
				{
					// These lists are passed by reference to FromXml, and whatever it collects is
					// dropped when the method returns.
					List<string> disregardVariables = new List<string>();
					List<string> disregardEvents = new List<string>();

					// The previous tree is replaced before reading, so an exception in FromXml
					// leaves a new, partly filled root in place.
					_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);

					RootElement.FromXml(rootElement, format, ref disregardVariables, ref disregardEvents, true);

					return true;
				}
			}
			return false;
		}

		#endregion

		#region IXPathNavigable Members

		/// <summary>
		/// The navigator walks the designer node tree from the current root. SelectElements and
		/// SelectSingleElement below query the same model.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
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
		
        #region ValidateData
		/// <summary>
		/// Base validation runs first. If it fails, ValidatePart is skipped, but each node is still
		/// validated because of the bitwise &amp;=, so all node messages reach the output. For
		/// example, base true and ValidatePart false gives false overall while every node still
		/// reports. Without a generator, only the base result counts.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool result = base.ValidateData(output);

			if(GeneratorManager != null)
			{
				result = result ? GetGeneratorManager().ValidatePart(this) : false;

				foreach(BaseDesignerNode node in GetNodesCollection(true))
				{
					result &= node.ValidateData(output);
				}
			}

			return result;
		}
        #endregion

        #region Variables, metodos y eventos

		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			// Builds the model property name as the generator guid text, an underscore, then the
			// resource id. ImportGeneratorResources reads the stored resource version from that
			// property.
			return string.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id);
		}

		#endregion

        #region Import NVelo Toolkit - SDPanel - Web

		/// <summary>
		/// Returns null unless the owning object is an SD panel. In the UI environment, when that
		/// panel is open in a document, the instance held by the document is returned, so
		/// generation writes into the editor's object.
		/// </summary>
		public KBObject SDPanel
		{
            get
            {
            	if(!(KBObject is SDPanel))
            		return null;

            	SDPanel sdPanel = KBObject as SDPanel;
            	if(Jalnora.Core.Connector.EnvironmentType == EnvironmentType.UI && Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.IsOpenDocument(sdPanel, out IGxDocument document))
            		sdPanel = document.Object as SDPanel;

            	return sdPanel;
			}
		}

		/// <summary>
		/// Does nothing in the Server and BL environments. Otherwise it calls the before hook, then
		/// for each resource definition of this generator reads the version stored in the model. If
		/// the stored version is lower than the definition's version, the resources are updated;
		/// for example, stored 1.0 against 1.2 updates, stored 1.2 does not.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;

			if(Jalnora.Core.Connector.EnvironmentType == EnvironmentType.Server)
				return;
			if(Jalnora.Core.Connector.EnvironmentType == EnvironmentType.BL)
				return;

			designerPart.GeneratorManager.BeforeImportGeneratorResources(designerPart);

			foreach(var attributes in designerPart.GeneratorManager.GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == designerPart.GeneratorManager.Id))
			{
				// The stored property value has to parse as a Version string, because new Version
				// throws on text it cannot parse.
				Version currentVersion = new Version(((PropertiesObject)designerPart.KBObject.Model).GetPropertyValue<string>(designerPart.GetResourcePropertyName(attributes)));
				if(currentVersion < attributes.Version)
				{
					designerPart.GeneratorManager.UpdateResourceObjects(designerPart.Model, attributes);
				}
			}
		}
		
		/// <summary>
		/// Objects listed in importedWebPanels are released instead of regenerated. Import removes
		/// an object from that list when its part XML carries a Data element, so only objects
		/// imported without designer data lose their part here.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
            if(importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			// Regeneration happens only when ShouldUpdateObjectContents finds a change.
			if(ShouldUpdateObjectContents(part))
			{
                GenerateObjectContent(part);
			}
		}

        /// <summary>
        /// The full regeneration path. If the authorization check fails, a message is shown and
        /// nothing is generated. Otherwise resources are imported, the General output pane is
        /// shown, the object is regenerated and the changes are reported. The order matters because
        /// the change lists from UpdateObject feed ShowMessages.
        /// </summary>
        public static void GenerateObjectContent(FormDesignerPart part)
        {
            int authorizationDetailWebService = 0;
            string authorizationErrorMessage = string.Empty;

            // The out values carry the authorization result details; only the error message is
            // used, to build the refusal shown to the user.
            if(!HelperPol.CheckAuthorization(part.GeneratorManager.Id, part.Model, out authorizationDetailWebService, out authorizationErrorMessage))
            {
                HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, authorizationErrorMessage);
                return ;
            }
            
            ImportGeneratorResources(part);
            
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Show();
            
            CommonServices.Output.AddText(string.Format(LanviRa.Resources.Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

            // For dynamic layout generators, the layout version number goes up only when the part
            // itself or its properties changed, and this happens before UpdateObject runs.
            if(part.Dirty || part.DirtyProperties.Count > 0)
            {
                if(part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                {
                    (part.RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
                }
            }

            BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
            BaseCollection<MethodCode> newMethods, deleteMethods;
            BaseCollection<ReplaceMethod> sameMethods;

            // Fills the six change lists. Along the way it also stores the last generated
            // variables, events and controls on the root through
            // UpdateInformationOfGeneratedItems.
            UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);

            part.ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);

            // Control tracking is cleared only after UpdateObject has stored _lastControls on the
            // root. _lastControls is not cleared here.
            part.ReleaseCollectControls();

            (part.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject(part);
        }

		/// <summary>
		/// Forwards the after-save notification to the generator's entry point for this part.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
            (((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// The checks run in this order: no generator gives false; a dirty part or dirty part
		/// properties give true; any object other than a web panel gives false; a web panel also
		/// counts as changed when its web form part or that part's properties are dirty. SD panels
		/// are therefore regenerated only on designer changes.
		/// </summary>
		private static bool  ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

			if(!generatorManagerGuid.HasValue)
			{
				return false;
			}

			if(((FormDesignerPart)part).Dirty)
			{
				return true;
			}

			if(((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if(!(((FormDesignerPart)part).KBObject is WebPanel))
			{
				return false;
			}

			WebFormPart webFormPart = ((KBObject)((FormDesignerPart)part).KBObject).Parts.Get<WebFormPart>();
			if(webFormPart.Dirty)
			{
				return true;
			}

			return webFormPart.DirtyProperties.Count > 0;
		}
        
		/// <summary>
		/// Regenerates the object for callers who only want the contents rebuilt. The change lists
		/// are discarded, and no authorization check, resource import or output happens.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables, sameVariables, deleteVariables;
			BaseCollection<MethodCode> newMethods, deleteMethods;
			BaseCollection<ReplaceMethod> sameMethods;

			UpdateObject(this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
		}

		private static void UpdateObject(object part,
											out BaseCollection<FormVariable> newVariables,
											out BaseCollection<FormVariable> sameVariables,
											out BaseCollection<FormVariable> deleteVariables,
											out BaseCollection<MethodCode> newMethods,
											out BaseCollection<MethodCode> deleteMethods,
											out BaseCollection<ReplaceMethod> sameMethods)
		{
			// The outputs start as null. For an object that is neither a web panel nor an SD panel
			// they stay null and no generation runs.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// The variable names from the previous generation seed the comparison. The branch
			// below replaces them with the names produced now.
			List<string> lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			List<string> lastEvents = null;

			if(((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(
                    part,
                    ref lastVariables,
                    out newVariables,
                    out deleteVariables,
                    out sameVariables,
                    out newMethods,
                    out deleteMethods,
                    out sameMethods,
                    out lastEvents
                );
            }
            else if(((FormDesignerPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(
					part,
					ref lastVariables,
					out newVariables,
					out deleteVariables,
					out sameVariables,
					out newMethods,
					out deleteMethods,
					out sameMethods,
					out lastEvents
				);
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// The steps run in a fixed order: variables, then the web form (which collects control
		/// names), then rules, then events. Events are last because they use the sameControls and
		/// deleteControls maps filled while the form was generated.
		/// </summary>
		private static void OnSaveWebPanel(
			object part,
			ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents
			)
		{
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateWebForm((FormDesignerPart)part);
			GenerateRules((FormDesignerPart)part);
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages output = new OutputMessages();
			// When the regenerated object fails validation, control tracking is cleared and a
			// ValidationException carries the collected messages to the caller.
			if (!((KBObject)((FormDesignerPart)part).KBObject).Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((Jalnora.Udm.Framework.Entity)((FormDesignerPart)part).KBObject).Name), output);
			}
        }

		/// <summary>
		/// Starts from the event names stored on the root and the current events source, and passes
		/// the variable and control change maps to the generator. The generator returns code
		/// fragments, and these replace the whole events source, one fragment per line.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> codeFragments;
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(
				part,
                part.KBObject.Parts.Get<EventsPart>().Source,
				sameVariables,
				deleteVariables,
				part._sameControls,
				part._deleteControls,
				out newMethods,
				out deleteMethods,
				out sameMethods,
				ref lastEvents,
				out codeFragments
			);

            // The user-method hook is offered only when a handler is attached, and only to
            // MethodCode fragments that have a method definition with User visibility.
            if(part.OnBeforeSaveUserMethod != null)
            {
                foreach(CodeFragment cf in codeFragments)
                    if(cf is MethodCode)
                    {
                        MethodCode method = (MethodCode)cf;
                        if(method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                        {
                            var arg = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
                            part.OnBeforeSaveUserMethod(part, arg);
                            // Whatever source the handler leaves in the argument replaces the
                            // fragment's source before it is written out.
                            method.Source = arg.Str_Source;
                        }
                    }
            }

            var generatedEvents = new StringBuilder();
			foreach(var fragment in codeFragments)
			{
				generatedEvents.AppendLine(fragment.ToString());
			}

            EventsPart eventsPart = part.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>();
            
            // The whole events source is overwritten with the generated text, and the part is then
            // invalidated.
            eventsPart.Source = generatedEvents.ToString();
            eventsPart.OnInvalidate();
		}

		/// <summary>
		/// The generated rules live inside a named slot of the rules source. Non-null rules replace
		/// a slot whose content differs, or are added at the start when there is no slot. Null
		/// rules remove an existing slot. The rules part is flagged dirty only when its source
		/// actually changes; for example, identical slot content leaves it untouched.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
            string generatedRules = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateRules(formDesignerPart);

			Jalnora.Genexus.Common.Parts.RulesPart webformRules = ((Jalnora.Architecture.Common.Collections.KBPartCollection<KBObject, KBObjectPart>)((FormDesignerPart)formDesignerPart).KBObject.Parts).Get<Jalnora.Genexus.Common.Parts.RulesPart>();
			string source = ((Jalnora.Genexus.Common.Parts.SourcePart)webformRules).Source;
			string slotName = formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

			if(generatedRules != null)
			{
				if(FixedSlotHelper.HasSlot(slotName, source))
				{
					if(FixedSlotHelper.GetSlotContent(slotName, source) != generatedRules)
					{
						((Jalnora.Genexus.Common.Parts.SourcePart)webformRules).Source = FixedSlotHelper.ReplaceSlot(slotName, source, generatedRules);
						((Jalnora.Udm.Framework.Entity)webformRules).Dirty = true;
					}
				}
				else
				{
					((Jalnora.Genexus.Common.Parts.SourcePart)webformRules).Source = FixedSlotHelper.AddSlotAtStart(slotName, source, generatedRules);
					((Jalnora.Udm.Framework.Entity)webformRules).Dirty = true;
				}
			}
			else if(FixedSlotHelper.HasSlot(slotName, source))
			{
				((Jalnora.Genexus.Common.Parts.SourcePart)webformRules).Source = FixedSlotHelper.RemoveSlot(slotName, source);
				((Jalnora.Udm.Framework.Entity)webformRules).Dirty = true;
			}
		}

		/// <summary>
		/// Runs variable generation for web panels and returns the updated list of generated
		/// variable names, which the generator changes through ref.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables,out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(
				part,
				out newVariables,
				out sameVariables,
				out deleteVariables,
				ref lastVariables
			);
			return lastVariables;
		}
        
		/// <summary>
		/// Generation is wrapped in Start/EndCollectControls so that every control name requested
		/// during it is sorted into same, new or deleted.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
            part.StartCollectControls();
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);
            part.EndCollectControls();
		}

		/// <summary>
		/// Regenerates an SD panel through the instance returned by the SDPanel property.
		/// Variables, layout and events are generated, then packed into one detail XML element that
		/// is loaded into the panel's pattern element, and the object is validated.
		/// </summary>
		private static void OnSaveSDPanel(
			object part,
			ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents
		)
		{
			// Uses the editor's instance when the panel is open, so the generated content is
			// written into that open document.
			SDPanel sdPanel = ((FormDesignerPart)part).SDPanel as SDPanel;

            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            Jalnora.Genexus.Common.Parts.VariablesPart extractedVariables = (Jalnora.Genexus.Common.Parts.VariablesPart)sdPanel.GetPart();

            lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // The layout is produced between Start and EndCollectControls so that the control
            // names it uses are tracked before event generation reads them.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
            ((FormDesignerPart)part).EndCollectControls();

            BaseCollection<CodeFragment> codeFragments;
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(
                (FormDesignerPart)part,
                new VirtualEventsPart(((Architecture.Common.Objects.KBObject)((FormDesignerPart)part).KBObject)).Source,
                sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

            if(((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
            {
                foreach(CodeFragment codeFragment in codeFragments)
                {
                    if(codeFragment is MethodCode)
                    {
                        var codeMethod = (MethodCode)codeFragment;
                        if(codeMethod.MethodDefAttribute != null && codeMethod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                        {
                            UserMethodCustomizationArgs arg = new UserMethodCustomizationArgs(
                                codeMethod.Name,
                                codeMethod.Source,
                                codeMethod.Node,
                                codeMethod.MethodDefAttribute
                            );
                            ((FormDesignerPart)part).OnBeforeSaveUserMethod(part, arg);
                            codeMethod.Source = arg.Str_Source;
                        }
                    }
                }
            }

            StringBuilder generatedEvents = new StringBuilder();
            foreach(CodeFragment cf in codeFragments)
            {
                generatedEvents.AppendLine(cf.ToString());
            }

            // The extracted variables are serialized to an XML string and placed into the
            // variables attribute below.
            string candidateVariables = Jalnora.Genexus.Common.VariableTransformation.ToXml<Jalnora.Common.Properties.KMString>(extractedVariables);

            // The conditions attribute is always written empty.
            string candidateConditions = "";

            System.Text.StringBuilder candidateCode = new System.Text.StringBuilder();

            // Each attribute value is escaped so that quotes, ampersands and angle brackets can
            // sit inside the double-quoted attributes. The generated events are indented before
            // they are escaped.
            candidateCode.Append(
                "<detail variables=\"");
            candidateCode.Append(System.Security.SecurityElement.Escape(candidateVariables));

            candidateCode.Append(
                "\" events=\"");
            candidateCode.Append(System.Security.SecurityElement.Escape(Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(generatedEvents.ToString())));

            candidateCode.Append(
                "\" conditions=\"");
            candidateCode.Append(System.Security.SecurityElement.Escape(candidateConditions));

            candidateCode.Append(
                "\" rules=\"");
            candidateCode.Append(System.Security.SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));

            candidateCode.Append(
                "\">");
            // The layout is appended as raw child markup, not escaped, so it must be well-formed
            // XML or LoadXml throws.
            candidateCode.Append(layout);
            candidateCode.Append(
                "</detail>");

            XmlDocument doc = new XmlDocument();

            // The assembled text is parsed and loaded into the panel element in ImportExport
            // format, replacing its variables, events, rules and layout.
            doc.LoadXml(candidateCode.ToString());

            ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)sdPanel.PatternPart.PanelElement).FromXml(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.ImportExport);

            ((KBObject)((FormDesignerPart)part).KBObject).Validate();

            // In the UI, the first VirtualLayoutPart of the open document is flagged dirty so that
            // the editor notices the new layout.
            if(Jalnora.Core.Connector.EnvironmentType == EnvironmentType.UI && UIServices.DocumentManager.IsOpenDocument(sdPanel, out IGxDocument document))
            {
                foreach(IGxDocumentPart documentPart in document.GetDocumentParts())
                {
                    if(documentPart.Part is VirtualLayoutPart)
                    {
                        documentPart.Dirty = true;
                        break;
                    }
                }
            }

            // A second validation collects messages. On failure, control tracking is cleared and a
            // ValidationException is thrown, as in the web panel path.
            OutputMessages output = new OutputMessages();
            if(!((KBObject)((FormDesignerPart)part).KBObject).Validate(output))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((Jalnora.Udm.Framework.Entity)((FormDesignerPart)part).KBObject).Name), output);
            }
        }
        
		/// <summary>
		/// Refreshes each node's record of the properties used in generation, then stores the
		/// variable, event and control names from this run on the root. _lastControls has already
		/// been swapped to the new list by EndCollectControls by this point.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
            foreach (var node in GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		/// <summary>
		/// Clears the per-run control collections but keeps _lastControls, which
		/// UpdateInformationOfGeneratedItems reads.
		/// </summary>
		private void ReleaseCollectControls()
		{
            _newControls = null;
            _sameControls = null;
            _newLastControls = null;
            _deleteControls = null;
		}

		/// <summary>
		/// Names still left in _lastControls were never matched during generation, because matched
		/// names are removed in BeforeReturnGetControlNameFromId, so they become deletions. For
		/// example, last [A, B] with requests for A and C gives same {A→A}, new [C], delete [B] and
		/// a new last list of [A, C].
		/// </summary>
		private void EndCollectControls()
		{
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
		}

		/// <summary>
		/// True only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			get {return _insideWebFormGenerator;}
		}

		/// <summary>
		/// Must run before generation. It loads the previous control names from the root and
		/// creates empty collections for this run.
		/// </summary>
		private void StartCollectControls()
		{
            _insideWebFormGenerator = true;
            _lastControls = RootElement.LastGeneratedControls();

            _newLastControls = new List<string>();
			_newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
        }
        
		/// <summary>
		/// Called with each control name that is resolved. Outside generation, and for controls
		/// with Internal visibility, it records nothing. A previous name maps to the new name and
		/// is removed from the pending list; any other name counts as new. Every recorded name goes
		/// into the new last list.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
            if(!RuningFormGenerator)
                return;

            if(controlDefAtt.ControlVisibilityType == ControlVisibilityType_Enum.Internal)
                return;

            if(_lastControls.Contains(oldName))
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
		/// Writes a success line, then one section for each non-empty group in this order: new,
		/// deleted and renamed variables, then new, deleted and renamed methods, then user methods
		/// to customize. Lists are joined with ", ", for example "A, B, C".
		/// </summary>
		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
            CommonServices.Output.AddLine(LanviRa.Resources.Messages.Success);
            StringBuilder stringBuilder = new StringBuilder();
            if (newVariables.Count > 0)
            {
                newVariables.FindAll(delegate (FormVariable formVariable)
                {
                    return true;
                });
                stringBuilder.Append(newVariables[0].Variable.Name);
            }
			for (int i = 1; i < newVariables.Count; i++)
			{
				stringBuilder.AppendFormat(", {0}", newVariables[i].Variable.Name);
			}
			StringBuilder stringBuilder2 = new StringBuilder();
            if (deleteVariables.Count > 0)
            {
                stringBuilder2.Append(deleteVariables[0].Variable.Name);
            }
			for (int i = 1; i < deleteVariables.Count; i++)
			{
				stringBuilder2.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
			}
			OutputMessages outputMessages = new OutputMessages();
			// A variable counts as renamed when its replaced variable's name differs from its
			// current name.
			foreach (FormVariable current in sameVariables)
			{
				if (current.ReplacedFormVariable.Variable.Name != current.Variable.Name)
				{
					outputMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableRenamedLine, current.ReplacedFormVariable.Variable.Name, current.Variable.Name)));
				}
			}
			OutputMessages outputMessages2 = new OutputMessages();
			Jalnora.Genexus.Common.Parts.EventsPart eventsPart = ((KBObject)base.KBObject).Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>();
			StringBuilder stringBuilder3 = new StringBuilder();
            // New methods with User visibility are also listed as methods to customize. Events get
            // an EventPosition and subroutines a SubroutinePosition when an events part exists, so
            // the message can point into the source.
            if (newMethods.Count > 0)
            {
                if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                {
                    if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
                    {
                        if (eventsPart != null)
                        {
                            outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name), new EventPosition(eventsPart, newMethods[0].Name)));
                        }
                        else
                        {
                            outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name)));
                        }
                    }
                    else
                    {
                        if (eventsPart != null)
                        {
                            outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), new SubroutinePosition(eventsPart, newMethods[0].Name)));
                        }
                        else
                        {
                            outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name)));
                        }
                    }
                }
                stringBuilder3.Append(newMethods[0].Name);
            }
			// Same handling as for the first element, applied to the rest, with each name appended
			// after a comma.
			for (int i = 1; i < newMethods.Count; i++)
			{
				stringBuilder3.AppendFormat(", {0}", newMethods[i].Name);
				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventsPart != null)
						{
							outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[i].Name), new EventPosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[i].Name)));
						}
					}
					else
					{
						if (eventsPart != null)
						{
							outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), new SubroutinePosition(eventsPart, newMethods[i].Name)));
						}
						else
						{
							outputMessages2.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[i].Name)));
						}
					}
				}
			}
			StringBuilder stringBuilder4 = new StringBuilder();
            if (deleteMethods.Count > 0)
            {
                stringBuilder4.Append(deleteMethods[0].Name);
            }
			for (int i = 1; i < deleteMethods.Count; i++)
			{
				stringBuilder4.AppendFormat(", {0}", deleteMethods[i].Name);
			}
			OutputMessages outputMessages3 = new OutputMessages();
			// A method counts as renamed when its old and new names differ. The message receives
			// the old name, new name, old type and new type, in that order.
			foreach(ReplaceMethod current2 in sameMethods)
            {
                if(current2.NewMethod.Name != current2.OldMethod.Name)
                {
                    outputMessages3.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MethodRenamedLine, new object[]{current2.OldMethod.Name, current2.NewMethod.Name, current2.OldMethod.Type, current2.NewMethod.Type})));
                }
            }

            if(newVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewVariables, newVariables.Count)));
                CommonServices.Output.Add(new OutputError(stringBuilder.ToString()));
                CommonServices.Output.AddLine("");
            }
            if(deleteVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedVariables, deleteVariables.Count)));
                CommonServices.Output.Add(new OutputError(stringBuilder2.ToString()));
                CommonServices.Output.AddLine("");
            }
            if(outputMessages.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedVariables, outputMessages.Count)));
                CommonServices.Output.AddAll(outputMessages, false);
                CommonServices.Output.AddLine("");
            }
            if(newMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewMethods, newMethods.Count)));
                CommonServices.Output.Add(new OutputError(stringBuilder3.ToString()));
                CommonServices.Output.AddLine("");
            }
            if(deleteMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedMethods, deleteMethods.Count)));
                CommonServices.Output.Add(new OutputError(stringBuilder4.ToString()));
                CommonServices.Output.AddLine("");
            }
            if(outputMessages3.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedMethods, outputMessages3.Count)));
                CommonServices.Output.AddAll(outputMessages3, false);
                CommonServices.Output.AddLine("");
            }
            if(outputMessages2.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerUserMethodsToCustomize, outputMessages2.Count)));
                CommonServices.Output.AddAll(outputMessages2, false);
                CommonServices.Output.AddLine("");
            }
        }

        public void UpdateDynamicLayoutSections()
        {
            // Delegates to the generator manager, which updates the dynamic layout sections of
            // this part.
            GeneratorManager.UpdateDynamicLayoutSections((FormDesignerPart)this);
        }
        
		#region Auxiliar methods for names

		/// <summary>
		/// Matches names that start with an ASCII letter and continue with letters, digits or
		/// underscores, such as "Grid_1"; "1Grid" and "Grid-1" fail.
		/// </summary>
		static Regex validInternalNameRegexp;

		static FormDesignerPart()
		{
            // PartGuid matches the Guid attribute on the class. GetObjects uses it to find
            // entities of this part type.
            PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
			FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			validInternalNameRegexp = new Regex(@"^[A-Za-z][A-Za-z0-9_]*$");
			FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
		}

		/// <summary>
		/// Checks whether the name is a valid name for a KB Element
		/// </summary>
		/// <param name="name">The name</param>
		/// <returns><see langword="true"/> if it is valid; <see langword="false"/> otherwise.</returns>
		internal static bool IsValidInternalName(object name)
		{
			// The argument is cast to string and matched against the static regex.
			return validInternalNameRegexp.IsMatch((string)name);
		}


		/// <summary>
		/// Checks whether an internal name is valid checking in the ever used in the generator items.
		/// </summary>
		/// <param name="internalName"></param>
		/// <param name="disregard">Are the names that are considered valid (to disrigard actual use).</param>
		/// <returns></returns>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			// The code returns false when the name appears in disregard (case-sensitive) and true
			// otherwise, including when disregard is null.
			if ((disregard != null) && disregard.Contains(internalName))
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Obtains a new name 
		/// </summary>
		/// <param name="candidateName"></param>
		/// <param name="disregard"></param>
		/// <returns></returns>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			// An invalid candidate is stripped: a non-letter first character is removed, as is
			// every character other than letters, digits and underscore, and a warning shows both
			// names. For example, "9 Name-x" becomes "Namex".
			if (!IsValidInternalName((string)candidateName))
			{
				string oldName = (string)candidateName;
				candidateName = Regex.Replace(((string)candidateName), @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, oldName, candidateName));
			}
			string base_candidate = (string)candidateName;
			int i = 0;

			// A counter is appended to the stripped name until it no longer matches any name in
			// disregard, ignoring case. For example, with [grid, Grid1] the candidate "Grid" tries
			// Grid1 and ends at Grid2.
			if (disregard != null)
			{
				while (disregard.Exists(delegate(string disregardStr) { return string.Equals(disregardStr, (string)candidateName, StringComparison.OrdinalIgnoreCase); }))
				{
					candidateName = string.Format("{0}{1}", base_candidate, ++i);
				}
			}

			return (string)candidateName;
		}


		/// <summary>
		/// Sets the items name
		/// </summary>
		/// <param name="n"></param>
		public void SetNewInternalName(BaseDesignerNode n)
		{
            // Collects the internal names of every other node in the tree, using a reference
            // comparison to skip n itself, then sets a unique name derived from n's candidate name
            // through SilentSetPropertyValue.
            List<string> internalNames;
            BaseDesignerNodeCollection baseDesignerNodeCollection = GetNodesCollection(true);
            internalNames = new List<string>();

            foreach(var item in baseDesignerNodeCollection)
            {
                if (item!=n)
                    internalNames.Add(item.InternalName);
            }

            n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, internalNames));
		}
		#endregion


        
		/// <summary>
		/// Reads imported part XML. If the part carries a Data child, the object is taken off
		/// importedWebPanels so that OnSaveKBObject regenerates it instead of releasing it. The
		/// Data text is then loaded through the same version-adapter flow as DeserializeData, in
		/// ImportExport format, and the part is flagged dirty.
		/// </summary>
		internal static void Import(Object formDesignerPart, Object partNavigator, Object options, BaseCollection<Guid> importedWebPanels)
		{
            if(((XPathNavigator)partNavigator).SelectChildren("Data", string.Empty).Count > 0)
            {
                if(importedWebPanels != null && importedWebPanels.Contains(((Jalnora.Udm.Framework.Entity)((KBObjectPart)formDesignerPart).KBObject).Guid))
                    importedWebPanels.Remove(((Jalnora.Udm.Framework.Entity)((KBObjectPart)formDesignerPart).KBObject).Guid);
            }

            // MoveToChild moves the navigator that was passed in, so the caller's navigator is
            // left on the first child element.
            if((((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element) && ((XPathNavigator)partNavigator).Name == "Data"))
            {
                XmlDocument doc = new XmlDocument();
                // The navigator's ToString returns the node's string value, which here is the
                // FormDesignerData document written as text by the Kmw serializer.
                doc.LoadXml(partNavigator.ToString());
                XmlElement formDesignerData = (XmlElement)doc.SelectSingleNode("FormDesignerData");

                if(formDesignerData.GetAttribute("GeneratorId") != null)
                {
                    XmlAttribute att = formDesignerData.GetAttributeNode("GeneratorId");
                    ((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(att.Value);

                    // The generator guid is set first so this lookup resolves; the version
                    // comparison then works as in DeserializeData.
                    Version newVersion = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
                    XmlAttribute version = formDesignerData.GetAttributeNode("GeneratorVersion");
                    Version dataVersion = (version != null) ?  new Version(version.Value) : new Version("10.8.1.6");
                    IFormDesignerVersionAdapter versionAdapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();
                    
                    if(versionAdapter != null && dataVersion < newVersion)
                    {
                        versionAdapter.ConvertBeforeRead(doc, dataVersion, newVersion);
                        formDesignerData = (XmlElement)doc.SelectSingleNode("FormDesignerData");
                    }

                    ((FormDesignerPart)formDesignerPart).DeserializeDataFrom(formDesignerData, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);

                    if(versionAdapter != null && dataVersion < newVersion)
                    {
                        // Passes true, unlike the false in DeserializeData, so the adapter knows
                        // this conversion comes from an import.
                        versionAdapter.ConvertAfterRead((FormDesignerPart)formDesignerPart, doc, dataVersion, newVersion, true);
                    }

                    ((Jalnora.Udm.Framework.Entity)formDesignerPart).Dirty = true;
                }
                else
                {
                    ((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
                }
            }
		}

		/// <summary>
		/// Includes the root and keeps duplicate names, in the order GetNodesCollection returns the
		/// nodes.
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			List<string> internalNames = new List<string>();
			foreach (var node in GetNodesCollection(true))
			{
				internalNames.Add(node.InternalName);
			}
			return internalNames;
		}

        /// <summary>
        /// Only nodes with a non-empty generator name are included.
        /// </summary>
        internal List<string> GetAllNamesUsedInGeneraor()
        {
            List<string> allNames = new List<string>();
            foreach (var node in GetNodesCollection(true))
            {
                if(!String.IsNullOrEmpty(node.InternalNameUsedInGenerator))
                   allNames.Add(node.InternalNameUsedInGenerator);
            }
            return allNames;
        }

		/// <summary>
		/// A lazy iterator: nothing is read until it is enumerated. It yields objects whose
		/// designer part belongs to the given generator, scanning every entity of this part type
		/// and keeping those whose owner type equals the generator's generated object type. Web
		/// panels and SD panels are loaded through different calls.
		/// </summary>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
            IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            foreach(Jalnora.Udm.Framework.Entity entity in ((Jalnora.Udm.Framework.Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                Jalnora.Udm.Framework.EntityKey key = model.GetCompoundKey(entity.Key);
                if(key == null)
                    continue;

                if(key.Type != manager.GetGeneratedObjectGuid())
                    continue;

                KBObject kbObject;
                if(key.Type == Jalnora.Genexus.Common.ObjClass.WebPanel)
                    kbObject = KBObject.Get(model, key);
                else
                    kbObject = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);

                if(kbObject == null)
                    continue;

                FormDesignerPart part = kbObject.Parts.Get<FormDesignerPart>();
                if(part == null)
                    continue;

                // The owner type alone is not enough, because another generator can produce the
                // same object type; the part's own generator guid has to match as well.
                if(!part.GeneratorManagerGuid.HasValue || part.GeneratorManagerGuid.Value != genGuid)
                    continue;

                yield return kbObject;
            }
		}
                
		public override IEnumerable<Jalnora.Udm.Framework.References.EntityReference> GetPartReferences()
		{
			// The base references are always kept. Node references to KB objects are added only
			// when the generator produces web panels.
			List<Jalnora.Udm.Framework.References.EntityReference> entityReferences = new List<Jalnora.Udm.Framework.References.EntityReference>(base.GetPartReferences());

			if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in GetNodesCollection(true))
				{
					entityReferences.AddRange(node.GetKBObjectReferences());
				}
			}
			return entityReferences;
		}
		#endregion
	}
}
