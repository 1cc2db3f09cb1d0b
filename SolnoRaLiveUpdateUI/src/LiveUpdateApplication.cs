using System;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Runtime;
using System.Reflection;
using System.ComponentModel;

namespace SolnoRa.LiveUpdate.UI {
    /// <summary>
    /// Descrizione di riepilogo per LiveUpdateApplication.
    /// </summary>
    public class LiveUpdateApplication : System.ComponentModel.Component {
        private IContainer components;
        private ServerInformation _serverInfo;
        private LiveUpdateClient liveUpdateClient;
        /// <summary>
        /// Form corrente
        /// </summary>
        private Form _currentFormObject = null;

        /// <summary>
        /// MainForm
        /// </summary>
        private LiveUpdateForm _mainForm = null;
        #region Costruttori
        /// <summary>
        /// This constructor registers the component with the container, so it is disposed along
        /// with it.
        /// </summary>
        public LiveUpdateApplication(IContainer container) {
            container.Add(this);
            this.InitializeComponent();
        }
        public LiveUpdateApplication() {
            this.InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Forza la chiusura dell'applicazione
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // The console is closed and disposed separately, so a failure in Close still lets
                // Dispose run; the field is cleared so ShowConsole does not activate a disposed
                // form.
                if (this._mainForm != null) {
                    try {
                        this._mainForm.Close();
                    } catch { }
                    try {
                        this._mainForm.Dispose();
                    } catch { }

                    this._mainForm = null;
                }
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        #region Inizializza componenti
        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione: non modificare
        /// il contenuto del metodo utilizzando l'editor di codice.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.liveUpdateClient = new SolnoRa.LiveUpdate.Runtime.LiveUpdateClient(this.components);
            this.liveUpdateClient.Connected += new SolnoRa.LiveUpdate.Runtime.LiveUpdateClientEventHandler(this.liveUpdateClient_Connected);
            this.liveUpdateClient.Disconnected += new SolnoRa.LiveUpdate.Runtime.LiveUpdateClientEventHandler(this.liveUpdateClient_Disconnected);
            this.liveUpdateClient.RequestUpdate += new SolnoRa.LiveUpdate.Runtime.LiveUpdateClientRequestEventHandler(this.liveUpdateClient_RequestUpdate);
        }
        #endregion

        #region Attivazione
        /// <summary>
        /// Inizializza la connessione ed il servizio se non già fatto
        /// </summary>
        public void Start() {
            // Any open connection is closed first, so Start can be called again to reconnect, for
            // example after the server settings change.
            this.Stop();
            // Reading ServerInformation here loads server.config on first use.
            this.liveUpdateClient.Connect(this.ServerInformation.Server, this.ServerInformation.Port);
        }
        /// <summary>
        /// Disconnette il servizio
        /// </summary>
        public void Stop() {
            if (this.IsConnected) {
                this.liveUpdateClient.Disconnect();
            }
        }
        #endregion

        #region Proprietà
        /// <summary>
        /// Form corrente
        /// </summary>
        [Browsable(false)]
        public Form CurrentForm { get { return _currentFormObject; } set { _currentFormObject = value; } }
        /// <summary>
        /// Stato del server
        /// </summary>
        [Browsable(false)]
        public ServerState ServerState { get { return this.liveUpdateClient.ServerState; } }

        [Browsable(false)]
        public LiveUpdateClient LiveUpdateClient { get { return this.liveUpdateClient; } }
        #endregion

        #region Exit & Co.
        /// <summary>
        /// Se è presente un file exit.command nella directory di root allora si può uscire
        /// dall'applicazione in modo forzato
        /// </summary>
        /// <returns></returns>
        public bool CanExit() {
            // The marker is consumed: it is deleted right after the check, so only the first call
            // after the file appears returns true. A failed delete is ignored and the file stays
            // in place, so later calls return true again.
            bool ret = File.Exists(AppPath("exit.command"));
            try {
                File.Delete(AppPath("exit.command"));
            }
            catch { }
            return ret;
        }
        public bool Question(string message) {
            bool ret = false;
            // With a current form the box is owned by it and stays on top of it; otherwise it has
            // no owner.
            if (this.CurrentForm != null) {
                // Button2 is the default button, so pressing Enter answers No.
                ret = (MessageBox.Show(this.CurrentForm, message, "Attenzione!!", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes);
            } else {
                ret = (MessageBox.Show(message, "Attenzione!!", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes);
            }
            return ret;
        }
        public void Information(string message) {
            if (this.CurrentForm != null) {
                MessageBox.Show(this.CurrentForm, message, "Informazione", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            } else {
                MessageBox.Show(message, "Informazione", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }
        public void Exclamation(string message) {
            if (this.CurrentForm != null) {
                MessageBox.Show(this.CurrentForm, message, "Attenzione!!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            } else {
                MessageBox.Show(message, "Attenzione!!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Window
        /// <summary>
        /// Mostra la selezione del server
        /// </summary>
        public void ShowServerSelection() {
            using(ServerForm dialog = new ServerForm(this)) {
                this.ShowDialog(dialog);
            }
        }
        /// <summary>
        /// Mostra la console. Se è già aperta la porta davanti
        /// </summary>
        public void ShowConsole() {
            // A non-null _mainForm means the console is already open, so it is only brought to the
            // front and no second instance is created.
            if (this._mainForm != null) {
                this._mainForm.Activate();
            }
            else {
                try {
                    // The using block disposes the console when its modal loop ends; _mainForm is
                    // cleared afterwards so the next call creates a new form instead of activating
                    // a disposed one.
                    using(this._mainForm = new LiveUpdateForm(this)) {
                        this.ShowDialog(this._mainForm);
                    }
                }
                catch { }
                this._mainForm = null;
            }
        }
        /// <summary>
        /// Mostra la finestra passata assegnandole la proprietà CurrentForm. Se non è impostato
        /// ShowInTaskbar lo imposta passandolo come owner.
        /// </summary>
        public DialogResult ShowDialog(Form dialogForm) {
            // Cancel is returned when ShowDialog throws, because every exception from showing the
            // dialog is swallowed.
            DialogResult ret = DialogResult.Cancel;
            Form backForm = this._currentFormObject;
            this._currentFormObject = dialogForm;
            // The new dialog is forced into the taskbar when the form it replaces is hidden, so a
            // dialog owned by an invisible form can still be reached from the taskbar; a
            // ShowInTaskbar already set to true is never cleared.
            this._currentFormObject.ShowInTaskbar = (this._currentFormObject.ShowInTaskbar || (backForm != null && !backForm.Visible));
            if (backForm == null) {
                try {
                    ret = dialogForm.ShowDialog();
                }
                catch { }
            }
            else {
                try {
                    ret = dialogForm.ShowDialog(backForm);
                }
                catch { }
            }
            // The previous form is restored after the dialog closes, even when ShowDialog threw,
            // so nested calls unwind like a stack and CurrentForm never stays on a closed dialog.
            this._currentFormObject = backForm;
            return ret;
        }
        #endregion

        #region Proprietà
        /// <summary>
        /// Restituisce true se connesso al server
        /// </summary>
        public bool IsConnected { get { return this.liveUpdateClient.IsConnected; } }
        /// <summary>
        /// Restituisce l'oggetto contenente le informazioni sul server e sulla porta
        /// a cui connettersi o su cui effettuare il binding
        /// </summary>
        public ServerInformation ServerInformation {
            get {
                // The config file is read only once; later edits to server.config are not seen by
                // this instance.
                if (this._serverInfo == null) {
                    this._serverInfo = ServerInformation.Read(AppPath("server.config"));
                }
                return this._serverInfo;
            }
        }
        /// <summary>
        /// help Path
        /// </summary>
        public string HelpPath { get { return AppPath("LiveUpdate.chm"); } }
        /// <summary>
        /// Restituisce il path dell'applicazione
        /// </summary>
        public string AppPath() {
            // Combining with an empty string returns just the assembly directory.
            return this.AppPath(string.Empty);
        }
        /// <summary>
        /// Restituisce il path dell'applicazione
        /// </summary>
        public string AppPath(string path) {
            // The base directory is the folder of the executing assembly, not the process working
            // directory, so the paths stay the same wherever the program is launched from.
            string curDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(curDir, path);
        }

        #endregion
        #region LiveUpdateClient
        private void liveUpdateClient_Connected(object sender, LiveUpdateClientEventArgs e) {
        }
        private void liveUpdateClient_Disconnected(object sender, LiveUpdateClientEventArgs e) {
        }
        private void liveUpdateClient_RequestUpdate(object sender, LiveUpdateClientRequestEventArgs e) {
        }
        #endregion

        public static Version Version {
            get {
                try {
                    return new Version(LiveUpdateManager.Version);
                }
                catch { }
                return new Version(1, 0, 0, 0);
            }
        }
    }
}
