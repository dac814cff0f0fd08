using System.Collections.Generic;

namespace PRIBEVIA
{
    public static class DebugGestureInfos
    {
        /// <summary>
        /// Ids of gestures known to have no zoom picture, left out of the zoom validation.
        /// </summary>
        public static readonly List<string> GesturesWithNoZoom = new List<string>();
    }
}
