// Stand-in for the Vuforia AR camera plug-in. No camera and no image recognition: it starts when a
// started callback is waiting, loads the target names from a dataset's XML, makes one trackable
// object per target, keeps the tracker's running and the renderer's paused flags, and lets the host
// say that the camera finds or loses a target.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public class VuforiaARController
    {
        public static VuforiaARController Instance { get; internal set; } = new VuforiaARController();
        readonly List<Action> waiting = new List<Action>();

        public void RegisterVuforiaStartedCallback(Action callback)
        {
            waiting.Add(callback);
        }

        public void UnregisterVuforiaStartedCallback(Action callback)
        {
            waiting.Remove(callback);
        }

        // each frame: the callbacks registered so far, once
        internal void Tick()
        {
            var callbacks = waiting.ToList();
            waiting.Clear();
            foreach (var callback in callbacks)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    public class VuforiaRenderer
    {
        public static VuforiaRenderer Instance { get; internal set; } = new VuforiaRenderer();
        public bool paused;

        public void Pause(bool pause)
        {
            paused = pause;
        }
    }

    public static class VuforiaUnity
    {
        public enum StorageType
        {
            STORAGE_ABSOLUTE
        }
    }

    public class Tracker
    {
        public bool isRunning;

        public bool Start()
        {
            isRunning = true;
            return true;
        }

        public void Stop()
        {
            isRunning = false;
        }
    }

    public class DataSet
    {
        internal List<string> targets;

        // needs the .xml and the .dat beside it; reads the names of the targets from the XML
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (!File.Exists(path) || !File.Exists(Path.ChangeExtension(path, ".dat")))
                return false;
            targets = XDocument.Load(path).Descendants().Select(e => (string)e.Attribute("name")).Where(n => n != null).ToList();
            return true;
        }
    }

    public class ObjectTracker : Tracker
    {
        public DataSet CreateDataSet()
        {
            return new DataSet();
        }

        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet.targets == null)
                return false;
            foreach (var target in dataSet.targets)
            {
                var trackable = new GameObject().AddComponent<TrackableBehaviour>();
                trackable.TrackableName = target;
                TrackerManager.Instance.trackables.Add(trackable);
            }
            return true;
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            return TrackerManager.Instance.trackables.Where(t => t != null).ToList();
        }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; internal set; } = new TrackerManager();
        internal readonly List<TrackableBehaviour> trackables = new List<TrackableBehaviour>();
        readonly ObjectTracker tracker = new ObjectTracker();

        public T GetTracker<T>() where T : Tracker
        {
            return tracker as T;
        }

        public StateManager GetStateManager()
        {
            return new StateManager();
        }

        // host side: the camera finds or loses a target; false when there is none or the tracker is stopped
        public bool See(string targetName, bool found)
        {
            var trackable = GetStateManager().GetTrackableBehaviours().FirstOrDefault(t => t.TrackableName == targetName);
            if (trackable == null || !tracker.isRunning)
                return false;
            var previous = trackable.status;
            trackable.status = found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NO_POSE;
            foreach (var handler in trackable.handlers.ToList())
                handler.OnTrackableStateChanged(previous, trackable.status);
            return true;
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NO_POSE,
            LIMITED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        public string TrackableName;
        internal Status status;
        internal readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            handlers.Add(handler);
        }
    }

    public class TurnOffBehaviour : MonoBehaviour
    {
    }
}
