using System;
using System.ServiceProcess;
using System.ComponentModel;
using System.Configuration.Install;

namespace SeaLiveUpdate
{
	// <summary>
	// Summary description for LiveUpdateInstaller.
	// </summary>
	[RunInstaller(true)]
	public class LiveUpdateInstaller : Installer
	{
        /// <summary>
        /// Public Constructor for LiveUpdateInstaller.
        /// </summary>
        public LiveUpdateInstaller()
        {
            // Registers the service to start automatically as LocalSystem, so no user name or
            // password is stored. ServiceName must equal the ServiceName set in LiveUpdate or the
            // control manager cannot match them. BITS is listed as a dependency, so Windows starts
            // it first.
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            serviceInstaller1 = new ServiceInstaller();
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            // 
            // serviceInstaller1
            // 
            serviceInstaller1.DisplayName = "LiveUpdate Gartevia";
            serviceInstaller1.ServiceName = "MineVex";
            serviceInstaller1.ServicesDependedOn = new String[] {
                "BITS"};
            serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // serviceProcessInstaller1
            // 
            serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;

            // Add Installer to the Collection
            Installers.AddRange(new System.Configuration.Install.Installer[] { serviceInstaller1, serviceProcessInstaller1 });
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Service Install Helper Class - Sets Installer Information in Registry
        /// </summary>
        private ServiceInstaller serviceInstaller1;
        /// <summary>
        /// Service Install Helper Class - Sets User Account Information in Registry 
        /// </summary>
        private ServiceProcessInstaller serviceProcessInstaller1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }
    }
}
