/*
 * Runs the host executable as a separate process and checks that each subassembly method reaches a
 * proxy assembly compiled from a template beside it. Each test builds its own temporary folder
 * with LayHost, then calls RunHost on it one or more times. Files one run writes there, such as
 * the proxy DLL, are seen by the next run in the same folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Subassembly.Tests
{
    public class SubassemblyTests
    {
        const string Proxy = "b40a302a3c074d888c3a101f01091665_Proxy.dll";
        const string Line = " RStO12_Tafel_3_Zeile_3_V2020_1 b40a302a3c074d888c3a101f01091665.xaml ";

        /// <summary>
        /// Each call gets a new GUID-named folder, so tests share no proxy or template. All three
        /// files must already be in the test's base directory, or File.Copy throws.
        /// </summary>
        static string LayHost()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            foreach (string file in new[] { "Civil3D.exe", "ProxyDllTemplate.tpl", "RStO12_Tafel_3_Zeile_3_V2020_1.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
            }
            return dir;
        }

        /// <summary>
        /// The method name is passed as the host's only command-line argument, so the host invokes
        /// just that one method.
        /// </summary>
        static string RunHost(string dir, string method)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(dir, "Civil3D.exe"), method);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process host = Process.Start(start))
            {
                string output = host.StandardOutput.ReadToEnd();
                string error = host.StandardError.ReadToEnd();
                host.WaitForExit();
                // A failing host returns its error text instead, and that is what the
                // compile-failure test searches.
                return host.ExitCode == 0 ? output : error;
            }
        }

        [Theory]
        [InlineData("GetLogicalNames")]
        [InlineData("GetInputParameters")]
        [InlineData("GetOutputParameters")]
        [InlineData("Draw")]
        public void MethodReachesProxy(string method)
        {
            string dir = LayHost();
            // Line has spaces at both ends, so this expects "GetLogicalNames
            // RStO12_Tafel_3_Zeile_3_V2020_1 ... 13.0.1361.0". Trim drops the trailing newline.
            Assert.Equal(method + Line + "13.0.1361.0", RunHost(dir, method).Trim());
            Assert.True(File.Exists(Path.Combine(dir, Proxy)));
        }

        [Fact]
        public void ProxyIsCompiledAgainOnlyWhenTemplateIsNewer()
        {
            string dir = LayHost();
            string template = Path.Combine(dir, "ProxyDllTemplate.tpl");
            RunHost(dir, "Draw");
            DateTime proxyTime = File.GetLastWriteTime(Path.Combine(dir, Proxy));
            // Changes the version the template would produce, so the printed version shows whether
            // the proxy was rebuilt.
            File.WriteAllText(template, File.ReadAllText(template).Replace("%Version_Proxy%", "2.0"));

            // An older template keeps the existing proxy, so the old version is still printed.
            File.SetLastWriteTime(template, proxyTime.AddMinutes(-1));
            Assert.Equal("Draw" + Line + "13.0.1361.0", RunHost(dir, "Draw").Trim());

            File.SetLastWriteTime(template, proxyTime.AddMinutes(1));
            Assert.Equal("Draw" + Line + "2.0", RunHost(dir, "Draw").Trim());

            // With the template gone, the last compiled proxy still loads.
            File.Delete(template);
            Assert.Equal("Draw" + Line + "2.0", RunHost(dir, "Draw").Trim());
        }

        [Fact]
        public void TemplateThatDoesNotCompileStopsTheLoad()
        {
            string dir = LayHost();
            File.WriteAllText(Path.Combine(dir, "ProxyDllTemplate.tpl"), "not C#");
            Assert.Contains("Failed to compile assembly from source!", RunHost(dir, "Draw"));
        }
    }
}
