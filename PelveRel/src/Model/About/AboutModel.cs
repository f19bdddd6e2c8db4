using DalsaZo;

namespace PelveRel.Model.About
{
    /// <summary>
    /// Модель окна "О программе" (PageAbout).
    /// </summary>
    public class AboutModel
    {
        /// <summary>Название программы, как в заголовке главного окна</summary>
        public string ProgramName
        {
            get { return "Модуль природопользователя"; }
        }

        /// <summary>Версия, которую сообщает программа (задается при запуске)</summary>
        public string Version
        {
            get { return CommonHelper.ClientVersion; }
        }
    }
}
