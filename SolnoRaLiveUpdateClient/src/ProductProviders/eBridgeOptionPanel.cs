/*
 * Settings panel for the eBridge product provider. Redraw copies the stored product-information
 * path from the provider's options into the text box, and Apply writes the edited text back under
 * the same key, then raises OnAccepted. EnableDisable switches the text box and the button with
 * Active.
 */
using System;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common.UI;

namespace SolnoRa.LiveUpdate.Client.ProductProviders
{
    /// <summary>
    /// eBridge tab of the settings: the path of the file describing the installed eBridge.
    /// </summary>
    public class eBridgeOptionPanel : ProductOptionPanel
    {
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Button cmdApply;

        public eBridgeOptionPanel(eBridgeProductProvider product)
            : base(product)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblPath = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.cmdApply = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblPath.Location = new System.Drawing.Point(12, 16);
            this.lblPath.Size = new System.Drawing.Size(360, 16);
            this.lblPath.Text = "File delle informazioni sul prodotto eBridge installato:";
            this.txtPath.Location = new System.Drawing.Point(12, 36);
            this.txtPath.Size = new System.Drawing.Size(360, 20);
            this.cmdApply.Location = new System.Drawing.Point(292, 64);
            this.cmdApply.Size = new System.Drawing.Size(80, 23);
            this.cmdApply.Text = "Applica";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.cmdApply);
            this.Name = "eBridgeOptionPanel";
            this.Size = new System.Drawing.Size(390, 100);
            this.ResumeLayout(false);
        }

        public override void Redraw()
        {
            txtPath.Text = ProviderSection[eBridgeProductProvider.ProductInformationKey];
        }

        public override void EnableDisable()
        {
            txtPath.Enabled = Active;
            cmdApply.Enabled = Active;
        }

        private void cmdApply_Click(object sender, EventArgs e)
        {
            ProviderSection[eBridgeProductProvider.ProductInformationKey] = txtPath.Text;
            // The path is stored before OnAccepted, so whatever handles acceptance already sees
            // it.
            OnAccepted();
        }
    }
}
