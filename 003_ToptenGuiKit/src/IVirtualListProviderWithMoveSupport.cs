/*
 * Multi-item moves; CanMove's ref overload may change the target index before Move is called.
 */
using System.Collections.Generic;

namespace Topten.GuiKit
{
    public interface IVirtualListProviderWithMoveSupport
    {
        bool CanMove(IEnumerable<int> items);
        bool CanMove(IEnumerable<int> items, ref int targetItem);
        void Move(IEnumerable<int> items, int targetItem);
    }
}
