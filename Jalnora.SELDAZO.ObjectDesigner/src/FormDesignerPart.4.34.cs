/*
 * Saves a SD panel from the designer tree and renders that tree as text. OnSaveSDPanel diffs
 * variables, controls and events against what was generated last time, builds a detail XML
 * document from the variables, events, rules and rendered layout, saves the model's interactive
 * elements with it, then validates. Control names are gathered only between StartCollectControls
 * and EndCollectControls: the layout render calls BeforeReturnGetControlNameFromId, which sorts
 * each name into same, new or deleted sets that GenerateEvents then reads.
 * UpdateInformationOfGeneratedItems stores the resulting baselines on the root element for the
 * next save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Helpers.TypeConverter;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.WinformsUI;
using Artech.Udm.Framework.Models;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		
		#region CollapsedNodesCode

        /// <summary>
        /// Static over an untyped part that is cast to FormDesignerPart on every use. The out
        /// parameters receive the variable and method diffs, and lastVariables is updated by
        /// reference during variable generation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, 
                                                    out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, 
                                                    out BaseCollection<MethodCode> newMethods,out BaseCollection<MethodCode> deleteMethods, 
                                                    out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            BaseCollection<CodeFragment> code;
            var sdpanel = ((FormDesignerPart)part).KBObject as SDPanel;
            
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            VariablesPart variables = (VariablesPart)sdpanel.Variables;

            // Seeded from the root node's stored list and passed by reference to GenerateEvents,
            // so the caller gets the updated list.
            lastEvents = (((FormDesignerPart)part).RootNode as BaseDesignerRootNode).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // The render must sit between StartCollectControls and EndCollectControls, because
            // only while the generator flag is set does BeforeReturnGetControlNameFromId fill the
            // control sets.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootNode).WinformsDetail();
            ((FormDesignerPart)part).EndCollectControls();

            // Reads _sameControls and _deleteControls, which are complete only after
            // EndCollectControls has moved the unmatched previous names into the delete set.
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables,
                                            ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
                                            out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out code);

            // When dm is set, every generated method whose MethodDefAttribute has
            // GeneratedCondition NotSpecified is passed to it, and the returned Definition
            // replaces the method's default definition. Fragments that are not methods, or that
            // have no such attribute, are left as they are.
            if (((FormDesignerPart)part).dm != null)
            {
                foreach (CodeFragment fragment in code)
                {
                    if (!(fragment is MethodCode))
                        continue;

                    MethodCode method = (MethodCode)fragment;
                    var methodAttributes = method.GetMetadataOfType<MethodDefAttribute>();
                    if (methodAttributes == null)
                        continue;

                    if (methodAttributes.GeneratedCondition != MethodVisibilityType_Enum.NotSpecified)
                        continue;

                    var args = new UserMethodCustomizationArgs(method.Name, method.DefaultDefinition, method.MethodNode, methodAttributes);
                    ((FormDesignerPart)part).dm(part, args);
                    method.DefaultDefinition = args.Definition;
                }
            }

            // Each fragment goes on its own line, after any customization above has been applied.
            StringBuilder code2 = new StringBuilder();
            foreach(CodeFragment fragment in code)
            {
                code2.AppendLine(fragment.ToString());
            }

            string vari = VariableTransformation.ToXml<KMString>(variables);

			// The conditions attribute is always written empty here.
			string condition = "";
            string rules = ((KBPartCollection<KBObject, KBObjectPart>)sdpanel.Parts).Get<VirtualRulesPart>().Source;
            string events = code2.ToString();

            var doc = new XmlDocument();
            var sb = new StringBuilder();
            // SecurityElement.Escape replaces XML special characters, so each text can sit inside
            // a double-quoted attribute. The layout is appended unescaped, so it must already be
            // well-formed XML or LoadXml throws.
            sb.Append(string.Format(@"<detail variables=""{0}"" events=""{1}"" conditions=""{2}"" rules=""{3}"">",
                SecurityElement.Escape(vari), SecurityElement.Escape(events), SecurityElement.Escape(condition), SecurityElement.Escape(rules)));
            sb.Append(layout);
            sb.Append("</detail>");

            doc.LoadXml(sb.ToString());
            
            var iepanelCollection = sdpanel.KBModel.GetPartCollection<xpz_InteractiveElements, xpz_InteractiveElement>();
            iepanelCollection.Save(doc.DocumentElement, SerializationFormat.IntendedFormat);

            ((FormDesignerPart)part).KBObject.SetDirty();

            IGxDocument document;
            // Only when the UI is running and the panel is open: the first VirtualLayoutPart
            // document part is refreshed, and the loop stops after it.
            if (UIServices.IsUIEnabled && UIServices.DocumentManager.IsOpenDocument(sdpanel, out document))
            {
                foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                {
                    if (documentPart.Part is VirtualLayoutPart)
                    {
                        documentPart.Refresh(true);
                        break;
                    }
                }
            }

            OutputMessages messages = new OutputMessages();
            // On failure the collected control sets are cleared and a ValidationException carries
            // the messages.
            if (!((FormDesignerPart)part).KBObject.Validate(messages))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Properties.Resources.ValidationFailed, ((FormDesignerPart)part).KBObject.Name), messages);
            }
        }

        /// <summary>
        /// Call after a save so that _lastControls holds the names rendered in that save. Every
        /// node first refreshes its generator-related properties, then the three baselines are
        /// stored on the root element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems (List<string> lastVariables,List<string> lastEvents)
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
        /// Drops the per-save collections; it leaves _lastControls and the generator flag as they
        /// are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
        {
            _newLastControls = null;
            _sameControls = null;
            _deleteControls = null;
            _newControls = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndCollectControls()
        {
            if (RuningFormGenerator)
            {
                // Ends the window in which control names are recorded.
                _insideWebFormGenerator = false;
            }

            // Matched names were removed from _lastControls during the render, so what remains was
            // not rendered this time. Example: previous {A, B}, render sees A renamed A2 plus new
            // C: same {A→A2}, new {C}, delete {B}, new baseline [A2, C].
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        private bool RuningFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator; }
        }

        #region ISource Members
		/// <summary>
		/// Depth-first, pre-order text dump of the designer tree. The root writes only its
		/// properties; a node at depth d writes (d-1)*3 spaces, then "--&gt;", then its name, and
		/// its properties are indented d*3 spaces. Example: a grandchild line is "   --&gt;Name;"
		/// and its properties start after six spaces.
		/// </summary>
		public string Source
		{
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get
			{
				StringBuilder sb = new StringBuilder();
				Stack<(int depth, BaseDesignerNode node)> sNodes = new Stack<(int, BaseDesignerNode)>();

				if (_RootNode != null)
				{
					sNodes.Push((0, (BaseDesignerNode)_RootNode));

					while (sNodes.Count > 0)
					{
						var currentNode = sNodes.Pop();

						// Width of one indentation level, not the node's depth.
						int depth = 3;

						if (currentNode.depth > 0)
						{
							string indent = new string(' ', (currentNode.depth - 1) * depth);
							string internalIndent = new string('-', depth - 1);
							sb.AppendLine(indent + internalIndent + ">" + currentNode.node.Name + ";");
						}

						string propertyIndent = new string(' ', currentNode.depth * depth);
						PropertiesObject nodeProperties = currentNode.node.PropertiesObject;
						foreach (Property property in nodeProperties.Properties)
						{
							// Only properties with non-default values and not listed in
							// InternalProperties are written, shown by their display name.
							if (property.IsDefault)
								continue;
							if (InternalProperties.Contains(property.Name))
								continue;

							string nameProp = nodeProperties.GetPropertyDescriptor(property.Name).DisplayName;
							string value = nodeProperties.GetPropertyValueString(property.Name);
							sb.AppendLine(propertyIndent + nameProp + " = " + value + ";");
						}

						// Children are pushed in reverse, so the stack pops them in their original
						// order.
						foreach (var childNode in Enumerable.Reverse<BaseDesignerNode>(currentNode.node.ChildNodes))
						{
							sNodes.Push((currentNode.depth + 1, childNode));
						}
					}
				}
			    return sb.ToString();
            }
			// The text is derived from the tree, so assigning it is rejected with
			// NotSupportedException.
			[MethodImpl(MethodImplOptions.NoInlining)]set { throw new NotSupportedException(); }
		}
		#endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            // Sets the flag that BeforeReturnGetControlNameFromId checks and starts empty sets,
            // using the root element's stored control names as the baseline to match against.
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
            // Outside a collection window, or for controls of type None, nothing is recorded.
            if (!RuningFormGenerator)
                return;

            if (controlDefAtt.ControlType == ControlType_Enum.None)
                return;

            // A name found in the baseline maps old to new and leaves the baseline, so
            // EndCollectControls will not delete it. A repeated old name is no longer there on its
            // second call and counts as new.
            if (_lastControls.Contains(oldName))
            {
                _sameControls[oldName] = newName;
                _lastControls.Remove(oldName);
            }
            else
            {
                _newControls.Add(newName);
            }
            // Every recorded name, matched or new, joins the next baseline.
            _newLastControls.Add(newName);
        }
	}
	#endregion
}
