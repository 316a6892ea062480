/*
 * Builds raw MIDI messages as byte arrays, one method per message kind, with no state kept between
 * calls. Every channel argument is 1-based: channel-1 is ORed into the low nibble of the status
 * byte, so a note on for channel 1 starts with 0x90 and for channel 16 with 0x9F. Multi-part
 * writes such as 14-bit controllers, bank selects and RPN/NRPN are returned as several complete
 * messages laid end to end, each repeating its status byte.
 */
using System;

namespace Cantabile.Bindings
{
    class MidiGenerator
    {
        public MidiGenerator()
        {
        }

        /// <summary>
        /// Uses the note-on status with velocity 0, which MIDI receivers treat as a note off.
        /// </summary>
        public byte[] note_off(byte channel, byte note)
        {
            return new byte[] { (byte)(0x90 | (channel-1)), note, 0x00 };
        }

        public byte[] note_on(byte channel, byte note, byte velocity)
        {
            return new byte[] { (byte)(0x90 | (channel-1)), note, velocity };
        }

        public byte[] cc(byte channel, byte controller, byte value)
        {
            return new byte[] { (byte)(0xB0 | (channel-1)), controller, value };
        }

        /// <summary>
        /// Splits a 14-bit value into the MSB on the controller and the LSB on controller+32; for
        /// example 8192 sends 64 on the controller, then 0 on controller+32.
        /// </summary>
        public byte[] fine_cc(byte channel, byte controller, Int16 value)
        {
            return new byte[] {
                (byte)(0xB0 | (channel-1)), controller, (byte)((value>>7)&0x7F),
                (byte)(0xB0 | (channel-1)), (byte)(controller+32), (byte)(value&0x7F),
            };
        }

        public byte[] after_touch(byte channel, byte note, byte velocity)
        {
            return new byte[] { (byte)(0xA0 | (channel-1)), note, velocity };
        }

        public byte[] program_change(byte channel, byte program)
        {
            return new byte[] { (byte)(0xC0 | (channel-1)), program };
        }

        public byte[] bank_select(byte channel, byte msb, byte lsb)
        {
            return new byte[] { (byte)(0xB0 | (channel-1)), 0, msb, (byte)(0xB0 | (channel-1)), 32, lsb };
        }

        /// <summary>
        /// value packs the bank MSB in bits 14–20, the bank LSB in bits 7–13 and the program in
        /// bits 0–6; for example (1&lt;&lt;14)|(2&lt;&lt;7)|5 selects bank 1/2 and then program 5.
        /// </summary>
        public byte[] banked_program_change(byte channel, int value)
        {
            return new byte[] {
                (byte)(0xB0 | (channel-1)), 0, (byte)((value>>14)&0x7f),
                (byte)(0xB0 | (channel-1)), 32, (byte)((value>>7)&0x7f),
                (byte)(0xC0 | (channel-1)), (byte)(value&0x7f)
            };
        }
        
        /// <summary>
        /// Selects the parameter with CC 101 (MSB) and CC 100 (LSB), then writes the value through
        /// data entry CC 6 and CC 38; nrpn below differs only in using CC 99 and CC 98.
        /// </summary>
        public byte[] rpn(byte channel, Int16 controller, Int16 value)
        {
            return new byte[] 
            {
                (byte)(0xB0 | (channel-1)), 0x65, (byte)((controller>>7)&0x7f),
                (byte)(0xB0 | (channel-1)), 0x64, (byte)((controller)&0x7f),
                (byte)(0xB0 | (channel-1)), 0x06, (byte)((value>>7)&0x7f),
                (byte)(0xB0 | (channel-1)), 0x26, (byte)((value)&0x7f),
            };
        }

        public byte[] nrpn(byte channel, Int16 controller, Int16 value)
        {
            return new byte[] 
            {
                (byte)(0xB0 | (channel-1)), 0x63, (byte)((controller>>7)&0x7f),
                (byte)(0xB0 | (channel-1)), 0x62, (byte)((controller)&0x7f),
                (byte)(0xB0 | (channel-1)), 0x06, (byte)((value>>7)&0x7f),
                (byte)(0xB0 | (channel-1)), 0x26, (byte)((value)&0x7f),
            };
        }

        public byte[] channel_pressure(byte channel, byte pressure)
        {
            return new byte[] { (byte)(0xD0 | (channel-1)), pressure };
        }

        /// <summary>
        /// Pitch bend carries the LSB before the MSB, so the centre value 8192 encodes as 0x00,
        /// 0x40.
        /// </summary>
        public byte[] pitch_bend(byte channel, Int16 value)
        {
            return new byte[] { (byte)(0xE0 | (channel-1)), (byte)((value)&0x7f), (byte)((value>>7)&0x7f) };
        }

        /// <summary>
        /// Wraps the millisecond count in a SysEx frame (0xF0 … 0xF7) as four bytes, least
        /// significant first.
        /// </summary>
        public byte[] delay(int milliseconds)
        {
            return new byte[] { 0xf0, 0x7f, 0xff, 0x60, 0x00, 
                (byte)((milliseconds)&0xff), (byte)((milliseconds>>8)&0xff), (byte)((milliseconds>>16)&0xff), (byte)((milliseconds>>24)&0xff),
                                0xf7 };
        }
    }
}
