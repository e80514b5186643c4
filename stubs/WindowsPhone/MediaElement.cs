/*
 * Stands in for Silverlight's MediaElement playing an MP3 by address: the file is fetched over HTTP in
 * the background, its length read by NLayer, and playing is a clock that the position follows. There
 * is no sound. Its events run on the device's UI lock.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Microsoft.Phone;
using NLayer;

namespace System.Windows.Controls
{
    /// <summary>
    /// The stub raises no MediaFailed event and has no volume or muting, both of which
    /// Silverlight's MediaElement has.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        private Uri source;
        private int opening;
        private TimeSpan position;
        private DateTime started;
        private Timer end;

        public bool AutoPlay { get; set; } = true;

        public double BufferingProgress { get; private set; }

        public bool CanSeek { get; private set; }

        public Duration NaturalDuration { get; private set; }

        public MediaElementState CurrentState { get; private set; }

        public event RoutedEventHandler BufferingProgressChanged;

        public event RoutedEventHandler CurrentStateChanged;

        public event RoutedEventHandler MediaOpened;

        public event RoutedEventHandler MediaEnded;

        public Uri Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                int opening = ++this.opening;
                SetState(MediaElementState.Opening);
                Task.Run(() => Fetch(value, opening));
            }
        }

        public TimeSpan Position
        {
            get { return this.CurrentState == MediaElementState.Playing ? this.position + (DateTime.UtcNow - this.started) : this.position; }
            set
            {
                this.position = value;
                this.started = DateTime.UtcNow;
                if (this.CurrentState == MediaElementState.Playing)
                {
                    ScheduleEnd();
                }
            }
        }

        public void Play()
        {
            if (this.CanSeek)
            {
                this.Position = this.Position;
                SetState(MediaElementState.Playing);
                ScheduleEnd();
            }
        }

        public void Pause()
        {
            if (this.CanSeek)
            {
                this.position = this.Position;
                SetState(MediaElementState.Paused);
            }
        }

        public void Stop()
        {
            if (this.CanSeek)
            {
                this.position = TimeSpan.Zero;
                SetState(MediaElementState.Stopped);
            }
        }

        // A later Source leaves what an earlier fetch brings unused.
        private async Task Fetch(Uri address, int opening)
        {
            var data = new MemoryStream();
            TimeSpan length;
            try
            {
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    long total = response.Content.Headers.ContentLength ?? 0;
                    Stream stream = await response.Content.ReadAsStreamAsync();
                    var buffer = new byte[8192];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        data.Write(buffer, 0, read);
                        double progress = total > 0 ? (double)data.Length / total : 0;
                        Phone.OnUi(() =>
                        {
                            if (opening == this.opening)
                            {
                                // This is the share of the whole file downloaded so far, whereas
                                // Silverlight's BufferingProgress is how full the playback buffer
                                // is and keeps download progress in DownloadProgress.
                                this.BufferingProgress = progress;
                                BufferingProgressChanged?.Invoke(this, new RoutedEventArgs());
                            }
                        });
                    }
                }
                data.Position = 0;
                using (var file = new MpegFile(data))
                {
                    length = file.Duration;
                }
            }
            catch (Exception)
            {
                // A failed fetch or decode only moves the state to Closed, whereas Silverlight
                // also raises MediaFailed with the error.
                Phone.OnUi(() =>
                {
                    if (opening == this.opening)
                    {
                        SetState(MediaElementState.Closed);
                    }
                });
                return;
            }
            Phone.OnUi(() =>
            {
                if (opening == this.opening)
                {
                    this.NaturalDuration = new Duration(length);
                    // Every opened file is seekable here, whereas Silverlight sets CanSeek from
                    // the media and the stream it comes from.
                    this.CanSeek = true;
                    MediaOpened?.Invoke(this, new RoutedEventArgs());
                    if (this.AutoPlay)
                    {
                        Play();
                    }
                }
            });
        }

        private void ScheduleEnd()
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.OnUi(() =>
            {
                if (timer == this.end && this.CurrentState == MediaElementState.Playing)
                {
                    this.position = this.NaturalDuration.TimeSpan;
                    SetState(MediaElementState.Paused);
                    MediaEnded?.Invoke(this, new RoutedEventArgs());
                }
            }));
            this.end?.Dispose();
            this.end = timer;
            TimeSpan left = this.NaturalDuration.TimeSpan - this.Position;
            timer.Change(left > TimeSpan.Zero ? left : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        private void SetState(MediaElementState state)
        {
            if (this.CurrentState != state)
            {
                this.CurrentState = state;
                CurrentStateChanged?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}
