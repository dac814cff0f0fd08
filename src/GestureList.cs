using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TenEyes;

namespace PRIBEVIA
{
    /// <summary>
    /// A list of gesture in which a gesture may referenced multiple times.
    /// </summary>
    [System.Serializable]
    public class GestureList
    {
        public string listName;

        public GestureList() : this(string.Empty)
        {}

        public GestureList(string name) : this(name, null)
        {}

        /// <summary>
        /// Each entry pairs a gesture id with a zoom flag. One id may appear with both flags or
        /// several times.
        /// </summary>
        public List<Pair<string, bool>> gestureIDs = new List<Pair<string, bool>>();

        /// <summary>
        /// Constructor which'll create entries from passed in collection hwere the entry maps to its gesture id but does not zoom the gesture.
        /// </summary>
        /// <param name="id"></param>
        public GestureList(string name, List<Pair<string, bool>> ids = null)
        {
            listName = name;
            if (ids == null)
            {
                gestureIDs = new List<Pair<string, bool>>();
                return;
            }

            // The passed list is stored by reference, so later changes to it show up here.
            gestureIDs = ids;
        }


        /// <summary>
        /// Checks wether a gesture with the passed in gesture id is already present in the list
        /// </summary>
        /// <param name="id"></param>
        /// <param name="zoom"></param>
        /// <returns></returns>
        public bool ContainsID(string id, bool zoom) 
        {
            // An entry matches only when both the id and the zoom flag are equal.
            return gestureIDs.Where(pair => pair.First == id && pair.Second == zoom).Count() > 0;
        }

        /// <summary>
        /// Removes a gesture entry from the list which matches with the passed in gesture id AND the passed in zoom value,
        /// not just the id. E.g. To is still gestured in the list and Tom in zoomed mode as well. To remove both, two calls are required.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="zoom"></param>
        public void Remove(string id, bool zoom) //delete gesture with id AND zoom, not just with id
        {
            // Only the first matching entry is removed; any repeats stay in the list.
            Pair<string, bool> entryToRemove = gestureIDs.Where(pair => pair.First == id && pair.Second == zoom).FirstOrDefault();
            if (entryToRemove != null)
            {
                gestureIDs.Remove(entryToRemove);
            }
        }
    }

    /// <summary>
    /// A gesture list that additionally holds a title and layout. Those two are only used when generating a print.
    /// </summary>
    [System.Serializable]
    public class PrintLayoutList : GestureList
    {
        public PrintLayoutList() : this(string.Empty) { }
        public PrintLayoutList(string name) : this (name, null) { }

        /// <summary>
        /// Null means no layout type has been chosen; the same applies to the orientation.
        /// </summary>
        public PDFLayout.Type? layoutType;
        public PDFLayout.Orientation? layoutOrientation;
        public string Title = string.Empty;

        public PrintLayoutList(string name, List<Pair<string, bool>> ids = null) : base(name, ids)
        { }
    }
}
