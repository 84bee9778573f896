// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): namespaces the add-in imports
// without using anything in them; each holds one of Revit's types so that the namespace exists.
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : Autodesk.Revit.DB.Element { internal Room() { } }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class Wire : Autodesk.Revit.DB.Element { internal Wire() { } }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : Autodesk.Revit.DB.Element { internal Duct() { } }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Autodesk.Revit.DB.Element { internal Pipe() { } }
}

namespace Autodesk.Revit.DB.Structure
{
    public class Rebar : Autodesk.Revit.DB.Element { internal Rebar() { } }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema { internal Schema() { } }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs : System.EventArgs { internal DocumentOpenedEventArgs() { } }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : System.EventArgs { internal IdlingEventArgs() { } }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing = 0,
        Element = 1,
    }
}
