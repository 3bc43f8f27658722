// Stand-in for the Windows API Code Pack's taskbar types: the Windows taskbar is the host here.
// Called members only; it draws nothing, shows no progress, preview or button, and so raises no
// button click.
using System;
using System.Drawing;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// One shared TaskbarManager instance hands out a single tabbed-thumbnail manager and a single
    /// thumbnail-toolbar manager; apart from those getters, IsPlatformSupported is the one member
    /// that computes a result, and Title and Enabled are the only values that can be set and read
    /// back.
    /// </summary>
    public enum TaskbarProgressBarState
    {
        NoProgress,
        Normal,
        Error,
        Paused
    }

    public class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();
        private readonly TabbedThumbnailManager tabbedThumbnail = new TabbedThumbnailManager();
        private readonly ThumbnailToolbarManager thumbnailToolbars = new ThumbnailToolbarManager();

        public static TaskbarManager Instance
        {
            get { return instance; }
        }

        // Taskbar progress and thumbnails came with Windows 7, which is Windows NT 6.1.
        public static bool IsPlatformSupported
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT
                    && Environment.OSVersion.Version >= new Version(6, 1);
            }
        }

        public TabbedThumbnailManager TabbedThumbnail
        {
            get { return tabbedThumbnail; }
        }

        public ThumbnailToolbarManager ThumbnailToolbars
        {
            get { return thumbnailToolbars; }
        }

        public void SetProgressValue(int currentValue, int maximumValue)
        {
        }

        public void SetProgressState(TaskbarProgressBarState state)
        {
        }
    }

    public class TabbedThumbnailManager
    {
        public void AddThumbnailPreview(TabbedThumbnail preview)
        {
        }

        public void RemoveThumbnailPreview(TabbedThumbnail preview)
        {
        }

        public void InvalidateThumbnails()
        {
        }
    }

    public class ThumbnailToolbarManager
    {
        public void AddButtons(UIElement control, params ThumbnailToolbarButton[] buttons)
        {
        }
    }

    public class TabbedThumbnail
    {
        public TabbedThumbnail(Window parentWindow, UIElement control, Vector offset)
        {
        }

        public string Title { get; set; }

        public void SetWindowIcon(Icon icon)
        {
        }
    }

    public class ThumbnailToolbarButton
    {
        public ThumbnailToolbarButton(Icon icon, string tooltip)
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public event EventHandler<ThumbnailButtonClickedEventArgs> Click;
    }

    public class ThumbnailButtonClickedEventArgs : EventArgs
    {
    }
}
