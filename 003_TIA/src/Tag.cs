/*
 * Holds a tag's name, address and type as plain strings.
 */
using System;

namespace TIA
{
    public struct Tag
    {
        public string Name;
        public string Address;
        public string Type;
    }
}
