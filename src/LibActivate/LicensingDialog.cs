/*
 * Modal dialog that lets the user pick one of three licensing options. Continue closes with OK and
 * Quit closes with Cancel. Continue stays disabled until a radio button is checked. A
 * license-system change notification also closes the dialog with OK, whatever is selected.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LibActivate
{
  public partial class LicensingDialog : System.Windows.Forms.Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Runtime.InteropServices.GCHandle gcHandle;
    private unsafe boost.signals2.scoped_connection* licenseSystemChangeConnection;
    private System.Windows.Forms.RadioButton radioButtonSignInToSignals;
    private System.Windows.Forms.RadioButton radioButtonUseActivationCode;
    private System.Windows.Forms.RadioButton radioButtonFreeTrials;
    private System.Windows.Forms.Button buttonContinue;
    private System.Windows.Forms.Button buttonQuit;
    private System.Windows.Forms.Label labelLicensing;
    private System.Windows.Forms.Label labelSignals;
    private System.Windows.Forms.Label labelFlexera;

    // a class to show a dialog so the user can choose how to licence the com/dll

    public LicensingDialog() : base()
    {
      //
      // Required for Windows Form Designer support
      //
      bool success = false;
      // The change notification is connected before the controls are created. If any step throws,
      // the finally block disposes the partly built form so it is not left half constructed.
      try
      {
        ConnectLicenseSystemChanged();
        InitializeComponent();
        InitializeRadioButtons();
        UpdateContinueButton();
        this.ControlBox = false;
        success = true;
      }
      finally
      {
        if (!success)
          base.Dispose(true);
      }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // On explicit disposal, ReleaseResources runs first. base.Dispose sits in a finally block so
      // the form is still released if ReleaseResources throws.
      if (disposing)
      {
        try
        {
          ReleaseResources();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    private unsafe void ConnectLicenseSystemChanged()
    {
      // The slot reaches the dialog through the GCHandle, as a native slot would.
      this.gcHandle = GCHandle.Alloc(this);
      System.IntPtr self = GCHandle.ToIntPtr(this.gcHandle);
      this.licenseSystemChangeConnection = (boost.signals2.scoped_connection*)Marshal.AllocHGlobal(sizeof(boost.signals2.scoped_connection));
      *this.licenseSystemChangeConnection = LicenseSystem.Changed.connect(() => ((LicensingDialog)GCHandle.FromIntPtr(self).Target).HandleLicenseSystemChanged());
    }

    private void InitializeRadioButtons()
    {
      this.radioButtonSignInToSignals.Checked = LicenseSystem.Choice == LicensingChoice.SignalsAccount;
      this.radioButtonUseActivationCode.Checked = LicenseSystem.Choice == LicensingChoice.ActivationCode;
      this.radioButtonFreeTrials.Checked = LicenseSystem.Choice == LicensingChoice.FreeTrial;
    }

    // Releases what the constructor took; Dispose may run it more than once.
    private unsafe void ReleaseResources()
    {
      if (this.licenseSystemChangeConnection != null)
      {
        this.licenseSystemChangeConnection->disconnect();
        Marshal.FreeHGlobal((System.IntPtr)this.licenseSystemChangeConnection);
        this.licenseSystemChangeConnection = null;
      }
      if (this.gcHandle.IsAllocated)
        this.gcHandle.Free();
      if (this.components != null)
        this.components.Dispose();
    }

  #region Windows Form Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    public void InitializeComponent()
    {
      this.radioButtonSignInToSignals = new System.Windows.Forms.RadioButton();
      this.radioButtonUseActivationCode = new System.Windows.Forms.RadioButton();
      this.radioButtonFreeTrials = new System.Windows.Forms.RadioButton();
      this.buttonContinue = new System.Windows.Forms.Button();
      this.buttonQuit = new System.Windows.Forms.Button();
      this.labelLicensing = new System.Windows.Forms.Label();
      this.labelSignals = new System.Windows.Forms.Label();
      this.labelFlexera = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // radioButtonSignInToSignals
      // 
      this.radioButtonSignInToSignals.AutoSize = true;
      this.radioButtonSignInToSignals.Location = new System.Drawing.Point(12, 35);
      this.radioButtonSignInToSignals.Name = "radioButtonSignInToSignals";
      this.radioButtonSignInToSignals.Size = new System.Drawing.Size(101, 17);
      this.radioButtonSignInToSignals.TabIndex = 0;
      this.radioButtonSignInToSignals.Text = "Signals account";
      this.radioButtonSignInToSignals.UseVisualStyleBackColor = true;
      this.radioButtonSignInToSignals.CheckedChanged += new System.EventHandler(this.radioButtonSignInToSignals_CheckedChanged);
      // 
      // radioButtonUseActivationCode
      // 
      this.radioButtonUseActivationCode.AutoSize = true;
      this.radioButtonUseActivationCode.Location = new System.Drawing.Point(12, 91);
      this.radioButtonUseActivationCode.Name = "radioButtonUseActivationCode";
      this.radioButtonUseActivationCode.Size = new System.Drawing.Size(99, 17);
      this.radioButtonUseActivationCode.TabIndex = 1;
      this.radioButtonUseActivationCode.Text = "Activation code";
      this.radioButtonUseActivationCode.UseVisualStyleBackColor = true;
      this.radioButtonUseActivationCode.CheckedChanged += new System.EventHandler(this.radioButtonUseActivationCode_CheckedChanged);
      // 
      // radioButtonFreeTrials
      // 
      this.radioButtonFreeTrials.AutoSize = true;
      this.radioButtonFreeTrials.Location = new System.Drawing.Point(12, 147);
      this.radioButtonFreeTrials.Name = "radioButtonFreeTrials";
      this.radioButtonFreeTrials.Size = new System.Drawing.Size(65, 17);
      this.radioButtonFreeTrials.TabIndex = 2;
      this.radioButtonFreeTrials.Text = "Free trial";
      this.radioButtonFreeTrials.UseVisualStyleBackColor = true;
      this.radioButtonFreeTrials.CheckedChanged += new System.EventHandler(this.radioButtonFreeTrials_CheckedChanged);
      // 
      // buttonContinue
      // 
      this.buttonContinue.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.buttonContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonContinue.Location = new System.Drawing.Point(210, 171);
      this.buttonContinue.Name = "buttonContinue";
      this.buttonContinue.Size = new System.Drawing.Size(75, 23);
      this.buttonContinue.TabIndex = 3;
      this.buttonContinue.Text = "Continue";
      this.buttonContinue.UseVisualStyleBackColor = true;
      this.buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
      // 
      // buttonQuit
      // 
      this.buttonQuit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.buttonQuit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonQuit.Location = new System.Drawing.Point(293, 171);
      this.buttonQuit.Name = "buttonQuit";
      this.buttonQuit.Size = new System.Drawing.Size(75, 23);
      this.buttonQuit.TabIndex = 4;
      this.buttonQuit.Text = "Quit";
      this.buttonQuit.UseVisualStyleBackColor = true;
      // 
      // labelLicensing
      // 
      this.labelLicensing.AutoSize = true;
      this.labelLicensing.Location = new System.Drawing.Point(12, 12);
      this.labelLicensing.Margin = new System.Windows.Forms.Padding(0);
      this.labelLicensing.Name = "labelLicensing";
      this.labelLicensing.Size = new System.Drawing.Size(315, 13);
      this.labelLicensing.TabIndex = 5;
      this.labelLicensing.Text = "This product can be licensed in different ways. Choose an option:";
      // 
      // labelSignals
      // 
      this.labelSignals.AutoSize = true;
      this.labelSignals.Location = new System.Drawing.Point(27, 55);
      this.labelSignals.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.labelSignals.MaximumSize = new System.Drawing.Size(350, 0);
      this.labelSignals.Name = "labelSignals";
      this.labelSignals.Size = new System.Drawing.Size(346, 26);
      this.labelSignals.TabIndex = 6;
      this.labelSignals.Text = "Use this option if you have a Signals account that includes a license for Signals"
        + " ChemDraw.";
      // 
      // labelFlexera
      // 
      this.labelFlexera.AutoSize = true;
      this.labelFlexera.Location = new System.Drawing.Point(27, 111);
      this.labelFlexera.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.labelFlexera.MaximumSize = new System.Drawing.Size(350, 0);
      this.labelFlexera.Name = "labelFlexera";
      this.labelFlexera.Size = new System.Drawing.Size(307, 26);
      this.labelFlexera.TabIndex = 7;
      this.labelFlexera.Text = "Use this option if you have been given an activation code. The activation code wi"
        + "ll look similar to ABCD-EFGH-IJKL-MNOP.";
      // 
      // LicensingDialog
      // 
      this.AcceptButton = this.buttonContinue;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonQuit;
      this.ClientSize = new System.Drawing.Size(378, 204);
      this.Controls.Add(this.buttonQuit);
      this.Controls.Add(this.buttonContinue);
      this.Controls.Add(this.radioButtonFreeTrials);
      this.Controls.Add(this.radioButtonUseActivationCode);
      this.Controls.Add(this.radioButtonSignInToSignals);
      this.Controls.Add(this.labelLicensing);
      this.Controls.Add(this.labelSignals);
      this.Controls.Add(this.labelFlexera);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "LicensingDialog";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Licensing";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  #endregion

    #region Button button handlers
    private void UpdateContinueButton()
    {
      // CheckedChanged fires for the button losing its check as well as the one gaining it, so the
      // state is recomputed from all three buttons rather than from the sender.
      this.buttonContinue.Enabled = (this.radioButtonUseActivationCode.Checked || this.radioButtonSignInToSignals.Checked || this.radioButtonFreeTrials.Checked);
      // Keeps the form reachable until the Enabled assignment has finished.
      System.GC.KeepAlive(this);
    }

    private void buttonContinue_Click(object sender, System.EventArgs e)
    {
      // Setting the choice fires the license system's change signal, which closes every open
      // licensing dialog with OK, this one included.
      if (this.radioButtonSignInToSignals.Checked)
        LicenseSystem.Choice = LicensingChoice.SignalsAccount;
      else if (this.radioButtonUseActivationCode.Checked)
        LicenseSystem.Choice = LicensingChoice.ActivationCode;
      else if (this.radioButtonFreeTrials.Checked)
        LicenseSystem.Choice = LicensingChoice.FreeTrial;
    }

    private void HandleLicenseSystemChanged()
    {
      // Setting DialogResult gives a modal caller OK, the same result as pressing Continue.
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.Close();
    }

    private void radioButtonSignInToSignals_CheckedChanged(object sender, System.EventArgs e)
    {
      this.UpdateContinueButton();
    }

    private void radioButtonUseActivationCode_CheckedChanged(object sender, System.EventArgs e)
    {
      this.UpdateContinueButton();
    }

    private void radioButtonFreeTrials_CheckedChanged(object sender, System.EventArgs e)
    {
      this.UpdateContinueButton();
    }
    #endregion
  }
}
