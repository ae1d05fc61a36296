// Stand-in for the Firebase Unity SDK's Firebase.FirebaseApp / DependencyStatus: dependencies are always available here.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther,
    }

    public sealed class FirebaseApp
    {
        // Nothing to check or fix off-device: an already completed task answering Available.
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
