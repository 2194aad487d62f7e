// Stand-in for the AR tracking SDK's trackables (Vuforia): the Trackable kinds, TrackableBehaviour
// with its status and ITrackableEventHandlers, and the image, object, VuMark and word behaviours.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface Trackable
    {
        string Name { get; }
    }

    public interface ExtendedTrackable : Trackable
    {
        bool StartExtendedTracking();
        bool StopExtendedTracking();
    }

    public interface ObjectTarget : ExtendedTrackable
    {
    }

    public interface ImageTarget : ObjectTarget
    {
    }

    internal class ObjectTargetImpl : ObjectTarget
    {
        public ObjectTargetImpl(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool ExtendedTracking { get; private set; }

        public bool StartExtendedTracking()
        {
            ExtendedTracking = true;
            return true;
        }

        public bool StopExtendedTracking()
        {
            ExtendedTracking = false;
            return true;
        }
    }

    internal class ImageTargetImpl : ObjectTargetImpl, ImageTarget
    {
        public ImageTargetImpl(string name) : base(name)
        {
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            UNDEFINED,
            UNKNOWN,
            NO_POSE,
            LIMITED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        private readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public Status CurrentStatus { get; private set; } = Status.NO_POSE;

        public abstract Trackable Trackable { get; }

        public string TrackableName { get { return Trackable != null ? Trackable.Name : string.Empty; } }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!handlers.Contains(handler)) handlers.Add(handler);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            return handlers.Remove(handler);
        }

        internal void ChangeStatus(Status newStatus)
        {
            Status previousStatus = CurrentStatus;
            if (previousStatus == newStatus) return;

            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler handler in handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previousStatus, newStatus);
            }
        }
    }

    public abstract class ObjectTargetAbstractBehaviour : TrackableBehaviour
    {
        public ObjectTarget ObjectTarget { get; internal set; }

        public override Trackable Trackable { get { return ObjectTarget; } }
    }

    public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
    {
    }

    public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour
    {
        public ImageTarget ImageTarget { get; internal set; }

        public override Trackable Trackable { get { return ImageTarget; } }
    }

    public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
    {
    }

    public abstract class VuMarkAbstractBehaviour : TrackableBehaviour
    {
        public override Trackable Trackable { get { return null; } }
    }

    public abstract class WordAbstractBehaviour : TrackableBehaviour
    {
        public override Trackable Trackable { get { return null; } }
    }
}
