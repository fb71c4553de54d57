/*
 * Declares interface sections Input to Static (0 to 3) and a Member struct holding one member's
 * name, type, offset and HMI flags.
 */
using System;

namespace TIA
{
    public enum InterfaceSection
    {
        Input,
        Output,
        InOut,
        Static
    }

    public struct Member
    {
        public bool HMIVis;
        public bool HMIAccess;
        public decimal Offset;
        public string Type;
        public string Name;
    }
}
