using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography;

using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.UI.Framework.UIObjects;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.UI;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Workers.Attributes;

using Jalnora.Packages.Patterns.Objects;

using GarmeLin.WorkWithDevices.Objects;

using LanviRa.Resources;
using LanviRa.Utils.Data;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Localization;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Kmw;

using LanviRa.Reflection;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Represents the Form Designer part of a KBObject
	/// </summary>
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		private class KmwFormDesignerPartSerializer : KmwElementSerializer
		{
			public override bool Serialize(object container, string property, Type type, object value,
				IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
			{
				FormDesignerPart formDesignerPart = (FormDesignerPart)container;

				// Without a generator manager nothing is written, and false is returned so the
				// caller can handle the property another way.
				if (formDesignerPart.GeneratorManager != null)
				{
					writer.WriteStartElement("Data");

					XmlDocument doc = new XmlDocument();
					XmlElement element = doc.CreateElement("FormDesignerData");
					formDesignerPart.SerializeDataTo(element, SerializationFormat.ImportExport);
					doc.AppendChild(element);

					// The generator id ("D" format, hyphenated GUID) and plug-in version are added
					// to the root so an import can tell which generator produced the data.
					XmlAttribute attGeneratorId = doc.CreateAttribute("GeneratorId");
					attGeneratorId.Value = formDesignerPart.GeneratorManager.Id.ToString("D");
					element.Attributes.Append(attGeneratorId);
					XmlAttribute attGeneratorVersion = doc.CreateAttribute("GeneratorVersion");
					attGeneratorVersion.Value = formDesignerPart.GetGeneratorManager().GetPlugInVersion().ToString();
					element.Attributes.Append(attGeneratorVersion);

					string xml = string.Empty;
					using (StringWriter sw = new StringWriter())
					{
						using (XmlTextWriter xw = new XmlTextWriter(sw))
						{
							// The XML is written indented and embedded as one text value inside
							// the Data element.
							xw.Formatting = Formatting.Indented;
							doc.Save(xw);
							xml = sw.ToString();
						}
					}
					writer.WriteValue(KmwElementType.Value, null, xml);
					writer.WriteEndElement();
				}
				else
				{
					return false;
				}
				return true;
			}


		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FormDesignerPart"/> class.
		/// </summary>
		public FormDesignerPart()
			: base()
		{
		}

		/// <summary>
		/// Flattens the tree into a list in depth-first pre-order: each top-level child, then all
		/// of its descendants.
		/// </summary>
		internal List<BaseDesignerNode> GetChildrenList()
		{
			List<BaseDesignerNode> childrenList = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode child in Children)
			{
				childrenList.Add(child);
				childrenList.AddRange(child.GetAllNodes());
			}
			return childrenList;
		}

		/// <summary>
		/// Case-insensitive check across the whole tree; baseNode is excluded so a node that keeps
		/// its own name is not reported as a clash.
		/// </summary>
		internal bool ExistsInternalName(string candidateName, BaseDesignerNode baseNode)
		{
			List<string> existingInternalNames = GetChildrenList()
				.Where(x => x != baseNode) // Exclude ourselves
				.Select(y => y.InternalName)
				.ToList();

			return existingInternalNames.Any(x => string.Equals(x, candidateName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Performs Data Flow Analysis to identify Form Variables and checks all events 
		/// to see if the variables are assigned values.
		/// </summary>
		internal void CheckVarAssignmentsInEvents()
		{
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>(GetChildrenList());

			solveVariablesInEvents(nodes, null);
		}

		/// <summary>
		/// Performs Data Flow Analysis to identify Form Variables and checks all events 
		/// to see if the variables are assigned values.
		/// </summary>
		private void solveVariablesInEvents(List<BaseDesignerNode> nodes, List<FormVariable> formLevelVariables)
		{
			List<BaseDesignerNode> nodesToCheck = nodes.Where(x => x is IGenerateObject).ToList();
			// A null list means the top-level call; the matching step is skipped and a new, empty
			// shared list is created instead.
			if (formLevelVariables != null)
			{
				foreach (BaseDesignerNode genNode in nodesToCheck)
				{
					foreach (FormVariable formVariable in formLevelVariables)
					{
						genNode.SolveEventVariables(formVariable);
					}
				}
			}
			else
			{
				formLevelVariables = new List<FormVariable>();
			}

			// Only nodes whose IsGenerateObject is true are solved and contribute variables. All
			// IGenerateObject nodes, including those that are not generated, were matched against
			// the passed-in variables above.
			List<BaseDesignerNode> childNodes = nodesToCheck.Where(x => (x as IGenerateObject).IsGenerateObject).ToList();

			// With no generated nodes, the return-type pass below has nothing to work on, so the
			// method stops here.
			if (childNodes.Count == 0)
			{
				return;
			}

			// returned methods need to be checked for Return types and visibility later
			List<MethodDataFlowAnalysisBase> returnedMethods = new List<MethodDataFlowAnalysisBase>();
			// solve the variable assignability
			foreach (BaseDesignerNode genNode in childNodes)
			{
				// Every generated node is given the same list instance, so variables added by
				// earlier nodes are visible to nodes solved later in this loop.
				genNode.FormVariables = formLevelVariables;
				genNode.SolveEventVariables();

				MethodDataFlowAnalysisBase mb = ((IGenerateObject)genNode).UserMethodDataFlowAnalysisBase;
				if (mb != null && mb.ReturnValue != null)
				{
					returnedMethods.Add(mb);
				}
				else
				{
					formLevelVariables.AddRange(genNode.FormVariables);
				}
			}

			//Solving returned methods after the others
			foreach (BaseDesignerNode genNode in childNodes)
			{
				if (genNode.UserMethodDataFlowAnalysisBase != null && genNode.UserMethodDataFlowAnalysisBase.ReturnValue != null)
				{
					genNode.FormVariables = formLevelVariables;

					genNode.SolveEventVariables();
				}
			}

			// Only required methods have their metadata changed; the declared type of the returned
			// variable overrides whatever return type was set before.
			foreach (MethodDataFlowAnalysisBase returnMethod in returnedMethods)
			{
				if (returnMethod.IsRequired)
				{
					MethodDefAttribute methodMetadata = returnMethod.MethodDef;

					// return type 
					if (returnMethod.ReturnValue != null)
					{
						// force to be a properties returns variable.
						methodMetadata.ReturnType = returnMethod.ReturnValue.DeclarationType;

						// IndexOf must be greater than zero, so a type name that starts with
						// "collection" at position 0 does not set HasReturnCollection; the text
						// has to appear after at least one character, and the match ignores case.
						if (methodMetadata.ReturnType.IndexOf("collection", StringComparison.OrdinalIgnoreCase) > 0)
						{
							methodMetadata.HasReturnCollection = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines whether an action with name "name" exists.
		/// </summary>
		/// <param name="name">The name of the action.</param>
		/// <returns>true if an Action (SDAction) with name name exists; otherwise, false</returns>
		internal bool Exists(string name)
		{
			// This match is case-sensitive, unlike the internal-name check above.
			return Descendants.OfType<SDAction>().Any(x => x.Name == name);
		}

		List<PropertyDescriptor> _Properties = null;
		/// <summary>
		/// The list is cached after the first non-null result; if no generator manager exists, null
		/// is returned and the lookup is tried again on the next call.
		/// </summary>
		protected override List<PropertyDescriptor> GetCustomProperties()
		{
			if (_Properties == null)
			{
				IGeneratorManager mgr = GetGeneratorManager();
				if (mgr != null)
				{
					_Properties = mgr.GetFormParameters();
				}
			}
			return _Properties;
		}


		#region Generation


		#region UpdateDynamicLayout called From Generator
		public List<BaseDesignerNode> GetAllControls()
		{
			return GetNodes(new IsChildControl(), new ConvertChildControl());
		}
		#endregion

		#endregion

		#region Code Generation

		#region GenerateObject

		public Procedure GenerateObject(string outFolder, List<KBObject> objectsToGenerate)
		{
			List < KBObject > referencedObjects = new List<KBObject>();
			// This filter drops every element, because each item is always contained in its own
			// source list, so an empty sequence is passed.
			GetReferencedObjects(objectsToGenerate.Where(kbobject => !objectsToGenerate.Contains(kbobject)), referencedObjects);

			// Generate the Layout first
			// UpdateDynamicLayoutSections()
			// This must be done first so that 
			// Repeater template knows what its name is. 
			// Repeater is unique in that a single logical item gets 
			// represented by several physical sections.			
			GetController().UpdateDynamicLayoutSections(this);

			// Generate the methods
			foreach (BaseDesignerNode child in Children)
			{
				child.GenerateObject();
			}
			return GetController().GenerateProcedureToObject();
		}





		#endregion

		/// <summary>
		/// Determines whether an action is overridable
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <returns></returns>
		public bool IsOverrideable(string eventName)
		{
			bool retValue = false;
			GeneratorResult result = GetController().IsOverrideable(eventName);
			// If the controller reports failure, the event is treated as not overridable.
			retValue = result.IsOK ? result.GetResult<bool>() : false;
			return retValue;
		}
		#endregion
	}
}
