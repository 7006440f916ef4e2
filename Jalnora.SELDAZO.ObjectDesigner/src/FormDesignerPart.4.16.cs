/*
 * Regenerates an SDPanel's pattern instance from the designer node tree and records which
 * generated names changed. OnSaveSDPanel diffs variables, generates the layout between
 * StartCollectControls and EndCollectControls, and passes the resulting kept and dropped control
 * names to event generation. It then packs variables, events, rules and layout into one detail XML
 * element that the panel's pattern instance deserializes. While collection is on,
 * BeforeReturnGetControlNameFromId sorts each reported control name into new or kept. Source
 * renders the node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
					out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			SDPanel panel = designerPart.KBObject as SDPanel;

			// Splits variables into new, kept and deleted against lastVariables; the kept and
			// deleted sets later steer GenerateEvents.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = panel.Parts.Get<VariablesPart>();

			// Read before generation because GenerateEvents receives lastEvents by ref to diff
			// against.
			lastEvents = designerPart.RootElement.LastGeneratedEvents();
			// Collection must wrap exactly the layout generation: names reported through
			// BeforeReturnGetControlNameFromId during Generate fill _sameControls and
			// _deleteControls, which GenerateEvents uses next.
			designerPart.StartCollectControls();
			string layout = ((ISDRootLayoutGenerator)designerPart.RootElement).Generate();
			designerPart.EndCollectControls();

			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(designerPart.KBObject).Source, sameVariables, deleteVariables, designerPart._sameControls, designerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out BaseCollection<CodeFragment> eventFragments);

			// Only public methods that have a method attribute are customized; each callback's
			// args.Code replaces the fragment's code before the fragments are joined.
			if (designerPart._WebFormGenerator != null)
			{
				foreach (CodeFragment fragment in eventFragments)
				{
					MethodCode methodCode = fragment as MethodCode;
					if (methodCode == null || methodCode.MethodAttribute == null)
					{
						continue;
					}
					if (methodCode.MethodAttribute.Visibility != MethodVisibilityType.Public)
					{
						continue;
					}
					var customizationArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Description, (IMethodNode)methodCode.Node, (MethodDefAttribute)methodCode.MethodAttribute);
					designerPart._WebFormGenerator.Invoke(part, customizationArgs);
					methodCode.Code = customizationArgs.Code;
				}
			}

			StringBuilder events = new StringBuilder();
			foreach (CodeFragment fragment in eventFragments)
			{
				events.AppendLine(fragment.ToString());
			}

			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			StringBuilder detail = new StringBuilder();
			// Attribute values are XML-escaped because they sit inside double quotes, and events
			// are Base64-encoded first. The layout is appended raw as child markup, so it must
			// already be well-formed or LoadXml throws.
			detail.Append("<detail variables=\"");
			detail.Append(SecurityElement.Escape(variables));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape(Base64Converter.Encode(events.ToString())));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			detail.Append(layout);
			detail.Append("</detail>");

			XmlDocument document = new XmlDocument();
			document.LoadXml(detail.ToString());
			panel.PatternPart.Instance.Deserialize(document.DocumentElement, SerializationFormat.Xml);
			designerPart.KBObject.SetDirty();

			// Only the first VirtualLayoutPart of an open editor document is flagged modified;
			// nothing is flagged when the UI is not initialized or the panel is not open.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(panel, out IGxDocument openDocument))
			{
				foreach (IGxDocumentPart documentPart in openDocument.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.IsModified = true;
						break;
					}
				}
			}

			OutputMessages output = new OutputMessages();
			// On validation failure the collected control sets are dropped before throwing.
			if (!designerPart.KBObject.Validate(output))
			{
				designerPart.ReleaseCollectControls();
				throw new ValidationException(string.Format(SELDAZOResources.ERR_InvalidVariableDefinition, designerPart.KBObject.QualifiedName), output);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<String> lastVariables, List<String> lastEvents)
		{
			// Refreshes each node's generator-related properties, then stores the name lists on
			// the root element so the next save can diff against them.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_deleteControls = null;
			_newControls = null;
			_sameControls = null;
			_newLastControls = null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			// Names still in _lastControls were never reported during generation, so they count as
			// deleted. Example: last [A, B]; reports (old A→new A2) and (old C→new C) give same
			// {A: A2}, new [C], delete [B], and the new last list [A2, C].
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
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Pre-order walk with an explicit stack. The root prints only its properties. A
				// level-1 child prints "-->Name;" and its properties indented 3 spaces. A level-2
				// child prints 3 spaces plus "-->Name;".
				int indentSize = 3;
				StringBuilder source = new StringBuilder();
				Stack<(int Level, BaseDesignerNode Node)> pending = new Stack<(int Level, BaseDesignerNode Node)>();
				if (_RootNode != null)
				{
					pending.Push((0, (BaseDesignerNode)_RootNode));
				}
				while (pending.Count > 0)
				{
					(int Level, BaseDesignerNode Node) current = pending.Pop();
					if (current.Level > 0)
					{
						string nodeIndent = new string(' ', (current.Level - 1) * indentSize);
						string arrow = new string('-', indentSize - 1);
						source.AppendLine(String.Concat(nodeIndent, arrow, ">", current.Node.Name, ";"));
					}
					string propertyIndent = new string(' ', current.Level * indentSize);
					PropertiesObject propertiesObject = (PropertiesObject)current.Node.RelatedObject;
					foreach (Property property in propertiesObject.Properties)
					{
						// Default-valued and internal properties are omitted, so only explicitly
						// set values appear.
						if (property.IsDefault)
						{
							continue;
						}
						if (InternalProperties.Contains(property.Name))
						{
							continue;
						}
						string caption = propertiesObject.GetPropertyDescriptor(property.Name).DisplayName;
						string value = propertiesObject.GetPropertyValueString(property.Name);
						source.AppendLine(String.Concat(propertyIndent, caption, " = ", value, ";"));
					}
					// Increments the popped copy so the children receive the parent's level plus
					// one.
					current.Level++;
					// Children are pushed in reverse so the first child is popped, and printed,
					// first.
					foreach (BaseDesignerNode child in current.Node.Items.Reverse<BaseDesignerNode>())
					{
						pending.Push((current.Level, child));
					}
				}
				return source.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The text is output only; assigning it is rejected.
				throw new NotSupportedException();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<String>();
			_deleteControls = new BaseCollection<String>();
			_sameControls = new Dictionary<string, string>();
			// The previously generated control names become the baseline that reported names are
			// matched against.
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls outside a Start/End collection window are ignored, so these fields need not be
			// initialized.
			if (!RuningFormGenerator)
			{
				return;
			}
			// Only controls with a nonzero FlagWebForm are tracked.
			if (controlDefAtt.FlagWebForm == 0)
			{
				return;
			}
			// An old name absent from the baseline is new. A matched name records its rename in
			// _sameControls and leaves the baseline, so it is not treated as deleted later.
			if (!_lastControls.Contains(oldName))
			{
				_newControls.Add(newName);
			}
			else
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			_newLastControls.Add(newName);
		}
	}
}
