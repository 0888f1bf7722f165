/*
 * Runs as an installer custom action that prepares an ASP.NET 2.0 application in IIS. It first
 * runs aspnet_regiis to install script maps at the virtual directory path built from the TS and
 * VDIR parameters. It then loads a web.config embedded in this assembly, prefixes selected path
 * settings with the virtual directory, and saves the result into the TD target folder. Finally it
 * grants Modify rights on cache folders to the ASPNET or NETWORK SERVICE account, writing start
 * and end markers to Installation.log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Xml;

namespace PhotoEditorInstaller {
    /// <summary>
    /// RunInstaller(true) lets setup custom actions and InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class PhotoEditor2Installer : Installer {

        private IContainer components;

        public PhotoEditor2Installer() {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
        }

        public override void Install(IDictionary stateSaver) {
            base.Install(stateSaver);

            // The aspnet_regiis step runs only when the installer passed parameters, and it then
            // reads TS and VDIR.
            if (Context.Parameters.Count > 0)
            {
                string VDirName = Context.Parameters["TS"];
                string VDir = Context.Parameters["VDIR"];

                if (VDirName.StartsWith("/LM/"))
                {
                    // A metabase path such as "/LM/W3SVC/1" becomes "W3SVC/1", so with VDIR
                    // "PhotoEditor" the arguments are "-s W3SVC/1/ROOT/PhotoEditor".
                    VDirName = VDirName.Substring(4);
                }

                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

                // The tool path is fixed to the .NET 2.0 framework folder under the Windows
                // directory.
                psi.FileName = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "Microsoft.NET\\Framework\\v2.0.50727\\aspnet_regiis.exe");
                psi.Arguments = String.Format("-s {0}/ROOT/{1}", VDirName, VDir);

                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;

                // Waiting for the process keeps script-map registration ahead of the config edit;
                // its exit code is not checked.
                using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(psi))
                    proc.WaitForExit();
            }

            // The relative file name puts the log in the process's current directory.
            StreamWriter log = new StreamWriter("Installation.log");
            log.AutoFlush = true;

            try {
                string VDir = Context.Parameters["VDIR"];

                // Trailing slashes, backslashes, tabs and spaces are stripped, so "PhotoEditor/ "
                // becomes "PhotoEditor".
                while (VDir[VDir.Length - 1] == '\\' || VDir[VDir.Length - 1] == '/' || VDir[VDir.Length - 1] == '\t' || VDir[VDir.Length - 1] == ' ')
                {
                    VDir = VDir.Remove(VDir.Length - 1);
                }

                log.WriteLine("Starting Edit of the config file");

                Assembly asm = Assembly.GetExecutingAssembly();
                XmlDocument doc = new XmlDocument();

                // The embedded resource name is the assembly name followed by ".web.config".
                using (Stream stream = asm.GetManifestResourceStream(asm.GetName().Name + ".web.config"))
                    doc.Load(stream);

                string[] appSettingAncestors = { "Aurigma.GraphicsMill.AjaxControls", "Aurigma.PhotoEditor" };
                string[] keys = { "ClientScriptsLocation", "RelativePublicCachePath", "RelativePrivateCachePath", "EffectListFileName", "PhotoEditorLocation", "CacheLocation" };

                foreach (string appSettingAncestor in appSettingAncestors)
                {
                    // Each named section directly under <configuration> is walked, and only its
                    // <add> children are edited.
                    foreach (XmlNode node in doc["configuration"][appSettingAncestor])
                    {
                        if (node.Name == "add")
                        {
                            bool keyIsFound = false;
                            foreach (string key in keys)
                            {
                                // Key names are matched case-insensitively.
                                if (node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                                {
                                    keyIsFound = true;
                                }
                            }

                            if (keyIsFound)
                            {
                                // With VDIR "PhotoEditor" and value "Scripts" the result is
                                // "/PhotoEditor/Scripts". A value that is already rooted is
                                // returned unchanged by Path.Combine.
                                node.Attributes.GetNamedItem("value").Value = Path.Combine("/" + VDir + "/", node.Attributes.GetNamedItem("value").Value);
                            }

                        }
                    }
                }

                string targetDir = Context.Parameters["TD"];
                // TD is joined by plain concatenation, so it must end with a path separator.
                FileInfo configFile = new FileInfo(targetDir + "web.config");
                doc.Save(configFile.FullName);

                string[] targetSubDirs = { "GraphicsMill\\PublicCache", "GraphicsMill\\PrivateCache", "App_Data\\PhotoEditor\\Cache" };

                foreach (string targetSubDir in targetSubDirs)
                {
                    DirectoryInfo di = new DirectoryInfo(targetDir + targetSubDir);
                    System.Security.AccessControl.DirectorySecurity security = di.GetAccessControl(System.Security.AccessControl.AccessControlSections.Access);
                    // Each flag starts true and becomes false if adding that account's rule
                    // throws.
                    bool aspnetIsFound = true;
                    bool networkServiceIsFound = true;

                    try
                    {
                        security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("ASPNET", System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.AccessControlType.Allow));
                    }
                    catch (Exception exc)
                    {
                        aspnetIsFound = false;
                    }

                    try
                    {
                        security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("NETWORK SERVICE", System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.AccessControlType.Allow));
                    }
                    catch (Exception exc)
                    {
                        networkServiceIsFound = false;
                    }

                    if (!aspnetIsFound && !networkServiceIsFound)
                    {
                        // The install fails only when neither account could be used for a folder.
                        throw new Exception("Users \"ASPNET\" and \"NETWORK SERVICE\" was not found");
                    }

                    // The updated ACL is written back only after at least one rule was added.
                    di.SetAccessControl(security);
                }
            }
            finally {
                // Because this runs in finally, the log is closed even when an error aborts the
                // install.
                log.WriteLine("Ending edit of config file");
                log.Close();
            }
        }
    }
}
