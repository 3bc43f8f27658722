/*
 * Runs a countdown timer that lives on the Windows taskbar. The main window collects either a
 * duration or a clock time and an alert method, then moves itself off screen while the taskbar
 * thumbnail of its time-left grid shows the remaining time and the taskbar progress bar fills. A
 * one-second System.Timers.Timer drives secTimer_Elapsed, which counts ticks, resyncs that count
 * from the stored deadline timeUpTime every 15 ticks, and calls timeUp once the count reaches
 * countDown. Because that handler runs on a pool thread, UI changes are passed through short-lived
 * threads that call Dispatcher.Invoke. Settings are read from personal.cfg when the window loads
 * and written back when it closes, and the chosen options are exposed through static properties.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.Taskbar;
using System.Timers;
using Microsoft.WindowsAPICodePack.Shell;
using System.IO;
using System.Windows.Interop;
using System.Threading;



namespace AeroTimer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : GlassWindow
    {
        // memory saver
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);
        
        #region 变量声明

        /// <summary>
        /// Forces a full garbage collection and waits for finalizers, then, on NT-family systems,
        /// asks Windows to trim the process working set; passing -1 for both limits is the Win32
        /// way to request that trim. It is called when a countdown starts and on every resync tick.
        /// </summary>
        public void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                System.Diagnostics.Process me = System.Diagnostics.Process.GetCurrentProcess();
                SetProcessWorkingSetSize(me.Handle, -1, -1);
            }

        }

        //倒数用变量
        private int currentCount = 0;
        /// <summary>
        /// Moment the countdown ends. It is set when counting starts, pushed forward on each reset
        /// or loop cycle, and used every 15 ticks to correct currentCount against the real clock.
        /// </summary>
        private System.DateTime timeUpTime;
        /// <summary>
        /// Length of one run in seconds; currentCount climbs from 0 up to this value, which is also
        /// the maximum of the taskbar progress bar.
        /// </summary>
        private int countDown = 10;
        /// <summary>
        /// Seconds passed to shutdown /t in shutdown mode; only loading personal.cfg changes it.
        /// </summary>
        private int shutDownWarningTime = 30;
        
        //提醒方式配置
        private bool isShutDown = false;
        /// <summary>
        /// These flags are set from comboBox_alertMethod on each start and pick the branch taken in
        /// timeUp: isLoopRemind (index 4) is checked first, then isShutDown (index 3), then
        /// isShowTimeUpWindow, which is false only at index 2.
        /// </summary>
        private bool isLoopRemind = false;
        private bool isShowTimeUpWindow = true;

        //周期提醒使用变量
        private TabbedThumbnail timeLeftPreview;

        //配置保存路径
        private static string appBasePath;
        /// <summary>
        /// Whether the remind text survives a stop and is written to personal.cfg; loadConfig reads
        /// it back.
        /// </summary>
        public static bool IsRememberRemindText
        {
            get { return isRememberRemindText; }
            set { isRememberRemindText = value; }
        }

        /// <summary>
        /// Folder of the running application, joined directly with file names to find personal.cfg
        /// and the default Ring.wav. It is unset until GlassWindow_Loaded assigns it.
        /// </summary>
        public static string AppBasePath
        {
            get { return appBasePath; }
        }

     

        private static  bool isRememberRemindText = false;
        /// <summary>
        /// One tray icon carries every balloon: the first-run and config-error notices, the
        /// earlier-than-now notice and each loop-mode reminder. BalloonTipClosed hides it again.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon appNotifyIcon=new System.Windows.Forms.NotifyIcon();

        //控制窗口生成的变量
        private static bool isLoopSound = false;
        /// <summary>
        /// Whether the alert sound should repeat; copied from checkBox_loopSound on each start.
        /// </summary>
        public static bool IsLoopSound
        {
            get { return isLoopSound; }
        }
        /// <summary>
        /// Open-window guards: the buttons below create an About, Help or remind-text window only
        /// while the matching flag is false. The public properties have only setters, so code
        /// outside this class has to set and clear them.
        /// </summary>
        private static bool isAboutWindowShown = false;
        private static bool isHelpWindowShown = false;
        private static bool isSetRemindTextWindowShown = false;
        public static bool IsAboutWindowShown { set { isAboutWindowShown = value; } }
        public static bool IsHelpWindowShown { set { isHelpWindowShown = value; } }
        public static bool IsSetRemindTextWindowShown { set { isSetRemindTextWindowShown = value; } }

        //timeUp窗口变量
        private static double orgTop = 10;
        /// <summary>
        /// The window's Top before hideWindow moved it off screen; showWindow puts it back there.
        /// </summary>
        public static double OrgTop
        {get { return orgTop; }}

        /// <summary>
        /// Copy of checkBox_topMost taken at each start.
        /// </summary>
        private static bool isTimeUpTopMost = false;
        public static bool IsTimeUpTopMost
        { get { return isTimeUpTopMost; } }

        //提醒音相关变量
        static string soundLoc = "";
        /// <summary>
        /// Path of the alert sound, chosen in button_findSound_Click or loaded from personal.cfg;
        /// it falls back to Ring.wav in the app folder when no config could be read. Index 1
        /// refuses to start unless the file exists.
        /// </summary>
        public static string SoundLoc
        {
            get { return soundLoc; }
        }

        private static bool isPlaySound = false;
        public static bool IsPlaySound
        {
            get { return isPlaySound; }
        }
        
        //提醒语
        private static string remindText="";
        /// <summary>
        /// Text shown under the time left and in loop-mode balloons. A stop clears it unless
        /// IsRememberRemindText is set.
        /// </summary>
        public static string RemindText
        {
            get { return remindText; }
            set { remindText = value; }
        }

        //计时器
        private System.Timers.Timer secTimer = new System.Timers.Timer(1000);
        /// <summary>
        /// Thumbnail toolbar buttons for the secTimer run: initThumbnail attaches them to the
        /// preview, and GlassWindow_Loaded wires their clicks.
        /// </summary>
        private ThumbnailToolbarButton stopTimerBtn = new ThumbnailToolbarButton(Properties.Resources.stopTiming, "结束计时，返回主界面.");
        private ThumbnailToolbarButton resetTimerBtn = new ThumbnailToolbarButton(Properties.Resources.backTiming, "重设计时，将剩余时间设为初始值.\n仅在计时方式为“再过”时有效.");
        
        #endregion

        #region 基本函数
        public MainWindow()
        {
            InitializeComponent();
        }

        #region 基本杂项函数
        /// <summary>
        /// Runs after a click on either mode box. It first inverts the clicked box, then reads
        /// checkBox_after: if that box is checked, until mode is set, otherwise after mode. Either
        /// way the two boxes end up opposite and only the matching set of time fields is enabled.
        /// </summary>
        private void checkboxCheck(CheckBox cb)
        {
            cb.IsChecked = !cb.IsChecked;
            if (checkBox_after.IsChecked.Value)
            {
                checkBox_after.IsChecked = false;
                checkBox_until.IsChecked = true;
                textBox_until_hh.IsEnabled = true;
                textBox_until_mm.IsEnabled = true;
                textBox_until_ss.IsEnabled = true;
                textBox_hh.IsEnabled = false;
                textBox_mm.IsEnabled = false;
                textBox_ss.IsEnabled = false;
            }
            else
            {
                checkBox_after.IsChecked = true;
                checkBox_until.IsChecked = false;
                textBox_until_hh.IsEnabled = false;
                textBox_until_mm.IsEnabled = false;
                textBox_until_ss.IsEnabled = false;
                textBox_hh.IsEnabled = true;
                textBox_mm.IsEnabled = true;
                textBox_ss.IsEnabled = true;
            }
        }

        /// <summary>
        /// Begins counting with currentCount at 0 and the window moved off screen. The label text
        /// chosen here is what the thumbnail shows under the time left: a shutdown notice, nothing
        /// when no window will pop up, or the remind text.
        /// </summary>
        private void startCountDown()
        {
            currentCount = 0;
            secTimer.Start();
            hideWindow();

            if (isShutDown)
                label_remindText.Content = "将要关机...";
            else if(!isShowTimeUpWindow)
                label_remindText.Content = "";
            else
                label_remindText.Content = remindText;
            

            // Sets the taskbar bar to 0 out of countDown; each tick then advances it by one.
            TaskbarManager.Instance.SetProgressValue(0, countDown);


            // Builds the taskbar thumbnail and attaches its buttons for this run.
            initThumbnail();

            label_timeLeft.Content = "";
            isTimeUpTopMost = (bool)checkBox_topMost.IsChecked;

            // Only index 1 plays a sound.
            if (comboBox_alertMethod.SelectedIndex == 1)
                isPlaySound = true;
            else
                isPlaySound = false;

            FlushMemory();
        }

        /// <summary>
        /// The window moves off screen rather than closing, and the old Top is kept in orgTop so
        /// showWindow can restore it.
        /// </summary>
        private void hideWindow()
        {
            orgTop = this.Top;
            this.Top = -1000;
        }

        /// <summary>
        /// Used by the stop button in loop mode; only an OK answer stops the timer.
        /// </summary>
        void confirmStopLoopRemind(object sender,EventArgs e)
        {
            if (MessageBox.Show("确定要停止周期提醒?", "停止周期计时", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                stopTimerBtn_Click(sender, e);
            }
        }

        /// <summary>
        /// Called from the timer thread when currentCount reaches countDown. The timer is stopped
        /// first so no tick arrives while the next state is set up.
        /// </summary>
        private void timeUp()
        {
            secTimer.Stop();
            if (isLoopRemind)
            {
                // Loop mode moves the deadline forward by the ticks just counted plus one, then
                // restarts counting from 0. Example: with countDown 60, reaching currentCount 60
                // moves timeUpTime 61 s later, so the next resync still sees about 60 s in the
                // cycle.
                timeUpTime=timeUpTime.AddSeconds(currentCount+1);
                currentCount=0;
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal);
                setTimeLeftThread();
                secTimer.Start();
                

                // Each cycle shows a 15 s balloon with the remind text, or a default line when the
                // text is empty.
                appNotifyIcon.BalloonTipTitle = "Aero Timer 设定时间周期到!";
                if (remindText == "")
                    appNotifyIcon.BalloonTipText = "设定时间到...";
                else
                    appNotifyIcon.BalloonTipText = remindText;
                appNotifyIcon.Text = "要停止周期提醒请按缩略图中的停止计时按钮";
                appNotifyIcon.Visible = true;
                appNotifyIcon.ShowBalloonTip(15000);
            }
            else
            {
                // One-shot end: the taskbar bar switches to the error state and exactly one of
                // three alerts follows.
                currentCount = 0;
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Error);
                
                if (isShutDown)
                {
                    // Runs the Windows shutdown command: /s shuts down, /f forces running programs
                    // to close, and /t delays by shutDownWarningTime seconds. The app then closes
                    // itself.
                    System.Diagnostics.Process p = new System.Diagnostics.Process() { StartInfo = { CreateNoWindow = true, UseShellExecute = false, FileName = "shutdown", Arguments = "/s /f /t " + shutDownWarningTime.ToString() } };
                    p.Start();
                    closeAppThread();
                }
                else if (isShowTimeUpWindow)
                {
                    showTimeUpWindow();
                }
                else
                {
                    // No-window mode only leaves 0:00:00 on the thumbnail.
                    setTimeUpThumbnailThread();
                }
            }
        }

        /// <summary>
        /// This helper and the similar ones below only hand a block to the UI thread with
        /// Dispatcher.Invoke. Starting them on a new thread means the calling timer thread does not
        /// wait for the UI.
        /// </summary>
        void closeAppThread()
        {
            Thread th = new Thread(() => {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    App.Current.Shutdown();
                }));
            });
            th.Start();
        }

        void setTimeUpThumbnailThread()
        {
            Thread th = new Thread(() =>
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    label_timeLeft.Content = "0:00:00";
                    TaskbarManager.Instance.TabbedThumbnail.InvalidateThumbnails();
                }));
            });
            th.Start();
        }

        private void showAboutWindow()
        {
            if (!isAboutWindowShown)
            {
                About aw = new About();
                aw.Show();
            }
        }

        /// <summary>
        /// Removes the taskbar preview and then opens the TimeUp window on the UI thread.
        /// </summary>
        private void showTimeUpWindow()
        {
            Thread th = new Thread(() => 
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    TaskbarManager.Instance.TabbedThumbnail.RemoveThumbnailPreview(timeLeftPreview);
                    TimeUp tui = new TimeUp();
                    tui.Show();
                }));
            });
            
            th.Start();
        }

        /// <summary>
        /// Undoes hideWindow: it drops the taskbar preview and restores the saved Top.
        /// </summary>
        private void showWindow()
        {
            Thread th = new Thread(() => {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    TaskbarManager.Instance.TabbedThumbnail.RemoveThumbnailPreview(timeLeftPreview);
                    this.Top = orgTop;
                }));
            });
            th.Start();
        }

        #endregion

        #region 事件函数

        /// <summary>
        /// Handles each one-second tick on a pool thread. It advances the count and the progress
        /// bar, refreshes the time left, then picks a bar state or ends the run.
        /// </summary>
        private void secTimer_Elapsed(object sender,EventArgs e)
        {
            currentCount++;
            TaskbarManager.Instance.SetProgressValue(currentCount,countDown);
            setTimeLeftThread();

            // Every 15 ticks the count is recomputed from the real time left, correcting drift
            // between the tick count and the clock. Example: countDown 600 with timeUpTime 585.4 s
            // ahead gives 600 - 585 = 15. The new value need not be a multiple of 15.
            if (currentCount % 15 == 0)
            {
                currentCount = countDown - (int)((timeUpTime.Ticks - System.DateTime.Now.Ticks)/TimeSpan.TicksPerSecond);
                FlushMemory();
            }

            // The bar colour follows the share done: paused (yellow) from 70% up to 90%, error
            // (red) from 90%, and the run ends at 100%. Example: with countDown 100 the bar is
            // yellow on ticks 70 to 89, red on 90 to 99, and tick 100 calls timeUp.
            if (currentCount >= countDown * 0.7 && currentCount < countDown * 0.9)
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Paused);
            else if (currentCount >= countDown * 0.9 && currentCount < countDown)
            {
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Error);
            }

            else if (currentCount >= countDown)
            {
                timeUp();
            }
        }

        /// <summary>
        /// Shows countDown - currentCount as H:mm:ss by adding the seconds to DateTime's zero
        /// value; for example, 3725 s gives 1:02:05. The thumbnails are then invalidated so the
        /// taskbar preview redraws.
        /// </summary>
        private void setTimeLeftThread()
        {
            Thread th = new Thread(() => {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    label_timeLeft.Content = new System.DateTime().AddSeconds(countDown - currentCount).ToString("H:mm:ss");
                    TaskbarManager.Instance.TabbedThumbnail.InvalidateThumbnails();
                }));
            });

            th.Start();
        }

        /// <summary>
        /// Ends the run and returns to the main window: the count resets, the taskbar bar is
        /// cleared, the window comes back, the remind text is dropped unless it is remembered, and
        /// the tray icon is hidden.
        /// </summary>
        private void stopTimerBtn_Click(object sender, EventArgs e)
        {
            secTimer.Stop();
            currentCount = 0;
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
            showWindow();
            this.Focus();
            if (!isRememberRemindText)
                remindText = "";

                appNotifyIcon.Visible = false;
                appNotifyIcon.Text = "";
            
        }

        /// <summary>
        /// Restarts the full countDown without changing countDown itself. Moving timeUpTime forward
        /// by the elapsed ticks plus one keeps the resync every 15 ticks in line with the reset
        /// count. Example: countDown 60 reset at tick 20 shows 60 s left again.
        /// </summary>
        private void resetTimerBtn_Click(object sender, EventArgs e)
        {
            secTimer.Stop();
            timeUpTime=timeUpTime.AddSeconds(currentCount+1);
            currentCount = 0;
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal);
            setTimeLeftThread();
            secTimer.Start();
        }

        /// <summary>
        /// Registers the reset and stop buttons on grid_timeLeft and makes that grid the tab
        /// thumbnail with no offset. The reset button is disabled in until mode.
        /// </summary>
        private void initThumbnail()
        {
            TaskbarManager.Instance.ThumbnailToolbars.AddButtons(this.grid_timeLeft, resetTimerBtn, stopTimerBtn);

            if ((bool)checkBox_until.IsChecked)
                resetTimerBtn.Enabled = false;
            else resetTimerBtn.Enabled = true;

            timeLeftPreview = new TabbedThumbnail(this, this.grid_timeLeft, new System.Windows.Vector(0, 0));
            timeLeftPreview.SetWindowIcon(Properties.Resources.AeroTimer);

            timeLeftPreview.Title = "Aero Timer";

            TaskbarManager.Instance.TabbedThumbnail.AddThumbnailPreview(timeLeftPreview);

        }

        /// <summary>
        /// Startup: when the taskbar features are unavailable, it shows a message and closes.
        /// Otherwise it sets glass or a plain background, loads settings and wires the timer and
        /// thumbnail buttons.
        /// </summary>
        private void GlassWindow_Loaded(object sender, RoutedEventArgs e)
        {

            if (!TaskbarManager.IsPlatformSupported)
            {
                MessageBox.Show("糟糕,你的操作系统不支持任务栏进度显示,看来此程序不适合你...", "再见~");
                this.Close();
                return;
            }
            if (this.AeroGlassCompositionEnabled)
            {
                this.SetAeroGlassTransparency();
            }
            else
            {
                this.Background = Brushes.LightSteelBlue;

            }

            appNotifyIcon.Icon = Properties.Resources.AeroTimer;
            appNotifyIcon.BalloonTipClosed += appNotifyIcon_BalloonTipClosed;
            // Must be set before loadConfig, which builds the config and sound paths from it.
            appBasePath = AppDomain.CurrentDomain.BaseDirectory;
            loadConfig();
            // The until fields start at the current clock time.
            DateTime d = DateTime.Now;
            textBox_until_hh.Text = d.Hour.ToString();
            textBox_until_mm.Text = d.Minute.ToString();
            textBox_until_ss.Text = d.Second.ToString();
            
            secTimer.Elapsed+=new ElapsedEventHandler(secTimer_Elapsed);
            // In periodic mode the stop button asks first; in every other mode it stops at once.
            stopTimerBtn.Click += (s, a) => { if (isLoopRemind) confirmStopLoopRemind(s, a); else stopTimerBtn_Click(s, a); };
            resetTimerBtn.Click += new EventHandler<ThumbnailButtonClickedEventArgs>(resetTimerBtn_Click);
        }

        private void checkBox_after_Click(object sender, RoutedEventArgs e)
        {
            checkboxCheck(checkBox_after);
        }

        private void checkBox_until_Click(object sender, RoutedEventArgs e)
        {
            checkboxCheck(checkBox_until);
        }

        /// <summary>
        /// Turns the chosen mode's time fields into countDown and timeUpTime, copies the alert
        /// options into the flags read by timeUp, then starts counting. Any invalid input shows a
        /// message and returns without starting.
        /// </summary>
        private void button_startCountDown_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)checkBox_after.IsChecked)
            {
                int countDownHour = 0;
                int countDownMinute = 0;
                int countDownSecond = 0;

                // Empty fields count as zero and are written back as 0.
                if (textBox_hh.Text == "")
                    textBox_hh.Text = "0";
                if (textBox_mm.Text == "")
                    textBox_mm.Text = "0";
                if (textBox_ss.Text == "")
                    textBox_ss.Text = "0";

                try
                {
                    // int.Parse rejects non-numbers and values that overflow int; both cases lead
                    // to the message.
                    countDownHour = int.Parse(textBox_hh.Text);

                    countDownMinute = int.Parse(textBox_mm.Text);

                    countDownSecond = int.Parse(textBox_ss.Text);
                }
                catch
                {
                    MessageBox.Show("嘿！你肯定填错时间了！仔细检查下~", "错了...");
                    return;
                }

                // Each field may exceed its usual range. Example: 0 h 90 min 0 s gives 5400 s. A
                // total of zero or less is refused as a wrongly filled time: the first tick would
                // show a negative time left.
                countDown = countDownHour * 60 * 60 + countDownMinute * 60 + countDownSecond;
                if (countDown <= 0)
                {
                    MessageBox.Show("嘿！你肯定填错时间了！仔细检查下~", "错了...");
                    return;
                }

                // Durations up to 86400 s, one full day, are accepted.
                if (countDown <= 86400)
                {
                    timeUpTime = System.DateTime.Now.AddSeconds(countDown);
                }
                else
                {
                    MessageBox.Show("厄... 你设定的定时时间大于24小时...\n\n请不要设置那么大，难道你要24小时不关机吗?");
                    return;
                }
            }

            //Until
            else if ((bool)checkBox_until.IsChecked)
            {
                // Until mode: the three fields are joined as H:M:S and parsed as a time today.
                string timeStr = textBox_until_hh.Text + ":" + textBox_until_mm.Text + ":" + textBox_until_ss.Text;

                timeUpTime = DateTime.Now;

                try
                {
                    timeUpTime = System.DateTime.Parse(timeStr);
                }
                catch
                {
                    MessageBox.Show("嘿！你肯定填错时间了！仔细检查下~", "错了...");
                    return;
                }

                // A time already passed today is taken as the same time tomorrow. Example: at
                // 23:00 an entry of 1:30:00 becomes 01:30 tomorrow, so countDown is 9000 s.
                if (timeUpTime.CompareTo(System.DateTime.Now) < 0)
                {
                    appNotifyIcon.BalloonTipTitle = "我是 Aero Timer ~";
                    appNotifyIcon.BalloonTipText = "你设定的时间早于当前时间，我已视其为明天的时间~";
                    appNotifyIcon.Visible = true;
                    appNotifyIcon.ShowBalloonTip(3000);

                    timeUpTime = timeUpTime.AddDays(1);
                }

                // Seconds left, truncated toward zero by the integer tick division.
                countDown = (int)((timeUpTime.Ticks - System.DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
            }

            // Sound mode needs an existing file at soundLoc.
            if (comboBox_alertMethod.SelectedIndex == 1)
            {
                if (!File.Exists(soundLoc))
                {
                    MessageBox.Show("嘿！你选择的提醒音无效...！", "错了~");
                    return;
                }
            }

            // Alert index map used here and in timeUp: 0 pop-up window, 1 pop-up with sound, 2
            // thumbnail only, 3 shutdown, 4 periodic balloon.
            if (comboBox_alertMethod.SelectedIndex == 4)
            {
                isLoopRemind = true;
            }
            else
                isLoopRemind = false;

            if ((bool)checkBox_loopSound.IsChecked)
            {
                isLoopSound = true;
            }
            else
                isLoopSound = false;

            if (comboBox_alertMethod.SelectedIndex == 2)
            {
                isShowTimeUpWindow = false;
            }
            else
                isShowTimeUpWindow = true;

            if (comboBox_alertMethod.SelectedIndex == 3)
            {
                isShutDown = true;
            }
            else
                isShutDown = false;

            startCountDown();

        }

        /// <summary>
        /// Enables only the controls the chosen alert uses: the top-most box for indices 0 and 1,
        /// the remind-text button for all but 2 and 3, and the sound controls for 1 only.
        /// </summary>
        private void comboBox_alertMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (comboBox_alertMethod.SelectedIndex)
            {
                case 0:
                    checkBox_topMost.IsEnabled = true;
                    button_setRemindText.IsEnabled = true;
                    label_soundName.IsEnabled = false;
                    button_findSound.IsEnabled = false;
                    checkBox_loopSound.IsEnabled = false;
                    break;
                case 1:
                    checkBox_topMost.IsEnabled = true;
                    button_setRemindText.IsEnabled = true;
                    label_soundName.IsEnabled = true;
                    button_findSound.IsEnabled = true;
                    checkBox_loopSound.IsEnabled = true;
                    break;
                case 2:
                    checkBox_topMost.IsEnabled = false;
                    button_setRemindText.IsEnabled = false;
                    label_soundName.IsEnabled = false;
                    button_findSound.IsEnabled = false;
                    checkBox_loopSound.IsEnabled = false;
                    break;
                case 3:
                    checkBox_topMost.IsEnabled = false;
                    button_setRemindText.IsEnabled = false;
                    label_soundName.IsEnabled = false;
                    button_findSound.IsEnabled = false;
                    checkBox_loopSound.IsEnabled = false;
                    break;
                case 4:
                    checkBox_topMost.IsEnabled = false;
                    button_setRemindText.IsEnabled = true;
                    label_soundName.IsEnabled = false;
                    button_findSound.IsEnabled = false;
                    checkBox_loopSound.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the picked file path in soundLoc and shows its name without the extension;
        /// cancelling leaves the old choice.
        /// </summary>
        private void button_findSound_Click(object sender, RoutedEventArgs e)
        {

            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "音频文档(.mp3 .wma .wav)|*.mp3;*.wma;*.wav";

            if ((bool)ofd.ShowDialog())
            {
                soundLoc = ofd.FileName;
                label_soundName.Content = "已选: " + System.IO.Path.GetFileNameWithoutExtension(soundLoc);
            }
        }

        private void button_showAbout_Click(object sender, RoutedEventArgs e)
        {
            showAboutWindow();
        }

        #endregion

        #region 配置保存
        /// <summary>
        /// Writes settings as pairs of lines, a header line in angle brackets followed by the
        /// value. loadConfig reads the lines back in this exact order, so any change here must be
        /// matched there.
        /// </summary>
        private void saveConfig()
        {
            string str="< 定时时间 time >"+System.Environment.NewLine;
            str+=textBox_hh.Text+":"+textBox_mm.Text+":"+textBox_ss.Text+System.Environment.NewLine;

            str+="< 提醒方式 int >"+System.Environment.NewLine;
            str += comboBox_alertMethod.SelectedIndex.ToString()+System.Environment.NewLine;

            str+="< 弹出窗口顶置 bool >"+System.Environment.NewLine;
            str+=((bool)checkBox_topMost.IsChecked).ToString()+System.Environment.NewLine;

            str+="< 提示音路径 string >"+System.Environment.NewLine;
            str+= soundLoc+System.Environment.NewLine;

            str+="< 循环提示音 bool >"+System.Environment.NewLine;
            str+= ((bool)checkBox_loopSound.IsChecked).ToString()+System.Environment.NewLine;

            str += "< 关机前警告时间 int >" + System.Environment.NewLine;
            str += shutDownWarningTime.ToString()+System.Environment.NewLine;

            str += "< 记住提示语 bool >" + System.Environment.NewLine;
            str += isRememberRemindText.ToString()+System.Environment.NewLine;


            // The remind text may span several lines, so a <remTextEnd> line closes it; this block
            // is written only when remembering is on.
            if (isRememberRemindText)
            {
                str += "< 提示语 string>" + System.Environment.NewLine;
                str += remindText + System.Environment.NewLine;
                str += "<remTextEnd>" + System.Environment.NewLine;
            }

            str+="<--CalnoVio Say: This is the end of config file. This file stores your settings-->";

            try
            {
                // Overwrites personal.cfg in the app folder as UTF-8; a failed write only shows a
                // message.
                File.WriteAllText(appBasePath + "personal.cfg", str, Encoding.UTF8);
            }
            catch
            {
                MessageBox.Show("无法保存个人偏好... \n请检查你是否有AeroTimer目录的写入权限...", "出错了...");
            }

        }


        /// <summary>
        /// Reads personal.cfg by position: each header line is skipped and the line after it is
        /// parsed. A missing line or bad value jumps to the catch, which keeps the settings already
        /// loaded, falls back to Ring.wav and shows a balloon; closing the window writes the file
        /// again. With no file, defaults apply and a welcome balloon is shown.
        /// </summary>
        private void loadConfig()
        {
            if (File.Exists(appBasePath + "personal.cfg"))
            {
                StreamReader readPerCfg = null;
                try
                {
                    readPerCfg = File.OpenText(appBasePath + "personal.cfg");
                    readPerCfg.ReadLine();//定时时间 time
                    // Expects H:M:S; fewer than three parts throws and lands in the catch.
                    string[] countDownTime = readPerCfg.ReadLine().Split(':');
                    textBox_hh.Text = countDownTime[0];
                    textBox_mm.Text = countDownTime[1];
                    textBox_ss.Text = countDownTime[2];

                    readPerCfg.ReadLine();//提醒方式 int
                    comboBox_alertMethod.SelectedIndex = int.Parse(readPerCfg.ReadLine());

                    readPerCfg.ReadLine();//弹出窗口顶置 bool
                    checkBox_topMost.IsChecked = bool.Parse(readPerCfg.ReadLine());

                    readPerCfg.ReadLine();//提示音路径 string
                    soundLoc = readPerCfg.ReadLine();
                    label_soundName.Content = "已选: " + System.IO.Path.GetFileNameWithoutExtension(soundLoc);

                    readPerCfg.ReadLine();//提示音循环 bool
                    checkBox_loopSound.IsChecked = bool.Parse(readPerCfg.ReadLine());

                    readPerCfg.ReadLine();//关机前警告时间 int
                    shutDownWarningTime = int.Parse(readPerCfg.ReadLine());

                    readPerCfg.ReadLine();

                    isRememberRemindText = bool.Parse(readPerCfg.ReadLine());
                    if (isRememberRemindText)
                    {
                        readPerCfg.ReadLine();
                        string str = "";

                        // Collects lines until <remTextEnd>; reaching the end of the file first
                        // throws into the catch.
                        while ((str = readPerCfg.ReadLine()) != "<remTextEnd>")
                        {
                            if (str == null) throw new EndOfStreamException();
                            remindText += str + System.Environment.NewLine;
                        }

                        // Removes the last two characters, the line break appended after the final
                        // line.
                        remindText = remindText.Substring(0, remindText.Length - 2);
                    }

                    readPerCfg.Close();
                }
                catch
                {
                    if (readPerCfg != null) readPerCfg.Close();
                    soundLoc = appBasePath + "Ring.wav";
                    label_soundName.Content = "已选: " + System.IO.Path.GetFileNameWithoutExtension(soundLoc);
                    appNotifyIcon.BalloonTipTitle = "Aero Timer 出错了...";
                    appNotifyIcon.BalloonTipText = "加载个人偏好出错... Aero Timer将尝试重新存档...";
                    appNotifyIcon.Visible = true;
                    appNotifyIcon.ShowBalloonTip(3000);
                }
            }
            else
            {
                soundLoc = appBasePath + "Ring.wav";
                label_soundName.Content = "已选: " + System.IO.Path.GetFileNameWithoutExtension(soundLoc);
                appNotifyIcon.BalloonTipTitle = "欢迎使用 Aero Timer ~";
                appNotifyIcon.BalloonTipText = "这应该是你第一次使用 Aero Timer. \n建议你点击 “我需要帮助” 及 “Aero Timer 的故事” 了解下 Aero Timer~";
                appNotifyIcon.Visible = true;
                appNotifyIcon.ShowBalloonTip(15000);
            }
        }
        #endregion

        /// <summary>
        /// Saves settings, removes the tray icon and shuts the whole application down, so windows
        /// opened from here close too.
        /// </summary>
        private void GlassWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            saveConfig();
            appNotifyIcon.Dispose();
            App.Current.Shutdown();
        }

        private void button_help_Click(object sender, RoutedEventArgs e)
        {
            if (!isHelpWindowShown)
            {
                Help h = new Help();
                h.Show();
            }
        }

        /// <summary>
        /// Each time field selects all its text on focus, so typing replaces the old value.
        /// </summary>
        private void textBox_hh_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox_hh.SelectAll();
        }

        private void textBox_mm_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox_mm.SelectAll();
        }

        private void textBox_ss_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox_ss.SelectAll();
        }

        private void textBox_until_hh_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox_until_hh.SelectAll();
        }

        private void textBox_until_mm_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox_until_mm.SelectAll();
        }

        private void textBox_until_ss_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox_until_ss.SelectAll();
        }

        /// <summary>
        /// Opens the remind-text window only while none is flagged as shown.
        /// </summary>
        private void button_setRemindText_Click(object sender, RoutedEventArgs e)
        {
            if (!isSetRemindTextWindowShown)
            {
                SetRemindTextWindow srtw = new SetRemindTextWindow();
                srtw.Show();
            }
        }

        /// <summary>
        /// Hides the tray icon once any balloon closes, so the icon disappears again after each
        /// notice.
        /// </summary>
        private void appNotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            appNotifyIcon.Visible = false;
        }
        #endregion
    }
}
