/*
 * Regenerates an SD panel's variables, events and layout from the designer node tree and writes
 * them back into the panel's pattern instance. It also tracks which protected control names were
 * kept, renamed, added or dropped since the last generation. OnSaveSDPanel drives the save: it
 * generates variables, then wraps layout generation in StartCollectControls and EndCollectControls
 * so that BeforeReturnGetControlNameFromId can record control names, and then hands the collected
 * control sets to event generation. The control-tracking fields are shared state that only has
 * meaning between StartCollectControls and the end of a save. UpdateInformationOfGeneratedItems
 * stores the generated names on the root element, and they are compared against on the next save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Serialization;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Xml.XPath;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Descriptors.Detail;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.Framework.UDM;
using Jalnora.Architecture.Common.Collections;
using GarmeLin.WorkWithDevices.Services;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.UI.Framework.Patterns;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.FormDesigner;
using Jalnora.Architecture.Common.UDM;
using Jalnora.Genexus.Common.Types.Extensions.IDEHelpers;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework.Models;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.Architecture.Common.Exceptions;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common.Framework.Objects;
using GarmeLin.WorkWithDevices;
using Jalnora.Architecture.UI.Framework.Properties;
using LanviRa.Abstractions;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CommandLine;
using Jalnora.SELDAZO.ObjectDesigner.Commands.SD;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", @"Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> deleteCode;
			// The part must be a FormDesignerPart whose KBObject is an SDPanel, because the
			// panel's parts and pattern instance are used below.
			SDPanel panelOrTransaction = ((FormDesignerPart)part).KBObject as SDPanel;

			// lastVariables is passed by ref, so the generator compares against the previous names
			// and can update the list in place while splitting variables into new, same and
			// deleted sets.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart variablesPart = (VariablesPart)panelOrTransaction.Parts.Get<VariablesPart>();
			// The previous event names are read before generation and passed by ref to
			// GenerateEvents, which compares against them.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			string layoutVariable = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetSourceCode();
			((FormDesignerPart)part).EndCollectControls();

			// Events are generated against the source of a fresh VirtualEventsPart built for the
			// same object.
			VirtualEventsPart lockedEventsPart = new VirtualEventsPart(((FormDesignerPart)part).KBObject);
			Generator.Generator.GenerateEvents(part, lockedEventsPart.Source, sameVariables, deleteVariables,
				((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods,
				ref lastEvents, out deleteCode);

			// dm is optional. When it is set, each public method in deleteCode gets its code from
			// the callback's args, which overwrites the generated code.
			if (((FormDesignerPart)part).dm != null)
			{
				UserMethodCustomizationArgs args;
				foreach (object code in deleteCode)
				{
					MethodCode methodCode = code as MethodCode;
					if ((methodCode != null) && (methodCode.MethodDefAtt != null) && (methodCode.MethodDefAtt.Visibility == MethodVisibilityType_Enum.Public))
					{
						args = new UserMethodCustomizationArgs(methodCode.OriginalName, methodCode.MethodSignature, methodCode.Node, methodCode.MethodDefAtt);
						((FormDesignerPart)part).dm(part, args);
						methodCode.Code = args.Code;
					}
				}
			}

			// Each deleteCode fragment goes on its own line, and the trimmed result becomes the
			// events attribute.
			StringBuilder eventsCode = new StringBuilder();
			foreach (object code in deleteCode)
			{
				eventsCode.AppendLine(code.ToString());
			}

			string variablesInitializationString = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditionsString = "";

			// The attribute values are escaped with SecurityElement.Escape so that quotes, angle
			// brackets or ampersands in the code cannot break the XML. The layout is appended
			// unescaped as the element's content, so it must already be well-formed XML.
			StringBuilder builder = new StringBuilder();
			builder.Append(@"<detail variables=""");
			builder.Append(SecurityElement.Escape(variablesInitializationString));
			builder.Append(@""" events=""");
			builder.Append(SecurityElement.Escape(eventsCode.ToString().Trim()));
			builder.Append(@""" conditions=""");
			builder.Append(SecurityElement.Escape(conditionsString));
			builder.Append(@""" rules=""");
			builder.Append(SecurityElement.Escape(((VirtualRulesPart)panelOrTransaction.Parts.Get<VirtualRulesPart>()).RulesCodeValue));
			builder.Append(@""">");
			builder.Append(layoutVariable);
			builder.Append(@"</detail>");

			XmlDocument xmlPanelInfo = new XmlDocument();
			xmlPanelInfo.LoadXml(builder.ToString());
			// The rebuilt detail element is loaded into the panel's pattern instance in compact
			// format.
			panelOrTransaction.PatternPart.Instance.Deserialize(xmlPanelInfo.DocumentElement, SerializationFormat.Compact);

			((FormDesignerPart)part).KBObject.SetDirty();

			// The open document is refreshed only when UI services are running, and only its first
			// VirtualLayoutPart is refreshed.
			if (UIServices.IsInitialized)
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument((KBObject)panelOrTransaction, out document))
				{
					foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
					{
						if (documentPart.Part is VirtualLayoutPart)
						{
							documentPart.Refresh(true);
							break;
						}
					}
				}
			}

			// Validation runs after the pattern instance has been updated. On failure, the control
			// collections are cleared and a ValidationException carrying the collected messages is
			// thrown.
			OutputMessages output = new OutputMessages();
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.PanelHasErrors, ((FormDesignerPart)part).KBObject.Name), output);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Every node returned by GetNodesCollection(true) updates the properties the generator
			// uses.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			// _lastControls holds the names recorded during the latest generation, because
			// EndCollectControls swapped it in.
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_sameControls = null;
			_deleteControls = null;
			_newControls = null;
			_newLastControls = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Names still in _lastControls were never matched during this generation, so they
			// count as deleted. The list is then replaced by the names seen in this run.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		/// <summary>
		/// This is true only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		public string Source
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				StringBuilder writer = new StringBuilder();
				// An explicit stack gives a depth-first preorder walk, and Item1 carries each
				// node's depth.
				Stack<ValueTuple<int, BaseDesignerNode>> cola = new Stack<ValueTuple<int, BaseDesignerNode>>();

				if (_RootNode != null)
					cola.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));

				while (cola.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> tuple = cola.Pop();

					// The root, at depth 0, gets no header line. At depth 2 the header is three
					// spaces, then "-->", then the name and ";".
					if (tuple.Item1 > 0)
					{
						string indentation = new string(' ', (tuple.Item1 - 1) * 3);
						string arrow = new string('-', 3 - 1);

						writer.AppendLine(indentation + arrow + ">" + tuple.Item2.Name + ";");
					}

					// Properties are indented depth × 3 spaces, so the root's properties start at
					// column zero. Default values and names in InternalProperties are skipped.
					string properties = new string(' ', tuple.Item1 * 3);

					foreach (var property in ((PropertiesObject)tuple.Item2).Properties)
					{
						if (property.IsDefault)
							continue;

						if (InternalProperties.Contains(property.Name))
							continue;

						string propName = (string)((PropertiesObject)tuple.Item2).GetPropertyDescriptor(property.Name).DisplayName;
						string propValue = (string)((PropertiesObject)tuple.Item2).GetPropertyValue(property.Name);

						writer.AppendLine(properties + propName + " = " + propValue + ";");
					}

					// This increments the depth on the local tuple copy, so every child is pushed
					// one level deeper.
					tuple.Item1++;

					// Children are pushed in reverse so that the first child is popped first,
					// which keeps the output in node order.
					foreach (var item in Enumerable.Reverse<BaseDesignerNode>(tuple.Item2.Nodes))
					{
						cola.Push(new ValueTuple<int, BaseDesignerNode>(tuple.Item1, item));
					}
				}

				return writer.ToString();
			}
			// Assigned values are ignored, so Source is effectively read-only.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_sameControls = new Dictionary<string, string>();
			_deleteControls = new BaseCollection<string>();
			_newControls = new BaseCollection<string>();
			_newLastControls = new List<string>();
			// The baseline is the control names stored on the root element by the previous
			// generation.
			_lastControls = RootElement.LastGeneratedControls();
			_insideWebFormGenerator = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Names are recorded only while the layout generator is running and only for controls
			// whose names must be protected.
			if (!RuningFormGenerator)
				return;
			if (!controlDefAtt.ControlNameMustBeProtected)
				return;

			// If the old name existed in the previous generation, the mapping from old name to new
			// name is kept and the old name is removed, so EndCollectControls does not count it as
			// deleted. Otherwise the name is new.
			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}
			// Every recorded name goes into the list that becomes _lastControls for the next save.
			_newLastControls.Add(newName);
		}
	}
}
