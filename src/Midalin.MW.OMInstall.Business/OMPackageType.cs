namespace Midalin.MW.OMInstall.Business
{
    /// <summary>
    /// the PackageType of an install package (MWSetting.xml, MWTempalteInfo.xml) that makes the install the Device Manager's
    /// </summary>
    public enum OMPackageType
    {
        OMLSilent,
        OMLMSI
    }
}
