/*
 * Rebuilds a smart-device panel's pattern instance from the designer tree and renders that tree as
 * text. On save, variables are generated first, then layout XML is produced while control names
 * are collected, then events are generated from the variable and control differences. The results
 * are packed into a detail element and deserialized into the panel's pattern part before
 * validation. StartCollectControls, BeforeReturnGetControlNameFromId and EndCollectControls share
 * the control fields and must run in that order around layout generation;
 * UpdateInformationOfGeneratedItems later stores the collected names on the root element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// The part must be a FormDesignerPart whose KBObject is an SDPanel. The out collections
		/// describe what changed against the previous generation, so callers can persist the
		/// updated lists.
		/// </summary>
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel sDPanel = ((FormDesignerPart)part).KBObject as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sDPanel.Variables;
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// Layout must be generated between Start and End so that every control name resolved
			// during generation is recorded; event generation then needs the resulting same and
			// deleted control sets.
			string layoutXml = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();
			BaseCollection<CodeFragment> codeToGenerate;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeToGenerate);
			// When a customization handler is set, it may rewrite only public methods; it receives
			// each method's code and its returned code replaces the original.
			if (((FormDesignerPart)part).dm != null)
			{
				foreach (CodeFragment fragment in codeToGenerate)
				{
					MethodCode methodCode = fragment as MethodCode;
					if (methodCode == null || methodCode.MethodDef == null || methodCode.MethodDef.Visibility != MethodVisibilityType_Enum.Public)
					{
						continue;
					}
					UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Code, methodCode.MethodNode, methodCode.MethodDef);
					((FormDesignerPart)part).dm.Invoke(part, args);
					methodCode.Code = args.Code;
				}
			}
			StringBuilder stringBuilder2 = new StringBuilder();
			foreach (CodeFragment item3 in codeToGenerate)
			{
				stringBuilder2.Append(item3.ToString());
			}
			string arg = VariableTransformation.ToXml<KMString>(variablesPart);
			// Conditions are always written empty. Variables, events and rules are escaped because
			// they travel as attribute values, while the layout XML is inserted unescaped as the
			// element's child content.
			string conditions = "";
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<detail variables=\"");
			stringBuilder.Append(arg.ToEscapeXML());
			stringBuilder.Append("\" events=\"");
			stringBuilder.Append(new KMString(stringBuilder2.ToString()).ToEscapeXML());
			stringBuilder.Append("\" conditions=\"");
			stringBuilder.Append(conditions.ToEscapeXML());
			stringBuilder.Append("\" rules=\"");
			stringBuilder.Append(sDPanel.Parts.Get<VirtualRulesPart>().ToXml().ToEscapeXML());
			stringBuilder.Append("\">");
			stringBuilder.Append(layoutXml);
			stringBuilder.Append("</detail>");
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringBuilder.ToString());
			// Loading the assembled text also checks that it is well-formed XML before the pattern
			// instance is overwritten.
			sDPanel.PatternPart.Instance.Deserialize(xmlDocument.DocumentElement, SerializationFormat.Xml);
			((FormDesignerPart)part).KBObject.SetDirty();
			IGxDocument openDocument;
			// An open editor is flagged as modified only on its first layout part, so the user
			// sees the change as unsaved.
			if (UIServices.Environment.Started && ServiceLocator.Instance.Resolve<IDocumentManagerService>().IsOpenDocument(sDPanel, out openDocument))
			{
				foreach (IGxDocumentPart item2 in openDocument.GetDocumentParts())
				{
					if (item2.Part is VirtualLayoutPart)
					{
						item2.SetModified(true);
						break;
					}
				}
			}
			OutputMessages outputMessages = new OutputMessages();
			// On validation failure the collected control state is discarded before throwing; on
			// success it is kept for UpdateInformationOfGeneratedItems.
			if (!((FormDesignerPart)part).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Resources.DetailXMLIsInvalidError, ((FormDesignerPart)part).KBObject.Name), outputMessages);
			}
		}

		/// <summary>
		/// Call after a successful save, because the controls stored here are the list
		/// EndCollectControls moved into the last-controls field.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode nodes in GetNodesCollection(true))
			{
				nodes.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		private void ReleaseCollectControls()
		{
			_newLastControls = null;
			_deleteControls = null;
			_newControls = null;
			_sameControls = null;
		}

		/// <summary>
		/// Names left in the last-controls list were not reported during this run, so they become
		/// deletions. Example: last [A,B], run reports A renamed to A2 and a new C; same {A:A2},
		/// new [C], delete [B], last becomes [A2,C].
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
			get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Walks the tree depth-first with an explicit stack, root first, children in their
		/// original order. Entries end with ';' and have no line breaks.
		/// </summary>
		public string Source
		{
			get
			{
				// Indent width per level.
				int item = 3;
				StringBuilder stringBuilder = new StringBuilder();
				Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
				if (_RootNode != null)
				{
					stack.Push((0, (BaseDesignerNode)_RootNode));
				}
				while (stack.Count > 0)
				{
					(int, BaseDesignerNode) tuple = stack.Pop();
					// The root gets no header line. A node at depth 2 gets three spaces plus "-->"
					// before its description, and its properties are indented six spaces.
					if (tuple.Item1 > 0)
					{
						string text = new string(' ', (tuple.Item1 - 1) * item);
						string text2 = new string('-', item - 1);
						stringBuilder.Append(text + text2 + ">" + tuple.Item2.Description + ";");
					}
					string text3 = new string(' ', tuple.Item1 * item);
					foreach (Property property in tuple.Item2.Properties.Properties)
					{
						// Only non-default, non-internal properties are written, as "DisplayName =
						// value;".
						if (property.IsDefaultValue)
						{
							continue;
						}
						if (InternalProperties.Contains(property.Name))
						{
							continue;
						}
						string displayName = tuple.Item2.Properties.GetPropertyDescriptor(property.Name).DisplayName;
						string value = tuple.Item2.Properties.GetPropertyValueString(property.Name);
						stringBuilder.Append(text3 + displayName + " = " + value + ";");
					}
					int level = tuple.Item1 + 1;
					// Children are pushed in reverse so that popping yields them in declared
					// order.
					foreach (BaseDesignerNode item2 in Enumerable.Reverse<BaseDesignerNode>(tuple.Item2.Childs))
					{
						stack.Push((level, item2));
					}
				}
				return stringBuilder.ToString();
			}
			set
			{
				// The text is output only; it cannot be parsed back.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Loads the names generated last time and starts empty diff collections.
		/// </summary>
		private void StartCollectControls()
		{
			_lastControls = RootElement.LastGeneratedControls();
			_deleteControls = new BaseCollection<string>();
			_newControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_insideWebFormGenerator = true;
			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Does nothing outside layout generation or for controls whose definition does not
		/// generate a view.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator && controlDefAtt.GenerateView)
			{
				// A previous name matched here is mapped to its new name and removed, so it will
				// not be treated as deleted when collection ends.
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				else
				{
					_newControls.Add(newName);
				}
				// Every reported name, new or kept, joins the list that becomes the last-generated
				// controls.
				_newLastControls.Add(newName);
			}
		}
	}
}
