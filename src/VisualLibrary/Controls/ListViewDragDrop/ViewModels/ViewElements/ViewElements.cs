// The view models of the drag-drop list's elements. ListViewDragDropControl imports this namespace; the list
// itself needs no view model of its own, so it holds none yet.
namespace VisualLibrary.Controls.ListViewDragDrop.ViewModels.ViewElements
{
}
