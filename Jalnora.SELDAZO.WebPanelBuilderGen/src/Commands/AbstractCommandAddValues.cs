/*
 * Runs the designer's "add attributes" commands by leading the user through up to three modal
 * dialogs: pick a source object, choose how its attributes render, and for transactions only,
 * choose how grid fields are built. The results are then passed to
 * AttributesAdditionActionHelper.GenerateAttributesStructure. The derived classes supply only
 * text, icon and datasource kind, and the base class does all the work. One local flag carries
 * cancellation, so a dialog closed without OK stops every later step.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using lanvira = LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Drawing;

using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	/// <summary>
	/// Shared base: SelectedDatasource decides which object kind the picker offers and whether the
	/// grid-field dialog appears.
	/// </summary>
	public abstract class AbstractCommandAddAttributes : IBaseDesignerNodeCommand
	{
		public abstract System.Drawing.Image Image { get; }
		public abstract string Text { get; }
		/// <summary>
		/// Only Transaction, DataProvider, SDT and Procedure are accepted; any other value makes
		/// Exec throw while building the picker options, before any dialog is shown.
		/// </summary>
		protected abstract Datasource_Enum SelectedDatasource { get; }

		public string Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "AttributesGeneration";
			}
		}

		/// <summary>
		/// The command is enabled for every node, with no condition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
		{
			status.Enable(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			WebFormGenerators_Enum webFormGenerator;
			bool useStandardAttributes, generateAttributes;
			bool createAttributesStructure;
			KBObject selectedObject;
			DynamicLayoutDefinition newLayout;
			Datasource_Enum selectedSource;
			SelectObjectDialog selectObjectDialog;
			SelectObjectOptions selectObjOptions;
			SelectAttributesRenderDialog attributeRenderDialog;
			SelectGridFieldControl gridFieldDialog;
			FormDesignerPart formPart = node.FormDesignerPart;

			// The version check runs before any dialog opens; if it fails, Exec returns and
			// nothing is shown or generated.
			bool resourcesVersionOk = CommandHelpers.CheckResourcesVersion(formPart.Model);
			webFormGenerator = (node.FormDesignerPart.RootElement as Nodes.WebFormNode).WebFormGenerator;

			if (!resourcesVersionOk)
			{
				return;
			}

			// This flag starts true, and each dialog can clear it; a later dialog runs only while
			// it is still true.
			createAttributesStructure = true;
			// These defaults reach the helper when a dialog is skipped: generateAttributes stays
			// false for any source other than Transaction.
			generateAttributes = false;
			selectedObject = null;
			useStandardAttributes = true;
			newLayout = null;
			selectedSource = this.SelectedDatasource;

			selectObjectDialog = new SelectObjectDialog();
			selectObjOptions = new SelectObjectOptions();
			// Single selection, filtered to one object kind, so SelectedObject is at most one
			// object of the datasource's kind.
			selectObjOptions.MultipleSelection = false;
			selectObjOptions.ObjectTypes.Add(GetSelectedKBObjectDescriptor(selectedSource));
			selectObjectDialog.CreateDialog(selectObjOptions);
			selectObjectDialog.ShowDialog();

			if (selectObjectDialog.DialogResult == DialogResult.OK)
			{
				selectedObject = (KBObject)selectObjectDialog.SelectedObject;
				// Closing with OK but with no object chosen counts as a cancel.
				createAttributesStructure = (selectedObject != null);
			}
			else
			{
				createAttributesStructure = false;
			}

			if (createAttributesStructure)
			{
				attributeRenderDialog = new SelectAttributesRenderDialog(formPart.Model, webFormGenerator);
				attributeRenderDialog.ShowDialog();

				if (attributeRenderDialog.DialogResult == DialogResult.OK)
				{
					useStandardAttributes = attributeRenderDialog.UseStandardAttributes;
					newLayout = (DynamicLayoutDefinition)attributeRenderDialog.SelectedLayout;
				}
				else
				{
					createAttributesStructure = false;
				}
			}

			// Only a transaction source gets this third dialog; an SDT source, for example, shows
			// two dialogs and passes generateAttributes as false.
			if (createAttributesStructure && selectedSource == Datasource_Enum.Transaction)
			{
				gridFieldDialog = new SelectGridFieldControl();
				gridFieldDialog.ShowDialog();
				if (gridFieldDialog.DialogResult == DialogResult.OK)
				{
					generateAttributes = gridFieldDialog.UseAttributes;
				}
				else
				{
					createAttributesStructure = false;
				}
			}

			// This point is reached only if every dialog shown was closed with OK, so
			// selectedObject is not null and newLayout comes from the render dialog.
			if (createAttributesStructure)
			{
				AttributesAdditionActionHelper.GenerateAttributesStructure(node, selectedSource, selectedObject, generateAttributes, useStandardAttributes, newLayout);
			}
		}

		/// <summary>
		/// Maps the datasource kind to the object descriptor used to filter the picker, for example
		/// Transaction to the Transaction descriptor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObjectDescriptor GetSelectedKBObjectDescriptor(Datasource_Enum selectedSource)
		{
			switch (selectedSource)
			{
				case Datasource_Enum.Transaction:
					{
						return KBObjectDescriptor.Get(ObjClass.Transaction);
					}
				case Datasource_Enum.DataProvider:
					{
						return KBObjectDescriptor.Get(ObjClass.DataProvider);
					}
				case Datasource_Enum.SDT:
					{
						return KBObjectDescriptor.Get(ObjClass.SDT);
					}
				case Datasource_Enum.Procedure:
					{
						return KBObjectDescriptor.Get(ObjClass.Procedure);
					}
				default:
				{
					// An unmapped value throws here, before CreateDialog is called.
					throw new WebPanelDesignerException(lanvira.Messages.PELRETECUnsupportedDatasource);
				}
			}
		}

	}

	/// <summary>
	/// With the Transaction source, Exec asks all three dialogs, including the grid-field choice.
	/// </summary>
	internal class CommandAddAttributesFromTransaction : AbstractCommandAddAttributes
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Add Attributes From Transaction";
			}
		}
		public override System.Drawing.Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.UI.Icons.Transaction.ToBitmap();
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Datasource_Enum.Transaction;
			}
		}
	}

	/// <summary>
	/// With the DataProvider source, Exec shows two dialogs and always passes generateAttributes as
	/// false.
	/// </summary>
	internal class CommandAddAttributesFromDataProvider : AbstractCommandAddAttributes
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Add Attributes From DataProvider";
			}
		}
		public override System.Drawing.Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.UI.Icons.DataProvider.ToBitmap();
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Datasource_Enum.DataProvider;
			}
		}
	}

	/// <summary>
	/// With the SDT source, Exec behaves like the DataProvider command, with two dialogs and no
	/// grid-field choice.
	/// </summary>
	internal class CommandAddAttributesFromSDT : AbstractCommandAddAttributes
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Add Attributes From SDT";
			}
		}

		public override System.Drawing.Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.UI.Icons.SDT.ToBitmap();
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Datasource_Enum.SDT;
			}
		}
	}
}
