using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using SolnoRa.Common;
using SolnoRa.Common.IPC;
using SolnoRa.LiveUpdate.Runtime;
using Server = SolnoRa.Common.IPC.Server;
using Message = SolnoRa.Common.IPC.Message;

namespace SeaLiveUpdate
{
    /// <summary>
    /// Runs either under the service control manager or standalone with /start. /stop asks a
    /// running standalone instance to stop through the named IPC server.
    /// </summary>
    public class LiveUpdate : ServiceBase
    {
        /// <summary>
        /// The standalone server and the /stop client must both use this same name.
        /// </summary>
        private const string SERVER_NAME = "sealuserver";
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private LiveUpdateServer liveUpdateServer1;
        private bool _standAloneExecution;
        private Server _ipcServer;
        private static Mutex mutex;
        private ManualResetEvent _event = null;
        private Thread _startThread = null;
        private Thread _ipcThread = null;

        public LiveUpdate(bool standAloneExecution)
            : this()
        {
            _standAloneExecution = standAloneExecution;
        }

        public LiveUpdate()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// A /start or /stop switch bypasses the service dispatcher. Otherwise Run blocks and
        /// expects to be launched by the control manager.
        /// </summary>
        private static void Main()
        {
            if (CommandLineContains("/start") || CommandLineContains("/stop"))
            {
                ExecuteCommand();
                return;
            }
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new LiveUpdate() };
            Run(ServicesToRun);
        }

        private static void ExecuteCommand()
        {
            string command = null;
            try
            {
                command = "/start";
                if (CommandLineContains(command))
                {
                    StandAloneStart(new LiveUpdate(true));
                    return;
                }

                command = "/stop";
                if (CommandLineContains(command))
                {
                    StandAloneStop(new LiveUpdate(true));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Standalone runs have no console, so a failure is shown in a message box naming
                // the switch that was being run.
                MessageBox.Show("Errore in esecuzione " + command + ": " + ex.Message, "Attenzione!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static bool StandAloneStart(LiveUpdate liveUpdateInstance)
        {
            // Returns false without starting anything when the named mutex exists or a standalone
            // server already answers.
            if (IsAlreadyRunning() || new Client(SERVER_NAME).ServerRunning)
            {
                return false;   //Esiste già un'altra istanza in esecuzione
            }
            liveUpdateInstance.InnerStart();
            liveUpdateInstance.StartIpcServer();
            return true;
        }

        private void StartIpcServer()
        {
            _ipcThread = new Thread(new ThreadStart(IpcServer));
            _ipcThread.Start();
        }

        private void IpcServer()
        {
            //IPC Communication Start Server       
            // Create Server.
            if (_standAloneExecution)
            {
                try
                {
                    _ipcServer = new Server(SERVER_NAME);
                    _ipcServer.MessageReceived += _ipcServer_MessageReceived;
                    _ipcServer.Initialize();
                    // Polls once a second and keeps the message pump alive until the start thread
                    // clears _event after a stop.
                    while (_event != null)  //Sono in standalone e fino a quando non ricevo il comando di stop, non esco.
                    {
                        try { Application.DoEvents(); } catch { } // senza display (Mono) non c'è coda messaggi
                        Thread.Sleep(1000);
                    }
                    _ipcServer.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        private static void StandAloneStop(LiveUpdate liveUpdateInstance)
        {
            Client client = new Client(SERVER_NAME);
            // If no standalone server is listening, /stop does nothing.
            if (client.ServerRunning)
            {
                Message stopMessage = new Message(MessageCode.StopService);
                client.SendMessage(stopMessage);                
            }
        }


        private static bool CommandLineContains(string searchArg)
        {
            foreach (string s in Environment.GetCommandLineArgs())
            {
                // Case-insensitive, whole-argument match. Argument 0 is the executable path.
                if (String.Compare(s, searchArg, true) == 0)
                    return true;
            }
            return false;
        }

        private static bool IsAlreadyRunning()
        {
            string strLoc = Assembly.GetExecutingAssembly().Location;
            FileSystemInfo fileInfo = new FileInfo(strLoc);
            string sExeName = fileInfo.Name;
            bool bCreatedNew;

            // The Global prefix makes the name visible across sessions. Copies with the same file
            // name in different folders count as the same instance.
            mutex = new Mutex(true, "Global\\" + sExeName, out bCreatedNew);
            if (bCreatedNew)
                mutex.ReleaseMutex();
            return !bCreatedNew;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // InitializeComponent
            //
            CanShutdown = true;
            ServiceName = "MineVex";
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set things in motion so your service can do its work.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            InnerStart();
        }

        private void InnerStart()
        {
            // Created unsignaled before either thread starts, so the IPC loop of a standalone start
            // sees it, and the start thread's WaitOne blocks until InnerStop calls Set.
            _event = new ManualResetEvent(false);
            _startThread = new Thread(new ThreadStart(starting));
            _startThread.Start();
        }

        private void starting()
        {
            // Retries every 2 seconds until Start succeeds or a stop has set the event. Any
            // exception from construction or Start is swallowed and retried.
            while (_event != null && !_event.WaitOne(0))
            {
                try
                {
                    if (liveUpdateServer1 == null)
                        liveUpdateServer1 = new LiveUpdateServer();
                    if (liveUpdateServer1 != null)
                    {
                        liveUpdateServer1.Start();
                        break;
                    }
                }
                catch
                {
                }
                Thread.Sleep(2000);
            }

            if (_event != null)
            {
                // After the stop, the event is closed and nulled so the IPC loop ends and a second
                // InnerStop does nothing.
                _event.WaitOne();
                _event.Close();
                _event = null;
            }
        }

        /// <summary>
        /// Stop this service.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            InnerStop();
        }

        private void InnerStop()
        {
            if (_event != null)
            {
                try
                {
                    // Stop failures are ignored so that Dispose still runs and the waiting start
                    // thread is still released.
                    try
                    {
                        if (liveUpdateServer1 != null)
                            liveUpdateServer1.Stop();
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    if (liveUpdateServer1 != null)
                        liveUpdateServer1.Dispose();
                }
                _event.Set();
            }
        }

        private void _ipcServer_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            switch (e.Message.Code)
            {
                case MessageCode.StopService:
                    // This is the only code handled. Any other message code is ignored.
                    InnerStop();
                    break;
            }
        }
    }
}
