/*
 * Regenerates an SD panel's pattern instance from the designer tree, and compares the panel's
 * control names with those from the previous generation. OnSaveSDPanel generates the variables
 * first. It then brackets layout generation with StartCollectControls and EndCollectControls, so
 * that BeforeReturnGetControlNameFromId can sort control names into kept and new ones while the
 * flag is set. The kept and deleted sets feed event generation. The results are wrapped in one
 * detail XML element, loaded into the pattern instance, and the panel is validated.
 * UpdateInformationOfGeneratedItems stores the latest baselines on the root node, and Source
 * renders the tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Jalnora.Architecture.UI.Framework.LinkManager;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.SDFormVariables;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.BL.Framework.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Architecture.Language.Symbols;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Common;
using System.Collections;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Helpers;
using Jalnora.Architecture.UI.Framework.Compare;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart,ISource   {
		/// <summary>
		/// The lastVariables and lastEvents lists are the previous baselines; they are updated by
		/// the generators and handed back to the caller through ref and out.
		/// </summary>
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents
			)
		{
			SDPanel panel = (part as FormDesignerPart).KBObject as SDPanel;

			// Variables must be generated before events, because GenerateEvents takes the
			// sameVariables and deleteVariables produced here.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart vp = panel.GetVariablesPart();

			lastEvents = ((BaseDesignerRootNode)(part as FormDesignerPart).RootElement).LastGeneratedEvents();
			(part as FormDesignerPart).StartCollectControls();
			string detail = ((ISDRootLayoutGenerator)(part as FormDesignerPart).RootElement).GetLayoutGenerator();
			(part as FormDesignerPart).EndCollectControls();

			VirtualEventsPart ep = new VirtualEventsPart(SDUtil.GetOwner(part));
			BaseCollection<CodeFragment> fragments;
			Generator.Generator.GenerateEvents(part, ep.Source,
				sameVariables, deleteVariables,
				(part as FormDesignerPart)._sameControls, (part as FormDesignerPart)._deleteControls,
				out newMethods, out deleteMethods, out sameMethods, ref lastEvents,
				out fragments
			);

			// When dm is set, it may rewrite the code of public methods that carry a
			// MethodDefAttribute; the changed args.Code replaces the fragment's code before the
			// fragments are joined.
			if ((part as FormDesignerPart).dm != null)
			{
				foreach (CodeFragment fragment in fragments)
				{
					MethodCode method = fragment as MethodCode;
					if (method != null && method.MethodDefAttribute != null && method.MethodDefAttribute.Visibility == MethodVisibilityType_Enum.Public)
					{
						UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Code, method.MethodNode, method.MethodDefAttribute);
						(part as FormDesignerPart).dm.Invoke(part, args);
						method.Code = args.Code;
					}
				}
			}

			System.Text.StringBuilder events = new System.Text.StringBuilder();
			foreach (CodeFragment fragment in fragments)
			{
				events.AppendLine(fragment.ToString());
			}

			string xml = VariableTransformation.ToXml<KMString>(vp);
			string conditions = "";

			System.Text.StringBuilder variables = new System.Text.StringBuilder();
			// Builds a detail element with variables, events, conditions and rules attributes,
			// each escaped. The layout string is inserted as raw markup, so LoadXml fails unless
			// it is well-formed XML.
			variables.Append("<detail variables=\"");
			variables.Append(Jalnora.SELDAZO.Common.Helpers.XmlHelper.EscapeToXmlAttribute(xml));

			variables.Append("\" events=\"");
			variables.Append(Jalnora.SELDAZO.Common.Helpers.XmlHelper.EscapeToXmlAttribute(events.ToString().Trim()));

			variables.Append("\" conditions=\"");
			variables.Append(Jalnora.SELDAZO.Common.Helpers.XmlHelper.EscapeToXmlAttribute(conditions));

			variables.Append("\" rules=\"");
			variables.Append(Jalnora.SELDAZO.Common.Helpers.XmlHelper.EscapeToXmlAttribute(panel.Parts.Get<VirtualRulesPart>().Source));
			variables.Append("\">");
			variables.Append(detail);
			variables.Append("</detail>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(variables.ToString());
			panel.PatternPart.Instance.LoadFrom(doc.DocumentElement, SerializationFormat.Xml);
			SDUtil.RefreshObject(SDUtil.GetOwner(part));

			IGxDocument document;
			// Refreshes only the first layout part, and only when a UI exists and the panel is
			// open in a document.
			if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(panel, out document))
			{
				foreach (IGxDocumentPart item in document.GetDocumentParts())
				{
					if (item.Part is VirtualLayoutPart)
					{
						item.Refresh(true);
						break;
					}
				}
			}

			Jalnora.Common.Diagnostics.OutputMessages messages = new Jalnora.Common.Diagnostics.OutputMessages();
			// If validation fails, the working control collections are dropped before throwing.
			// _lastControls already holds the new baseline at this point, because
			// EndCollectControls has run.
			if (!SDUtil.GetOwner(part).Validate(messages))
			{
				(part as FormDesignerPart).ReleaseCollectControls();
				throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(Properties.Resources.SDPanelValidationError, SDUtil.GetOwner(part).Name), messages);
			}
		}

		/// <summary>
		/// Walks all nodes so each records the properties the generator used, then stores the three
		/// name lists on the root. _lastControls holds the names recorded during the latest layout
		/// generation.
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

		/// <summary>
		/// Leaves _lastControls untouched, so the baseline set by EndCollectControls survives.
		/// </summary>
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;

			_newLastControls = null;
		}

		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;

			// Names still in _lastControls were never matched during generation, so they count as
			// deleted. This must happen before _lastControls is replaced.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			get
			{
				return _insideWebFormGenerator;
			}

		}
		/// <summary>
		/// Renders the tree in depth-first preorder with an explicit stack. The root gets no header
		/// line. A node at depth 2 gets a header of 3 spaces, then "--&gt;Name;". Its non-default,
		/// non-internal properties are indented by 6 spaces and use their display names.
		/// </summary>
		public string Source
		{
			get
			{
				int span = 3;
				string space;
				System.Text.StringBuilder r = new System.Text.StringBuilder();

				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();

				if (_RootNode != null)
					stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));

				while (stack.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> e = stack.Pop();

					if (e.Item1 > 0)
						r.AppendLine(string.Concat(new String(' ', (e.Item1 - 1) * span), new String('-', span - 1), ">", e.Item2.Name, ";"));

					space = new String(' ', e.Item1 * span);

					PropertiesObject properties = (PropertiesObject)e.Item2.PropertiesObject;
					foreach (Property p in properties.Properties)
					{
						if (!p.IsDefault && !InternalProperties.Contains(p.Name))
						{
							String aux_n;
							String aux_v;
							aux_n = properties.GetPropertyDefinition(p.Name).DisplayName;
							aux_v = properties.GetPropertyValueString(p.Name);
							r.AppendLine(string.Concat(space, aux_n, " = ", aux_v, ";"));
						}
					}

					// This increments a local copy of the tuple, so every child is pushed with its
					// parent's depth plus one.
					e.Item1++;

					// Children are pushed in reverse so they are popped, and printed, in their
					// original order.
					foreach (BaseDesignerNode node in Enumerable.Reverse((IEnumerable<BaseDesignerNode>)e.Item2.Nodes))
					{
						stack.Push(new ValueTuple<int, BaseDesignerNode>(e.Item1, node));
					}
				}
				return r.ToString();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		private void StartCollectControls()
		{
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();

			_insideWebFormGenerator = true;

			// The previous generation's names; matched entries are removed from this list as they
			// are found.
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator)
			{
				// Only nodes whose control type is not None take part in the comparison.
				if (((FormControlTypeEnum)controlDefAtt.FormControlType) != FormControlTypeEnum.None)
				{
					// For example, if "Button1" was in the last list and is now named "Save", the
					// code maps _sameControls["Button1"] to "Save" and removes "Button1" so it is
					// not deleted. A name absent from the list counts as new. Either way, the new
					// name becomes part of the next baseline.
					if (_lastControls.Contains(oldName))
					{
						_sameControls[(oldName)] = newName;
						_lastControls.Remove(oldName);
					}
					else
					{
						_newControls.Add(newName);
					}
					_newLastControls.Add(newName);
				}
			}
		}
	}
}
