// Stand-in for the engineering system's API, not the product: compiling changes nothing here.
namespace Siemens.Engineering.Compiler
{
    public enum BuildOptions
    {
        None
    }

    public class CompilerResult
    {
    }
}
