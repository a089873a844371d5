/*
 * Finds assemblies the runtime could not locate, with a signature that fits the
 * AppDomain.AssemblyResolve event. It first returns an already loaded assembly whose full name
 * matches exactly. Failing that, it loads "<simple name>.dll" from an IXVEVO/Assemblies folder
 * beside the executing assembly. Every failure path logs a warning or note and returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore.Helper
{
    public class AssemblyResolver
    {
        private static readonly ILogger Log = LogService.GetInstance();

        private const string ResourcesExtension = ".resources";

        private const string DllExtension = "dll";

        private const string FolderName = "IXVEVO/Assemblies";

        private const char Separator = ',';

        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                if (args == null || string.IsNullOrEmpty(args.Name))
                {
                    Log.Warn("Conflicting assembly name is null or argument is empty.");
                    return null;
                }

                Log.Info("Resolving assembly conflict for " + args.Name);
                // Any requested name that contains ".resources" anywhere is declined with null.
                if (args.Name.Contains(ResourcesExtension))
                {
                    Log.Info("Conflicting assembly is a resource file.");
                    return null;
                }

                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault((Assembly a) => a.FullName == args.Name);
                if (assembly != null)
                {
                    Log.Info("Conflicting assembly is already loaded.");
                    return assembly;
                }

                string[] nameParts = args.Name.Split(Separator);
                if (nameParts.Length == 0)
                {
                    Log.Warn("Conflicting assembly name could not be retrieved.");
                    return null;
                }

                string fileName = nameParts[0] + ".dll";
                string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string assemblyUri = "file:///" + directoryName + "/IXVEVO/Assemblies/" + fileName;
                Log.Info("Loading conflicting assembly: " + fileName);
                // LoadFrom is given a file URI; any failure here, such as a missing file, is
                // caught below and returned as null.
                return Assembly.LoadFrom(assemblyUri);
            }
            catch (Exception ex)
            {
                Log.Warn("Conflicting assembly could not be loaded successfully: " + ex.Message);
                return null;
            }
        }
    }
}
