/*
 * Holds the XML namespace URIs for network source and block interface documents as compile-time
 * string constants.
 */
namespace TIA
{
    public static class TIAConstants
    {
        #region Fields
        
        public const string NetworkNameSpace = "http://www.siemens.com/automation/Openness/SW/NetworkSource/FlgNet/v1";
        
        public const string InterfaceNameSpace = "http://www.siemens.com/automation/Openness/SW/Interface/v1";
       #endregion
    }
}
