// Stand-in for Autodesk Civil 3D, the host that loads the subassembly by name and calls its methods.
using System;

namespace Civil3D
{
    class Program
    {
        static void Main(string[] args)
        {
            Type type = Type.GetType("Subassembly.RStO12_Tafel_3_Zeile_3_V2020_1, RStO12_Tafel_3_Zeile_3_V2020_1", true);
            object subassembly = Activator.CreateInstance(type);
            foreach (string method in args)
            {
                type.GetMethod(method).Invoke(subassembly, null);
            }
        }
    }
}
