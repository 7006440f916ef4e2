/*
 * Regenerates an SD panel from the designer tree on save, and keeps the lists needed to compare
 * generated items between saves. OnSaveSDPanel compares variables first, then opens a
 * control-collection window with StartCollectControls. It composes the layout XML while
 * BeforeReturnGetControlNameFromId records controls that are kept, renamed or new, and closes the
 * window with EndCollectControls before events are generated against those lists. The result is
 * written as a detail XML fragment into the panel's pattern instance and saved.
 * UpdateInformationOfGeneratedItems then stores the last generated variables, events and controls
 * on the root element for the next comparison.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Model;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using static Jalnora.SELDAZO.Common.CodeParseHelper.CodeParsingUtilitiesDesign;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region FormDesignerPart
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region API [MethodImpl(MethodImplOptions.NoInlining)]
		static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods,
out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel sdPanel = ((FormDesignerPart)part).GetSDPanel() as SDPanel;
			// lastVariables is passed by ref, so it comes back as the variable list for this save,
			// which the caller can later hand to UpdateInformationOfGeneratedItems.
			Generator.Generator.GenerateVariablesForSDPanel((KBObjectPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sdPanel.GetVariables();
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The layout must be composed between StartCollectControls and EndCollectControls,
			// because BeforeReturnGetControlNameFromId records control names only while that
			// window is open.
			string rootLayoutXml = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).ComposeRootLayoutXml();
			((FormDesignerPart)part).EndCollectControls();

			// Event generation uses the same and deleted control lists filled above, so it has to
			// come after EndCollectControls.
			Generator.Generator.GenerateEvents(part,
			   new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source,
			   sameVariables,
			   deleteVariables,
			   ((FormDesignerPart)part)._sameControls,
			   ((FormDesignerPart)part)._deleteControls,
			   out newMethods,
			   out deleteMethods,
			   out sameMethods,
			   ref lastEvents,
			   out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment> codeFragments);

			if (((FormDesignerPart)part).UserMethodCustomization != null)
			{
				foreach (object obj in codeFragments)
				{
					if (obj is MethodCode currentMethod)
					{
						// Only fragments with a public event type are offered to the customization
						// handler; the handler may replace their code through args.Code.
						if (currentMethod.EventType == null || currentMethod.EventType.Visibility != MethodVisibilityType_Enum.Public)
						{
							continue;
						}
						UserMethodCustomizationEventArgs args = new UserMethodCustomizationEventArgs(
							currentMethod.Name,
							currentMethod.Code,
							currentMethod.Event,
							currentMethod.EventType);
						((FormDesignerPart)part).UserMethodCustomization(part, args);
						currentMethod.Code = args.Code;
					}
				}
			}

			StringBuilder events = new StringBuilder();
			StringBuilder detailsSection = new StringBuilder();

			foreach (Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment fragment in codeFragments)
			{
				events.Append(fragment.ToString());
			}
			string xmlVariables = VariableTransformation.ToXml<KMString>(variablesPart);
			string extendedProperties = "";
			string rulesXml = sdPanel.Parts.Get<VirtualRulesPart>().PartXmlString;

			// Variables, events and rules are written as escaped attribute values, while the
			// layout is added as raw child XML. For example, a '<' in the event code becomes
			// "&lt;", so it cannot break the XML structure.
			detailsSection.Append("<detail variables=\"");
			detailsSection.Append(SecurityElement.Escape(xmlVariables));
			detailsSection.Append("\" events=\"");
			detailsSection.Append(SecurityElement.Escape(FormatCode(events.ToString())));
			detailsSection.Append("\" conditions=\"");
			detailsSection.Append(SecurityElement.Escape(extendedProperties));
			detailsSection.Append("\" rules=\"");
			detailsSection.Append(SecurityElement.Escape(rulesXml));
			detailsSection.Append("\">");
			detailsSection.Append(rootLayoutXml);
			detailsSection.Append("</detail>");
			XmlDocument doc = new XmlDocument();
			// LoadXml throws if the composed fragment is not well formed, so the pattern instance
			// is not touched in that case.
			doc.LoadXml(detailsSection.ToString());
			sdPanel.PatternPart.Instance.Deserialize(doc.OuterXml, SerializationFormat.Xml);
			((FormDesignerPart)part).KBObject.Save();

			// Only the first layout part of an open editor document is marked dirty.
			if (UIServices.IsUIAvailable && ((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(sdPanel, out IGxDocument document))
			{
				foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						KBModel.MarkObjectAsDirty(documentPart, true);
						break;
					}
				}
			}

			OutputMessages messages = new OutputMessages();
			// Validation runs after the save, and a failure clears the collected control lists
			// before throwing.
			if (!((FormDesignerPart)part).KBObject.IsValid(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format("Invalid Form {0}", ((FormDesignerPart)part).KBObject.Name), messages);
			}
		}
		#endregion
		#region API [MethodImpl(MethodImplOptions.NoInlining)]
		/// <summary>
		/// The loop runs before the root element is updated. _lastControls holds the new control
		/// list here, because EndCollectControls has already swapped it in.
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
		#region [MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_newLastControls = null;
			_sameControls = null;
			_deleteControls = null;
		}
		#endregion
		#region [MethodImpl(MethodImplOptions.NoInlining)]
		/// <summary>
		/// Names still in _lastControls were not matched by BeforeReturnGetControlNameFromId during
		/// this run, so they count as deleted. Example: last [A,B], A renamed to A2, new C: deletes
		/// [B], and last becomes [A2,C].
		/// </summary>
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}
		#endregion
		private bool RuningFormGenerator
		{
			#region API [MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
			#endregion
		}
		public string Source
		{
			#region API [MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				const int TABS = 3;
				StringBuilder sb = new StringBuilder();
				// The stack gives a depth-first walk in pre-order. Children are pushed in reverse,
				// so they are popped in their original order.
				Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
				if (_RootNode != null)
					stack.Push((0, _RootNode));
				while (stack.Count > 0)
				{
					(int depth, BaseDesignerNode node) = stack.Pop();

					foreach (BaseDesignerNode baseDesNode in Enumerable.Reverse(node.GetChildren()))
						stack.Push((depth + 1, baseDesNode));

					// The root, at depth 0, gets no header line. A child at depth 1 writes
					// "-->Name;" with its properties indented by 3 spaces, and at depth 2 it
					// writes "   -->Name;" with properties indented by 6.
					if (depth > 0)
					{
						string tabs = " ".Repeat((depth - 1) * TABS);
						sb.Append(tabs + "-".Repeat(TABS - 1) + ">" + node.Name + ";");
					}
					string spaces = " ".Repeat(depth * TABS);

					foreach (Property property in node.Properties)
					{
						// Categorized properties and names in InternalProperties are left out of
						// the text. Every entry ends with ';' and no newlines are added.
						if (property.IsCategorized ||
							InternalProperties.Contains(property.Name))
							continue;

						string atributeName = property.Name;
						string atributeValue = (string)node.GetProperty(property.Name);
						sb.Append(spaces + atributeName + " = " + atributeValue + ";");
					}
				}

				return sb.ToString();
			}
			#endregion
			#region [MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
			#endregion
		}
		#region API [MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_sameControls = new Dictionary<string, string>();
			_deleteControls = new BaseCollection<string>();
			_insideWebFormGenerator = true;
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
			_newControls = new BaseCollection<string>();
		}
		#endregion
		#region API [MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Records nothing outside the collection window or for controls whose definition does
			// not ask for a public property.
			if (!RuningFormGenerator || controlDefAtt.GeneratePublicProperty == false)
			{
				return;
			}
			// A matched old name is removed from the last list, so a second call with the same old
			// name is counted as a new control.
			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}
			// Every recorded name, renamed or new, becomes part of the next save's last-controls
			// list.
			_newLastControls.Add(newName);
		}
		#endregion
	}
	#endregion
}
