/*
 * Supplies the air-pollutant variant of the substance finder: the shared search and selection
 * logic in FindPollutionModel loads its catalog from RAeroPollution344PayModel.Data and shows the
 * help text built here.
 */
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Finder
{
    public class FindAeroPollutionModel : FindPollutionModel
    {
        public override string PollutionInformation
        {
            get
            {
                string str = string.Empty;

                // Only in Multi search mode is the extra bullet about ticking substances inserted
                // between the two fixed bullets.
                if (SearchMode == SearchMode.Multi)
                    str = "• Отметьте добавляемые вещества в колонке «Выбрать» и нажмите кнопку «ОК».\n";

                return "• В поле «Найти» укажите часть названия ЗВ, кода или значение норматива и нажмите кнопку поиска. При нажатии кнопки поиска без критерия поиска будет выведен весь справочник ЗВ.\n"
                + str
                + "• Если в справочнике отсутствует необходимое вещество, его название можно указать непосредственно в таблице ЗВ организации без выбора кода вещества. В таблице ЗВ организации может быть уточнен норматив платы по пост. № 344.";
            }
        }

        protected override void RefreshPollutions()
        {
            // Runs on a FindCollection read while the cached catalog is still null.
            _FindCollection = RAeroPollution344PayModel.Data;
        }
    }
}
