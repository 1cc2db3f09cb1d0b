using System;
using SolnoRa.Common.Utils;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.Runtime.Services.Schedulation;

namespace SolnoRa.LiveUpdate.Client.ProductProviders
{
    /// <summary>
    /// Provider of the eBridge product. The installed product is described by the XML that
    /// ProductInformation.Write writes, at the path kept under ProductInformationKey in its
    /// options; Start registers the system task that installs the stored eBridge packages.
    /// </summary>
    public class eBridgeProductProvider : ProductProviderBase
    {
        public const string TASK_ID = "::EBRIDGEINSTALLER_TASK::";
        public const string ProductInformationKey = "ProductInformationPath";

        private eBridgeInstaller _installer;
        private string _storagePath = String.Empty;
        private Task _task = null;

        public eBridgeProductProvider()
        {
            _installer = new eBridgeInstaller(this);
        }

        public override string Name
        {
            get { return "eBridge"; }
        }

        public override string Description
        {
            get { return "eBridge"; }
        }

        /// <summary>
        /// Empty until options are set.
        /// </summary>
        public string ProductInformationPath
        {
            get { return (Options == null) ? String.Empty : Options[ProductInformationKey]; }
        }

        /// <summary>
        /// The storage.config of the storage that holds the downloaded packages.
        /// </summary>
        public string StoragePath
        {
            get { return _storagePath; }
        }

        /// <summary>
        /// Null when the file is not set or cannot be read.
        /// </summary>
        public override ProductInformation GetInformation()
        {
            return Misc.ReadXml(typeof(ProductInformation), ProductInformationPath) as ProductInformation;
        }

        protected override void OnSettingOptions()
        {
        }

        public override void SetStorage(string path)
        {
            _storagePath = path;
        }

        public override void Start(ILiveUpdateManager update)
        {
            if (update.Scheduler.SystemTasks[TASK_ID] == null)
            {
                Task _newtask = update.Scheduler.SystemTasks.Add(new Task());
                _newtask.Id = TASK_ID;
                _newtask.Description = "Installazione aggiornamenti eBridge";
                _newtask.Note = "Operazione di sistema";
                _newtask.Mode = TaskStartModes.daily;
                _newtask.Activated = false;
                update.Scheduler.Write();
            }
            _task = update.Scheduler.SystemTasks[TASK_ID];
            _task.Register(new eBridgeInstallerTask(this, _task));
        }

        public override void Stop(ILiveUpdateManager update)
        {
            if (_task != null)
                _task.UnRegister();
        }

        public override ProductInstallerBase Installer
        {
            get { return _installer; }
        }

        public override ProductOptionPanel ProductPanel
        {
            get { return new eBridgeOptionPanel(this); }
        }
    }
}
