// Stand-in for TrackableEntities (not served here): the change-tracking contract (callers only import the namespace).
namespace TrackableEntities;

public enum TrackingState
{
    Unchanged,
    Added,
    Modified,
    Deleted
}

public interface ITrackable
{
    TrackingState TrackingState { get; set; }
    ICollection<string> ModifiedProperties { get; set; }
}
