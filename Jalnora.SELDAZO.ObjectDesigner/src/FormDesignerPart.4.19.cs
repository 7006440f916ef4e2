/*
 * Regenerates an SD panel's pattern instance from the designer tree and tracks which generated
 * controls are new, kept or renamed, or deleted between saves. OnSaveSDPanel diffs variables,
 * brackets root-layout generation with StartCollectControls and EndCollectControls so that
 * BeforeReturnGetControlNameFromId can sort control names, then diffs events against those control
 * sets. It builds a detail XML from variables, events, conditions, rules and layout, loads it into
 * the pattern instance, and validates. UpdateInformationOfGeneratedItems stores the lists from a
 * save on the root element as the baseline for the next diff. Source renders the node tree as
 * indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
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
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Requires a FormDesignerPart whose KBObject is an SDPanel; the casts and later member
		/// accesses depend on both.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			SDPanel sdPanel = designerPart.KBObject as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variables = sdPanel.Parts.Get<VariablesPart>();
			// Seeds the event diff with the events recorded by the previous save, and
			// GenerateEvents then updates the list by ref.
			lastEvents = designerPart.RootElement.LastGeneratedEvents();
			// Control names are recorded only while the flag set here is on, so any
			// BeforeReturnGetControlNameFromId call made during root-layout generation lands in
			// the new, same and delete sets.
			designerPart.StartCollectControls();
			string rootLayoutContent = ((ISDRootLayoutGenerator)designerPart.RootElement).GenerateRootLayout();
			designerPart.EndCollectControls();
			BaseCollection<CodeFragment> methods;
			// Must run after EndCollectControls, because _deleteControls is complete only once
			// unmatched previous controls have been moved into it.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(designerPart.KBObject).Source, sameVariables, deleteVariables, designerPart._sameControls, designerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out methods);
			// Only public methods that carry a method definition attribute go to the handler, and
			// the definition it returns is written back before the fragments are concatenated.
			if (designerPart.UserMethodCustomization != null)
			{
				foreach (CodeFragment fragment in methods)
				{
					MethodCode methodCode = fragment as MethodCode;
					if (methodCode == null)
					{
						continue;
					}
					if (methodCode.MethodDefAttribute == null)
					{
						continue;
					}
					if (methodCode.MethodDefAttribute.Visibility != MethodVisibilityType_Enum.Public)
					{
						continue;
					}
					UserMethodCustomizationArgs e = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Definition, methodCode.Method, methodCode.MethodDefAttribute);
					designerPart.UserMethodCustomization(part, e);
					methodCode.Definition = e.Definition;
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (CodeFragment fragment in methods)
			{
				stringBuilder.Append(fragment.ToString());
			}
			string format = VariableTransformation.ToXml<KMString>(variables);
			// The conditions attribute is always written empty.
			string text = "";
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder2.Append("<detail variables=\"");
			stringBuilder2.Append(StringUtil.Encode(format));
			stringBuilder2.Append("\" events=\"");
			stringBuilder2.Append(StringUtil.Encode(stringBuilder.ToString().Trim()));
			stringBuilder2.Append("\" conditions=\"");
			stringBuilder2.Append(StringUtil.Encode(text));
			stringBuilder2.Append("\" rules=\"");
			stringBuilder2.Append(StringUtil.Encode(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			stringBuilder2.Append("\">");
			// The layout content is appended without encoding, so it must already be well-formed
			// XML for LoadXml to succeed.
			stringBuilder2.Append(rootLayoutContent);
			stringBuilder2.Append("</detail>");
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringBuilder2.ToString());
			sdPanel.PatternPart.Instance.LoadFrom(xmlDocument.DocumentElement, SerializationFormat.Compact);
			designerPart.KBObject.SetDirty();
			IGxDocument val;
			// When the panel is open in the UI, unsaved edits of the first VirtualLayoutPart in
			// that document are discarded.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sdPanel, out val))
			{
				foreach (IGxDocumentPart current in val.GetDocumentParts())
				{
					if (current.ObjPart is VirtualLayoutPart)
					{
						current.DiscardChanges(true);
						break;
					}
				}
			}
			OutputMessages validationMessages = new OutputMessages();
			// On success the collected control data is kept for UpdateInformationOfGeneratedItems;
			// on failure it is released and the messages travel in the exception.
			if (designerPart.KBObject.Validate(validationMessages))
			{
				return;
			}
			designerPart.ReleaseCollectControls();
			throw new ValidationException(string.Format(Messages.Object_0_with_errors, designerPart.KBObject.Name), validationMessages);
		}

		/// <summary>
		/// Refreshes each node's generator properties and stores the lists from the save;
		/// _lastControls here is the list that EndCollectControls swapped in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			using (IEnumerator<BaseDesignerNode> enumerator = GetNodesCollection(true).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.UpdatePropertiesUsedInGenerator();
				}
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		/// <summary>
		/// Leaves _lastControls untouched, since EndCollectControls has already replaced it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Previous names never matched during generation are still in _lastControls and become
		/// deletions, and the names seen in this run become the new baseline. Without
		/// StartCollectControls first, these sets are not created.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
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
		/// Preorder walk using an explicit stack: children are pushed in reverse so they pop in
		/// their original order. Each non-root node gets a header of (depth-1)*3 spaces, "--&gt;",
		/// its internal instance name and ";". Its non-default properties outside
		/// InternalProperties follow as "Name = value;", indented depth*3 spaces. Example: a node
		/// at depth 2 gets "   --&gt;Name;" with properties indented 6 spaces. The result is empty
		/// when there is no root node.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int num = 3;
				StringBuilder stringBuilder = new StringBuilder();
				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();
				if (_RootNode != null)
				{
					stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));
				}
				while (stack.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> valueTuple = stack.Pop();
					if (valueTuple.Item1 > 0)
					{
						string margin = new string(' ', (valueTuple.Item1 - 1) * num);
						string arrow = new string('-', num - 1);
						stringBuilder.AppendLine(string.Concat(new string[] { margin, arrow, ">", valueTuple.Item2.InternalInstanceName, ";" }));
					}
					string index = new string(' ', valueTuple.Item1 * num);
					PropertiesObject propertiesObject = (PropertiesObject)valueTuple.Item2.PropertiesObject;
					foreach (Property item in propertiesObject.Properties)
					{
						if (item.IsDefault)
						{
							continue;
						}
						if (InternalProperties.Contains(item.Name))
						{
							continue;
						}
						string propertyName = propertiesObject.GetPropertyDescriptor(item.Name).DisplayName;
						string propertyValue = propertiesObject.GetPropertyValueString(item.Name);
						stringBuilder.AppendLine(string.Concat(new string[] { index, propertyName, " = ", propertyValue, ";" }));
					}
					int childLevel = valueTuple.Item1 + 1;
					foreach (BaseDesignerNode current in valueTuple.Item2.Nodes.Reverse<BaseDesignerNode>())
					{
						stack.Push(new ValueTuple<int, BaseDesignerNode>(childLevel, current));
					}
				}
				return stringBuilder.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Turns recording on and loads the previous control names from the root element; must
		/// precede layout generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Ignored outside generation and for controls whose input type is None. A control found by
		/// its old name is mapped old to new in _sameControls and removed from _lastControls, so it
		/// is not deleted; otherwise its new name counts as new. Every recorded name joins the next
		/// baseline. Example: previous {A,B}, calls (A to A2) and (C to C) give same {A:A2} and new
		/// {C}, then EndCollectControls deletes {B} and sets the baseline to {A2,C}.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (!RuningFormGenerator)
			{
				return;
			}
			if (controlDefAtt.InputType == ControlInputType.None)
			{
				return;
			}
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
	}
}
