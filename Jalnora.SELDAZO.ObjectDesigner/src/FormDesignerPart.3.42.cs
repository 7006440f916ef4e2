/*
 * Regenerates an SD panel from a designer node tree and tracks which generated controls carry over
 * between generations. StartCollectControls and EndCollectControls mark a window during layout
 * generation. Inside that window, BeforeReturnGetControlNameFromId sorts each tracked control name
 * as renamed, new or dropped, compared with the names saved from the previous run. OnSaveSDPanel
 * runs the whole sequence: variables, layout with control collection, events, customization of
 * public methods, and then a detail XML element loaded into the panel's pattern instance. Source
 * renders the node tree as indented text.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Collections;
using Artech.Common.Helpers.FileManaging;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Utils;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Artech.Architecture.Common.Entities;
using Artech.Common.Properties;
using Artech.Common.Framework.Properties;
using Artech.Genexus.Common.Converters;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using System.ComponentModel;
using System.Windows.Forms.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.TypeProvider;
using Jalnora.SELDAZO.ObjectDesigner.Intellisense;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        /// <summary>
        /// True only between StartCollectControls and EndCollectControls, which is the only window
        /// in which control names are tracked.
        /// </summary>
        bool RuningFormGenerator
        {
            get
            {
                return _insideWebFormGenerator;
            }
        }

        #region Methods to Update Information of generated items

        /// <summary>
        /// Drops the per-run collections but keeps _lastControls, which by now holds this run's
        /// names to be persisted.
        /// </summary>
        private void ReleaseCollectControls()
        {
            _sameControls = null;
            _newControls = null;
            _deleteControls = null;
            _newLastControls = null;
        }

        /// <summary>
        /// Any names still left in _lastControls were not claimed by a control in this run, so they
        /// are queued for deletion. The names produced in this run then become the baseline for the
        /// next comparison.
        /// </summary>
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        /// <summary>
        /// Must run before the layout is generated, so that reported names are compared with the
        /// previously generated controls loaded from the root node.
        /// </summary>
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
        /// Only controls whose attribute has KeepTrack are counted. For example, if the last run
        /// produced "Grid1" and this run reports old name "Grid1" with new name "Grid2",
        /// _sameControls maps Grid1 to Grid2 and Grid1 leaves _lastControls so it is not deleted.
        /// An old name not seen in the last run puts the new name in _newControls. In both cases
        /// the new name is recorded for the next run.
        /// </summary>
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (RuningFormGenerator && controlDefAtt.KeepTrack)
            {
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

        /// <summary>
        /// Stores this generation's names on the root node. After EndCollectControls, _lastControls
        /// already holds the control names produced by the current run.
        /// </summary>
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode baseDesignerNode in GetNodesCollection(true))
            {
                baseDesignerNode.UpdatePropertiesUsedInGenerator();
            }
            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        #endregion

        #region ISource implementation

        public string Source
		{
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // An empty tree yields an empty string.
                if (_RootNode == null)
                    return string.Empty;
                //indent is fixed = 3 spaces.
                int indent = 3;
                StringBuilder SourceCode = new StringBuilder();
                // Uses an explicit stack for a depth-first walk, where each entry pairs a node
                // with its depth.
                Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();

                stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));

                ValueTuple<int, BaseDesignerNode> elem;
                while (stack.Count() > 0)
                {
                    elem = stack.Pop();
                    // The root gets no header line. With indent 3, a depth-1 node prints
                    // "-->Name;" and its properties indented by three spaces. A depth-2 node
                    // prints "   -->Name;" and its properties indented by six spaces.
                    if (elem.Item1 > 0)
                    {
                        string spacesDec = new string(' ', (elem.Item1 - 1) * indent);
                        string dashes = new string('-', indent - 1);
                        SourceCode.AppendLine(spacesDec + dashes + ">" + elem.Item2.GetName() + ";");
                    }
                    string spaces = new string(' ', elem.Item1 * indent);

                    PropertiesObject properties = elem.Item2.Properties;
                    foreach (Property prop in properties.Properties)
                    {
                        // Skips properties excluded from export and those listed in
                        // InternalProperties. Each remaining property is written as "display name
                        // = value;".
                        if (!NotExportedProperties(prop) && !InternalProperties.Contains(prop.Name))
                        {
                            string pname = spaces + properties.GetPropertyDescriptor(prop.Name).DisplayName;
                            string pvalor = properties.GetPropertyValueString(prop.Name);
                            SourceCode.AppendLine(pname + " = " + pvalor + ";");
                        }
                    }
                    elem.Item1++;
                    // Children are pushed in reverse so they are popped, and printed, in their
                    // original order.
                    foreach (var child in Enumerable.Reverse<BaseDesignerNode>(elem.Item2.Children))
                    {
                        stack.Push(new ValueTuple<int, BaseDesignerNode>(elem.Item1, child));
                    }
                }

                return SourceCode.ToString(); // Source code :)
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
			{
			}
		}

		#endregion

		/// <summary>
		/// Assumes part is a FormDesignerPart whose KBObject is an SDPanel, as the casts below
		/// require. lastVariables and lastEvents bring in the previous run's names and carry out
		/// this run's names.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
            OutputMessages output = new OutputMessages();
            BaseCollection<CodeFragment> condDeclarations;       

            SDPanel sdpanel = ((part as FormDesignerPart).KBObject as SDPanel);
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = (VariablesPart) sdpanel.Parts.Get<VariablesPart>();
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
            ((FormDesignerPart)part).EndCollectControls();

            // Reconciles the existing events source with the variables and controls that were
            // kept, renamed or removed.
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(sdpanel).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
                out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out condDeclarations);

            var localDispatcher = ((FormDesignerPart)part).dm;
            // When a customization handler is attached, each public method is offered to it, and
            // the handler's args.Code replaces that method's code.
            if (localDispatcher != null)
            {
                foreach (CodeFragment fragment in condDeclarations)
                {
                    MethodCode methodCode = fragment as MethodCode;
                    if ((methodCode != null) && (methodCode.MethodDef != null) && (methodCode.MethodDef.Visibility == MethodVisibilityType_Enum.Public))
                    {
                        UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Description, methodCode.MethodNode, methodCode.MethodDef);
                        localDispatcher(part, args);
                        methodCode.Code = args.Code;
                    }
                }
            }

			StringBuilder sourceblocks = new StringBuilder();
            foreach (CodeFragment c in condDeclarations)
            {
                var condp = sourceblocks;
                condp.Append(c.ToString());
            }
			string  VariablesCrypted =  VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			StringBuilder XMLString = new StringBuilder();
			// Each attribute value is escaped with SecurityElement.Escape so quotes, ampersands
			// and angle brackets stay valid inside the quoted attribute. The layout is appended
			// unescaped as child markup.
			XMLString.Append("<detail variables=\"");
			XMLString.Append(SecurityElement.Escape(VariablesCrypted));
			XMLString.Append("\" events=\"");
			XMLString.Append(SecurityElement.Escape(sourceblocks.ToString().Trim()));
			XMLString.Append("\" conditions=\"");
			XMLString.Append(SecurityElement.Escape(conditions));
			XMLString.Append("\" rules=\"");
			var rulesPart = sdpanel.Parts.Get<VirtualRulesPart>();
			XMLString.Append(SecurityElement.Escape(rulesPart.Source));
			XMLString.Append("\">");
			XMLString.Append(layout);
			XMLString.Append("</detail>");
			XmlDocument XMLDoc = new XmlDocument();
			// Parsing throws an XmlException if the combined markup, including the layout, is not
			// well-formed.
			XMLDoc.InnerXml = XMLString.ToString()	;
			// The pattern instance is rebuilt from the detail element, and the panel is marked
			// dirty so the change is saved.
			sdpanel.PatternPart.Instance.LoadFrom(XMLDoc.DocumentElement, SerializationFormat.DynamicXml);
			sdpanel.SetDirty();

			// If the panel is open in the editor, only the first layout document part is refreshed
			// so it shows the regenerated layout.
			if (UIServices.IsUIAvailable)
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument(sdpanel, out document))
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
			}

            // On success the method returns with the collections still held. Otherwise it releases
            // the per-run collections and throws a ValidationException that names the panel and
            // carries the output messages.
            if (WriteValidMessages(sdpanel, output))
				return;
			((FormDesignerPart)part).ReleaseCollectControls();
			throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(Messages.GeneratorHasErrorsNotePropertyList, sdpanel.FullName), output);
		}
	}
}
