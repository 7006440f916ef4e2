/*
 * Ties a layout content element in the web form designer to two KB structures: a content SDT that
 * the node owns, and a source structure that the content SDT points to. Both are stored as logical
 * references on the form designer part through the web form orchestrator. The content SDT is built
 * when the node is created, and when it is loaded without one. Cloning discards the clone's SDTs
 * and copies the source structure under the clone's new internal name, while deleting removes the
 * content SDT. The node also exposes a hidden variable typed by the source structure, placeholders
 * for child variables without a usable slot, and grid regions taken from the parent grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   /// <summary>
   /// The attributes declare a local placeholder control, a local SDT variable and a public user
   /// event, all named from the node's internal name.
   /// </summary>
   [NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
   [ControlDef("InvisibleControlsSection", ControlType_Enum.PLACEHOLDER, ControlVisibilityType_Enum.LOCALONLY, "{InternalName}_InvisibleControlsSection", true)]
   [VariableDef("SDTVariable", VariableVisibilityType_Enum.LOCALONLY, "{InternalName}_SDT", true)]
   [MethodDef("SwitchToGridView", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
   public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
   {
      I_AbstractWebForm IAbstractWebFormGenerator.AbstractWebForm => UDMGenerationManager.GetComponentContext(this).WebForm;

      protected override void OnLoaded()
      {
         base.OnLoaded();

         // The internal name must be assigned first because EnsureSDT derives the SDT name from
         // it.
         AssignInternalName(true);
         if (ContentSDT == null)
         {
            EnsureSDT();
         }
      }

      /// <summary>
      /// Always creates a new content SDT named "SDT" plus the internal name, so "Main" gives
      /// "SDTMain", and links its Source to the source structure. The existing source structure is
      /// reused only when its type matches the layout SDT type. Otherwise a new structure of that
      /// type is created, saved under the same name and stored as the source.
      /// </summary>
      void EnsureSDT()
      {
         string sdtName = "SDT" + InternalName;
         ContentSDT = new SDT(Model);
         SDT content = (SDT)ContentSDT;
         content.Name = sdtName;

         // The required structure type depends on both the root object and this node's designer
         // part.
         Guid sourceSDTDbType = Jalnora.SELDAZO.Common.LayoutContentStructures.GetLayoutSDTType(GetRootObject(), (KBObjectPart)((BaseDesignerNode)this).FormDesignerPart);

         KBObject source;
         if (LayoutSourceStructure != null && LayoutSourceStructure.Type == sourceSDTDbType)
         {
            source = LayoutSourceStructure;
         }
         else
         {
            KBObject sdt = KBObject.Create(Model, sourceSDTDbType);
            sdt.Name = sdtName;
            sdt.Save();
            LayoutSourceStructure = sdt;
            source = sdt;
         }
         // The link is by Guid, and the content SDT is saved only after the link is set.
         content.Source.IDBasedReference = source.Guid;
         content.WasMigrated = false;
         content.Save();
      }

      protected override void OnClone(Jalnora.Udm.Framework.UDMNode cloned)
      {
         LayoutContentNode clonedNode = cloned as LayoutContentNode;
         // The clone's counter is read before base cloning and restored afterwards, so
         // AssignInternalName below starts from the value the clone had.
         int oldCounter = clonedNode.InternalNameCounter;
         base.OnClone(cloned);

         clonedNode.ChildSDT?.Delete(); // Delete child SDT created upon node loaded
         clonedNode.ContentSDT?.Delete(); // Delete parent SDT created upon node loaded
         clonedNode.InternalNameCounter = oldCounter;
         clonedNode.CopyUserProperty("AttachIFrame");

         // The clone needs its final internal name before the structure copy, because the copy is
         // named from it.
         clonedNode.AssignInternalName(true);

         // Copies this node's source structure under the clone's internal name and makes it the
         // clone's source.
         KBObject newSdt = Jalnora.SELDAZO.Common.LayoutContentStructures.CreateSDTCopy(this.Model, this.Guid, clonedNode.InternalName);
         clonedNode.LayoutSourceStructure = newSdt;
      }

      /// <summary>
      /// Re-applies a stored property as a custom property on the same node. A missing key does
      /// nothing, and a value that is not a string makes the cast throw.
      /// </summary>
      void CopyUserProperty(string key)
      {
         IPropertiesObjectCollection col = this.PropertiesObjectCollection;
         if (col.ContainsKey(key)) {
            IPropertiesObject value = col[key];
            this.SetCustomProperty(key,(string) value.GetPropertyValue(key));
         }
      }


      /// <summary>
      /// Read from the designer part's logical references, keyed by this node's Guid. It reads as
      /// null when no orchestrator exists, and a set is then ignored. Setting null stores
      /// Guid.Empty.
      /// </summary>
      public KBObject LayoutSourceStructure
      {
          get
          {
              var orchestrator = UDMToolUtility.GetUDMOrchestratorForModel<IWebFormOrchestratorService>(this.Model);
              if (orchestrator != null)
              {
                  return orchestrator.GetReferencedObjectFromContainer(this.FormDesignerPart, this.Guid, LayoutContentModifier.LayoutSourceStructureProperty);
              }
              else
              {
                  return null;
              }
          }
        set
        {
            var orchestrator = UDMToolUtility.GetUDMOrchestratorForModel<IWebFormOrchestratorService>(this.Model);
            if (orchestrator != null)
            {
                this.FormDesignerPart.SetLogicalReference(this.Guid, LayoutContentModifier.LayoutSourceStructureProperty, value != null ? value.Guid : Guid.Empty);
            }
        }
      }


      /// <summary>
      /// Uses the same keyed storage as LayoutSourceStructure under the ContentSDT key, with null
      /// on read and no effect on set when there is no orchestrator.
      /// </summary>
      public KBObject ContentSDT
      {
         get
         {
            var orchestrator = UDMToolUtility.GetUDMOrchestratorForModel<IWebFormOrchestratorService>(this.Model);
            if (orchestrator != null)
            {
               return orchestrator.GetReferencedObjectFromContainer(this.FormDesignerPart, this.Guid, LayoutContentModifier.ContentSDT);
            }
            else
            {
               return null;
            }
         }
         set
         {
            var orchestrator = UDMToolUtility.GetUDMOrchestratorForModel<IWebFormOrchestratorService>(this.Model);
            if (orchestrator != null)
            {
               this.FormDesignerPart.SetLogicalReference(this.Guid, LayoutContentModifier.ContentSDT, value.Guid);
            }
         }
      }

      /// <summary>
      /// Uses the same keyed storage under the ChildSDT key; here it is read only while cloning, to
      /// delete the clone's child SDT.
      /// </summary>
      public KBObject ChildSDT
      {
         get
         {
            var orchestrator = UDMToolUtility.GetUDMOrchestratorForModel<IWebFormOrchestratorService>(Model);
            if (orchestrator != null)
            {
               return orchestrator.GetReferencedObjectFromContainer(FormDesignerPart, this.Guid, LayoutContentModifier.ChildSDT);
            }
            else
            {
               return null;
            }
         }
         set
         {
            var orchestrator = UDMToolUtility.GetUDMOrchestratorForModel<IWebFormOrchestratorService>(Model);
            if (orchestrator != null)
            {
               FormDesignerPart.SetLogicalReference(Guid, LayoutContentModifier.ChildSDT, value.Guid);
            }
         }
      }

      protected override void OnNodeCreated()
      {
         base.OnNodeCreated();
         // A new node gets its SDTs at once, whereas OnLoaded builds them only when the content
         // SDT is missing.
         EnsureSDT();
      }

      protected override void OnDeleted()
      {
         base.OnDeleted();
         // Only the content SDT is deleted here; the source structure reference is left as it is.
         ContentSDT?.Delete();
      }

      protected override void OnPropertyChanged(PropertyDescriptor propertyDescriptor)
      {
         base.OnPropertyChanged(propertyDescriptor);

         // Changing the layout or the slot name makes the stored source structure stale, so the
         // reference is cleared. While it is null, GetVariables yields nothing.
         if ((propertyDescriptor.Name == "DynamicLayout" || propertyDescriptor.Name == "LayoutSlotName") && LayoutSourceStructure != null)
         {
            this.LayoutSourceStructure = null;
         }
      }

      /// <summary>
      /// Yields at most one hidden variable, named "&amp;" plus DynamicLayout, so "Header" gives
      /// "&amp;Header". Its type is built from the db type of that attribute inside the source
      /// structure.
      /// </summary>
      IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
      {
         KBObject content = ContentSDT;
         KBObject sourceStructure = LayoutSourceStructure;
         if (sourceStructure != null)
         {
            string attributeName = DynamicLayout;

            eDBType dbType = KBObjectUtils.StructureObject.GetDbType(sourceStructure, attributeName);
            AttCustomType type = (AttCustomType)AttCustomType.CreateFromObject(sourceStructure, dbType);
            FormVariable variable = new FormVariable(type, "&" + attributeName, Enums.VariableType.Clone);
            variable.Visible = false;

            yield return variable;
         }
         else
         {
            yield break;
         }
      }
      I_AbstractWebForm AbstractWebForm => UDMGenerationManager.GetComponentContext(this).WebForm;
      /// <summary>
      /// Yields the attribute name of each child variable whose slot is empty or not found in the
      /// web form. A child without an attribute yields null. The filter matches
      /// GetAttributesForContentPlaceholders.
      /// </summary>
      IEnumerable<string> ILayoutContent.GetContentPlaceholders()
      {
         foreach (LayoutVariableNode lv in GetChildren<LayoutVariableNode>())
         {
            if (string.IsNullOrEmpty(lv.LayoutSlotName) || !AbstractWebForm.HasSlot(lv.LayoutSlotName))
            {
               yield return lv.Attribute?.GetName(this.FormDesignerPart.Model);
            }
         }
      }

      /// <summary>
      /// Every slot is treated as defined, whatever its name.
      /// </summary>
      bool ILayoutContent.IsSlotDefinedInMaster(string slot)
      {
         return true;
      }

      bool ILayoutContent.HasPlaceholders
      {
         // True as soon as one child variable lacks a usable slot.
         get { return GetAttributesForContentPlaceholders().Any(); }
      }

      /// <summary>
      /// Blocks deleting an attribute child whose KB object name equals DynamicLayout ignoring
      /// case, so "header" is blocked when DynamicLayout is "Header". Other nodes pass without
      /// error.
      /// </summary>
      void ICanDeleteChildNode.CanDeleteChildNode(UDMNode node)
      {
         if (node.TypeDescriptor.IsOrHasBase("Attribute"))
         {
            string attributeName = ((KBObjectPart)node).ParentKBObject.Name;
            if (DynamicLayout.Equals(attributeName, StringComparison.OrdinalIgnoreCase))
            {
               throw new InvalidOperationException(LayoutContentDesigner.LayoutSDTNotRemovableFromBlank);
            }
         }
      }

      /// <summary>
      /// ShowMode and LoadMode both default to Static; any other property yields null.
      /// </summary>
      object INodeGetDefaultValue.GetDefaultValue(string property)
      {
         switch (property)
         {
            case "ShowMode":
               return Jalnora.Genexus.Common.Enums.ContentShowMode.Static;
            case "LoadMode":
               return Jalnora.Genexus.Common.Enums.LoadMode.Static;
         }

         return null;
      }

      private void SwitchToGridView()
      {
      }

      private IEnumerable<string> GetAttributesForContentPlaceholders()
      {
         return from lv in GetChildren<LayoutVariableNode>()
                where string.IsNullOrEmpty(lv.LayoutSlotName) || !AbstractWebForm.HasSlot(lv.LayoutSlotName)
                select lv.Attribute?.GetName(this.FormDesignerPart.Model);
      }

#region IGridElementContent Members

      void IGridElementContent.SetSDTName(KBObject gridSDTModel, String name)
      {
         // The cast throws if the object is not an SDT. Options are reapplied after the rename so
         // they follow the new name.
         SDT gridSDT = (SDT)gridSDTModel;
         gridSDT.Name = name;
         ((IGridElementContent)this).SetOptions(this, gridSDT); // refresh options
      }

      /// <summary>
      /// Regions come in a fixed order: paging, settings, left actions, right actions. Each appears
      /// only when the parent grid has that feature, and all are named from the grid's internal
      /// name.
      /// </summary>
      IEnumerable<string> IGridElementContent.GetRegions()
      {
         BaseGridNode grid = GetParent<BaseGridNode>();
         if (grid.ShouldGeneratePaging())
         {
            yield return IGridExtensions.PagingControlContainerName(grid.InternalName);
         }
         if (grid.ShouldGenerateGridSettings())
         {
            yield return IGridExtensions.SettingsControlContainerName(grid.InternalName);
         }
         if (grid.HasActionWithPosition("Grid-Associated (Left)"))
         {
            yield return grid.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
         }
         if (grid.HasActionWithPosition("Grid-Associated (Right)"))
         {
            yield return grid.GetControlNameFromId(ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
         }
      }

#endregion
   }
}
