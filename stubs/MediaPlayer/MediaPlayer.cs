// Stand-in for the Windows Media Player interop (MediaPlayer): a minimal replacement, not the real library.

using System;
using System.IO;
using System.Windows.Threading;

namespace MediaPlayer
{
    /// <summary>
    /// Plays sound files through WPF's MediaPlayer on the thread that created this object.
    /// </summary>
    public class MediaPlayer
    {
        private readonly System.Windows.Media.MediaPlayer player;
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Must be constructed on the UI thread.
        /// </summary>
        public MediaPlayer()
        {
            player = new System.Windows.Media.MediaPlayer();
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Opens a file given by a path relative to the current directory (or absolute).
        /// </summary>
        public void Open(string file)
        {
            Uri uri = new Uri(Path.GetFullPath(file), UriKind.Absolute);
            dispatcher.Invoke(() => player.Open(uri));
        }

        /// <summary>
        /// Starts playing the opened file.
        /// </summary>
        public void Play()
        {
            dispatcher.Invoke(() => player.Play());
        }
    }
}
