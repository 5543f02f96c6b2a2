/*
 * Hosts the reader: the window's data context and its TextProcessor share one Binder, so text the
 * processor produces appears through bindings. Loading, resizing, navigation keys, opening a file
 * and settings changes each end in a GetView call, whose Progress value says whether to redraw,
 * advance or go back. Display settings flow from the shared Settings instance into the viewer, and
 * the F3 dialog writes them back and saves them.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using TextReader.Properties;

namespace TextReader
{
    /// <summary>
    /// The reading window: its keys drive TextProcessor, which fills the Binder the window binds to.
    /// </summary>
    public partial class MainWindow : Window
    {
        private Binder binder = new Binder();
        private TextProcessor tp;
        private Settings conf = Settings.Default;
        private Utility util = new Utility();

        public MainWindow()
        {
            // Named elements such as textViewer are only assigned inside InitializeComponent, so
            // ApplySettings has to run after it.
            InitializeComponent();
            DataContext = binder;
            tp = new TextProcessor(binder, false);
            ApplySettings();
        }

        private void ApplySettings()
        {
            textViewer.FontFamily = util.GetFont(conf.Font);
            textViewer.FontSize = conf.FontSize;
            textViewer.LineHeight = conf.LineHeight;
            textViewer.Foreground = util.GetBrush(conf.Foreground);
            // ViewerShapeControl reads the Color of this brush, so it must be a SolidColorBrush.
            Background = new SolidColorBrush(util.GetColor(conf.Background));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // LastOpen runs before the first GetView, so the initial view reflects whatever it
            // loads.
            tp.LastOpen();
            tp.GetView(textViewer, Progress.Refresh);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            tp.GetView(textViewer, Progress.Refresh);
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the window before the focused control sees the key, so this
        /// handler gets keys even while the editor box has focus.
        /// </summary>
        private async void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the editor is shown only F2, which saves, is a command; other keys go to the box.
            if (editor.Visibility == Visibility.Visible)
            {
                if (e.Key == Key.F2)
                {
                    // Hiding the editor and redrawing wait until TextUpdateAsync has finished.
                    await tp.TextUpdateAsync(editor.Text);
                    editor.Visibility = Visibility.Collapsed;
                    // Moves keyboard focus from the hidden editor back to the window.
                    Focus();
                    tp.GetView(textViewer, Progress.Refresh);
                }
                return;
            }
            switch (e.Key)
            {
                case Key.O:
                    // Modifiers must equal Control exactly, so Ctrl+Shift+O or a plain O does
                    // nothing.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        var dialog = new OpenFileDialog { Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*" };
                        // ShowDialog returns a nullable bool; comparing with true treats both
                        // cancel and null as no choice.
                        if (dialog.ShowDialog(this) == true)
                        {
                            tp.Open(dialog.FileName);
                            tp.GetView(textViewer, Progress.Refresh);
                        }
                    }
                    break;
                case Key.Right:
                case Key.PageDown:
                    tp.GetView(textViewer, Progress.Next);
                    break;
                case Key.Left:
                case Key.PageUp:
                    tp.GetView(textViewer, Progress.Prev);
                    break;
                case Key.Home:
                    tp.SetPositionHome();
                    tp.GetView(textViewer, Progress.Refresh);
                    break;
                case Key.End:
                    // The view is left one line past the end, and a Prev page from there ends on the last line.
                    tp.SetPositionEnd();
                    tp.GetView(textViewer, Progress.Prev);
                    break;
                case Key.F2:
                    editor.Text = binder.RenderingText;
                    editor.Visibility = Visibility.Visible;
                    editor.Focus();
                    break;
                case Key.F3:
                    // The dialog works with line height as a multiple of font size: the stored 24
                    // px over 16 px becomes 1.5, and on OK 16 times 1.5 turns back into 24 px.
                    var shape = new ViewerShapeControl(this)
                    {
                        Font = util.GetFont(conf.Font),
                        Size = conf.FontSize,
                        LHeight = conf.LineHeight / conf.FontSize,
                        FGColor = util.GetBrush(conf.Foreground),
                        BGColor = util.GetBrush(conf.Background)
                    };
                    if (shape.ShowDialog() == true)
                    {
                        conf.Font = shape.Font.Source;
                        conf.FontSize = shape.Size;
                        conf.LineHeight = shape.Size * shape.LHeight;
                        conf.Foreground = shape.FGColor.ToString();
                        conf.Background = shape.BGColor.ToString();
                        // Saved first, then applied, and the view is redrawn with the new font and
                        // colours.
                        conf.Save();
                        ApplySettings();
                        tp.GetView(textViewer, Progress.Refresh);
                    }
                    break;
            }
        }
    }
}
