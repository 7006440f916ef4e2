/*
 * Builds a procedure object for an action placed on a grid, and the web-form markup and visibility
 * code for that action's button or image. Most of the generated content (variables, rules, source,
 * caller event code, properties, security) is passed straight through from the
 * CollectionProcessingObject given to the constructor. Subclasses supply the report Id, the object
 * name, the control and event ids, the visibility Condition, the position, the ShouldBeGenerated
 * flag and the report helper. The grid turns the raw ControlId and EventId into the names used in
 * the emitted markup and code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using ObjClass = Artech.Genexus.Common.ObjClass;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public abstract class CollectionProcessingGenerator : IObjectGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator
    {
        /// <summary>
        /// Only used to resolve ControlId and EventId into the actual control and event names in
        /// the emitted markup and visibility code.
        /// </summary>
        protected readonly IGrid iGrid;
        readonly CollectionProcessingObject m_CollectionProcessingObject;
        readonly IActionBase m_CollectionProcessingAction;

        public abstract ReportTypes Id { get; }
        public abstract string GetObjectName();

        /// <summary>
        /// Only stores the three references without checking them, so a null here surfaces later
        /// when a member dereferences it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CollectionProcessingGenerator(IGrid gridNode, IActionBase collectionProcessingAction, CollectionProcessingObject collectionProcessingObject)
        {
            this.iGrid = gridNode;
            m_CollectionProcessingAction = collectionProcessingAction;
            m_CollectionProcessingObject = collectionProcessingObject;
        }

        public CollectionProcessingObject CollectionProcessingObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_CollectionProcessingObject; }
        }

        public IActionBase CollectionProcessingAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_CollectionProcessingAction; }
        }

        /// <summary>
        /// Procedure is the default object class, and a subclass can override it to generate a
        /// different kind of object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Guid GetObjectClass()
        {
            return ObjClass.Procedure;
        }

        protected ISecurity m_ISecurity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CollectionProcessingObject.Security; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IEnumerable<VariableDefinition> GetVariables()
        {
            return CollectionProcessingObject.GetVariablesDefinition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetRules()
        {
            return CollectionProcessingObject.GetRules();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetSource()
        {
            return CollectionProcessingObject.GetSource();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetEventCode()
        {
            return CollectionProcessingObject.CallerObjectEventCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetProperties(KBObject generatedObject)
        {
            CollectionProcessingObject.SetProperties(generatedObject);
        }

        /// <summary>
        /// The generated object gets no form: this overload returns null, while the WebFormPart
        /// overload below returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetWebForm()
        {
            return null;
        }

        /// <summary>
        /// Both explicit Id implementations return the enum member name, so ReportTypes.ExportToCsv
        /// becomes "ExportToCsv".
        /// </summary>
        string IObjectGenerator.Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Id.ToString(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IObjectGenerator.ShouldGenerateObject()
        {
            return this.ShouldBeGenerated;
        }

        string IWebFormAction.Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Id.ToString(); }
        }

        /// <summary>
        /// Holds the helper once GetExportHelper has created it.
        /// </summary>
        IBaseReportHelper m_BaseReportHelper;

        /// <summary>
        /// The helper is created lazily on first access. If GetExportHelper returns null, it is
        /// called again on the next access because the null check repeats.
        /// </summary>
        public IBaseReportHelper BaseReportHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (m_BaseReportHelper == null)
                {
                    m_BaseReportHelper = GetExportHelper();
                }
                return m_BaseReportHelper;
            }
        }
        protected abstract IBaseReportHelper GetExportHelper();

        public virtual Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Region_Enum.Left;
            }
        }

        public virtual IEnumerable<(VariableDefinition definition, bool isDomainName)> CallerObjectVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return CollectionProcessingObject.CallerObjectVariables;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the action given to the constructor is not an
        /// IStandardAction. The action renders as a button styled with ButtonClass unless it has an
        /// Image, in which case it renders as an image styled with ImageClass. The control and
        /// event names are resolved through the grid, and an empty string is passed as the sixth
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            IStandardAction action = (IStandardAction)this.CollectionProcessingAction;
            ActionTypeEnum actionType = ActionTypeEnum.Button;
            string imgClass = action.ButtonClass;
            if (action.Image != null)
            {
                actionType = ActionTypeEnum.Image;
                imgClass = action.ImageClass;
            }
            return ActionNode.GenerateActionOutsideGrid(
                actionType,
                imgClass,
                action.Image,
                iGrid.GetControlActualName(this.ControlId),
                string.Empty,
                action.Caption,
                iGrid.GetEventActualName(this.EventId),
                action.Tooltip,
                action.AlternateText,
                action.ShowInExtraSmall,
                action.ShowInSmall,
                action.ShowInMedium,
                action.ShowInLarge
                );
        }

        /// <summary>
        /// If the grid resolves ControlId to "BtnExport", this yields "BtnExport.Visible = True".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            return iGrid.GetControlActualName(this.ControlId) + ".Visible = True";
        }

        #region IWebFormGenerator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #endregion IWebFormGenerator Members

        public abstract string Position { get; }

        public abstract bool ShouldBeGenerated { get; }

        /// <summary>
        /// ControlId and EventId are raw ids; every use passes them through iGrid first.
        /// </summary>
        public abstract string ControlId { get; }

        public abstract string EventId { get; }

        public abstract string Condition { get; }

        /// <summary>
        /// True in exactly the cases where ActionVisibilityCode returns code instead of null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            return CollectionProcessingObject.CallSecurityProcedure() ||
                    !string.IsNullOrEmpty(Condition);
        }

        /// <summary>
        /// The security condition, when used, always comes before Condition. With security
        /// condition S and Condition C, the output is "If S And C", a line setting Visible to True,
        /// "Else", a line setting it to False, and "EndIf". With only one of the two, that one
        /// stands alone after "If". With neither, the result is null and no visibility code is
        /// emitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ActionVisibilityCode()
        {
            List<string> visibilityCheckConditions;
            if (CollectionProcessingObject.CallSecurityProcedure())
            {
                visibilityCheckConditions = new List<string> { CollectionProcessingObject.SecurityCondition() };
                if (!string.IsNullOrEmpty(Condition))
                {
                    visibilityCheckConditions.Add(Condition);
                }
            }
            else if (!string.IsNullOrEmpty(Condition))
            {
                visibilityCheckConditions = new List<string>() { Condition };
            }
            else
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("If " + string.Join(" And ", visibilityCheckConditions));
            sb.AppendLine(iGrid.GetControlActualName(this.ControlId) + ".Visible = True");
            sb.AppendLine("Else");
            sb.AppendLine(iGrid.GetControlActualName(this.ControlId) + ".Visible = False");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }
    }
}
