/*
 * Wraps a Novapoint task as calculation input tagged TASK; ToString upper-cases the tool type, so
 * tool type "Road", ID 12 and name "A" give "ROAD;ID=12;A".
 */
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriTask : CalcBasisObject
    {
        public Task NTCTask { get; private set; }
        public string TOOLTYPE { get; private set; }

        public QuadriTask(Task inputTask)
        {
            NTCTask = inputTask;
            TOOLTYPE = inputTask.ToolType;
            QuadriType = QuadriType.TASK;
        }

        public override string ToString()
        {
            return $"{TOOLTYPE.ToUpper()};ID={NTCTask.ID};{NTCTask.Name}";
        }
    }
}
