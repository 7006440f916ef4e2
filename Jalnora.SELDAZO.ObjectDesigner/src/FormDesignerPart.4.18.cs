/*
 * Saves a designer part that belongs to a smart-device panel. It regenerates variables, a compact
 * layout and events from the designer node tree, wraps them in a detail XML element and
 * deserializes that into the panel's pattern instance. Control names met during layout generation
 * are collected between StartCollectControls and EndCollectControls and sorted into same, new and
 * deleted, and event generation then uses those sets. UpdateInformationOfGeneratedItems stores the
 * last generated variables, events and controls on the root node as the baseline for the next
 * save. Source renders the node tree as indented text of its non-default properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

		/// <summary>
		/// Order matters here: variables are generated first, then the layout is generated while
		/// control collection is active, and only then are events generated, because events need
		/// the same and deleted control sets filled during layout generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel panel = ((KBObjectPart)part).KBObject as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			Jalnora.Genexus.Common.Parts.VariablesPart progVariables = (Jalnora.Genexus.Common.Parts.VariablesPart)panel.Variables;
			// The previously generated event names are read from the root node and passed by ref
			// to GenerateEvents.
			lastEvents = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// BeforeReturnGetControlNameFromId records names only between StartCollectControls and
			// EndCollectControls, so layout generation must run between them.
			string method = Generator.Generator.GenerateCompactLayout((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement);
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> generatedParts;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((KBObjectPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out generatedParts);

			// The dw callback is asked only about private method definitions; fragments with no
			// MethodDef or a non-private one keep their IsMethodVisible value.
			if (((FormDesignerPart)part).dw != null)
			{
				foreach (CodeFragment c in generatedParts)
				{
					if (c is MethodCode)
					{
						MethodCode mcode = (MethodCode)c;
						if (mcode.MethodDef == null)
							continue;
						if (mcode.MethodDef.VisibilityType != MethodVisibilityType.Private)
							continue;

						UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(mcode.MethodType, mcode.Name, mcode.Owner, mcode.MethodDef);
						((FormDesignerPart)part).dw.Invoke(part, args);
						mcode.IsMethodVisible = args.IsMethodVisible;
					}
				}
			}

			// Each generated fragment becomes one line of event source, which FormatEvents then
			// formats.
			StringBuilder sb2 = new StringBuilder();
			foreach (CodeFragment part1 in generatedParts)
			{
				sb2.AppendLine((part1).ToString());
			}

			string variables = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(progVariables);
			// The conditions attribute is always written empty.
			string conditions = "";
			StringBuilder xmlLayout = new StringBuilder();
			xmlLayout.Append("<detail variables=\"");
			// Each attribute value goes through EncodeString before it is placed inside the double
			// quotes.
			xmlLayout.Append(Jalnora.Common.Helpers.Encoding.EncodeString(variables));
			xmlLayout.Append("\" events=\"");
			xmlLayout.Append(Jalnora.Common.Helpers.Encoding.EncodeString(Generator.Generator.FormatEvents(sb2.ToString())));
			xmlLayout.Append("\" conditions=\"");
			xmlLayout.Append(Jalnora.Common.Helpers.Encoding.EncodeString(conditions));
			xmlLayout.Append("\" rules=\"");
			xmlLayout.Append(Jalnora.Common.Helpers.Encoding.EncodeString(Generator.Generator.GenerateCompactLayoutAttributes(panel.Parts.Get<VirtualRulesPart>())));
			xmlLayout.Append("\">");
			// The layout markup is inserted as raw child content of detail, without encoding.
			xmlLayout.Append(method);
			xmlLayout.Append("</detail>");

			XmlDocument layoutDocument = new XmlDocument();
			// LoadXml throws on malformed markup before the pattern instance is touched.
			layoutDocument.LoadXml(xmlLayout.ToString());
			panel.PatternPart.PatternInstance.Deserialize(layoutDocument.DocumentElement, SerializationFormat.Xml);
			((KBObjectPart)part).KBObject.SetNeedsSave();

			// If the panel is open in an editor, its first VirtualLayoutPart is flagged as needing
			// save.
			if (UIServices.IsUIAvailable)
			{
				Jalnora.Architecture.UI.Framework.Objects.IGxDocument document;
				if (((Jalnora.Architecture.UI.Framework.Services.IDocumentManagerService)(Jalnora.Architecture.UI.Framework.Services.IDocumentManagerService)Jalnora.Architecture.Common.Services.ServiceFactory.GetService<IDocumentManagerService>()).IsOpenDocument(panel, out document))
				{
					IEnumerator<IGxDocumentPart> enm = document.GetDocumentParts().GetEnumerator();
					// The enumerator is walked by hand and disposed in finally, just as a foreach
					// loop would do.
					try
					{
						while (enm.MoveNext())
						{
							IGxDocumentPart dp = enm.Current;
							if (dp.Part is VirtualLayoutPart)
							{
								dp.NeedsSave = true;
								break;
							}
						}
					}
					finally { if (enm != null) enm.Dispose(); }
				}
			}

			OutputMessages outputMessages = new OutputMessages();
			// On a successful validation the method returns and the collected control sets stay in
			// place. On failure they are released and a ValidationException carries the validation
			// messages.
			if (((KBObjectPart)part).KBObject.Validate(outputMessages))
				return;

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format(MsgResources.MissingLayoutValErr, KBNameHelper.GetFullKBName(((KBObjectPart)part).KBObject)), outputMessages);
		}

		/// <summary>
		/// Every node from GetNodesCollection(true) refreshes its generator-related properties, and
		/// then the baselines are stored on the root. _lastControls here is the list that
		/// EndCollectControls set as the new baseline.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// _lastControls is kept because it holds the baseline for the next save.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			// Turning the flag off first makes later name lookups stop recording.
			_insideWebFormGenerator = false;

			// Remove last Controls not generated. 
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
				var builder = new StringBuilder();
				const int indentSize = 3;
				// Depth-first walk with an explicit stack of (depth, node) pairs. Children are
				// pushed in reverse order, so they are popped in ChildrenTypedDescending order.
				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<(int, BaseDesignerNode)>();
				if (_RootNode != null)
					stack.Push((0, (BaseDesignerNode)_RootNode));
				while (stack.Count > 0)
				{
					var node = stack.Pop();
					// The root gets no header line, and its properties are written at indent 0.
					if (node.Item1 > 0)
					{
						// Example at depth 2: three spaces, then "--", then ">" and the node text;
						// that node's properties are indented six spaces.
						string indentString = new string(' ', (node.Item1 - 1) * indentSize);
						builder.Append(indentString);
						builder.Append(new string('-', indentSize - 1));
						builder.Append(">");
						builder.Append(node.Item2.ToString());
						builder.AppendLine(";");
					}

					string indent = new string(' ', (node.Item1) * indentSize);
					PropertiesObject propertiesObject = (PropertiesObject)node.Item2.Properties;
					foreach (var property in propertiesObject.Properties)
					{
						// Default-valued properties and names in InternalProperties are left out.
						if (property.IsDefault)
							continue;
						if (InternalProperties.Contains(property.Name))
							continue;
						// The descriptor's display name is shown rather than the property's
						// internal name.
						string name = propertiesObject.GetPropertyDescriptor(property.Name).DisplayName;
						string propValue = propertiesObject.GetPropertyValueString(property.Name);

						builder.Append(indent);
						builder.Append(name);
						builder.Append(" = ");
						builder.Append(propValue);

						builder.AppendLine(";");
					}

					foreach (BaseDesignerNode propDesigner in Enumerable.Reverse((IEnumerable<BaseDesignerNode>)node.Item2.ChildrenTypedDescending))
					{
						stack.Push((node.Item1 + 1, propDesigner));
					}
				}
				return builder.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// Fresh collections are created for each run, and the baseline of previous control
			// names comes from the root node.
			_deleteControls = new BaseCollection<string>();
			_newControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();

			_newLastControls = new List<string>();

			_insideWebFormGenerator = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls made outside layout generation are ignored.
			if (RuningFormGenerator)
			{
				// Only controls whose definition kind is not None are tracked.
				if (controlDefAtt.Kind != ControlDefKind.None)
				{
					// Same Control
					if (_lastControls.Contains(oldName))
					{
						// Removing the old name means a second control with the same old name is
						// counted as new.
						_sameControls[oldName] = newName;
						_lastControls.Remove(oldName);
					}
					else
					{
						_newControls.Add(newName);
					}
					// Every tracked name joins the new baseline, whether it matched an old name or
					// not.
					_newLastControls.Add(newName);
				}
			}
		}
	}
}
