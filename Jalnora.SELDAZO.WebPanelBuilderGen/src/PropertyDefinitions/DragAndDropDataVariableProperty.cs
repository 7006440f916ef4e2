/*
 * Creates the one shared drag-and-drop data variable property from three fixed strings when the
 * type is first used.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class DragAndDropDataVariableProperty : VariableNamePropertyBase
	{
		DragAndDropDataVariableProperty()
			: base("DragAndDropData", "Drag and drop data", "DragAndDropData")
		{
		}

		static DragAndDropDataVariableProperty()
		{
			Instance = new DragAndDropDataVariableProperty();
		}
	}
}
