namespace Midalin.MW.Install.Business.PreUpgrade
{
    /// <summary>
    /// the product an upgrade prepares (OnsiteManager is the OM's other name)
    /// </summary>
    public enum ProductInitial
    {
        OM,
        OnsiteManager = OM
    }
}
