/*
 * Regenerates a mobile panel from its designer tree on save: variables, layout and events are
 * generated, methods can be rewritten by a subscriber, and the results are packed into a detail
 * XML that is loaded into the panel's pattern instance and then validated. Control names are
 * tracked across generations by a fixed sequence: StartCollectControls opens tracking,
 * BeforeReturnGetControlNameFromId sorts each control name during GenerateLayout, and
 * EndCollectControls closes it. The resulting same and deleted control sets feed event generation.
 * Source renders the designer tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Structure.DependencyAnalysis;
using Artech.Common.Framework.Resources;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CommandExceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.CSharpGenerator;
using Jalnora.SELDAZO.ObjectDesigner.CSharpGenerator.Context;
using Jalnora.SELDAZO.ObjectDesigner.Friends;
using Jalnora.SELDAZO.Common.CodeParseHelper.BlockModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LocV2;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Builtin;
using Artech.Architecture.BL.Framework.Serialization;

using Artech.Udm.Framework;
using Artech.Common.Helpers;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Steps run in a fixed order: variables come first because GenerateEvents consumes their
		/// same and deleted sets, and controls are collected during layout generation because
		/// GenerateEvents consumes _sameControls and _deleteControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables,
										out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
										out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
										out List<string> lastEvents)
		{
			SDPanel sdPanel = ((FormDesignerPart)part).KBObject as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables); // Variables

			VariablesPart variablesPart = sdPanel.Variables;
			// Event names stored by the previous generation; GenerateEvents receives and updates
			// them by ref and they go back to the caller.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();

			VirtualEventsPart virtualEventsPart = new VirtualEventsPart(((FormDesignerPart)part).KBObject);

			BaseCollection<CodeFragment> codeList;
			Generator.Generator.GenerateEvents(part, virtualEventsPart, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
																   out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeList);

			#region Eventos programados
			// Only runs when a handler is attached, and only for method fragments whose definition
			// has Code visibility; the handler's NewCode replaces the fragment's code.
			if (((FormDesignerPart)part).eh != null)
			{
				foreach (CodeFragment code in codeList)
				{
					if (code is MethodCode && ((MethodCode)code).Definition != null && ((MethodCode)code).Definition.Visibility == MethodVisibilityType_Enum.Code)
					{
						UserMethodCustomizationEventArgs e = new UserMethodCustomizationEventArgs(((MethodCode)code).Name, ((MethodCode)code).Code, ((MethodCode)code).MethodNode, ((MethodCode)code).Definition);
						((FormDesignerPart)part).eh(part, e);

						((MethodCode)code).Code = e.NewCode;
					}
				}
			}
			#endregion

			StringBuilder events = new StringBuilder();
			// Each fragment is rendered on its own line; the joined text is trimmed before it is
			// written into the events attribute.
			foreach (CodeFragment code in codeList)
			{
				events.AppendLine(code.ToString());
			}

			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			// The conditions attribute is always written empty.
			string conditions = "";

			// Attribute values go through SecurityElement.Escape so quotes, angle brackets and
			// ampersands in code cannot break the markup. The layout is appended unescaped as
			// child XML, so it must be well formed or LoadXml throws.
			StringBuilder detail = new StringBuilder();
			detail.Append("<detail variables=\"");
			detail.Append(SecurityElement.Escape(variables));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape(events.ToString().Trim()));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			detail.Append(layout);
			detail.Append("</detail>");

			XmlDocument detailDoc = new XmlDocument();
			detailDoc.LoadXml(detail.ToString());
			// Full-format deserialization loads the whole detail element into the panel's pattern
			// instance.
			sdPanel.PatternPart.Instance.Deserialize(detailDoc.DocumentElement, SerializationFormat.Full);
			((FormDesignerPart)part).KBObject.SetDirty();

			// When the panel is open in an editor, the first layout document part found is flagged
			// to regenerate so the editor shows the new layout.
			if (UIServices.IsAvailable)
			{
				IGxDocument doc;
				if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out doc))
				{
					foreach (IGxDocumentPart partD in doc.GetDocumentParts())
					{
						if (partD.GetObjectPart() is VirtualLayoutPart)
						{
							partD.SetForceRegenerate(true);
							break;
						}
					}
				}
			}

			// On success the method returns with _lastControls holding this pass's control names
			// for UpdateInformationOfGeneratedItems. On failure the control collections are
			// cleared and the validation messages travel with the exception.
			OutputMessages messages = new OutputMessages();
			if (((FormDesignerPart)part).KBObject.Validate(messages))
				return;

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format(Messages.SDPanelValidationError, ((FormDesignerPart)part).KBObject.Name), messages);
		}

		/// <summary>
		/// Refreshes each node's generator-used properties, then stores the variable, event and
		/// control name lists on the root element as the baseline for the next generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode nodeHierarchy in GetNodesCollection(true))
			{
				nodeHierarchy.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_sameControls = null;
			_newControls = null;
			_deleteControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Names still left in _lastControls were never matched during layout generation, so they
		/// become deletions. Example: last [A,B], with A looked up as A2 and a new control C, gives
		/// deleted [B] and next baseline [A2,C]. The AddRange must happen before the swap.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

		#region ISource members

		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Walks the tree depth first with an explicit stack, indenting three spaces per
				// level. A level-2 node prints as three spaces, then "-->Name;", with its
				// properties at six spaces. The root prints no header line, and a missing root
				// yields an empty string.
				int ind = 3;
				StringBuilder sb = new StringBuilder();
				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();
				if (_RootNode != null)
					stack.Push((0, (BaseDesignerNode)_RootNode));
				while (stack.Count > 0)
				{
					(int Level, BaseDesignerNode Node) currentPair = stack.Pop();

					if (currentPair.Level > 0)
					{
						string indentA = new string(' ', (currentPair.Level - 1) * ind);
						string lineB = new string('-', ind - 1);
						sb.AppendLine(indentA + lineB + ">" + currentPair.Node.Name + ";");
					}

					string indentB = new string(' ', currentPair.Level * ind);

					PropertiesObject nodeProperties = currentPair.Node.Properties;
					// Only non-default properties that are not listed in InternalProperties are
					// written, each under its descriptor's display name.
					foreach (Property prop in nodeProperties.Properties)
					{
						if (prop.IsDefault)
						{
							continue;
						}
						if (InternalProperties.Contains(prop.Name))
						{
							continue;
						}
						string name = nodeProperties.GetPropertyDescriptor(prop.Name).DisplayName;
						string value = nodeProperties.GetPropertyValueString(prop.Name);
						sb.AppendLine(indentB + name + " = " + value + ";");
					}

					// Children are pushed in reverse so they pop, and are printed, in their
					// original order.
					foreach (BaseDesignerNode designerNode in currentPair.Node.GetAllChildren().Reverse<BaseDesignerNode>())
					{
						stack.Push((currentPair.Level + 1, designerNode));
					}
				}
				return sb.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		#region Region Util Generator
		/// <summary>
		/// Loads the previous generation's control names and resets every collection before
		/// tracking starts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_lastControls = RootElement.LastGeneratedControls();

			_sameControls = new Dictionary<string, string>();
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_insideWebFormGenerator = true;
			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Ignored outside layout generation and for controls without a definition. Every new name
		/// joins the next baseline.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt,
				string newName, string oldName)
		{
			if (!RuningFormGenerator)
				return;
			if (controlDefAtt.Definition == ControlDefinition.None)
				return;

			// A matched old name maps to its new name and is removed from the list, so
			// EndCollectControls will not count it as deleted.
			if (_lastControls.Contains(oldName))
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
		#endregion
	}
}
