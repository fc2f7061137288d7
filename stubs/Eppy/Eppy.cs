// Stand-in for the Eppy library: the scripts import its namespace and use nothing from it.
namespace Eppy
{
    /// <summary>Holds the namespace, which exists only through a type.</summary>
    public static class EppyNamespace { }
}
