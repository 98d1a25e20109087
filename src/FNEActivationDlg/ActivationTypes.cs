/*
 * The values a calling program hands the activation dialog and gets back from it. UserInfo and
 * ProgInfo are unmanaged, since the dialog holds pointers to them; each text field is a
 * null-terminated buffer of Module1.FieldLength characters, read and written with
 * Module1.GetString and Module1.SetString.
 */
namespace FNEActivationDlg
{
	public unsafe struct UserInfo
	{
		public fixed char Name[Module1.FieldLength];

		public fixed char Organization[Module1.FieldLength];

		public fixed char Email[Module1.FieldLength];

		public fixed char ActivationCode[Module1.FieldLength];
	}

	public unsafe struct ProgInfo
	{
		public fixed char FeatureName[Module1.FieldLength];

		public fixed char SKUName[Module1.FieldLength];
	}

	public enum ActivationReturnValue
	{
		Canceled,
		Activated,
		Deactivated,
		Failed
	}
}
