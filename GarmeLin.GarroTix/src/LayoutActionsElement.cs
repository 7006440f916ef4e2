/*
 * Places a grid's actions into one named slot of a layout definition and stores the settings for
 * doing so. LoadFrom and SaveTo move two settings, the slot name and whether to include all
 * instance actions, to and from a "LayoutActions" pattern element. Each setting has a flag saying
 * whether it still holds its default, so SaveTo writes only values that were set explicitly.
 * During layout generation, AddControlsToTransformationMap registers the slot table's control
 * name, and the two ApplyTransformation methods fill matching table nodes with markup built from
 * the actions of Parent.Parent. The code expects Parent.Parent to be an IGridElement.
 */
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using LanviRa.Utils.UI;
using Artech.Genexus.Common.Properties;

namespace GarmeLin.GarroTix
{
	public partial class LayoutActionsElement : IDynamicLayoutContentNode, IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Holds "&lt;Unknown&gt;" until LoadFrom copies the source element's name.
		/// </summary>
		protected string m_ElementName;
		private string m_LayoutSlotName;
		/// <summary>
		/// Stays true until the setter or LoadFrom marks the value as explicit; SaveTo skips
		/// attributes whose flag is true.
		/// </summary>
		private bool m_IsLayoutSlotNameDefault;
		private bool m_IncludeAllInstanceActions;
		private bool m_IsIncludeAllInstanceActionsDefault;
		private LayoutContentElement m_Parent;
		private string m_InternalPath;

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// The layout must have a child whose InternalName equals LayoutSlotName, and that
			// child must be a LayoutDefinitionActionsNode, or the cast or the next line throws.
			LayoutDefinitionActionsNode actDef = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// Parent Code "Grid1" and slot "Actions" give "Grid1_Actions", the same name
			// ApplyTransformation writes as the table id.
			controlNameMap[actDef.GetControlNameFromId("AttributesTable")] = GetActionsTableControlName();
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionsNode actDef = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// A null result leaves matching table nodes unchanged; this happens when the grid has
			// no actions or IncludeAllInstanceActions is false.
			string newActionsTable = this.GenerateActionsTableAbstractWebForm(actDef);
			if (!string.IsNullOrEmpty(newActionsTable))
			{
				foreach (XmlNode tableNode in xml.SelectNodes(actDef.AttributesTableXpathSearchExpression))
				{
					// Every node matched by the slot's XPath gets the same id, and its old content
					// is replaced, not appended to.
					WebLayoutHelper.SetProperty(tableNode, "id", GetActionsTableControlName());
					tableNode.InnerXml = newActionsTable;
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// GetChildrenByType skips same-named children of other types rather than failing a
			// cast, but actDef is still null when no actions node has this name.
			LayoutDefinitionActionsNode actDef = layoutNode.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(n => n.InternalName == LayoutSlotName);

			string newActionsTable = this.GenerateActionsTableHTMLWebForm(actDef);
			if (!string.IsNullOrEmpty(newActionsTable))
			{
				foreach (XmlNode tableNode in htmlForm.SelectNodes(actDef.AttributesTableHTMLXpathSearchExpression))
				{
					// The HTML form names the table through "controlName" where the abstract form
					// uses "id".
					WebLayoutHelper.SetProperty(tableNode, "controlName", GetActionsTableControlName());
					tableNode.InnerXml = newActionsTable;
				}
			}
		}

		/// <summary>
		/// Builds one row and cell that wrap an inner flex table with centred items, whose single
		/// row holds one cell per action.
		/// </summary>
		private string GenerateActionsTableAbstractWebForm(LayoutDefinitionActionsNode actDef)
		{
			ActionsElement actions = (this.Parent.Parent as IGridElement).Actions;
			if (actions != null && IncludeAllInstanceActions)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginFlexTable(GetActionsInnerTableControlName(), "LanviRaTableActionsLeftContainer", FlexClassThemeStyle.AlignItems_Enum.Center, null));
				sb.Append(WebLayoutHelper.BeginTableRow());

				// Only image and text actions are placed; every other kind from
				// GetGridActionHelpers(true) is dropped.
				foreach (GridAction action in actions.GetGridActionHelpers(true).Where(a => a is GridImageAction || a is GridTextAction).OfType<GridAction>())
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					action.AppendActionAbstractWebFormForLayoutGrid(sb, actDef);
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				return sb.ToString();
			}

			return null;
		}


		/// <summary>
		/// Unlike the abstract form, there is no inner table and no per-action cell: all actions
		/// are appended into a single TD.
		/// </summary>
		private string GenerateActionsTableHTMLWebForm(LayoutDefinitionActionsNode actDef)
		{
			ActionsElement actions = (this.Parent.Parent as IGridElement).Actions;
			if (actions != null && IncludeAllInstanceActions)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("<TR>");
				sb.Append("<TD>");

				foreach (GridAction action in actions.GetGridActionHelpers(true).Where(a => a is GridImageAction || a is GridTextAction).OfType<GridAction>())
				{
					action.AppendActionHTMLWebFormForLayoutGrid(sb, actDef);
				}

				sb.Append("</TD>");
				sb.Append("</TR>");

				return sb.ToString();
			}

			return null;
		}

		private string GetActionsInnerTableControlName()
		{
			// For example "Grid1_Actions_Inner"; adding the char '_' to a string yields a string.
			return this.Parent.Code + '_' + this.LayoutSlotName + "_Inner";
		}
		private string GetActionsTableControlName()
		{
			return this.Parent.Code + '_' + this.LayoutSlotName;
		}
	}

	public partial class LayoutActionsElement
	{
		public LayoutActionsElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			// A new or reloaded element includes all instance actions by default and has an empty
			// slot name.
			this.m_ElementName = "<Unknown>";
			this.m_LayoutSlotName = "";
			this.m_IsLayoutSlotNameDefault = true;
			this.m_IncludeAllInstanceActions = true;
			this.m_IsIncludeAllInstanceActionsDefault = true;
		}

		public GarroTixInstance Instance
		{
			// A null Parent throws here, whereas the IK2B version below returns null through the
			// null-conditional operator.
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// This method returns the same value as the Instance property,
		/// but casted to the specified type.
		/// </summary>
		/// <typeparam name="TData">
		/// The type to which the element instance must be cast.
		/// </typeparam>
		/// <returns>
		/// The element instance casted to the specified type.
		/// </returns>
		public TData GetInstance<TData>() where TData : class
		{
			// Casting through object lets any reference type be requested; a type that does not
			// match throws InvalidCastException at run time.
			return (TData)(object)this.Instance;
		}

		public LayoutContentElement Parent
		{
			get { return this.m_Parent; }
			internal set
			{
				this.m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string LayoutSlotName
		{
			get
			{
				return this.m_LayoutSlotName;
			}
			set
			{
				this.m_LayoutSlotName = value;
				// Any assignment, even of the current value, marks the value explicit, so SaveTo
				// will write it.
				this.m_IsLayoutSlotNameDefault = false;

			}
		}
		public bool IncludeAllInstanceActions
		{
			get
			{
				return this.m_IncludeAllInstanceActions;
			}
			set
			{
				this.m_IncludeAllInstanceActions = value;
				this.m_IsIncludeAllInstanceActionsDefault = false;

			}
		}

		public string InternalPath { get => m_InternalPath; internal set => m_InternalPath = value; }

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			// InternalPath is copied before the type check, so it changes even when the check then
			// throws.
			InternalPath = element.InternalPath;

			if (element.Type != "LayoutActions")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LayoutActions"));
			}

			// Resets every field first so nothing from an earlier load survives.
			this.Initialize();

			m_ElementName = element.Name;
			m_LayoutSlotName = element.Attributes.GetPropertyValue<string>("layoutSlotName");
			// The default flags are read back so that a later SaveTo writes only the attributes
			// that were explicit in the source.
			m_IsLayoutSlotNameDefault = element.Attributes.IsPropertyDefault("layoutSlotName");
			m_IncludeAllInstanceActions = element.Attributes.GetPropertyValue<bool>("includeAllInstanceActions");
			m_IsIncludeAllInstanceActionsDefault = element.Attributes.IsPropertyDefault("includeAllInstanceActions");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "LayoutActions")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LayoutActions"));
			}

			element.Initialize();
			// This flag is set around the attribute writes and reset at the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "layoutSlotName", m_LayoutSlotName, m_IsLayoutSlotNameDefault);
			SaveAttribute(element, "includeAllInstanceActions", m_IncludeAllInstanceActions, m_IsIncludeAllInstanceActionsDefault);

			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Default or null values are not written, so the element keeps its own default for
			// them.
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		public LayoutActionsElement Clone()
		{
			// Copying through the setters marks both values explicit in the clone even when they
			// were defaults here; ElementName, Parent and InternalPath are not copied.
			LayoutActionsElement clone = new LayoutActionsElement();
			clone.LayoutSlotName = this.LayoutSlotName;
			clone.IncludeAllInstanceActions = this.IncludeAllInstanceActions;

			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		internal object GetElement(List<string> path)
		{
			// This element has no children, so only an empty path resolves; any other path throws,
			// naming its first segment.
			if (path.Count == 0)
			{
				return this;
			}

			string element = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", element, this.GetType()));
		}

		public override string ToString()
		{
			// Fixed display text that does not depend on the slot or element name.
			return "Actions";
		}
	}
}
