/// <summary>
/// Holds fixed product strings and major version numbers, and reads the running assembly's file
/// version on each access; FileVersionForDisplay trims that version to its first three
/// dot-separated parts.
/// </summary>
internal static class GlobalConstants
{
    public const string OfficeCopyright = "© 2005-2024 Example Software, Inc.  All rights reserved.";

    public const int OfficeVersionMajor = 23;

    public const string OfficeVersionMajorString = "23";

    public const int AppLibVersMajor = 22;

    public const string AppLibVersMajorString = "22";

    /// <summary>
    /// Looked up from the executing assembly's file on every read rather than stored once.
    /// </summary>
    public static string FileVersion => System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

    public static string FileVersionForDisplay
    {
        get
        {
            string[] fileVersionParts = FileVersion.Split('.');

            string str = null;
            if (fileVersionParts.Length >= 1)
            {
                str = fileVersionParts[0];

                if (fileVersionParts.Length >= 2)
                {
                    str = str + "." + fileVersionParts[1];
                    if (fileVersionParts.Length >= 3)
                    {
                        str = str + "." + fileVersionParts[2];
                    }
                }
            }

            return str;
        }
    }
}
