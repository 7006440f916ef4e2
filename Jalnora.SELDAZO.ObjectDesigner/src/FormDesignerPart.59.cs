/*
 * Keeps a tree of designer nodes for a panel object and stores it as XML tagged with a generator
 * id and version. On save it rebuilds the owning object's variables, form or layout, rules and
 * events from that tree. The generator id selects a generator manager, which builds the root node,
 * supplies adapters for older stored data and does the generation; without an id the part holds no
 * tree and is ignored. Saving runs ShouldUpdateObjectContents, then GenerateObjectContent, which
 * goes through UpdateObject into the web panel or SDPanel path and then reports the differences.
 * Control names produced while the form is generated are gathered in per-instance lists between
 * StartCollectControls and EndCollectControls, and event generation reads them afterwards.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Xml.XPath;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Location;
using Artech.Common.Helpers.Kmw;


using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UtilityClasses;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Artech.Architecture.Common.Serialization;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Location;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Security;
using Artech.Core;
using Artech.Architecture.Common.Packages;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Packages.Patterns.Resources;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Cache;
using Artech.Udm.Framework.Languages;
using Artech.Common.Helpers.Extensions;
using Jalnora.SELDAZO.Common.UpdateObject;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// The Guid on this attribute is the same value as PartGuid, which GetObjects uses to find
	/// stored parts of this type in a model.
	/// </summary>
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart
	{
		//FormDesigner part guid in gx
		public static readonly Guid					PartGuid = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
		/// <summary>
		/// Id of the selected generator manager. Null means the part has no designer data, which
		/// makes ShouldIgnorePart return true and GeneratorManager return null.
		/// </summary>
		private Guid	?							_GeneratormanagerGuid;

		private static readonly SerializationFormat[]		FORMATS_TO_XML,
															FORMATS_FROM_XML;

		/// <summary>
		/// Matches names that start with an ASCII letter followed by letters, digits or
		/// underscores: "a_1" matches, "1a" and "a-b" do not.
		/// </summary>
		private static readonly Regex						validInternalNameRegexp;

		/// <summary>
		/// Root of the designer tree. SetGeneratorManager or DeserializeDataFrom creates it through
		/// the generator manager, and ReleaseObject clears it.
		/// </summary>
		private BaseDesignerRootNode						_RootNode;
		/// <summary>
		/// Filled during form generation. It maps a control name from the previous generation to
		/// the name it got in this run, and is passed to event generation.
		/// </summary>
		private Dictionary<string, string>					_sameControls;
		/// <summary>
		/// Control names from the previous generation that were not produced again in this run;
		/// EndCollectControls fills it.
		/// </summary>
		private BaseCollection<string>						_deleteControls;
		private BaseCollection<string>						_newControls;
		/// <summary>
		/// Control names from the previous generation; entries are removed as they are produced
		/// again. After EndCollectControls it holds this run's names, which
		/// UpdateInformationOfGeneratedItems stores in the root node.
		/// </summary>
		private List<string>								_lastControls;
		/// <summary>
		/// Names produced during the current run, leaving out controls with user visibility.
		/// </summary>
		private List<string>								_newLastControls;
		/// <summary>
		/// True only between StartCollectControls and EndCollectControls;
		/// BeforeReturnGetControlNameFromId records names only while it is set.
		/// </summary>
		private bool										_insideWebFormGenerator;

		/// <summary>
		/// Writes the part for export as a Data element whose CDATA holds an indented
		/// FormDesignerData document with GeneratorId and GeneratorVersion attributes; Import reads
		/// that text back. Without a generator manager it writes nothing and returns false.
		/// </summary>
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			/// <summary>
			/// container must be a FormDesignerPart; the property, type and options arguments are
			/// not consulted.
			/// </summary>
			public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart part=(FormDesignerPart)container;
                if (part.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");

					XmlDocument data=new XmlDocument();
					XmlElement node=data.CreateElement("FormDesignerData");

					// Uses the ImportExport format, whereas SerializeData uses Internal.
					part.SerializeDataTo(node, SerializationFormat.ImportExport);
					data.AppendChild(node);

					XmlAttribute att;
					att=data.CreateAttribute("GeneratorId");
                    // "D" gives the hyphenated 32-digit form, which the Guid(string) constructor
                    // in Import parses back.
                    att.Value=part.GeneratorManager.Id.ToString("D");
					node.Attributes.Append(att);

					att=data.CreateAttribute("GeneratorVersion");
					// Requires the manager to be the concrete GeneratorManager class, since
					// GetGeneratorManager returns null otherwise.
					att.Value=part.GetGeneratorManager().GetPlugInVersion().ToString();
					node.Attributes.Append(att);

					string content=string.Empty;
					using (StringWriter stringWriter=new StringWriter())
					{
						using (XmlTextWriter writerXML=new XmlTextWriter(stringWriter))
						{
							writerXML.Formatting=System.Xml.Formatting.Indented;
							data.Save(writerXML);
							content=stringWriter.ToString();
						}
					}
					// The whole XML goes in as one CDATA value rather than as child elements, so
					// Import loads it from the Data element's text.
					writer.WriteValue(KmwElementType.CDataValue, null, content);

                    writer.WriteEndElement();

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Runs once per type; the regex is shared by IsValidInternalName and GetNewInternalName.
		/// </summary>
		static FormDesignerPart()
		{
			FORMATS_TO_XML=new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			FORMATS_FROM_XML=new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			validInternalNameRegexp=new Regex("^[A-Za-z][A-Za-z0-9_]*$");
		}

		public event EventHandler<OnMetadataChangeArgs> OnMetadataChange;
		public event EventHandler<UserMethodCustomizationArgs> OnBeforeSaveUserMethod; 

		/// <summary>
		/// EnsureDeserialization runs first so the generator id read from stored data is available;
		/// a part without one is ignored.
		/// </summary>
		public bool ShouldIgnorePart()
		{
			EnsureDeserialization();
			return !this._GeneratormanagerGuid.HasValue;
		}

		/// <summary>
		/// Drops the tree and the generator id so the part becomes empty, then returns it to
		/// passive mode and resets it. OnSaveKBObject calls this for imported web panels that
		/// brought no designer data.
		/// </summary>
		public void ReleaseObject()
		{
			_RootNode=null;
			_GeneratormanagerGuid=null;

			Mode=Jalnora.Common.Mode.Passive;

			Reset();
		}

		/// <summary>
		/// The id is set before the root node is created because GeneratorManager resolves the
		/// manager from that id; in the other order it would return null. Marking the part dirty
		/// makes ShouldUpdateObjectContents return true on the next save.
		/// </summary>
		public void SetGeneratorManager(IGeneratorManager generatorManager)
		{
			this._GeneratormanagerGuid=generatorManager.Id;

			Dirty=true;

			_RootNode=(BaseDesignerRootNode)GeneratorManager.CreateRootNode(this);
		}

		/// <summary>
		/// Delegates to the manager with this part's model, so it needs a generator to be set.
		/// </summary>
		public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
		{
			return GeneratorManager.GetSettingsProperties<TData>(Model);
		}

		/// <summary>
		/// Returns null when no generator is set or the manager is not the concrete
		/// GeneratorManager class.
		/// </summary>
		internal GeneratorManager GetGeneratorManager()
		{
			return (GeneratorManager as GeneratorManager);
		}

		/// <summary>
		/// Looked up on every access from the package's manager registry by the stored id, so
		/// changing GeneratorManagerGuid switches managers at once.
		/// </summary>
		public IGeneratorManager GeneratorManager
		{
			get
			{
				if (this._GeneratormanagerGuid!=null)
					return (IGeneratorManager)this.GeneratorManagers.GetGeneratorManager(this._GeneratormanagerGuid.Value);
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

		/// <summary>
		/// Raw id access. Unlike SetGeneratorManager, setting it neither rebuilds the root node nor
		/// marks the part dirty.
		/// </summary>
		internal Guid? GeneratorManagerGuid
		{
			get { return _GeneratormanagerGuid; }
			set { _GeneratormanagerGuid=value; }
		}

		//call this function only if you want that designer to raise its OnMetadataChange event
		internal void OnMetadataChanged(IFormDesignerOperation operation)
		{
			// The part is marked modified, forcing passive to dirty, before any handler is raised.
			this.SetModeModified(Jalnora.Udm.Framework.Entity.Modification.ForcePassiveToDirty, null);

			if (OnMetadataChange!=null)
			{
				OnMetadataChange(this, new OnMetadataChangeArgs(this, operation));
			}
		}

		/// <summary>
		/// The root comes first, followed by whatever the root's NodesCollection adds. The
		/// collection is empty when there is no root.
		/// </summary>
		public BaseDesignerNodeCollection GetNodesCollection(bool recursive)
		{
			BaseDesignerNodeCollection collection=new BaseDesignerNodeCollection();
			if (RootElement!=null)
			{
				collection.Add((BaseDesignerNode)RootElement);
				RootElement.NodesCollection(ref collection, recursive);
			}

			return collection;
		}

		public override string Name
		{
			get { return "FormDesignerPart"; }
		}
		/// <summary>
		/// Null until a generator is set or data is read, and again after ReleaseObject.
		/// </summary>
		public BaseDesignerRootNode RootElement
		{
			get { return this._RootNode; }
		}

		/// <summary>
		/// With no generator manager the document stays empty. DeserializeData then finds no
		/// FormDesignerData and clears the generator id.
		/// </summary>
		protected override byte[] SerializeData()
		{
			XmlDocument data=new XmlDocument();

			if (this.GeneratorManager!=null)
			{
				XmlElement node=data.CreateElement("FormDesignerData");
				this.SerializeDataTo(node, SerializationFormat.Internal);
				data.AppendChild(node);

				XmlAttribute att;
				att=data.CreateAttribute("GeneratorId");
				att.Value=this.GeneratorManager.Id.ToString("D");
				node.Attributes.Append(att);

				att=data.CreateAttribute("GeneratorVersion");
				att.Value=this.GetGeneratorManager().GetPlugInVersion().ToString();
				node.Attributes.Append(att);
			}

			return Jalnora.Common.Helpers.Convert.ToByteArray(data);
		}

		/// <summary>
		/// Appends one child to dataElement, named by the root node's full type name, and lets the
		/// root write itself into it; DeserializeDataFrom reads that first child back. Returns
		/// false only for a null element, and needs RootElement to be set.
		/// </summary>
		private bool SerializeDataTo(XmlElement dataElement, SerializationFormat format)
		{
			XmlElement _XmlNode;
			if (dataElement!=null)
			{
				string node_name=this.RootElement.GetType().FullName;
				_XmlNode=(XmlElement)dataElement.OwnerDocument.CreateElement(node_name);
				GeneratorManager.GetNodeInfo(node_name); //ensure startup

				this.RootElement.ToXml(_XmlNode, format);
				dataElement.AppendChild(_XmlNode);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Reads stored bytes back into a tree. The FormDesignerData element is copied into a
		/// separate document so a version adapter can rewrite it before reading: ConvertBeforeRead
		/// works on the XML and ConvertAfterRead on the rebuilt tree.
		/// </summary>
		protected override void DeserializeData(byte[] data)
		{
			XmlElement dataElement=(XmlElement)Jalnora.Common.Helpers.Convert.ToXmlDocument(data, null).SelectSingleNode("FormDesignerData");
			XmlDocument document=new XmlDocument();
			if (dataElement!=null)
				document.AppendChild(document.ImportNode(dataElement, true));

			if (dataElement!=null && dataElement.GetAttribute("GeneratorId")!=null)
			{
				XmlAttribute att=(XmlAttribute)dataElement.GetAttributeNode("GeneratorId");
				GeneratorManagerGuid=new Guid(att.Value);

				// reading data that can be from an old environment, we need to upgrade the data to the new format.
				Version version=((GeneratorManager as GeneratorManager).GetPlugInVersion());
				XmlAttribute attVersion=(XmlAttribute)dataElement.GetAttributeNode("GeneratorVersion");

				Version dataVersion=((attVersion!=null) ? new Version(attVersion.Value) : new Version("10.8.1.6")); // First version didn't store GeneratorVersion 
				IFormDesignerVersionAdapter beforeVersionAdapter=GetGeneratorManager().GetDataVersionAdapter();

				// Conversion runs only when an adapter exists and the stored version is strictly
				// lower; equal or newer data is read as it is. For example, stored 1.2 against
				// plug-in 1.3 is converted, while 1.3 against 1.3 is not.
				if ((beforeVersionAdapter!=null) && (dataVersion<version))
				{
					beforeVersionAdapter.ConvertBeforeRead(document, dataVersion, version);
					// The element is selected again because the adapter may have replaced it in
					// the document.
					dataElement=(XmlElement)document.SelectSingleNode("FormDesignerData");
				}

				this.DeserializeDataFrom(dataElement, GeneratorManager, SerializationFormat.Internal);

				if ((beforeVersionAdapter!=null) && (dataVersion<version))
				{
					// Passes false here, where Import passes true.
					beforeVersionAdapter.ConvertAfterRead(this, document, dataVersion, version, false);
				}
			}
			else
			{
				GeneratorManagerGuid=null;
			}
		}

		/// <summary>
		/// Builds a new root node from the generator manager and fills it from the first child of
		/// dataElement. When the element is null or has no children, it returns false and leaves
		/// the current root untouched. The read happens inside a model object cache scope created
		/// with this part's own object excluded.
		/// </summary>
		private bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			bool result_ok=false;

			if (dataElement!=null)
			{
				if (dataElement.FirstChild!=null)
				{
					using (ScopedModelObjectCache scope = new ScopedModelObjectCache(CacheOptions.Exclude(this.KBObject)))
					{
						XmlDocument temp_doc=new XmlDocument();
						// The first child is imported into its own document, so the tree reads
						// from a standalone copy rather than from the caller's document.
						temp_doc.AppendChild(temp_doc.ImportNode(dataElement.FirstChild, true));
						XmlElement rootElement=(XmlElement)temp_doc.FirstChild;
						if (rootElement!=null)
						{
							List<string> disregard;
							List<string> changed;

							disregard=new List<string>();
							changed=new List<string>();
							this._RootNode=(BaseDesignerRootNode)generatorManager.CreateRootNode(this);
							this.RootElement.FromXml(rootElement, SerializationFormat.Internal, ref disregard, ref changed, true);

							result_ok=true;
						}
					}
				}
			}

			return result_ok;
		}

		/// <summary>
		/// Runs XPath over the designer nodes starting at the root; SelectElements and
		/// SelectSingleElement query through the same navigator class.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this.RootElement);
		}

		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		/// <summary>
		/// Generic check of the generator.
		/// </summary>
		/// <param name="output">Output messages</param>
		/// <returns>false if there is any error.</returns>
		public override bool ValidateData(OutputMessages output)
		{
			bool result = base.ValidateData(output);
			if (this.GeneratorManager != null)
			{
				// Generator checks run only when a generator is set. ValidatePart is skipped once
				// base validation has failed, but every node is still validated afterwards because
				// &= does not short-circuit, so all node messages reach output.
				result = result && this.GetGeneratorManager().ValidatePart(this);
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
					result &= node.ValidateData(output);
			}
			return result;
		}

		/// <summary>
		/// Model property name that holds the installed version of one resource, in the form
		/// "&lt;generator guid&gt;_&lt;resource id&gt;", with the guid in its default hyphenated
		/// form.
		/// </summary>
		private string GetResourcePropertyName(ResourceDefAttribute att)
		{
			return string.Format("{0}_{1}", this.GeneratorManager.Id.ToString(), att.Id);
		}

		/// <summary>
		/// Returns null when the owning object is not an SDPanel. When running under the checked
		/// environment type with the panel open as a document, the document's object is returned,
		/// so generation works on the instance that is open.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				SDPanel panel;
				IGxDocument document;
				if (!(this.KBObject is SDPanel))
				{
					return null;
				}
				panel = this.KBObject as SDPanel;
				if (Jalnora.Core.Connector.EnvironmentType == EnvironmentType.GeneXus)
				{
					if (((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(panel, out document))
					{
						panel = document.Object as SDPanel;
					}
				}
				return panel;
			}
		}

		/// <summary>
		/// Skipped in the Server and Analyzer environments. Otherwise, for each resource definition
		/// of this generator, it compares the version recorded in the model property with the
		/// definition's version and updates the resource objects only when the recorded one is
		/// lower. For example, recorded 2.0 against 2.1 triggers an update, while 2.1 against 2.1
		/// does not.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart formDesignerPart=(FormDesignerPart)part;

			if (Jalnora.Core.Connector.EnvironmentType == EnvironmentType.Server)
				return;

			if (Jalnora.Core.Connector.EnvironmentType == EnvironmentType.Analyzer)
				return;

			((IGeneratorManager)formDesignerPart.GeneratorManager).BeforeImportGeneratorResources(formDesignerPart);

			foreach (ResourceDefAttribute resource in ((IGeneratorManager)formDesignerPart.GeneratorManager).GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == formDesignerPart.GeneratorManager.Id))
			{
				// The property must hold a version string that Version can parse.
				if (new Version(((PropertiesObject)formDesignerPart.KBObject.Model).GetPropertyValue<string>(formDesignerPart.GetResourcePropertyName(resource))) < resource.Version)
					((IGeneratorManager)formDesignerPart.GeneratorManager).UpdateResourceObjects((KBModel)formDesignerPart.Model, resource);
			}
		}

		/// <summary>
		/// Import removes a web panel's guid from importedWebPanels when the import carried a Data
		/// element. A guid still present here therefore means the panel was imported without
		/// designer data, so the part is emptied instead of regenerated.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
			}
			else
			{
				if(ShouldUpdateObjectContents(part))
					GenerateObjectContent(part);
			}
		}

		/// <summary>
		/// Steps run in a fixed order: authorization check (stop with a message on failure),
		/// resource update, output pane setup, layout version bump, regeneration through
		/// UpdateObject, difference report, clearing of the control lists, and finally the
		/// generator's after-generate hook. A generator manager must be set.
		/// </summary>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int error=0;
			string message=string.Empty;
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.Id, (KBModel)part.Model, out error, out message))
			{
				HelperPol.ShowNotAuthorizedToUseLanviRa(part.GeneratorManager, message);
				return;
			}

			ImportGeneratorResources(part);

			Jalnora.Architecture.Common.Services.CommonServices.Output.SelectOutput("General");
			Jalnora.Architecture.Common.Services.CommonServices.Output.Show();
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddText(string.Format(LanviRa.Resources.Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

			BaseCollection<FormVariable>	newVariables,
											sameVariables,
											deleteVariables;
			BaseCollection<MethodCode>		newMethods, deleteMethods;
			BaseCollection<ReplaceMethod>	sameMethods;

			// Only dirty parts whose generator is a dynamic layout generator bump the layout
			// version; the cast expects such a generator to have built a dynamic layout root node.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					(part.RootElement as BaseDesignerDynamicLayoutRootNode).IncrementLayoutVersionNumber();
				}
			}

			//creates the variables and the widgets
			UpdateObject(part, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods); 

			// The six collections come from the web panel or SDPanel path run by UpdateObject.
			part.ShowMessages(newVariables, deleteVariables, sameVariables, newMethods, deleteMethods, sameMethods);

			// Clears the per-run control collections. UpdateObject has already stored the
			// last-controls list in the root.
			part.ReleaseCollectControls();

			(part.GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterGenerateObject(part);
		}

		/// <summary>
		/// Forwards to the generator's after-save hook, which needs the concrete GeneratorManager
		/// class.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEntryPoint.AfterSaveObject((FormDesignerPart)part);
		}

		/// <summary>
		/// Without a generator there is nothing to generate. A dirty part or dirty properties
		/// always trigger generation. Otherwise only web panels are checked further, through their
		/// web form part, so an SDPanel with a clean designer part is not regenerated.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid=((FormDesignerPart)part).GeneratorManagerGuid;
			if (!generatorManagerGuid.HasValue)
				return false;

			if (((FormDesignerPart)part).Dirty)
				return true;

			if (((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;

			KBObject objectType=((FormDesignerPart)part).KBObject;
			if (!(objectType is WebPanel))
				return false;

			WebFormPart webFormPart=objectType.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
				return true;

			return webFormPart.DirtyProperties.Count > 0;
		}

		//creates the variables and the widgets
		public void UpdateObject()
		{
			// Runs the regeneration and drops the change lists, so nothing is reported.
			BaseCollection<FormVariable>	newVariables,
											sameVariables,
											deleteVariables;
			BaseCollection<MethodCode>		newMethods, deleteMethods;
			BaseCollection<ReplaceMethod>	sameMethods;

			FormDesignerPart.UpdateObject(this, out newVariables, out sameVariables, out deleteVariables, out newMethods, out deleteMethods, out sameMethods);
		}

		//creates the variables and the widgets
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Reads the previous variable list from the root, dispatches by object type, then
			// stores the updated variable and event lists and refreshes each node's generator
			// properties. For any other object type the out collections stay null, lastEvents is
			// null and lastVariables is stored unchanged.
			List<string>	lastVariables=null,
							lastEvents=null;

			newVariables=null;
			sameVariables=null;
			deleteVariables=null;
			newMethods=null;
			deleteMethods=null;
			sameMethods=null;

			lastVariables=((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			lastEvents=null;

			KBObject object_type=((FormDesignerPart)part).KBObject;

			if ((object_type is WebPanel))
				FormDesignerPart.OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if((object_type is SDPanel))
				FormDesignerPart.OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			// Order matters here. Variables come first, then the web form, which collects control
			// names, then rules, then events, which read the collected controls and the variable
			// diff. If validation fails, the control lists are cleared and the ValidationException
			// propagates, so UpdateObject does not store the new generated-item lists.
			OutputMessages					outputMessages;

			lastVariables=FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables); //required by Webform for CODE tag

			FormDesignerPart.GenerateWebForm((FormDesignerPart)part);

			FormDesignerPart.GenerateRules((FormDesignerPart)part);

			FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			outputMessages=new OutputMessages();
			if (!((FormDesignerPart)part).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
			}
		}

		//generate the Events (this method is called to know what changes has to be show in build Window).
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			// The current events source and the variable and control diffs go to the generator,
			// which returns the full set of generated methods plus the new, deleted and replaced
			// lists. This must run after GenerateWebForm, because it reads _sameControls and
			// _deleteControls.
			BaseCollection<CodeFragment>	methods;
			
			lastEvents=part.RootElement.LastGeneratedEvents(); //It must be extracted before the Generator.GenerateEventsIndividual

			Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source,
										sameVariables, deleteVariables, part._sameControls, part._deleteControls,
										out newMethods, out deleteMethods, out sameMethods, 
										ref lastEvents,
										out methods);

			//Notify all generators who made their own methods and want to apply a post process step
			if (part.OnBeforeSaveUserMethod != null)
			{
				// Each user-visibility method with a definition attribute is offered to the
				// OnBeforeSaveUserMethod handlers, and whatever source they leave in the args
				// replaces the method's source.
				foreach (CodeFragment method in methods)
				{
					if (method is MethodCode)
					{
						MethodCode item = (MethodCode)method;
						if (item.MethodDefAttribute != null && item.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(item.Name, item.Source, item.Node, item.MethodDefAttribute);
							part.OnBeforeSaveUserMethod(part, args);
							item.Source = args.Str_Source;
						}
					}
				}
			}

			// The events source is replaced as a whole by the fragments in order, each followed by
			// a line break, and OnInvalidate is then called on the part.
			StringBuilder generatedEvents=new StringBuilder();
			foreach (CodeFragment method in methods)
			{
				generatedEvents.AppendLine(method.ToString());
			}

			EventsPart eventPart=part.KBObject.Parts.Get<EventsPart>();
			eventPart.Source=generatedEvents.ToString();
			eventPart.OnInvalidate();
		}

		/// <summary>
		/// Generated rules live in a named slot inside the rules source. Non-null rules replace a
		/// slot whose content differs, and leave the part untouched and clean when the content is
		/// identical. Without a slot, non-null rules add one at the start. Null rules remove an
		/// existing slot and do nothing when there is none. An empty string is not null, so it
		/// still creates or keeps a slot.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string rules=Generator.Generator.GenerateRules(formDesignerPart);
			RulesPart rulesPart=formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string rulesSource=rulesPart.Source;
			string slotName=formDesignerPart.GeneratorManager.GeneratorRulesSlotName;

			if (rules!=null)
			{
				if (FixedSlotHelper.HasSlot(slotName, rulesSource))
				{
					if (FixedSlotHelper.GetSlotContent(slotName, rulesSource)!=rules)
					{
						rulesPart.Source=FixedSlotHelper.ReplaceSlot(slotName, rulesSource, rules);
						rulesPart.Dirty=true;
					}
				}
				else
				{
					rulesPart.Source=FixedSlotHelper.AddSlotAtStart(slotName, rulesSource, rules);
					rulesPart.Dirty=true;
				}
			}
			else if (FixedSlotHelper.HasSlot(slotName, rulesSource))
			{
				rulesPart.Source=FixedSlotHelper.RemoveSlot(slotName, rulesSource);
				rulesPart.Dirty=true;
			}
		}

		//Not called if it's a Panel : is only called if it is a webform
		public static List<String> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// The generator updates lastVariables through ref, and the method returns it so the
			// caller can store it.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		//Not called if it's a Panel : is only called if it is a webform
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// These calls bracket the form generation: while the flag is set, control names
			// resolved by the generator are recorded through BeforeReturnGetControlNameFromId.
			part.StartCollectControls();
			Generator.Generator.GenerateWebForm(part);
			part.EndCollectControls();
		}

		#region SDPanel

		/// <summary>
		/// Follows the web panel sequence, but variables, events and rules are packed with the
		/// layout into a detail XML document and loaded into the panel's pattern element, rather
		/// than being written to an events part.
		/// </summary>
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			BaseCollection<CodeFragment>	methods;
			SDPanel							panel;
			VariablesPart					variablesPart;
			string							layout;
			StringBuilder					eventsSource;
			string							variablesXml, conditions;
			StringBuilder					detail;
			XmlDocument						xmlDoc;
			OutputMessages					outputMessages;
			IGxDocument						document;

			// Uses the open document's object when there is one; see the SDPanel property.
			panel = ((FormDesignerPart)part).SDPanel as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			variablesPart = panel.GetPart<VariablesPart>();
			// Previous events are read before GenerateEvents, which updates them through ref.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// Layout generation runs inside the collection brackets so control renames are known
			// before events are generated.
			layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
			((FormDesignerPart)part).EndCollectControls();

			// Events are generated against the source of a virtual events part built from the
			// object.
			Generator.Generator.GenerateEvents((FormDesignerPart)part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables,
				((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods,
				out sameMethods, ref lastEvents, out methods);

			if (((FormDesignerPart)part).OnBeforeSaveUserMethod != null)
			{
				foreach (CodeFragment method in methods)
				{
					if (method is MethodCode)
					{
						MethodCode item = (MethodCode)method;
						if (item.MethodDefAttribute != null && item.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(item.Name, item.Source, item.Node, item.MethodDefAttribute);
							((FormDesignerPart)part).OnBeforeSaveUserMethod(part, args);
							item.Source = args.Str_Source;
						}
					}
				}
			}

			eventsSource=new StringBuilder();
			foreach (CodeFragment method in methods)
			{
				eventsSource.AppendLine(method.ToString());
			}

			variablesXml = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variablesPart);
			// Conditions are always empty in this path.
			conditions = "";

			// Every attribute value goes through SecurityElement.Escape, which turns &, <, >,
			// double quote and apostrophe into entities so the document parses. For example, a
			// rule text a < b becomes a &lt; b. The layout is inserted as it is and must already
			// be well-formed XML.
			detail = new StringBuilder();
			detail.Append("<detail variables=\"");
			detail.Append(SecurityElement.Escape(variablesXml));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape(EventCodeIndenter.IndentEventCode(eventsSource.ToString())));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			detail.Append(layout);
			detail.Append("</detail>");

			xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(detail.ToString());
			// Rebuilds the panel element from the detail document in Full format.
			panel.PatternPart.PanelElement.FromXml(xmlDoc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Full);

			((FormDesignerPart)part).KBObject.Validate();

			// Marks the first VirtualLayoutPart of an open document dirty; the loop stops at the
			// first match.
			if (Jalnora.Core.Connector.EnvironmentType == EnvironmentType.GeneXus)
			{
				if (((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(panel, out document))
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

            // This second validation collects messages. On failure the control lists are cleared
            // and a ValidationException is thrown, as in the web panel path.
            outputMessages = new OutputMessages();
            if (!((FormDesignerPart)part).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(LanviRa.Resources.Messages.FormDesignerValidationError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
			}
		}
		#endregion
		/// <summary>
		/// Stores what this run produced so the next run can diff against it: each node refreshes
		/// its generator properties, then the root keeps the variable, event and control lists.
		/// _lastControls holds this run's names only once EndCollectControls has run.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(_lastControls); 
		}

		//collect controls

		private void ReleaseCollectControls()
		{
			// Drops the per-run collections but keeps _lastControls, which
			// UpdateInformationOfGeneratedItems still reads.
			this._newControls=null;
			this._deleteControls=null;
			this._sameControls=null;
			this._newLastControls=null;
		}

		private void EndCollectControls()
		{
			// Any previous control not produced again counts as deleted, and this run's names
			// become the last controls. Example: last [a, b]; the generator turns a into a2 and
			// produces c; the result is _sameControls {a: a2}, _deleteControls [b], _lastControls
			// [a2, c].
			this._insideWebFormGenerator=false;
			this._deleteControls.AddRange(this._lastControls);
			this._lastControls=this._newLastControls;
		}

		private bool RuningFormGenerator
		{
			get
			{
				return this._insideWebFormGenerator;
			}
		}

		private void StartCollectControls()
		{
			// Starts a run with empty collections and the root's stored list of last generated
			// controls.
			this._insideWebFormGenerator=true;
			this._newControls=new BaseCollection<string>();
			this._deleteControls=new BaseCollection<string>();
			this._sameControls=new Dictionary<string, string>();
			this._lastControls=this.RootElement.LastGeneratedControls();
			this._newLastControls=new List<string>();
		}

		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Records a control name resolved during form generation and does nothing outside a
			// collection run. Controls with user visibility are ignored. A name from the previous
			// run moves from the last list into the rename map, old to new, even when both are
			// equal; an unseen name is recorded as new. Either way the new name joins this run's
			// list.
			if (this.RuningFormGenerator)
			{
				if (controlDefAtt.ControlVisibilityType != ControlVisibilityType_Enum.User)
				{
					if (_lastControls.Contains(oldName))
					{
						this._sameControls[oldName]=newName;
						this._lastControls.Remove(oldName);
					}
					else
						this._newControls.Add(newName);
					this._newLastControls.Add(newName);
				}
			}

		}

		//end of deal with collect controls

		private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{

			// Writes a success line, then up to seven warning sections, each only when non-empty
			// and followed by a blank line: new, deleted and renamed variables; new, deleted and
			// renamed methods; and user methods to customize. Name lists are comma-separated, so
			// A, B and C give "A, B, C". All six collections must be non-null, and every new
			// method needs a definition attribute.
			Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine(LanviRa.Resources.Messages.Success);

			StringBuilder newVariableNames=new StringBuilder();
			if (newVariables.Count>0)
			{
				newVariableNames.Append(newVariables[0].Variable.Name);
			}
			for (int i=1; i<newVariables.Count; i++)
				newVariableNames.AppendFormat(", {0}", newVariables[i].Variable.Name);

			StringBuilder deleteVariableNames=new StringBuilder();
			if (deleteVariables.Count>0)
				deleteVariableNames.Append(deleteVariables[0].Variable.Name);
			for (int i=1; i<deleteVariables.Count; i++)
				deleteVariableNames.AppendFormat(", {0}", deleteVariables[i].Variable.Name);

			OutputMessages renamedVariableMessages=new OutputMessages();
			foreach (FormVariable formVar in sameVariables)
			{
				// A kept variable counts as renamed only when its name differs from the variable
				// it replaced.
				if (formVar.ReplacedFormVariable.Variable.Name!=formVar.Variable.Name)
					renamedVariableMessages.Add
						(
						new OutputError(string.Format(LanviRa.Resources.Messages.VariableRenamedLine, formVar.ReplacedFormVariable.Variable.Name, formVar.Variable.Name),
							Jalnora.Common.Diagnostics.MessageLevel.Warning)
						);
			}

			OutputMessages userDefinedMethodsMessages=new OutputMessages();
			EventsPart eventPart=this.KBObject.Parts.Get<EventsPart>();

			StringBuilder newMethodNames=new StringBuilder();
			// New user-visibility methods produce a warning that points at the event or subroutine
			// in the events part when that part exists. The first item is handled here and the
			// rest in the loop below, under the same rules.
			if (newMethods.Count>0)
			{
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType==MethodVisibilityType_Enum.User)
				{
					if (newMethods[0].MethodDefAttribute.MethodType==MethodType_Enum.Event)
					{
						if (eventPart!=null)
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning, new EventPosition(eventPart, newMethods[0].Name)));
						else
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[0].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning));
					}
					else
					{
						if (eventPart!=null)
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning, new SubroutinePosition(eventPart, newMethods[0].Name)));
						else
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[0].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning));
					}
				}

				newMethodNames.Append(newMethods[0].Name);
			}
			for (int i=1; i<newMethods.Count; i++)
			{
				newMethodNames.AppendFormat(", {0}", newMethods[i].Name);

				if (newMethods[i].MethodDefAttribute.MethodVisibilityType==MethodVisibilityType_Enum.User)
				{
					if (newMethods[i].MethodDefAttribute.MethodType==MethodType_Enum.Event)
					{
						if (eventPart!=null)
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[i].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning, new EventPosition(eventPart, newMethods[i].Name)));
						else
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserEvent, newMethods[i].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning));
					}
					else
					{
						if (eventPart!=null)
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[i].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning, new SubroutinePosition(eventPart, newMethods[i].Name)));
						else
							userDefinedMethodsMessages.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewUserSubroutine, newMethods[i].Name),
								Jalnora.Common.Diagnostics.MessageLevel.Warning));
					}
				}
			}

			StringBuilder deleteMethodNames=new StringBuilder();
			if (deleteMethods.Count>0)
				deleteMethodNames.Append(deleteMethods[0].Name);
			for (int i=1; i<deleteMethods.Count; i++)
				deleteMethodNames.AppendFormat(", {0}", deleteMethods[i].Name);

			OutputMessages renamedMethodMessages=new OutputMessages();
			foreach (ReplaceMethod replaceMethod in sameMethods)
			{
				// A replaced method is reported only when its name changed, with old and new names
				// and types.
				if (replaceMethod.NewMethod.Name!=replaceMethod.OldMethod.Name)
					renamedMethodMessages.Add
						(
						new OutputError
							(string.Format(LanviRa.Resources.Messages.MethodRenamedLine, replaceMethod.OldMethod.Name, replaceMethod.NewMethod.Name, replaceMethod.OldMethod.Type, replaceMethod.NewMethod.Type),
							Jalnora.Common.Diagnostics.MessageLevel.Warning)
						);
			}

			if (newVariables.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(newVariableNames.ToString(), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

			if (deleteVariables.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(deleteVariableNames.ToString(), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

			if (renamedVariableMessages.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedVariables, renamedVariableMessages.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddAll
					(
					renamedVariableMessages, false
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

			if (newMethods.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(newMethodNames.ToString(), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

			if (deleteMethods.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(deleteMethodNames.ToString(), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

			if (renamedMethodMessages.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerRenamedMethods, renamedMethodMessages.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddAll
					(
					renamedMethodMessages, false
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

			if (userDefinedMethodsMessages.Count>0)
			{
				Jalnora.Architecture.Common.Services.CommonServices.Output.Add
					(
					new OutputError(string.Format(LanviRa.Resources.Messages.FormDesignerUserMethodsToCustomize, userDefinedMethodsMessages.Count), MessageLevel.Warning)
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddAll
					(
					userDefinedMethodsMessages, false
					);
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddLine("");
			}

		}

		public void UpdateDynamicLayoutSections()
		{
			((IGeneratorManager)GeneratorManager).UpdateDynamicLayoutSections(this);
		}

		internal static bool IsValidInternalName(object name)
		{
			// Casts name to string: "Grid1" is valid, "1Grid" is not.
			return validInternalNameRegexp.IsMatch((string)name);
		}

		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			// Returns false only when disregard holds the exact name, compared case-sensitively; a
			// null list accepts any name.
			if (disregard!=null && disregard.Contains(internalName))
				return false;

			return true;
		}

		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			// Strips disallowed characters with a warning, then appends 1, 2, and so on to the
			// cleaned base until no disregarded name matches, ignoring case. Example: "my-name"
			// with disregard [MyName, myname1] becomes "myname", which clashes; "myname1" clashes
			// too; the result is "myname2".
			if (!IsValidInternalName(candidateName))
			{
				string ori=candidateName;
				// Removes a non-letter first character and every character other than letters,
				// digits and underscore.
				candidateName=Regex.Replace(candidateName, "^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
				Jalnora.Architecture.Common.Services.CommonServices.Output.AddWarningLine(String.Format(LanviRa.Resources.Messages.FormDesignerInternalNameNotSupported, ori, candidateName));
			}

			string proKformattedName=candidateName;
			int counter=0;

			if (disregard!=null)
			{
				while (disregard.Exists(delegate(string disregardStr)
				{
					return string.Equals(disregardStr, candidateName, StringComparison.OrdinalIgnoreCase);
				}
				))
				{
					candidateName=string.Format("{0}{1}", proKformattedName, ++counter);
				}
			}

			return candidateName;
		}

		public void SetNewInternalName(BaseDesignerNode n)
		{
			List<string> disregard=null;
			//Get the InternalName for all nodes in designer

			disregard=new List<string>();
			// Every other node's internal name is collected, compared by reference so the node's
			// own name is not a clash, and the unique result is stored through
			// SilentSetPropertyValue.
			foreach (BaseDesignerNode nAux in GetNodesCollection(true))
			{
				if (nAux!=n)
				{
					disregard.Add(nAux.InternalName);
				}
			}
			n.Attributes.SilentSetPropertyValue("InternalName", GetNewInternalName(n.CandidateInternalName, disregard));
		}

		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			// Reads an exported part. The Data element text written by the serializer is parsed as
			// XML, version-converted as in DeserializeData and read in ImportExport format, and
			// the part is then marked dirty. When the import has a Data element, the object's guid
			// is taken out of importedWebPanels, so OnSaveKBObject does not release the part.
			if (importedWebPanels != null && importedWebPanels.Contains(((FormDesignerPart)formDesignerPart).KBObject.Guid) && ((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0)
				importedWebPanels.Remove(((FormDesignerPart)formDesignerPart).KBObject.Guid);

			if (((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element))
			{
				if (((XPathNavigator)partNavigator).Name=="Data")
				{
					XmlDocument data=new XmlDocument();
					// XPathNavigator.ToString returns the node's string value, which here is the
					// CDATA text.
					data.LoadXml(partNavigator.ToString());

					XmlElement dataElement=(XmlElement)data.SelectSingleNode("FormDesignerData");
					if (dataElement.GetAttribute("GeneratorId")!=null)
					{
						XmlAttribute att=(XmlAttribute)dataElement.GetAttributeNode("GeneratorId");
						((FormDesignerPart)formDesignerPart).GeneratorManagerGuid=new Guid(att.Value);

						// reading data that can be from an old environment, we need to upgrade the data to the new format.
						Version version=((formDesignerPart as FormDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
						XmlAttribute attVersion=(XmlAttribute)dataElement.GetAttributeNode("GeneratorVersion");
						Version dataVersion=((attVersion!=null) ? new Version(attVersion.Value) : new Version("10.8.1.6")); // First version didn't store GeneratorVersion 
						IFormDesignerVersionAdapter beforeVersionAdapter=((FormDesignerPart)(formDesignerPart)).GetGeneratorManager().GetDataVersionAdapter();

						if ((beforeVersionAdapter!=null) && (dataVersion<version))
						{
							beforeVersionAdapter.ConvertBeforeRead(data, dataVersion, version);
							dataElement=(XmlElement)data.SelectSingleNode("FormDesignerData");
						}

						((FormDesignerPart)formDesignerPart).DeserializeDataFrom(dataElement, ((FormDesignerPart)formDesignerPart).GeneratorManager, SerializationFormat.ImportExport);

						if ((beforeVersionAdapter!=null) && (dataVersion<version))
							beforeVersionAdapter.ConvertAfterRead(((FormDesignerPart)formDesignerPart), data, dataVersion, version, true);

						((Jalnora.Udm.Framework.Entity)formDesignerPart).Dirty=true;
					}
					else
					{
						((FormDesignerPart)formDesignerPart).GeneratorManagerGuid=null;
					}
				}
			}
		}

		internal List<string> GetAllInternalNames()
		{
			// Includes the root and every node, with duplicate or empty names kept as they are.
			List<string> allNames=new List<string>();
			foreach (BaseDesignerNode n in GetNodesCollection(true))
			{
				allNames.Add(n.InternalName);
			}
			return allNames;
		}

		internal List<string> GetAllNamesUsedInGeneraor()
		{
			// Skips nodes whose generator name is null or empty.
			List<string> allNames=new List<string>();
			foreach (BaseDesignerNode n in GetNodesCollection(true))
			{
				if (!string.IsNullOrEmpty(n.InternalNameUsedInGenerator))
				{
					allNames.Add(n.InternalNameUsedInGenerator);
				}
			}
			return allNames;
		}

		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			// Lazy: nothing is loaded until the result is enumerated. It scans stored parts of
			// this type in the model and keeps those whose owning object type is the one the
			// generator produces. Web panels are loaded by key and other types as SDPanels by id,
			// and only objects whose designer part names genGuid are yielded.
			IGeneratorManager manager=(IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
			foreach (Entity entity in model.GetEntitiesByType(PartGuid))
			{
				EntityKey compoundKey=model.GetCompoundKey(entity.Key);
				if (compoundKey==null)
					continue;
				if (compoundKey.Type!=manager.GetGeneratedObjectGuid())
					continue;

				KBObject kbObject;
				if (compoundKey.Type==ObjClass.WebPanel)
					kbObject=KBObject.Get(model, compoundKey);
				else
					kbObject=GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, compoundKey.Id);

				if (kbObject==null)
					continue;

				FormDesignerPart part=kbObject.Parts.Get<FormDesignerPart>();
				if (part!=null)
				{
					// If the generator manager is the same that we are looking, we consider that this part
					// is a part that we can catch.
					Guid? polymorphicGuid=part.GeneratorManagerGuid;
					if (polymorphicGuid.HasValue && polymorphicGuid.Value==genGuid)
					{
						yield return kbObject;
					}
				}
			}
		}


		public override IEnumerable<EntityReference> GetPartReferences()
		{
			// References from every node are added to the base references, but only when the
			// generator produces web panels.
			List<EntityReference> referenceList=new List<EntityReference>(base.GetPartReferences());
			
			if (this.GeneratorManager != null && this.GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					referenceList.AddRange(node.GetKBObjectReferences());
				}
			}
			
			return referenceList;
		}
	}
	
}
