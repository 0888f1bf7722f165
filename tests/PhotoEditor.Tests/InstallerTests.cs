/*
 * Runs the setup installer with the parameters that the runner passes as /NAME=value. SystemRoot
 * points at a stub aspnet_regiis tree, so the test can read back the registration arguments from
 * that stub's log. It also checks the web.config written into a fresh temporary site folder.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Threading;
using System.Xml;
using PhotoEditorInstaller;
using Xunit;

namespace PhotoEditor.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void InstallWritesConfigAndRegistersVirtualDirectory()
        {
            // Climbs five folders from the test output to the repository root and then enters the
            // stubs folder.
            string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/aspnet_regiis"));
            string log = Path.Combine(stub, "Microsoft.NET/Framework/v2.0.50727/aspnet_regiis.log");
            // Removing the log first means the wait loop below sees only this run's registration.
            File.Delete(log);
            // The trailing slash lets site + "web.config" form a path.
            string site = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(site);
            Environment.SetEnvironmentVariable("SystemRoot", stub);
            PhotoEditor2Installer installer = new PhotoEditor2Installer();
            installer.Context = new InstallContext();
            installer.Context.Parameters["TS"] = "/LM/W3SVC/1";
            installer.Context.Parameters["VDIR"] = "PhotoEditor";
            installer.Context.Parameters["TD"] = site;

            // Mono has no folder access rules; the config is written before they are set.
            Assert.Throws<PlatformNotSupportedException>(() => installer.Install(new Hashtable()));

            XmlDocument doc = new XmlDocument();
            doc.Load(site + "web.config");
            // Every add entry except CacheLifeTime must hold a value under the /PhotoEditor/
            // virtual directory, and there must be five of them.
            XmlNodeList values = doc.SelectNodes("/configuration/*/add[@key!='CacheLifeTime']/@value");
            Assert.Equal(5, values.Count);
            foreach (XmlNode value in values)
                Assert.StartsWith("/PhotoEditor/", value.Value);
            // Polls for at most 50 × 100 ms, about five seconds, because the log may appear only
            // after Install has thrown.
            for (int i = 0; i < 50 && !File.Exists(log); i++)
                Thread.Sleep(100);
            // TS "/LM/W3SVC/1" and VDIR "PhotoEditor" combine into W3SVC/1/ROOT/PhotoEditor.
            Assert.Equal("-s W3SVC/1/ROOT/PhotoEditor", File.ReadAllText(log).Trim());
            Directory.Delete(site, true);
        }
    }
}
