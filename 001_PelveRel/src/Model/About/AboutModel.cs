using DalsaZo;

namespace PelveRel.Model.About
{
    /// <summary>
    /// Модель окна "О программе" (PageAbout): версии программы и базы данных.
    /// </summary>
    public class AboutModel
    {
        public string Version
        {
            get { return "Версия программы: " + CommonHelper.ClientVersion; }
        }

        public string DBVersion
        {
            get { return "Версия базы данных: " + CommonHelper.DBVersion; }
        }
    }
}
