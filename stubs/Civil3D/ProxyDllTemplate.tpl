// Stand-in for Civil 3D's ProxyDllTemplate.tpl, the source of the proxy DLL that a Subassembly Composer subassembly forwards to.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        static void Write(string method)
        {
            Console.WriteLine(method + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%");
        }

        public void Draw()
        {
            Write("Draw");
        }

        public void GetLogicalNames()
        {
            Write("GetLogicalNames");
        }

        public void GetInputParameters()
        {
            Write("GetInputParameters");
        }

        public void GetOutputParameters()
        {
            Write("GetOutputParameters");
        }
    }
}
