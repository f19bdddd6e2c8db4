namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Header of the eco-fee calculation report; it stores only the common report fields.
    /// </summary>
    public interface IRptCalcUtil : IRptBase
    {
    }
}
