/*
 * Wraps a general design task as calculation input tagged DESIGNTASK; ToString gives
 * "DESIGNTASK;ID=<id>;<name>" from the task's ID and Name.
 */
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriDesignTask : CalcBasisObject
    {
        public GeneralDesignTask NTCDesignTask { get; private set; }

        public QuadriDesignTask(GeneralDesignTask inputDesignTask)
        {
            NTCDesignTask = inputDesignTask;
            QuadriType = QuadriType.DESIGNTASK;
        }

        public override string ToString()
        {
            return $"{QuadriType.ToString()};ID={NTCDesignTask.ID};{NTCDesignTask.Name}";
        }
    }
}
