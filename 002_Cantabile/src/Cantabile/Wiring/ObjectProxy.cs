/*
 * Presents a routable object to the wiring canvas as a component, caching its MIDI and audio port
 * names and answering canvas queries from them. Port indices list MIDI ports first and audio ports
 * after, on both the input and output sides. For external port objects, Update also spreads out
 * stored port offsets so that no two sit within 25 of each other. It then gives ports with no
 * stored offset positions beyond the rest and writes any changes back through the external port
 * object.
 */
using Cantabile.Racks;
using System.Linq;
using System.Runtime;
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile.Wiring
{
    /// <summary>
    /// Wraps a RoutableObject as a Component for rendering on the Wiring Canvas
    /// </summary>
    public class ObjectProxy : Component
    {
        string[] _midiInputs;
        string[] _midiOutputs;
        string[] _audioInputs;
        string[] _audioOutputs;
        RoutableObject _routableObject;

        public ObjectProxy(ProxySet set, RoutableObject o)
        {
            _routableObject = o;
            // Update runs first so the port arrays are filled before the canvas or the offset
            // methods read them.
            Update();

            // If loading an existing wiring configuration, may have old setting
            // for internal port graph positions that are less than 50
            if (_routableObject is ExternalPorts && _routableObject.WiringPositionX < 50)
            {
                _routableObject.WiringPositionX = 50;
            }
        }

        public RoutableObject RoutableObject => _routableObject;

        public void Update()
        {
            // The arrays are snapshots, so port counts and names reflect the object as of the last
            // call to Update.
            _midiInputs = _routableObject.GetMidiTargets(true).ToArray();
            _audioInputs = _routableObject.GetAudioTargets(true).ToArray();
            _midiOutputs = _routableObject.GetMidiSources(true).ToArray();
            _audioOutputs = _routableObject.GetAudioSources(true).ToArray();

            // If it's an external port, arrange the port positions
            if (_routableObject is ExternalPorts)
            {
                // Spread out overlapping ports, then put any ports with no
                // position at the right
                var positions = new System.Collections.Generic.List<double>();
                // Uses the input side unless it has no ports, in which case it uses the output
                // side. IdOfExternalPort picks the side by Kind instead.
                int portCount = InputPortCount == 0 ? OutputPortCount : InputPortCount;
                for (int i = 0; i < portCount; i++)
                {
                    var pos = GetOffsetOfPort(i);
                    // An offset of 0 counts as no stored position. Such ports are handled by the
                    // second loop.
                    if (pos != 0)
                    {
                        bool changed = false;
                        // Don't allow ports to be placed closer than 25 pixels
                        for (int j=0; j<positions.Count; j++)
                        {
                            if ((pos>(positions[j]-25) && (pos<positions[j]+25)))
                            {
                                pos = positions[j]+ 25;
                                // Setting j to -1 restarts the scan at 0 after the loop's
                                // increment, because the moved position may now clash with an
                                // earlier entry. Example: with 100 and 125 already accepted, a
                                // port at 120 moves to 125, then clashes with 125 and moves to
                                // 150, which clashes with neither because the bounds are
                                // exclusive.
                                j = -1;
                                changed = true;
                            }
                        }
                        positions.Add(pos);
                        // Only ports that were moved are written back.
                        if (changed)
                            SetOffsetOfPort(i, pos);
                    }
                }
                double posSpacer;
                // Ports with no position start 150 past the highest stored offset, or at 125 if
                // none is stored, and each later one is placed 150 further on.
                posSpacer = (positions.Count == 0 ? 125 : positions.Max() + 150);
                for (int i = 0; i < portCount; i++)
                {
                    var pos = GetOffsetOfPort(i);
                    if (pos == 0)
                    {
                        SetOffsetOfPort(i, posSpacer);
                        posSpacer += 150;
                    }
                }
            }
        }

        public override string DisplayName
        {
            get
            {
                switch (_routableObject.Kind)
                {
                    case RoutableObjectKind.InputPorts:
                        return T("Input Ports");

                    case RoutableObjectKind.OutputPorts:
                        return T("Output Ports");

                    default:
                        return _routableObject.Name;
                }
            }
        }

        public override WiringComponentType Type
        {
            get
            {
                switch (_routableObject.Kind)
                {
                    case RoutableObjectKind.InputPorts:
                        return WiringComponentType.InputPorts;

                    case RoutableObjectKind.OutputPorts:
                        return WiringComponentType.OutputPorts;

                    default:
                        return WiringComponentType.Normal;
                }
            }
        }

        /// <summary>
        /// Counts come from the cached arrays, MIDI plus audio.
        /// </summary>
        public override int InputPortCount => _midiInputs.Length + _audioInputs.Length;

        public override int OutputPortCount => _midiOutputs.Length + _audioOutputs.Length;

        public override Vector Position
        {
            get => new Vector(_routableObject.WiringPositionX, _routableObject.WiringPositionY);
            set
            {
                _routableObject.WiringPositionX = value.X;
                _routableObject.WiringPositionY = value.Y;
            }
        }

        public override string InputPortName(int index)
        {
            // An index below the MIDI count names a MIDI port. Higher indices are shifted down by
            // that count into the audio array.
            if (index < _midiInputs.Length)
                return _midiInputs[index];
            else
                return _audioInputs[index - _midiInputs.Length];
        }

        public override string InputPortKind(int index)
        {
            if (index < _midiInputs.Length)
                return "MIDI";
            else
                return "Audio";
        }

        public override string OutputPortName(int index)
        {
            if (index < _midiOutputs.Length)
                return _midiOutputs[index];
            else
                return _audioOutputs[index - _midiOutputs.Length];
        }

        public override string OutputPortKind(int index)
        {
            if (index < _midiOutputs.Length)
                return "MIDI";
            else
                return "Audio";
        }

        /// <summary>
        /// The input port object exposes its ports as outputs, so its ids use the output side;
        /// every other object uses the input side. The id joins kind and name with a dot, such as
        /// "MIDI.name".
        /// </summary>
        private string IdOfExternalPort(int index)
        {
            if (_routableObject.Kind == RoutableObjectKind.InputPorts)
                return OutputPortKind(index) + "." + OutputPortName(index);
            else
                return InputPortKind(index) + "." + InputPortName(index);
        }

        public override double GetOffsetOfPort(int index)
        {
            // The cast throws InvalidCastException unless the wrapped object is ExternalPorts, so
            // port offsets are only available for port objects.
            return ((ExternalPorts)_routableObject).GetPortPosition(IdOfExternalPort(index));
        }

        public override void SetOffsetOfPort(int index, double value)
        {
            ((ExternalPorts)_routableObject).SetPortPosition(IdOfExternalPort(index), value);
        }

        public override BasicColor Color
        {
            get => _routableObject.Color;
            // The colour comes from the routable object and cannot be set through the proxy.
            set => throw new System.NotSupportedException();
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
