/*
 * Holds the book title, page text, line count and current line for data binding, and raises
 * PropertyChanged with the property's name when any of them is set. The counts are written as ints
 * through the lowercase setters and read back as strings.
 */
using System.ComponentModel;

namespace TextReader
{
    class Binder : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        public string BookTitle
        {
            get {
                return _title;
            }
            set {
                _title = value;
                OnPropertyChanged("BookTitle");
            }
        }

        public string RenderingText
        {
            get
            {
                return _renderingText;
            }
            set
            {
                _renderingText = value;
                OnPropertyChanged("RenderingText");
            }
        }

        public string TotalLines
        {
            // Reads as the count after a slash, e.g. 120 gives "/120".
            get { return "/" + _totalLines.ToString(); }
        }
        /// <summary>
        /// Write-only; it raises the change for "TotalLines", the string property that bindings
        /// read.
        /// </summary>
        public int totalLines { set {
                _totalLines = value; OnPropertyChanged("TotalLines"); } }
        public string LineNumber
        {
            get {return _lineNumber.ToString(); }
        }
        public int lineNumber { set {
                _lineNumber = value;
                OnPropertyChanged("LineNumber"); } }

        private string _title = "";
        private string _renderingText = "";

        private int _totalLines;
        private int _lineNumber;

        protected void OnPropertyChanged(string name)
        {
            // Copying to a local keeps the null check and the call on the same handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
