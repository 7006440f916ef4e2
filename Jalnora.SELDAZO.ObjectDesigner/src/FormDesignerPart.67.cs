/*
 * Holds a form designer's tree of designer nodes as a part of a knowledge-base object, and
 * regenerates that object's variables, form, rules and events from the tree. The root node
 * (_RootNode) is built by the generator manager whose Guid is kept in _GeneratormanagerGuid. Both
 * are written to a FormDesignerData XML element and read back from it, and a version adapter
 * converts older data before and after reading. On save, OnSaveKBObject checks that there is
 * something to update, and UpdateObject then takes either the web panel path or the SD panel path.
 * Each path compares the previously generated variables, controls and events with the new ones,
 * writes generated source into the object's other parts, and ShowMessages reports the differences.
 * Control tracking needs StartCollectControls, then calls into BeforeReturnGetControlNameFromId,
 * then EndCollectControls, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text.RegularExpressions;
using LanviRa.Resources;

using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Services;
using Artech.Common.Location;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Utils;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Architecture.Common.Cache;
using Forms = System.Windows.Forms;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using System.Xml.XPath;
using System.Security;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		/// <summary>
		/// Writes the part as a Data element whose single value is the indented FormDesignerData
		/// XML text. It is built like SerializeData but in ImportExport format, and Import parses
		/// this same shape back.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			/// <summary>
			/// Returns false and writes nothing when the part has no generator manager, so a part
			/// without a generator adds no Data element; otherwise it writes the element and
			/// returns true.
			/// </summary>
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part = (FormDesignerPart)container;

				if (part.GeneratorManager == null)
				{
					return false;
				}

				// The Data element is opened here and closed only after the serialized text has
				// been written into it as its value.
				writer.WriteStartElement("Data");

				XmlDocument serializationContainer = new XmlDocument();

				// The node tree is built in a standalone document so the whole thing can be turned
				// into one string and written as a single value, not as nested writer elements.
				XmlElement dataElement = (XmlElement)serializationContainer.CreateElement("FormDesignerData");

				part.SerializeDataTo(dataElement, SerializationFormat.ImportExport);

				serializationContainer.AppendChild(dataElement);

				// GeneratorId is written in Guid "D" format (hyphenated, no braces), which new
				// Guid(...) in DeserializeData and Import parses back. GeneratorVersion records
				// the plug-in version at save time, so a reader can tell whether the version
				// adapter must run.
				XmlAttribute genIdAtt = (XmlAttribute)serializationContainer.CreateAttribute("GeneratorId");
				genIdAtt.Value = part.GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(genIdAtt);

				XmlAttribute genVersionAtt = (XmlAttribute)serializationContainer.CreateAttribute("GeneratorVersion");
				genVersionAtt.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
				dataElement.Attributes.Append(genVersionAtt);

				// The StringWriter is read inside the using block, while the writers are still
				// open, after Save has written the document into it.
				string formDesignerDataStr = string.Empty;

				using (StringWriter sw = new StringWriter())
				using (XmlTextWriter xtw = new XmlTextWriter(sw))
				{
					xtw.Formatting = Formatting.Indented;
					serializationContainer.Save(xtw);
					formDesignerDataStr = sw.ToString();
				}

				// The whole XML text goes out as one element-typed value, and the Data element is
				// closed right after it.
				writer.WriteValue(KmwElementType.Element, null, formDesignerDataStr);
				writer.WriteEndElement();

				return true;
			}
		}

		/// <summary>
		/// Raised by OnMetadataChanged after the part has been marked as modified; the args carry
		/// the part and the operation that caused the change.
		/// </summary>
		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		/// <summary>
		/// Raised once for each generated user-visible method before the events source is
		/// assembled; a handler can replace the method's source through Str_Source.
		/// </summary>
		public event EventHandler<Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationArgs> OnBeforeSaveUserMethod;

		/// <summary>
		/// Null means the part has no generator. In that case GeneratorManager returns null,
		/// ShouldIgnorePart returns true and SerializeData writes an empty document.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get
			{
				return _GeneratormanagerGuid;
			}
			set
			{
				_GeneratormanagerGuid = value;
			}
		}

		/// <summary>
		/// The Guid is filled only by deserialization, so deserialization is forced before the
		/// check. The part counts as ignorable exactly when its data named no generator.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDeserialization(); // sin eso quedaba toda la parte en null
			return (!_GeneratormanagerGuid.HasValue);
		}

		/// <summary>
		/// Detaches the part from its generator, drops the node tree and puts the part back in New
		/// mode. OnSaveKBObject calls this for objects whose import is still in progress, so the
		/// form is not regenerated from data that is half loaded.
		/// </summary>
		public void ReleaseObject()
		{
			GeneratorManagerGuid = null;
			Mode = Jalnora.Common.Mode.New;
			_RootNode = null;
			Reset();
		}

		/// <summary>
		/// The Guid must be set before CreateRootNode, because GeneratorManager looks the manager
		/// up by that Guid; the root therefore comes from the registered manager, not directly from
		/// the argument. Setting Dirty makes ShouldUpdateObjectContents regenerate on the next
		/// save.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			Dirty = true;
			GeneratorManagerGuid = generatorManager.Id;

			_RootNode = (BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
		}

		/// <summary>
		/// Requires a generator to be set, because the call goes through GeneratorManager with this
		/// part's model.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(this.Model);
		}

		/// <summary>
		/// Yields null when no generator is set or when the manager is not the concrete
		/// GeneratorManager type. GetPlugInVersion, GetDataVersionAdapter and GeneratorEntryPoint
		/// are reached only through this cast.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return (GeneratorManager as GeneratorManager);
		}

		/// <summary>
		/// Resolves the manager from the package's registry on every access, using the stored Guid;
		/// the part itself caches no manager instance.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (GeneratorManagerGuid != null)
				{
					return (IGeneratorManager)GeneratorManagers.GetGeneratorManager(GeneratorManagerGuid.Value);
				}
				else
				{
					return null;
				}
			}
		}
		
		/// <summary>
		/// Fetches the package through the package manager on each call and asks it for its
		/// generator manager registry.
		/// </summary>
		public IGeneratorManagers GeneratorManagers
		{
			get
			{
				return (IGeneratorManagers)(Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package).GetIGeneratorsManagers();
			}
		}

		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The content is marked as modified before listeners are notified, so handlers already
			// see the part in its modified state.
			SetModeModified(Jalnora.Udm.Framework.Entity.Modification.Content, null);

			if (OnMetadataChange != null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// Obtains the node collection property
		/// </summary>
		/// <param name="recursive">Indicates if it's recursively</param>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
            // The root is added first and NodesCollection appends the other nodes into the same
            // collection, which is passed by reference. Without a root the result is an empty
            // collection rather than null, so callers can iterate it freely.
            BaseDesignerNodeCollection collection;
            collection = new BaseDesignerNodeCollection();

			if (RootElement != null)
			{
                collection.Add(RootElement);

                RootElement.NodesCollection(ref collection, recursive);
			}

            return collection;
		}

		/// <summary>
		/// A fixed name that does not depend on the generator or the tree.
		/// </summary>
		public override string Name
		{
			get
			{
				return "FormDesignerPart";
			}
		}

		/// <summary>
		/// Gets the root element for the current Form
		/// </summary>
		public BaseDesignerRootNode RootElement
		{
			// Null until SetGeneratorManager or deserialization builds the tree, and null again
			// after ReleaseObject.
			get
			{
				return _RootNode;
			}
		}
		/// <summary>
		/// Serializes the object
		/// </summary>
		/// <returns>Serialized Data</returns>
		protected override byte[] SerializeData()
		{
			// Without a generator the document stays empty and is still converted to bytes;
			// DeserializeData later finds no FormDesignerData there and leaves the Guid null. With
			// a generator, this writes the same layout as the import serializer, but in Internal
			// format.
			XmlDocument serializationContainer = new XmlDocument();

			if (GeneratorManager != null)
			{
				XmlElement dataElement = (XmlElement)serializationContainer.CreateElement("FormDesignerData");

				SerializeDataTo(dataElement, SerializationFormat.Internal);

				serializationContainer.AppendChild(dataElement);

				XmlAttribute genIdAtt = (XmlAttribute)serializationContainer.CreateAttribute("GeneratorId");
				genIdAtt.Value = GeneratorManager.Id.ToString("D");
				dataElement.Attributes.Append(genIdAtt);

				XmlAttribute genVersionAtt = (XmlAttribute)serializationContainer.CreateAttribute("GeneratorVersion");
				// The version written here is what DeserializeData later compares with the
				// installed plug-in version.
				genVersionAtt.Value = GetGeneratorManager().GetPlugInVersion().ToString();
				dataElement.Attributes.Append(genVersionAtt);
			}

			return Jalnora.Common.Helpers.Convert.ToByteArray(serializationContainer);
		}

		/// <summary>
		/// The child element is named after the root node's full type name, and the root writes
		/// itself into it. Needs a non-null RootElement and generator. Returns false only when the
		/// target element is null.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format )
		{
			if (dataElement != null)
			{
				XmlElement serializedRootElement = (XmlElement)dataElement.OwnerDocument.CreateElement(RootElement.GetType().FullName);
				GeneratorManager.GetNodeInfo(RootElement.GetType().FullName);

				// The root is given the format, so the Internal, ImportExport and Clipboard
				// outputs can differ in what the nodes write.
				RootElement.ToXml(serializedRootElement, format);

				dataElement.AppendChild(serializedRootElement);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Handles deserialization
		/// </summary>
		/// <param name="data">Serialized data</param>
		protected override void DeserializeData(byte[] data)
		{
			XmlElement dataElement;
			XmlDocument serializationContainer;
			XmlAttribute genIdAtt;
			Version oldGeneratorVersion;
			XmlAttribute genVersionAtt;
			Version newGeneratorVersion;
			Interop.IFormDesignerVersionAdapter versionAdapter;

			// Parses the bytes and takes the top-level FormDesignerData element. Data without that
			// element leaves the part with no generator and no change to its tree.
			dataElement = (XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");

			if (dataElement == null)
			{
				GeneratorManagerGuid = null;
				return;
			}

			// A separate document holds a deep copy of the data, so the version adapter can
			// rewrite it without touching the parsed input.
			serializationContainer = new XmlDocument();
			serializationContainer.AppendChild(serializationContainer.ImportNode(dataElement, true));

			if (dataElement.GetAttribute("GeneratorId") != null)
			{
				genIdAtt = dataElement.GetAttributeNode("GeneratorId");
				GeneratorManagerGuid = new Guid(genIdAtt.Value);

				// The installed version of the resolved manager is the target version of any
				// conversion.
				newGeneratorVersion = (GetGeneratorManager() as GeneratorManager).GetPlugInVersion();

				genVersionAtt = dataElement.GetAttributeNode("GeneratorVersion");
				// Data written without a GeneratorVersion attribute is treated as a fixed default
				// version, so it is converted whenever the installed plug-in is newer than that.
				oldGeneratorVersion = genVersionAtt != null ? new Version(genVersionAtt.Value) : new Version("10.8.1.6");

				versionAdapter = GetGeneratorManager().GetDataVersionAdapter();

				if (versionAdapter != null && oldGeneratorVersion < newGeneratorVersion)
				{
					versionAdapter.ConvertBeforeRead(serializationContainer, oldGeneratorVersion, newGeneratorVersion);

					// The element is selected again from the converted copy, because the adapter
					// may have replaced the original node. When no conversion runs, dataElement
					// still points into the first parsed document.
					dataElement = (XmlElement)serializationContainer.SelectSingleNode("FormDesignerData");
				}

				DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

				if (versionAdapter != null && oldGeneratorVersion < newGeneratorVersion)
				{
					// The second pass receives the part after its tree has been built, so it can
					// adjust the nodes. Here the last argument is false; Import passes true.
					versionAdapter.ConvertAfterRead(this, serializationContainer, oldGeneratorVersion, newGeneratorVersion, false);
				}
			}
			else
			{
				GeneratorManagerGuid = null;
			}
		}

		/// <summary>
		/// Expects the serialized root node to be the first child of dataElement. Returns false,
		/// leaving the current tree as it was, when either the element or that child is missing.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			if (dataElement != null && dataElement.FirstChild != null)
			{
                // A scoped model object cache, created with CacheOptions.Exclude for this part's
                // object, stays active while the tree is read and is disposed when reading ends.
                using (ScopedModelObjectCache cache = new ScopedModelObjectCache(CacheOptions.Exclude(KBObject)))
                {
                    XmlDocument serializationContainer = new XmlDocument();
                    // The root element is copied into its own document so it becomes that
                    // document's first child.
                    serializationContainer.AppendChild(serializationContainer.ImportNode((XmlElement)dataElement.FirstChild, true));

                    XmlElement rootNode = (XmlElement)serializationContainer.FirstChild;

                    if (rootNode != null)
                    {
                        List<string> lastVariables = new List<string>();
                        List<string> lastEvents = new List<string>();

                        // The new root replaces the old tree before FromXml runs, so the earlier
                        // tree is gone even if reading then fails partway.
                        _RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);

                        RootElement.FromXml(rootNode, SerializationFormat.Internal, ref lastVariables, ref lastEvents, true);

                        return true;
                    }
                }
			}
			return false;
		}

		/// <summary>
		/// Navigation starts at the current root, and the navigator receives null when there is no
		/// tree.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(RootElement);
		}

		/// <summary>
		/// Runs the XPath over this part's node tree and returns the matching designer nodes.
		/// </summary>
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// The single match is cast to BaseDesignerNode.
		/// </summary>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		#region FormDesignerPart Validation

		/// <summary>
		/// Base validation always runs first; the generator and node checks run only when a
		/// generator is set.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool flag;
			flag = base.ValidateData(output);
			if (GeneratorManager != null)
			{
				// With &&, ValidatePart is skipped once flag is already false. With &= below,
				// every node's ValidateData still runs and reports its messages to output.
				flag = flag && GetGeneratorManager().ValidatePart(this);

				foreach (BaseDesignerNode node in GetNodesCollection(true))
				{
					flag &= node.ValidateData(output);
				}
			}
			return flag;
		}
		#endregion

		#region Internal Methods
		#region Generation
		/// <summary>
		/// Builds the model property key as the generator Guid in default format, an underscore,
		/// then the resource id; for example, Guid G and resource id R give "G_R".
		/// ImportGeneratorResources reads the stored resource version under this key.
		/// </summary>
		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			return String.Format("{0}_{1}", GeneratorManager.Id.ToString(), att.Id);
		}

		/// <summary>
		/// Returns null for objects that are not SD panels. In the UI environment, a panel that is
		/// open in an editor is replaced by the open document's object, so generation works on the
		/// instance being edited.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is SDPanel))
				{
					return null;
				}

				SDPanel panel = this.KBObject as SDPanel;
				if (Jalnora.Core.Connector.EnvironmentType == Jalnora.Core.EnvironmentType.UI)
				{
					IGxDocument doc;
					if (UIServices.DocumentManager.IsOpenDocument(panel, out doc))
					{
						panel = doc.Object as SDPanel;
					}
				}
				return panel;
			}
		}

		/// <summary>
		/// Does nothing in the UML and Unpackaged environments. Otherwise the manager first
		/// prepares, and then each resource definition that belongs to this generator is updated
		/// only if its stored version is behind.
		/// </summary>
		static void ImportGeneratorResources(object part)
		{
			if (Jalnora.Core.Connector.EnvironmentType != Jalnora.Core.EnvironmentType.UML)
			{
				FormDesignerPart formDesignerPart = (FormDesignerPart)part;

				if (Jalnora.Core.Connector.EnvironmentType != Jalnora.Core.EnvironmentType.Unpackaged)
				{
					((IGeneratorManager)formDesignerPart.GeneratorManager).BeforeImportGeneratorResources(formDesignerPart);

					foreach (ResourceDefAttribute resourceDef in ((IGeneratorManager)formDesignerPart.GeneratorManager).GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == formDesignerPart.GeneratorManager.Id))
					{
						// The stored value must parse as a Version. For example, stored 2.0 with
						// definition 2.1 runs UpdateResourceObjects, while stored 2.1 or higher
						// skips it.
						if (new Version(((PropertiesObject)formDesignerPart.KBObject.Model).GetPropertyValue<string>(formDesignerPart.GetResourcePropertyName(resourceDef))) >= resourceDef.Version)
						{//The resource is up-to-date
							continue;
						}
						((IGeneratorManager)formDesignerPart.GeneratorManager).UpdateResourceObjects(formDesignerPart.KBObject.Model, resourceDef);
					}
				}
			}
		}

		/// <summary>
		/// Runs on save, in this order: import check, change check, authorization, resource update,
		/// layout version bump, regeneration, report, clearing the collected controls, and finally
		/// the entry point notification.
		/// </summary>
		internal static void OnSaveKBObject(object part, BaseCollection<Guid> importedWebPanels)
		{
			//Part is being imported. Do not update Form.
			if (importedWebPanels != null && importedWebPanels.Contains(((KBObjectPart)part).KBObject.Guid))
			{
				((FormDesignerPart)part).ReleaseObject();
				return;
			}

			// Parts with no generator or no pending changes are not regenerated, and no output is
			// shown for them.
			if (ShouldUpdateObjectContents(part))
			{
				int countLines = 0;
				string validateMessages = string.Empty;
				// A failed authorization shows a message and returns before any resource or
				// generated content is touched.
				if (!HelperPol.CheckAuthorization(((FormDesignerPart)part).GeneratorManager.Id, ((KBObjectPart)part).Model, out countLines, out validateMessages))
				{
					HelperPol.ShowNotAuthorizedToUseLanviRa(((FormDesignerPart)part).GeneratorManager, validateMessages);
					return;
				}

				ImportGeneratorResources(part);

				// Selects the General output pane and shows it, so the progress line and the later
				// ShowMessages report are visible.
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddText(string.Format(LanviRa.Resources.Messages.ObjectDesignerUpdatingObject, ((FormDesignerPart)part).KBObject.QualifiedName.ToString()));

				// The layout version is bumped only for dynamic layout generators, and only when
				// this part or its properties changed. A change that exists only in a web panel's
				// form part does not bump it.
				if (((Entity)part).Dirty || ((PropertiesObject)part).DirtyProperties.Count > 0)
				{
					if (((FormDesignerPart)part).GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					{
						((part as FormDesignerPart).RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
					}
				}

				// Filled by UpdateObject and then passed to ShowMessages for the report.
				BaseCollection<FormVariable> newVariables;
				BaseCollection<FormVariable> sameVariables;
				BaseCollection<FormVariable> deleteVariables;

				BaseCollection<MethodCode> newMethods;
				BaseCollection<MethodCode> deleteMethods;
				BaseCollection<ReplaceMethod> sameMethods;

				// Throws ValidationException when the regenerated object fails validation; the
				// report and the entry point notification below then do not run.
				UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);

				((FormDesignerPart)part).ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);
				((FormDesignerPart)part).ReleaseCollectControls();

				(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject((FormDesignerPart)part);
			}
		}

		/// <summary>
		/// Passes the post-save notification to the generator's entry point, which requires a
		/// generator to be set.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// Returns false whenever no generator is set, even if other parts are dirty.
		/// </summary>
		static bool ShouldUpdateObjectContents(object part)
		{
			Guid? genId = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (genId == null)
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

			// For a web panel, edits made only in its web form part also count. For example, a
			// clean designer part with a dirty web form part still returns true, while other
			// object kinds look at this part alone.
			if (((KBObjectPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				WebFormPart webFormPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();

				if (webFormPart.Dirty)
				{
					return true;
				}

				return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
			}

			return false;
		}

		/// <summary>
		/// Regenerates without any report: the add, delete and keep results are discarded and
		/// nothing is written to output.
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
		/// Starts from the variable names recorded at the last generation. The chosen path replaces
		/// that list and fills the events list, and at the end both are stored on the root together
		/// with the controls list. For other object kinds every result is null and the recorded
		/// variables are stored back unchanged.
		/// </summary>
		static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			List<string> lastEvents = null;

			if (((KBObjectPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				// Generates the variables, the web form, the rules and the events
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((KBObjectPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else
			{
				newVariables = null;
				sameVariables = null;
				deleteVariables = null;

				lastEvents = null;

				newMethods = null;
				deleteMethods = null;
				sameMethods = null;
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		/// <summary>
		/// Variables run first, because the events step receives the deleted and kept variables.
		/// The web form runs before the events because it fills _sameControls and _deleteControls,
		/// which GenerateEvents reads. The whole object is validated at the end.
		/// </summary>
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			//Primero generamos la parte de la variables.
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			//Generamos las partes de los controles visibles, no visibles y las reglas.
			GenerateWebForm((FormDesignerPart)part);

			GenerateRules((FormDesignerPart)part);

			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages errors = new OutputMessages();

			// A failed validation clears the collected controls before throwing, so no stale
			// collections remain for a later save.
			if (((FormDesignerPart)part).KBObject.Validate(errors) == false)
			{
				((FormDesignerPart)part).ReleaseCollectControls();

				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), errors);
			}
		}

		/// <summary>
		/// Genera la parte de los eventos y las subrutinas
		/// </summary>
		/// <param name="part">parte del diseñador</param>
		/// <param name="deleteVariables">Variables que se elimnaron del Preview</param>
		/// <param name="sameVariables">Variables que se mantuvieron</param>
		/// <param name="newMethods">Methodos que son nuevos </param>
		/// <param name="deleteMethods">Methodos que se eliminan</param>
		/// <param name="sameMethods">Methodos que se mantienen iguales</param>
		/// <param name="lastEvents">Ultimos eventos</param>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Starts from the events recorded at the last generation. The generator updates
			// lastEvents by reference and returns the code fragments of the new events source,
			// derived from the existing events part source. It relies on the control collections
			// filled by GenerateWebForm.
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> code;

			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source
										, sameVariables
										, deleteVariables
										, part._sameControls
										, part._deleteControls
										, out newMethods
										, out deleteMethods
										, out sameMethods
										, ref lastEvents
										, out code);

			//Before saving source code, notify that a user method is going to be saved.
			if (part.OnBeforeSaveUserMethod != null)
			{
				// Only MethodCode fragments whose definition has User visibility go to handlers.
				// Whatever Str_Source holds after a handler returns becomes that method's source.
				foreach (CodeFragment fragment in code)
				{
					if (fragment is MethodCode)
					{
						MethodCode method = (MethodCode)fragment;

						if (method.MethodDefAttribute != null)
						{
							if (method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
							{
								UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);

								part.OnBeforeSaveUserMethod(part, args);

								method.Source = args.Str_Source;
							}
						}
					}
				}
			}

			// Each fragment's text goes on its own line, in the order the generator returned, and
			// the result replaces the entire events source.
			StringBuilder eventsSource = new StringBuilder();

			foreach (CodeFragment codeFragment in code)
			{
				eventsSource.AppendLine(codeFragment.ToString());
			}

			Jalnora.Genexus.Common.Parts.EventsPart eventsPart = part.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>();

			eventsPart.Source = eventsSource.ToString();
			// The events part is invalidated once its new source is in place.
			eventsPart.OnInvalidate();
		}

		/// <summary>
		/// Keeps generated rules inside a named slot of the rules source, so user rules outside the
		/// slot are preserved. A slot with different content is replaced, and a slot with equal
		/// content leaves the part untouched and not dirty. With no slot, one is added at the
		/// start; null generated rules remove an existing slot.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string formDesignerRulesSource = Generator.Generator.GenerateRules(formDesignerPart);

			Jalnora.Genexus.Common.Parts.RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();

			string rulesSource = rulesPart.Source;
			string generatorRulesSlotName = ((IGeneratorManager)formDesignerPart.GeneratorManager).GeneratorRulesSlotName;

			if (formDesignerRulesSource != null)
			{
				if (FixedSlotHelper.HasSlot(generatorRulesSlotName, rulesSource))
				{
					if (FixedSlotHelper.GetSlotContent(generatorRulesSlotName, rulesSource) != formDesignerRulesSource)
					{
						rulesPart.Source = FixedSlotHelper.ReplaceSlot(generatorRulesSlotName, rulesSource, formDesignerRulesSource);
						rulesPart.Dirty = true;
					}
				}
				else
				{
					rulesPart.Source = FixedSlotHelper.AddSlotAtStart(generatorRulesSlotName, rulesSource, formDesignerRulesSource);
					rulesPart.Dirty = true;
				}
			}
			else if (FixedSlotHelper.HasSlot(generatorRulesSlotName, rulesSource))
			{
				rulesPart.Source = FixedSlotHelper.RemoveSlot(generatorRulesSlotName, rulesSource);
				rulesPart.Dirty = true;
			}
		}
		/// <summary>
		/// Genera la seccion de variables
		/// </summary>
		/// <param name="part">parte del diseñador</param>
		/// <param name="lastVariables">Ultimas variables creadas por el diseñador</param>
		/// <param name="newVariables">Variables nuevas</param>
		/// <param name="deleteVariables">Variables que se eliminaron</param>
		/// <param name="sameVariables">Variables que son las mismas </param>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// The generator updates lastVariables by reference, and the same list is returned so
			// the caller records the new set of variable names.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			return lastVariables;
		}


		/// <summary>
		/// While the form generates, BeforeReturnGetControlNameFromId records kept and new control
		/// names. EndCollectControls then turns what is left of the previous list into deleted
		/// controls.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			part.StartCollectControls();

			Generator.Generator.GenerateWebForm(part);

			part.EndCollectControls();
		}

		/// <summary>
		/// Genera el SD Panel
		/// </summary>
		/// <param name="part">Parte a generar</param>
		/// <param name="lastVariables">Ultimas variables generadas</param>
		/// <param name="newVariables">Nuevas variables</param>
		/// <param name="deleteVariables">variables que se eliminaron</param>
		/// <param name="sameVariables">variables que son las mismas</param>
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Builds the panel's detail XML from the generated variables, events, rules and
			// layout, and loads it into the pattern's panel element; the object is then validated.
			OutputMessages errors;
			XmlDocument doc;
			StringBuilder detailSource;
			StringBuilder eventsSource;
			BaseCollection<CodeFragment> code;
			SDPanel sdPanel;
			VariablesPart variablesPart;
			string layout;
			string variablesXml;
			string conditions;

			// Goes through the SDPanel property, so an instance open in the editor is the one that
			// gets updated.
			sdPanel = ((FormDesignerPart)part).SDPanel as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			// The part returned by GetPart is cast to VariablesPart; its content is later written
			// into the detail's variables attribute.
			variablesPart = (VariablesPart)sdPanel.GetPart();

			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();

			// The layout is produced between StartCollectControls and EndCollectControls so
			// control renames made during GetLayout are tracked. It also comes before event
			// generation, which reads the kept and deleted controls.
			layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();

			((FormDesignerPart)part).EndCollectControls();

			// Events are generated from the source of a virtual events part created on the object,
			// not from a stored events part.
			Generator.Generator.GenerateEvents((FormDesignerPart)part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source
										, sameVariables
										, deleteVariables
										, ((FormDesignerPart)part)._sameControls
										, ((FormDesignerPart)part)._deleteControls
										, out newMethods
										, out deleteMethods
										, out sameMethods
										, ref lastEvents
										, out code);

			//Before saving source code, notify that a user method is going to be saved.
			if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
			{
				// The same user method hook as in GenerateEvents: a handler's Str_Source replaces
				// the source of each User-visibility method.
				foreach (CodeFragment fragment in code)
				{
					if (fragment is MethodCode)
					{
						MethodCode method = (MethodCode)fragment;

						if (method.MethodDefAttribute != null)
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
			}

			eventsSource = new StringBuilder();

			foreach (CodeFragment codeFragment in code)
			{
				eventsSource.AppendLine(codeFragment.ToString());
			}

			// The variables part is serialized to XML text; conditions are always written as an
			// empty string.
			variablesXml = VariableTransformation.ToXml<KMString>(variablesPart);
			conditions = "";

			detailSource = new StringBuilder();
			// SecurityElement.Escape replaces <, >, &, the double quote and the apostrophe, so
			// each value stays valid inside its double-quoted attribute. The layout is appended
			// unescaped because it becomes the element's XML content.
			detailSource.Append("<detail variables=\"");
			detailSource.Append(SecurityElement.Escape(variablesXml));
			detailSource.Append("\" events=\"");
			// The events text is indented first and escaped afterwards.
			detailSource.Append(SecurityElement.Escape(EventCodeIndenter.IndentEventCode(eventsSource.ToString())));
			detailSource.Append("\" conditions=\"");
			detailSource.Append(SecurityElement.Escape(conditions));
			detailSource.Append("\" rules=\"");
			detailSource.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			detailSource.Append("\">");
			detailSource.Append(layout);
			detailSource.Append("</detail>");

			doc = new XmlDocument();
			// LoadXml throws when the layout is not well-formed, before the panel element is
			// changed.
			doc.LoadXml(detailSource.ToString());
			((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)((WorkWithDevicesPatternPart)sdPanel.PatternPart).PanelElement).FromXml(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.KnowledgeBase);

			((FormDesignerPart)part).KBObject.Validate();

			// In the UI, the first VirtualLayoutPart of an open document is flagged dirty so the
			// editor picks up the regenerated layout.
			if (Jalnora.Core.Connector.EnvironmentType == Jalnora.Core.EnvironmentType.UI)
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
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
			}

			// As in the web panel path, a failed validation clears the collected controls and
			// throws with the object name.
			errors = new OutputMessages();

			if (((FormDesignerPart)part).KBObject.Validate(errors) == false)
			{
				((FormDesignerPart)part).ReleaseCollectControls();

				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), errors);
			}
		}

		/// <summary>
		/// Each node first records the properties used by this generation. The root then stores the
		/// variable, event and control lists that the next generation compares against;
		/// _lastControls holds the new list only after EndCollectControls.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		#endregion

		#region Collect controls

		/// <summary>
		/// Libera las colecciones usadas en la recolección de datos
		/// </summary>
		private void ReleaseCollectControls()
		{
			// _lastControls is not cleared, because UpdateInformationOfGeneratedItems has already
			// stored it on the root before this runs after a save.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Inicia la recolección de datos
		/// </summary>
		private void StartCollectControls()
		{
			// Turns on recording in BeforeReturnGetControlNameFromId.
			_insideWebFormGenerator = true;

			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();

			// The previous control list is taken from the root, and names matched during
			// generation are removed from it.
			_lastControls = RootElement.LastGeneratedControls();

			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Indica si se está ejecutando el generador de web forms
		/// </summary>
		private bool RuningFormGenerator
		{
			get
			{
				return _insideWebFormGenerator;
			}
		}
		/// <summary>
		/// Termina la recolección de datos.
		/// </summary>
		private void EndCollectControls()
		{
			// Names still in _lastControls were not produced this time, so they become deleted
			// controls; the list produced this time then replaces the previous one. For example,
			// previous {A, B} with A renamed to A1 and C added gives same {A→A1}, new {C}, deleted
			// {B} and last {A1, C}.
			_insideWebFormGenerator = false;

			_deleteControls.AddRange(_lastControls);

			_lastControls = _newLastControls;
		}

		/// <summary>
		/// Método llamado antes de hacer un retorno del método
		/// GetControlNameFromId
		/// </summary>
		/// <param name="baseDesignerNode">nodo del diseñador</param>
		/// <param name="controlDefAtt">definición del control</param>
		/// <param name="newName">nombre nuevo</param>
		/// <param name="oldName">nombre anterior</param>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Records nothing outside form generation and nothing for invisible controls.
			if (RuningFormGenerator)
			{
				if (controlDefAtt.ControlVisibilityType != ControlVisibilityType_Enum.Invisible)
				{
					// A visible control whose old name was generated before moves from the
					// previous list to the new one and is kept under the mapping old→new.
					// Otherwise its new name counts as new.
					if (_lastControls.Contains(oldName))
					{
						_lastControls.Remove(oldName);
						_newLastControls.Add(newName);
						_sameControls[oldName] = newName;
					}
					else
					{
						_newControls.Add(newName);
						_newLastControls.Add(newName);
					}
				}
			}
		}

		/// <summary>
		/// Writes a success line, then one group each for new, deleted and renamed variables, new,
		/// deleted and renamed methods, and user methods to customize. A group is written only when
		/// it is non-empty, as a count line, the names and a blank line. Names are joined with ",
		/// "; for example, variables X, Y, Z give "X, Y, Z".
		/// </summary>
		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			CommonServices.Output.AddLine(LanviRa.Resources.Messages.Success);

			StringBuilder newVarStr = new StringBuilder();

			if (newVariables.Count > 0)
			{
				List<FormVariable> newVars = newVariables.FindAll(delegate (FormVariable formVariable) { return true; });

				newVarStr.Append(newVariables[0].Variable.Name);
			}

			for (int index = 1; index < newVariables.Count; index++)
			{
				newVarStr.AppendFormat(", {0}", newVariables[index].Variable.Name);
			}

			StringBuilder deleteVarStr = new StringBuilder();

			if (deleteVariables.Count > 0)
			{
				deleteVarStr.Append(deleteVariables[0].Variable.Name);
			}

			for (int index = 1; index < deleteVariables.Count; index++)
			{
				deleteVarStr.AppendFormat(", {0}", deleteVariables[index].Variable.Name);
			}

			OutputMessages renameVar = new OutputMessages();

			foreach (FormVariable formVariable in sameVariables)
			{
				// A kept variable counts as renamed when the name of the variable it replaced
				// differs from its current name.
				if (formVariable.ReplacedFormVariable.Variable.Name != formVariable.Variable.Name)
				{
					renameVar.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableRenamedLine, formVariable.ReplacedFormVariable.Variable.Name, formVariable.Variable.Name), MessageLevel.Error));
				}
			}


			OutputMessages outputUserEvents = new OutputMessages();

			// When an events part exists, user method messages carry an event or subroutine
			// position in it, so the message points at the method.
			Jalnora.Genexus.Common.Parts.EventsPart eventPart = this.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>();

			StringBuilder newEvntStr = new StringBuilder();

			// The first method is handled before the loop so the joined name list has no leading
			// separator. The loop below produces the same user method messages for the remaining
			// methods.
			if (newMethods.Count > 0)
			{
				// User methods of Event type get the new-event message and an event position;
				// every other user method type gets the subroutine message.
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventPart != null)
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Error, new EventPosition(eventPart, newMethods[0].Name)));
						}
						else
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Error));
						}
					}
					else
					{
						if (eventPart != null)
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Error, new SubroutinePosition(eventPart, newMethods[0].Name)));
						}
						else
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Error));
						}
					}
				}

				newEvntStr.Append(newMethods[0].Name);
			}

			for (int index = 1; index < newMethods.Count; index++)
			{
				newEvntStr.AppendFormat(", {0}", newMethods[index].Name);

				if (newMethods[index].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
				{
					if (newMethods[index].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (eventPart != null)
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[index].Name), MessageLevel.Error, new EventPosition(eventPart, newMethods[index].Name)));
						}
						else
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[index].Name), MessageLevel.Error));
						}
					}
					else
					{
						if (eventPart != null)
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[index].Name), MessageLevel.Error, new SubroutinePosition(eventPart, newMethods[index].Name)));
						}
						else
						{
							outputUserEvents.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[index].Name), MessageLevel.Error));
						}
					}
				}
			}

			StringBuilder deleteEvntStr = new StringBuilder();

			if (deleteMethods.Count > 0)
			{
				deleteEvntStr.Append(deleteMethods[0].Name);
			}

			for (int index = 1; index < deleteMethods.Count; index++)
			{
				deleteEvntStr.AppendFormat(", {0}", deleteMethods[index].Name);
			}

			OutputMessages renamedEvnt = new OutputMessages();

			foreach (ReplaceMethod replaceMethod in sameMethods)
			{
				// A kept method counts as renamed when its old and new names differ; the message
				// also shows both method types.
				if (replaceMethod.NewMethod.Name != replaceMethod.OldMethod.Name)
				{
					renamedEvnt.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MethodRenamedLine, replaceMethod.OldMethod.Name, replaceMethod.NewMethod.Name, replaceMethod.OldMethod.Type, replaceMethod.NewMethod.Type), MessageLevel.Error));
				}
			}

			// The report follows a fixed order: new, deleted and renamed variables, then new,
			// deleted and renamed methods, then user methods to customize.
			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Error));

				CommonServices.Output.Add(new OutputError(newVarStr.ToString(), MessageLevel.Error));

				CommonServices.Output.AddLine("");
			}

			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Error));

				CommonServices.Output.Add(new OutputError(deleteVarStr.ToString(), MessageLevel.Error));

				CommonServices.Output.AddLine("");
			}

			if (renameVar.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerRenamedVariables, renameVar.Count), MessageLevel.Error));

				// The individual rename lines follow the count line.
				CommonServices.Output.AddAll(renameVar, false);

				CommonServices.Output.AddLine("");
			}

			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Error));

				CommonServices.Output.Add(new OutputError(newEvntStr.ToString(), MessageLevel.Error));

				CommonServices.Output.AddLine("");
			}

			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Error));

				CommonServices.Output.Add(new OutputError(deleteEvntStr.ToString(), MessageLevel.Error));

				CommonServices.Output.AddLine("");
			}

			if (renamedEvnt.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerRenamedMethods, renamedEvnt.Count), MessageLevel.Error));

				CommonServices.Output.AddAll(renamedEvnt, false);

				CommonServices.Output.AddLine("");
			}

			if (outputUserEvents.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FormDesignerUserMethodsToCustomize, outputUserEvents.Count), MessageLevel.Error));

				CommonServices.Output.AddAll(outputUserEvents, false);

				CommonServices.Output.AddLine("");
			}
		}

		/// <summary>
		/// Passes the update to the generator manager, which requires a generator to be set.
		/// </summary>
		public void UpdateDynamicLayoutSections()
		{
			GeneratorManager.UpdateDynamicLayoutSections(this);
		}
		#endregion
		#endregion

		#region Common methods

		/// <summary>
		/// <para>Verifies if the internalName is a valid InternalName.</para>
		/// <para>A valid internal name should be alphanumeric, not starting with a digit and not containing weird characters. The underscore is acceptable.</para>
		/// </summary>
		/// <param name="name">Internal name</param>
		/// <returns>TRUE if internalName is Valid</returns>
		static internal bool IsValidInternalName(object name)
		{
			// Requires an ASCII letter first, followed only by letters, digits or underscores;
			// "Name_1" passes, while "1Name" and "my-name" fail. A non-string argument fails the
			// cast, and a null string makes IsMatch throw.
			return validInternalNameRegexp.IsMatch((string)name);
		}

		/// <summary>
		/// <para>Verifies if the internalName is available in the generator</para>
		/// </summary>
		/// <param name="internalName">internal Name</param>
		/// <param name="disregard">names which should not be used to prevent the availability of the name (disregard)</param>
		/// <returns>Returns FALSE if the internalName is in the disregard list</returns>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			// A null disregard list means every name is available. The match here is exact and
			// case-sensitive, unlike the clash check in GetNewInternalName.
			if ((disregard != null) && (disregard.Contains(internalName)))
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// Returns a valid internal name for the generator. 
		/// If the candidate received is not valid, a new candidated is provided.
		/// </summary>
		/// <param name="candidateName">candidate name</param>
		/// <param name="disregard">names which should not be used to prevent the availability of the name (disregard)</param>
		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			// An invalid name is cleaned with a warning. The pattern removes a non-letter first
			// character and every other character that is not a letter, digit or underscore; for
			// example, "1my-name" becomes "myname".
			if (!IsValidInternalName(candidateName))
			{
				string oldCandidateName = candidateName;
				candidateName = Regex.Replace(candidateName, "^[^a-zA-Z]|[^a-zA-Z0-9_]", "");

				CommonServices.Output.AddWarningLine(String.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, oldCandidateName, candidateName));
			}

			string nameWithoutNumericSuffix = candidateName;
			int index = 0;

			if (disregard != null)
			{
				// A case-insensitive clash appends an increasing number to the cleaned base name
				// until it is free. For example, base "Button" with "button" and "Button1" taken
				// yields "Button2".
				while (disregard.Exists(disregardStr => (String.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase))))
				{
					candidateName = String.Format("{0}{1}", nameWithoutNumericSuffix, ++index);
				}
			}

			return candidateName;
		}

		/// <summary>
		/// Every other node's internal name goes into the disregard list, so the node gets a unique
		/// name derived from its candidate, set silently through its attributes.
		/// </summary>
		public void SetNewInternalName(BaseDesignerNode n)
		{
			BaseDesignerNodeCollection collection = GetNodesCollection(true);

			List<String> disregard = new List<string>();

			foreach (BaseDesignerNode node in collection)
			{
				if (node != n)
				{
					disregard.Add(node.InternalName);
				}
			}

			n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, disregard));
		}

		/// <summary>
		/// Reads the Data element written by KmwFormDesignerPartSerializer. When a Data child is
		/// present, this object's Guid is removed from importedWebPanels; while the Guid is still
		/// listed, OnSaveKBObject releases the part instead of regenerating it.
		/// </summary>
		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			if (((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0)
			{ //object is imported loading of SD
				if (importedWebPanels != null && importedWebPanels.Contains(((KBObjectPart)formDesignerPart).KBObject.Guid))
				{ //clearing list after imports...
					importedWebPanels.Remove(((KBObjectPart)formDesignerPart).KBObject.Guid);
				}
			}

			// MoveToChild moves the navigator onto its first element child. The Data element's
			// string value is the FormDesignerData XML written as text, and it is parsed into a
			// new document.
			if (((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element))
			{
				if ((((XPathNavigator)partNavigator).Name == "Data"))
				{
					XmlDocument serializationContainer = new XmlDocument();

					serializationContainer.LoadXml(partNavigator.ToString());

					XmlElement dataElement = (XmlElement)serializationContainer.SelectSingleNode("FormDesignerData");

					if (dataElement.GetAttribute("GeneratorId") != null)
					{
						XmlAttribute genIdAtt = dataElement.GetAttributeNode("GeneratorId");
						((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(genIdAtt.Value);

						Version newGeneratorVersion = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();

						XmlAttribute genVersionAtt = dataElement.GetAttributeNode("GeneratorVersion");
						// As in DeserializeData, a missing version attribute falls back to the
						// fixed default version.
						Version oldGeneratorVersion = genVersionAtt != null ? new Version(genVersionAtt.Value) : new Version("10.8.1.6");

						var versionAdapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();

						if (versionAdapter != null && oldGeneratorVersion < newGeneratorVersion)
						{
							versionAdapter.ConvertBeforeRead(serializationContainer, oldGeneratorVersion, newGeneratorVersion);

							dataElement = (XmlElement)serializationContainer.SelectSingleNode("FormDesignerData");
						}

						((FormDesignerPart)formDesignerPart).DeserializeDataFrom(dataElement, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);

						// Import passes true as the last ConvertAfterRead argument where
						// DeserializeData passes false. The part is then marked dirty, so the next
						// save regenerates the object.
						if (versionAdapter != null && oldGeneratorVersion < newGeneratorVersion)
						{
							versionAdapter.ConvertAfterRead(((FormDesignerPart)formDesignerPart), serializationContainer, oldGeneratorVersion, newGeneratorVersion,true);
						}
						((Entity)formDesignerPart).Dirty = true;
					}
					else
					{
						((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets the internal names of the generator
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			// Includes the root, and duplicate names are kept.
			List<string> result = new List<string>();
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				result.Add(node.InternalName);
			}

			return result;
		}

		/// <summary>
		/// Gets the internal names that are in use in generator
		/// </summary>
		internal List<string> GetAllNamesUsedInGeneraor()
		{
			// Skips nodes whose generator name is null or empty.
			List<string> result = new List<string>();
			
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				if (!string.IsNullOrEmpty(node.InternalNameUsedInGenerator))
				{
					result.Add(node.InternalNameUsedInGenerator);
				}
			}

			return result;
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Searchs in a model the objects that use the generator manager
		/// </summary>
		/// <param name="genGuid">GeneratorManager Guid</param>
		/// <param name="model">Model </param>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			// Enumerates lazily over the model's designer part entities. An entity is skipped when
			// it has no compound key or when its object type differs from the type the generator
			// produces.
			IGeneratorManager generatorManager = (IGeneratorManager)((IGeneratorManagers)((Package)Package.GetPackage).GetIGeneratorsManagers()).GetGeneratorManager(genGuid);

			foreach (Jalnora.Udm.Framework.Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey key = model.GetCompoundKey(entity.Key);

				if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
				{
					continue;
				}

				KBObject kbObject;

				// Web panels are loaded by key, and any other type is loaded as an SD panel by id;
				// objects that fail to load are skipped.
				if (key.Type == ObjClass.WebPanel)
				{
					kbObject = KBObject.Get(model, key);
				}
				else
				{
					kbObject = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
				}

				if (kbObject == null)
				{
					continue;
				}

				FormDesignerPart formDesignerPart = kbObject.Parts.Get<FormDesignerPart>();

				// Yields only objects whose designer part refers to the requested generator.
				if (formDesignerPart != null && formDesignerPart.GeneratorManagerGuid.HasValue && formDesignerPart.GeneratorManagerGuid.Value == genGuid)
				{
					yield return kbObject;
				}
			}
		}

		public override IEnumerable<EntityReference> GetPartReferences()
		{
			List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

			// Node object references are added only for generators that produce web panels; other
			// parts return just the base references.
			if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					references.AddRange(node.GetKBObjectReferences());
				}
			}

			return references;
		}
		#endregion

		#region Static readonly methods
		/// <summary>
		/// Equal to the Guid in this type's Guid attribute; GetObjects uses it to find the model's
		/// designer part entities.
		/// </summary>
		static readonly internal Guid PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");

		/// <summary>
		/// Both format lists contain the same three formats: Clipboard, ImportExport and Internal.
		/// </summary>
		static readonly internal SerializationFormat[] FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

		static readonly internal SerializationFormat[] FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };

		/// <summary>
		/// Regular expression to use for validating internal names
		/// </summary>
		static private readonly Regex validInternalNameRegexp = new Regex(@"^[A-Za-z][A-Za-z0-9_]*$");
		#endregion
	}
}
