/*
 * Creates Openess instances after hooking an assembly resolver into the current AppDomain, so the
 * engineering assemblies Openess needs can be loaded from the install folder recorded in the
 * registry. The resolver is set up in the constructor, so a factory must exist before any Openess
 * is built.
 */
using System;

using Microsoft.Win32;
using System.IO;
using System.Reflection;


namespace TIA
{
    public class OpenessFactory
    {
        public OpenessFactory()
        {
            // Registered once per factory; a handler a former factory added is taken off first.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(myResolver);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(myResolver);
        }

        public Openess NewAPI()
        {
            Openess api = null;
            try
            {
                api = new Openess();
            }
            catch (Exception ex)
            {
                
                throw ex;
            }
            return api;
        }

        static Assembly myResolver(object sender, ResolveEventArgs args)
        {
            // this handler is called only when the common language runtime tries to bind to the assembly and fails
            string assemblyPath = "";

            // The simple name is the text before the first comma, so "Siemens.Engineering,
            // Version=..." gives "Siemens.Engineering.dll"; a name with no comma gets null.
            int indx = args.Name.IndexOf(',');
            if (indx == -1) return null;
            string shortName = args.Name.Substring(0, indx) + ".dll";

            // The WOW6432Node key is tried first and the native key second. A missing key, Path
            // value or file returns null, and the bind fails as it would without the handler.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432NODE\Siemens\Automation\_InstalledSW\TIAP13\TIA_Opns");
            if (rk == null)
            {
                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Siemens\Automation\_InstalledSW\TIAP13\TIA_Opns");
            }
            using (rk)
            {
                if (rk == null || rk.GetValue("Path") == null)
                {
                    return null;
                }
                assemblyPath = Path.Combine(rk.GetValue("Path").ToString(), @"PublicAPI\V13 SP1", shortName);
            }
            if (File.Exists(assemblyPath))
            {
                return (Assembly.LoadFrom(assemblyPath));
            }
            return null;
        }
    }
}
