/*
 * Retries queued attachment downloads on a timer until the online provider has each file. AddFile
 * queues a model together with its API key. On each tick the queue is copied under a lock, and
 * each entry goes to a new AttachmentsController whose DownloadAttachment result decides whether
 * the entry is removed. A running flag makes ticks that arrive while an earlier one is still
 * awaiting return at once. Each tick also adds the time since the previous tick to TotalAppTime.
 */
using Common.Control;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Shared.Control;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Timers;

namespace ServerComponent.Worker.Control
{
    public class AttachmentsTimer : ICrmTimer
    {
        private readonly System.Timers.Timer _attachmentsTimer;
        /// <summary>
        /// Set while a tick is in progress so that later Elapsed events return at once instead of
        /// starting a second pass.
        /// </summary>
        private bool _isRunning;
        
        /// <summary>
        /// Maps each pending model to the API key that selects its provider; all access goes
        /// through a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<IAttachmentModel, string> _waitingUploads;

        public AttachmentsTimer(int secondsBetweenUpdates = 5)
        {
            _attachmentsTimer = new System.Timers.Timer
            {
                Interval = (int)TimeSpan.FromSeconds(secondsBetweenUpdates).TotalMilliseconds
            };
            _attachmentsTimer.Elapsed += AttachmentsTimerTick;
            LastUpdateTime = DateTime.Now;
            TotalAppTime = TimeSpan.FromMilliseconds(0);
            _waitingUploads = new Dictionary<IAttachmentModel, string>();
        }

        public DateTime LastUpdateTime { get; set; }
        public TimeSpan TotalAppTime { get; set; }

        internal void AddFile(string apikey, IAttachmentModel model)
        {
            lock (_waitingUploads)
            {
                // Models are the keys, so queuing a model the dictionary already holds throws from
                // Dictionary.Add.
                _waitingUploads.Add(model, apikey);
            }
        }

        private async void AttachmentsTimerTick(object sender, object e)
        {
            if (_isRunning)
                return;

            _isRunning = true;

            // The gap since the previous tick is added to TotalAppTime; with the default 5-second
            // interval, each tick adds about 5 seconds.
            TimeSpan timeSinceLastUpdate = DateTime.Now - LastUpdateTime;
            LastUpdateTime = DateTime.Now;

            TotalAppTime += timeSinceLastUpdate;

            await UploadPendingFiles();

            _isRunning = false;
        }

        private async Task UploadPendingFiles()
        {
            Dictionary<IAttachmentModel, string> waitingUploadCopy;
            lock (_waitingUploads)
            {
                // Working on a copy lets AddFile keep adding while downloads await, and lets
                // entries be removed without breaking the enumeration.
                waitingUploadCopy = new Dictionary<IAttachmentModel, string>(_waitingUploads);
            }

            foreach (KeyValuePair<IAttachmentModel, string> model in waitingUploadCopy)
            {
                try
                {
                    bool isSuccess = await new AttachmentsController(model.Value).DownloadAttachment(model.Key);
                    if (isSuccess)
                    {
                        lock (_waitingUploads)
                        {
                            _waitingUploads.Remove(model.Key);
                        }
                        ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Attachment download successful: " + model.Key.FullFilename, LogEntryType.Debug);
                        // Ends the pass after the first successful download, so at most one file
                        // is fetched per tick and the rest wait for later ticks.
                        return;
                    }
                    else
                    {
                        // The entry stays queued and is tried again on the next tick.
                        ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Attachment download failed as it is not yet available online (not yet uploaded from client): " + model.Key.FullFilename, LogEntryType.Error);
                    }
                }
                catch (IOException e)
                {
                    // The error is logged and the entry stays queued for the next tick.
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Attachment download failed: " + e, LogEntryType.Warning);
                    continue;
                }
                catch (Exception e)
                {
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Attachment download failed: " + e, LogEntryType.Warning);
                    continue;
                }
            }
        }

        public void StartTimer()
        {
            if (_attachmentsTimer.Enabled == false)
                _attachmentsTimer.Start();
        }

        public void StopTimer()
        {
            if (_attachmentsTimer.Enabled)
                _attachmentsTimer.Stop();
        }

        public void ChangeInterval(int intervalInSeconds)
        {
            // Seconds are converted to milliseconds, so 5 becomes 5000.
            _attachmentsTimer.Interval = (int)TimeSpan.FromSeconds(intervalInSeconds).TotalMilliseconds;
        }
    }
}
