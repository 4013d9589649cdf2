using System.Reflection;

/// <summary>
/// The running version as text: the assembly's "major.minor.build", as VersionNumber shows it.
/// </summary>
public static class Version
{
    public static string Instance
    {
        get
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Concat(v.Major, ".", v.Minor, ".", v.Build);
        }
    }
}
