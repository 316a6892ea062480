/*
 * Port command target whose rack is supplied through SetRack. Until then ResolveRack returns null,
 * so both port commands stay disabled, and it offers no context menu or primary action.
 */
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

namespace Cantabile
{
    public class RackPortsCommandTarget : BaseRackPortsCommandTarget
    {
        Racks.Rack _rack;

        public RackPortsCommandTarget()
        {
        }

        protected override Racks.Rack ResolveRack()
        {
            return _rack;
        }

        public override Menu GetContextMenu()
        {
            return null;
        }

        public void SetRack(Racks.Rack rack)
        {
            _rack = rack;
        }

        public override void InvokePrimaryAction()
        {
        }
    }
}
