/*
 * Collects a fixed set of descriptive properties (name, material, texture and a
 * proposed-or-existing number) plus any number of user-defined name/value pairs. It outputs them
 * as one list of string key/value pairs. The other components in this document take that list on
 * their export-properties input and pass it to AddExportProperties. On each solve the shared field
 * lists are emptied, the inputs are read with the same fallbacks as their registered defaults, the
 * four fixed pairs are added first, and the extra pairs are appended by index only when the name
 * and value counts match.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Quadri_Grasshopper_Connector
{
    public class Comp_ConstructExportProperties : GH_Component
    {
        /// <summary>
        /// Instance fields reused across solves; each one is overwritten by every solve before it
        /// is read.
        /// </summary>
        private string _name, _material, _texture;
        private double _proposedOrExisting;

        /// <summary>
        /// Ordered output list: the four fixed pairs always come first, followed by any additional
        /// pairs in input order.
        /// </summary>
        private List<KeyValuePair<string, string>> _nodeInput = new List<KeyValuePair<string, string>>();

        private List<string> _additionalPropertyNames = new List<string>();
        private List<string> _additionalPropertyValues = new List<string>();

        /// <summary>
        /// String forms of the additional values, index-aligned with _additionalPropertyNames so
        /// the two can be zipped together.
        /// </summary>
        private List<string> _stringOutputValues = new List<string>();

        public Comp_ConstructExportProperties()
          : base(strComp.ConstructExAttr, strComp.ConstructExAttr, strComp.ConstructExAttr_desc,
              GH_menu.Category_Quadri, GH_menu.SubCategory_Export)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name property of the Quadri Geometry.", GH_ParamAccess.item, "undefined");
            pManager.AddTextParameter("Material", "M", "Material property of the Quadri Geometry.", GH_ParamAccess.item, "undefined");
            pManager.AddTextParameter("Texture", "T", "Texture property of the Quadri Geometry.", GH_ParamAccess.item, "undefined");
            // The number is written into the output as text, so a maintainer changing its meaning
            // must also update every consumer that parses it.
            pManager.AddNumberParameter("proposedOrExisting", "PoE", "Number as input: 1 = 'Designed'(default), 2 = 'Existing'", GH_ParamAccess.item, 1); // default param

            // With both list inputs left at their single-empty-string defaults, the counts are 1
            // and 1, so the output gets one extra pair whose key and value are both empty.
            pManager.AddTextParameter("Property Names", "N", "List of names corresponding to the list of Property Values", GH_ParamAccess.list, new List<string> { "" });
            pManager.AddTextParameter("Property Values", "V", "List of values corresponding to the list of Property Names", GH_ParamAccess.list, new List<string> { "" });
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Grasshopper calls SolveInstance repeatedly on the same instance, so leftovers from
            // the previous iteration must be removed before anything is added.
            _nodeInput.Clear();
            _additionalPropertyNames.Clear();
            _additionalPropertyValues.Clear();
            _stringOutputValues.Clear();

            // These fallbacks repeat the registration defaults, so a missing item still produces
            // all four fixed pairs.
            if (!DA.GetData(0, ref _name)) _name = "undefined";
            if (!DA.GetData(1, ref _material)) _material = "undefined";
            if (!DA.GetData(2, ref _texture)) _texture = "undefined";
            if (!DA.GetData(3, ref _proposedOrExisting)) _proposedOrExisting = 1;

            if (!DA.GetDataList(4, _additionalPropertyNames)) _additionalPropertyNames = new List<string>();
            if (!DA.GetDataList(5, _additionalPropertyValues)) _additionalPropertyValues = new List<string>();

            _nodeInput.Add(new KeyValuePair<string, string>(ExportProperties.NAME.ToString(), _name));
            _nodeInput.Add(new KeyValuePair<string, string>(ExportProperties.MATERIAL.ToString(), _material));
            _nodeInput.Add(new KeyValuePair<string, string>(ExportProperties.TEXTURE.ToString(), _texture));
            // Convert.ToString formats the double, so the default 1 becomes "1" and 2 becomes "2".
            _nodeInput.Add(new KeyValuePair<string, string>(ExportProperties.PROPOSEDOREXISTING.ToString(), Convert.ToString(_proposedOrExisting)));

            // On a mismatch the method returns before SetDataList, so the output is empty this
            // solve even though the four fixed pairs were already built.
            if (_additionalPropertyNames.Count != _additionalPropertyValues.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The amount of names and the amount of values must be the same.");
                return;
            }

            if (_additionalPropertyNames.Count > 0 && _additionalPropertyValues.Count > 0)
            {
                // Values are converted first so the pairing loop below can read
                // _stringOutputValues[i]; a null value is stored as "".
                for (int i = 0; i < _additionalPropertyValues.Count; ++i)
                {
                    if (_additionalPropertyValues[i] is string)
                    {
                        _stringOutputValues.Add(_additionalPropertyValues[i]);
                    }
                    else
                    {
                        string attempt = Convert.ToString(_additionalPropertyValues[i]);
                        if (attempt == null) _stringOutputValues.Add("");
                        else _stringOutputValues.Add(attempt);
                    }
                }

                // Names and values are paired by index, which the count check above keeps within
                // bounds; names {"Width","Colour"} with values {"3","red"} append ("Width","3")
                // and ("Colour","red").
                for (int i = 0; i < _additionalPropertyNames.Count; ++i)
                {
                    _nodeInput.Add(new KeyValuePair<string, string>(_additionalPropertyNames[i], _stringOutputValues[i]));
                }
            }

            DA.SetDataList(0, _nodeInput);
        }

        protected override Bitmap Icon => Properties.Resources.Construct_Quadri_export_properties__24x24;

        public override Guid ComponentGuid => new Guid("479253a8-73cb-46b1-a67d-bd554e945de3");
    }
}
