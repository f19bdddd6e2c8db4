namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Header of the technical waste report; it stores only the common report fields.
    /// </summary>
    public interface IRptTechWaste : IRptBase
    {
    }
}
