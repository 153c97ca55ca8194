/*
 * Reports whether an open Quadri model can be reached: it looks up a task with a fresh random
 * GUID, returning true unless the lookup throws.
 */
using System;
using System.Windows.Forms;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class Common
    {
        public bool GetQuadriConnectionStatus()
        {
            try
            {
                Guid guid = Guid.NewGuid();
                Task task = TaskConnectionManager.GetTaskByGUID(guid);
                return true;
            }
            catch
            {
                string msg = "Could not find an open Quadri model";
                return false;
            }
        }
    }
}
