namespace PelveRel.Model
{
    /// <summary>
    /// Модель окна создания базы данных: этап и процент выполнения.
    /// </summary>
    public class frmInitModel : ModelBase
    {
        string label;
        public string Label
        {
            get { return label; }
            set { if (label != value) { label = value; RaisePropertyChanged("Label"); } }
        }

        double progress;
        public double Progress
        {
            get { return progress; }
            set { if (progress != value) { progress = value; RaisePropertyChanged("Progress"); } }
        }
    }
}
