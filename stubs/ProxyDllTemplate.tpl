// Stand-in for the CAD host's proxy template, which the host installs beside its executable.
// The subassembly fills in the three placeholders and compiles this source into its proxy dll.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public %SubassemblyClassName_Proxy%()
        {
        }

        static void Report(string method)
        {
            Console.WriteLine("%SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy% " + method);
        }

        public void Draw() { Report("Draw"); }
        public void GetLogicalNames() { Report("GetLogicalNames"); }
        public void GetInputParameters() { Report("GetInputParameters"); }
        public void GetOutputParameters() { Report("GetOutputParameters"); }
    }
}
