// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): elements, ids, parameters and
// categories held by an in-memory Document (see Document.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory id) : this((int)id) { }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId => new ElementId(-1);

        // Revit compares ids by value.
        public static bool operator ==(ElementId left, ElementId right) =>
            ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private string name = "";

        public Element() { }

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }

        public virtual string Name { get => name; set => name = value ?? ""; }
        public Category Category { get; set; }

        // The name of the element's type (what ELEM_TYPE_PARAM shows).
        public string TypeName { get; set; } = "";

        // The element's geometry, in model coordinates (feet).
        public IList<GeometryObject> GeometryObjects { get; } = new List<GeometryObject>();

        // A named number parameter (e.g. "Elev" on the project base point).
        public void SetParameter(string name, double value)
        {
            parameters.RemoveAll(p => p.Definition.Name == name);
            parameters.Add(new Parameter(name, value, null));
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            switch (parameterId)
            {
                case BuiltInParameter.ELEM_TYPE_PARAM:
                    return new Parameter("Type", 0, TypeName);
                case BuiltInParameter.ELEM_FAMILY_PARAM:
                    return new Parameter("Family", 0, FamilyName);
                case BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM:
                    return new Parameter("Family and Type", 0, FamilyName == "" ? TypeName : FamilyName + ": " + TypeName);
                case BuiltInParameter.ELEM_CATEGORY_PARAM:
                case BuiltInParameter.ELEM_CATEGORY_PARAM_MT:
                    return Category == null ? null : new Parameter("Category", 0, Category.Name);
                // Any other built-in parameter gives null in this stub, while Revit returns the
                // element's parameter whenever the element has it.
                default:
                    return null;
            }
        }

        public IList<Parameter> GetParameters(string name) => parameters.FindAll(p => p.Definition.Name == name);

        /// <summary>
        /// The options argument is ignored in this stub, so detail level and view make no
        /// difference to the geometry returned, unlike Revit, where Options selects them.
        /// </summary>
        public GeometryElement get_Geometry(Options options) =>
            GeometryObjects.Count == 0 ? null : new GeometryElement(GeometryObjects);

        // The box around the element's geometry; null when it has none.
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view argument is ignored in this stub and the box always spans all of the
            // element's geometry, whereas Revit can return a box for that view when a view is
            // passed.
            double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
            double[] max = { double.MinValue, double.MinValue, double.MinValue };
            bool any = false;
            foreach (GeometryObject obj in GeometryObjects)
                foreach (XYZ p in obj.GetPoints())
                {
                    any = true;
                    min[0] = Math.Min(min[0], p.X); min[1] = Math.Min(min[1], p.Y); min[2] = Math.Min(min[2], p.Z);
                    max[0] = Math.Max(max[0], p.X); max[1] = Math.Max(max[1], p.Y); max[2] = Math.Max(max[2], p.Z);
                }
            if (!any) return null;
            return new BoundingBoxXYZ { Min = new XYZ(min[0], min[1], min[2]), Max = new XYZ(max[0], max[1], max[2]) };
        }

        // The materials of the element's faces and meshes, each once, in the order met.
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            // returnPaintMaterials is ignored in this stub, which lists the face and mesh
            // materials either way; Revit returns only the paint materials when it is true.
            List<ElementId> ids = new List<ElementId>();
            foreach (GeometryObject obj in GeometryObjects)
                CollectMaterialIds(obj, ids);
            return ids;
        }

        private static void CollectMaterialIds(GeometryObject obj, List<ElementId> ids)
        {
            List<ElementId> found = new List<ElementId>();
            if (obj is Solid solid)
                foreach (Face face in solid.FaceList) found.Add(face.MaterialElementId);
            else if (obj is Mesh mesh)
                found.Add(mesh.MaterialElementId);
            else if (obj is Face face)
                found.Add(face.MaterialElementId);
            else if (obj is GeometryInstance instance)
                foreach (GeometryObject inner in instance.SymbolGeometry) CollectMaterialIds(inner, ids);
            foreach (ElementId id in found)
                if (id != ElementId.InvalidElementId && !ids.Contains(id)) ids.Add(id);
        }

        public bool IsHidden(View view) => view != null && view.HiddenElements.Contains(Id);

        /// <summary>
        /// An element that is not an external file reference gives null in this stub, unlike Revit,
        /// which throws.
        /// </summary>
        public ExternalFileReference GetExternalFileReference() => ExternalFileReference;

        internal ExternalFileReference ExternalFileReference { get; set; }

        internal virtual string FamilyName => "";
    }

    // Element types (FamilySymbol, WallType, RevitLinkType, ...) are dropped by WhereElementIsNotElementType.
    public class ElementType : Element
    {
        public ElementType() { }
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> elements = new List<Element>();

        public ElementSet() { }

        public bool Insert(Element element)
        {
            if (elements.Contains(element)) return false;
            elements.Add(element);
            return true;
        }
        public IEnumerator GetEnumerator() => elements.GetEnumerator();
    }

    public class Category
    {
        private Category(Document document, BuiltInCategory id)
        {
            Id = new ElementId((int)id);
            Name = CategoryNames.NameOf(id);
        }

        public ElementId Id { get; }
        public string Name { get; }
        // The host builds no subcategories.
        public Category Parent => null;

        // The host's views hide no category.
        public bool get_Visible(View view) => true;

        // One Category object per document and category, as Revit hands out.
        public static Category GetCategory(Document document, BuiltInCategory categoryId)
        {
            if (!document.Categories.TryGetValue(categoryId, out Category category))
            {
                category = new Category(document, categoryId);
                document.Categories.Add(categoryId, category);
            }
            return category;
        }
    }

    public class Parameter
    {
        private readonly double value;
        private readonly string valueString;

        internal Parameter(string name, double value, string valueString)
        {
            Definition = new Definition(name);
            this.value = value;
            this.valueString = valueString;
        }

        public Definition Definition { get; }
        public double AsDouble() => value;
        /// <summary>
        /// A double with no text comes out as the raw number in invariant culture in this stub,
        /// while Revit formats it with the document's display units.
        /// </summary>
        public string AsValueString() => valueString ?? value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }

        public string Name { get; }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> parameters;

        internal ParameterSet(IEnumerable<Parameter> parameters) { this.parameters = new List<Parameter>(parameters); }

        public IEnumerator GetEnumerator() => parameters.GetEnumerator();
    }

    // A family's parameter (only family documents have them; the host builds none).
    public class FamilyParameter
    {
        internal FamilyParameter() { }

        public bool IsDeterminedByFormula { get; internal set; }
        public StorageType StorageType { get; internal set; }
        public ParameterSet AssociatedParameters { get; internal set; } = new ParameterSet(new Parameter[0]);
    }

    public class Family : Element
    {
        public Family() { }

        // The family's own document; a family without one cannot be edited.
        internal Document FamilyDocument { get; set; }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Family family) { Family = family; }

        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol) { Symbol = symbol; }

        public FamilySymbol Symbol { get; }

        internal override string FamilyName => Symbol?.Family?.Name ?? "";
    }

    public class Dimension : Element
    {
        internal Dimension() { }

        public FamilyParameter FamilyLabel { get; internal set; }
    }

    public class GraphicsStyle : Element
    {
        internal GraphicsStyle() { }

        public Category GraphicsStyleCategory { get; internal set; }
    }

    public class Level : Element
    {
        internal Level() { }
    }

    public class Region
    {
        internal Region() { }
    }

    public class WallType : ElementType
    {
        internal WallType() { }
    }

    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4,
    }
}
