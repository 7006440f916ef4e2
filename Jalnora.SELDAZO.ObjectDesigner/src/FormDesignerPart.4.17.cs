/*
 * Regenerates an SD panel from the designer tree and writes the result back into the panel's
 * pattern instance. OnSaveSDPanel diffs variables, then generates layout code between
 * StartCollectControls and EndCollectControls. While that collecting flag is set,
 * BeforeReturnGetControlNameFromId sorts each reported control name as new or kept against the
 * previous run. The control diff, the variable diff and the earlier events feed event generation,
 * and the result is assembled into a detail XML element, deserialized, then validated. Source
 * renders the same node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers.XML;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> lastSource = null;
			SDPanel panel = ((KBObjectPart)part).KBObject as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			Jalnora.Genexus.Common.Parts.VariablesPart variablesPart = (Jalnora.Genexus.Common.Parts.VariablesPart)panel.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>();

			// Read before event generation because GenerateEvents receives it by ref, compares
			// against it and updates it.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			string code = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayoutCodeForSDPanel();
			((FormDesignerPart)part).EndCollectControls();

			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((KBObjectPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out lastSource);

			// Only runs when a handler is attached, and only MethodCode fragments whose attribute
			// is Protected are offered. The handler may change CustomizationArgs.Code, which then
			// replaces the fragment body in place, so the concatenation below includes the
			// customized code.
			if (((FormDesignerPart)part).UserMethodCustomization != null)
			{
				foreach (CodeFragment fragment in lastSource)
				{
					if (fragment is MethodCode)
					{
						if (((MethodCode)fragment).Attribute == null)
						{
							continue;
						}
						if (((MethodCode)fragment).Attribute.Visibility != MethodVisibilityType_Enum.Protected)
						{
							continue;
						}

						UserMethodCustomizationArgs CustomizationArgs = new UserMethodCustomizationArgs(((MethodCode)fragment).Signature, ((MethodCode)fragment).Code, ((MethodCode)fragment).Node, ((MethodCode)fragment).Attribute);
						((FormDesignerPart)part).UserMethodCustomization(part, CustomizationArgs);
						((MethodCode)fragment).ReplaceBody(CustomizationArgs.Code);
					}
				}
			}

			StringBuilder metadata1 = new StringBuilder();
			// Fragments are joined in their existing order to form the events source, which is
			// normalized before being escaped.
			foreach (CodeFragment fragment in lastSource)
			{
				metadata1.Append(fragment.ToString());
			}

			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			// Each attribute value is escaped so quotes or angle brackets in sources cannot break
			// the XML. The layout code is appended unescaped as element content, so LoadXml throws
			// if it is not well-formed.
			System.Text.StringBuilder metadata = new System.Text.StringBuilder();
			metadata.Append("<detail variables=\"");
			metadata.Append(KBObjectXML.EscapeXmlAttribute(variables));
			metadata.Append("\" events=\"");
			metadata.Append(KBObjectXML.EscapeXmlAttribute(Generator.Generator.NormalizeSource(metadata1.ToString())));
			metadata.Append("\" conditions=\"");
			metadata.Append(KBObjectXML.EscapeXmlAttribute(conditions));
			metadata.Append("\" rules=\"");
			metadata.Append(KBObjectXML.EscapeXmlAttribute(panel.Parts.Get<VirtualRulesPart>().Source));
			metadata.Append("\">");
			metadata.Append(code);
			metadata.Append("</detail>");

			XmlDocument metadataDoc = new System.Xml.XmlDocument();
			metadataDoc.LoadXml(metadata.ToString());
			// Deserializing replaces the pattern instance content from the metadata, and SetDirty
			// then marks the object as modified.
			panel.PatternPart.Instance.Deserialize(metadataDoc.DocumentElement, SerializationFormat.Metadata);
			((KBObjectPart)part).KBObject.SetDirty();

			// Without a running UI there is no open document to refresh. Otherwise only the first
			// VirtualLayoutPart of the open panel document is reloaded.
			if (UIServices.IsUIRunning)
			{
				IDocumentManagerService documentManagerService = (IDocumentManagerService)UIServices.DocumentManager;
				IGxDocument document;
				if (documentManagerService.IsOpenDocument(panel, out document))
				{
					foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
					{
						if (documentPart.Part is VirtualLayoutPart)
						{
							documentPart.Reload(true);
							break;
						}
					}
				}
			}

			// On success the control collections are left populated. On failure they are released
			// and a ValidationException carries the validation messages.
			OutputMessages output = new OutputMessages();
			if (((KBObjectPart)part).KBObject.Validate(output))
				return;

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format(Resources.InvalidGeneratedObject, ((KBObjectPart)part).KBObject.Name), output);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// GetNodesCollection(true) is used so every node refreshes its generator-used
			// properties before the generated names are stored on the root.
			foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
				baseDesignerNode.UpdatePropertiesUsedInGenerator();
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			// After EndCollectControls, _lastControls holds the names recorded during this
			// generation.
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// Drops the per-generation collections; _lastControls is kept.
			_sameControls = null;
			_newControls = null;
			_deleteControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Names matched during generation were removed from _lastControls, so whatever remains
			// was not produced again and is deleted. Example: previous [a, b, c] and generation
			// reports a and d gives same {a→a}, new [d], delete [b, c], and the next last list [a,
			// d].
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Iterative preorder walk; children are pushed in reverse so they pop in their
				// original order. Returns an empty string when there is no root node.
				int tabSize = 3;
				StringBuilder stringBuilder = new StringBuilder();
				Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
				if (_RootNode != null)
					stack.Push((0, (BaseDesignerNode)_RootNode));
				while (stack.Count > 0)
				{
					(int, BaseDesignerNode) tuple = stack.Pop();
					// The root, at depth 0, gets no header line. A node at depth 2 gets the header
					// "   -->Name;" and its properties are indented six spaces.
					if (tuple.Item1 > 0)
					{
						string whiteSpace1 = new string(' ', (tuple.Item1 - 1) * tabSize);
						string arrow = new string('-', tabSize - 1);
						stringBuilder.AppendLine(string.Concat(whiteSpace1, arrow, ">", tuple.Item2.Name, ";"));
					}
					string whiteSpace = new string(' ', tuple.Item1 * tabSize);
					foreach (Property property in tuple.Item2.Properties.Properties)
					{
						// Internal properties and names listed in InternalProperties are omitted,
						// and the descriptor's display name is printed instead of the property
						// name.
						if (!property.Internal && !InternalProperties.Contains(property.Name))
						{
							string propertyName = tuple.Item2.Properties.GetPropertyDescriptor(property.Name).DisplayName;
							string pValue = tuple.Item2.Properties.GetPropertyValueString(property.Name);
							stringBuilder.AppendLine(string.Concat(whiteSpace, propertyName, " = ", pValue, ";"));
						}
					}
					foreach (BaseDesignerNode child in ((IEnumerable<BaseDesignerNode>)tuple.Item2.Nodes).Reverse())
						stack.Push((tuple.Item1 + 1, child));
				}
				return stringBuilder.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// The flag set here is what makes BeforeReturnGetControlNameFromId record names;
			// previous names come from the root element.
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Outside generation this does nothing, and private controls are never recorded in any
			// list.
			if (RuningFormGenerator)
			{
				if (controlDefAtt.Visibility == ControlVisibilityType_Enum.Private)
					return;
				// A known oldName maps to newName and is removed from the previous list so
				// EndCollectControls does not delete it. Either way newName joins the next last
				// list.
				if (!_lastControls.Contains(oldName))
					_newControls.Add(newName);
				else
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				_newLastControls.Add(newName);
			}
		}
	}
}
