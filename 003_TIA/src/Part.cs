/*
 * Pairs a name with an ID as a plain value type.
 */
namespace TIA
{
    public struct Part
    {
        public string name;
        public string ID;
    }
}
