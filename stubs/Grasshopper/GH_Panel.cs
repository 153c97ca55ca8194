// Stand-in for Grasshopper's SDK: GH_Panel, a text panel whose lines are the data it gives to the inputs it feeds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel.Special
{
    public class GH_Panel : IGH_Param
    {
        public string Name => "Panel";

        public GH_ParamAccess Access => GH_ParamAccess.list;

        public bool Optional { get; set; }

        public List<IGH_Param> Sources { get; } = new List<IGH_Param>();

        public string UserText { get; private set; } = string.Empty;

        // The lines of the text; an empty panel gives nothing.
        public List<object> VolatileData => UserText.Length == 0
            ? new List<object>()
            : UserText.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Cast<object>().ToList();

        public void SetUserText(string text)
        {
            UserText = text ?? string.Empty;
        }

        public void AddSource(IGH_Param source)
        {
            Sources.Add(source);
        }

        // Sets the text to the values, one a line.
        public void SetPersistentData(params object[] values)
        {
            SetUserText(string.Join(Environment.NewLine, values));
        }
    }
}
