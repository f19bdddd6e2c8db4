using System;
using System.Diagnostics;
using System.Windows.Input;
using PelveRel.Model.PooEdit;
using PelveRel.Utils;
using PelveRel.ViewModel.ReestrTree;
using DalsaZo;

namespace PelveRel.ViewModel.Poo
{
    /// <summary>
    /// ViewModel для Связка ПОО
    /// </summary>
    public class ViewModelPooJoin : ViewModelBase
    {
        /// <summary>
        /// Возвращает или задает модель Связка ПОО
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PooJoinModel joinModel;

        /// <summary>
        /// Возвращает или задает currentПОО
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PooRowModel currentPoo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand selectPageCommand;

        /// <summary>
        /// Создает экземпляр класса ViewModelPooJoin
        /// </summary>
        /// <param name="model">модель Связка ПОО</param>
        public ViewModelPooJoin(PooJoinModel model)
        {
            // The model is assigned before the command is created, and the command is never
            // replaced afterwards.
            this.Model = model;
            this.SelectPage = new RelayCommand(this.selectPage);
        }
        /// <summary>
        /// Создает экземпляр класса ViewModelPooJoin
        /// </summary>
        public ViewModelPooJoin() : this(new PooJoinModel(null, false, false))
        {
        }
        /// <summary>
        /// Возвращает или задает модель Связка ПОО
        /// </summary>
        public PooJoinModel Model
        {
            get => this.joinModel;
            set
            {
                if (this.joinModel != value)
                {
                    this.joinModel = value;
                    this.RaisePropertyChanged(nameof (Model));
                }
            }
        }


        /// <summary>
        /// Возвращает или задает currentПОО
        /// </summary>
        public PooRowModel CurrentPoo
        {
            get => this.currentPoo;
            set
            {
                if (this.currentPoo != value)
                {
                    this.currentPoo = value;
                    this.RaisePropertyChanged(nameof (CurrentPoo));
                }
            }

        }

        /// <summary>
        /// Команда перейти к объекту в реестре
        /// </summary>
        public ICommand SelectPage
        {
            get => this.selectPageCommand;
            protected set
            {
                if (this.selectPageCommand != value)
                {
                    this.selectPageCommand = value;
                    this.RaisePropertyChanged(nameof (SelectPage));
                }
            }
        }

        private void selectPage(object param)
        {
            // A null Type means a stationary source and any other value means a mobile one; this
            // picks which registry branch to open. CurrentPoo must be set, or this throws.
            ViewModelReestr.ReestrInstance.Model.SelectNode(this.CurrentPoo.Type == null ? TypeInReestrTree.PooStack : TypeInReestrTree.PooMobile, this.CurrentPoo.Id);
        }
    }
}
