// Stand-in for the setup's installer runner (installutil). Mono's own runner gives installers no
// InstallContext, so /NAME=value parameters never reach them. This one runs every [RunInstaller(true)]
// installer of the assembly with those parameters: Install, then Commit, or Rollback on an error.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class InstallUtil
{
    static int Main(string[] args)
    {
        InstallContext context = new InstallContext();
        string assemblyPath = null;
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            if (arg.StartsWith("/") && eq > 1)
                context.Parameters[arg.Substring(1, eq - 1)] = arg.Substring(eq + 1);
            else
                assemblyPath = arg;
        }
        if (assemblyPath == null)
        {
            Console.WriteLine("Usage: installutil [/NAME=value ...] ASSEMBLY");
            return 1;
        }
        foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
        {
            RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                continue;
            Installer installer = (Installer)Activator.CreateInstance(type);
            installer.Context = context;
            Hashtable state = new Hashtable();
            try
            {
                installer.Install(state);
                installer.Commit(state);
                Console.WriteLine(type.FullName + ": installed.");
            }
            catch (Exception e)
            {
                Console.WriteLine(type.FullName + ": " + e.Message + " Rolling back.");
                installer.Rollback(state);
                return 1;
            }
        }
        return 0;
    }
}
