/*
 * Sets up this part's static serialization formats and internal property names. It writes a
 * summary of what a regeneration added, removed or renamed, and gives designer nodes unique
 * internal names that match a letter-first pattern. It imports part data from XML, converting
 * older data with the generator's version adapter before and after deserializing. It also lists
 * the objects a web panel's nodes reference. The name helpers work as a chain: SetNewInternalName
 * collects the names of the other nodes from GetNodesCollection(true), and GetNewInternalName
 * first strips invalid characters and then adds a counter until the name is free.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Integration;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Location;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.K2BActions;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Utils;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System.Resources;
using Artech.Common.Framework.Resources.Icons;
using Artech.Common.Framework.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.FileSystem;
using Jalnora.SELDAZO.Common.FormDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using LanviRa.Resources;
using Artech.Common.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework.Validation;
using Artech.Common.Helpers;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.WebPanel;
using Artech.Genexus.Common.Interactive.Data;
using System.Linq;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Functions;
using LanviRa.Utils;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Composition;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common.Parts.Properties;
using ExternalFile = Artech.Genexus.Common.ExternalFile;
using Artech.Genexus.Common.Types;
using Artech.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.MasterPage;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ActionGroup;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Grid;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout;
using Jalnora.SELDAZO.Common.ApiTemplates;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Runs once, before the type is first used, so the format arrays and the internal property
		/// set exist before any serialization code reads them.
		/// </summary>
		static FormDesignerPart()
		{
			PartGuid = LanviRa.Utils.Constants.FormDesignerPartGUID;
			FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
			// The set ignores case, so a lookup of "lastgeneratedevents" matches
			// "LastGeneratedEvents".
			InternalProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "InternalNameUsedInGenerator", "LastGeneratedVariables", "LastGeneratedEvents", "LastGeneratedControls" };
		}

		/// <summary>
		/// Writes one section for each non-empty group, in this fixed order: new, deleted and
		/// renamed variables, then new, deleted and renamed methods, then user methods to
		/// customize. Each section is a count header, its entries and a blank line. Lists of names
		/// are joined with ", ", so new variables A, B and C become "A, B, C".
		/// </summary>
		void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables,
			BaseCollection<FormVariable> sameVariables, BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
		{
			CommonServices.Output.AddLine(Messages.Success);

			StringBuilder variablesNames = new StringBuilder();
			if (newVariables.Count > 0)
			{
				variablesNames.Append(newVariables[0].Variable.Name);
			}
			// Starts at 1 because the first name was added with no separator; with zero or one
			// item the loop does nothing.
			for (int i = 1; i < newVariables.Count; i++)
			{
				variablesNames.AppendFormat(", {0}", newVariables[i].Variable.Name);
			}

			StringBuilder deletedVariables = new StringBuilder();
			if (deleteVariables.Count > 0)
			{
				deletedVariables.Append(deleteVariables[0].Variable.Name);
			}
			for (int i = 1; i < deleteVariables.Count; i++)
			{
				deletedVariables.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
			}

			OutputMessages renamedVariables = new OutputMessages();
			foreach (FormVariable formVariable in sameVariables)
			{
				// A kept variable counts as renamed only when its old and new names differ; kept
				// variables whose names are unchanged add no line.
				if (formVariable.ReplacedFormVariable.Variable.Name != formVariable.Variable.Name)
				{
					renamedVariables.Add(new OutputError(string.Format(Messages.VariableRenamedLine, formVariable.ReplacedFormVariable.Variable.Name, formVariable.Variable.Name), MessageLevel.Error));
				}

			}

			OutputMessages userMethodsToCustomize = new OutputMessages();

			// When the object has no events part, the user-method entries are still reported but
			// carry no event or subroutine position.
			EventsPart part = KBObject.Parts.Get<EventsPart>() as EventsPart;

			StringBuilder methodNames = new StringBuilder();
			if (newMethods.Count > 0)
			{
				// Only methods with user visibility are listed for customizing; a user method
				// whose type is not Event is reported as a subroutine.
				if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod)
				{
					if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (part != null)
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Error, new EventPosition(part, newMethods[0].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Error));
						}
					}
					else
					{
						if (part != null)
						{
							userMethodsToCustomize.Add(
								new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Error, new SubroutinePosition(part, newMethods[0].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Error));
						}
					}
				}
				methodNames.Append(newMethods[0].Name);
			}
			// Applies the same user-method checks to the remaining new methods, so every new user
			// method gets one customize entry, not only the first.
			for (int i = 1; i < newMethods.Count; i++)
			{
				methodNames.AppendFormat(", {0}", newMethods[i].Name);
				if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod)
				{
					if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
					{
						if (part != null)
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Error, new EventPosition(part, newMethods[i].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Error));
						}
					}
					else
					{
						if (part != null)
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Error, new SubroutinePosition(part, newMethods[i].Name)));
						}
						else
						{
							userMethodsToCustomize.Add(
						new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Error));
						}
					}
				}
			}

			StringBuilder deletedMethods = new StringBuilder();
			if (deleteMethods.Count > 0)
			{
				deletedMethods.Append(deleteMethods[0].Name);
			}
			for (int i = 1; i < deleteMethods.Count; i++)
			{
				deletedMethods.AppendFormat(", {0}", deleteMethods[i].Name);
			}

			OutputMessages renamedMethods = new OutputMessages();

			foreach (ReplaceMethod method in sameMethods)
			{
				// Each renamed line shows the old and new names together with the old and new
				// method types.
				if (method.NewMethod.Name != method.OldMethod.Name)
				{
					renamedMethods.Add(new OutputError(string.Format(Messages.MethodRenamedLine, method.OldMethod.Name, method.NewMethod.Name, method.OldMethod.Type,
						method.NewMethod.Type), MessageLevel.Error));
				}
			}

			if (newVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Error));
				CommonServices.Output.Add(new OutputError(variablesNames.ToString(), MessageLevel.Error));
				CommonServices.Output.AddLine("");
			}

			if (deleteVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Error));
				CommonServices.Output.Add(new OutputError(deletedVariables.ToString(), MessageLevel.Error));
				CommonServices.Output.AddLine("");
			}

			if (renamedVariables.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedVariables, renamedVariables.Count), MessageLevel.Error));
				CommonServices.Output.AddAll(renamedVariables, false);
				CommonServices.Output.AddLine("");
			}

			if (newMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Error));
				CommonServices.Output.Add(new OutputError(methodNames.ToString(), MessageLevel.Error));
				CommonServices.Output.AddLine("");
			}

			if (deleteMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Error));
				CommonServices.Output.Add(new OutputError(deletedMethods.ToString(), MessageLevel.Error));
				CommonServices.Output.AddLine("");
			}

			if (renamedMethods.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedMethods, renamedMethods.Count), MessageLevel.Error));
				CommonServices.Output.AddAll(renamedMethods, false);
				CommonServices.Output.AddLine("");
			}

			if (userMethodsToCustomize.Count > 0)
			{
				CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerUserMethodsToCustomize, userMethodsToCustomize.Count), MessageLevel.Error));
				CommonServices.Output.AddAll(userMethodsToCustomize, false);
				CommonServices.Output.AddLine("");
			}
		}

		/// <summary>
		/// Regenerates the dynamic layout section controls for this part through the static
		/// generator, using this part's own generator manager.
		/// </summary>
		public void UpdateDynamicLayoutSections()
		{
			FormDesignerPart.GenerateDynamicLayoutSectionControls(this.GeneratorManager, this);
		}

		/// <summary>
		/// Accepts names that start with a letter followed by letters, digits or underscores:
		/// "grid_1" matches, while "1grid" and "my-grid" do not.
		/// </summary>
		internal static readonly Regex validInternalNameRegexp = new Regex(@"^[A-Za-z][A-Za-z0-9_]*$");

		internal static bool IsValidInternalName(object name)
		{
			return validInternalNameRegexp.IsMatch(name as string);
		}

		/// <summary>
		/// Returns false only when a non-null disregard list already contains the name; a null list
		/// always gives true.
		/// </summary>
		internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
		{
			if (disregard?.Contains(internalName) == true)
			{
				return false;
			}
			return true;
		}

		internal string GetNewInternalName(string candidateName, List<string> disregard)
		{
			if (!IsValidInternalName(candidateName))
			{
				string oldString = candidateName;
				// Removes a leading character that is not a letter, plus every character that is
				// not a letter, digit or underscore. For example, "9my-grid" becomes "mygrid", and
				// a warning shows the old and new names.
				candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
				CommonServices.Output.AddWarningLine(string.Format(Messages.FormDesignerInternalNameNotSupported, oldString, candidateName));
			}
			string originalName = candidateName;
			// The counter is appended to the cleaned name, not to the last attempt: with "grid"
			// and "grid1" taken, "grid" becomes "grid2". With a null list the cleaned name is
			// returned as is.
			int index = 0;
			if (disregard != null)
			{
				while (disregard.Exists(s => s == candidateName)) candidateName = $"{originalName}{++index}";
			}
			return candidateName;
		}

		/// <summary>
		/// Leaves the node itself out of the used names, so its current name does not clash with
		/// itself, then stores the result through the InternalName property.
		/// </summary>
		public void SetNewInternalName(BaseDesignerNode n)
		{
			BaseDesignerNodeCollection allNodes = this.GetNodesCollection(true);
			List<string> allUsedNames = new List<string>();
			foreach (BaseDesignerNode node in allNodes)
			{
				if (node != n) { allUsedNames.Add(node.InternalName); }
			}
			n.SetPropertyValue("InternalName", GetNewInternalName(n.InternalName, allUsedNames));
		}

		/// <summary>
		/// Takes untyped arguments and casts them to FormDesignerPart and XPathNavigator. When the
		/// part XML has a Data child, this object's guid is removed from importedWebPanels if the
		/// list is given.
		/// </summary>
		internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
		{
			if (((XPathNavigator)partNavigator).SelectChildren("Data", ((XPathNavigator)partNavigator).BaseURI).Count > 0)
			{
				if (importedWebPanels != null)
				{
					if (importedWebPanels.Contains(((FormDesignerPart)formDesignerPart).KBObject.Guid))
					{
						importedWebPanels.Remove(((FormDesignerPart)formDesignerPart).KBObject.Guid);
					}
				}
			}

			// Moves the navigator to its first element child; the data is loaded only when that
			// child is named Data.
			if (((XPathNavigator)partNavigator).MoveToChild(XPathNodeType.Element))
			{
				if (((XPathNavigator)partNavigator).Name == "Data")
				{
					XmlDocument rootNode = new XmlDocument();
					rootNode.LoadXml(partNavigator.ToString());
					XmlElement formDesignerData = (XmlElement)rootNode.SelectSingleNode("FormDesignerData");
					// Data without a GeneratorId attribute clears the part's generator manager
					// guid instead of deserializing.
					if (formDesignerData.HasAttribute("GeneratorId"))
					{
						//Set variables
						XmlAttribute generatorId = formDesignerData.GetAttributeNode("GeneratorId");
						((FormDesignerPart)formDesignerPart).GeneratorManagerGuid = new Guid(generatorId.Value);
						// The guid is assigned on the line above, before GeneratorManager is read
						// here to get the plug-in version.
						Version currentPluginVersion = (((FormDesignerPart)formDesignerPart).GeneratorManager as GeneratorManager).GetPlugInVersion();
						XmlAttribute generatorVersion = formDesignerData.GetAttributeNode("GeneratorVersion");
						Version formVersion = generatorVersion != null ? new Version(generatorVersion.Value) : new Version("10.8.1.6"); //Version 10.8.1.6 is the last Version that didn't contain the GeneratorVersion attribute in the XML
						Interop.IFormDesignerVersionAdapter adapter = ((FormDesignerPart)formDesignerPart).GetGeneratorManager().GetDataVersionAdapter();
						if (adapter != null && formVersion < currentPluginVersion)
						{
							adapter.ConvertBeforeRead(rootNode, formVersion, currentPluginVersion, ((KBObjectPart)formDesignerPart).Model);
							// The root element is selected again, so deserialization reads the
							// element as it stands after ConvertBeforeRead has changed the
							// document.
							formDesignerData = (XmlElement)rootNode.SelectSingleNode("FormDesignerData");
						}

						((FormDesignerPart)formDesignerPart).DeserializeDataFrom(formDesignerData, ((FormDesignerPart)formDesignerPart).GeneratorManager, FormDesignerPart.SerializationFormat.ImportExport);

						// The second pass works on the deserialized part together with the
						// document, using the same version check as the first pass so both run or
						// neither does; the part is then marked dirty.
						if (adapter != null && formVersion < currentPluginVersion)
						{
							adapter.ConvertAfterRead((FormDesignerPart)formDesignerPart, rootNode, formVersion, currentPluginVersion, true);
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
		/// Lists the internal name of every node, repeats included, in collection order.
		/// </summary>
		internal List<string> GetAllInternalNames()
		{
			BaseDesignerNodeCollection testAllNodes = this.GetNodesCollection(true);
			List<string> testAllUsedNames = new List<string>();
			foreach (BaseDesignerNode testnode in testAllNodes)
			{
				testAllUsedNames.Add(testnode.InternalName);
			}
			return testAllUsedNames;
		}

		/// <summary>
		/// Unlike GetAllInternalNames, this skips nodes with a null or empty generator name, so the
		/// list can be shorter than the node count.
		/// </summary>
		internal List<string> GetAllNamesUsedInGeneraor()
		{
			BaseDesignerNodeCollection testAllNodes = this.GetNodesCollection(true);
			List<string> testAllUsedNames = new List<string>();
			foreach (BaseDesignerNode testnode in testAllNodes)
			{
				if (!string.IsNullOrEmpty(testnode.InternalNameUsedInGenerator))
				{
					testAllUsedNames.Add(testnode.InternalNameUsedInGenerator);
				}
			}
			return testAllUsedNames;
		}

		/// <summary>
		/// The query is lazy and runs each time it is enumerated. Objects without this part give a
		/// null guid, which never equals genGuid, so they are left out.
		/// </summary>
		public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
		{
			return from KBObject obj in KBObjects.GetObjects(model)
				   let part = obj.Parts.GetWithNoCheck<FormDesignerPart>()
				   where (part?.GeneratorManagerGuid == genGuid)
				   select obj;
		}

		/// <summary>
		/// Node references are added to the base references only when a manager exists and it
		/// generates a web panel; otherwise only the base references are returned.
		/// </summary>
		public override IEnumerable<EntityReference> GetPartReferences()
		{
			List<EntityReference> references = new List<EntityReference>(base.GetPartReferences());

			Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager manager = GeneratorManager;
			if (manager != null && manager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
			{
				foreach (BaseDesignerNode node in GetNodesCollection(true))
				{
					references.AddRange(node.GetKBObjectReferences());
				}
			}

			return references;
		}
	}
}
