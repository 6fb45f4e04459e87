/// <summary>
/// Holds fixed build identifiers. FullVersionStr joins device type, bundle version, "r" and
/// revision into "n1.0.0r6", and OrdinalCompareBundleVersion compares bundle versions by character
/// code.
/// </summary>
public class VersionClass
{
    public const string      DEVICE_TYPE     = "n";
    public const string      BUNDLE_VERSION  = "1.0.0";
    public const string      REVISION        = "6";


    public static string     FullVersionStr
    {
        get
        {
            return DEVICE_TYPE + BUNDLE_VERSION + "r" + REVISION;
        }
    }

    public static int   OrdinalCompareBundleVersion( string inOtherBundleVersion )
    {
        return string.CompareOrdinal( BUNDLE_VERSION, inOtherBundleVersion );
    }
}
