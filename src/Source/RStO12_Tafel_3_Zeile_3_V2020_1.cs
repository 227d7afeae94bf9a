/*
 * Builds a proxy class library from a text template when needed, loads it, and forwards four
 * parameterless calls to an instance of a type inside it through reflection. The static
 * constructor runs first. It compiles the template when the proxy DLL is missing or older than the
 * template, after filling in placeholders with the class name, a file name and a version string.
 * It then loads the DLL and looks up the methods. The method handles and the single proxy instance
 * are static, so all instances of this class share them.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace Subassembly
{
    class RStO12_Tafel_3_Zeile_3_V2020_1
    {
        /// <summary>
        /// Stays null if loading in InitializeMethods fails.
        /// </summary>
        static object _subassemblyProxy = null;
        static MethodInfo _DrawMethod = null;
        static MethodInfo _GetLogicalNamesMethod = null;
        static MethodInfo _GetInputParametersMethod = null;
        static MethodInfo _GetOutputParametersMethod = null;

        static RStO12_Tafel_3_Zeile_3_V2020_1() 
        {
            // The proxy DLL lives beside this assembly, but the template lives beside the host
            // executable, so the two may be in different folders.
            string curdir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string path = Path.Combine(curdir, "b40a302a3c074d888c3a101f01091665_Proxy.dll");
            string template_dll_dir = Path.GetDirectoryName(Application.ExecutablePath);
            string template_file = Path.Combine(template_dll_dir, "ProxyDllTemplate.tpl");

            bool csharpCodesChanged = false;
            if (!File.Exists(path))
            {
                csharpCodesChanged = true;
            }
            else if (File.Exists(template_file))
            {
                DateTime outputDllTime = File.GetLastWriteTime(path);
                DateTime templateTime = File.GetLastWriteTime(template_file);
                if (outputDllTime < templateTime)
                    csharpCodesChanged = true;
            }

            if (csharpCodesChanged)
            {
                string sourceCodes = File.ReadAllText(template_file);
                
                sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_3_Zeile_3_V2020_1");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "b40a302a3c074d888c3a101f01091665");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.1361.0");

                string[] assemblies = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

                // Any earlier DLL at the output path is removed before compiling to that same
                // path.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                
                // CompileCodes throws on compile errors, so the exception escapes this static
                // constructor and InitializeMethods is not reached.
                CompileCodes(sourceCodes, assemblies, path);
            }

            InitializeMethods(path);
        }

        static void InitializeMethods(string dllFile)
        {
            try
            {
                Assembly asm = Assembly.LoadFrom(dllFile);
                // Passing true makes GetType throw when the type is absent, and the catch below
                // handles that. GetMethod returns null for any name that is not found.
                Type typMain = asm.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_3_Zeile_3_V2020_1", true);
                _DrawMethod = typMain.GetMethod("Draw");
                _GetLogicalNamesMethod = typMain.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = typMain.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = typMain.GetMethod("GetOutputParameters");
                _subassemblyProxy = Activator.CreateInstance(typMain);

            }
            catch(Exception)
            {

            }
        }

        static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument asks for debug information.
            CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cp.GenerateExecutable = false; // Generate a class library
            using (CSharpCodeProvider cscProvider = new CSharpCodeProvider())
            {
                CompilerResults cr = cscProvider.CompileAssemblyFromSource(cp, sourceCodes);
                
                if (cr.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!" + cr.Errors.ToString());
                }
            }
        }

        public void Draw()
        {
            // Passes no arguments and discards any return value.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
