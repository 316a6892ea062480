/*
 * Keeps a snapshot of a host's item positions, sorted left to right, and on each MoveItem
 * recomputes every position from it. Moving right shifts the moved item and all later ones by one
 * delta; moving left pushes earlier items along at the host's spacing while they would crowd, then
 * later items follow the moved one. Reapply writes the snapshot back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ItemLayout
{
    ILayoutHost _host;
    List<ItemSlot> _slots;


    public ItemLayout(ILayoutHost host)
    {
        // Remember host
        _host = host;

        // Sorted by position, so list order is left-to-right order, while Index keeps the host's
        // own index; the snapshot is never refreshed, so every move is measured from these
        // positions.
        _slots = Enumerable.Range(0, _host.GetCount()).Select(x => new ItemSlot()
        {
            Index = x,
            Position = _host.GetPosition(x)
        }).OrderBy(x => x.Position).ToList();
    }

    public void MoveItem(int index, double value)
    {
        // p is the rank in sorted order, not the host index.
        int p = EnumerableExtensions.FindIndex(_slots, x => x.Index == index);
        var segmentMoved = _slots[p];
        var controlSizeChange = value - segmentMoved.Position;

        if (controlSizeChange>0)
        {
            // Moving right, all before the one moved stay the same, it and the ones after shift right
            for (int i = 0; i < _slots.Count; i++)
            {
                if (i < p)
                    _host.SetPosition(_slots[i].Index, _slots[i].Position);
                else
                    _host.SetPosition(_slots[i].Index, _slots[i].Position+controlSizeChange);
            }
        }
        else
        {
            // Moving left, the ones before are pushed along while they overlap, the ones after follow
            double xOffset = _host.SetPosition(segmentMoved.Index, segmentMoved.Position + controlSizeChange);
            int first = p;
            // E.g. spacing 10, slots at 0, 20, 40, third moved to 15: 15 < 30 takes the second
            // (offset 5), 5 < 10 takes the first (offset -5), so first becomes 0.
            for (int i = p - 1; i >= 0; i--)
            {
                if (!(xOffset < _slots[i].Position + _host.GetSpacing()))
                    break;
                first = i;
                xOffset -= _host.GetSpacing();
            }

            for (int i = 0; i < first; i++)
            {
                _host.SetPosition(_slots[i].Index, _slots[i].Position);
            }

            // Each SetPosition result feeds the next, so the example lands at -5, 5, 15 if the
            // host applies them unchanged.
            for (int i = first; i <= p; i++)
            {
                xOffset = _host.SetPosition(_slots[i].Index, xOffset);
                xOffset += _host.GetSpacing();
            }

            // Read back where the host really put the moved item, so later items follow that
            // rather than the requested value.
            controlSizeChange = _host.GetPosition(segmentMoved.Index) - segmentMoved.Position;
            for (int i = p + 1; i < _slots.Count; i++)
            {
                _host.SetPosition(_slots[i].Index, _slots[i].Position + controlSizeChange);
            }
        }

    }

    public void Reapply()
    {
        foreach (var slot in _slots)
        {
            _host.SetPosition(slot.Index, slot.Position);
        }
    }

    private sealed class ItemSlot
    {
        public int Index;
        public double Position;
    }

    public interface ILayoutHost
    {
        double GetSpacing();
        int GetCount();
        double GetPosition(int index);
        double SetPosition(int index, double position);
    }
}
