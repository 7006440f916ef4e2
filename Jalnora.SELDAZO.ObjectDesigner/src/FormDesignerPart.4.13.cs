/*
 * Saves an SD panel designer: it regenerates the panel's variables, events and layout, rebuilds
 * the panel's pattern instance from one XML detail element, and then validates the object.
 * Control-name tracking wraps layout generation. StartCollectControls loads the control names
 * recorded by the previous run, BeforeReturnGetControlNameFromId sorts each page-supported name
 * into same or new while generation runs, and EndCollectControls marks every unmatched old name as
 * deleted. The resulting same and deleted control sets feed event generation, and
 * UpdateInformationOfGeneratedItems stores the latest variables, events and controls on the root
 * element. Source renders the node tree as indented text of non-default properties.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Enums;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Chains;
using Jalnora.Architecture.Language.Objects;
using Jalnora.Architecture.Language.Parsers;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WWForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BE.RuleOptimizersService;
using Jalnora.SELDAZO.Common.BaseService;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ComponentSearchHelper;
using Jalnora.SELDAZO.Common.EventHandlers;
using Jalnora.SELDAZO.Common.FlowAnalyzer;
using Jalnora.SELDAZO.Common.SearchHelper;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.UI.HelpManager;
using Jalnora.SELDAZO.ObjectDesigner.AddIn.Common;
using Jalnora.SELDAZO.ObjectDesigner.AddIn.Common.SearchHelper;
using Jalnora.SELDAZO.ObjectDesigner.AddIn.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.KBMigration;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Elements;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Enums;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Types;
using Jalnora.SELDAZO.ObjectDesigner.Window;
using Jalnora.Packages.Patterns.ExtensionPoint;
using Jalnora.Packages.Patterns.ExtensionPoints;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Parts;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Structures;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Filled by GenerateEvents below; used both for the public-method customization hook
			// and as the event source text.
			BaseCollection<CodeFragment> uncommentableChunks;
			// The part's object is read as an SDPanel; its Variables, PatternPart and rules part
			// are all used further down.
			SDPanel panel = ((FormDesignerPart)part).KBObject as SDPanel;
			// Compares the current variables with lastVariables, which is passed by ref and comes
			// back updated, and yields the new, same and deleted sets.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variables = (VariablesPart)panel.Variables;
			// Seeds lastEvents from the root node's record; GenerateEvents then updates it by ref.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part)._RootNode).LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// Layout must be generated between StartCollectControls and EndCollectControls,
			// because name lookups during generation fill _sameControls and _deleteControls.
			// GenerateEvents reads those sets next, so this order cannot change.
			string layout = (string)((ISDRootLayoutGenerator)((FormDesignerPart)part)._RootNode).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out uncommentableChunks);
			// Without a subscribed handler, every chunk keeps the text generation gave it.
			if (((FormDesignerPart)part).eh != null)
			{
				UserMethodCustomizationEventArgs args = null;
				foreach (CodeFragment chunk in uncommentableChunks)
				{
					MethodCode method = chunk as MethodCode;
					// Only public methods that carry visibility information are offered to the
					// handler, and whatever UncommentableText the handler leaves replaces the
					// chunk's text.
					if ((method != null) && ((method.TypeOrVisibility != null) && (method.TypeOrVisibility.VisibilityType == MethodVisibilityType_Enum.Public)))
					{
						args = new UserMethodCustomizationEventArgs(method.ClassName, method.MethodName, method.MethodNode, method.TypeOrVisibility);
						((FormDesignerPart)part).eh(part, args);
						method.SetUncommentableText(args.UncommentableText);
					}
				}
			}
			// Chunks are joined in their generated order with no separator, then normalized before
			// escaping.
			StringBuilder events = new StringBuilder();
			foreach (CodeFragment chunk in uncommentableChunks)
			{
				events.Append(chunk.ToString());
			}
			string variablesXml = VariableTransformation.ToXml<KMString>(variables);
			// Conditions are always written as an empty attribute.
			string conditions = "";
			// Attribute values pass through SecurityElement.Escape, so quotes, ampersands and
			// angle brackets in source text cannot break the XML. The layout is appended raw as
			// child markup, so it must already be well-formed or LoadXml throws.
			StringBuilder detail = new StringBuilder();
			detail.Append("<detail variables=\"");
			detail.Append(SecurityElement.Escape(variablesXml));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape(SourceHelper.Normalize(events.ToString())));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			detail.Append(layout);
			detail.Append("</detail>");
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(detail.ToString());
			// The pattern instance is replaced from the built element and then applied back to the
			// object.
			panel.PatternPart.Instance.Deserialize(xmlDocument.DocumentElement, SerializationFormat.Xml);
			PatternInstanceHelper.Apply(((FormDesignerPart)part).KBObject);
			// In a non-interactive process no document refresh is attempted. Otherwise only the
			// first VirtualLayoutPart of the open panel document is refreshed.
			if (System.Environment.UserInteractive)
			{
				IGxDocument openDocument;
				if (((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(panel, out openDocument))
				{
					foreach (IGxDocumentPart item in openDocument.GetDocumentParts())
					{
						if (item.Part is VirtualLayoutPart)
						{
							item.Refresh(true);
							break;
						}
					}
				}
			}
			// If validation fails, the per-run control collections are cleared before throwing,
			// and the messages travel with the exception. On success they are kept.
			OutputMessages messages = new OutputMessages();
			if (!((FormDesignerPart)part).KBObject.Validate(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(Resources.InvalidDesigner_ErrorMessage, ((FormDesignerPart)part).KBObject.Description), messages);
			}
		}

		/// <summary>
		/// Refreshes generator-used properties on every node, then persists the tracking lists.
		/// _lastControls here holds the list EndCollectControls swapped in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in base.GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(this._lastControls);
		}

		/// <summary>
		/// Clears only the per-run collections; _lastControls keeps its value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			this._deleteControls = null;
			this._newControls = null;
			this._sameControls = null;
			this._newLastControls = null;
		}

		/// <summary>
		/// Names still in _lastControls were never matched during generation, because matches are
		/// removed as they are found. Example: last [btnOk, btnCancel] and generation yields btnOk
		/// and grid1. Then btnOk maps to itself in _sameControls, grid1 is new, btnCancel lands in
		/// _deleteControls, and _lastControls becomes [btnOk, grid1].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			this._deleteControls.AddRange(this._lastControls);
			this._lastControls = this._newLastControls;
			this._insideWebFormGenerator = false;
		}

		/// <summary>
		/// Begins a collection run: fresh result sets, the previously generated names as the
		/// baseline, and the flag that lets BeforeReturnGetControlNameFromId record names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			this._deleteControls = new BaseCollection<string>();
			this._newControls = new BaseCollection<string>();
			this._lastControls = this.RootElement.LastGeneratedControls();
			this._sameControls = new Dictionary<string, string>();
			this._newLastControls = new List<string>();
			this._insideWebFormGenerator = true;
		}

		/// <summary>
		/// Matching is by oldName, and _sameControls maps old to new, so a rename counts as the
		/// same control. Every tracked newName also goes into the next baseline.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (this.RuningFormGenerator && (controlDefAtt.PageSupport != PageExistence_Type.None))
			{
				if (this._lastControls.Contains(oldName))
				{
					this._sameControls[oldName] = newName;
					this._lastControls.Remove(oldName);
				}
				else
				{
					this._newControls.Add(newName);
				}
				this._newLastControls.Add(newName);
			}
		}

		// Properties
		private bool RuningFormGenerator
		{
			// True only between StartCollectControls and EndCollectControls.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Depth-first pre-order walk with an explicit stack, starting at the root at depth 0. An
		/// absent root yields an empty string.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				StringBuilder m_Content = new StringBuilder();
				int tabSize = 3;
				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();
				if (this._RootNode != null)
				{
					stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)this._RootNode));
				}
				while (stack.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> tuple = stack.Pop();
					// Non-root nodes get a header of (depth-1)*3 spaces, then "-->", the node's
					// text and ";". At depth 2 that is three spaces before the arrow. Entries end
					// with ";" and no newline is added.
					if (tuple.Item1 > 0)
					{
						string text = new string(' ', (tuple.Item1 - 1) * tabSize);
						string str3 = new string('-', tabSize - 1);
						m_Content.Append(string.Concat(new object[] { text, str3, ">", tuple.Item2, ";" }));
					}
					string str = new string(' ', tuple.Item1 * tabSize);
					PropertiesObject properties = (PropertiesObject)tuple.Item2.Properties;
					foreach (Property property in properties.Properties)
					{
						// Default-valued properties and names in InternalProperties are left out;
						// the rest are written as display name = value, indented depth*3 spaces.
						if (!property.IsDefault && !this.InternalProperties.Contains(property.Name))
						{
							string str4 = properties.GetPropertyDescriptor(property.Name).DisplayName;
							string str5 = properties.GetPropertyValueString(property.Name);
							m_Content.Append(string.Concat(new object[] { str, str4, " = ", str5, ";" }));
						}
					}
					// tuple is a local copy of the popped value, so incrementing it just gives the
					// children depth+1.
					tuple.Item1++;
					// Children are pushed in reverse so they pop, and print, in their original
					// order.
					foreach (BaseDesignerNode node in ((IEnumerable<BaseDesignerNode>)tuple.Item2.ChildNodes).Reverse())
					{
						stack.Push(new ValueTuple<int, BaseDesignerNode>(tuple.Item1, node));
					}
				}
				return m_Content.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Source is read-only; any assignment throws NotSupportedException.
				throw new NotSupportedException();
			}
		}
	}
}
