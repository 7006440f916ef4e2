/*
 * Models the columns container of a grid node in a web panel designer tree. Its paging, scrollbar,
 * runtime column selection and conditional row class settings are stored in the base property bag,
 * and their defaults and visibility are resolved here. The set of child node types it accepts
 * depends on its parent grid and grandparent. InferGridContentFromAttributes turns candidate
 * attributes into SDT-field, variable or attribute children. GetWebForm and GetAbstractWebForm
 * join the output of each child in child order. The IGridElementContent members describe the
 * grid's view using the parent grid's internal name, so the node expects a GridNode parent.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using LanviRa.Resources;

using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Data;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[NodeDefinition("Columns", false,
			@"LanviRa.Resources.Icons, Columns",
			typeof(LanviRa.Resources.Icons),
			ChildrenOrdered = false,
			InternalNameVisible = true)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, Jalnora.SELDAZO.Common.IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses
	{
	

		#region Node Properties

		/// <summary>
		/// Stored under the key "Page". GetDefaultValue and IsVisibleProperty below pass this key
		/// to ContentPagePropertiesBasicFunctions, together with PagingMode, ScrollBar and
		/// PageOptions.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get 
			{
				return base.GetPropertyValue<int>("Page");
			}
			set 
			{ 
				base.SetPropertyValue("Page", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("Page")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public PagingMode PagingMode
		{
			get 
			{
				return base.GetPropertyValue<PagingMode>("PagingMode");
			}
			set 
			{ 
				base.SetPropertyValue("PagingMode", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public LanviRa.Resources.ScrollBar ScrollBar
		{
			get 
			{
				return base.GetPropertyValue<LanviRa.Resources.ScrollBar>("ScrollBar");
			}
			set 
			{ 
				base.SetPropertyValue("ScrollBar", value);
			}
		}


		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode" )]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string PageOptions
		{
			get 
			{
				return base.GetPropertyValue<string>("PageOptions");
			}
			set 
			{ 
				base.SetPropertyValue("PageOptions", value);
			}
		}

		/// <summary>
		/// Has no visible resolver attribute, and IsVisibleProperty throws for this name. Its
		/// default comes from the model-wide designer settings rather than the paging helper.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		/// <summary>
		/// GetDefaultValue has no branch for this key, so it reports no default value (null and
		/// false).
		/// </summary>
		[NodePropertyDefinitionAttribute]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			set
			{
				this.SetPropertyValue("ConditionalRowClasses", value);
			}
		}

		
		#endregion

		#region Properties

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode. The callers in
        /// GetControlsRelatedToGridView use the result without a null check, so a BaseGridNode
        /// parent is a precondition for them.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

		#endregion

        #region Event handlers

        /// <summary>
        /// The four paging keys return whatever the shared helper produces.
        /// "AllowRuntimeColumnSelection" reads the designer settings. Any other name sets value to
        /// null and returns false. The result is true exactly when value is non-null; for example,
        /// the runtime-selection branch boxes a bool, so it returns true.
        /// </summary>
        public bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
        {

            if (propertyName == "Page")
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            if (propertyName == "PageOptions")
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            if (propertyName == "PagingMode")
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            if (propertyName == "ScrollBar")
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            if (propertyName == "AllowRuntimeColumnSelection")
            {
                // Settings are looked up from the model of the owning part, so this branch needs
                // the node to be attached to a part.
                WebPanelDesignerSettings myWpSettings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
                value = myWpSettings.AllowRuntimeColumnSelection;
            }
            else
                value = null;

            return value != null;
        }

        /// <summary>
        /// Only the four paging keys are resolved. Any other name, including
        /// AllowRuntimeColumnSelection, throws WebPanelDesignerException with the name and this
        /// node's path. A property given a visible resolver must therefore be listed here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            if (propertyName == "Page")
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            if (propertyName == "PageOptions")
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            if (propertyName == "PagingMode")
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            if (propertyName == "ScrollBar")
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

        }

        /// <summary>
        /// Splits the comma-separated setting and trims each entry: "red, bold ,x" gives ["red",
        /// "bold", "x"]. An empty setting yields one empty entry.
        /// </summary>
        public string[] GetAvailableClasses()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] {','}).Select(s => s.Trim()).ToArray<string>();
        }
        #endregion

        #region Node Methods


        /// <summary>
        /// A hard cast: it throws InvalidCastException when the parent is not a GridNode, whereas
        /// GetParentBaseGridNode returns null.
        /// </summary>
        private GridNode GridNode
        {
            get { return (GridNode)this.Parent; }
        }

        /// <summary>
        /// Under a MultipleSelectionNode grandparent, only actions, combos and variables are
        /// allowed. Otherwise the first allowed type is SDT variables when the grid has an SDT, or
        /// attributes when it has none, followed by variables, actions and combos.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.Parent.Parent != null && this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
            }
            else
            {
                if ((this.Parent as GridNode).GridSDT != null)
                    yield return typeof(SDTVariableNode);
                else
                    yield return typeof(AttributeNode);
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
            }
        }

		/// <summary>
		/// A null or empty list adds nothing. Each candidate adds at most one child, in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes,  bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
					AddAttribute(candidateAttribute, useAttributes);
		}
		/// <summary>
		/// An SDT-based grid takes precedence: every candidate becomes an SDT field node, whatever
		/// useAttributes says.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode newSDTNode;
			VariableNode newVarNode;
			AttributeNode newAttrNode;

			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				newSDTNode = new SDTVariableNode(this, FormDesignerPart);
				newSDTNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				// SDT nodes take their candidate name from CandidateInternalName, while variable
				// nodes below use att.Name.
				newSDTNode.CandidateInternalName = att.CandidateInternalName;
				newSDTNode.Field = att.Field;
				this.AddNewChild(newSDTNode);
				return;
			}

			// When useAttributes is false, each candidate becomes a variable based on it. The
			// load-from-attribute and load-from-data-provider flags are set independently, so both
			// can be true.
			if (!useAttributes)
			{
				newVarNode = new VariableNode(this, FormDesignerPart);
				newVarNode.BasedOn = att.BasedOn;
				newVarNode.Visible = att.VisibleDefault;
				newVarNode.CandidateInternalName = att.Name;
				if ((this.Parent as BaseGridNode).BaseTrn != null)
					newVarNode.LoadFromAttribute = true;
				if ((this.Parent as BaseGridNode).DataProvider != null)
					newVarNode.LoadFromDataProvider = true;
				this.AddNewChild(newVarNode);
			}
			else
			{
				// When useAttributes is true, only candidates based on an attribute produce a
				// child. The rest are skipped without error.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					newAttrNode = new AttributeNode(this, FormDesignerPart);
					newAttrNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					newAttrNode.Visible = att.VisibleDefault;
					this.AddNewChild(newAttrNode);
				}
			}
		}
		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Each child is cast to IWebFormGenerator, so a child without that interface throws
		/// InvalidCastException. Output follows the order of Children.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode dn in this.Children)
			{
				IWebFormGenerator generator = (IWebFormGenerator)dn;
				sb.Append(generator.GetWebForm(webFormPart));
			}

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Same pattern as GetWebForm, using the abstract form of each child. A child lacking
		/// IAbstractWebFormGenerator throws on the cast.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode dn in this.Children)
			{
                IAbstractWebFormGenerator generator = (IAbstractWebFormGenerator)dn;
				sb.Append(generator.GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		#endregion

		#region BaseDesignerNode Members

		public override int GetHelpPageId()
		{
			return 20551;
		}
		#endregion

		#region IGridElementContent Members

		/// <summary>
		/// The columns container has no security of its own: HasSecurity is false and the condition
		/// is null.
		/// </summary>
		bool Jalnora.SELDAZO.Common.IGridElementContent.HasSecurity()
		{
			return false;
		}

		string Jalnora.SELDAZO.Common.IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// The code is the parent grid's internal name, not this node's.
		/// </summary>
		string Jalnora.SELDAZO.Common.IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		Image Jalnora.SELDAZO.Common.IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string Jalnora.SELDAZO.Common.IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields names in a fixed order: paging container, settings container, then the left and
		/// right action regions. For example, a grid with paging and only a left-associated action
		/// yields two names.
		/// </summary>
		IEnumerable<string> Jalnora.SELDAZO.Common.IGridElementContent.GetControlsRelatedToGridView()
		{
            if (GetParentBaseGridNode().ShouldGeneratePaging()) 
                yield return Grid.PagingControlContainerName(GridNode.InternalName);

            if (GetParentBaseGridNode().ShouldGenerateGridSettings())
                yield return Grid.SettingsControlContainerName(GridNode.InternalName);

			// With no actions container the sequence stops here, but the paging and settings names
			// already yielded are kept.
			if (this.GetParentBaseGridNode().IWebFormActionsContainer == null)
				yield break;

			if (this.GetParentBaseGridNode().IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

			if (this.GetParentBaseGridNode().IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
				yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
		}

		/// <summary>
		/// Appends nothing; this node contributes no on-active-view code.
		/// </summary>
		void Jalnora.SELDAZO.Common.IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#endregion

		/// <summary>
		/// Exposes the base part as FormDesignerPart to IContentPageProperties callers such as
		/// ContentPagePropertiesBasicFunctions. The cast throws if the base part is of another
		/// type.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart)base.FormDesignerPart; }
		}
	}
}
