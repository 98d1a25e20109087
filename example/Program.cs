/*
 * The calling program's part: Example.exe <feature> <sku> [<address> <serial>]
 * Shows the licensing choice, then the activation dialog when an activation code is chosen, and
 * announces this copy on the network when an address and a serial number are given.
 */
using System;
using System.Windows.Forms;
using FNEActivationDlg;
using LibActivate;

internal static class Program
{
	[STAThread]
	private static unsafe void Main(string[] args)
	{
		using (LicensingDialog licensing = new LicensingDialog())
			Console.WriteLine("Licensing: " + licensing.ShowDialog() + ", choice " + LicenseSystem.Choice);
		if (LicenseSystem.Choice == LicensingChoice.ActivationCode)
		{
			UserInfo uinfo = new UserInfo();
			ProgInfo pinfo = new ProgInfo();
			Module1.SetString(pinfo.FeatureName, args[0]);
			Module1.SetString(pinfo.SKUName, args[1]);
			using (Dialog dialog = new Dialog())
			{
				dialog.m_uinfo = &uinfo;
				dialog.m_pinfo = &pinfo;
				dialog.ShowDialog();
				Console.WriteLine("m_return: " + dialog.m_return + ", m_actcode: " + dialog.m_actcode);
			}
		}
		if (args.Length >= 4)
		{
			NetworkYelling.NetworkYelling.m_ipAddressString = args[2];
			NetworkYelling.NetworkYelling.m_serialnumber = uint.Parse(args[3]);
			Console.WriteLine("Failed: " + new NetworkYelling.NetworkYelling().Failed);
		}
	}
}
