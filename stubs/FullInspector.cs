// Stand-in for the FullInspector editor plug-in: the marks it reads in the editor. They do nothing
// at run time.
using System;

namespace FullInspector
{
    public class InspectorNameAttribute : Attribute
    {
        public InspectorNameAttribute(string displayName) { }
    }

    public class InspectorMarginAttribute : Attribute
    {
        public InspectorMarginAttribute(int margin) { }
    }

    public class InspectorButtonAttribute : Attribute
    {
    }
}
