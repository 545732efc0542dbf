using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DeepL.ViewModels.Quicky.Tests")]
[assembly: InternalsVisibleTo("Quicky")]

namespace DeepL.ViewModels.Quicky
{
    internal class AssemblyInfo
    {
    }
}
