/*
 * Regenerates an SD panel's variables, events and layout from the designer node tree and writes
 * them back into the panel's pattern instance as one detail XML element, then refreshes an open
 * layout editor and validates the object. Control names are tracked in a bracket of calls:
 * StartCollectControls loads the names from the previous generation, and while layout source is
 * built BeforeReturnGetControlNameFromId sorts each reported control into renamed or new.
 * EndCollectControls then marks unreported names as deleted and makes the new list current. Source
 * flattens the node tree into indented name and property text.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part,
			ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
        {
			BaseCollection<CodeFragment> methods;
			SDPanel sdpanel = ((FormDesignerPart)part).KBObject as SDPanel;

			string varSource;

			string temp;
			string conditions;
			StringBuilder methodSource;
			StringBuilder detailSource;
			XmlDocument document;

			OutputMessages messages;

			IGxDocument documento;

			// Variables are compared with lastVariables to produce new, kept and deleted lists;
			// lastVariables is passed by ref, so it may come back changed.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart variablesPart = sdpanel.Parts.Get<VariablesPart>();

			// lastEvents starts as the root node's record of the previous run and is passed by ref
			// into GenerateEvents.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();

			// Reading the layout source must sit between StartCollectControls and
			// EndCollectControls, because control names are sorted into the collect lists only
			// while _insideWebFormGenerator is true.
			temp = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).Source;

			((FormDesignerPart)part).EndCollectControls();

			#region Generate Events

			// Uses the kept and deleted variables and controls to split methods into new, deleted
			// and replaced lists; methods receives every fragment that is later written to the
			// events attribute.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out methods);

			#endregion

			// When dm is set, each public method with a DefAttribute goes through it, and the code
			// it hands back replaces the method's code before serialization.
			if (((FormDesignerPart)part).dm != null)
			{
				foreach (CodeFragment method in methods)
				{
					MethodCode methodCode = method as MethodCode;
					if (methodCode == null || methodCode.DefAttribute == null)
					{
						continue;
					}

					if (methodCode.DefAttribute.Visibility != MethodVisibilityType_Enum.Public)
					{
						continue;
					}

					UserMethodCustomizationArgs methodCustomizationArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Code, methodCode.Def, methodCode.DefAttribute);
					((FormDesignerPart)part).dm.Invoke(part, methodCustomizationArgs);

					methodCode.Code = methodCustomizationArgs.Code;
				}
			}

			#region SD XML

			methodSource = new StringBuilder();

			foreach (CodeFragment codeFragment in methods)
			{
				methodSource.Append(codeFragment.ToString());
			}

			varSource = VariableTransformation.ToXml<KMString>(variablesPart);

			conditions = "";

			detailSource = new StringBuilder();

			// Variables, events and rules are attribute values, so SecurityElement.Escape keeps
			// quotes, ampersands and angle brackets in code from breaking the XML; temp is added
			// unescaped as element content, so it must already be well-formed or LoadXml throws.
			detailSource.Append("<detail variables=\"");
			detailSource.Append(SecurityElement.Escape(varSource));

			detailSource.Append("\" events=\"");
			detailSource.Append(SecurityElement.Escape(methodSource.ToString().Trim()));

			detailSource.Append("\" conditions=\"");
			detailSource.Append(SecurityElement.Escape(conditions));

			detailSource.Append("\" rules=\"");
			detailSource.Append(SecurityElement.Escape(sdpanel.Parts.Get<VirtualRulesPart>().Source));
			detailSource.Append("\">");

			detailSource.Append(temp);
			detailSource.Append("</detail>");

			document = new XmlDocument();
			document.LoadXml(detailSource.ToString());

			sdpanel.PatternPart.Instance.Deserialize(document.DocumentElement, SerializationFormat.Xml);

			#endregion

			((FormDesignerPart)part).KBObject.SetDirty();

			// Only the first VirtualLayoutPart of an already open document is refreshed, and only
			// when UI services are initialized.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sdpanel, out documento))
			{
				foreach (IGxDocumentPart documentPart in documento.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.Refresh(true);
						break;
					}
				}
			}

			messages = new OutputMessages();

			// On failed validation the collect lists are cleared before throwing; _lastControls is
			// kept, since ReleaseCollectControls does not touch it.
			if (!((FormDesignerPart)part).KBObject.Validate(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(LanviRa.Resources.Messages.OD_ErrorInKB + ((FormDesignerPart)part).KBObject.Name, messages);
			}
		}


		// <summary>
		// Actualiza la información de los objetos generados de la última generación realizada, NO de todas.
		// </summary>
		// <param name="lastVariables"></param>
		// <param name="lastEvents"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Stores this run's variables, events and control names on the root node, so the next
			// generation compares against them; _lastControls here is the list EndCollectControls
			// made current.
			foreach (BaseDesignerNode elemento in GetNodesCollection(true))
			{
				elemento.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_sameControls = null;
			_deleteControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			// Names still in _lastControls were never reported by generation, because matched
			// names are removed as they arrive. Example: last {A,B}; A is renamed to A2 and C is
			// new, giving same {A→A2}, new list {A2,C} and deleted {B}.
			_deleteControls.AddRange(_lastControls);

			_insideWebFormGenerator = false;

			_lastControls = _newLastControls;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;

			_newControls = new BaseCollection<string>();
			_newLastControls = new List<string>();

			_sameControls = new Dictionary<string, string>();
			_deleteControls = new BaseCollection<string>();

			// Names from the previous generation; BeforeReturnGetControlNameFromId removes each
			// one it matches.
			_lastControls = RootElement.LastGeneratedControls();
		}


		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._insideWebFormGenerator;
			}
		}

		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_RootNode == null)
				{
					return "";
				}
				// With step 3, a level 2 node prints "   -->Name;" and its properties are indented
				// six spaces; the root's name is not printed and its properties have no indent.
				int step = 3;

                string margin;
                string arrow;
                string xmlMargin;

                StringBuilder xmlBuilder;
                Stack<(int level, BaseDesignerNode node)> stack;
                (int level, BaseDesignerNode node) node;
                PropertiesObject properties;

                xmlBuilder = new StringBuilder();
                stack = new Stack<(int level, BaseDesignerNode node)>();

                // An explicit stack gives a depth-first pre-order walk; children are pushed in
                // reverse so they pop in their original order.
                stack.Push((0, this._RootNode));
				while (stack.Count > 0)
				{
					node = stack.Pop();

					if (node.level > 0)
					{
						margin = new string(' ', (node.level - 1) * step);
						arrow = new string('-', step - 1);
						xmlBuilder.Append(margin + arrow + ">" + node.node.Name + ";");
					}

					xmlMargin = new string(' ', node.level * step);

					properties = (PropertiesObject)node.node.Properties;
					foreach (Property property in properties.Properties)
					{
						// Properties left at their default and names in InternalProperties are
						// left out of the text.
						if (property.IsDefault)
						{
							continue;
						}
						if (InternalProperties.Contains(property.Name))
						{
							continue;
						}
						string propertyName = properties.GetPropertyDescriptor(property.Name).DisplayName;
						string propertyValue = properties.GetPropertyValueString(property.Name);
						xmlBuilder.Append(xmlMargin + propertyName + " = " + propertyValue + ";");
					}
					// node is a local tuple, so raising its level only sets the level given to its
					// children.
					node.level++;

					foreach (BaseDesignerNode children in node.node.Children.AsEnumerable().Reverse())
					{
						stack.Push((node.level, children));
					}
				}

				return xmlBuilder.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{

			// Only applies while form generation runs and only to controls whose Flags are
			// nonzero.
			if (RuningFormGenerator && controlDefAtt.Flags != 0)
			{
				// A previously known name is recorded as renamed to newName and taken out of
				// _lastControls so EndCollectControls won't mark it deleted; either way newName
				// joins the next run's list.
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
					_newLastControls.Add(newName);
				}
				else
				{
					_newControls.Add(newName);
					_newLastControls.Add(newName);
				}
			}
		}
	}
}
