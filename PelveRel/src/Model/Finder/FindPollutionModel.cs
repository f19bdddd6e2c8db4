/*
 * Holds the state behind a substance lookup dialog, with subclasses that supply the help text and
 * the catalog source. The catalog is loaded lazily through RefreshPollutions on a FindCollection
 * read and cached in _FindCollection. Reload prepares the dialog for a new opening: it republishes
 * IsVisibleSelect, marks the catalog items whose Id appears in ExistPollution, clears Filter and
 * picks CurrentLine, so SearchMode and ExistPollution should be set before calling it.
 * FindWastePollutionModel adds a switch between two waste catalogs that discards the cached list.
 */
using System.Collections.Generic;
using System.Linq;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Finder
{
    public abstract class FindPollutionModel : ModelBase
    {
        private SearchMode _searchMode;
        private IEnumerable<string> _existPollution;
        private string _filter;
        private IPollutionFinder _currentLine;

        public abstract string PollutionInformation { get; }
        /// <summary>
        /// Cached catalog; null means not loaded yet, which makes the next FindCollection read call
        /// RefreshPollutions.
        /// </summary>
        protected IEnumerable<IPollutionFinder> _FindCollection;

        public SearchMode SearchMode
        {
            get { return _searchMode; }
            set
            {
                if (_searchMode != value)
                {
                    _searchMode = value;
                    RaisePropertyChanged("SearchMode");
                }
            }
        }

        public IEnumerable<string> ExistPollution
        {
            get { return _existPollution; }
            set
            {
                // Compared by reference, so assigning a new sequence with the same ids still
                // raises ExistPollution.
                if (_existPollution != value)
                {
                    _existPollution = value;
                    RaisePropertyChanged("ExistPollution");
                }
            }
        }

        public string Filter
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    RaisePropertyChanged("Filter");
                }
            }
        }

        public IPollutionFinder CurrentLine
        {
            get { return _currentLine; }
            set
            {
                if (_currentLine != value)
                {
                    _currentLine = value;
                    RaisePropertyChanged("CurrentLine");
                }
            }
        }

        public bool IsVisibleSelect
        {
            get
            {
                // Derived from SearchMode, whose setter does not announce this property; Reload
                // raises it instead.
                return SearchMode == SearchMode.Multi;
            }
        }

        public IEnumerable<IPollutionFinder> FindCollection
        {
            get 
            {
                if (_FindCollection == null)
                    RefreshPollutions();
                return _FindCollection; 
            }
        }

        public void Reload()
        {
            RaisePropertyChanged("IsVisibleSelect");
            SetPollutionParam();
            Filter = null;
            // Example: ExistPollution {"A","B"} makes CurrentLine the item with Id "A", or null if
            // no item has that Id; a null or empty ExistPollution selects the first catalog item.
            CurrentLine = ExistPollution != null && ExistPollution.Any()
                              ? FindCollection.FirstOrDefault(pol => pol.Id == ExistPollution.First())
                              : FindCollection.FirstOrDefault();
        }

        private void SetPollutionParam()
        {
            // Both flags get the same value: true only for items whose Id is in ExistPollution and
            // false for all others, so marks left from an earlier opening are reset.
            foreach (var pol in FindCollection)
                pol.IsExists = pol.IsChecked = ExistPollution != null && ExistPollution.Any() && ExistPollution.Contains(pol.Id);
        }

        /// <summary>
        /// No edit transaction state is kept, so the three edit hooks do nothing.
        /// </summary>
        public override void BeginEdit()
        {
        }

        public override void CancelEdit()
        {
        }

        public override void EndEdit()
        {
        }

        protected abstract void RefreshPollutions();
    }
    
    public class FindWastePollutionModel : FindPollutionModel
    {
        private byte _FKKOType;

        /// <summary>
        /// 0 selects the current FKKO catalog; any other value selects FKKO-2002. Title changes
        /// with it, and "Title" is raised as well.
        /// </summary>
        public byte FKKOType
        {
            get { return _FKKOType; }
            set
            {
                if (_FKKOType != value)
                {
                    _FKKOType = value;
                    _FindCollection = null;
                    RaisePropertyChanged("FKKOType");
                    RaisePropertyChanged("Title");
                    // Raising FindCollection lets bindings re-read it and load the other catalog;
                    // items of that catalog carry no IsExists or IsChecked marks until Reload runs
                    // again.
                    RaisePropertyChanged("FindCollection");
                }
            }
        }

        public string Title
        {
            get
            {
                return FKKOType == 0
                    ? "Справочник отходов (ФККО)"
                    : "Справочник отходов (ФККО-2002)";
            }
        }

        public override string PollutionInformation
        {
            get
            {
                string str = string.Empty;

                if (SearchMode == SearchMode.Multi)
                    str = "• Отметьте добавляемые вещества в колонке «Выбрать» и нажмите кнопку «ОК».\n";
                

                // Unlike the air and water texts, the first bullet omits searching by norm value,
                // and the last bullet tells the user to choose a group whose code ends in 0.
                return "• В поле «Найти» укажите часть названия ЗВ или кода и нажмите кнопку поиска. При нажатии кнопки поиска без критерия поиска будет выведен весь справочник ЗВ.\n"
                + str
                + "• Если отход не имеет утвержденного кода ФККО, то необходимо выбрать ближайшую группу (с кодом оканчивающимся на 0).";
            }
        }

        protected override void RefreshPollutions()
        {
            // Evaluated on the first read of FindCollection. Changing FKKOType afterwards
            // clears the loaded catalog so the next read loads the selected one.
            _FindCollection = FKKOType == 0
                                  ? RWastePollutionModel.Data
                                  : RWastePollutionModel.Data2002;
        }
    }
}
