/*
 * Module-level helpers of the activation dialog: the text fields of UserInfo and ProgInfo, the
 * per-user data folder with the cache of the user's details, and opening a page in the user's
 * browser.
 */
namespace FNEActivationDlg
{
	using System;
	using System.Diagnostics;
	using System.IO;

	public static class Module1
	{
		public const int FieldLength = 256;

		private const string CacheFileName = "ActivationCache.txt";

		public static unsafe string GetString(char* field)
		{
			return new string(field);
		}

		/// <summary>
		/// Text past FieldLength - 1 characters is cut, so the terminating null always fits.
		/// </summary>
		public static unsafe void SetString(char* field, string value)
		{
			int length = Math.Min(value.Length, FieldLength - 1);
			for (int i = 0; i < length; i++)
			{
				field[i] = value[i];
			}
			field[length] = '\0';
		}

		/// <summary>
		/// The path of a file in the per-user data folder, which is created when missing.
		/// </summary>
		internal static string DataFile(string name)
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenravio");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		/// <summary>
		/// Writes the user's details and the time of activation (0 when there is none) to the cache.
		/// </summary>
		public static unsafe void SaveCachedLicense(UserInfo* uinfo, long activationTime)
		{
			File.WriteAllLines(DataFile(CacheFileName), new string[]
			{
				GetString(uinfo->Name),
				GetString(uinfo->Organization),
				GetString(uinfo->Email),
				GetString(uinfo->ActivationCode),
				activationTime.ToString()
			});
		}

		/// <summary>
		/// Fills each empty field of *uinfo from the cache, so what the caller passed is kept.
		/// </summary>
		public static unsafe void ReadCachedLicense(UserInfo* uinfo)
		{
			string path = DataFile(CacheFileName);
			if (!File.Exists(path))
			{
				return;
			}
			string[] lines = File.ReadAllLines(path);
			char*[] fields = new char*[] { uinfo->Name, uinfo->Organization, uinfo->Email, uinfo->ActivationCode };
			for (int i = 0; i < fields.Length && i < lines.Length; i++)
			{
				if (fields[i][0] == '\0')
				{
					SetString(fields[i], lines[i]);
				}
			}
		}

		/// <summary>
		/// Opens a web address, or with isWebAddress false a local file through its file: address,
		/// in the user's browser. Off Windows, xdg-open finds the browser.
		/// </summary>
		public static void ShowWebPage(string address, bool isWebAddress)
		{
			string target = isWebAddress ? address : new Uri(Path.GetFullPath(address)).AbsoluteUri;
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				Process.Start(new ProcessStartInfo("xdg-open", "\"" + target + "\"") { UseShellExecute = false });
			}
			else
			{
				Process.Start(target);
			}
		}
	}
}
