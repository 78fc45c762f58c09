// Stands in for the CAD host: loads the subassembly by class name and calls its four methods.
// It catches nothing, so an error reaches the console.
using System;
using System.Reflection;

namespace SubassemblyHost
{
    class Program
    {
        static void Main()
        {
            Type subassemblyType = Assembly.Load("CH_DE_Kabelkanalformstein_einzuegig_V2020")
                .GetType("Subassembly.CH_DE_Kabelkanalformstein_einzuegig_V2020", true);
            object subassembly = Activator.CreateInstance(subassemblyType);
            foreach (string method in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                subassemblyType.GetMethod(method).Invoke(subassembly, null);
            }
        }
    }
}
