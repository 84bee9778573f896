/*
 * Collects the placed elements of a fixed set of Revit categories from a document, maps each
 * category's display name to the distinct type names found in it, and then lists that map's
 * category names. FilterCollectorCategory narrows a collector, getDocumentCategoriesAndFamilies
 * walks it and uses checkFoundedFamily to keep each type name once per category, and
 * getCategoriesNamesFromDocument reads the sorted keys back out. The rest of the class is unsafe
 * pointer helpers that treat each native object as a slot whose first word holds a pointer or
 * handle. Some copy that word, some add a fixed byte offset to it, some pass it to malloc, free or
 * delete, and many forward to other routines or return an argument unchanged. Buffers made by
 * AllocateDetailsBuffer or AllocateDetailsBytes keep their block in that first slot until the
 * matching Free call, or until ReleaseDetailsBytesOwnership clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using RevitWallType = Autodesk.Revit.DB.WallType;
using WinForms = System.Windows.Forms;

internal partial class Module1
{
/// <summary>
/// Narrows the collector that is passed in and returns that same instance, so the argument itself
/// is changed. Each category gets its own ElementCategoryFilter, and the list is joined with OR, so
/// an element passes if its category matches any one entry. Adding or removing a category here
/// changes what getDocumentCategoriesAndFamilies reports.
/// </summary>
internal static FilteredElementCollector FilterCollectorCategory(FilteredElementCollector Collector)
{
  

    // The order of this list has no effect on the result, because the entries are combined by a
    // logical OR; a repeated category would only add a redundant test.
    List<ElementFilter> listFilters = new List<ElementFilter>();
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Sprinklers));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Rooms));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_LightingDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CommunicationDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DataDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FireAlarmDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_NurseCallDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_SecurityDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_TelephoneDevices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_EdgeSlab));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Cornices));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Fascia));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Gutter));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_RoofSoffit));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalEquipment));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalFixtures));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Conduit));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTray));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2009524)));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Site));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctTerminal));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlaceHolderDucts));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctInsulations));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctLinings));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeInsulations));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlaceHolderPipes));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Curtain_Systems));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Doors));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Furniture));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FurnitureSystems));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Parking));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000175)));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StairsRailing));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000905)));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ramps));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Stairs));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000946)));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000919)));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000123)));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Windows));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Topography));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Mass));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Planting));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
    listFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000079)));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Areas));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Casework));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_SpecialityEquipment));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Entourage));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_LightingFixtures));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PlumbingFixtures));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructConnections));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralStiffener));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Grids));
    listFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roads));

    // LogicalOrFilter takes the whole list at once, so an element that matches more than one entry
    // is still yielded only once.
    LogicalOrFilter filter = new LogicalOrFilter(listFilters);

    // WherePasses applies the filter to this collector in place; elements are only gathered when
    // the caller iterates it.
    Collector.WherePasses(filter);
    // Excludes element types, so only instances remain. getDocumentCategoriesAndFamilies relies on
    // this because it reads ELEM_TYPE_PARAM, which names the type of an instance.
    Collector.WhereElementIsNotElementType();
    return Collector;    
}
///
///     CheckFoundedFamily fonction
///
///     second Function that checks whether a family is already in the checked family list         
///
internal static bool checkFoundedFamily(List<string> families, string family)
{
        // A linear scan from index 0 that returns true at the first exact match, so its cost grows
        // by one comparison per name already recorded. String == compares ordinally and
        // case-sensitively, so "Door A" and "door a" count as different names. An empty list
        // returns false without entering the loop, and a null families list throws at
        // families.Count.
        for (int counter1 = 0; counter1 < families.Count; counter1 += 1)
        {
            if (families[counter1] == family)
            {
                return true;
            }
        }
        return false;
}
///
///     getDocumentCategoriesAndFamilies fonction
///
///     Function that returns all the category members present in the document and classified by category
///
internal static SortedList<string, List<string>> getDocumentCategoriesAndFamilies(Document doc)
{
    // Builds the map in one pass over the filtered instances. Each element's category display name
    // becomes a key, and its type name is appended to that key's list only when not already
    // present. Each list therefore holds distinct names in the order they were first met, while
    // SortedList keeps the keys sorted.
    string catName;
    string famName;
    List<string> fams = null;

    // SortedList orders keys with the default string comparer and throws on Add of a key it
    // already holds, which is why the IndexOfKey check below must run before catfam.Add.
    SortedList<string, List<string>> catfam = new SortedList<string, List<string>>();

    // A new collector over the whole document is narrowed to the fixed category set and to
    // non-type elements before the loop walks it.
    FilteredElementCollector elms = FilterCollectorCategory(new FilteredElementCollector(doc));
    elms.WhereElementIsNotElementType().ToElements();

    // Example: doors of types "D1", "D2", "D1" followed by one wall of type "W1" yield {"Doors":
    // ["D1", "D2"], "Walls": ["W1"]}; the second "D1" is dropped by checkFoundedFamily.
    foreach(Element elem in elms)
    {
        // A fresh list is made for every element but is kept only when the category is new;
        // otherwise TryGetValue below replaces this reference with the list already stored.
        fams = new List<string>();
        // AsValueString returns the parameter's display text, so the map holds names rather than
        // element ids, and two types that share a display name collapse into one entry.
        famName = elem.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString();
        catName = elem.get_Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM).AsValueString();
        // IndexOfKey returns -1 for a missing key, so this branch creates the category entry with
        // a one-element list.
        if(catfam.IndexOfKey(catName)==-1)
        {
                fams.Add(famName);
                catfam.Add(catName, fams);
        }else
        {
                // TryGetValue hands back the list object that is stored in the map, so adding to
                // fams changes the map's entry directly.
                catfam.TryGetValue(catName, out fams);
                // Deduplicating by name keeps each type at most once per category; because the
                // check is a linear scan, long type lists make each element slower to process.
                bool checkFounded=checkFoundedFamily(fams,famName);
                if(!checkFounded)
                {
                        fams.Add(famName);
                        catfam[catName]=fams;
                }
        }	
    }
    
    // A category appears only when at least one matching instance exists, so a document with none
    // of these categories returns an empty map.
    return catfam;
}
///
///     getCategoriesNamesFromDocument fonction
///
///     A function that allows to select only the Category members from the constructed dictionary
///
internal static List<string> getCategoriesNamesFromDocument(SortedList<string, List<string>> documentElement)
{
    // Copies the keys by index, so the result keeps the SortedList key order; for the example
    // above it returns ["Doors", "Walls"]. An empty map yields an empty list, and because the
    // result is a new List, adding to it does not change the map's keys.
    List<string> categories = new List<string>();
    for (int counter1 = 0; counter1 < documentElement.Count; counter1 += 1)
    {
        categories.Add(documentElement.Keys[counter1]);
    }
    return categories;
}
                        /// <summary>
                        /// Equal pointers return self at once; without that check, the ftn call
                        /// would also act on _Right before fth reads it. Otherwise ftn gets self
                        /// with the same arguments ReleaseNativeIterator uses, and only then does
                        /// fth receive self and _Right. self is returned, so calls can be chained.
                        /// </summary>
                        internal static unsafe std.CdNode* AssignNativeIterator(std.CdNode* self, std.CdNode* _Right)
                        {
                            if (self != _Right)
                            {
                                ftn(self, true, 0ul);
                                fth(self, _Right);
                            }
                            return self;
                        }
                        /// <summary>
                        /// Makes exactly the ftn call that opens AssignNativeIterator, with true
                        /// and 0.
                        /// </summary>
                        internal static unsafe void ReleaseNativeIterator(std.CdNode* self)
                        {
                            ftn(self, true, 0ul);
                        }
                        /// <summary>
                        /// Like AssignNativeIterator, it returns self untouched when both pointers
                        /// are equal, but it makes no ftn call first; a single ftj call receives
                        /// both objects together with 0 and ulong.MaxValue.
                        /// </summary>
                        internal static unsafe std.CdNode* MoveAssignNativeIterator(std.CdNode* self, std.CdNode* _Right)
                        {
                            if (self != _Right)
                            {
                                ftj(self, _Right, 0ul, ulong.MaxValue);
                            }
                            return self;
                        }
                        /// <summary>
                        /// Unlike the two methods above, it has no self-assignment check: fti is
                        /// called even when self and _Right are the same, and fti's return value,
                        /// not self, is passed back.
                        /// </summary>
                        internal static unsafe std.CdNode* AssignFullRangeNativeIterator(std.CdNode* self, std.CdNode* _Right)
                        {
                            return fti(self, _Right, 0ul, ulong.MaxValue);
                        }
                        /// <summary>
                        /// Passes true and 0 to fua, the same argument pattern
                        /// ReleaseNativeIterator uses with ftn.
                        /// </summary>
                        internal static unsafe void ReleaseNativeBuffer(std.DfHandle* self)
                        {
                            fua(self, true, 0ul);
                        }
                        /// <summary>
                        /// Returns whatever ftx returns rather than self, with no comparison
                        /// between the two pointers.
                        /// </summary>
                        internal static unsafe std.DfHandle* AssignNativeBuffer(std.DfHandle* self, std.DfHandle* _Right)
                        {
                            return ftx(self, _Right, 0ul, ulong.MaxValue);
                        }
                        /// <summary>
                        /// This and the one-line Destroy wrappers below each pass their pointer
                        /// straight to a single routine and add no checks, so a null pointer
                        /// reaches that routine unchanged.
                        /// </summary>
                        internal static unsafe void ClearNativeContainer(std.NativeBlock10* self)
                        {
                            fuk(self);
                        }
                        internal static unsafe void DestroyNativeTreeNode(std.NativeBlock11* self)
                        {
                            fup(self);
                        }
                        internal static unsafe void DestroyNativeMap(std.NativeBlock01* self)
                        {
                            fut(self);
                        }
                        internal static unsafe void DestroyNativeSet(std.NativeBlock07* self)
                        {
                            fvd(self);
                        }
                        internal static unsafe void DestroyNativeQueue(std.NativeBlock06* self)
                        {
                            fvk(self);
                        }
                        internal static unsafe void DestroyNativeStack(std.NativeBlock05* self)
                        {
                            fvr(self);
                        }
                        internal static unsafe void DestroyNativeDeque(std.NativeBlock03* self)
                        {
                            fvy(self);
                        }
                        internal static unsafe void DestroyNativeHashTable(std.NativeBlock04* self)
                        {
                            fwf(self);
                        }
                        /// <summary>
                        /// Follows the same shape as AssignNativeIterator: equal pointers return at
                        /// once. Otherwise fwv runs on self first, the same call
                        /// ClearNativeHashTable makes, and only then does fwk receive self and
                        /// _Right.
                        /// </summary>
                        internal static unsafe std.NativeBlock09* AssignNativeHashTable(std.NativeBlock09* self, std.NativeBlock09* _Right)
                        {
                            if(self!=_Right)
                            {
                                fwv(self);
                                fwk(self, _Right);
                            }
                            return self;
                        }
                        internal static unsafe void ClearNativeHashTable(std.NativeBlock09* self)
                        {
                            fwv(self);
                        }
                        /// <summary>
                        /// Copies exactly eight bytes from source to target by reading both as
                        /// long, so only the first 64-bit word moves whatever the declared types
                        /// are; target is returned. The Copy helpers below repeat this with other
                        /// pointer types.
                        /// </summary>
                        internal static unsafe std.NativeHandle* CopyNativeHandle(std.NativeHandleSource* source, std.NativeHandle* target)
                        {
                            *(long*)target = *(long*)source;
                            return target;
                        }
                        /// <summary>
                        /// Casts self to NativeHandleBase before passing it to gly, then returns
                        /// self unchanged.
                        /// </summary>
                        internal static unsafe std.NativeHandle* ReleaseNativeHandle(std.NativeHandle* self)
                        {
                            gly(((std.NativeHandleBase*)self));
                            return self;
                        }
                        internal static unsafe bool NativeRefEquals(std.NativeRef* x, std.NativeRef* y)
                        {
                            return *(long*)x != *(long*)y;
                        }
                        internal static unsafe std.JdNode* CopyNativeRef(std.JcAllocator* source, std.JdNode* target)
                        {
                            *(long*)target = *(long*)source;
                            return target;
                        }
                        /// <summary>
                        /// Same shape as ReleaseNativeHandle, with gmh called through a
                        /// NativeRefBase cast.
                        /// </summary>
                        internal static unsafe std.JdNode* ReleaseNativeRef(std.JdNode* self)
                        {
                            gmh(((std.NativeRefBase*)self));
                            return self;
                        }
                        internal static unsafe bool NativeBlockEquals(std.NativeBlock* x, std.NativeBlock* y)
                        {
                            return *(long*)x != *(long*)y;
                        }
                        internal static unsafe std.JfNode* CopyNativeSpan(std.JeAllocator* source, std.JfNode* target)
                        {
                            *(long*)target = *(long*)source;
                            return target;
                        }
                        /// <summary>
                        /// Same shape again, with gmn called through a NativeSpanBase cast.
                        /// </summary>
                        internal static unsafe std.JfNode* ReleaseNativeSpan(std.JfNode* self)
                        {
                            gmn(((std.NativeSpanBase*)self));
                            return self;
                        }
                        internal static unsafe bool NativeCellEquals(std.NativeCell* x, std.NativeCell* y)
                        {
                            return *(long*)x != *(long*)y;
                        }
                        /// <summary>
                        /// Eight-byte copy from a CuTraits slot into a NativeCursor;
                        /// CopyNativeAnchor below does the same from a CsTraits slot into a
                        /// NativeAnchor.
                        /// </summary>
                        internal static unsafe std.NativeCursor* CopyNativeCursor(std.CuTraits* source, std.NativeCursor* target)
                        {
                            *(long*)target = *(long*)source;
                            return target;
                        }
                        internal static unsafe std.NativeAnchor* CopyNativeAnchor(std.CsTraits* source, std.NativeAnchor* target)
                        {
                            *(long*)target = *(long*)source;
                            return target;
                        }
                        internal static unsafe void DestroyNativeRecord(std.NativeBlock12* self)
                        {
                            gcd(self);
                        }
                        /// <summary>
                        /// Stores the malloc result in the object's first pointer slot, sized at
                        /// _size times 2; for _size 10 that is 20 bytes. The factor matches the
                        /// two-byte char elements that DetailsBufferData reads. Any _size up to
                        /// long.MaxValue doubles to at most ulong.MaxValue minus 1, so the product
                        /// cannot wrap. Larger values are replaced by ulong.MaxValue rather than
                        /// wrapping to a small count.
                        /// </summary>
                        internal static unsafe msclr.interop.details.DetailsBuffer* AllocateDetailsBuffer(msclr.interop.details.DetailsBuffer* self, ulong _size)
                        {
                            ulong byteCount;

                            if (_size <= long.MaxValue)
                            {
                               byteCount = _size *2ul;
                            } else {
                                byteCount = ulong.MaxValue;
                            }
                            ((void**)self)[0] = malloc(byteCount);

                            return self;
                        }
                        /// <summary>
                        /// Passes the stored block to free but leaves the slot as it is, so this
                        /// must run only once for each AllocateDetailsBuffer call.
                        /// </summary>
                        internal static unsafe void FreeDetailsBuffer(msclr.interop.details.DetailsBuffer* self)
                        {
                            free(((void**)self)[0]);
                        }
                        /// <summary>
                        /// Returns the stored pointer as char*, which is meaningful only between
                        /// AllocateDetailsBuffer and FreeDetailsBuffer.
                        /// </summary>
                        internal static unsafe char* DetailsBufferData(msclr.interop.details.DetailsBuffer* self)
                        {
                            return ((char**)self)[0];
                        }
                        /// <summary>
                        /// Unlike AllocateDetailsBuffer, _size goes to malloc as a byte count with
                        /// no scaling, which matches the one-byte sbyte elements that
                        /// DetailsBytesData returns.
                        /// </summary>
                        internal static unsafe msclr.interop.details.DetailsBytes* AllocateDetailsBytes(msclr.interop.details.DetailsBytes* self, ulong _size)
                        {
                            ((void**)self)[0] = malloc(_size);
                            return self;
                        }
                        /// <summary>
                        /// Passes the slot's pointer to free; after ReleaseDetailsBytesOwnership
                        /// has run, the slot is null, so this call then hands null to free.
                        /// </summary>
                        internal static unsafe void FreeDetailsBytes(msclr.interop.details.DetailsBytes* self)
                        {
                            free(((void**)self)[0]);
                        }
                        /// <summary>
                        /// Reads the first slot as sbyte*; after ReleaseDetailsBytesOwnership it
                        /// returns null.
                        /// </summary>
                        internal static unsafe sbyte* DetailsBytesData(msclr.interop.details.DetailsBytes* self)
                        {
                            return ((sbyte**)self)[0];
                        }
                        /// <summary>
                        /// Hands the block to the caller and nulls the slot, so a later
                        /// FreeDetailsBytes on this object no longer passes the returned block to
                        /// free. From here on the caller owns the block.
                        /// </summary>
                        internal static unsafe sbyte* ReleaseDetailsBytesOwnership(msclr.interop.details.DetailsBytes* self)
                        {
                            void* data;
                            // The pointer is read into a local before the slot is cleared, so the
                            // value returned is the block and not the null written next.
                            data = ((void**)self)[0];
                            ((void**)self)[0] = null;
                            return((sbyte*)data);
                        }
                        /// <summary>
                        /// Returns the pointer held in the string object's first slot as char*,
                        /// without copying any characters.
                        /// </summary>
                        internal static unsafe char* NativeStringData(std.NativeString* self)
                        {
                            return ((char**)self)[0];
                        }
                        internal static unsafe void DestroyNativeArray(std.NativeBlock08* self)
                        {
                            gdc(self);
                        }
                        /// <summary>
                        /// Adds _Pos to an int pointer, so the address moves 4 bytes per step; for
                        /// _Pos 3 it lies 12 bytes past the stored data pointer. Nothing here
                        /// compares _Pos with a length, so the caller has to keep it within the
                        /// stored elements.
                        /// </summary>
                        internal static unsafe int* NativeArrayElementAddress(std.NativeBlock08* self, ulong _Pos)
                        {
                            return ((int*)(((void**)self)[0]))+_Pos;
                        }
                        /// <summary>
                        /// The copy runs from self into _Right_cref: the word at self is written
                        /// into _Right_cref, which is then returned.
                        /// </summary>
                        internal static unsafe std.JlTag* CopyNativeCounterMeshes(std.CxTraits* self, std.JlTag* _Right_cref)
                        {
                            *(long*)_Right_cref = *(long*)self;
                            return _Right_cref;
                        }
                        internal static unsafe void DestroyNativeWrapper(std.MeshBuffer* self)
                        {
                            gdq(self);
                        }
                        /// <summary>
                        /// Reads the pointer in self's first slot and adds 32 through a byte* cast,
                        /// so the offset counts bytes, not JoHandle units; a stored address A
                        /// yields A + 32.
                        /// </summary>
                        internal static unsafe std.JoHandle* NativeNodeHeaderAddress(std.JnNode* self)
                        {
                            return (std.JoHandle*)((byte*)((void**)self)[0]+(32));
                        }
                        /// <summary>
                        /// Copies in the same direction as CopyNativeCounterMeshes: self's word is
                        /// written into _Right_cref.
                        /// </summary>
                        internal static unsafe std.JrNode* CopyNativeLink(std.HeadRef* self, std.JrNode* _Right_cref)
                        {
                            *(long*)_Right_cref = *(long*)self;
                            return _Right_cref;
                        }
                        /// <summary>
                        /// Same byte arithmetic with an offset of 28: a stored address A yields A +
                        /// 28, typed as JsHandle*.
                        /// </summary>
                        internal static unsafe std.JsHandle* NativeLinkPayloadAddress(std.JrNode* self)
                        {
                            return (std.JsHandle*)((byte*)((void**)self)[0]+(28));
                        }
                        internal static unsafe bool NativeTokenEquals(std.EjHolder* _Left, std.EjHolder* _Right)
                        {
                            return *(long*)_Left != *(long*)_Right;
                        }
                        /// <summary>
                        /// Offset 16 from the stored pointer, typed as a pointer to an aiMesh
                        /// pointer; the result is the address of that slot, and the slot is not
                        /// read.
                        /// </summary>
                        internal static unsafe aiMesh** NativeMeshArrayAddress(std.JlTag* self)
                        {
                            return (aiMesh**)((byte*)((void**)self)[0]+(16));
                        }
                        internal static unsafe bool NativeKeyEquals(std.NativeKey* _Left, std.NativeKey* _Right)
                        {
                            return *(long*)_Left != *(long*)_Right;
                        }
                        /// <summary>
                        /// Offset 16 again, returned as a Grids pointer;
                        /// NativeParameterDefinitionPointer below applies the same offset to a
                        /// NativeAnchor's stored pointer.
                        /// </summary>
                        internal static unsafe es.Grids* NativeGridsPointer(std.NativeCursor* self)
                        {
                            return (es.Grids*)((byte*)((void**)self)[0]+(16));
                        }
                        internal static unsafe bool NativeSlotEquals(std.NativeSlot* _Left, std.NativeSlot* _Right)
                        {
                            return *(long*)_Left != *(long*)_Right;
                        }
                        internal static unsafe es.gdxParameterDefinition* NativeParameterDefinitionPointer(std.NativeAnchor* self)
                        {
                            return (es.gdxParameterDefinition*)((byte*)((void**)self)[0] + (16));
                        }
                        internal static unsafe bool NativeLabelEquals(std.NativeLabel* _Left, std.NativeLabel* _Right)
                        {
                            return *(long*)_Left != *(long*)_Right;
                        }
                        /// <summary>
                        /// Writes null into the first slot and returns self; whatever the slot held
                        /// before is not released here.
                        /// </summary>
                        internal static unsafe boost.exception_detail.ExceptionInfoHandle* ClearExceptionInfoHandle(boost.exception_detail.ExceptionInfoHandle* self)
                        {
                            ((void**)self)[0] = null;
                            return self;
                        }
                        /// <summary>
                        /// Reads the container pointer from _Right's first slot and passes it to
                        /// gfp together with self, so _Right is only read.
                        /// </summary>
                        internal static unsafe boost.exception_detail.ExceptionInfoHandle* CopyExceptionInfoHandle(boost.exception_detail.ExceptionInfoHandle* self, boost.exception_detail.ExceptionInfoHandle* _Right)
                        {
                            gfp(self, ((boost.exception_detail.error_info_container**)_Right)[0]);
                            return self;
                        }
                        /// <summary>
                        /// Returns the first slot as the container pointer, the same value
                        /// CopyExceptionInfoHandle reads from its _Right argument.
                        /// </summary>
                        internal static unsafe boost.exception_detail.error_info_container* ExceptionInfoContainerPointer(boost.exception_detail.ExceptionInfoHandle* self)
                        {
                            return ((boost.exception_detail.error_info_container**)self)[0];
                        }
                        /// <summary>
                        /// FilesystemErrorImplPointer and FilesystemErrorMessageImpl have identical
                        /// bodies: both return the pointer held in the first slot.
                        /// </summary>
                        internal static unsafe boost.filesystem.filesystem_error.FilesystemErrorImpl* FilesystemErrorImplPointer(boost.FilesystemErrorSource* self)
                        {
                            return ((boost.filesystem.filesystem_error.FilesystemErrorImpl**)self)[0];
                        }
                        internal static unsafe boost.filesystem.filesystem_error.FilesystemErrorImpl* FilesystemErrorMessageImpl(boost.FilesystemErrorSource* self)
                        {
                            return ((boost.filesystem.filesystem_error.FilesystemErrorImpl**)self)[0];
                        }
                        /// <summary>
                        /// Eight-byte copy from _Left_cref into _Right_cref, with the destination
                        /// returned.
                        /// </summary>
                        internal static unsafe std.EhPointer* CopyNativeCode(std.NativeCodeSource* _Left_cref, std.EhPointer* _Right_cref)
                        {
                            *(long*)_Right_cref = *(long*)_Left_cref;
                            return _Right_cref;
                        }
                        internal static unsafe bool NativeCodeEquals(std.EhPointer* _Left, std.EhPointer* _Right)
                        {
                            return *(long*)_Left != *(long*)_Right;
                        }
                        /// <summary>
                        /// Each ReleaseNativeOwnedBlock method from here to Lm has this same body:
                        /// it passes the first-slot pointer to delete without clearing the slot, so
                        /// each object must be released only once.
                        /// </summary>
                        internal static unsafe void ReleaseNativeOwnedBlockKv(std.NativeOwnedBlockKv* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockKw(std.NativeOwnedBlockKw* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockKx(std.NativeOwnedBlockKx* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockKy(std.NativeOwnedBlockKy* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockKz(std.NativeOwnedBlockKz* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLa(std.NativeOwnedBlockLa* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLb(std.NativeOwnedBlockLb* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLc(std.NativeOwnedBlockLc* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLd(std.NativeOwnedBlockLd* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLe(std.NativeOwnedBlockLe* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLf(std.NativeOwnedBlockLf* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLg(std.NativeOwnedBlockLg* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLh(std.NativeOwnedBlockLh* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLi(std.NativeOwnedBlockLi* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLj(std.NativeOwnedBlockLj* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLk(std.NativeOwnedBlockLk* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLl(std.NativeOwnedBlockLl* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        internal static unsafe void ReleaseNativeOwnedBlockLm(std.NativeOwnedBlockLm* self)
                        {
                            delete(((void**)self)[0]);
                        }
                        /// <summary>
                        /// Makes the same fti call as AssignFullRangeNativeIterator.
                        /// MoveNativeIteratorRange below repeats the ftj call from
                        /// MoveAssignNativeIterator, but without its self-assignment check.
                        /// </summary>
                        internal static unsafe std.CdNode* AssignNativeIteratorDefault(std.CdNode* self, std.CdNode* _Right)
                        {
                            return fti(self, _Right, 0ul, ulong.MaxValue);
                        }
                        internal static unsafe std.CdNode* MoveNativeIteratorRange(std.CdNode* self, std.CdNode* _Right)
                        {
                            return ftj(self, _Right, 0ul, ulong.MaxValue);
                        }
                        /// <summary>
                        /// Ignores _Al and returns _Right; every helper below whose name contains
                        /// Convert or ends in Self likewise returns one of its arguments and
                        /// touches no memory.
                        /// </summary>
                        internal static unsafe std.LnAllocator* ConvertNativeIterator(std.CdNode* _Al, std.LnAllocator* _Right)
                        {
                            return _Right;
                        }
                        internal static unsafe std.LnAllocator* NativeAllocatorSelf(std.LnAllocator* self)
                        {
                            return self;
                        }
                        /// <summary>
                        /// count is ignored; only _Ptr is passed to delete, and a null _Ptr, as
                        /// returned by AllocateNativeBlock for a zero count, is passed on as well.
                        /// </summary>
                        internal static unsafe void DeallocateNativeBlock(std.LnAllocator* self, sbyte* _Ptr, ulong count)
                        {
                            delete(_Ptr);
                        }
                        /// <summary>
                        /// A zero count skips allocation and returns null without calling
                        /// ThrowBadAlloc. Only a failed request reaches ThrowBadAlloc.
                        /// </summary>
                        internal static unsafe sbyte* AllocateNativeBlock(std.LnAllocator* self, ulong _Count)
                        {
                            // Example: _Count 64 calls @new(64) and returns that block as sbyte*.
                            void* block;
                            block = null;
                            if (!(_Count == 0ul))
                            {
                                if (!(ulong.MaxValue < _Count))
                                {
                                    block = @new(_Count);
                                }
                                // block stays null here either when @new returned null or when the
                                // size check skipped the call. In both cases ThrowBadAlloc runs and
                                // null is returned.
                                if (block == null)
                                {
                                    // ThrowBadAlloc is called before the return, so the return of
                                    // null runs only if ThrowBadAlloc comes back without throwing.
                                    ThrowBadAlloc();
                                    return null;
                                }
                            }
                            return((sbyte*)block);
                        }
                        /// <summary>
                        /// Empty body: nothing is destroyed and _Value is never read.
                        /// </summary>
                        internal static unsafe void DestroyNativePair(std.NativePair* self, std.LpComparable* _Value)
                        {
                        }
                        internal static unsafe std.LpComparable* ConvertNativePair(std.NativePair* self, std.LpComparable* _Right)
                        {
                            return _Right;
                        }
                        internal static unsafe std.LpComparable* AssignNativePair(std.LpComparable* self, std.LpComparable* _Right)
                        {
                            return _Right;
                        }
                        /// <summary>
                        /// Identical to AssignNativeBuffer: ftx receives self, _Right, 0 and
                        /// ulong.MaxValue, and its result is returned.
                        /// </summary>
                        internal static unsafe std.DfHandle* AssignNativeBufferDefault
                        (
                          std.DfHandle* self,
                          std.DfHandle* _Right
                        )
                        {
                          return ftx(self, _Right, 0ul, ulong.MaxValue);
                        }
                        internal static unsafe std.CharAllocator* NativeFacetSelf(std.CharAllocator* self)
                        {
                            return self;
                        }
                        internal static unsafe std.CharPtrAllocator* ConvertNativeFacet(std.NativeFacetSource* self, std.CharPtrAllocator* _Right)
                        {
                            return _Right;
                        }
                        internal static unsafe std.CharPtrAllocator* AssignNativeFacet(std.CharPtrAllocator* self, std.CharPtrAllocator* _Right)
                        {
                            return _Right;
                        }
                        /// <summary>
                        /// Empty body: neither the container nor the two node pointers are touched.
                        /// ResetNativeCounterRange, ResetNativeSetRange and ResetNativeQueueRange
                        /// below are empty as well.
                        /// </summary>
                        internal static unsafe void ClearNativeContainerRange(std.NativeBlock10* self, std.CdNode* _Al_cref, std.CdNode* _Right_cref)
                        {
                        }
                        internal static unsafe std.CdAllocatorChecked* NativeViewSelf(std.CdAllocatorChecked* self)
                        {
                            return self;
                        }
                        internal static unsafe std.CdAllocator* ConvertNativeView(std.NativeViewSource* self, std.CdAllocator* _Right)
                        {
                            return _Right;
                        }
                        internal static unsafe std.IjAllocatorChecked* NativeLocaleSelf(std.IjAllocatorChecked* self)
                        {
                            return self;
                        }
                        internal static unsafe std.IjAllocator* ConvertNativeLocale(std.NativeLocaleSource* self, std.IjAllocator* _Right)
                        {
                            return _Right;
                        }
                        internal static unsafe void ResetNativeCounterRange(std.NativeBlock13* self, ulong* first, ulong* last)
                        {
                        }
                        internal static unsafe std.MmAllocator* NativeCollateSelf(std.MmAllocator* self)
                        {
                            return self;
                        }
                        internal static unsafe std.NativeCollateBase* ConvertNativeCollate
                        (
                          std.NativeCollateSource* self,
                          std.NativeCollateBase* _Right
                        )
                        {
                          return _Right;
                        }
                        internal static unsafe void ResetNativeSetRange(std.NativeBlock07* self, glm.CfHandle* first, glm.CfHandle* last)
                        {
                        }
                        internal static unsafe std.CfAllocatorChecked* NativeNumPutSelf(std.CfAllocatorChecked* self)
                        {
                            return self;
                        }
                        internal static unsafe std.CfAllocator* ConvertNativeNumPut(std.NativeNumPutSource* self, std.CfAllocator* _Right)
                        {
                            return _Right;
                        }
                        internal static unsafe void ResetNativeQueueRange(std.NativeBlock06* self, glm.CkHandle* first, glm.CkHandle* last)
                        {
                        }
}
