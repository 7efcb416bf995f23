/*
 * A MemoryView that adds nothing of its own to the base view.
 */
using GVM.Views.MemoryViews;

namespace GVM.Views
{
    public class StaticView: MemoryView
    {
    }
}
