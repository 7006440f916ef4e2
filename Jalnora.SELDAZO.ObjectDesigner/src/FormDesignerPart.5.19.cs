/*
 * Regenerates an SD panel's variables, events and detail layout from the designer tree and writes
 * the result back into the panel's pattern content. It also renders the tree as flat indented
 * text. Control names are tracked across generations through shared fields. StartCollectControls
 * opens a window in which BeforeReturnGetControlNameFromId sorts each rendered control name as
 * kept, new or renamed. EndCollectControls closes it and derives deletions, whose results
 * GenerateEvents then consumes. UpdateInformationOfGeneratedItems later stores the lists in the
 * root node so the next save can diff against them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.XML;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", @"Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]	
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Order matters: variables and controls must be diffed before GenerateEvents, which takes
		/// the same and deleted variable and control sets. On validation failure the control
		/// collections are cleared and a ValidationException carries the messages. On success they
		/// are left in place, and _lastControls stays set for UpdateInformationOfGeneratedItems.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> codeFragments;
			FormDesignerPart formDesignerPart = (FormDesignerPart)part;

			SDPanel panel = formDesignerPart.KBObject as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart oldVars = panel.Parts.Get<VariablesPart>();

			// Previous event names are passed by ref so GenerateEvents can diff against them and
			// return the updated list to the caller.
			lastEvents = ((BaseDesignerRootNode)formDesignerPart.RootElement).LastGeneratedEvents();

			// Control tracking is only active between these two calls, while the layout generator
			// builds the detail XML.
			formDesignerPart.StartCollectControls();
			string detailVars = ((ISDRootLayoutGenerator)formDesignerPart.RootElement).GenerateDetailVars();
			formDesignerPart.EndCollectControls();

			VirtualEventsPart ve = new VirtualEventsPart(formDesignerPart.KBObject);
			Generator.Generator.GenerateEvents(part, ve, sameVariables, deleteVariables, formDesignerPart._sameControls, formDesignerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			// When a customization delegate is attached, each external method's code is replaced
			// by whatever the handler leaves in the args.
			if (formDesignerPart.dp != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					if (codeFragment is MethodCode methodCode && methodCode.MethodAttributes != null && methodCode.MethodAttributes.Visibility == MethodVisibilityType_Enum.External_Method)
					{
						UserMethodCustomizationArgs userMethodCustomizationArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Code, methodCode.MethodNodeRef, methodCode.MethodAttributes);
						formDesignerPart.dp(formDesignerPart, userMethodCustomizationArgs);
						methodCode.Code = userMethodCustomizationArgs.Code;
					}
				}
			}

			StringBuilder sb = new StringBuilder();

			// Fragments are concatenated in the order GenerateEvents returned them, with no
			// separator added.
			foreach (CodeFragment codeFragment in codeFragments)
			{
				sb.Append(codeFragment.ToString());
			}

			string variablesXml = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(oldVars);
			string conditions = "";

			// Each section is XML-escaped into an attribute of one detail element. The conditions
			// attribute is always written empty. The generated layout XML is appended raw as its
			// child content.
			StringBuilder sbDetail = new StringBuilder();
			sbDetail.Append("<detail variables=\"");
			sbDetail.Append(XMLConvert.Escape(variablesXml));
			sbDetail.Append("\" events=\"");
			sbDetail.Append(XMLConvert.Escape(XMLConvert.Clean(sb.ToString())));
			sbDetail.Append("\" conditions=\"");
			sbDetail.Append(XMLConvert.Escape(conditions));
			sbDetail.Append("\" rules=\"");
			sbDetail.Append(XMLConvert.Escape(panel.Parts.Get<VirtualRulesPart>().ToString()));
			sbDetail.Append("\">");
			sbDetail.Append(detailVars);
			sbDetail.Append("</detail>");

			XmlDocument newDocument = new XmlDocument();

			// LoadXml throws if detailVars is not well-formed, before the panel content is
			// touched.
			newDocument.LoadXml(sbDetail.ToString());

			panel.PatternPart.Content.Update(newDocument.DocumentElement, SerializationFormat.Xml);

			formDesignerPart.KBObject.SetDirty();

			// Only in an initialized UI with this panel open, the first layout part is told to
			// refresh.
			if (UIServices.IsInitialized)
			{
				IDocumentManagerService manager = UIServices.DocumentManager;
				IGxDocument document;
				if (manager.IsOpenDocument(panel, out document))
				{
					foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
					{
						if (documentPart.Part is VirtualLayoutPart)
						{
							documentPart.CheckDocumentChanged(true);
							break;
						}
					}
				}
			}

			OutputMessages output_messages = new OutputMessages();

			if (!formDesignerPart.KBObject.Validate(output_messages))
			{
				formDesignerPart.ReleaseCollectControls();
				throw new ValidationException(string.Format(GenerationEngineMessages.XEVENT_NOT_DEFINED, formDesignerPart.KBObject.FullName), output_messages);
			}
		}

        /// <summary>
        /// Records what this generation produced so the next save treats these variables, events
        /// and controls as the previous set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode each_node in GetNodesCollection(returnOnlyIncluded: true))
            {
                each_node.UpdatePropertiesUsedInGenerator();
            }
            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        /// <summary>
        /// _lastControls is deliberately left untouched here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
		{
			_sameControls = null;
			_newControls = null;
			_newLastControls = null;
			_deleteControls = null;
		}

		/// <summary>
		/// Names still in _lastControls were never reported during generation, so they become
		/// deletions. The list of names seen now becomes the baseline. Example: previous [btnOk,
		/// btnOld], reported btnOk and lblNew, giving deletes [btnOld] and last [btnOk, lblNew].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		/// <summary>
		/// Ignored outside a collection window and for controls whose render type is none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator && controlDefAtt.RenderType != RelatedTypeDef.none)
			{
				// A previously generated old name maps to the new name, which may differ on
				// rename. Removing it ensures EndCollectControls does not delete it.
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				else
				{
					_newControls.Add(newName);
				}
				// Every reported name, kept or new, forms the next baseline.
				_newLastControls.Add(newName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_lastControls = RootElement.LastGeneratedControls();
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_newLastControls = new List<string>();
			_sameControls = new Dictionary<string, string>();
			_insideWebFormGenerator = true;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Read-only text dump of the designer tree. The setter always throws
		/// NotSupportedException.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string txtIndent;
				string txtLose;
				string txtName;
				string sTepIndent = "   ";

				StringBuilder strBuilder = new StringBuilder();
				// An explicit stack gives a pre-order walk without recursion.
				Stack<(int Level, BaseDesignerNode Node)> nodesStack = new Stack<(int Level, BaseDesignerNode Node)>();
				(int Level, BaseDesignerNode Node) nodeItem;

				if (_RootNode != null)
				{
					nodesStack.Push((0, (BaseDesignerNode)_RootNode));
				}

				while (nodesStack.Count > 0)
				{
					nodeItem = nodesStack.Pop();

					// The root gets no header line. A node at level 2 gets three spaces, then
					// "-->", then its definition node, and lines end with ";" rather than
					// newlines.
					if (nodeItem.Level > 0)
					{
						txtLose = new string(' ', (nodeItem.Level - 1) * sTepIndent.Length);
						txtName = new string('-', sTepIndent.Length - 1);
						strBuilder.Append($"{txtLose}{txtName}>{nodeItem.Node.DefinitionNode};");
					}

					// Only non-default properties are listed, skipping those in
					// InternalProperties, each indented three spaces per level.
					txtIndent = new string(' ', nodeItem.Level * sTepIndent.Length);
					foreach (Jalnora.Common.Properties.Property property in nodeItem.Node.Value.Properties)
					{
						if (!property.IsDefault && !InternalProperties.Contains(property.Name))
						{
							strBuilder.Append($"{txtIndent}{nodeItem.Node.Value.GetPropertyDefinition(property.Name).DisplayName} = {nodeItem.Node.Value[property.Name]};");
						}
					}

					nodeItem.Level++;
					// Children are pushed in reverse so they pop in their original order.
					foreach (BaseDesignerNode node in nodeItem.Node.ChildNodes.Reverse<BaseDesignerNode>())
					{
						nodesStack.Push((nodeItem.Level, node));
					}
				}
				return strBuilder.ToString();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}
	}
}
