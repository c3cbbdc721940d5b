// Stand-in for the Firebase Unity SDK (Firebase.FirebaseApp dependency check, Firebase.DependencyStatus)
// as a plain headless service: the dependency check completes at once with Available.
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
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        FirebaseApp() { }

        /// <summary>An already completed task whose result is DependencyStatus.Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}
