// Stand-in for Grasshopper's SDK: GH_AssemblyInfo, the description a plug-in assembly gives of itself.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => GetType().Assembly.GetName().Name;

        public virtual Bitmap Icon => null;

        public virtual string Description => string.Empty;

        public virtual Guid Id => Guid.Empty;

        public virtual string AuthorName => string.Empty;

        public virtual string AuthorContact => string.Empty;
    }
}
