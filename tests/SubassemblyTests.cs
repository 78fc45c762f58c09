/*
 * Runs the example host under mono in a fresh temporary copy of its build output for each case,
 * then checks the exit code, the combined console output and the proxy file on disk. The cases
 * cover a first run, rebuilds driven by the template's timestamp, and two setups in which the host
 * must fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SubassemblyTests
{
    /// <summary>
    /// The subassembly's static constructor runs once per process, so each case runs the example host
    /// with mono in a fresh copy of its build output.
    /// </summary>
    public class SubassemblyTests : IDisposable
    {
        /// <summary>
        /// Each forwarded call prints this exact prefix followed by the method name, so removing it
        /// leaves only the names.
        /// </summary>
        const string Filled = "CH_DE_Kabelkanalformstein_einzuegig_V2020 211eddfc22b14836a8ebe5198638bd55 13.0.613.0 ";

        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string Template => Path.Combine(dir, "ProxyDllTemplate.tpl");
        string Proxy => Path.Combine(dir, "211eddfc22b14836a8ebe5198638bd55_Proxy.dll");

        public SubassemblyTests()
        {
            // Under tests/bin/<configuration>/<framework>/ the parent folder's name is the
            // configuration, such as Debug. The relative path then climbs four levels to the
            // repository root.
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string built = Path.Combine(AppContext.BaseDirectory, "../../../../example/bin", configuration, "net48");
            Directory.CreateDirectory(dir);
            // Any proxy in the build output is skipped, so every case starts with only the
            // template.
            foreach (string file in Directory.GetFiles(built))
                if (!file.Contains("_Proxy.dll"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        }

        public void Dispose() => Directory.Delete(dir, true);

        (int ExitCode, string Output) RunHost()
        {
            var start = new ProcessStartInfo("mono", "SubassemblyHost.exe")
            {
                WorkingDirectory = dir,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var host = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is drained, so a full pipe on either
                // side cannot stall the host.
                var error = host.StandardError.ReadToEndAsync();
                string output = host.StandardOutput.ReadToEnd() + error.Result;
                host.WaitForExit();
                return (host.ExitCode, output);
            }
        }

        [Fact]
        public void FirstUseBuildsTheProxyAndForwardsEachCall()
        {
            var run = RunHost();

            Assert.Equal(0, run.ExitCode);
            Assert.Equal(
                new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" },
                run.Output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Replace(Filled, "")));
            Assert.True(File.Exists(Proxy));
        }

        [Fact]
        public void ProxyIsRebuiltOnlyWhenTheTemplateIsNewer()
        {
            RunHost();
            File.WriteAllText(Template, File.ReadAllText(Template).Replace("Console.WriteLine(", "Console.WriteLine(\"changed \" + "));

            // With equal timestamps the template is not newer, so the proxy from the first run is
            // used unchanged.
            File.SetLastWriteTimeUtc(Template, File.GetLastWriteTimeUtc(Proxy));
            Assert.DoesNotContain("changed", RunHost().Output);

            // One minute later the template counts as newer, so the edited text is compiled.
            File.SetLastWriteTimeUtc(Template, File.GetLastWriteTimeUtc(Proxy).AddMinutes(1));
            Assert.Contains("changed " + Filled + "Draw", RunHost().Output);

            // The proxy built in the step above is kept and still loads when no template exists.
            File.Delete(Template);
            Assert.Contains("changed " + Filled + "Draw", RunHost().Output);
        }

        [Theory]
        [InlineData("template that does not compile", "Failed to compile assembly from source!")]
        [InlineData("no template and no proxy", "TypeInitializationException")]
        public void ErrorPathsFailTheHost(string setup, string error)
        {
            if (setup == "template that does not compile")
                File.WriteAllText(Template, "not C#");
            else
                File.Delete(Template);

            var run = RunHost();

            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains(error, run.Output);
        }
    }
}
