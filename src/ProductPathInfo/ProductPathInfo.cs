using System.Diagnostics;
using System.Reflection;

namespace ProductPathInfo
{
    /// <summary>
    /// Names the program that uses the library: the product of its entry assembly, else the process name.
    /// </summary>
    public static class ProductPathInfo
    {
        public static string ProductName { get; } =
            Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product
            ?? Process.GetCurrentProcess().ProcessName;
    }
}
