/*
 * Persists the tracker's view state to an XML backup file and exchanges a smaller tracking-status
 * record through a second XML sync file, both in the logs folder. SaveTrackerState and
 * RestoreTrackerViewModel write and read the backup under backupLock, while PublishStateUpdate and
 * UpdateFromStateSyncContext write and read the sync file without a lock. Every public method
 * catches any exception and calls itself again, counting attempts in the one retries field that
 * all four methods share.
 */
using Velrevio.Common.FileSystem;
using Velrevio.Model;
using System;
using System.IO;
using System.Xml.Linq;
namespace Velrevio.TimeTracker
{
    public class TrackerStateHelper
    {
        private object stateLock = new object();
        private object backupLock = new object();
        public string STATE_URL = VelrevioFileSystem.LogsFolder;
        /// <summary>
        /// Both file names are bare names until the constructor turns them into full paths under
        /// STATE_URL.
        /// </summary>
        public string STATE_BACKUP_FILE = "trackerstate.xml";
        public string STATE_SYNC_FILE = "statesync.xml";
        private const int MAX_RETRIES = 10;
        /// <summary>
        /// Shared retry counter; a failure in one method raises the count seen by the others until
        /// someone resets it.
        /// </summary>
        private int retries = 0;
        private const string XML_ROOT = "state";
        private const string XML_MODE = "mode";
        private const string XML_WORKSPACE_URL = "workspaceurl";
        private const string XML_TASK_ID = "taskid";
        private const string XML_TASK_NAME = "taskname";


        public TrackerStateHelper()
        {
            // Creating the folder first keeps the first Save from failing on a missing directory.
            if (!Directory.Exists(STATE_URL))
                Directory.CreateDirectory(STATE_URL);

            STATE_BACKUP_FILE = Path.Combine(STATE_URL, STATE_BACKUP_FILE);
            STATE_SYNC_FILE = Path.Combine(STATE_URL, STATE_SYNC_FILE);

        }

        public void SaveTrackerState(TrackerViewModel viewModel)
        {
            try
            {
                lock (backupLock)
                {
                    XElement stateRoot = new XElement(XML_ROOT, new XAttribute("isminimized", viewModel.IsMinimized));
                    bool hasActiveTask = false;
                    // hasActiveTask becomes true only when ActiveTask is non-null, and it decides
                    // whether any task attributes are written.
                    if (viewModel.ActiveTask != null && viewModel.ActiveTask != null)
                        hasActiveTask = true;
                    stateRoot.Add(new XAttribute("hasactivetask", hasActiveTask));
                    if (hasActiveTask)
                    {
                        stateRoot.Add(new XAttribute("istracking", viewModel.IsTracking));
                        stateRoot.Add(new XAttribute("taskworkspaceurl", viewModel.TaskWorkspaceUrl));
                        // A missing start time is saved as the moment of saving.
                        stateRoot.Add(new XAttribute("starttime", viewModel.StartTime.HasValue ? viewModel.StartTime : DateTime.Now));
                        // While tracking the live CurrentTime is stored; otherwise TimeOffset must
                        // hold a value, or the exception falls into the retry path.
                        if (viewModel.IsTracking)
                            stateRoot.Add(new XAttribute("lasttimeoffset", viewModel.CurrentTime));
                        else
                            stateRoot.Add(new XAttribute("lasttimeoffset", viewModel.TimeOffset.Value));

                        stateRoot.Add(new XElement("trackedtask",
                                new XAttribute("id", viewModel.ActiveTask.Id),
                                new XAttribute("title", viewModel.ActiveTask.Name)));
                    }

                    stateRoot.Save(STATE_BACKUP_FILE);
                    // The counter is cleared only after a successful save.
                    retries = 0;
                }
            }
            catch (Exception)
            {
                // Starting from 0, failures raise retries to 11 before this test passes, so up to
                // 12 attempts run before giving up silently.
                if (retries > MAX_RETRIES)
                {
                    retries = 0;
                    return;
                }

                retries++;
                SaveTrackerState(viewModel);
            }
        }

        public TrackerViewModel RestoreTrackerViewModel(TrackerViewModel generatedViewModel)
        {
            try
            {

                lock (backupLock)
                {
                    // Without a backup file the passed model comes back unchanged.
                    if (File.Exists(STATE_BACKUP_FILE))
                    {
                        XElement stateRoot = XElement.Load(STATE_BACKUP_FILE);
                        generatedViewModel.IsMinimized = stateRoot.GetAttribute("isminimized", false);

                        // With no active task, only IsMinimized is restored and the task fields
                        // keep their generated values.
                        if (!stateRoot.GetAttribute("hasactivetask", false))
                            return generatedViewModel;

                        generatedViewModel.TaskWorkspaceUrl = stateRoot.GetAttribute("taskworkspaceurl");
                        generatedViewModel.IsTracking = stateRoot.GetAttribute("istracking", false);
                        generatedViewModel.TimeOffset = stateRoot.GetAttribute("lasttimeoffset", DateTime.Now);
                        generatedViewModel.StartTime = stateRoot.GetAttribute("starttime", DateTime.Now);
                        // CurrentTime is set to now rather than read, since the saved running time
                        // lives in lasttimeoffset.
                        generatedViewModel.CurrentTime = DateTime.Now;

                        XElement taskElement = stateRoot.Element("trackedtask");
                        // A missing trackedtask element or a bad id makes Guid.Parse or the
                        // attribute access throw, which triggers a retry.
                        generatedViewModel.ActiveTask = new Task()
                        {
                            Id = Guid.Parse(taskElement.Attribute("id").Value),
                            Name = taskElement.Attribute("title").Value
                        };
                    }
                }
            }
            catch (Exception)
            {
                if (retries > MAX_RETRIES)
                {
                    retries = 0;
                    return generatedViewModel;
                }

                retries++;
                // The retry result replaces the model; if every attempt fails, the partly filled
                // model is still returned.
                generatedViewModel = RestoreTrackerViewModel(generatedViewModel);

            }
            retries = 0;
            return generatedViewModel;
        }


        public void PublishStateUpdate(TrackerSyncStateArgs args)
        {
            try
            {
                // Status is stored by its name so the reader can turn it back into a TrackerState.
                XElement stateRoot = new XElement(XML_ROOT,
                                            new XAttribute(XML_MODE, args.Status.ToString()),
                                            new XAttribute(XML_WORKSPACE_URL, args.WorkspaceUrl),
                                            new XAttribute(XML_TASK_NAME, args.TaskName),
                                            new XAttribute(XML_TASK_ID, args.TaskId));
                stateRoot.Save(STATE_SYNC_FILE);
            }
            catch (Exception)
            {
                if (retries > MAX_RETRIES)
                {
                    retries = 0;
                    return;
                }

                retries++;
                PublishStateUpdate(args);
            }
            retries = 0;
        }

        public TrackerSyncStateArgs UpdateFromStateSyncContext()
        {
            // Stopped is the answer when no sync file exists or every attempt fails.
            TrackerSyncStateArgs syncArgs = new TrackerSyncStateArgs()
            {
                Status = TrackerState.Stopped
            };
            try
            {

                if (File.Exists(STATE_SYNC_FILE))
                {
                    XElement stateRoot = XElement.Load(STATE_SYNC_FILE);
                    syncArgs.Status = stateRoot.GetAttribute<TrackerState>(XML_MODE, TrackerState.Stopped);
                    // A missing or malformed task id throws here and starts a retry.
                    syncArgs.TaskId = Guid.Parse(stateRoot.GetAttribute(XML_TASK_ID));
                    syncArgs.TaskName = stateRoot.GetAttribute(XML_TASK_NAME);
                    syncArgs.WorkspaceUrl = stateRoot.GetAttribute(XML_WORKSPACE_URL);
                }
            }
            catch (Exception)
            {
                if (retries > MAX_RETRIES)
                {
                    retries = 0;
                    return syncArgs;
                }

                retries++;
                // The reloaded result replaces any fields this attempt had already filled.
                syncArgs = UpdateFromStateSyncContext();
            }
            retries = 0;
            return syncArgs;
        }
    }
}
