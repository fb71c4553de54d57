namespace TIA
{
    /// <summary>
    /// A named range of byte addresses. EndAdress is one past the last byte, and -1 in either
    /// bound means nothing has been found yet; type is the raw IoType (1 input, 2 output).
    /// </summary>
    public class AddressSpace
    {
        public string Name;
        public int StartAdress = -1;
        public int EndAdress = -1;
        public int type;
    }
}
