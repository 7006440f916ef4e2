/*
 * Represents the column set of a grid in the designer and builds its column children. The allowed
 * child kinds depend on the parent grid's parent and on whether the grid is bound to an SDT.
 * Candidate attributes are turned into attribute, variable or SDT field columns, and the web form
 * text is produced by concatenating each child's output in order. For the grid view it reports the
 * parent grid's name, container and related controls: paging, settings and the two grid-associated
 * action regions.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), ChildrenOrdered = false, InternalNameVisible = true)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, Common.IGridElementContent
    {
        /// <summary>
        /// An explicit cast, so reading this throws InvalidCastException when Parent is not a
        /// GridNode.
        /// </summary>
        private GridNode GridNode => (GridNode)Parent;

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a multiple-selection node only action, combo and variable columns are
            // offered. Otherwise a grid bound to an SDT offers SDT field columns in place of
            // attribute columns.
            if (Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
            }
            else
            {
                if ((Parent as GridNode).GridSDT == null)
                {
                    yield return typeof(AttributeNode);
                }
                else
                {
                    yield return typeof(SDTVariableNode);
                }

                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
            }
        }

        /// <summary>
        /// A null or empty list adds nothing. Otherwise each attribute, in list order, becomes at
        /// most one child through AddAttribute.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (var att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
            }
        }

        /// <summary>
        /// An SDT on the grid takes precedence and ignores useAttributes. Without one,
        /// useAttributes picks attribute columns, else variable columns. For example, useAttributes
        /// true with a non-table BasedOn adds no child at all.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                var sdtVar = new SDTVariableNode(this, this.FormDesignerPart);
                sdtVar.SDT = (Parent as BaseGridNode).GridSDT;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;
                AddNewChild(sdtVar);
            }
            else if (useAttributes)
            {
                // Only table-based attributes become attribute columns; any other kind is skipped
                // without a replacement variable.
                if (att.BasedOn.BasedOn == BasedOnType.Table)
                {
                    var attNode = new AttributeNode(this, this.FormDesignerPart);
                    attNode.Attribute = new Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    AddNewChild(attNode);
                }
            }
            else
            {
                var varNode = new VariableNode(this, this.FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;
                // Both flags are set independently, so a grid with both a base transaction and a
                // data provider gets a variable with both set.
                if ((Parent as BaseGridNode).BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if ((Parent as BaseGridNode).DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }
                AddNewChild(varNode);
            }
        }

        /// <summary>
        /// The typed foreach casts each child, so a child not implementing IWebFormGenerator throws
        /// InvalidCastException. Output follows the Children order.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IWebFormGenerator child in Children)
            {
                sb.Append(child.GetWebForm(webFormPart));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same concatenation as GetWebForm, but over the abstract form of each child.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IAbstractWebFormGenerator child in Children)
            {
                sb.Append(child.GetAbstractWebForm(webFormPart));
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19994;
        }

        /// <summary>
        /// Columns carry no security of their own, so the condition below is null.
        /// </summary>
        bool Common.IGridElementContent.HasSecurity()
        {
            return false;
        }

        string Common.IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        /// <summary>
        /// The code is the grid's internal name, so the columns share their identifier with the
        /// parent grid.
        /// </summary>
        string Common.IGridElementContent.GetCode()
        {
            return GridNode.InternalName;
        }

        Genexus.Common.Objects.Image Common.IGridElementContent.GetButtonImage()
        {
            return Common.Entities.GlobalSettings.GridViewImage;
        }

        string Common.IGridElementContent.GetContainerTableName()
        {
            return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
        }

        /// <summary>
        /// Yields up to four names in a fixed order: paging, settings, left actions, right actions.
        /// Each appears only when the grid reports that element. The action regions are checked
        /// only when an actions container exists.
        /// </summary>
        IEnumerable<string> Common.IGridElementContent.GetControlsRelatedToGridView()
        {
            if (GridNode.ShouldGeneratePaging())
            {
                yield return Common.Grid.PagingControlContainerName(GridNode.InternalName);
            }

            if (GridNode.ShouldGenerateGridSettings())
            {
                yield return Common.Grid.SettingsControlContainerName(GridNode.InternalName);
            }

            if (GridNode.IWebFormActionsContainer != null)
            {
                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                }

                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                }
            }
        }

        void Common.IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // do nothing
        }
    }
}
