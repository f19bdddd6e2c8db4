using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;

namespace PelveRel.View
{
    /// <summary>
    /// База страниц, показываемых рядом с деревьями: модель представления страницы становится ее DataContext.
    /// </summary>
    public class UserControlViewBase : UserControl, INotifyPropertyChanged
    {
        object viewModel;
        /// <summary>
        /// Модель представления; страницы объявляют свое свойство ViewModel своего типа.
        /// </summary>
        public object ViewModel
        {
            get { return viewModel; }
            set
            {
                if (viewModel == value) return;
                viewModel = value;
                RaisePropertyChanged("ViewModel");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (propertyName == "ViewModel") DataContext = GetViewModel();
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            DataContext = GetViewModel();
        }

        /// <summary>
        /// ViewModel, объявленное самой страницей, иначе - базовое.
        /// </summary>
        object GetViewModel()
        {
            PropertyInfo property = GetType().GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            return property != null ? property.GetValue(this, null) : viewModel;
        }
    }
}
