/*
 * Drives the activation dialog as a user would, through the Forms helpers, and checks what it
 * writes back. The checks cover the caller's UserInfo, its m_return and m_actcode fields, the
 * files in the per-user data folder and the addresses opened in the browser. xUnit builds a new
 * instance for each test, so each test gets its own random home folder, which Dispose deletes with
 * everything in it. UserInfo and ProgInfo are locals of each test, and the dialog keeps pointers
 * to them, so they must outlive the using block that shows the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FNEActivationDlg;
using Xunit;

public unsafe class ActivationDialogTests : IDisposable
{
    /// <summary>
    /// Nineteen characters long. The first test cuts one character off to show that a code one
    /// character short leaves Activate and Deactivate disabled.
    /// </summary>
    private const string Code = "ABCD-EFGH-IJKL-MNOP";
    private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly string dataFolder;
    private readonly string browserRecord;

    public ActivationDialogTests()
    {
        // The per-user data folder and the browser are pointed into this test's own folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        // The cache, the log and the request file are expected here, in the same folder name that
        // Module1.DataFile appends under ApplicationData.
        dataFolder = Path.Combine(home, "Fenravio");
        // The program named by BROWSER is expected to add a line here for each address it is
        // given; the last test reads this file.
        browserRecord = Path.Combine(home, "browser.txt");
        // Resolved from the test output folder, four levels up.
        Environment.SetEnvironmentVariable("BROWSER", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/browser")));
        Environment.SetEnvironmentVariable("BROWSER_RECORD", browserRecord);
    }

    public void Dispose()
    {
        Directory.Delete(home, true);
    }

    /// <summary>
    /// A dialog as a calling program sets it up, shown and loaded.
    /// </summary>
    private static Dialog Show(UserInfo* user, ProgInfo* prog)
    {
        // Every test uses this feature and SKU, and the refusal text, the request file and the
        // license details then repeat them.
        Module1.SetString(prog->FeatureName, "Feature Pro");
        Module1.SetString(prog->SKUName, "FP-1");
        // These pointers must stay valid for as long as the dialog is open.
        var dialog = new Dialog { m_uinfo = user, m_pinfo = prog };
        // Show returns at once, unlike ShowDialog, so the test keeps control and drives the form
        // itself. Load runs here, which fills empty fields from the cache.
        dialog.Show();
        return dialog;
    }

    private static void Type(Dialog dialog, string name, string email, string code)
    {
        // Setting Text raises the same change events as typing, and the button states and the copy
        // into UserInfo depend on those events.
        Forms.Find<TextBox>(dialog, "textBoxName").Text = name;
        Forms.Find<TextBox>(dialog, "textBoxEmail").Text = email;
        Forms.Find<TextBox>(dialog, "textBoxActivationCode").Text = code;
    }

    /// <summary>
    /// Both buttons are enabled only when the name, the email and a full 19-character code are all
    /// filled in. Blanking the email, or using 18 characters of the code, disables both again.
    /// </summary>
    [Fact]
    public void ActivateAndDeactivateNeedNameEmailAndAFullActivationCode()
    {
        UserInfo user; ProgInfo prog;
        using (Dialog dialog = Show(&user, &prog))
        {
            Button activate = Forms.Find<Button>(dialog, "buttonActivate");
            Button deactivate = Forms.Find<Button>(dialog, "buttonDeactivate");
            Assert.False(activate.Enabled);

            Type(dialog, "Ann Lee", "ann@example.com", Code);
            Assert.True(activate.Enabled && deactivate.Enabled);
            // Typed text reaches the caller's UserInfo as soon as it changes, before any button is
            // pressed.
            Assert.Equal("ann@example.com", Module1.GetString(user.Email));

            Type(dialog, "Ann Lee", "", Code);
            Assert.False(activate.Enabled || deactivate.Enabled);

            Type(dialog, "Ann Lee", "ann@example.com", Code.Substring(1));
            Assert.False(activate.Enabled || deactivate.Enabled);
        }
    }

    /// <summary>
    /// The client refuses every request. The test checks the one message box, the log line, and
    /// that m_return is Failed while the dialog stays open.
    /// </summary>
    [Fact]
    public void OnlineActivateIsRefusedShownLoggedAndFailedUntilTheUserClosesTheDialog()
    {
        UserInfo user; ProgInfo prog;
        using (Dialog dialog = Show(&user, &prog))
        {
            Type(dialog, "Ann Lee", "ann@example.com", Code);

            // The timer closes each box as it appears, so a modal box cannot block the click.
            var shown = Forms.MessageBoxesDuring(() => Forms.Click(dialog, "buttonActivate"));

            string refusal = Assert.Single(shown);
            // This is part of the reason Client.Send builds from the kind, the feature and the
            // activation code.
            Assert.Contains("refused to activate Feature Pro with activation code " + Code, refusal);
            // The log line is "activate Feature Pro refused: " followed by exactly the text the
            // user was shown.
            Assert.Contains("activate Feature Pro refused: " + refusal, File.ReadAllText(Path.Combine(dataFolder, "Activation.log")));
            Assert.Equal(ActivationReturnValue.Failed, dialog.m_return);
            // No activation code is handed back after a failure.
            Assert.Null(dialog.m_actcode);
            Assert.True(dialog.Visible);

            // A user closing the dialog afterwards cancels.
            dialog.Close();
            // Closing the dialog after a failure replaces Failed with Canceled.
            Assert.Equal(ActivationReturnValue.Canceled, dialog.m_return);
        }
    }

    /// <summary>
    /// With radioButtonUpload checked, Deactivate writes the request as key=value lines to
    /// ActivationRequest.txt and names that path in a message box. It writes no log.
    /// </summary>
    [Fact]
    public void UploadWritesTheRequestFileAndTellsTheUserWhereItIs()
    {
        UserInfo user; ProgInfo prog;
        using (Dialog dialog = Show(&user, &prog))
        {
            Type(dialog, "Ann Lee", "ann@example.com", Code);
            Forms.Find<RadioButton>(dialog, "radioButtonUpload").Checked = true;

            var shown = Forms.MessageBoxesDuring(() => Forms.Click(dialog, "buttonDeactivate"));

            string path = Path.Combine(dataFolder, "ActivationRequest.txt");
            Assert.Contains(path, Assert.Single(shown));
            // Organization is empty because only the name, email and code were typed. HostID is
            // the machine ID that NetworkYelling.Receive reports.
            Assert.Equal(new[] { "Request=deactivate", "Name=Ann Lee", "Organization=", "Email=ann@example.com", "ActivationCode=" + Code,
                "HostID=" + NetworkYelling.Receive.GetMyMachineID(), "Feature=Feature Pro", "Version=23.0.0" }, File.ReadAllLines(path));
            Assert.False(File.Exists(Path.Combine(dataFolder, "Activation.log")));
        }
    }

    [Fact]
    public void CancelReturnsCanceledAndTheNextDialogShowsTheCachedDetails()
    {
        UserInfo user; ProgInfo prog;
        using (Dialog dialog = Show(&user, &prog))
        {
            // This is preset to Failed, so the assertion below proves that Quit itself wrote
            // Canceled.
            dialog.m_return = ActivationReturnValue.Failed;
            Type(dialog, "Ann Lee", "ann@example.com", Code);
            Forms.Find<TextBox>(dialog, "textBoxCompany").Text = "Lee Labs";
            Forms.Click(dialog, "buttonQuit");
            Assert.Equal(ActivationReturnValue.Canceled, dialog.m_return);
        }

        // The caller's own name is kept; the fields it leaves empty come from the cache.
        UserInfo next; ProgInfo nextProg;
        // Only Name is set here, so the dialog keeps it, and the organization, email and code come
        // from what the first dialog cached. Activate is therefore enabled at once.
        Module1.SetString(next.Name, "Bo Chen");
        using (Dialog dialog = Show(&next, &nextProg))
        {
            Assert.Equal("Bo Chen", Forms.Find<TextBox>(dialog, "textBoxName").Text);
            Assert.Equal("Lee Labs", Forms.Find<TextBox>(dialog, "textBoxCompany").Text);
            Assert.Equal("ann@example.com", Forms.Find<TextBox>(dialog, "textBoxEmail").Text);
            Assert.Equal(Code, Forms.Find<TextBox>(dialog, "textBoxActivationCode").Text);
            Assert.True(Forms.Find<Button>(dialog, "buttonActivate").Enabled);
        }
    }

    [Fact]
    public void LicenseDetailsShowFeatureSkuVersionHostIdAndCounts()
    {
        UserInfo user; ProgInfo prog;
        using (Dialog dialog = Show(&user, &prog))
        {
            string hostId = NetworkYelling.Receive.GetMyMachineID().ToString();
            Assert.Equal(hostId, Forms.Find<TextBox>(dialog, "textBoxHostId").Text);

            var shown = Forms.MessageBoxesDuring(() => Forms.Click(dialog, "buttonLicenseDetails"));

            // The lines are joined with \n. Both counts are 0 because the refused response carries
            // none.
            Assert.Equal("Feature: Feature Pro\nSKU: FP-1\nVersion: 23.0.0\n" + GlobalConstants.OfficeCopyright +
                "\nHost ID: " + hostId + "\nActivated licenses: 0\nActivated features: 0", Assert.Single(shown));
        }
    }

    /// <summary>
    /// The browser runs outside the test, so the test polls the record file up to 100 times at 100
    /// ms, ten seconds at most. It sorts the lines before comparing because the three launches may
    /// finish in any order.
    /// </summary>
    [Fact]
    public void HelpTheSupportLinkAndLogOpenTheirPagesInTheBrowser()
    {
        UserInfo user; ProgInfo prog;
        using (Dialog dialog = Show(&user, &prog))
        {
            Type(dialog, "Ann Lee", "ann@example.com", Code);
            // Activating first writes Activation.log, which the Log button then opens.
            Forms.MessageBoxesDuring(() => Forms.Click(dialog, "buttonActivate"));

            Forms.Click(dialog, "buttonHelp");
            LinkLabel link = Forms.Find<LinkLabel>(dialog, "linkLabelPE");
            // LinkLabel has no public way to click a link, so the protected OnLinkClicked is
            // called through reflection with the label's first link.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            Forms.Click(dialog, "buttonLog");

            var expected = new[] { "https://support.fenravio.example/activation", "https://support.fenravio.example/",
                new Uri(Path.Combine(dataFolder, "Activation.log")).AbsoluteUri };
            for (int wait = 0; wait < 100 && !(File.Exists(browserRecord) && File.ReadAllLines(browserRecord).Length == 3); wait++)
                Thread.Sleep(100);
            Assert.Equal(expected.OrderBy(a => a), File.ReadAllLines(browserRecord).OrderBy(a => a));
        }
    }
}
