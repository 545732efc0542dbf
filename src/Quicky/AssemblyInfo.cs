using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DeepL.ViewModels.Quicky.Tests")]

namespace DeepL.ViewModels.Quicky
{
    internal class AssemblyInfo
    {
    }
}
