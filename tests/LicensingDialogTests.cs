/*
 * Checks the licensing choice dialog against the static LicenseSystem.Choice. Choice keeps its
 * value from one test to the next, so each test sets it first. The clicks are placed in Shown
 * handlers because ShowDialog blocks until the dialog closes, and Shown fires once the dialog is
 * on screen.
 */
using System.Windows.Forms;
using LibActivate;
using Xunit;

public class LicensingDialogTests
{
    [Fact]
    public void ContinueRecordsTheChoiceAndClosesEveryOtherDialogWithOk()
    {
        LicenseSystem.Choice = LicensingChoice.None;
        using (var chooser = new LicensingDialog())
        using (var other = new LicensingDialog())
        {
            // A second dialog that is open but never clicked. Continue in the first dialog sets
            // Choice, which fires Changed, and this dialog must then close with OK as well.
            other.Show();
            chooser.Shown += delegate
            {
                Forms.Find<RadioButton>(chooser, "radioButtonUseActivationCode").Checked = true;
                Forms.Click(chooser, "buttonContinue");
            };

            Assert.Equal(DialogResult.OK, chooser.ShowDialog());
            Assert.Equal(LicensingChoice.ActivationCode, LicenseSystem.Choice);
            Assert.Equal(DialogResult.OK, other.DialogResult);
            Assert.False(other.Visible);
        }
    }

    [Fact]
    public void QuitClosesWithCancelAndLeavesTheChoice()
    {
        // Quit must leave this value unchanged, even though another option was checked first.
        LicenseSystem.Choice = LicensingChoice.SignalsAccount;
        using (var dialog = new LicensingDialog())
        {
            dialog.Shown += delegate
            {
                Forms.Find<RadioButton>(dialog, "radioButtonFreeTrials").Checked = true;
                Forms.Click(dialog, "buttonQuit");
            };

            Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            Assert.Equal(LicensingChoice.SignalsAccount, LicenseSystem.Choice);
        }
    }

    [Fact]
    public void ContinueIsDisabledUntilAnOptionIsCheckedAndTheCurrentChoiceIsPreChecked()
    {
        LicenseSystem.Choice = LicensingChoice.None;
        using (var dialog = new LicensingDialog())
        {
            // Continue is disabled because no option is checked while Choice is None.
            Assert.False(Forms.Find<Button>(dialog, "buttonContinue").Enabled);
            Forms.Find<RadioButton>(dialog, "radioButtonSignInToSignals").Checked = true;
            Assert.True(Forms.Find<Button>(dialog, "buttonContinue").Enabled);
        }

        // The dialog pre-checks the option that matches the current Choice, and that alone enables
        // Continue.
        LicenseSystem.Choice = LicensingChoice.FreeTrial;
        using (var dialog = new LicensingDialog())
        {
            Assert.True(Forms.Find<RadioButton>(dialog, "radioButtonFreeTrials").Checked);
            Assert.False(Forms.Find<RadioButton>(dialog, "radioButtonUseActivationCode").Checked);
            Assert.True(Forms.Find<Button>(dialog, "buttonContinue").Enabled);
        }
    }
}
