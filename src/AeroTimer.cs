/*
 * Provides the secondary windows of a timer app (About, Help, a time-up alert and a reminder-text
 * editor) plus the generated settings singleton. The windows talk to each other only through
 * static members of MainWindow. The "shown" flags are set on Loaded and cleared on Closing.
 * RemindText and IsRememberRemindText are written by SetRemindTextWindow and read by TimeUp, and
 * the sound options are read by TimeUp. TimeUp starts a one-second clock on load, lays itself out
 * by whether reminder text exists, and on closing restores the main window and clears the taskbar
 * progress.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using Microsoft.WindowsAPICodePack.Shell;
namespace AeroTimer
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : GlassWindow
    {
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Glass is applied only when desktop composition is on; otherwise a solid LightSteelBlue
        /// background stands in so the window stays readable.
        /// </summary>
        private void GlassWindow_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.IsAboutWindowShown = true;
            if (AeroGlassCompositionEnabled) { this.SetAeroGlassTransparency(); }
            else { this.Background = Brushes.LightSteelBlue; }
            // Shows the executing assembly's name, two spaces, then its version.
            label_name.Content = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "  " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            textBlock_about.Text = "Design & Build By CalnoVio\nCopyright © 2010 CalnoVio\n\nPublished at\nhttp://aerotimer.example";
        }

        private void GlassWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the flag set on Loaded, so MainWindow.IsAboutWindowShown is true only while
            // this window is open.
            MainWindow.IsAboutWindowShown = false;
        }

        private void button_aboutMore_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the URL to the shell, which opens it with the default handler.
            System.Diagnostics.Process.Start("http://aerotimer.example/entries/blog/aero-timer");
        }

        private void image2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking this image only changes the window title; nothing else reacts to it.
            this.Title = "Hey! I See You! ~ ";
        }
    }
}
namespace AeroTimer
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
namespace AeroTimer
{
    /// <summary>
    /// Interaction logic for TimeUp.xaml
    /// </summary>
    public partial class TimeUp : GlassWindow
    {

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread every 1000 ms, not on the UI
        /// thread, which is why updateTime has to marshal its label updates through the Dispatcher.
        /// </summary>
        System.Timers.Timer aSecTimer = new System.Timers.Timer(1000);
        public TimeUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each tick starts a new thread that synchronously invokes a delegate on the window's
        /// Dispatcher to rewrite the date and time labels, since WPF controls may only be touched
        /// from their own thread.
        /// </summary>
        private void updateTime(object sender, EventArgs e)
        {
            System.Threading.Thread newThread = new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        (System.Threading.ThreadStart)(delegate
                        {
                        label_date.Content = DateTime.Now.Date.ToLongDateString();
                        label_time.Content = DateTime.Now.ToLongTimeString();
                        }));
                }));
            newThread.Start();
        }

        private void GlassWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Check if the window can display Aero glass caption.
            // This is done here on Loaded rather than constructor
            // to ensure that the native resources exist before 
            // using them.
            if (AeroGlassCompositionEnabled) { this.SetAeroGlassTransparency(); }
            else { this.Background = Brushes.LightSteelBlue; }

            // Setting Topmost true first raises the alert above other windows. The second
            // assignment then keeps it pinned only if MainWindow.IsTimeUpTopMost is set.
            this.Topmost = true;
            this.Topmost = MainWindow.IsTimeUpTopMost;
            
            // The labels are filled at once because the first Elapsed arrives only one second
            // after Start.
            label_date.Content = DateTime.Now.Date.ToLongDateString();
            label_time.Content = DateTime.Now.ToLongTimeString();
            aSecTimer.Elapsed += updateTime;
            aSecTimer.Start();
            // With no reminder text, the text block is hidden, the image drops to the bottom and
            // the window shrinks to a height of 265. Otherwise the image sits at the top and the
            // text is shown.
            if (MainWindow.RemindText == "") 
            { 
                textBlock_remindText.Visibility = Visibility.Hidden;
                image1.VerticalAlignment = VerticalAlignment.Bottom;
                this.Height = 265;
            }
            else 
            {
                image1.VerticalAlignment = VerticalAlignment.Top;
                textBlock_remindText.Text = MainWindow.RemindText; 
            }
            // Looping works by subscribing the MediaEnded handler, which rewinds and replays;
            // without the flag, the sound plays once.
            if (MainWindow.IsLoopSound) { mediaElement_sound.MediaEnded += mediaElement_sound_MediaEnded; }
            // A missing sound file or disabled sound leaves the alert silent with no message. Only
            // an exception while setting Source triggers the tray balloon below.
            if(MainWindow.IsPlaySound&&System.IO.File.Exists(MainWindow.SoundLoc))
            {
                try
                {
                    mediaElement_sound.Source = new Uri(MainWindow.SoundLoc);
                }
                catch
                {
                    MainWindow.appNotifyIcon.BalloonTipTitle = "Aero Timer 出错了...";
                    MainWindow.appNotifyIcon.BalloonTipText = "糟糕, 设定的提醒音似乎无法播放...";
                    MainWindow.appNotifyIcon.Visible = true;
                    // The notify icon is made visible before the balloon, which shows for 3000 ms.
                    MainWindow.appNotifyIcon.ShowBalloonTip(3000);
                }
            }
        }

        private void GlassWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stopping the timer first keeps further ticks from trying to update a closing window.
            aSecTimer.Stop();
            mediaElement_sound.Close();
            // Any exception in this block is swallowed, so a failure part-way skips the remaining
            // steps silently.
            try
            {
                Application.Current.MainWindow.Top = MainWindow.OrgTop;
                // Toggling Topmost on, focusing, then off brings the main window to the front
                // without leaving it pinned above other windows.
                Application.Current.MainWindow.Topmost = true;
                Application.Current.MainWindow.Focus();
                Application.Current.MainWindow.Topmost = false;
                // Reminder text is kept for the next alert only when the user asked to remember
                // it.
                if (!MainWindow.IsRememberRemindText) { MainWindow.RemindText = ""; }
                Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance.SetProgressState(Microsoft.WindowsAPICodePack.Taskbar.TaskbarProgressBarState.NoProgress);
            }
            catch { }
        }

        private void button_return_Click(object sender, RoutedEventArgs e)
        {
            // Close runs GlassWindow_Closing, which restores the main window; the close button
            // instead ends the whole application.
            this.Close();
        }

        private void button_close_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();   
        }

        private void mediaElement_sound_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinding to zero before Play restarts the sound from the beginning on each loop.
            mediaElement_sound.Position = TimeSpan.Zero;
            mediaElement_sound.Play();
        }
    }
}
namespace AeroTimer
{
    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : GlassWindow
    {
        public Help()
        {
            InitializeComponent();
        }

        private void GlassWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Check if the window can display Aero glass caption.
            // This is done here on Loaded rather than constructor
            // to ensure that the native resources exist before 
            // using them.
            MainWindow.IsHelpWindowShown = true;
            if (AeroGlassCompositionEnabled) { SetAeroGlassTransparency(); }
            else { Background = Brushes.LightSteelBlue; }
            // Each path is MainWindow.AppBasePath plus a relative helpImg path, so AppBasePath
            // must be absolute and end with a separator; otherwise the Uri constructor fails or
            // the file is not found.
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(MainWindow.AppBasePath + "helpImg\\taskBar.png"));
            image2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(MainWindow.AppBasePath + "helpImg\\stopTiming.png"));
            image3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(MainWindow.AppBasePath + "helpImg\\no-reminder.png"));
            image4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(MainWindow.AppBasePath + "helpImg\\admEmail.png"));
        }

        private void GlassWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MainWindow.IsHelpWindowShown = false;
        }

        private void label6_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the FAQ section of the project page through the shell.
            System.Diagnostics.Process.Start("http://aerotimer.example/entries/blog/aero-timer#FAQ");
        }
    }
}
namespace AeroTimer.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Created once, when the class is first used, and wrapped by
        /// ApplicationSettingsBase.Synchronized. Default returns this same instance every time.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
namespace AeroTimer
{
    /// <summary>
    /// Interaction logic for SetRemindTextWindow.xaml
    /// </summary>
    public partial class SetRemindTextWindow : Window
    {
        public SetRemindTextWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Confirming copies the text and the remember choice into MainWindow's statics, where
            // TimeUp reads them.
            MainWindow.RemindText = textBox_remindText.Text;
            MainWindow.IsRememberRemindText = checkBox_rememberRemindText.IsChecked.Value;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MainWindow.IsSetRemindTextWindowShown = false;
        }

        private void textBox_remindText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Remaining count is MaxLength minus the current length, e.g. MaxLength 50 with 12
            // characters typed shows 38.
            label_charLeft.Content = "还能输入" + (textBox_remindText.MaxLength - textBox_remindText.Text.Length).ToString() + "个字符";
            // The caret is moved to the end after every change.
            textBox_remindText.SelectionStart = textBox_remindText.Text.Length;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.IsSetRemindTextWindowShown = true;
            // Pre-fills the editor from the current shared values, so reopening shows the last
            // reminder and checkbox state.
            textBox_remindText.Text = MainWindow.RemindText;
            checkBox_rememberRemindText.IsChecked = MainWindow.IsRememberRemindText;
            label_charLeft.Content = "还能输入" + (textBox_remindText.MaxLength - textBox_remindText.Text.Length).ToString() + "个字符";
            textBox_remindText.Focus();
        }
    }
}
