/*
 * Loads the plugin assembly by reflection and checks that its single GH_AssemblyInfo has the
 * expected name and id. It then creates every public, concrete component that has a parameterless
 * constructor, and checks their count, unique GUIDs, category, subcategory and icon size.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class PluginTests
    {
        [Fact]
        public void GrasshopperLoadsTheAssemblyInfoAndAllComponents()
        {
            var assembly = typeof(Quadri_Grasshopper_ConnectorInfo).Assembly;
            // Single fails if there are zero or several GH_AssemblyInfo subclasses.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(GH_AssemblyInfo))));
            Assert.Equal(CommonAttributes.ApplicationName, info.Name);
            Assert.Equal(new Guid("f3dae33f-4e88-4a52-aa86-14e1b137a196"), info.Id);

            var components = assembly.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(GH_Component)) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .ToList();

            // The count is exact, so adding or removing a component means updating this number.
            Assert.Equal(20, components.Count);
            // A distinct count equal to the total means no two components share a ComponentGuid.
            Assert.Equal(20, components.Select(c => c.ComponentGuid).Distinct().Count());
            Assert.All(components, c =>
            {
                Assert.Equal(GH_menu.Category_Quadri, c.Category);
                Assert.Contains(c.SubCategory, new[] { GH_menu.SubCategory_Export, GH_menu.SubCategory_Features, GH_menu.SubCategory_Utilities });
                Assert.Equal(24, c.Icon_24x24.Width);
                Assert.Equal(24, c.Icon_24x24.Height);
            });
        }
    }
}
