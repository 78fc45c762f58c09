using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace Subassembly
{
    class CH_DE_Kabelkanalformstein_einzuegig_V2020
    {
        /// <summary>
        /// Runs once per AppDomain before first use; every forwarding method depends on the fields
        /// it fills. If the template is missing and no proxy dll exists, reading the template
        /// throws and fails the type initializer.
        /// </summary>
        static CH_DE_Kabelkanalformstein_einzuegig_V2020()
        {
            string str_CurrFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string str_ProxyDllPath = Path.Combine(str_CurrFilePath, "211eddfc22b14836a8ebe5198638bd55_Proxy.dll");

            string str_AppPath = Path.GetDirectoryName(Application.ExecutablePath);
            string str_SubassemblyCodeTemplateFile = Path.Combine(str_AppPath, "ProxyDllTemplate.tpl");

            //Generate and compile proxy dll if necessary
            Boolean b_Generateandcompileproxydll = false;
            // Rebuild when the proxy is absent, or when the template's last write time is later
            // than the proxy's. Equal times keep the existing proxy.
            if (!File.Exists(str_ProxyDllPath))
            {
                b_Generateandcompileproxydll = true;
            }
            else if (File.Exists(str_SubassemblyCodeTemplateFile))
            {
                DateTime dt_ProxyDll_lastWriteTime = File.GetLastWriteTime(str_ProxyDllPath);
                DateTime dt_TemplateCS_lastWriteTime = File.GetLastWriteTime(str_SubassemblyCodeTemplateFile);
                if (dt_ProxyDll_lastWriteTime < dt_TemplateCS_lastWriteTime)
                {
                    b_Generateandcompileproxydll = true;
                }
            }
            else
            {
                // A proxy exists but the template is gone, so the existing proxy is loaded as it is.
            }

            if (b_Generateandcompileproxydll)
            {
                // Reached when the proxy is missing or older than the template; a missing proxy with
                // a missing template throws here, which fails the type initializer.
                String str_TemplateContent = File.ReadAllText(str_SubassemblyCodeTemplateFile);

                //replace placeholder with real value
                var str_proxyDllSourceCode = str_TemplateContent.Replace("%SubassemblyClassName_Proxy%","CH_DE_Kabelkanalformstein_einzuegig_V2020");
                // These replacement values must match the proxy file name and the type name looked
                // up in InitializeMethods.
                str_proxyDllSourceCode = str_proxyDllSourceCode.Replace("%XamlFileName_Proxy%","211eddfc22b14836a8ebe5198638bd55");
                str_proxyDllSourceCode = str_proxyDllSourceCode.Replace("%Version_Proxy%","13.0.613.0");

                //get assemblies referenced
                var  str_WFAssemblyPath = "System.Windows.Forms.dll";
                var  str_CSAssemblyPath = "Microsoft.CSharp.dll";
                var  str_SystemAssemblyPath = "System.dll";
                string[] assemblies = { str_WFAssemblyPath,  str_CSAssemblyPath,  str_SystemAssemblyPath };
                //Delete old dll if exists
                if (File.Exists(str_ProxyDllPath))
                    File.Delete(str_ProxyDllPath);
                //Compile code
                CompileCodes(str_proxyDllSourceCode, assemblies, str_ProxyDllPath);
            }

            //Init dll
            InitializeMethods(str_ProxyDllPath);
        }

  
        static void InitializeMethods(String dllFile)
        {
            try
            {
                Assembly dynamicAssembly = Assembly.LoadFrom(dllFile);
                // Passing true makes a missing type throw; the catch below rethrows it.
                Type subassemblyProxyType = dynamicAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.CH_DE_Kabelkanalformstein_einzuegig_V2020", true);
                _DrawMethod = subassemblyProxyType.GetMethod("Draw");
                _GetLogicalNamesMethod = subassemblyProxyType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = subassemblyProxyType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = subassemblyProxyType.GetMethod("GetOutputParameters");
                // Fields assigned before a later failure keep their values, so some methods may be
                // set while the instance is null.
                _subassemblyProxy = Activator.CreateInstance(subassemblyProxyType);
            }
            catch (Exception ex)
            {
                // An exception here escapes the static constructor, so every later use of this
                // class throws TypeInitializationException.
                throw new ApplicationException("Failed to load proxy dll!", ex);
            }
        }

        static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument is includeDebugInformation; the referenced assemblies resolve by
            // file name.
            var compileParameter = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
            compileParameter.GenerateExecutable = false;
            using (var csharpCodeProvider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var results = csharpCodeProvider.CompileAssemblyFromSource(compileParameter, sourceCodes);
                if (results.Errors.HasErrors)
                {
                    // An exception here escapes the static constructor, so every later use of this
                    // class throws TypeInitializationException.
                    throw new ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
                }
            }
        }

        private static object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;
  
        #region Subassembly public function definitions 

        /// <summary>
        /// Execute subassembly code definition
        /// </summary>
        public void Draw()
        {
            // If the proxy type has no Draw method, _DrawMethod is null and this throws
            // NullReferenceException; the same holds for the other forwarders.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
        /// <summary>
        /// Format input parameter and output parameter to dictionary format
        /// </summary>
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }
        /// <summary>
        /// Get the output parameter
        /// </summary>
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }
        /// <summary>
        /// Get the input parameters
        /// </summary>
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        #endregion
    }
}
