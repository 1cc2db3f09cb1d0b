using System;
using System.Diagnostics;
using System.IO;
using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Client.ProductProviders
{
    /// <summary>
    /// Installs stored eBridge packages as the LiveUpdate installer does: a zip is extracted in a
    /// temporary folder and its setup.exe (or else an .exe in it) is run silently, an .exe is run
    /// from a copy. The packages run one after the other.
    /// </summary>
    public class eBridgeInstaller : ProductInstallerBase
    {
        private eBridgeProductProvider _provider;

        public eBridgeInstaller(eBridgeProductProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// eBridge can be updated only where its product information can be read.
        /// </summary>
        public override bool CanInstall
        {
            get { return _provider.GetInformation() != null; }
        }

        /// <summary>
        /// Clears the folders left by earlier installs.
        /// </summary>
        public override void CheckInstall()
        {
            try
            {
                Directory.Delete(TempDirectory, true);
            }
            catch { }
        }

        public override bool Launch(PendingResourceCollection resources)
        {
            bool _launched = false;
            foreach (PendingResource _resource in resources)
            {
                try
                {
                    string _setup = Prepare(_resource);
                    if (_setup != null)
                    {
                        using (Process _process = Process.Start(new ProcessStartInfo(_setup, "$SILENT$")))
                            _process.WaitForExit();
                        _launched = true;
                    }
                }
                catch { }
            }
            return _launched;
        }

        private string TempDirectory
        {
            get { return Path.Combine(Path.GetTempPath(), "eBridge Live Update"); }
        }

        private string Prepare(PendingResource resource)
        {
            string _folder = Path.Combine(TempDirectory, Guid.NewGuid().ToString());
            Directory.CreateDirectory(_folder);
            switch (Path.GetExtension(resource.FullPath).ToLower())
            {
                case ".zip":
                    new SolnoRa.Runtime.Compression.Zip.FastZip().ExtractZip(resource.FullPath, _folder, "");
                    break;
                case ".exe":
                    File.Copy(resource.FullPath, Path.Combine(_folder, resource.Name));
                    break;
            }
            string _setup = Path.Combine(_folder, "setup.exe");
            if (File.Exists(_setup))
                return _setup;
            string[] _programs = Directory.GetFiles(_folder, "*.exe");
            return (_programs.Length > 0) ? _programs[0] : null;
        }
    }
}
