/*
 * Regenerates an SD panel's variables, events, rules and layout from the designer tree, wraps them
 * in one `<detail>` XML element, loads that into the panel's layout part and then validates the
 * panel. Control names are tracked across saves. StartCollectControls opens a window and loads the
 * names from the previous run. While the layout is generated, BeforeReturnGetControlNameFromId
 * sorts each reported name as kept or new. EndCollectControls moves unmatched old names to the
 * delete set and adopts this run's names as the last controls. GenerateEvents consumes the kept
 * and deleted sets, and UpdateInformationOfGeneratedItems stores the final lists on the root node.
 * Source renders the whole node tree as indented text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Saves the SD panel.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="lastVariables">The last variables.</param>
		/// <param name="newVariables">The new variables.</param>
		/// <param name="deleteVariables">The delete variables.</param>
		/// <param name="sameVariables">The same variables.</param>
		/// <param name="newMethods">The new methods.</param>
		/// <param name="deleteMethods">The delete methods.</param>
		/// <param name="sameMethods">The same methods.</param>
		/// <param name="lastEvents">The last events.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Callers must pass a FormDesignerPart whose KBObject is an SDPanel, because the casts
			// here and the later sdPanel calls depend on it.
			SDPanel sdPanel = ((KBObjectPart)part).KBObject as SDPanel;
			// Variables are compared against lastVariables, which is passed by ref and updated
			// here, producing new, kept and deleted sets.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = ((VariablesPart)sdPanel.GetPart(typeof(VariablesPart)));
			// The root's stored event list seeds lastEvents, which GenerateEvents then receives by
			// ref.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The layout is generated between StartCollectControls and EndCollectControls because
			// BeforeReturnGetControlNameFromId records control names only while
			// _insideWebFormGenerator is true; generating it outside this window would leave the
			// control collections empty.
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetLayout();
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> codeFragments;
			// This call must follow EndCollectControls, because _sameControls and _deleteControls
			// are filled only during layout generation and finalized there.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((KBObjectPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			// When dx is set, it is called once for each inline MethodCode fragment, and that
			// fragment's Code is replaced with whatever e.Code holds afterwards.
			if (((FormDesignerPart)part).dx != null)
			{
				UserMethodCustomizationArgs e = null;
				foreach (CodeFragment codeFragment in codeFragments)
				{
					// Only MethodCode fragments whose method definition attribute exists and is
					// marked Inline are passed to dx; all other fragments keep their generated
					// code.
					if (codeFragment is MethodCode && ((MethodCode)codeFragment).GetMethodDefAttribute() != null && ((MethodCode)codeFragment).GetMethodDefAttribute().MethodVisibilityType == MethodVisibilityType_Enum.Inline)
					{
						e = new UserMethodCustomizationArgs(((MethodCode)codeFragment).Id, ((MethodCode)codeFragment).BaseName, (IMethodNode)((MethodCode)codeFragment).ParametersNode, ((MethodCode)codeFragment).GetMethodDefAttribute());
						((FormDesignerPart)part).dx(part, e);
						((MethodCode)codeFragment).Code = e.Code;
					}
				}
			}

			// Each fragment is written on its own line, and the combined text is trimmed before it
			// is encoded.
			StringBuilder events = new StringBuilder();
			foreach (CodeFragment item in codeFragments)
			{
				events.AppendLine(item.ToString());
			}
			string serializedVariables = VariableTransformation.ToXml<KMString>(variablesPart);
			// The conditions attribute is always written, and here it is always empty.
			string conditions = "";

			// Variables, events, conditions and rules are XML-encoded because they become
			// attribute values. The layout is appended unencoded, so it must already be
			// well-formed markup or LoadXml throws.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<detail variables=\"");
			stringBuilder.Append(CommonUtil.EncodeXML(serializedVariables));

			stringBuilder.Append("\" events=\"");
			stringBuilder.Append(CommonUtil.EncodeXML(events.ToString().Trim()));

			stringBuilder.Append("\" conditions=\"");
			stringBuilder.Append(CommonUtil.EncodeXML(conditions));

			stringBuilder.Append("\" rules=\"");
			VirtualRulesPart virtualRulesPart = sdPanel.Parts.Get<VirtualRulesPart>();
			stringBuilder.Append(CommonUtil.EncodeXML(virtualRulesPart.Serialize()));

			stringBuilder.Append("\">");
			stringBuilder.Append(layout);
			stringBuilder.Append("</detail>");

			XmlDocument document = new XmlDocument();
			document.LoadXml(stringBuilder.ToString());
			// The assembled element is deserialized into the panel's layout instance, and the
			// object is then marked dirty so the change is saved.
			sdPanel.Layout.Instance.Deserialize(document.DocumentElement, SerializationFormat.Instance);
			((KBObjectPart)part).KBObject.SetDirty();

			// When the UI is running and this panel is open, the first document part that shows a
			// VirtualLayoutPart is made read-only; break stops the search after that part.
			if (UIServices.IsInitialized)
			{
				IGxDocument gxDocument;
				if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out gxDocument))
				{
					foreach (IGxDocumentPart gxDocumentPart in gxDocument.GetDocumentParts())
					{
						if (gxDocumentPart.GetPart() is VirtualLayoutPart)
						{
							gxDocumentPart.SetReadOnly(true);
							break;
						}
					}
				}
			}

			// If validation fails, the working control collections are cleared before a
			// ValidationException carrying the collected messages is thrown.
			OutputMessages outputMessages = new OutputMessages();
			if (!((KBObjectPart)part).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Errors.WF_UIGeneratorErrors, ((KBObjectPart)part).KBObject.Name), outputMessages);
			}
		}

		/// <summary>
		/// Updates the generated information.
		/// </summary>
		/// <param name="lastVariables">The last variables.</param>
		/// <param name="lastEvents">The last events.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Every node from GetNodesCollection(true) refreshes the properties used in generation
			// before the generated lists are stored.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			// Storing these lists gives the next save its baseline. _lastControls here already
			// holds this run's names, because EndCollectControls set it.
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(this._lastControls);
		}

		/// <summary>
		/// Releases the collect controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// Only the per-run collections are cleared; _lastControls keeps the value
			// EndCollectControls gave it.
			this._newControls = null;
			this._deleteControls = null;
			this._sameControls = null;
			this._newLastControls = null;
		}

		/// <summary>
		/// Ends the collect controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			// Example: last = [A,B,C]; generation reports (old A, new A) and (old X, new D). A is
			// kept and D is new, so delete becomes [B,C] and last becomes [A,D].
			this._insideWebFormGenerator = false;
			this._deleteControls.AddRange(this._lastControls);
			this._lastControls = this._newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Gets the source.
		/// </summary>
		/// <value>
		/// The source.
		/// </value>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Nodes are walked depth-first through an explicit stack. Children are pushed in
				// reverse so that they pop in their original order.
				int indentSize = 3;
				StringBuilder stringBuilder = new StringBuilder();
				Stack<ValueTuple<int, BaseDesignerNode>> nodeStack = new Stack<ValueTuple<int, BaseDesignerNode>>();
				if (_RootNode != null)
				{
					nodeStack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)this._RootNode));
				}
				while (nodeStack.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> entry = nodeStack.Pop();
					// The root, at depth 0, gets no header line. At depth 2, the header starts
					// with 3 spaces and "-->", and its properties are indented by 6 spaces.
					if (entry.Item1 > 0)
					{
						string prefix = new string(' ', (entry.Item1 - 1) * indentSize);
						string arrow = new string('-', indentSize - 1);
						stringBuilder.AppendLine(prefix + arrow + ">" + entry.Item2.ToString() + ";");
					}
					string indent = new string(' ', entry.Item1 * indentSize);
					// Header properties and names listed in InternalProperties are skipped. Values
					// are cast directly to string, so every listed property is expected to hold a
					// string.
					foreach (Property property in ((PropertiesObject)entry.Item2).Properties)
					{
						if (!property.IsHeader)
						{
							if (!this.InternalProperties.Contains(property.Name))
							{
								string displayName = ((PropertiesObject)entry.Item2).GetPropertyDescriptor(property.Name).DisplayName;
								string propertyValue = (string)((PropertiesObject)entry.Item2).GetPropertyValue(property.Name);
								stringBuilder.AppendLine(indent + displayName + " = " + propertyValue + ";");
							}
						}
					}
					// Item1 is incremented on the popped copy, so every child is pushed with its
					// parent's depth plus one.
					entry.Item1++;
					foreach (BaseDesignerNode node in Enumerable.Reverse<BaseDesignerNode>(entry.Item2.GetChildren()))
					{
						nodeStack.Push(new ValueTuple<int, BaseDesignerNode>(entry.Item1, node));
					}
				}
				return stringBuilder.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Starts the collect controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			this._insideWebFormGenerator = true;
			this._newControls = new BaseCollection<string>();
			this._deleteControls = new BaseCollection<string>();
			this._sameControls = new Dictionary<string, string>();
			// Names are compared against the list the root stored after the previous save.
			this._lastControls = RootElement.LastGeneratedControls();
			this._newLastControls = new List<string>();
		}

		/// <summary>
		/// Befores the return get control name from id.
		/// </summary>
		/// <param name="baseDesignerNode">The base designer node.</param>
		/// <param name="controlDefAtt">The control definition att.</param>
		/// <param name="newName">The new name.</param>
		/// <param name="oldName">The old name.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Names are recorded only inside the collection window, and only for controls whose
			// ExternalObjId is nonzero.
			if (this.RuningFormGenerator)
			{
				if (controlDefAtt.ExternalObjId != 0)
				{
					if (this._lastControls.Contains(oldName))
					{
						// The indexer overwrites any entry for a duplicate oldName. Because
						// oldName is then removed from _lastControls, a repeat of that oldName is
						// counted as new.
						this._sameControls[oldName] = newName;
						this._lastControls.Remove(oldName);
					}
					else
					{
						this._newControls.Add(newName);
					}
					// Every tracked name, whether kept or new, becomes part of the next run's
					// baseline.
					this._newLastControls.Add(newName);
				}
			}
		}
	}
}
