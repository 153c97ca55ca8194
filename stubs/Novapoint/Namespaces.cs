// Stand-in for Novapoint/Quadri (task connector API): the small namespaces that the plug-in names in its usings.
namespace Novapoint.Service
{
    internal static class ServiceNamespace
    {
    }
}

namespace Novapoint.Service.TaskConnector.Features
{
    internal static class FeaturesNamespace
    {
    }
}

namespace Vianova.Novapoint.Service.TaskType
{
    public enum ReservationStatus
    {
        NotReserved = 0,
        Locked = 3
    }
}

namespace Vianova.Novapoint.NDAPI
{
    public static class DCM_NDAPI
    {
        public enum TaskCategories
        {
            TaskTypeVerificationProductControl
        }
    }
}
