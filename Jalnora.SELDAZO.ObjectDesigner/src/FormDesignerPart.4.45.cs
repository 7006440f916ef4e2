/*
 * Writes the designer's state back into an SD panel and renders the designer node tree as indented
 * text. A save generates variables first, then the layout, then the events. The layout is
 * generated between StartCollectControls and EndCollectControls, and during that window
 * BeforeReturnGetControlNameFromId sorts each control name against the previously generated list.
 * Event generation then uses those reused and deleted control sets, so the three steps must run in
 * this order. The combined result is packed into a detail XML element, deserialized into the
 * panel's pattern instance, and validated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Common.Serialization;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Actions;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Refactor;
using Jalnora.SELDAZO.Common.Refactor.Commit;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", 
		Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// The part argument is always treated as a FormDesignerPart. The method returns normally
		/// only when the panel validates; otherwise it clears the control collections and throws a
		/// ValidationException that carries the collected messages.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
                                                          out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
                                                          out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
                                                          out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
			SDPanel SDPanelObject = ((FormDesignerPart)part).KBObject as SDPanel;

			// The generator updates lastVariables by reference and fills the same and deleted
			// variable sets used by GenerateEvents below.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = SDPanelObject.Variables;
			// The previous event names are read before GenerateEvents, which takes lastEvents by
			// reference.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// Control names are sorted only while the collecting flag is set, so this call must
			// stay between Start and End for _sameControls and _deleteControls to be filled.
			string newControls = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateVirtualLayout();
			((FormDesignerPart)part).EndCollectControls();

            //Save Events
            BaseCollection<CodeFragment> fragments;
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, 
							sameVariables, deleteVariables, 
							((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
                                                        out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out fragments);

			// Only method fragments whose definition has CSharp visibility are passed to dm. Each
			// such fragment's code is then replaced by whatever Args.Code holds after the call.
			if (((FormDesignerPart)part).dm != null)
			{
				foreach (CodeFragment fragment in fragments)
				{
					if (fragment is MethodCode)
					{
						MethodCode code = (MethodCode)fragment;
						if (code.DefAttribute != null && code.DefAttribute.Visibility == MethodVisibilityType_Enum.CSharp)
						{
							UserMethodCustomizationArgs Args = new UserMethodCustomizationArgs(code.Name, code.Code, code.Node, code.DefAttribute);
							((FormDesignerPart)part).dm(part, Args);
							code.Code = Args.Code;
						}
					}
				}
			}

			StringBuilder events = new StringBuilder();
			// All fragments, whether changed or not, are written in order, one per line; the whole
			// text is trimmed once when embedded.
			foreach (CodeFragment fragment in fragments)
			{
				events.AppendLine(fragment.ToString());
			}

			string ss = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			// Variables, events, conditions and rules each go through XmlUtil.X2s as attribute
			// values, while the generated controls markup is appended unchanged as the element's
			// content.
			StringBuilder detailData = new StringBuilder();
            detailData.Append("<detail variables=\"");
			detailData.Append(XmlUtil.X2s(ss));
			detailData.Append("\" events=\"");
			detailData.Append(XmlUtil.X2s(events.ToString().Trim()));
			detailData.Append("\" conditions=\"");
			detailData.Append(XmlUtil.X2s(conditions));
			detailData.Append("\" rules=\"");
			detailData.Append(XmlUtil.X2s(((KBPartCollection<KBObject, KBObjectPart>)SDPanelObject.Parts).Get<VirtualRulesPart>().Source));
			detailData.Append("\">");
			detailData.Append(newControls);
			detailData.Append("</detail>");

			// LoadXml parses the assembled string first, so malformed markup throws an
			// XmlException before the pattern instance is changed.
			XmlDocument detail = new System.Xml.XmlDocument();
			detail.LoadXml(detailData.ToString());
			SDPanelObject.PatternPart.Instance.Deserialize(detail.OuterXml, SerializationFormat.Xml);
			((FormDesignerPart)part).KBObject.SetDirty();

			// When the panel is open in an editor, only the first VirtualLayoutPart document part
			// is marked as modified.
			if (UIServices.DocumentManager.IsOpenDocument(SDPanelObject, out IGxDocument document))
			{
				foreach (IGxDocumentPart docpart in document.GetDocumentParts())
				{
					if (docpart.Part is VirtualLayoutPart)
					{
						docpart.MarkAsModified(true);
						break;
					}
				}
			}

			OutputMessages output = new OutputMessages();
			if (((FormDesignerPart)part).KBObject.Validate(output))
				return;

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format(Localization.GetUserMessage("FormDesignerPart_InternalErrorOnSave"), ((FormDesignerPart)part).KBObject.QualifiedName), output);
		}
		/// <summary>
		/// True only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._insideWebFormGenerator;
			}

		}
		/// <summary>
		/// Records this run's variables, events and control names on the root element so the next
		/// save can compare against them. After EndCollectControls, _lastControls holds the names
		/// produced in this run.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
                node.UpdatePropertiesUsedInGenerator();

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(this._lastControls);
        }
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// With no root node the text is empty.
				if (this._RootNode != null)
				{
					int space = 3;
					StringBuilder source = new StringBuilder();
					// Walks the tree depth-first with an explicit stack, which avoids recursion on
					// deep trees.
					Stack<Tuple<int, BaseDesignerNode>> stack = new Stack<Tuple<int, BaseDesignerNode>>();

					stack.Push(new Tuple<int, BaseDesignerNode>(0, (BaseDesignerNode)this._RootNode));
					string spaceText;
					string spaceTextProps;
					int level;

					while (stack.Count > 0)
					{
						Tuple<int, BaseDesignerNode> item = stack.Pop();
						level = item.Item1;

						// The root emits no name line. A level 1 node emits "-->Name;" and a level
						// 2 node emits three spaces followed by "-->Name;". Property lines are
						// indented by level times three spaces.
						if (level > 0)
						{
							spaceText = new string(' ', (level - 1) * space);
							spaceTextProps = new string('-', space - 1);
							source.Append($"{spaceText}{spaceTextProps}>{item.Item2.Name};{Environment.NewLine}");
						}

						string spaceTextProperty = new string(' ', level * space);
						foreach (Property property in item.Item2.Properties.Properties)
						{
							// Only non-default properties that are not listed in
							// InternalProperties appear, each shown under its display name.
							if (!property.IsDefaultValue && !InternalProperties.Contains(property.Name))
							{
								string name = item.Item2.Properties.GetPropertyDescriptor(property.Name).DisplayName;
								string value = item.Item2.Properties.GetPropertyValueString(property.Name);
								source.Append($"{spaceTextProperty}{name} = {value};{Environment.NewLine}");
							}
						}

						// Children are pushed in reverse order so that they pop, and print, in
						// their original order.
						foreach (BaseDesignerNode node in item.Item2.ChildNodes.Cast<BaseDesignerNode>().Reverse())
						{
							stack.Push(new Tuple<int, BaseDesignerNode>(level + 1, node));
						}
					}

					return source.ToString();
				}
				return String.Empty;
			} 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The text is read-only; any assignment throws.
				throw new NotSupportedException();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void StartCollectControls()
        {
            this._sameControls = new Dictionary<string, string>();
            this._newLastControls = new List<string>();
			this._deleteControls = new BaseCollection<string>();
			this._insideWebFormGenerator = true;
			this._newControls = new BaseCollection<string>();
			// The previous run's names are loaded here, and matched names are removed from this
			// list during generation.
			this._lastControls = this.RootElement.LastGeneratedControls();
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void EndCollectControls()
        {
			this._insideWebFormGenerator = false;
			// Names left unmatched are treated as deleted. For example, with a previous list of
			// {A, B} and a run that yields A and C: same is {A→A}, new is {C}, deleted is {B}, and
			// the stored list becomes {A, C}.
			this._deleteControls.AddRange(this._lastControls);
			this._lastControls = this._newLastControls;
      }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void ReleaseCollectControls()
        {
			// Only the working sets are cleared; _lastControls is kept.
			this._newControls = null;
            this._sameControls = null;
            this._deleteControls = null;
            this._newLastControls = null;
        }


		[MethodImpl(MethodImplOptions.NoInlining)] 
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
			// Names are ignored outside layout generation and for controls whose visibility is
			// None.
			if (!this.RuningFormGenerator)
			{
				return;
			}
			if (controlDefAtt.Visibility == ControlVisibilityType_Enum.None)
			{
				return;
			}

			// A match on the old name records the rename and removes the name from the pending
			// list, which keeps it out of _deleteControls when EndCollectControls runs.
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

}
