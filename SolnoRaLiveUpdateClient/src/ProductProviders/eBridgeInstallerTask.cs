/*
 * Updates eBridge from stored packages as a scheduled task. CheckTask lets a run begin only when
 * the installed product information is readable. StartTask picks the qualifying eBridge resources
 * and hands them, oldest first, to the provider's installer. StopTask is reached after a caught
 * error too, so the run is recorded and the next date set.
 */
using System;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Runtime.Services.Schedulation;

namespace SolnoRa.LiveUpdate.Client.ProductProviders
{
    /// <summary>
    /// The "::EBRIDGEINSTALLER_TASK::" system task: installs, oldest first, the stored eBridge
    /// packages that are installable (a module newer than the installed one, whose minimum
    /// version the installed one reaches) and not flagged as not to install.
    /// </summary>
    internal class eBridgeInstallerTask : TaskRegistration
    {
        private eBridgeProductProvider _provider;

        public eBridgeInstallerTask(eBridgeProductProvider provider, Task task) : base(task)
        {
            _provider = provider;
        }

        public override bool CheckTask()
        {
            if (_provider.GetInformation() != null)
                return true;
            // The message is set here because Scheduler.Run ends a refused check as an error
            // without giving a message of its own.
            Task.LastErrorMessage = "Informazioni sul prodotto eBridge non disponibili.";
            return false;
        }

        public override void StartTask()
        {
            try
            {
                ModuleCollection _installed = _provider.GetInformation().GetModules();
                Storage _storage = Storage.Read(_provider.StoragePath);
                _storage.Refresh();
                PendingResourceCollection _resources = new PendingResourceCollection(_storage);
                foreach (PendingResource _resource in _storage.Resources)
                {
                    if (_resource.Contents.Name != _provider.Name || _resource.Type == PendingResourceTypes.Document || !_resource.CanInstall)
                        continue;
                    foreach (Module _module in _resource.Contents.GetModules())
                    {
                        Module _local = _installed[_module.Name];
                        // A module counts only when the installed product has a module of that
                        // name, its version is newer, and its MinimumVersion is at or below the
                        // installed version. With 2.1 installed, a module 2.3 needing 2.0
                        // qualifies, and one needing 2.2 does not.
                        if (_local != null && CompareVersion(_module.Version, _local.Version) > 0 && CompareVersion(_module.MinimumVersion, _local.Version) <= 0)
                        {
                            _resources.Add(_resource);
                            // One qualifying module is enough, and the break keeps the resource
                            // from being added more than once.
                            break;
                        }
                    }
                }
                _resources.Sort(PendingResourceSortBy.Date, PendingResourceSortOrder.Ascending);
                if (_resources.Count > 0)
                {
                    _provider.Installer.CheckInstall();
                    _provider.Installer.Launch(_resources);
                }
            }
            catch (Exception exc)
            {
                Task.LastErrorMessage = exc.Message;
            }
            base.StopTask();
        }

        /// <summary>
        /// Versions that do not parse count as 1.0.0.
        /// </summary>
        private int CompareVersion(string v1, string v2)
        {
            Version _version1 = new Version(1, 0, 0), _version2 = new Version(1, 0, 0);
            try { _version1 = new Version(v1); } catch { }
            try { _version2 = new Version(v2); } catch { }
            return _version1.CompareTo(_version2);
        }
    }
}
