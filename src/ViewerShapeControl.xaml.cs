/*
 * A dialog where the user picks a font family, a font size, a line height and foreground and
 * background RGB colors, with a live preview on sampleText and on the window's own brushes. The
 * caller fills the public fields Font, Size, LHeight, FGColor and BGColor before showing it. On
 * load, MakeControl fills the lists and seeds one shared ColorContent, which the sliders, text
 * boxes and LineHeight control bind to. Save turns the channels back into brushes, stores the line
 * height and sets DialogResult to true, so the caller can read the fields back afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TextReader {
    /// <summary>
    /// ViewerShapeControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewerShapeControl : Window {
        /// <summary>
        /// Both arrays are used only in the constructor, to give every color control the same
        /// DataContext and slider range.
        /// </summary>
        private Slider[] sliders;
        private TextBox[] textboxes;

        /// <summary>
        /// The single binding source for all color channels and the line height; the line height is
        /// held as a percentage of the font size.
        /// </summary>
        private ColorContent cc = new ColorContent();
        /// <summary>
        /// -1 means "not set"; MakeControl then skips preselecting the font size or the line
        /// height.
        /// </summary>
        public double Size = -1;
        public double LHeight = -1;

        public bool debug = false;

        public FontFamily Font = null;
        public Brush FGColor = null;
        public Brush BGColor = null;

        Utility util = new Utility();

        public ViewerShapeControl(Window owner) {
            InitializeComponent();
            Owner = owner;

            //B_B B_G B_R
            //F_B F_G F_R
            this.DataContext = Owner;
            // Both arrays list the channels in the same order: background B, G, R, then foreground
            // B, G, R.
            sliders = new Slider[] { B_B_slider, B_G_slider, B_R_slider, F_B_slider, F_G_slider, F_R_slider };
            textboxes = new TextBox[] { B_B_box, B_G_box, B_R_box, F_B_box, F_G_box, F_R_box };
            foreach (Slider s in sliders) {
                s.DataContext = cc;
                // Limits each slider to the byte range of one color channel.
                s.Maximum = 255;
                s.Minimum = 0;
            }
            foreach (TextBox t in textboxes) {
                t.DataContext = cc;
            }
            LineHeight.DataContext = cc;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            //Backgroundの反対色で塗る
            Color c = new Color();
            // Averages the inverted A, R, G and B of the background; for opaque white every term
            // is 0, so the average is below 128 and the border gets 16, while a dark background
            // gives a high average and a 239 border.
            if (((255 - ((Color)Background.GetValue(SolidColorBrush.ColorProperty)).A)
                    + (255 - ((Color)Background.GetValue(SolidColorBrush.ColorProperty)).R)
                    + (255 - ((Color)Background.GetValue(SolidColorBrush.ColorProperty)).G)
                    + (255 - ((Color)Background.GetValue(SolidColorBrush.ColorProperty)).B)) / 4 < 128) {
                // All four channels, including alpha, are set to the same value.
                c.B = c.G = c.R = c.A = 16;
            } else {
                c.B = c.G = c.R = c.A = 239;
            }
            this.BorderBrush = new SolidColorBrush(c);

            MakeControl();
        }

        private void MakeControl() {
            foreach (FontFamily family in Fonts.SystemFontFamilies) {
                FontList.Items.Add(family);
            }
            FontList.Items.IsLiveSorting = true;

            if (Font != null) {
                FontList.SelectedItem = Font;
                sampleText.FontFamily = Font;
            }

            // Adds 71 sizes from 5 to 75 as doubles, so that the double Size can match an item
            // when it is assigned to SelectedItem.
            for (double i = 5; i <= 75; i++) {
                FontSize.Items.Add(i);
            }

            FontSize.Items.IsLiveSorting = true;
            if (Size != -1) {
                FontSize.SelectedItem = Size;
                sampleText.FontSize = Size;
            }

            if (LHeight != -1) {
                // Converts a multiplier into a percentage, e.g. LHeight 1.5 becomes 150.
                cc.LineHeight = LHeight * 100;
            }

            // Assigned even when null; only the channel seeding below depends on FGColor being
            // set.
            Foreground = FGColor;
            if (FGColor != null) {
                // The result is read as R, G, B at indexes 0, 1 and 2.
                double[] rgb = util.GetRGB(FGColor);
                cc.Foreground_R = rgb[0];
                cc.Foreground_G = rgb[1];
                cc.Foreground_B = rgb[2];
            }

            if (BGColor != null) {
                double[] rgb = util.GetRGB(BGColor);
                cc.Background_R = rgb[0];
                cc.Background_G = rgb[1];
                cc.Background_B = rgb[2];
            }

        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                // False tells the caller to ignore any changes made in the dialog.
                DialogResult = false;
                Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
        }

        /// <summary>
        /// Keeps at most four characters, e.g. "255.5" becomes "255." and then "255" once the
        /// trailing dot is dropped; setting Text raises this handler again, and that second pass
        /// stops because the text is already short enough.
        /// </summary>
        private void Color_box_TextChanged(object sender, TextChangedEventArgs e) {
            TextBox box = (TextBox) sender;
            if (box.Text.Length > 4) {
                box.Text = box.Text.Substring(0, 4);
                if (box.Text.EndsWith(".")) {
                    box.Text = box.Text.Substring(0, 3);
                }
            }
        }


        private void Save_button_Click(object sender, RoutedEventArgs e) {
            FGColor = util.GetBrush(new double[] { cc.Foreground_R, cc.Foreground_G, cc.Foreground_B });
            BGColor = util.GetBrush(new double[] { cc.Background_R, cc.Background_G, cc.Background_B });
            // Turns the percentage back into a multiplier, e.g. 150 becomes 1.5.
            LHeight = cc.LineHeight / 100;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Rebuilds the preview brush from all three channels on every slider move, so the window
        /// shows the current foreground color.
        /// </summary>
        private void Foreground_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            Foreground = util.GetBrush(new double[] { cc.Foreground_R, cc.Foreground_G, cc.Foreground_B });
        }
        private void Background_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            Background = util.GetBrush(new double[] { cc.Background_R, cc.Background_G, cc.Background_B });
        }

        private void Textbox_GotFocus(object sender, RoutedEventArgs e) {
            ((TextBox) sender).SelectAll();
        }

        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Only the newly added item is read, and Size is updated so that the line-height
            // preview uses the current size.
            double s = Convert.ToDouble(e.AddedItems[0]);
            sampleText.FontSize = s;
            Size = s;
        }

        private void LineHeight_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The pixel line height is the font size times the percentage, e.g. Size 20 with 150
            // gives 30.
            sampleText.LineHeight = Size * cc.LineHeight / 100;
        }

        private void FontList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            FontFamily font = (FontFamily) e.AddedItems[0];
            sampleText.FontFamily = font;
            Font = font;
        }
    }
    /// <summary>
    /// Property-change notifier holding the six color channels and the line-height percentage for
    /// the dialog's bindings.
    /// </summary>
    internal class ColorContent : INotifyPropertyChanged {
        private double _Foreground_R;
        private double _Foreground_G;
        private double _Foreground_B;
        private double _Background_R;
        private double _Background_G;
        private double _Background_B;

        private double _LineHeight;

        public double Foreground_R {
            get => _Foreground_R;
            set {
                _Foreground_R = value;
                OnPropertyChanged("Foreground_R");
            }
        }

        public double Foreground_G {
            get => _Foreground_G;
            set {
                _Foreground_G = value;
                OnPropertyChanged("Foreground_G");
            }
        }

        public double Foreground_B {
            get => _Foreground_B;
            set {
                _Foreground_B = value;
                OnPropertyChanged("Foreground_B");
            }
        }

        public double Background_R {
            get => _Background_R;
            set {
                _Background_R = value;
                OnPropertyChanged("Background_R");
            }
        }

        public double Background_G {
            get => _Background_G;
            set {
                _Background_G = value;
                OnPropertyChanged("Background_G");
            }
        }

        public double Background_B {
            get => _Background_B;
            set {
                _Background_B = value;
                OnPropertyChanged("Background_B");
            }
        }

        public double LineHeight {
            get => _LineHeight;
            set {
                _LineHeight = value;
                OnPropertyChanged("LineHeight");
            }
        }

        public ColorContent() {
            this._Foreground_R = 0;
            this._Foreground_G = 0;
            this._Foreground_B = 0;
            this._Background_R = 0;
            this._Background_G = 0;
            this._Background_B = 0;
            this._LineHeight = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate into a local first so that a handler removed between the check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
