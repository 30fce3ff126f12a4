/*
 * Holds a translation and condition for one output column of an import profile; TranslationError
 * is the only property that calls OnPropertyChanged.
 */
namespace LMSShared.Model
{
    public class ImportTranslationModel : DatabaseEntity
    {        
        public int ProfileID { get; set; }
        public string OutputColumn { get; set; }
        public string Translation { get; set; }
        public string Condition { get; set; }
        private string _TranslationError;
        public string TranslationError
        {
            get
            {
                return _TranslationError;
            }
            set
            {
                // Assigns and notifies on every set without comparing, so clearing an already null
                // error still notifies.
                _TranslationError = value;
                OnPropertyChanged("TranslationError");
            }
        }
    }
}
