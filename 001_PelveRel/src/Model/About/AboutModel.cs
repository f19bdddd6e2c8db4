namespace PelveRel.Model.About
{
    /// <summary>
    /// Модель окна "О программе" (PageAbout).
    /// </summary>
    public class AboutModel
    {
    }
}
