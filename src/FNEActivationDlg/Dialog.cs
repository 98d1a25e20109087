/*
 * Builds the dialog's controls, layout and event wiring in InitializeComponent and then reacts to
 * user input. Edits to the name, e-mail and activation-code boxes, and either radio button, all
 * call OnAnyUpdate; the organization box does not. Cancel and a user-initiated close both set
 * m_return to Canceled, and Cancel also passes m_uinfo to Module1.SaveCachedLicense. On load, a
 * placeholder token in the title is replaced.
 */
namespace FNEActivationDlg
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;

	public partial class Dialog : System.Windows.Forms.Form
	{
		private Label labelTitle;

		private Label labelName;

		private Label labelCompany;

		private Label labelEmail;

		private TextBox textBoxEmail;

		private TextBox textBoxCompany;

		private TextBox textBoxName;

		private Label labelActivationCode;

		private TextBox textBoxActivationCode;

		private Label labelFeature;

		private Label labelActivationCodeMask;

		private Button buttonHelp;

		private Button buttonDeactivate;

		private Button buttonActivate;

		private Button buttonQuit;

		private RadioButton radioButtonOnline;

		private RadioButton radioButtonUpload;

		private GroupBox groupBoxTroubleshooting;

		private TextBox textBoxForHelp;

		private LinkLabel linkLabelPE;

		private Label labelHostId;

		private TextBox textBoxHostId;

		private Button buttonLicenseDetails;

		private Button buttonLog;

		/// <summary>
		/// Filled from the server's answer only after an accepted online request. Until then,
		/// License Details shows 0.
		/// </summary>
		private int m_numActivatedLicenses;

		private int m_numActivatedFeatures;

		/// <summary>
		/// Copied from *m_pinfo in Dialog_Load and used in the request file, the server call, the
		/// log line and License Details.
		/// </summary>
		private string m_featureName;

		private string m_SKUName;

		/// <summary>
		/// Raw pointer handed to Module1.SaveCachedLicense on Cancel, so it must stay valid while
		/// the dialog is open.
		/// </summary>
		public unsafe UserInfo* m_uinfo;

		public unsafe ProgInfo* m_pinfo;

		/// <summary>
		/// Starts as Canceled, the enum's zero value, unless a handler sets it.
		/// </summary>
		public ActivationReturnValue m_return;

		/// <summary>
		/// Set, like m_actcode, only when an online request is accepted.
		/// </summary>
		public string m_activatedFeature;

		public string m_actcode;

		private Container components;

		/// <summary>
		/// Matches the four groups of four shown in the mask plus three dashes: 4*4+3 = 19.
		/// </summary>
		private static int FNE_ActivationCodeLength = 19;

		/// <summary>
		/// Resolved through Module1.DataFile, so the file lands in the per-user data folder.
		/// </summary>
		private const string ActivationLogFileName = "Activation.log";

		private const string RequestFileName = "ActivationRequest.txt";

		public Dialog()
		{
			this.InitializeComponent();
			// Load is hooked after InitializeComponent, and Dialog_Load reads m_uinfo and m_pinfo,
			// so the caller must set both pointers before ShowDialog.
			base.Load += new EventHandler(this.Dialog_Load);
		}

		private void DestroyComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			// Keeps the form reachable until the components are disposed.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Controls added to groupBoxTroubleshooting take locations relative to the group box, not
		/// to the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelTitle = new Label();
			this.labelName = new Label();
			this.labelCompany = new Label();
			this.labelEmail = new Label();
			this.labelActivationCode = new Label();
			this.textBoxName = new TextBox();
			this.textBoxCompany = new TextBox();
			this.textBoxEmail = new TextBox();
			this.textBoxHostId = new TextBox();
			this.textBoxActivationCode = new TextBox();
			this.labelFeature = new Label();
			this.labelActivationCodeMask = new Label();
			this.buttonHelp = new Button();
			this.buttonActivate = new Button();
			this.buttonDeactivate = new Button();
			this.buttonQuit = new Button();
			this.radioButtonOnline = new RadioButton();
			this.radioButtonUpload = new RadioButton();
			this.textBoxForHelp = new TextBox();
			this.linkLabelPE = new LinkLabel();
			this.labelHostId = new Label();
			this.buttonLicenseDetails = new Button();
			this.buttonLog = new Button();
			this.groupBoxTroubleshooting = new GroupBox();
			this.groupBoxTroubleshooting.SuspendLayout();
			base.SuspendLayout();
			this.labelTitle.AutoSize = true;
			this.labelTitle.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.labelTitle.Location = new Point(20, 9);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new Size(287, 15);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "You must activate your software to continue:";
			this.labelTitle.TextAlign = ContentAlignment.MiddleLeft;
			this.labelName.Location = new Point(12, 43);
			this.labelName.Name = "labelName";
			this.labelName.Size = new Size(104, 13);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "*Name:";
			this.labelName.TextAlign = ContentAlignment.TopRight;
			this.labelCompany.Location = new Point(11, 66);
			this.labelCompany.Name = "labelCompany";
			this.labelCompany.Size = new Size(104, 13);
			this.labelCompany.TabIndex = 0;
			this.labelCompany.Text = "Organization:";
			this.labelCompany.TextAlign = ContentAlignment.TopRight;
			this.labelEmail.Location = new Point(12, 90);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Size = new Size(104, 13);
			this.labelEmail.TabIndex = 0;
			this.labelEmail.Text = "*Email:";
			this.labelEmail.TextAlign = ContentAlignment.TopRight;
			this.labelActivationCode.Location = new Point(12, 113);
			this.labelActivationCode.Name = "labelActivationCode";
			this.labelActivationCode.Size = new Size(104, 13);
			this.labelActivationCode.TabIndex = 0;
			this.labelActivationCode.Text = "*Activation code:";
			this.labelActivationCode.TextAlign = ContentAlignment.TopRight;
			this.textBoxName.BackColor = SystemColors.Info;
			this.textBoxName.Location = new Point(120, 41);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new Size(180, 20);
			this.textBoxName.TabIndex = 1;
			this.textBoxName.TextChanged += new EventHandler(this.textBoxName_TextChanged);
			this.textBoxCompany.Location = new Point(121, 64);
			this.textBoxCompany.Name = "textBoxCompany";
			this.textBoxCompany.Size = new Size(180, 20);
			this.textBoxCompany.TabIndex = 2;
			this.textBoxCompany.TextChanged += new EventHandler(this.textBoxCompany_TextChanged);
			this.textBoxEmail.BackColor = SystemColors.Info;
			this.textBoxEmail.Location = new Point(120, 88);
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Size = new Size(180, 20);
			this.textBoxEmail.TabIndex = 3;
			this.textBoxEmail.TextChanged += new EventHandler(this.textBoxEmail_TextChanged);
			this.textBoxHostId.BackColor = SystemColors.InactiveBorder;
			this.textBoxHostId.BorderStyle = BorderStyle.None;
			this.textBoxHostId.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.textBoxHostId.Location = new Point(85, 55);
			this.textBoxHostId.Name = "textBoxHostId";
			this.textBoxHostId.Size = new Size(177, 11);
			this.textBoxHostId.TabIndex = 40;
			this.textBoxActivationCode.BackColor = SystemColors.Info;
			this.textBoxActivationCode.Location = new Point(120, 111);
			this.textBoxActivationCode.Name = "textBoxActivationCode";
			this.textBoxActivationCode.Size = new Size(130, 20);
			this.textBoxActivationCode.TabIndex = 4;
			this.textBoxActivationCode.TextChanged += new EventHandler(this.textBoxActivationCode_TextChanged);
			this.labelFeature.AutoSize = true;
			this.labelFeature.Location = new Point(256, 131);
			this.labelFeature.Name = "labelFeature";
			this.labelFeature.Size = new Size(122, 13);
			this.labelFeature.TabIndex = 0;
			this.labelFeature.Text = "ChemOffice Professional";
			this.labelActivationCodeMask.AutoSize = true;
			this.labelActivationCodeMask.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.labelActivationCodeMask.Location = new Point(118, 131);
			this.labelActivationCodeMask.Name = "labelActivationCodeMask";
			this.labelActivationCodeMask.Size = new Size(140, 14);
			this.labelActivationCodeMask.TabIndex = 0;
			this.labelActivationCodeMask.Text = "XXXX-XXXX-XXXX-XXXX";
			this.buttonHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonHelp.Location = new Point(20, 324);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new Size(50, 23);
			this.buttonHelp.TabIndex = 10;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new EventHandler(this.buttonHelp_Click);
			this.buttonActivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonActivate.Location = new Point(264, 324);
			this.buttonActivate.Name = "buttonActivate";
			this.buttonActivate.Size = new Size(80, 23);
			this.buttonActivate.TabIndex = 12;
			this.buttonActivate.Text = "Activate";
			this.buttonActivate.UseVisualStyleBackColor = true;
			this.buttonActivate.Click += new EventHandler(this.buttonActivate_Click);
			this.buttonDeactivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonDeactivate.Location = new Point(178, 324);
			this.buttonDeactivate.Name = "buttonDeactivate";
			this.buttonDeactivate.Size = new Size(80, 23);
			this.buttonDeactivate.TabIndex = 11;
			this.buttonDeactivate.Text = "Deactivate";
			this.buttonDeactivate.UseVisualStyleBackColor = true;
			this.buttonDeactivate.Click += new EventHandler(this.buttonDeactivate_Click);
			this.buttonQuit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonQuit.DialogResult = DialogResult.OK;
			this.buttonQuit.Location = new Point(350, 324);
			this.buttonQuit.Name = "buttonQuit";
			this.buttonQuit.Size = new Size(50, 23);
			this.buttonQuit.TabIndex = 13;
			this.buttonQuit.Text = "Cancel";
			this.buttonQuit.UseVisualStyleBackColor = true;
			this.buttonQuit.Click += new EventHandler(this.buttonQuit_Click);
			this.radioButtonOnline.AutoSize = true;
			this.radioButtonOnline.Checked = true;
			this.radioButtonOnline.Location = new Point(43, 155);
			this.radioButtonOnline.Name = "radioButtonOnline";
			this.radioButtonOnline.Size = new Size(160, 17);
			this.radioButtonOnline.TabIndex = 30;
			this.radioButtonOnline.TabStop = true;
			this.radioButtonOnline.Text = "Activate or deactivate online";
			this.radioButtonOnline.UseVisualStyleBackColor = true;
			this.radioButtonOnline.CheckedChanged += new EventHandler(this.radioButtonOnline_CheckedChanged);
			this.radioButtonUpload.AutoSize = true;
			this.radioButtonUpload.Location = new Point(43, 177);
			this.radioButtonUpload.Name = "radioButtonUpload";
			this.radioButtonUpload.Size = new Size(217, 17);
			this.radioButtonUpload.TabIndex = 31;
			this.radioButtonUpload.TabStop = true;
			this.radioButtonUpload.Text = "Activate or deactivate by uploading a file";
			this.radioButtonUpload.UseVisualStyleBackColor = true;
			this.radioButtonUpload.CheckedChanged += new EventHandler(this.radioButtonUpload_CheckedChanged);
			this.textBoxForHelp.BackColor = SystemColors.ButtonFace;
			this.textBoxForHelp.BorderStyle = BorderStyle.None;
			this.textBoxForHelp.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.textBoxForHelp.Location = new Point(10, 15);
			this.textBoxForHelp.Name = "textBoxForHelp";
			this.textBoxForHelp.Size = new Size(93, 11);
			this.textBoxForHelp.TabIndex = 0;
			this.textBoxForHelp.TabStop = false;
			this.textBoxForHelp.Text = "For help, contact us at";
			this.textBoxForHelp.WordWrap = false;
			this.linkLabelPE.AutoSize = true;
			this.linkLabelPE.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.linkLabelPE.ImageAlign = ContentAlignment.MiddleLeft;
			this.linkLabelPE.Location = new Point(108, 14);
			this.linkLabelPE.Name = "linkLabelPE";
			this.linkLabelPE.Size = new Size(152, 12);
			this.linkLabelPE.TabIndex = 0;
			this.linkLabelPE.TabStop = true;
			this.linkLabelPE.Text = "https://support.fenravio.example/";
			this.linkLabelPE.TextAlign = ContentAlignment.MiddleLeft;
			this.linkLabelPE.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelPE_LinkClicked);
			this.labelHostId.AutoSize = true;
			this.labelHostId.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.labelHostId.Location = new Point(10, 54);
			this.labelHostId.Name = "labelHostId";
			this.labelHostId.Size = new Size(67, 12);
			this.labelHostId.TabIndex = 0;
			this.labelHostId.Text = "Your host ID is:";
			this.buttonLicenseDetails.Location = new Point(10, 77);
			this.buttonLicenseDetails.Name = "buttonLicenseDetails";
			this.buttonLicenseDetails.Size = new Size(90, 23);
			this.buttonLicenseDetails.TabIndex = 50;
			this.buttonLicenseDetails.Text = "License Details...";
			this.buttonLicenseDetails.UseVisualStyleBackColor = true;
			this.buttonLicenseDetails.Click += new EventHandler(this.buttonLicenseDetails_Click);
			this.buttonLog.Location = new Point(105, 77);
			this.buttonLog.Name = "buttonLog";
			this.buttonLog.Size = new Size(54, 23);
			this.buttonLog.TabIndex = 51;
			this.buttonLog.Text = "Log...";
			this.buttonLog.UseVisualStyleBackColor = true;
			this.buttonLog.Click += new EventHandler(this.buttonLog_Click);
			this.groupBoxTroubleshooting.Controls.Add(this.textBoxForHelp);
			this.groupBoxTroubleshooting.Controls.Add(this.linkLabelPE);
			this.groupBoxTroubleshooting.Controls.Add(this.buttonLog);
			this.groupBoxTroubleshooting.Controls.Add(this.buttonLicenseDetails);
			this.groupBoxTroubleshooting.Controls.Add(this.labelHostId);
			this.groupBoxTroubleshooting.Controls.Add(this.textBoxHostId);
			this.groupBoxTroubleshooting.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.groupBoxTroubleshooting.Location = new Point(21, 205);
			this.groupBoxTroubleshooting.Name = "groupBoxTroubleshooting";
			this.groupBoxTroubleshooting.Size = new Size(379, 112);
			this.groupBoxTroubleshooting.TabIndex = 0;
			this.groupBoxTroubleshooting.TabStop = false;
			this.groupBoxTroubleshooting.Text = "Troubleshooting";
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(414, 356);
			base.Controls.Add(this.groupBoxTroubleshooting);
			base.Controls.Add(this.radioButtonUpload);
			base.Controls.Add(this.radioButtonOnline);
			base.Controls.Add(this.buttonHelp);
			base.Controls.Add(this.labelFeature);
			base.Controls.Add(this.buttonActivate);
			base.Controls.Add(this.labelActivationCodeMask);
			base.Controls.Add(this.buttonQuit);
			base.Controls.Add(this.buttonDeactivate);
			base.Controls.Add(this.labelActivationCode);
			base.Controls.Add(this.textBoxActivationCode);
			base.Controls.Add(this.labelEmail);
			base.Controls.Add(this.labelCompany);
			base.Controls.Add(this.labelName);
			base.Controls.Add(this.textBoxEmail);
			base.Controls.Add(this.textBoxCompany);
			base.Controls.Add(this.textBoxName);
			base.Controls.Add(this.labelTitle);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			this.Name = "Dialog";
			this.ShowIcon = false;
			base.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "OfficeCompanyName Software Activation";
			base.FormClosed += new FormClosedEventHandler(this.Dialog_FormClosed);
			this.groupBoxTroubleshooting.ResumeLayout(false);
			this.groupBoxTroubleshooting.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		protected override void OnLoad(EventArgs e)
		{
			// Runs before base.OnLoad, so Load handlers already see the final title.
			this.Text = this.Text.Replace("OfficeCompanyName", "Fenravio");
			base.OnLoad(e);
		}

		private unsafe void Dialog_Load(object sender, EventArgs e)
		{
			// Fields the caller left empty come from the cache. They are read from a copy, since
			// each box's TextChanged copies every box back into *m_uinfo.
			Module1.ReadCachedLicense(this.m_uinfo);
			// For example, setting the name box first would run OnAnyUpdate and write the
			// still-empty e-mail box over the cached e-mail in *m_uinfo.
			UserInfo uinfo = *this.m_uinfo;
			this.textBoxName.Text = Module1.GetString(uinfo.Name);
			this.textBoxCompany.Text = Module1.GetString(uinfo.Organization);
			this.textBoxEmail.Text = Module1.GetString(uinfo.Email);
			this.textBoxActivationCode.Text = Module1.GetString(uinfo.ActivationCode);
			this.m_featureName = Module1.GetString(this.m_pinfo->FeatureName);
			this.m_SKUName = Module1.GetString(this.m_pinfo->SKUName);
			this.labelFeature.Text = this.m_featureName;
			this.textBoxHostId.Text = NetworkYelling.Receive.GetMyMachineID().ToString();
			// Sets the button states even when no assignment above raised TextChanged, as when
			// every field is empty.
			this.OnAnyUpdate();
		}

		/// <summary>
		/// Copies the boxes into *m_uinfo. Activate and Deactivate are enabled only when name and
		/// e-mail are filled and the activation code has its full length.
		/// </summary>
		private unsafe void OnAnyUpdate()
		{
			Module1.SetString(this.m_uinfo->Name, this.textBoxName.Text);
			Module1.SetString(this.m_uinfo->Organization, this.textBoxCompany.Text);
			Module1.SetString(this.m_uinfo->Email, this.textBoxEmail.Text);
			Module1.SetString(this.m_uinfo->ActivationCode, this.textBoxActivationCode.Text);
			// Only the length of the code is checked. "ABCD-EFGH-IJKL-MNOP" has 19 characters and
			// enables both buttons; 18 or 20 characters disable them.
			bool complete = this.textBoxName.Text.Length > 0 && this.textBoxEmail.Text.Length > 0 && this.textBoxActivationCode.Text.Length == FNE_ActivationCodeLength;
			this.buttonActivate.Enabled = complete;
			this.buttonDeactivate.Enabled = complete;
		}

		private void buttonActivate_Click(object sender, EventArgs e)
		{
			this.RequestLicense(true);
		}

		private void buttonDeactivate_Click(object sender, EventArgs e)
		{
			this.RequestLicense(false);
		}

		/// <summary>
		/// Upload mode writes a request file for the user to upload. Online mode sends the request
		/// to the licence server and logs its answer; a refusal is shown and the dialog stays open.
		/// </summary>
		private unsafe void RequestLicense(bool activate)
		{
			// Brings *m_uinfo up to date with the boxes before it is cached on success.
			this.OnAnyUpdate();
			string kind = activate ? "activate" : "deactivate";
			if (this.radioButtonUpload.Checked)
			{
				// In upload mode m_return, DialogResult and the cache are left unchanged, and the
				// dialog stays open after the message.
				string path = Module1.DataFile(RequestFileName);
				File.WriteAllLines(path, new string[]
				{
					"Request=" + kind,
					"Name=" + this.textBoxName.Text,
					"Organization=" + this.textBoxCompany.Text,
					"Email=" + this.textBoxEmail.Text,
					"ActivationCode=" + this.textBoxActivationCode.Text,
					"HostID=" + this.textBoxHostId.Text,
					"Feature=" + this.m_featureName,
					"Version=" + GlobalConstants.FileVersionForDisplay
				});
				MessageBox.Show(this, "Your request to " + kind + " was saved to:\n" + path + "\nUpload this file to complete it.", this.Text);
				return;
			}
			LicenseServer.Response response = LicenseServer.Client.Send(kind, this.textBoxActivationCode.Text, this.textBoxHostId.Text, this.m_featureName, this.textBoxName.Text, this.textBoxCompany.Text, this.textBoxEmail.Text);
			string outcome = response.Accepted ? "succeeded" : "refused: " + response.Reason;
			// Appends one line per online attempt, creating the file when missing. The time is
			// local and in the sortable "s" format.
			File.AppendAllText(Module1.DataFile(ActivationLogFileName), DateTime.Now.ToString("s") + " " + kind + " " + this.m_featureName + " " + outcome + Environment.NewLine);
			if (!response.Accepted)
			{
				// m_return stays Failed if the user then cancels through the title bar only until
				// FormClosed overwrites it with Canceled.
				this.m_return = ActivationReturnValue.Failed;
				MessageBox.Show(this, response.Reason, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.m_return = activate ? ActivationReturnValue.Activated : ActivationReturnValue.Deactivated;
			this.m_activatedFeature = this.m_featureName;
			this.m_actcode = this.textBoxActivationCode.Text;
			this.m_numActivatedLicenses = response.NumLicenses;
			this.m_numActivatedFeatures = response.NumFeatures;
			// The cache's last line is the activation time in Unix seconds, or 0 for a
			// deactivation. Cancel also writes 0.
			Module1.SaveCachedLicense(this.m_uinfo, activate ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : 0L);
			// Setting DialogResult ends ShowDialog with OK after the results above are stored.
			this.DialogResult = DialogResult.OK;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			// The help address is the link's text with "activation" appended, so it depends on
			// that text ending in a slash.
			Module1.ShowWebPage(this.linkLabelPE.Text + "activation", true);
		}

		private void buttonLicenseDetails_Click(object sender, EventArgs e)
		{
			MessageBox.Show(this, "Feature: " + this.m_featureName + "\nSKU: " + this.m_SKUName + "\nVersion: " + GlobalConstants.FileVersionForDisplay + "\n" + GlobalConstants.OfficeCopyright + "\nHost ID: " + this.textBoxHostId.Text + "\nActivated licenses: " + this.m_numActivatedLicenses + "\nActivated features: " + this.m_numActivatedFeatures, "License Details");
		}

		private void buttonLog_Click(object sender, EventArgs e)
		{
			// Passes false so ShowWebPage turns the log's path into a file: address.
			Module1.ShowWebPage(Module1.DataFile(ActivationLogFileName), false);
		}

		private void textBoxName_TextChanged(object sender, EventArgs e)
		{
			this.OnAnyUpdate();
		}

		/// <summary>
		/// Organization is optional, so its edits skip OnAnyUpdate.
		/// </summary>
		private void textBoxCompany_TextChanged(object sender, EventArgs e)
		{
		}

		private void textBoxEmail_TextChanged(object sender, EventArgs e)
		{
			this.OnAnyUpdate();
		}

		private void textBoxActivationCode_TextChanged(object sender, EventArgs e)
		{
			this.OnAnyUpdate();
		}

		private unsafe void buttonQuit_Click(object sender, EventArgs e)
		{
			// The button's DialogResult is OK, so ShowDialog reports OK; only m_return records the
			// cancel.
			this.OnAnyUpdate();
			// Whatever the boxes hold is cached even when the fields are incomplete, and the
			// activation time is reset to 0.
			Module1.SaveCachedLicense(this.m_uinfo, 0L);
			this.m_return = ActivationReturnValue.Canceled;
		}

		private void Dialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Other close reasons leave m_return as it was.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				// Only a close by the user, such as the title-bar button, is treated as a cancel.
				this.m_return = ActivationReturnValue.Canceled;
			}
		}

		/// <summary>
		/// Neither radio button changes the enabling rule; this handler only refreshes *m_uinfo and
		/// the button states.
		/// </summary>
		private void radioButtonOnline_CheckedChanged(object sender, EventArgs e)
		{
			this.OnAnyUpdate();
		}

		private void radioButtonUpload_CheckedChanged(object sender, EventArgs e)
		{
			this.OnAnyUpdate();
		}

		private void linkLabelPE_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The link's shown text is used as the address, so editing that text changes the
			// target.
			Module1.ShowWebPage(this.linkLabelPE.Text, true);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finally block still disposes the base form if releasing the components
				// throws.
				try
				{
					this.DestroyComponents();
				}
				finally
				{
					// Also runs when the finalizer-free path is taken with disposing true, so the
					// form's own handle and controls are always released.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
