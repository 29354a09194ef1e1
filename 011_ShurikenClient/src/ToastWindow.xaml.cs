/*
 * Shows popup notifications one at a time. ShowToast builds a window and appends it to a shared
 * static queue guarded by a lock, showing it and playing its sound only when it is the sole entry.
 * When a shown window closes, either from its close button or when its blink storyboard completes,
 * Window_Closed removes it and shows and sounds the next queued window. One static SoundPlayer is
 * shared, so starting a new sound stops and disposes of the previous one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using System.Media;

using ShurikenClient.Properties;

namespace ShurikenClient
{
    public partial class ToastWindow : Window
    {
        /// <summary>
        /// PlaySound skips playback entirely for None (-1).
        /// </summary>
        public enum Sound
        {
            None = -1,
            FileReceive,
        }
        /// <summary>
        /// Kept on each window so its sound can be played when it leaves the queue, not when it is
        /// created.
        /// </summary>
        public Sound UseSound { get; set; }

        /// <summary>
        /// The front entry is the window on screen; later entries wait hidden until it closes.
        /// </summary>
        private static List<ToastWindow> PendingToastWindow = new List<ToastWindow>();
        private static object PendingToastWindowLock = new object();

        // Show toast window
        public static void ShowToast(Window parent, string msg, Sound sound)
        {
            // create new window in any time
            ToastWindow dialog = new ToastWindow();
            dialog.UseSound = sound;
            dialog.Owner = parent;
            dialog.SetContent(msg);

            // Adding and checking the count under one lock keeps Window_Closed's
            // remove-and-show-next from interleaving with it.
            lock (PendingToastWindowLock)
            {
                // add new window to queue
                PendingToastWindow.Add(dialog);

                // show window only if it is the first one in queue
                if (PendingToastWindow.Count == 1)
                {
                    dialog.Show();
                    PlaySound(sound);
                }
            }
        }

        public ToastWindow()
        {
            InitializeComponent();
        }

        public void SetContent(string msg)
        {
            label.Text = msg;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            lock (PendingToastWindowLock)
            {
                // remove hidden window from queue
                PendingToastWindow.Remove(this);

                // show next hidden window if we have some
                if (PendingToastWindow.Count > 0)
                {
                    PendingToastWindow[0].Show();
                    PlaySound(PendingToastWindow[0].UseSound);
                }
            }
        }

        private void StoryboardBlink_Completed(object sender, EventArgs e)
        {
            Close();     // close window when animation is finished
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shared by every toast, so at most one sound plays at a time.
        /// </summary>
        private static SoundPlayer Player = null;

        private static void PlaySound(Sound sound)
        {
            if (sound == Sound.None)
                return;

            // Stops and disposes of the previous player before it is replaced.
            if (Player != null)
                StopSound();

            Stream stream = null;
            switch (sound)
            {
                case Sound.FileReceive:
                    stream = Properties.Resources.kaze_sound;
                    break;
                default:
                    break;
            }

            Player = new SoundPlayer(stream);
            Player.Play();
        }
        private static void StopSound()
        {
            if (Player != null)
            {
                Player.Stop();
                Player.Dispose();
                Player = null;
            }
        }
    }
}
