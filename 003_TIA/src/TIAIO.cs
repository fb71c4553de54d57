/*
 * Declares a name, ID and type struct for IO, plus small enums for addresses, blocks, data blocks,
 * variables, networks and contacts. Unnumbered members follow their predecessor, so OB is 2,
 * InstanceDB is 2 and Standard is 1. AddressType starts at 1, so its default 0 names no member.
 */
using System;

namespace TIA
{
    public struct IO
    {
        public string Name;
        public string ID;
        public string Type;
    }
    public enum AddressType
    {
        input = 1,
        output = 2
    }
    public enum BlockType
    {
        FC = 0,
        FB = 1,
        OB
    }
    public enum DatablockType
    {
        SharedDB = 0,
        GlobalDB,
        InstanceDB,
        Error = -1
    }
    public enum DatablockMemory
    {
        Optimized = 0,
        Standard,
        Error = -1
    }
    public enum VariableType
    {
        Bool = 0,
        Int = 1
    }
    public enum NetworkType
    {
        Profinet=0,
        Profibus = 1
    }
    public enum Contact
    {
        NO = 0,
        NC = 1
    }
}
