/*
 * Snapshot of a drag: its data bundle, pointer point and drag action.
 */
using System;

namespace Topten.GuiKit.DataTransfer
{
    public interface IDragOperation
    {
        IDataBundle DataBundle { get; }
        Vector Point { get; }
        DragAction Action { get; }
    }
}
